/*
 * Runs a two-rocket sequence through three calls made in order. StartAnimation records the target,
 * stops the explosion and shows only the first rocket. SwitchRockets moves the second rocket onto
 * the target and swaps which rocket is visible. Destroy hides the second rocket, plays the
 * explosion and shakes the camera.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class RocketSilo : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject FirstRocket;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject SecondRocket;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public ParticleSystem Explosion;

    private Vector3 targetPosition;

    public void StartAnimation(Vector3 target)
    {
        this.targetPosition = target;
        this.Explosion.Stop();
        this.FirstRocket.SetActive(true);
        this.SecondRocket.SetActive(false);
    }

    public void SwitchRockets()
    {
        // Only StartAnimation sets targetPosition, so this step relies on that call coming first.
        this.SecondRocket.transform.position = this.targetPosition;
        this.FirstRocket.SetActive(false);
        this.SecondRocket.SetActive(true);
    }

    public void Destroy()
    {
        this.SecondRocket.SetActive(false);
        this.Explosion.Play();
        CameraController.Instance.ShakeCamera();
    }
}
