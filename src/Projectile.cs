/*
 * Flies a bullet toward a building and plays impact effects when it arrives. SetTarget aims at the
 * centre of the building's footprint, one unit above the ground, records the horizontal distance
 * to it and starts the flight. Update moves and spins the bullet until it is within half the
 * building's size horizontally. It then hides the bullet, shows the optional Animation object and
 * plays every explosion.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public ParticleSystem[] Explosion;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Animation;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Bullet;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float Speed;

    private float distance;

    private bool startFly;
    private float size;
    private Vector3 target;

    public void SetTarget(Vector4 target, int size)
    {
        for (int i = 0; i < this.Explosion.Length; i++)
        {
            this.Explosion[i].Stop();
        }

        if (this.Animation != null)
        {
            this.Animation.SetActive(false);
        }

        this.Bullet.SetActive(true);
        this.size = size;
        // size is a float here, so halving it keeps fractions. A target at (10, 0, 20) with size 3
        // gives (11.5, 1, 21.5).
        this.target = new Vector3(target.x + (this.size / 2), target.y + 1f, target.z + (this.size / 2));

        this.distance = Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(this.target.x, this.target.z));
        this.startFly = true;
    }

    private void Update()
    {
        if (this.startFly == true)
        {
            this.transform.position = Vector3.MoveTowards(this.transform.position, this.target, Time.deltaTime * 20f);
            // The spin per frame is the starting distance times Speed, in degrees, so longer shots
            // spin faster.
            this.transform.Rotate(new Vector3(1f, 0f, 0f), distance * this.Speed);

            if (Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(this.target.x, this.target.z)) <= this.size / 2)
            {
                this.Bullet.SetActive(false);

                this.startFly = false;

                if (this.Animation != null)
                {
                    this.Animation.SetActive(true);
                }

                for (int i = 0; i < this.Explosion.Length; i++)
                {
                    this.Explosion[i].Play();
                }
            }
        }
    }
}
