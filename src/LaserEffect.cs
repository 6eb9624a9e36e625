/*
 * Shows a laser beam and its hit effect for a set time, then hides them. SetLaser places both beam
 * ends, puts the hit effect at the target, activates the object and starts a countdown. Update
 * runs that countdown down by frame time.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class LaserEffect : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject HitEffect;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public LineRenderer Laser;

    private bool startTimer;
    private float time;

    public void SetLaser(Vector3 startPos, Vector3 targetPos, float time)
    {
        this.time = time;

        this.Laser.SetPosition(0, startPos);
        this.Laser.SetPosition(1, targetPos);
        this.HitEffect.transform.position = targetPos;
        this.startTimer = true;

        this.gameObject.SetActive(true);
    }

    private void Update()
    {
        if (this.startTimer == true)
        {
            // With a time of 0.3 the beam stays up for about 18 frames at 60 frames per second.
            this.time -= Time.deltaTime;

            if (this.time <= 0f)
            {
                this.startTimer = false;
                this.gameObject.SetActive(false);
            }
        }
    }
}
