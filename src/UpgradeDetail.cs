/*
 * Shows the detail panel for one academy upgrade: its name and picture, what the next level costs
 * in resources and time, and one bar per stat. SetDetail starts the background's PopUpAnimation
 * and hides the content, which OnFinish turns back on. It then destroys the rows built by the
 * previous call, tracked in resources and upgradeInfos. After that it rebuilds them through
 * SetResource, SetTime and SetCurrentParameters and asks both grids to reposition. All data is
 * read from Academy.SP.AcademyUpgrades[upgradeId]. SP points to the first instance that runs
 * Awake.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// The up grade detail class.
/// </summary>
public class UpgradeDetail : MonoBehaviour
{
    #region Static Fields

    /// <summary>
    /// The sp.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static UpgradeDetail SP;
    #endregion

    #region Fields

    /// <summary>
    /// Prefab for a stat row; it must carry an UpgradeBar component, which SetCurrentParameters
    /// fetches and initialises.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject CurrentUpgrade;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject InfoDetail;

    /// <summary>
    /// Parent grid for the cost rows and the production time row.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIGrid RessourceGrid;

    /// <summary>
    /// Prefab shared by cost rows and the time row; it must carry a ResourceChildren component.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject RessourcePrefab;

    /// <summary>
    /// Hidden at the start of SetDetail and shown again by OnFinish.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject UpgradeDetailContent;

    /// <summary>
    /// Parent grid for the stat rows built by SetCurrentParameters.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIGrid UpgradeInfo;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UpgradeName;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite UpgradePicture;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject WindowBG;
    #endregion

    #region Fields

    /// <summary>
    /// The resources.
    /// </summary>
    private List<GameObject> resources = new List<GameObject>();

    /// <summary>
    /// The upgrade infos.
    /// </summary>
    private List<GameObject> upgradeInfos = new List<GameObject>();
    #endregion

    #region Methods and Operators

    /// <summary>
    /// Ons the click close window.
    /// </summary>
    public void OnClickCloseWindow()
    {
        // Only switches the menu state; rows built by SetDetail stay until the next SetDetail
        // destroys them.
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
    }

    /// <summary>
    /// Ons the finish.
    /// </summary>
    public void OnFinish()
    {
        // Counterpart to the hide at the start of SetDetail.
        this.UpgradeDetailContent.SetActive(true);
    }

    /// <summary>
    /// Sets the detail.
    /// </summary>
    ///
    /// <param name="upgradeId">
    /// Identifier for the upgrade.
    /// </param>
    public void SetDetail(string upgradeId)
    {
        // The animation starts first and the content is hidden, so the rows below are rebuilt out
        // of sight until OnFinish shows them.
        this.WindowBG.GetComponent<PopUpAnimation>().StartAnimation();
        this.UpgradeDetailContent.SetActive(false);
        this.UpgradeName.text = Academy.SP.AcademyUpgrades[upgradeId].Name;
        // Unit upgrades use a "Unit_" sprite here, not the "InactiveUnit_" one that
        // UpgradeChildren shows for locked slots; any other type uses "Spell_".
        if (Academy.SP.AcademyUpgrades[upgradeId].Type == Academy.UpgradeTypes.unit)
        {
            this.UpgradePicture.spriteName = "Unit_" + Academy.SP.AcademyUpgrades[upgradeId].Model;
        }
        else
        {
            this.UpgradePicture.spriteName = "Spell_" + Academy.SP.AcademyUpgrades[upgradeId].Model;
        }

        // Old rows are destroyed and the lists cleared before rebuilding; otherwise rows from the
        // previously shown upgrade would pile up under the grids and the row name counters would
        // not restart at 0.
        if (this.resources.Count > 0)
        {
            this.resources.ForEach(
                delegate(GameObject obj)
                    {
                        Destroy(obj);
                    });
            this.resources.Clear();
        }

        if (this.upgradeInfos.Count > 0)
        {
            this.upgradeInfos.ForEach(
                delegate(GameObject obj)
                    {
                        Destroy(obj);
                    });
            this.upgradeInfos.Clear();
        }

        // One cost row per entry of NextUpgrade.Resources; the icon name uses the enum's integer
        // value, so a resource with value 2 gets "ressourceIcon_2".
        for (int index = 0; index < Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Resources.Count; index++)
        {
            this.SetResource(
                Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Resources[index].Resource, 
                Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Resources[index].Amount, 
                "ressourceIcon_" + (int)Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Resources[index].Resource);
        }

        // The time row is added only when ProductionTime is above 0. It is given the cast value -1
        // as its resource type and the production time formatted as hours and minutes.
        if (Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.ProductionTime > 0)
        {
            this.SetTime(
                (GameResources.RessourceTyp)(-1), 
                TimeAddon.ConvertSecondsToTimeString(
                    Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.ProductionTime, 
                    TimeAddon.TimeFormatOptions.HoursMinutes), 
                "uhr");
        }

        // Set once after every cost and time row is added, so the grid lays them out together.
        this.RessourceGrid.repositionNow = true;

        // Every stat block below follows one rule. No row appears unless the current value is
        // above 0. If next is above 0 and higher than current, the row shows current, next and max
        // with nextUpgradeAvailable true. Otherwise current is repeated as next and max, with
        // false. Damage current 10, next 12, max 20 gives (10, 12, 20, true); next 0 or 10 gives
        // (10, 10, 10, false).
        if (Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Damage > 0)
        {
            if (Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Damage > 0)
            {
                if (Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Damage > Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Damage)
                {
                    this.SetCurrentParameters(
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Damage, 
                        "icn_schaden", 
                        Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Damage, 
                        Academy.SP.AcademyUpgrades[upgradeId].MaxUpgrade.Damage, 
                        false, 
                        true, 
                        string.Empty, 
                        Translation.SP.GetTranslation("DAMAGE"));
                }
                else
                {
                    this.SetCurrentParameters(
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Damage, 
                        "icn_schaden", 
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Damage, 
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Damage, 
                        false, 
                        false, 
                        string.Empty, 
                        Translation.SP.GetTranslation("DAMAGE"));
                }
            }
            else
            {
                this.SetCurrentParameters(
                    Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Damage, 
                    "icn_schaden", 
                    Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Damage, 
                    Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Damage, 
                    false, 
                    false, 
                    string.Empty, 
                    Translation.SP.GetTranslation("DAMAGE"));
            }
        }

        // Same rule as Damage, for SpecialDamage.
        if (Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.SpecialDamage > 0)
        {
            if (Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.SpecialDamage > 0)
            {
                if (Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.SpecialDamage > Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.SpecialDamage)
                {
                    this.SetCurrentParameters(
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.SpecialDamage, 
                        "icon_damage_special", 
                        Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.SpecialDamage, 
                        Academy.SP.AcademyUpgrades[upgradeId].MaxUpgrade.SpecialDamage, 
                        false, 
                        true, 
                        string.Empty, 
                        Translation.SP.GetTranslation("SPECIAL_DAMAGE"));
                }
                else
                {
                    this.SetCurrentParameters(
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.SpecialDamage, 
                        "icon_damage_special", 
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.SpecialDamage, 
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.SpecialDamage, 
                        false, 
                        false, 
                        string.Empty, 
                        Translation.SP.GetTranslation("SPECIAL_DAMAGE"));
                }
            }
            else
            {
                this.SetCurrentParameters(
                    Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.SpecialDamage, 
                    "icon_damage_special", 
                    Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.SpecialDamage, 
                    Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.SpecialDamage, 
                    false, 
                    false, 
                    string.Empty, 
                    Translation.SP.GetTranslation("SPECIAL_DAMAGE"));
            }
        }

        // Heal is scaled by 100, truncated by the int cast and shown with "%"; current 0.25
        // becomes 25. The comparisons run on the raw values before scaling. It shares its icon
        // with Resurrect.
        if (Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Heal > 0)
        {
            if (Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Heal > 0)
            {
                if (Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Heal > Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Heal)
                {
                    this.SetCurrentParameters(
                        (int)(Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Heal * 100f), 
                        "icon_verteidigung", 
                        (int)(Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Heal * 100f), 
                        (int)(Academy.SP.AcademyUpgrades[upgradeId].MaxUpgrade.Heal * 100f), 
                        false, 
                        true, 
                        "%", 
                        Translation.SP.GetTranslation("HEAL"));
                }
                else
                {
                    this.SetCurrentParameters(
                        (int)(Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Heal * 100f), 
                        "icon_verteidigung", 
                        (int)(Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Heal * 100f), 
                        (int)(Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Heal * 100f), 
                        false, 
                        false, 
                        "%", 
                        Translation.SP.GetTranslation("HEAL"));
                }
            }
            else
            {
                this.SetCurrentParameters(
                    (int)(Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Heal * 100f), 
                    "icon_verteidigung", 
                    (int)(Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Heal * 100f), 
                    (int)(Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Heal * 100f), 
                    false, 
                    false, 
                    "%", 
                    Translation.SP.GetTranslation("HEAL"));
            }
        }

        // Same rule as Damage, passed unscaled.
        if (Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Hitpoints > 0)
        {
            if (Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Hitpoints > 0)
            {
                if (Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Hitpoints > Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Hitpoints)
                {
                    this.SetCurrentParameters(
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Hitpoints, 
                        "Icon_heart", 
                        Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Hitpoints, 
                        Academy.SP.AcademyUpgrades[upgradeId].MaxUpgrade.Hitpoints, 
                        false, 
                        true, 
                        string.Empty, 
                        Translation.SP.GetTranslation("HITPOINTS"));
                }
                else
                {
                    this.SetCurrentParameters(
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Hitpoints, 
                        "Icon_heart", 
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Hitpoints, 
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Hitpoints, 
                        false, 
                        false, 
                        string.Empty, 
                        Translation.SP.GetTranslation("HITPOINTS"));
                }
            }
            else
            {
                this.SetCurrentParameters(
                    Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Hitpoints, 
                    "Icon_heart", 
                    Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Hitpoints, 
                    Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Hitpoints, 
                    false, 
                    false, 
                    string.Empty, 
                    Translation.SP.GetTranslation("HITPOINTS"));
            }
        }

        // Gold holds a multiplier, shown as the percentage above 1: 1.25 becomes 25 and 1.5
        // becomes 50. The comparisons run on the raw multipliers, and the unit passed is empty.
        if (Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Gold > 0)
        {
            if (Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Gold > 0)
            {
                if (Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Gold > Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Gold)
                {
                    int currentPercent = Mathf.RoundToInt((Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Gold - 1) * 100);
                    int nextPercent = Mathf.RoundToInt((Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Gold - 1) * 100);
                    int maxPercent = Mathf.RoundToInt((Academy.SP.AcademyUpgrades[upgradeId].MaxUpgrade.Gold - 1) * 100);
                    this.SetCurrentParameters(
                        currentPercent, 
                        "Icon_coin", 
                        nextPercent, 
                        maxPercent, 
                        false, 
                        true, 
                        string.Empty, 
                        Translation.SP.GetTranslation("BONUS_GOLD"));
                }
                else
                {
                    // Without a higher next value the same percentage fills all three slots.
                    int currentPercent = Mathf.RoundToInt((Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Gold - 1) * 100);
                    this.SetCurrentParameters(
                        currentPercent, 
                        "Icon_coin", 
                        currentPercent, 
                        currentPercent, 
                        false, 
                        false, 
                        string.Empty, 
                        Translation.SP.GetTranslation("BONUS_GOLD"));
                }
            }
            else
            {
                int currentPercent = Mathf.RoundToInt((Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Gold - 1) * 100);
                this.SetCurrentParameters(
                    currentPercent, 
                    "Icon_coin", 
                    currentPercent, 
                    currentPercent, 
                    false, 
                    false, 
                    string.Empty, 
                    Translation.SP.GetTranslation("BONUS_GOLD"));
            }
        }

        // Haste is scaled by 100 and rounded with no offset, so 0.15 becomes 15; no "%" unit is
        // passed, unlike Heal.
        if (Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Haste > 0)
        {
            if (Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Haste > 0)
            {
                if (Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Haste > Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Haste)
                {
                    int currentPercent = Mathf.RoundToInt(
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Haste * 100);
                    int nextPercent = Mathf.RoundToInt(Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Haste * 100);
                    int maxPercent = Mathf.RoundToInt(Academy.SP.AcademyUpgrades[upgradeId].MaxUpgrade.Haste * 100);
                    this.SetCurrentParameters(
                        currentPercent, 
                        "icon_booster", 
                        nextPercent, 
                        maxPercent, 
                        false, 
                        true, 
                        string.Empty, 
                        Translation.SP.GetTranslation("HASTE"));
                }
                else
                {
                    int currentPercent = Mathf.RoundToInt(Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Haste * 100);
                    this.SetCurrentParameters(
                        currentPercent, 
                        "icon_booster", 
                        currentPercent, 
                        currentPercent, 
                        false, 
                        false, 
                        string.Empty, 
                        Translation.SP.GetTranslation("HASTE"));
                }
            }
            else
            {
                int currentPercent = Mathf.RoundToInt(Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Haste * 100);
                this.SetCurrentParameters(
                    currentPercent, 
                    "icon_booster", 
                    currentPercent, 
                    currentPercent, 
                    false, 
                    false, 
                    string.Empty, 
                    Translation.SP.GetTranslation("HASTE"));
            }
        }

        // Resurrect is converted like Haste: 0.3 becomes 30. It reuses Heal's icon.
        if (Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Resurrect > 0)
        {
            if (Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Resurrect > 0)
            {
                if (Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Resurrect > Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Resurrect)
                {
                    int currentPercent = Mathf.RoundToInt(
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Resurrect * 100);
                    int nextPercent = Mathf.RoundToInt(
                        Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.Resurrect * 100);
                    int maxPercent = Mathf.RoundToInt(
                        Academy.SP.AcademyUpgrades[upgradeId].MaxUpgrade.Resurrect * 100);
                    this.SetCurrentParameters(
                        currentPercent, 
                        "icon_verteidigung", 
                        nextPercent, 
                        maxPercent, 
                        false, 
                        true, 
                        string.Empty, 
                        Translation.SP.GetTranslation("RESURRECT"));
                }
                else
                {
                    int currentPercent = Mathf.RoundToInt(
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Resurrect * 100);
                    this.SetCurrentParameters(
                        currentPercent, 
                        "icon_verteidigung", 
                        currentPercent, 
                        currentPercent, 
                        false, 
                        false, 
                        string.Empty, 
                        Translation.SP.GetTranslation("RESURRECT"));
                }
            }
            else
            {
                int currentPercent = Mathf.RoundToInt(Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.Resurrect * 100);
                this.SetCurrentParameters(
                    currentPercent, 
                    "icon_verteidigung", 
                    currentPercent, 
                    currentPercent, 
                    false, 
                    false, 
                    string.Empty, 
                    Translation.SP.GetTranslation("RESURRECT"));
            }
        }

        // SpellDuration is passed without scaling and uses the same "uhr" icon as the production
        // time row.
        if (Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.SpellDuration > 0)
        {
            if (Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.SpellDuration > 0)
            {
                if (Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.SpellDuration > Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.SpellDuration)
                {
                    this.SetCurrentParameters(
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.SpellDuration, 
                        "uhr", 
                        Academy.SP.AcademyUpgrades[upgradeId].NextUpgrade.SpellDuration, 
                        Academy.SP.AcademyUpgrades[upgradeId].MaxUpgrade.SpellDuration, 
                        false, 
                        true, 
                        string.Empty, 
                        Translation.SP.GetTranslation("SPELL_DURATION"));
                }
                else
                {
                    this.SetCurrentParameters(
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.SpellDuration, 
                        "uhr", 
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.SpellDuration, 
                        Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.SpellDuration, 
                        false, 
                        false, 
                        string.Empty, 
                        Translation.SP.GetTranslation("SPELL_DURATION"));
                }
            }
            else
            {
                this.SetCurrentParameters(
                    Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.SpellDuration, 
                    "uhr", 
                    Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.SpellDuration, 
                    Academy.SP.AcademyUpgrades[upgradeId].CurrentValues.SpellDuration, 
                    false, 
                    false, 
                    string.Empty, 
                    Translation.SP.GetTranslation("SPELL_DURATION"));
            }
        }

        // Set after every stat row exists, so the grid lays out the whole list in the fixed order
        // Damage, SpecialDamage, Heal, Hitpoints, Gold, Haste, Resurrect, SpellDuration.
        this.UpgradeInfo.repositionNow = true;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Awakes this instance.
    /// </summary>
    private void Awake()
    {
        // Only the first instance to wake becomes SP; a later one leaves it unchanged.
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// Sets the current parameters.
    /// </summary>
    ///
    /// <param name="amount">
    /// The amount.
    /// </param>
    /// <param name="icon">
    /// The icon.
    /// </param>
    /// <param name="upgradeAmount">
    /// The upgrade amount.
    /// </param>
    /// <param name="maxAmount">
    /// The max amount.
    /// </param>
    /// <param name="showTime">
    /// The show time.
    /// </param>
    /// <param name="nextUpgradeAvailable">
    /// if set to <c>true</c> [next upgrade available].
    /// </param>
    /// <param name="unit">
    /// The unit.
    /// </param>
    /// <param name="description">
    /// The description.
    /// </param>
    private void SetCurrentParameters(
        int amount, 
        string icon, 
        int upgradeAmount, 
        int maxAmount, 
        bool showTime, 
        bool nextUpgradeAvailable, 
        string unit, 
        string description)
    {
        // Instantiated at the origin, then parented under the UpgradeInfo grid.
        GameObject item = Instantiate(this.CurrentUpgrade, new Vector3(), new Quaternion()) as GameObject;
        item.transform.parent = this.UpgradeInfo.transform;
        // Local scale is reset to 1 after reparenting, because setting transform.parent keeps the
        // world scale.
        item.transform.localScale = new Vector3(1, 1, 1);

        // Init receives nextUpgradeAvailable before showTime, the reverse of this method's
        // parameter order. Every call from SetDetail passes showTime false.
        item.GetComponent<UpgradeBar>().Init(
            amount, icon, upgradeAmount, maxAmount, nextUpgradeAvailable, showTime, unit, description);
        // The name uses the count before Add, so rows are parameter_0, parameter_1 and so on,
        // restarting at 0 after SetDetail clears the list.
        item.name = "parameter_" + this.upgradeInfos.Count;

        this.upgradeInfos.Add(item);
    }

    /// <summary>
    /// Sets the resource.
    /// </summary>
    ///
    /// <param name="id">
    /// The identifier.
    /// </param>
    /// <param name="amount">
    /// The amount.
    /// </param>
    /// <param name="icon">
    /// The icon.
    /// </param>
    private void SetResource(GameResources.RessourceTyp id, int amount, string icon)
    {
        // Same create, parent and rescale steps as SetCurrentParameters, but with RessourcePrefab
        // under RessourceGrid.
        GameObject item = Instantiate(this.RessourcePrefab, new Vector3(), new Quaternion()) as GameObject;
        item.transform.parent = this.RessourceGrid.transform;
        item.transform.localScale = new Vector3(1, 1, 1);
        item.GetComponent<ResourceChildren>().SetResourceData(id, amount, icon);
        // Cost rows and the time row share this counter because both add to resources; with two
        // costs the names are ressource_0, ressource_1 and then ressource_2 for the time row.
        item.name = "ressource_" + this.resources.Count;
        this.resources.Add(item);
    }

    /// <summary>
    /// Sets the time.
    /// </summary>
    ///
    /// <param name="id">
    /// The identifier.
    /// </param>
    /// <param name="time">
    /// The time.
    /// </param>
    /// <param name="icon">
    /// The icon.
    /// </param>
    private void SetTime(GameResources.RessourceTyp id, string time, string icon)
    {
        // Builds a row like SetResource, then passes amount 0 and icon "uhr".
        GameObject item = Instantiate(this.RessourcePrefab, new Vector3(), new Quaternion()) as GameObject;
        item.transform.parent = this.RessourceGrid.transform;
        item.transform.localScale = new Vector3(1, 1, 1);
        item.GetComponent<ResourceChildren>().SetResourceData(id, 0, icon);
        // The text set here, in white, is the formatted time string from SetDetail, shown in place
        // of a numeric amount.
        item.GetComponent<ResourceChildren>().SetResourceAmountAsString(Color.white, time);
        item.name = "ressource_" + this.resources.Count;
        this.resources.Add(item);
    }

    #endregion
}
