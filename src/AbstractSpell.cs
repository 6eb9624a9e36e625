/*
 * Runs a one-shot spell effect. SetSpellData sizes a box collider around the spell, starts its
 * animation and particles, and arms Update. Buildings reported by OnCollisionEnter and units
 * reported by OnTriggerEnter go into dictionaries keyed by id, so each target counts once. On the
 * first frame with any collected target, Update applies the spell's action once. The object
 * destroys itself once neither the particles nor the animation are playing.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class AbstractSpell : MonoBehaviour
{
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public ParticleSystem[] Particles;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Animation SpellAnimation;

    private FightingSpells.FightingSpellsData data;
    /// <summary>
    /// Set by SetSpellData; until then Update does nothing, so the spell neither acts nor removes
    /// itself.
    /// </summary>
    private bool kill = false;
    /// <summary>
    /// Keeps the action to at most one application per SetSpellData call.
    /// </summary>
    private bool startAction = false;
    private Dictionary<int, GameObject> units = new Dictionary<int, GameObject>();
    private Dictionary<string, GameObject> buildings = new Dictionary<string, GameObject>();

    public void SetSpellData(FightingSpells.FightingSpellsData data)
    {
        this.data = data;

        // Fresh dictionaries so targets collected under earlier spell data are not reused.
        units = new Dictionary<int, GameObject>();
        buildings = new Dictionary<string, GameObject>();

        // A cube with edge ActionRange plus AttackScope; for range 4 and scope 2 it is 6 per side,
        // with its centre raised to 3 so the box rests on the spell's origin instead of reaching
        // below it.
        gameObject.GetComponent<BoxCollider>().size = new Vector3(this.data.ActionRange + this.data.AttackScope, this.data.ActionRange + this.data.AttackScope, this.data.ActionRange + this.data.AttackScope);
        gameObject.GetComponent<BoxCollider>().center = new Vector3(0, ((float)this.data.ActionRange + (float)this.data.AttackScope) / 2f, 0);
        gameObject.GetComponent<BoxCollider>().enabled = true;

        SpellAnimation.Play();
        for (int i = 0; i < Particles.Length; i++)
        {
            Particles[i].Play();
        }

        kill = true;
        startAction = true;
    }

    private void Update()
    {
        if (kill)
        {
            bool playing = false;
            for (int i = 0; i < Particles.Length; i++)
            {
                if (Particles[i].isPlaying)
                {
                    playing = true;
                    break;
                }
            }

            // The action waits until at least one building or unit has been collected, even for
            // extraReward, which does not use the targets.
            if (buildings.Count > 0 || units.Count > 0)
            {
                if (startAction)
                {
                    // Auslösende Aktion:
                    // Ausführen der Zauber aktion auf die Gebäude/Einheiten
                    if (data.Action == FightingSpells.ActionTypes.damage)
                    {
                        foreach (KeyValuePair<string, GameObject> pair in buildings)
                        {
                            if (pair.Value != null)
                            {
                                pair.Value.GetComponent<AbstractBuilding>().ReceiveDamage(data.Damage);
                            }
                        }
                    }
                    else if (data.Action == FightingSpells.ActionTypes.heal)
                    {
                        foreach (KeyValuePair<int, GameObject> pair in units)
                        {
                            // Healing is a percentage of the unit's Hitpoints rounded up, e.g.
                            // Hitpoints 155 with Heal 10 gives 15.5, healed as 16.
                            int heal = Mathf.CeilToInt(pair.Value.GetComponent<AbstractCharacter>().GetData().Hitpoints * (data.Heal / 100f));
                            pair.Value.GetComponent<AbstractCharacter>().RecieveHeal(heal);
                        }
                    }
                    else if (data.Action == FightingSpells.ActionTypes.unitBoost)
                    {
                        foreach (KeyValuePair<int, GameObject> pair in units)
                        {
                            pair.Value.GetComponent<AbstractCharacter>().BoostDamage(data.Damage);
                        }
                    }
                    else if (data.Action == FightingSpells.ActionTypes.unitHaste)
                    {
                        foreach (KeyValuePair<int, GameObject> pair in units)
                        {
                            pair.Value.GetComponent<AbstractCharacter>().BoostSpeed(data.Haste);
                        }
                    }
                    else if (data.Action == FightingSpells.ActionTypes.stun)
                    {
                        foreach (KeyValuePair<string, GameObject> pair in buildings)
                        {
                            pair.Value.GetComponent<AbstractBuilding>().StunBuilding(data.SpellDuration);
                        }
                    }
                    else if (data.Action == FightingSpells.ActionTypes.extraReward)
                    {
                        Fight.CurrentFightingData currentFight = Fight.SP.FightInformation;
                        // Each reward amount is multiplied by Gold, rounded up and stored back at
                        // its index, e.g. 7 at 1.5 becomes 11.
                        for (int i = 0; i < currentFight.ResourceReward.Count; i++)
                        {
                            ResourceCheck.ResourceCostsData resource = currentFight.ResourceReward[i];
                            resource.Amount = Mathf.CeilToInt(resource.Amount * data.Gold);
                            currentFight.ResourceReward[i] = resource;
                        }

                        // The fight information is assigned back and the HUD is refreshed with the
                        // scaled rewards.
                        Fight.SP.FightInformation = currentFight;
                        FightHUD.SP.SetReward(Fight.SP.FightInformation.ResourceReward);
                    }

                    // Cleared after the first application, so targets collected later are ignored.
                    startAction = false;
                }
            }

            // Removal waits for every particle system and the animation to stop, whether or not
            // the action ran.
            if (!playing)
            {
                if (!SpellAnimation.isPlaying)
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Buildings are found through the AbstractBuilding on the collider's parent, so several
        // colliders of one building map to the same id.
        if (collision.transform.parent.GetComponent<AbstractBuilding>() != null)
        {
            if (!buildings.ContainsKey(collision.transform.parent.GetComponent<AbstractBuilding>().Data.ID))
            {
                if (!buildings.ContainsKey(collision.transform.parent.GetComponent<AbstractBuilding>().Data.ID))
                {
                    buildings.Add(collision.gameObject.transform.parent.GetComponent<AbstractBuilding>().Data.ID, collision.transform.parent.gameObject);
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only objects on the Unit layer count; their unit id stops a repeated entry from being
        // added twice.
        if (other.gameObject.layer == LayerMask.NameToLayer("Unit"))
        {
            if (!units.ContainsKey(other.gameObject.GetComponent<AbstractCharacter>().GetUnitId()))
            {
                units.Add(other.gameObject.GetComponent<AbstractCharacter>().GetUnitId(), other.gameObject);
            }
        }
    }
}
