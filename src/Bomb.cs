/*
 * Flies a bomb in a straight line to a set point and plays its explosion particles there.
 * SetTarget arms it by stopping any running explosion, showing the Projectile model and starting
 * the flight. Update then moves it each frame until it arrives, hides the model and plays the
 * explosions.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class Bomb : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public ParticleSystem[] Explosion;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Projectile;

    private bool startFly;
    private Vector3 target;

    public void SetTarget(Vector3 target)
    {
        // Stopping first lets the same bomb start cleanly when it is fired again before its last
        // explosion has ended.
        for (int i = 0; i < this.Explosion.Length; i++)
        {
            this.Explosion[i].Stop();
        }

        this.Projectile.SetActive(true);
        this.target = target;
        this.startFly = true;
    }

    private void Update()
    {
        if (this.startFly == true)
        {
            this.transform.position = Vector3.MoveTowards(this.transform.position, this.target, Time.deltaTime * 10f);

            // Arrival is measured against the target itself, so a target at any height is reached
            // and explodes.
            if (Vector3.Distance(this.transform.position, this.target) <= 0.1f)
            {
                this.Projectile.SetActive(false);
                this.startFly = false;

                for (int i = 0; i < this.Explosion.Length; i++)
                {
                    this.Explosion[i].Play();
                }
            }
        }
    }
}
