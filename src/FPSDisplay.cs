using UnityEngine;

/// <summary>
/// Calculate Fps and displays values.
/// Need to attach to camera for display fps stats.
/// </summary>
public class FPSDisplay : MonoBehaviour
{
    #region Private Fields

    private float fps;
    private float time;
    private int updateTimes;
    #endregion

    #region Private Methods

    private void Start()
    {
        // Disabling the component outside debug builds also stops Update and OnGUI.
        enabled = Debug.isDebugBuild;
    }

    private void OnGUI()
    {
        GUI.Label(new Rect(0, 0, 500, 20), Mathf.Round(fps) + " FPS");
    }

    private void Update()
    {
        updateTimes++;
        time += RealTime.deltaTime;
        if (updateTimes >= 10)
        {
            // The FPS is averaged over ten frames. For example, ten frames in 0.2 s give 50 FPS.
            fps = 10 / time;
            updateTimes = 0;
            time = 0;
        }
    }
    #endregion
}
