/*
 * Fills a pop-up with the stats and build cost of one unit from FightingUnits.SP.UnitsConfig. The
 * labels cover hitpoints, damage, target, aim, terrain, speeds and range. The resource grid gets
 * one row per non-zero cost, a settler row and a build time row. Init removes the previous unit's
 * rows, starts the pop-up animation and hides the content until OnFinish shows it. Closing
 * destroys the rows and switches to the in-game menu during an active fight, otherwise to the
 * building overview. Awake publishes the instance through SP.
 */
#pragma warning disable 1591

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[SuppressMessage("StyleCop.CSharp.MaintainabilityRules",
    "SA1401:FieldsMustBePrivate",
    Justification = "Reviewed.")]

public class UnitDetailWindow : MonoBehaviour
{
    //Properties
    #region Instance

    /// <summary>
    /// the static UnitDetailWindow instance
    /// </summary>
    public static UnitDetailWindow SP;
    #endregion

    public UISprite Picture;
    public UILabel PrimaryTarget;
    public UIGrid RessourceGrid;
    public GameObject RessourcePrefab;
    public UILabel UnitAim;
    public UILabel UnitAttackSpeed;
    public UILabel UnitDamage;
    public GameObject UnitDetailContent;
    public UILabel UnitHitpoints;
    public UILabel UnitMoveSpeed;
    public UILabel UnitName;
    public UILabel UnitRange;
    public UILabel UnitSpeciaDamage;
    public UILabel UnitTerrain;
    public GameObject WindowBG;
    /// <summary>
    /// Rows made by SetResource and SetTime for the shown unit; they are destroyed at the start of
    /// Init and on close.
    /// </summary>
    private List<GameObject> resources = new List<GameObject>();

    /// <summary>
    /// Starts this instance.
    /// </summary>
    public void Init(int currentUnit)
    {
        // Rows of the previously shown unit are removed so they do not stay in the grid next to
        // the new ones.
        if (resources.Count > 0)
        {
            resources.ForEach(delegate(GameObject obj)
            {
                Destroy(obj);
            });

            resources.Clear();
        }

        WindowBG.GetComponent<PopUpAnimation>().StartAnimation();
        // The content stays hidden while the pop-up animation plays, and OnFinish makes it visible
        // again.
        UnitDetailContent.SetActive(false);
        UnitName.text = FightingUnits.SP.UnitsConfig[currentUnit].Name;

        Picture.spriteName = "Unit_" + FightingUnits.SP.UnitsConfig[currentUnit].Type;

        UnitHitpoints.text = FightingUnits.SP.UnitsConfig[currentUnit].Hitpoints.ToString("n0", Player.SP.Culture_Info);
        UnitDamage.text = FightingUnits.SP.UnitsConfig[currentUnit].NormalDamage.ToString("n0", Player.SP.Culture_Info);

        // Units that attack everything have no primary target. For other units, the translation
        // key is built from the numeric building type.
        if (!FightingUnits.SP.UnitsConfig[currentUnit].AttackAll)
        {
            PrimaryTarget.text = Translation.SP.GetTranslation("BUILDING_TYPES_" + (int)FightingUnits.SP.UnitsConfig[currentUnit].PrimaryTargets);
        }
        else
        {
            PrimaryTarget.text = Translation.SP.GetTranslation("NONE_PRIMARY_TARGET");
        }

        UnitSpeciaDamage.text = FightingUnits.SP.UnitsConfig[currentUnit].SpecialDamage.ToString("n0", Player.SP.Culture_Info);

        // AttackScope 0 means a single target and -1 means multiple targets. Any other value is
        // shown as an area attack with the value appended, e.g. 3 gives the area text followed by
        // " 3".
        if (FightingUnits.SP.UnitsConfig[currentUnit].AttackScope == 0)
        {
            UnitAim.text = Translation.SP.GetTranslation("SINGLE_TARGET");
        }
        else if (FightingUnits.SP.UnitsConfig[currentUnit].AttackScope == -1)
        {
            UnitAim.text = Translation.SP.GetTranslation("MULTI_TARGET");
        }
        else
        {
            UnitAim.text = Translation.SP.GetTranslation("AREA_TARGET") + " " + FightingUnits.SP.UnitsConfig[currentUnit].AttackScope;
        }

        UnitTerrain.text = Translation.SP.GetTranslation("ATTACK_TYPE_" + (int)FightingUnits.SP.UnitsConfig[currentUnit].AttackType);

        // 60 divided by AttackSpeed, rounded up, is shown as shots per minute; e.g. 2 gives 30,
        // and 0.7 gives 85.7, shown as 86.
        UnitAttackSpeed.text = Mathf.CeilToInt(60 / FightingUnits.SP.UnitsConfig[currentUnit].AttackSpeed).ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("SHOOT_PER_MINUTE");
        // Move speed is multiplied by 1,000 and rounded up for display, e.g. 0.0025 becomes 3.
        UnitMoveSpeed.text = Mathf.CeilToInt(FightingUnits.SP.UnitsConfig[currentUnit].MoveSpeed * 1000).ToString("n0", Player.SP.Culture_Info);
        // The shown range is one more than ActionRange, e.g. 0 is shown as 1.
        UnitRange.text = (FightingUnits.SP.UnitsConfig[currentUnit].ActionRange + 1).ToString("n0", Player.SP.Culture_Info);

        // Cost rows appear only for amounts above zero, in a fixed order starting with coins. Each
        // type uses a fixed icon name here.
        if (FightingUnits.SP.UnitsConfig[currentUnit].Coins > 0)
        {
            SetResource(GameResources.RessourceTyp.coins, FightingUnits.SP.UnitsConfig[currentUnit].Coins, "Icon_coin");
        }

        if (FightingUnits.SP.UnitsConfig[currentUnit].Ressources.Hydrogen > 0)
        {
            SetResource(GameResources.RessourceTyp.hydrogen, FightingUnits.SP.UnitsConfig[currentUnit].Ressources.Hydrogen, "ressourceIcon_0");
        }

        if (FightingUnits.SP.UnitsConfig[currentUnit].Ressources.Oil > 0)
        {
            SetResource(GameResources.RessourceTyp.oil, FightingUnits.SP.UnitsConfig[currentUnit].Ressources.Oil, "ressourceIcon_1");
        }

        if (FightingUnits.SP.UnitsConfig[currentUnit].Ressources.Mineral > 0)
        {
            SetResource(GameResources.RessourceTyp.mineral, FightingUnits.SP.UnitsConfig[currentUnit].Ressources.Mineral, "ressourceIcon_2");
        }

        if (FightingUnits.SP.UnitsConfig[currentUnit].Ressources.Water > 0)
        {
            SetResource(GameResources.RessourceTyp.water, FightingUnits.SP.UnitsConfig[currentUnit].Ressources.Water, "ressourceIcon_3");
        }

        if (FightingUnits.SP.UnitsConfig[currentUnit].Ressources.IronOre > 0)
        {
            SetResource(GameResources.RessourceTyp.ironOre, FightingUnits.SP.UnitsConfig[currentUnit].Ressources.IronOre, "ressourceIcon_4");
        }

        if (FightingUnits.SP.UnitsConfig[currentUnit].Ressources.Algae > 0)
        {
            SetResource(GameResources.RessourceTyp.algae, FightingUnits.SP.UnitsConfig[currentUnit].Ressources.Algae, "ressourceIcon_5");
        }

        if (FightingUnits.SP.UnitsConfig[currentUnit].Ressources.ProteinPowder > 0)
        {
            SetResource(GameResources.RessourceTyp.proteinPowder, FightingUnits.SP.UnitsConfig[currentUnit].Ressources.ProteinPowder, "ressourceIcon_6");
        }

        if (FightingUnits.SP.UnitsConfig[currentUnit].Ressources.Fuel > 0)
        {
            SetResource(GameResources.RessourceTyp.fuel, FightingUnits.SP.UnitsConfig[currentUnit].Ressources.Fuel, "ressourceIcon_7");
        }

        if (FightingUnits.SP.UnitsConfig[currentUnit].Ressources.Crystal > 0)
        {
            SetResource(GameResources.RessourceTyp.crystal, FightingUnits.SP.UnitsConfig[currentUnit].Ressources.Crystal, "ressourceIcon_8");
        }

        if (FightingUnits.SP.UnitsConfig[currentUnit].Ressources.EnergyDrink > 0)
        {
            SetResource(GameResources.RessourceTyp.energyDrink, FightingUnits.SP.UnitsConfig[currentUnit].Ressources.EnergyDrink, "ressourceIcon_9");
        }

        if (FightingUnits.SP.UnitsConfig[currentUnit].Ressources.Ammo > 0)
        {
            SetResource(GameResources.RessourceTyp.ammo, FightingUnits.SP.UnitsConfig[currentUnit].Ressources.Ammo, "ressourceIcon_10");
        }

        if (FightingUnits.SP.UnitsConfig[currentUnit].Ressources.Gas > 0)
        {
            SetResource(GameResources.RessourceTyp.gas, FightingUnits.SP.UnitsConfig[currentUnit].Ressources.Gas, "ressourceIcon_11");
        }

        // The settler row is added even when SettlerAmount is zero, and the time row follows it,
        // so the grid holds at least these two rows.
        SetResource(GameResources.RessourceTyp.settler, FightingUnits.SP.UnitsConfig[currentUnit].SettlerAmount, "Icon_Soldier");
        // BuildDuration is treated as seconds and shown as hours, minutes and seconds.
        SetTime(GameResources.RessourceTyp.time, TimeAddon.ConvertSecondsToTimeString(FightingUnits.SP.UnitsConfig[currentUnit].BuildDuration, TimeAddon.TimeFormatOptions.HoursMinutesSeconds), "uhr");
        RessourceGrid.repositionNow = true;
    }

    /// <summary>
    /// Raises the click close window event.
    /// </summary>
    public void OnClickCloseWindow()
    {
        if (resources.Count > 0)
        {
            resources.ForEach(delegate(GameObject obj)
            {
                Destroy(obj);
            });

            resources.Clear();
        }

        if (Fight.SP.FightInformation.Active)
        {
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
        }
        else
        {
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
        }
    }

    /// <summary>
    /// Raises the finish event.
    /// </summary>
    public void OnFinish()
    {
        UnitDetailContent.SetActive(true);
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // Only the first instance to wake becomes SP.
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// Sets the resource.
    /// </summary>
    /// <param name="id">The identifier.</param>
    /// <param name="amount">The amount.</param>
    private void SetResource(GameResources.RessourceTyp id, int amount, string icon)
    {
        GameObject resourceRow = (GameObject)Instantiate(RessourcePrefab, new Vector3(), new Quaternion());
        // localScale is reset to one after parenting because assigning a parent keeps the world
        // scale.
        resourceRow.transform.parent = RessourceGrid.transform;
        resourceRow.transform.localScale = new Vector3(1, 1, 1);
        resourceRow.GetComponent<ResourceChildren>().SetResourceData(id, amount, icon);
        // The name carries the list position, so the time row, added last, gets the highest index.
        resourceRow.name = "ressource_" + resources.Count;
        resources.Add(resourceRow);
    }

    /// <summary>
    /// Sets the time.
    /// </summary>
    /// <param name="id">The identifier.</param>
    /// <param name="time">The time.</param>
    private void SetTime(GameResources.RessourceTyp id, string time, string icon)
    {
        GameObject timeRow = (GameObject)Instantiate(RessourcePrefab, new Vector3(), new Quaternion());
        timeRow.transform.parent = RessourceGrid.transform;
        timeRow.transform.localScale = new Vector3(1, 1, 1);
        // The amount 0 only sets up the type and icon; the next call replaces the amount text with
        // the formatted time in white.
        timeRow.GetComponent<ResourceChildren>().SetResourceData(id, 0, icon);
        timeRow.GetComponent<ResourceChildren>().SetResourceAmountAsString(Color.white, time);
        timeRow.name = "ressource_" + resources.Count;
        resources.Add(timeRow);
    }
}
