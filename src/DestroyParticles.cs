/*
 * Removes its game object once more than two seconds of frame time have passed.
 */
using UnityEngine;

public class DestroyParticles : MonoBehaviour
{
    private float time;

    private void Update()
    {
        this.time += Time.deltaTime;

        if (this.time > 2f)
        {
            Destroy(this.gameObject);
        }
    }
}
