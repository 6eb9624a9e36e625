using UnityEngine;

/// <summary> Window for avatar adaptation properties. </summary>
public class AvatarAdaptationWindow : MonoBehaviour
{
    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
