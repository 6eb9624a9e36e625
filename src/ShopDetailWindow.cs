/*
 * Fills a pop-up detail window with one shop entry at a time: a building, a shield booster, extra
 * fights or a resource pack. Each Set method first destroys the tiles left by the previous call,
 * starts the pop-up animation on the background and hides the content. It then switches off the
 * four optional sections and fills labels and sprites from Shop.SP entries and Translation.SP
 * lookups. Cost rows are instantiated into RessourceGrid through the SetResource overloads, and
 * unit or spell tiles into UnitGrid; the resources and units lists record them so the next call or
 * the close handler can remove them. The content stays hidden until OnFinish turns it back on, and
 * the static SP field keeps the first instance that ran Awake.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Script for the buildingdetails window.
/// </summary>
public class ShopDetailWindow : MonoBehaviour
{
    /// <summary>
    /// Static handle set by Awake to the first window that awakes; later instances leave it
    /// unchanged, and it stays null until one has awoken.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static ShopDetailWindow SP;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BuildingAim;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BuildingAttackSpeed;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BuildingDamage;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BuildingHitpoints;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BuildingRange;

    /// <summary>
    /// Stats section for defense buildings; every Set method hides it, and SetBuildingData shows it
    /// again only for the defense type.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Defense;

    /// <summary>
    /// Plus sign between the first two input slots, shown only when a production building has
    /// exactly two inputs.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Plus;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ProductAmount;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite ProductIcon;

    /// <summary>
    /// Section showing a production building's inputs and its single output.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Production;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite ProductionIcon;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ProductionName;

    /// <summary>
    /// RenderingPicture and ShopPicture work as a pair: buildings set a sprite here and "none" on
    /// ShopPicture, while every other entry kind does the reverse.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite RenderingPicture;

    /// <summary>
    /// Resource1 and Resource2 hold the two inputs of a two-input recipe; Resource3 is the single
    /// slot used for any other input count.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Resource1;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Resource1Amount;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Resource1Icon;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Resource2;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Resource2Amount;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Resource2Icon;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Resource3;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Resource3Amount;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite Resource3Icon;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite ResourceIcon;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ResourceName;

    /// <summary>
    /// Section naming the resource that a resource building yields.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ResourceProduction;

    /// <summary>
    /// Parent for the cost tiles made by SetResource; the same tiles are also tracked in the
    /// resources list so they can be destroyed.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIGrid RessourceGrid;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject RessourcePrefab;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ShopDescription;

    /// <summary>
    /// Hidden by every Set method while the pop-up animation runs and shown again only by OnFinish.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ShopDetailContent;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ShopName;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite ShopPicture;

    /// <summary>
    /// Parent for unit or spell tiles made from UnitPrefab; the tiles are tracked in the units
    /// list.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIGrid UnitGrid;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject UnitPrefab;

    /// <summary>
    /// Section holding the unit or spell list, shown for unit-producing buildings and for the
    /// laboratory.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject UnitProduction;

    /// <summary>
    /// Scroll view whose position and panel clip offset SetBuildingData resets each time a unit or
    /// spell list is built.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform UnitScrollview;

    /// <summary>
    /// Carries the PopUpAnimation component that each Set method starts.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject WindowBG;

    /// <summary>
    /// Cost tiles created since the last clear; they are destroyed and the list emptied at the
    /// start of each Set method and on close.
    /// </summary>
    private List<GameObject> resources = new List<GameObject>();

    /// <summary>
    /// Unit and spell tiles, cleared on the same schedule as the cost tiles.
    /// </summary>
    private List<GameObject> units = new List<GameObject>();

    /// <summary>
    ///  If close button is pressed.
    /// </summary>
    public void OnClickCloseWindow()
    {
        // Destroys every tile so none survive into the next opening, then hands control back to
        // the shop menu state.
        if (this.resources.Count > 0)
        {
            this.resources.ForEach(obj => Destroy(obj));
            this.resources.Clear();
        }

        if (this.units.Count > 0)
        {
            this.units.ForEach(obj => Destroy(obj));
            this.units.Clear();
        }

        MenuController.SP.SwitchMenuState(MenuController.MenuStates.shop);
    }

    public void OnFinish()
    {
        // The Set methods leave the content inactive while the background animates; this is the
        // only place in this class that turns it back on, so nothing shows if it is never called.
        this.ShopDetailContent.SetActive(true);
    }

    /// <summary>
    /// Sets the data for building detail window.
    /// </summary>
    public void SetBuildingData(int currentBuilding)
    {
        // Tiles from the previous entry are destroyed and the lists emptied; without this the
        // grids would keep the old rows beside the new ones. Unity's Destroy removes the objects
        // at the end of the frame, but Clear empties the list at once, so new tile names start
        // again at index 0.
        if (this.resources.Count > 0)
        {
            this.resources.ForEach(obj => Destroy(obj));
            this.resources.Clear();
        }

        if (this.units.Count > 0)
        {
            this.units.ForEach(obj => Destroy(obj));
            this.units.Clear();
        }

        // Starts the opening animation and hides the content until OnFinish shows it.
        this.WindowBG.GetComponent<PopUpAnimation>().StartAnimation();
        this.ShopDetailContent.SetActive(false);

        // The picture name is Model plus an offset: 2 for most buildings, 9 for defense and
        // wall. With Model 3 that gives "Building_5" or "Building_12".
        int spritenumber = 2;
        if (Shop.SP.ShopBuildingEntries[currentBuilding].Type == (int)Building.BuildingTypes.defense ||
            Shop.SP.ShopBuildingEntries[currentBuilding].Type == (int)Building.BuildingTypes.wall)
        {
            spritenumber = 9;
        }

        this.RenderingPicture.spriteName = "Building_" + (Shop.SP.ShopBuildingEntries[currentBuilding].Model + spritenumber);
        // The shop icon is blanked because building entries only use the rendering picture.
        this.ShopPicture.spriteName = "none";

        this.ShopName.text = Shop.SP.ShopBuildingEntries[currentBuilding].Name;
        // The description key uses the shop index itself, so index 4 reads
        // "SHOP_BUILDING_DESCRIPTION_4"; the branches below replace placeholders inside this text.
        string description = Translation.SP.GetTranslation("SHOP_BUILDING_DESCRIPTION_" + currentBuilding);
        // All four sections are hidden so only the one matching the type is shown; a type without
        // a branch here, such as wall, shows none of them.
        this.Defense.SetActive(false);
        this.UnitProduction.SetActive(false);
        this.Production.SetActive(false);
        this.ResourceProduction.SetActive(false);
        if (Shop.SP.ShopBuildingEntries[currentBuilding].Type == (int)Building.BuildingTypes.defense)
        {
            // Builds the text for the ##Type## placeholder: with both flags it is the
            // ATTACK_TYPE_0 text, the AND text and the ATTACK_TYPE_1 text joined by spaces; with
            // one flag just that text; with neither an empty string.
            string attack = string.Empty;
            if (Shop.SP.ShopBuildingEntries[currentBuilding].AttackTypeGround)
            {
                attack += Translation.SP.GetTranslation("ATTACK_TYPE_0");
                if (Shop.SP.ShopBuildingEntries[currentBuilding].AttackTypeAir)
                {
                    attack = attack + " " + Translation.SP.GetTranslation("AND") + " ";
                }
            }

            if (Shop.SP.ShopBuildingEntries[currentBuilding].AttackTypeAir)
            {
                attack += Translation.SP.GetTranslation("ATTACK_TYPE_1");
            }

            description = description.Replace("##Type##", attack);

            // Numbers use the "n0" format in the player's culture, so 12500 reads "12,500" in an
            // English culture and "12.500" in a German one.
            this.BuildingHitpoints.text = Shop.SP.ShopBuildingEntries[currentBuilding].Hitpoints.ToString("n0", Player.SP.Culture_Info);
            this.BuildingDamage.text = Shop.SP.ShopBuildingEntries[currentBuilding].Defense.Damage.ToString("n0", Player.SP.Culture_Info);
            // AttackScope 0 means a single target and -1 several targets; any other value is
            // printed after the area text, so 3 gives the AREA_TARGET text followed by " 3".
            if (Shop.SP.ShopBuildingEntries[currentBuilding].Defense.AttackScope == 0)
            {
                this.BuildingAim.text = Translation.SP.GetTranslation("SINGLE_TARGET");
            }
            else if (Shop.SP.ShopBuildingEntries[currentBuilding].Defense.AttackScope == -1)
            {
                this.BuildingAim.text = Translation.SP.GetTranslation("MULTI_TARGET");
            }
            else
            {
                this.BuildingAim.text = Translation.SP.GetTranslation("AREA_TARGET") + " " + Shop.SP.ShopBuildingEntries[currentBuilding].Defense.AttackScope;
            }

            // Turns seconds between shots into shots per minute, rounding up: AttackSpeed 1.5
            // gives 40, and 0.7 gives 60 / 0.7 = 85.7, shown as 86.
            this.BuildingAttackSpeed.text = Mathf.CeilToInt(60f / Shop.SP.ShopBuildingEntries[currentBuilding].Defense.AttackSpeed).ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("SHOOT_PER_MINUTE");
            // The shown range is one more than the stored value, so a stored 4 is displayed as
            // "5".
            this.BuildingRange.text = (Shop.SP.ShopBuildingEntries[currentBuilding].Defense.AttackRange + 1).ToString("n0", Player.SP.Culture_Info);

            this.Defense.SetActive(true);
        }
        else if (Shop.SP.ShopBuildingEntries[currentBuilding].Type == (int)Building.BuildingTypes.resource)
        {
            // The building's ResourceID drives the placeholder text, the icon sprite name and the
            // name label alike.
            description = description.Replace("##Resource##", Translation.SP.GetTranslation("RESOURCE_" + Shop.SP.ShopBuildingEntries[currentBuilding].ResourceID));
            this.ResourceProduction.SetActive(true);
            this.ResourceIcon.spriteName = "ressourceIcon_" + Shop.SP.ShopBuildingEntries[currentBuilding].ResourceID;
            this.ResourceName.text = Translation.SP.GetTranslation("RESOURCE_" + Shop.SP.ShopBuildingEntries[currentBuilding].ResourceID);
        }
        else if (Shop.SP.ShopBuildingEntries[currentBuilding].Type == (int)Building.BuildingTypes.production)
        {
            // The output resource fills ##Product## and the output icon and name; the input slots
            // are set below.
            description = description.Replace("##Product##", Translation.SP.GetTranslation("RESOURCE_" + Shop.SP.ShopBuildingEntries[currentBuilding].ResourceID));

            this.ProductionIcon.spriteName = "ressourceIcon_" + Shop.SP.ShopBuildingEntries[currentBuilding].ResourceID;
            this.ProductionName.text = Translation.SP.GetTranslation("RESOURCE_" + Shop.SP.ShopBuildingEntries[currentBuilding].ResourceID);

            this.Production.SetActive(true);
            // Exactly two inputs use slots 1 and 2 with the plus sign; any other count uses slot 3
            // with Input[0] only, so that branch needs at least one input and ignores any beyond
            // the first.
            if (Shop.SP.ShopBuildingEntries[currentBuilding].Input.Count == 2)
            {
                this.Resource1.SetActive(true);
                this.Resource2.SetActive(true);
                this.Resource3.SetActive(false);

                this.Plus.SetActive(true);

                this.Resource1Amount.text = Shop.SP.ShopBuildingEntries[currentBuilding].Input[0].Amount + "x";
                this.Resource1Icon.spriteName = "ressourceIcon_" + (int)Shop.SP.ShopBuildingEntries[currentBuilding].Input[0].Resource;
                this.Resource2Amount.text = Shop.SP.ShopBuildingEntries[currentBuilding].Input[1].Amount + "x";
                this.Resource2Icon.spriteName = "ressourceIcon_" + (int)Shop.SP.ShopBuildingEntries[currentBuilding].Input[1].Resource;
            }
            else
            {
                this.Resource1.SetActive(false);
                this.Resource2.SetActive(false);
                this.Resource3.SetActive(true);

                this.Plus.SetActive(false);

                this.Resource3Amount.text = Shop.SP.ShopBuildingEntries[currentBuilding].Input[0].Amount + "x";
                this.Resource3Icon.spriteName = "ressourceIcon_" + (int)Shop.SP.ShopBuildingEntries[currentBuilding].Input[0].Resource;
            }

            // The output side always shows a quantity of one.
            this.ProductAmount.text = 1 + "x";
            this.ProductIcon.spriteName = "ressourceIcon_" + Shop.SP.ShopBuildingEntries[currentBuilding].ResourceID;
        }
        else if (Shop.SP.ShopBuildingEntries[currentBuilding].Type == (int)Building.BuildingTypes.warfactory ||
            Shop.SP.ShopBuildingEntries[currentBuilding].Type == (int)Building.BuildingTypes.airfield
            || Shop.SP.ShopBuildingEntries[currentBuilding].Type == (int)Building.BuildingTypes.barracks
            || Shop.SP.ShopBuildingEntries[currentBuilding].Type == (int)Building.BuildingTypes.archery)
        {
            this.UnitProduction.SetActive(true);

            // Copies the unit configs into a new list so sorting does not touch the config
            // collection. After sorting by BuildingLevel ascending, only units whose
            // ProductionBuilding equals this building's type get tiles, so the tiles run from
            // lowest level up; List.Sort is unstable, so units sharing a level have no fixed order
            // among themselves.
            List<FightingUnits.FightingUnitData> newUnitList = new List<FightingUnits.FightingUnitData>(FightingUnits.SP.UnitsConfig.Values);

            newUnitList.Sort(new UnitLevelComparer());

            for (int i = 0; i < newUnitList.Count; i++)
            {
                if (newUnitList[i].ProductionBuilding == Shop.SP.ShopBuildingEntries[currentBuilding].Type)
                {
                    this.SetUnits(newUnitList[i], Shop.SP.ShopBuildingEntries[currentBuilding].Name);
                }
            }

            // Asks the grid to lay out the newly added tiles.
            this.UnitGrid.repositionNow = true;

            // The position x of -225 and clip offset x of 225 are set as opposites, the way a
            // scroll shifts them, so each opening starts at the same scroll point rather than
            // where the last list was left.
            this.UnitScrollview.localPosition = new Vector3(-225f, this.UnitScrollview.localPosition.y, this.UnitScrollview.localPosition.z);
            this.UnitScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(225f, this.UnitScrollview.GetComponent<UIPanel>().clipOffset.y);
        }
        else if (Shop.SP.ShopBuildingEntries[currentBuilding].Type == (int)Building.BuildingTypes.laboratory)
        {
            this.UnitProduction.SetActive(true);

            // Unlike the unit branch, every spell in the config gets a tile, with no filter on
            // building type; they are ordered by BuildingLevel ascending.
            List<FightingSpells.FightingSpellsData> newSpellList = new List<FightingSpells.FightingSpellsData>(FightingSpells.SP.SpellsConfig.Values);

            newSpellList.Sort(new SpellLevelComparer());

            for (int i = 0; i < newSpellList.Count; i++)
            {
                this.SetSpells(newSpellList[i], Shop.SP.ShopBuildingEntries[currentBuilding].Name);
            }

            this.UnitGrid.repositionNow = true;

            this.UnitScrollview.localPosition = new Vector3(-225f, this.UnitScrollview.localPosition.y, this.UnitScrollview.localPosition.z);
            this.UnitScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(225f, this.UnitScrollview.GetComponent<UIPanel>().clipOffset.y);
        }

        // Set after the branches so the placeholder replacements are included; types without a
        // branch keep the translated text unchanged.
        this.ShopDescription.text = description;

        // One cost tile is added for each price above zero, coins first and then each resource in
        // the fixed order below; zero prices add nothing, so the number of cost tiles varies per
        // building.
        if (Shop.SP.ShopBuildingEntries[currentBuilding].PriceCoins > 0)
        {
            this.SetResource(GameResources.RessourceTyp.coins, Shop.SP.ShopBuildingEntries[currentBuilding].PriceCoins, "Icon_coin");
        }

        if (Shop.SP.ShopBuildingEntries[currentBuilding].Resources.Hydrogen > 0)
        {
            this.SetResource(GameResources.RessourceTyp.hydrogen, Shop.SP.ShopBuildingEntries[currentBuilding].Resources.Hydrogen, "ressourceIcon_" + (int)GameResources.RessourceTyp.hydrogen);
        }

        if (Shop.SP.ShopBuildingEntries[currentBuilding].Resources.Oil > 0)
        {
            this.SetResource(GameResources.RessourceTyp.oil, Shop.SP.ShopBuildingEntries[currentBuilding].Resources.Oil, "ressourceIcon_" + (int)GameResources.RessourceTyp.oil);
        }

        if (Shop.SP.ShopBuildingEntries[currentBuilding].Resources.Mineral > 0)
        {
            this.SetResource(GameResources.RessourceTyp.mineral, Shop.SP.ShopBuildingEntries[currentBuilding].Resources.Mineral, "ressourceIcon_" + (int)GameResources.RessourceTyp.mineral);
        }

        if (Shop.SP.ShopBuildingEntries[currentBuilding].Resources.Water > 0)
        {
            this.SetResource(GameResources.RessourceTyp.water, Shop.SP.ShopBuildingEntries[currentBuilding].Resources.Water, "ressourceIcon_" + (int)GameResources.RessourceTyp.water);
        }

        if (Shop.SP.ShopBuildingEntries[currentBuilding].Resources.IronOre > 0)
        {
            this.SetResource(GameResources.RessourceTyp.ironOre, Shop.SP.ShopBuildingEntries[currentBuilding].Resources.IronOre, "ressourceIcon_" + (int)GameResources.RessourceTyp.ironOre);
        }

        if (Shop.SP.ShopBuildingEntries[currentBuilding].Resources.Algae > 0)
        {
            this.SetResource(GameResources.RessourceTyp.algae, Shop.SP.ShopBuildingEntries[currentBuilding].Resources.Algae, "ressourceIcon_" + (int)GameResources.RessourceTyp.algae);
        }

        if (Shop.SP.ShopBuildingEntries[currentBuilding].Resources.ProteinPowder > 0)
        {
            this.SetResource(GameResources.RessourceTyp.proteinPowder, Shop.SP.ShopBuildingEntries[currentBuilding].Resources.ProteinPowder, "ressourceIcon_" + (int)GameResources.RessourceTyp.proteinPowder);
        }

        if (Shop.SP.ShopBuildingEntries[currentBuilding].Resources.Fuel > 0)
        {
            this.SetResource(GameResources.RessourceTyp.fuel, Shop.SP.ShopBuildingEntries[currentBuilding].Resources.Fuel, "ressourceIcon_" + (int)GameResources.RessourceTyp.fuel);
        }

        if (Shop.SP.ShopBuildingEntries[currentBuilding].Resources.Crystal > 0)
        {
            this.SetResource(GameResources.RessourceTyp.crystal, Shop.SP.ShopBuildingEntries[currentBuilding].Resources.Crystal, "ressourceIcon_" + (int)GameResources.RessourceTyp.crystal);
        }

        if (Shop.SP.ShopBuildingEntries[currentBuilding].Resources.EnergyDrink > 0)
        {
            this.SetResource(GameResources.RessourceTyp.energyDrink, Shop.SP.ShopBuildingEntries[currentBuilding].Resources.EnergyDrink, "ressourceIcon_" + (int)GameResources.RessourceTyp.energyDrink);
        }

        if (Shop.SP.ShopBuildingEntries[currentBuilding].Resources.Ammo > 0)
        {
            this.SetResource(GameResources.RessourceTyp.ammo, Shop.SP.ShopBuildingEntries[currentBuilding].Resources.Ammo, "ressourceIcon_" + (int)GameResources.RessourceTyp.ammo);
        }

        if (Shop.SP.ShopBuildingEntries[currentBuilding].Resources.Gas > 0)
        {
            this.SetResource(GameResources.RessourceTyp.gas, Shop.SP.ShopBuildingEntries[currentBuilding].Resources.Gas, "ressourceIcon_" + (int)GameResources.RessourceTyp.gas);
        }

        // These two tiles are always added last: the amount built against the maximum as text such
        // as "3 / 5", and the build duration formatted as hours, minutes and seconds with the
        // "uhr" icon.
        this.SetResource(GameResources.RessourceTyp.buildingPermissions, Shop.SP.ShopBuildingEntries[currentBuilding].CurrentAmount + " / " + Shop.SP.ShopBuildingEntries[currentBuilding].MaxAmount, "buildingPermission");
        this.SetResource(GameResources.RessourceTyp.coins, TimeAddon.ConvertSecondsToTimeString(Shop.SP.ShopBuildingEntries[currentBuilding].Duration, TimeAddon.TimeFormatOptions.HoursMinutesSeconds), "uhr");

        // Requested once, after every tile for this entry has been added.
        this.RessourceGrid.repositionNow = true;
    }

    /// <summary>
    /// Shows a shield entry from ShopShieldEntries with a fixed icon and info text, a price tile
    /// and a duration tile; the cleanup and section reset match SetBuildingData.
    /// </summary>
    public void SetDefenseBoosterData(int currentShield)
    {
        if (this.resources.Count > 0)
        {
            this.resources.ForEach(obj => Destroy(obj));
            this.resources.Clear();
        }

        if (this.units.Count > 0)
        {
            this.units.ForEach(obj => Destroy(obj));
            this.units.Clear();
        }

        this.WindowBG.GetComponent<PopUpAnimation>().StartAnimation();
        this.ShopDetailContent.SetActive(false);
        this.Defense.SetActive(false);
        this.UnitProduction.SetActive(false);
        this.Production.SetActive(false);
        this.ResourceProduction.SetActive(false);

        this.ShopPicture.spriteName = "Icon_shield_activ";
        this.RenderingPicture.spriteName = "none";

        this.ShopName.text = Shop.SP.ShopShieldEntries[currentShield].Name;
        this.ShopDescription.text = Translation.SP.GetTranslation("SHOP_SHIELD_INFO");

        // The price tile passes the none type with a numeric amount, while the duration tile uses
        // the text overload.
        this.SetResource(GameResources.RessourceTyp.none, Shop.SP.ShopShieldEntries[currentShield].PriceCoins, "Icon_coin");
        this.SetResource(GameResources.RessourceTyp.coins, TimeAddon.ConvertSecondsToTimeString(Shop.SP.ShopShieldEntries[currentShield].Duration, TimeAddon.TimeFormatOptions.HoursMinutesSeconds), "uhr");

        this.RessourceGrid.repositionNow = true;
    }

    /// <summary>
    /// Shows the offer for extra fights, with name and description from translation keys and prices
    /// taken from the player's fight info rather than from a shop entry.
    /// </summary>
    public void SetFightMaximumData()
    {
        if (this.resources.Count > 0)
        {
            this.resources.ForEach(obj => Destroy(obj));
            this.resources.Clear();
        }

        if (this.units.Count > 0)
        {
            this.units.ForEach(obj => Destroy(obj));
            this.units.Clear();
        }

        this.WindowBG.GetComponent<PopUpAnimation>().StartAnimation();
        this.ShopDetailContent.SetActive(false);
        this.Defense.SetActive(false);
        this.UnitProduction.SetActive(false);
        this.Production.SetActive(false);
        this.ResourceProduction.SetActive(false);

        this.ShopPicture.spriteName = "icn_fight";
        this.RenderingPicture.spriteName = "none";

        this.ShopName.text = Translation.SP.GetTranslation("FIGHTING_MAXIMUM");
        this.ShopDescription.text = Translation.SP.GetTranslation("SHOP_FIGHT_MAXIMUM_INFO");

        this.SetResource(GameResources.RessourceTyp.none, Player.SP.CurrentPlayerData.FightsInfo.PriceMaximum, "Icon_coin");
        // Shows the current fight count plus one, so a CurrentFights of 2 displays 3.
        this.SetResource(GameResources.RessourceTyp.coins, Player.SP.CurrentPlayerData.FightsInfo.CurrentFights + 1, "icn_fight");

        this.RessourceGrid.repositionNow = true;
    }

    /// <summary>
    /// Shows a resource pack from ShopResourceEntries; the Resources value cast to int builds the
    /// icon name and both translation keys.
    /// </summary>
    public void SetResourceData(int currentResource)
    {
        if (this.resources.Count > 0)
        {
            this.resources.ForEach(obj => Destroy(obj));
            this.resources.Clear();
        }

        if (this.units.Count > 0)
        {
            this.units.ForEach(obj => Destroy(obj));
            this.units.Clear();
        }

        this.WindowBG.GetComponent<PopUpAnimation>().StartAnimation();
        this.ShopDetailContent.SetActive(false);
        this.Defense.SetActive(false);
        this.UnitProduction.SetActive(false);
        this.Production.SetActive(false);
        this.ResourceProduction.SetActive(false);

        this.ShopPicture.spriteName = "ressourceIcon_" + (int)Shop.SP.ShopResourceEntries[currentResource].Resources;
        this.RenderingPicture.spriteName = "none";

        // The title joins the pack amount, "x " and the translated name, so an amount of 500 reads
        // "500x " followed by the name.
        this.ShopName.text = Shop.SP.ShopResourceEntries[currentResource].Amount + "x " + Translation.SP.GetTranslation("RESOURCE_" + (int)Shop.SP.ShopResourceEntries[currentResource].Resources);
        this.ShopDescription.text = Translation.SP.GetTranslation("RESOURCE_DESCRIPTION_" + (int)Shop.SP.ShopResourceEntries[currentResource].Resources);

        this.SetResource(GameResources.RessourceTyp.none, Shop.SP.ShopResourceEntries[currentResource].PriceCoins, "Icon_coin");
        // The second tile shows how much of that resource Storage.SP holds, prefixed with "x", so
        // 12500 reads "x12,500" in an English culture.
        this.SetResource(GameResources.RessourceTyp.coins, "x" + Storage.SP.StorageResources[Shop.SP.ShopResourceEntries[currentResource].Resources].Amount.ToString("n0", Player.SP.Culture_Info), "Icon_storage");

        this.RessourceGrid.repositionNow = true;
    }

    private void Awake()
    {
        // Only the first instance is stored; a second window awaking later does not replace it.
        if (SP == null)
        {
            SP = this;
        }
    }

    private void SetResource(GameResources.RessourceTyp id, int amount, string icon)
    {
        // The tile is created at the origin and then reparented; setting transform.parent keeps
        // the world scale, so the local scale is reset to 1 to match the grid.
        GameObject resource = Instantiate(this.RessourcePrefab, default(Vector3), default(Quaternion)) as GameObject;
        resource.transform.parent = this.RessourceGrid.transform;
        resource.transform.localScale = new Vector3(1, 1, 1);
        resource.GetComponent<ResourceChildren>().SetResourceData(id, amount, icon);
        // The name uses the list count before Add, so tiles are numbered 0, 1, 2 in creation
        // order.
        resource.name = "ressource_" + this.resources.Count;
        this.resources.Add(resource);
    }

    private void SetResource(GameResources.RessourceTyp id, string text, string icon)
    {
        // Text variant: the same tile is made with an amount of 0, then its amount label is
        // overwritten with the given text in white, as used for durations, "3 / 5" counts and
        // storage amounts.
        GameObject resource = Instantiate(this.RessourcePrefab, default(Vector3), default(Quaternion)) as GameObject;
        resource.transform.parent = this.RessourceGrid.transform;
        resource.transform.localScale = new Vector3(1, 1, 1);
        resource.GetComponent<ResourceChildren>().SetResourceData(id, 0, icon);
        resource.GetComponent<ResourceChildren>().SetResourceAmountAsString(Color.white, text);
        resource.name = "ressource_" + this.resources.Count;
        this.resources.Add(resource);
    }

    private void SetSpells(FightingSpells.FightingSpellsData spell, string buildingName)
    {
        // Adds one spell tile from the shared UnitPrefab to UnitGrid and records it in units,
        // named "spell_" plus its position in that list.
        GameObject spellTile = Instantiate(this.UnitPrefab, default(Vector3), default(Quaternion)) as GameObject;
        spellTile.transform.parent = this.UnitGrid.transform;
        spellTile.transform.localScale = new Vector3(1, 1, 1);
        spellTile.GetComponent<ShopDetailUnit>().SetSpellData(spell, buildingName);
        spellTile.name = "spell_" + this.units.Count;
        this.units.Add(spellTile);
    }

    private void SetUnits(FightingUnits.FightingUnitData unit, string buildingName)
    {
        // Adds one unit tile the same way, named "unit_" with the same counter that spell tiles
        // use.
        GameObject unitTile = Instantiate(this.UnitPrefab, default(Vector3), default(Quaternion)) as GameObject;
        unitTile.transform.parent = this.UnitGrid.transform;
        unitTile.transform.localScale = new Vector3(1, 1, 1);
        unitTile.GetComponent<ShopDetailUnit>().SetUnitData(unit, buildingName);
        unitTile.name = "unit_" + this.units.Count;
        this.units.Add(unitTile);
    }

    private class SpellLevelComparer : IComparer<FightingSpells.FightingSpellsData>
    {
        /// <summary>
        /// Orders spells by BuildingLevel ascending: a lower level returns -1, an equal one 0 and a
        /// higher one 1.
        /// </summary>
        public int Compare(FightingSpells.FightingSpellsData a, FightingSpells.FightingSpellsData b)
        {
            if (a.BuildingLevel == b.BuildingLevel)
            {
                return 0;
            }

            if (a.BuildingLevel > b.BuildingLevel)
            {
                return 1;
            }

            return -1;
        }
    }

    private class UnitLevelComparer : IComparer<FightingUnits.FightingUnitData>
    {
        /// <summary>
        /// Same ascending BuildingLevel order for units, applied before the list is filtered by
        /// production building.
        /// </summary>
        public int Compare(FightingUnits.FightingUnitData a, FightingUnits.FightingUnitData b)
        {
            if (a.BuildingLevel == b.BuildingLevel)
            {
                return 0;
            }

            if (a.BuildingLevel > b.BuildingLevel)
            {
                return 1;
            }

            return -1;
        }
    }
}
