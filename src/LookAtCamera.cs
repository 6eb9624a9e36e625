/*
 * Faces the main camera once at start and does not follow it afterwards.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    private void Start()
    {
        this.transform.LookAt(Camera.main.transform.position);
    }
}
