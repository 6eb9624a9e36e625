/*
 * Plays the visual side of one unit attack, chosen by a unit type passed as an int. Depending on
 * the type it restarts particle systems, activates action animations, restarts hit effects at the
 * target spot, aims a laser, or places Projectile or Bomb components at shoot positions and fires
 * them at a building. Building targets are looked up by id in Building.SP.SectorBuildings, and
 * several branches do nothing when the id is not found. A type with no case leaves every effect
 * untouched.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class UnitAttackEffect : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Animation[] ActionAnimation;

    /// <summary>
    /// This effect is used on the target spot, if the unit is attacking a spot.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject[] TargetHitEffect;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public ParticleSystem[] Particles;

    /// <summary>
    /// This object is used, if the attack is a range attack.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject[] Projectile;

    /// <summary>
    /// The position from where the projectile is shooting.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform[] ShootPos;

    public void StartAttackEffect(int unitType, string targetId, Vector3 targetPosition)
    {
        switch (unitType)
        {
            case (int)UnitType.LaserUnit: // Laser unit
                // The target's x and y become world x and z, each shifted by one, at ground
                // height: (4, 6, 0) becomes (5, 0, 7). The beam starts at Projectile[0]'s own
                // position and lasts 0.3 seconds.
                this.Projectile[0].GetComponent<LaserEffect>().SetLaser(this.Projectile[0].transform.position, new Vector3(targetPosition.x + 1, 0f, targetPosition.y + 1), 0.3f);
                break;
            case (int)UnitType.SniperUnit: // Sniper unit
            case (int)UnitType.LongRange: // Long range unit
            case (int)UnitType.Stealth: // Stealth unit
            case (int)UnitType.StunUnit: // Stun unit
            case (int)UnitType.Tank: // Tank unit
                if (this.Particles.Length > 0)
                {
                    for (int i = 0; i < this.Particles.Length; i++)
                    {
                        // Calling Stop before Play makes each system start over, even if the
                        // previous shot's effect is still playing.
                        this.Particles[i].Stop();
                        this.Particles[i].Play();
                    }
                }

                break;
            case (int)UnitType.Mortar: // Mortar unit
            case (int)UnitType.FlyingUnit: // Flying unit

                if (this.Particles.Length > 0)
                {
                    for (int i = 0; i < this.Particles.Length; i++)
                    {
                        this.Particles[i].Stop();
                        this.Particles[i].Play();
                    }
                }

                if (this.TargetHitEffect.Length > 0)
                {
                    // Mortar hit effects play even when the id is not a building; flying units
                    // show them only on buildings.
                    if (Building.SP.SectorBuildings.ContainsKey(targetId) == true || unitType == (int)UnitType.Mortar)
                    {
                        for (int i = 0; i < this.TargetHitEffect.Length; i++)
                        {
                            // Hit effects move to ground level, using the target's x and y as
                            // world x and z. Each one needs a ParticleSystem component.
                            this.TargetHitEffect[i].transform.position = new Vector3(targetPosition.x, 0f, targetPosition.y);
                            this.TargetHitEffect[i].GetComponent<ParticleSystem>().Stop();
                            this.TargetHitEffect[i].GetComponent<ParticleSystem>().Play();
                        }
                    }
                }

                break;
            case (int)UnitType.Melee:  // Melee unit
                if (this.Particles.Length > 0)
                {
                    for (int i = 0; i < this.Particles.Length; i++)
                    {
                        this.Particles[i].Stop();
                        this.Particles[i].Play();
                    }
                }

                if (this.TargetHitEffect.Length > 0)
                {
                    if (Building.SP.SectorBuildings.ContainsKey(targetId) == true || unitType == (int)UnitType.Mortar)
                    {
                        for (int i = 0; i < this.TargetHitEffect.Length; i++)
                        {
                            // Unlike the mortar branch, melee hit effects are not moved and play
                            // wherever they already are.
                            this.TargetHitEffect[i].GetComponent<ParticleSystem>().Stop();
                            this.TargetHitEffect[i].GetComponent<ParticleSystem>().Play();
                        }
                    }
                }

                break;
            case (int)UnitType.FlameUnit: // Flame unit
            case (int)UnitType.Healer: // Healer unit
                if (this.ActionAnimation.Length > 0)
                {
                    for (int i = 0; i < this.ActionAnimation.Length; i++)
                    {
                        // Each animation's object is activated before Play so the clip runs on an
                        // active object.
                        this.ActionAnimation[i].gameObject.SetActive(true);
                        this.ActionAnimation[i].Play();
                    }
                }

                break;
            case (int)UnitType.Catapult: // Catapult unit
            case (int)UnitType.MacheteUnit: // Machette unit
                if (this.Projectile.Length > 0)
                {
                    // The loop runs over ShootPos, so Projectile needs at least as many entries.
                    // Each index i fires Projectile[i] from ShootPos[i].
                    for (int i = 0; i < this.ShootPos.Length; i++)
                    {
                        if (Building.SP.SectorBuildings.ContainsKey(targetId) == true)
                        {
                            this.Projectile[i].transform.position = this.ShootPos[i].position;
                            // The shot is pitched -25 degrees about x and takes the unit's current
                            // yaw.
                            this.Projectile[i].transform.rotation = Quaternion.Euler(-25f, this.gameObject.transform.rotation.eulerAngles.y, 0f);
                            // Projectile.SetTarget receives the building position and its x size
                            // cut to an int. Together these set both the aim at the footprint
                            // centre and the arrival radius.
                            this.Projectile[i].GetComponent<Projectile>().SetTarget(Building.SP.SectorBuildings[targetId].Position, (int)Building.SP.SectorBuildings[targetId].Size.x);
                        }
                    }
                }

                break;
            case (int)UnitType.Bomb: // Bomb unit
                if (this.Projectile.Length > 0)
                {
                    for (int i = 0; i < this.ShootPos.Length; i++)
                    {
                        if (Building.SP.SectorBuildings.ContainsKey(targetId) == true)
                        {
                            // Only Projectile[0] is used. For each shoot position it is placed
                            // there again and aimed at the ground straight below, so after the
                            // loop it starts from the last shoot position.
                            this.Projectile[0].transform.position = this.ShootPos[i].position;
                            this.Projectile[0].transform.rotation = Quaternion.Euler(-25f, this.gameObject.transform.rotation.eulerAngles.y, 0f);
                            this.Projectile[0].GetComponent<Bomb>().SetTarget(new Vector3(this.Projectile[0].transform.position.x, 0f, this.Projectile[0].transform.position.z));
                        }
                    }
                }

                break;
            case (int)UnitType.Toxinhunter: // Toxinhunterl unit
            case (int)UnitType.RangedBalloon: // RangedBalloon unit
                if (this.Particles.Length > 0)
                {
                    for (int i = 0; i < this.Particles.Length; i++)
                    {
                        this.Particles[i].Stop();
                        this.Particles[i].Play();
                    }
                }

                if (this.Projectile.Length > 0)
                {
                    for (int i = 0; i < this.ShootPos.Length; i++)
                    {
                        // As in the catapult branch, nothing is fired unless the id names a
                        // building in SectorBuildings.
                        if (Building.SP.SectorBuildings.ContainsKey(targetId) == true)
                        {
                            this.Projectile[i].transform.position = this.ShootPos[i].position;
                            this.Projectile[i].transform.rotation = Quaternion.Euler(-25f, this.gameObject.transform.rotation.eulerAngles.y, 0f);
                            this.Projectile[i].GetComponent<Projectile>().SetTarget(Building.SP.SectorBuildings[targetId].Position, (int)Building.SP.SectorBuildings[targetId].Size.x);
                        }
                    }
                }

                break;
        }
    }
}
