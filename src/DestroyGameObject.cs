/*
 * Removes its whole game object once 7.5 seconds of frame time have added up.
 */
using UnityEngine;

public class DestroyGameObject : MonoBehaviour
{
    private float time;

    private void Update()
    {
        this.time += Time.deltaTime;

        if (this.time >= 7.5f)
        {
            Destroy(this.gameObject);
        }
    }
}
