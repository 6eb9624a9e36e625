using System.Diagnostics.CodeAnalysis;
using Assets;
using UnityEngine;

/// <summary>
/// Casts the chosen fighting spell where the player taps on the ground during a fight, anywhere
/// in the sector, the spell counterpart of FightingCharacterController.OnClick. The spell object
/// (AbstractSpell) does the spell's effect.
/// </summary>
public class FightingSpellController : MonoBehaviour
{
    #region singelton

    /// <summary>
    /// The fighting spell controller Singleton.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static FightingSpellController SP;

    #endregion

    /// <summary>
    /// The spell prefabs, indexed by the spell type (FightingSpellsData.Type, the server's configId).
    /// Each carries an AbstractSpell and a BoxCollider.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject[] SpellPrefabs;

    private GameObject spellParent;

    /// <summary>
    /// Gets or sets the chosen spell type; 0 or -1 means no spell is chosen.
    /// </summary>
    public int Type { get; set; }

    /// <summary>
    /// Casts one spell of the chosen type at the tapped ground point, while the fight runs and the
    /// player still has one. It is counted for the fight report (Fight/setSpells). The extra reward
    /// spell works once a fight: it switches the loot boost on.
    /// </summary>
    public void OnClick(Vector3 pos)
    {
        if (this.Type > 0 && FightingSpells.SP.FightingSpellsInformation.ContainsKey(this.Type) && FightingSpells.SP.FightingSpellsInformation[this.Type].Number > 0
            && Fight.SP.FightInformation.Active && !Fight.SP.FightInformation.Finished && !Fight.SP.FightInformation.IsContdown
            && MenuController.SP.GetState() == MenuController.MenuStates.inGame && UICamera.hoveredObject.name.Equals("UI Root (2D)"))
        {
            FightingSpells.FightingSpellsData data = FightingSpells.SP.FightingSpellsInformation[this.Type];
            if (data.Action == FightingSpells.ActionTypes.extraReward)
            {
                if (Fight.SP.FightInformation.BoostLoot)
                {
                    return;
                }

                Fight.CurrentFightingData fightingData = Fight.SP.FightInformation;
                fightingData.BoostLoot = true;
                Fight.SP.FightInformation = fightingData;
                FightHUD.SP.ChangeResourceRewardBackground();
            }

            if (this.spellParent == null)
            {
                this.spellParent = new GameObject("Spells");
            }

            GameObject spell = (GameObject)Instantiate(this.SpellPrefabs[data.Type], new Vector3(pos.x, 0f, pos.z), default(Quaternion));
            spell.transform.parent = this.spellParent.transform;
            spell.name = "Spell_" + data.Type;
            spell.GetComponent<AbstractSpell>().SetSpellData(data);

            data.Number--;
            FightingSpells.SP.FightingSpellsInformation[this.Type] = data;
            SpellHUD.SP.SpellItems[this.Type].GetComponent<SpellItemManager>().SetAmount(data.Number);

            // Counted per spell type like the placed units, and sent with the next fight update.
            if (NetworkFunctionsFightingSpells.SP.CurrentPlacedSpells.ContainsKey(data.Type))
            {
                NetworkFunctionsFightingSpells.SP.CurrentPlacedSpells[data.Type]++;
            }
            else
            {
                NetworkFunctionsFightingSpells.SP.CurrentPlacedSpells.Add(data.Type, 1);
            }
        }
    }

    /// <summary>
    /// The tap (a screen point) from PlayerInputEvent.Click: casts at the ground point under it.
    /// </summary>
    public void Click(Vector3 pos)
    {
        RaycastHit hit;
        if (this.Type > 0 && Physics.Raycast(Camera.main.ScreenPointToRay(pos), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Floor")))
        {
            this.OnClick(hit.point);
        }
    }

    /// <summary>
    /// Brings the spell choice back to the start of a fight and removes spells still playing.
    /// </summary>
    public void ResettSpellData()
    {
        this.Type = 0;
        if (this.spellParent != null)
        {
            Destroy(this.spellParent);
        }
    }

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }

        this.Type = 0;
        PlayerInputEvent.Click += this.Click;
    }

    private void OnDestroy()
    {
        PlayerInputEvent.Click -= this.Click;
    }
}
