/*
 * Shows a spell's details in a popup window. Init clears earlier cost rows, starts the background
 * animation with the content hidden, and fills name, picture, damage, range, target type and
 * terrain from the spell config. It then adds one ResourceChildren row each for coins (if any),
 * every required resource, settlers and build time. OnFinish shows the content. OnClickCloseWindow
 * destroys the rows and returns to the building overview.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class SpellDetailWindow : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static SpellDetailWindow SP;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIFilledSprite Picture;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIGrid RessourceGrid;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject RessourcePrefab;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel SpellAim;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel SpellDamage;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel SpellName;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel SpellReach;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel SpellTerrain;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject SpellDetailContent;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject WindowBG;

    /// <summary>
    /// Holds the cost rows created under RessourceGrid. Init and OnClickCloseWindow destroy them
    /// and empty the list.
    /// </summary>
    private List<GameObject> resources = new List<GameObject>();

    /// <summary>
    /// currentSpell is used directly as the key into SpellsConfig.
    /// </summary>
    public void Init(int currentSpell)
    {
        if (this.resources.Count > 0)
        {
            // Rows from an earlier call are destroyed so reopening the window does not stack
            // duplicates.
            this.resources.ForEach(obj =>
            {
                Destroy(obj);
            });
            this.resources.Clear();
        }

        this.WindowBG.GetComponent<PopUpAnimation>().StartAnimation();

        // The content stays hidden while the background animation runs, and OnFinish makes it
        // visible.
        this.SpellDetailContent.SetActive(false);
        this.SpellName.text = FightingSpells.SP.SpellsConfig[currentSpell].Name;
        this.Picture.spriteName = "Spell_" + FightingSpells.SP.SpellsConfig[currentSpell].Type;
        this.SpellDamage.text = FightingSpells.SP.SpellsConfig[currentSpell].Damage.ToString("n0", Player.SP.Culture_Info);
        this.SpellReach.text = FightingSpells.SP.SpellsConfig[currentSpell].ActionRange.ToString("n0", Player.SP.Culture_Info);
        // 0 = single target, -1 = multi, > 0 = area (number = size)
        if (FightingSpells.SP.SpellsConfig[currentSpell].AttackScope == 0)
        {
            this.SpellAim.text = Translation.SP.GetTranslation("SINGLE_TARGET");
        }
        else if (FightingSpells.SP.SpellsConfig[currentSpell].AttackScope == -1)
        {
            this.SpellAim.text = Translation.SP.GetTranslation("MULTI_TARGET");
        }
        else
        {
            // A positive scope is shown with its size, for example 3 gives the area text, then
            // "3", then the tiles text.
            this.SpellAim.text = Translation.SP.GetTranslation("AREA_TARGET") + " " + FightingSpells.SP.SpellsConfig[currentSpell].AttackScope + " " + Translation.SP.GetTranslation("TILES"); 
        }

        this.SpellTerrain.text = Translation.SP.GetTranslation("ATTACK_TYPE_" + (int)FightingSpells.SP.SpellsConfig[currentSpell].AttackType);

        // A coin row appears only for a positive coin cost. Resource rows follow in config order.
        if (FightingSpells.SP.SpellsConfig[currentSpell].Coins > 0)
        {
            this.SetResource(GameResources.RessourceTyp.coins, FightingSpells.SP.SpellsConfig[currentSpell].Coins, "Icon_coin");

        }

        for (int i = 0; i < FightingSpells.SP.SpellsConfig[currentSpell].Resources.Count; i++)
        {
            this.SetResource(FightingSpells.SP.SpellsConfig[currentSpell].Resources[i].Resource, FightingSpells.SP.SpellsConfig[currentSpell].Resources[i].Amount, "ressourceIcon_" + (int)FightingSpells.SP.SpellsConfig[currentSpell].Resources[i].Resource);
        }

        // The settler row is always added, even for an amount of 0.
        this.SetResource(GameResources.RessourceTyp.settler, FightingSpells.SP.SpellsConfig[currentSpell].SettlerAmount, "Icon_Soldier");
        // Build time is added as one more row, formatted as hours, minutes and seconds.
        this.SetTime(GameResources.RessourceTyp.time, TimeAddon.ConvertSecondsToTimeString(FightingSpells.SP.SpellsConfig[currentSpell].BuildDuration, TimeAddon.TimeFormatOptions.HoursMinutesSeconds), "uhr");
        // Repositioning runs once after all rows have been added.
        this.RessourceGrid.repositionNow = true;
    }

    public void OnFinish()
    {
        this.SpellDetailContent.SetActive(true);
    }

    public void OnClickCloseWindow()
    {
        // The rows are cleared here as well as in Init, so no cost rows stay behind after the
        // window closes.
        if (this.resources.Count > 0)
        {
            this.resources.ForEach(obj =>
            {
                Destroy(obj);
            });
            this.resources.Clear();
        }

        MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
    }

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }

    private void SetResource(GameResources.RessourceTyp id, int amount, string icon)
    {
        // Creates a cost row from the prefab under the grid. The scale is reset after parenting
        // because assigning a parent keeps the world scale.
        GameObject resource = Instantiate(this.RessourcePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        resource.transform.parent = this.RessourceGrid.transform;
        resource.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // ResourceChildren colours the amount by whether the player can afford it.
        resource.GetComponent<ResourceChildren>().SetResourceData(id, amount, icon);

        // Rows are named by their position in the list, starting at 0.
        resource.name = "ressource_" + this.resources.Count;
        this.resources.Add(resource);
    }

    private void SetTime(GameResources.RessourceTyp id, string time, string icon)
    {
        GameObject resource = Instantiate(this.RessourcePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        resource.transform.parent = this.RessourceGrid.transform;
        resource.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // The row is filled as an amount of 0 first, which sets the icon and hides the bar. The
        // next call then replaces the number with the white time string, so the order of these two
        // calls matters.
        resource.GetComponent<ResourceChildren>().SetResourceData(id, 0, icon);
        resource.GetComponent<ResourceChildren>().SetResourceAmountAsString(Color.white, time);

        resource.name = "ressource_" + this.resources.Count;
        this.resources.Add(resource);
    }
}
