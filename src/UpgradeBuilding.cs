/*
 * Drives an upgrade panel for one building in the current sector. Init hides the content, records
 * the building id, sends an upgrade-data request and collects the walls in the same row.
 * UpdateInfo then rebuilds the panel from Building.SP.CurrentUpgradeData and MaxUpgradeData: it
 * destroys the rows it spawned before, adds parameter bars and cost rows, and shows the button
 * groups that match the building type and player level. SetInstance must run before UpdateInfo,
 * because it creates the lists that UpdateInfo walks. The click handlers start upgrades through
 * UpgradeController or network requests, using the stored building id.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class UpgradeBuilding : MonoBehaviour
{
    /// <summary>
    /// Working buffer for the instant-upgrade confirmation text. OnClickInstantUpgrade rebuilds it
    /// on every click, so it holds no state between popups.
    /// </summary>
    private string popupText = string.Empty;
    
    /// <summary>
    /// Cost rows instantiated under DetailCostsGrid by SetCosts. The list is null until SetInstance
    /// creates it, so calling UpdateInfo before SetInstance throws a NullReferenceException.
    /// </summary>
    private List<GameObject> costsItems;
    /// <summary>
    /// Parameter bars under CurrentParametersGrid. Its count gives each new bar its name suffix, so
    /// it must be cleared before rebuilding for the names to restart at parameter_0.
    /// </summary>
    private List<GameObject> currentParametersItems;
    /// <summary>
    /// Key into Building.SP.SectorBuildings, set by Init. Every other method indexes the dictionary
    /// with it, so an id that is no longer in the dictionary throws KeyNotFoundException.
    /// </summary>
    private string currentBuildingId;
    /// <summary>
    /// Created in SetInstance and emptied in UpdateInfo together with the other two row lists.
    /// </summary>
    private List<GameObject> upgradeParametersItems;
    
    /// <summary>
    /// Wall ids from BuildingController.SP.GetAllWallsInARow for the building passed to Init.
    /// OnClickUpgradeWallRow reads it.
    /// </summary>
    private List<string> wallsInARow;
    
    /// <summary>
    /// Set by SetInstance only while it is still null, so the first instance to call it stays
    /// registered.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static UpgradeBuilding SP;
    
    /// <summary>
    /// Wall upgrade buttons. UpdateInfo shows them only for walls when the player meets MinLevel.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject AllUpgradeButtons;
    
    /// <summary>
    /// Disabled counterpart of UpgradeOnlyCoinsButton, shown for construction buildings that cannot
    /// be upgraded yet.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject InactiveUpgradeOnlyCoinsButton;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject UpgradeOnlyCoinsButton;
        
    /// <summary>
    /// Arrow1 to Arrow3 each carry a TweenPosition and a TweenAlpha, which Init rewinds.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Arrow1;
    
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Arrow2;
    
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Arrow3;
    
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BuildingDescription;
    
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ContentObject;
    
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject CostsCoins;
    
    /// <summary>
    /// Prefab cloned once per resource cost row in SetCosts.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject CostsItem;
    
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite CurrentBuildingPicture;
    
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform CurrentParametersGrid;
    
    /// <summary>
    /// Prefab cloned for every parameter bar in both parameter methods.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject CurrentUpgrade;
    
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform DetailCostsGrid;
    
    /// <summary>
    /// InactiveAllUpgradeButtons and InactiveButtons are the disabled versions of AllUpgradeButtons
    /// and UpgradeButtons. UpdateInfo shows them instead when the level check fails or no upgrade
    /// exists.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject InactiveAllUpgradeButtons;
    
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject InactiveButtons;
    
    /// <summary>
    /// InstantUpgradeCosts, UpgradeCoinsCostsInstant and UpgradeCoinsCostsOnly all show the same
    /// CurrentUpgradeData.InstantUpgradeCosts value, on different button groups.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel InstantUpgradeCosts;
    
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject UpgradeButtons;
    
    /// <summary>
    /// UpgradeCoinsCosts and UpgradeCoinsCostsBTN show PriceCoins. The BTN label is written only
    /// for non-construction buildings with a positive coin price.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UpgradeCoinsCosts;
    
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UpgradeCoinsCostsBTN;
    
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UpgradeCoinsCostsInstant;
    
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UpgradeCoinsCostsOnly;
    
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject UpgradeCoinsButtons;
    
    /// <summary>
    /// Container for level, duration and costs. UpdateInfo moves it along x to suit the layout and
    /// hides it when no upgrade exists.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject UpgradeData;
    
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UpgradeDuration;

    /// <summary>
    /// Its parent object, not the label itself, is toggled to show or hide the message.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UpgradeInfoText;
    
    /// <summary>
    /// Turns red when the player is below MinLevel and white otherwise.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UpgradePlayerLevel;
    
    public void Init(string buildingID)
    {
        // Hidden until UpdateInfo has filled in the new data. UpdateInfo reveals the content only
        // while it is inactive, so this also makes the loader background get hidden again.
        this.ContentObject.SetActive(false);
        
        // Both the position and the alpha tweens of all three arrows are rewound, so their
        // animation plays from the start each time the panel opens.
        this.Arrow1.GetComponent<TweenPosition>().ResetToBeginning();
        this.Arrow2.GetComponent<TweenPosition>().ResetToBeginning();
        this.Arrow3.GetComponent<TweenPosition>().ResetToBeginning();
        this.Arrow1.GetComponent<TweenAlpha>().ResetToBeginning();
        this.Arrow2.GetComponent<TweenAlpha>().ResetToBeginning();
        this.Arrow3.GetComponent<TweenAlpha>().ResetToBeginning();
        
        // Stored before the request is sent. UpdateInfo, the click handlers and
        // SetCurrentParameters all read this field rather than taking an id.
        this.currentBuildingId = buildingID;
        NetworkFunctionsBuildings.SP.GetUpgradeDataRequest(this.currentBuildingId);
        
        // A fresh list replaces the previous one, so walls from an earlier building never carry
        // over into OnClickUpgradeWallRow.
        this.wallsInARow = new List<string>();
        this.wallsInARow.AddRange(BuildingController.SP.GetAllWallsInARow(this.currentBuildingId));
    }

    /// <summary>
    /// Ignored while another network request is pending. The popup built in OnClickInstantUpgrade
    /// names this method as a string, so renaming it means changing that string too.
    /// </summary>
    public void InstantUpgrade()
    {
        if (!NetworkController.SP.RequestInProgress)
        {
            UpgradeController.SP.InitUpgrade(this.currentBuildingId, true);
        }
    }

    /// <summary>
    /// Does nothing during the tutorial. Otherwise it asks for confirmation before the paid instant
    /// upgrade and passes the instant cost to the popup.
    /// </summary>
    public void OnClickInstantUpgrade()
    {
        Player.PlayerData playerData = Player.SP.CurrentPlayerData;
        if (!playerData.Tutorial.IsTutorial)
        {
            this.popupText = Translation.SP.GetTranslation("UPGRADE_INSTANT_CONFIRM");
            this.popupText = this.popupText.Replace("##Name##", Building.SP.SectorBuildings[this.currentBuildingId].Name);
            // The popup shows the level the building will reach. For a building at level 3,
            // ##Level## becomes "4".
            this.popupText = this.popupText.Replace("##Level##", (Building.SP.SectorBuildings[this.currentBuildingId].Level + 1).ToString());
            PopupManager.NewPopup(this.popupText, Translation.SP.GetTranslation("UPGRADE_INSTANT_CONFIRM_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "InstantUpgrade"), Building.SP.CurrentUpgradeData.InstantUpgradeCosts);
        }
    }

    /// <summary>
    /// Allowed outside the tutorial, or inside it only at step 25. For example, at tutorial step 24
    /// the click is ignored.
    /// </summary>
    public void OnClickUpgrade()
    {
        Player.PlayerData playerData = Player.SP.CurrentPlayerData;
        if (!playerData.Tutorial.IsTutorial || (playerData.Tutorial.IsTutorial && playerData.Tutorial.TutorialStep == 25))
        {
            this.Upgrade();
        }
    }
        
    /// <summary>
    /// Selects every wall in the sector whose UpgradeLevel lies between 0 and the player level,
    /// inclusive. For a player at level 5, a wall at 5 is included, while walls at 6 or -1 are
    /// skipped. It then highlights the selected walls, hands them to the walls HUD, asks the server
    /// for their combined costs and returns to the in-game menu state.
    /// </summary>
    public void OnClickUpgradeAllWalls()
    {
        List<string> allWallsToUpgrade = new List<string>();
        
        foreach (KeyValuePair<string, Building.BuildingData> building in Building.SP.SectorBuildings)
        {
            if (building.Value.Type == Building.BuildingTypes.wall && building.Value.UpgradeLevel >= 0 && building.Value.UpgradeLevel <= Player.SP.CurrentPlayerData.PlayerLevel.Level)
            {
                allWallsToUpgrade.Add(building.Value.ID);
            }
        }
        
        BuildingController.SP.SetSelectedMaterialColor(allWallsToUpgrade);
        UpdateWallsHUD.SP.InitUpgradeWalls(Building.SP.SectorBuildings[this.currentBuildingId].Building, allWallsToUpgrade);
        NetworkFunctionsBuildings.SP.UpgradeAllWallsUpgradeCostsRequest(allWallsToUpgrade);
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }
    
    /// <summary>
    /// Uses the same level filter as OnClickUpgradeAllWalls but only over wallsInARow collected in
    /// Init. Building types are not checked here. Any id that has left SectorBuildings since Init
    /// throws when indexed.
    /// </summary>
    public void OnClickUpgradeWallRow()
    {
        List<string> allWallsToUpgrade = new List<string>();
        
        for (int i = 0; i < this.wallsInARow.Count; i++)
        {
            if (Building.SP.SectorBuildings[this.wallsInARow[i]].UpgradeLevel >= 0 && Building.SP.SectorBuildings[this.wallsInARow[i]].UpgradeLevel <= Player.SP.CurrentPlayerData.PlayerLevel.Level)
            {
                allWallsToUpgrade.Add(this.wallsInARow[i]);
            }
        }
        
        BuildingController.SP.SetSelectedMaterialColor(allWallsToUpgrade);
        UpdateWallsHUD.SP.InitUpgradeWalls(Building.SP.SectorBuildings[this.currentBuildingId].Building, allWallsToUpgrade);
        NetworkFunctionsBuildings.SP.UpgradeAllWallsUpgradeCostsRequest(allWallsToUpgrade);
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }

    public void OpenPayment()
    {
        PaymentWindow.SP.Init();
    }

    /// <summary>
    /// The menu state is switched first, then the shop category is set on ShopWindow.SP.
    /// </summary>
    public void OpenResourceShop()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.shop);
        ShopWindow.SP.SetShopCategory(1, 0);
    }
    
    /// <summary>
    /// Must run before UpdateInfo. The three row lists are replaced on every call, and rows tracked
    /// in the old lists are not destroyed by later UpdateInfo calls.
    /// </summary>
    public void SetInstance()
    {
        if (SP == null)
        {
            SP = this;
        }
        
        this.costsItems = new List<GameObject>();
        this.upgradeParametersItems = new List<GameObject>();
        this.currentParametersItems = new List<GameObject>();
    }
    
    /// <summary>
    /// Rebuilds the whole panel from Building.SP.CurrentUpgradeData and MaxUpgradeData for
    /// currentBuildingId. It first tears down every row spawned on the previous pass, so it can be
    /// called repeatedly. It ends by revealing ContentObject the first time after Init.
    /// </summary>
    public void UpdateInfo()
    {
        for (int i = 0; i < this.costsItems.Count; i++)
        {
            // Unity's Destroy takes effect at the end of the frame. The lists are cleared right
            // away, so new rows are tracked separately from the dying ones.
            Destroy(this.costsItems[i]);
        }
        
        this.costsItems.Clear();
        
        for (int i = 0; i < this.upgradeParametersItems.Count; i++)
        {
            Destroy(this.upgradeParametersItems[i]);
        }
        
        this.upgradeParametersItems.Clear();
        
        for (int i = 0; i < this.currentParametersItems.Count; i++)
        {
            Destroy(this.currentParametersItems[i]);
        }
        
        this.currentParametersItems.Clear();
        
        // The sprite name comes from MaxModelId, for example "Building_7". The description key
        // uses the integer value of the building type.
        this.CurrentBuildingPicture.spriteName = "Building_" + Building.SP.SectorBuildings[this.currentBuildingId].MaxModelId;
        this.BuildingDescription.text = Translation.SP.GetTranslation("BUILDING_DESCRIPTION_" + (int)Building.SP.SectorBuildings[this.currentBuildingId].Type);
        
        // The hitpoints bar is added for every building type, so it is always the first row.
        this.SetCurrentParameters(Building.SP.SectorBuildings[this.currentBuildingId].HealthMax, "Icon_heart", Building.SP.CurrentUpgradeData.Health, Building.SP.MaxUpgradeData.Health, false, Translation.SP.GetTranslation("HITPOINTS"));

        // Types not listed here, such as walls and construction, get only the hitpoints bar.
        switch (Building.SP.SectorBuildings[this.currentBuildingId].Type)
        {
            case Building.BuildingTypes.barracks:
            case Building.BuildingTypes.archery:
            case Building.BuildingTypes.warfactory:
            case Building.BuildingTypes.airfield:
            case Building.BuildingTypes.laboratory:
                // The upgrade value is the current queue plus CurrentUpgradeData.ProductionQueue,
                // against a fixed maximum of 15. For a queue of 5 with an upgrade adding 2, the
                // bar goes from 5 to 7 out of 15. Most other rows pass the upgrade value directly.
                this.SetCurrentParameters(Building.SP.SectorBuildings[this.currentBuildingId].ProductionQueue, "icn_Produktionswarteschlange", Building.SP.CurrentUpgradeData.ProductionQueue + Building.SP.SectorBuildings[this.currentBuildingId].ProductionQueue, 15, false, Translation.SP.GetTranslation("PRODUCTION_QUEUE"));
                break;
            case Building.BuildingTypes.resource:
                this.SetCurrentParameters(Building.SP.SectorBuildings[this.currentBuildingId].Storage.MaxAmount, "Icon_storage", Building.SP.CurrentUpgradeData.Storage, Building.SP.MaxUpgradeData.Storage, false, Translation.SP.GetTranslation("PRODUCTION_STORAGE"));
                // The icon uses the resource this building produces, looked up by id in
                // Resource.SP.RessourceProductions. An id missing there throws.
                this.SetCurrentParameters(Building.SP.SectorBuildings[this.currentBuildingId].ProductionRate, "ressourceIcon_" + (int)Resource.SP.RessourceProductions[this.currentBuildingId].Resource, Building.SP.CurrentUpgradeData.ProductionRate, Building.SP.MaxUpgradeData.ProductionRate, true, Translation.SP.GetTranslation("PRODUCTION_RATE"));
                break;
            case Building.BuildingTypes.production:
                // Production buildings take their icon from Production.SP.WareProductions instead,
                // and their rate row comes before the storage row.
                this.SetCurrentParameters(Building.SP.SectorBuildings[this.currentBuildingId].ProductionRate, "ressourceIcon_" + (int)Production.SP.WareProductions[this.currentBuildingId].Resource, Building.SP.CurrentUpgradeData.ProductionRate, Building.SP.MaxUpgradeData.ProductionRate, true, Translation.SP.GetTranslation("PRODUCTION_RATE"));
                this.SetCurrentParameters(Building.SP.SectorBuildings[this.currentBuildingId].Storage.MaxAmount, "Icon_storage", Building.SP.CurrentUpgradeData.Storage, Building.SP.MaxUpgradeData.Storage, false, Translation.SP.GetTranslation("PRODUCTION_STORAGE"));
                break;
            case Building.BuildingTypes.storage:
                // Storage buildings show the global Storage.SP.MaxAmount rather than the
                // building's own storage.
                this.SetCurrentParameters(Storage.SP.MaxAmount, "Icon_storage", Building.SP.CurrentUpgradeData.Storage, Building.SP.MaxUpgradeData.Storage, false, Translation.SP.GetTranslation("GLOBAL_STORAGE"));
                break;
            case Building.BuildingTypes.house:
                // Settlers from the upgrade are added to the current capacity. A capacity of 10
                // with 4 settlers shows an upgrade to 14.
                this.SetCurrentParameters(Building.SP.SectorBuildings[this.currentBuildingId].Storage.MaxAmount, "icon_doppelbett", Building.SP.SectorBuildings[this.currentBuildingId].Storage.MaxAmount + Building.SP.CurrentUpgradeData.Settlers, Building.SP.MaxUpgradeData.Settlers, false, Translation.SP.GetTranslation("HOUSE_STORAGE"));
                break;
            case Building.BuildingTypes.defense:
                this.SetCurrentParameters(Building.SP.SectorBuildings[this.currentBuildingId].Defense.Damage, "icn_schaden", Building.SP.CurrentUpgradeData.Damage, Building.SP.MaxUpgradeData.Damage, false, Translation.SP.GetTranslation("DAMAGE"));
                // Both values are 60 divided by the attack speed, rounded up. An AttackSpeed of
                // 1.5 gives 40, and 0.7 gives 85.7, which becomes 86. This bar is built by
                // SetCurrentMaximumParameters, so it has no upgrade value.
                this.SetCurrentMaximumParameters(Mathf.CeilToInt(60f / Building.SP.SectorBuildings[this.currentBuildingId].Defense.AttackSpeed), "icn_Schussfrequenz", Mathf.CeilToInt(60f / Building.SP.SectorBuildings[this.currentBuildingId].Defense.MaxAttackSpeed), Translation.SP.GetTranslation("FIRE_FREQUENCY"));
                break;
            case Building.BuildingTypes.main:
                this.SetCurrentParameters(Player.SP.CurrentPlayerData.FightsInfo.MaximumActiveUnits, "icon_einheiten", Building.SP.CurrentUpgradeData.MaximumActiveUnits, Building.SP.MaxUpgradeData.MaximumActiveUnits, false, Translation.SP.GetTranslation("FIGHT_UNIT_LIMIT"));
                break;
        }
        
        // The grid is told to lay out again only after all bars have been added.
        this.CurrentParametersGrid.GetComponent<UIGrid>().repositionNow = true;
        
        // An UpgradeID of 0 or more means upgrade data exists. SetCurrentParameters uses a
        // stricter check (above 0), so with UpgradeID 0 this branch runs but the bars get a false
        // flag.
        if (Building.SP.CurrentUpgradeData.UpgradeID >= 0)
        {
            // The warning text checks NextUpgradeLevel, while the buttons below are gated
            // separately by MinLevel.
            if (Building.SP.CurrentUpgradeData.NextUpgradeLevel > Player.SP.CurrentPlayerData.PlayerLevel.Level)
            {
                this.UpgradeInfoText.transform.parent.gameObject.SetActive(true);
                this.UpgradeInfoText.text = Translation.SP.GetTranslation("UPGRADE_FAILED_BY_PLAYER_LEVEL").Replace("##Level##", Building.SP.CurrentUpgradeData.NextUpgradeLevel.ToString());
            }
            else
            {
                this.UpgradeInfoText.transform.parent.gameObject.SetActive(false);
            }
            
            this.UpgradeData.SetActive(true);
            this.UpgradePlayerLevel.text = Building.SP.CurrentUpgradeData.MinLevel.ToString();
            // Both coin groups are hidden first; the branches below turn on only the group that
            // fits.
            this.UpgradeCoinsButtons.gameObject.SetActive(false);
            this.UpgradeOnlyCoinsButton.gameObject.SetActive(false);
            // The player meets MinLevel. Walls get the wall buttons, construction gets the
            // coins-only button, and other types get the coin buttons when PriceCoins is positive
            // and the normal buttons otherwise.
            if (Building.SP.CurrentUpgradeData.MinLevel <= Player.SP.CurrentPlayerData.PlayerLevel.Level)
            {
                if (Building.SP.SectorBuildings[this.currentBuildingId].Type == Building.BuildingTypes.wall)
                {
                    this.AllUpgradeButtons.gameObject.SetActive(true);
                    this.UpgradeButtons.gameObject.SetActive(false);
                    this.UpgradeOnlyCoinsButton.gameObject.SetActive(false);
                }
                else if (Building.SP.SectorBuildings[this.currentBuildingId].Type == Building.BuildingTypes.construction)
                {
                    this.AllUpgradeButtons.gameObject.SetActive(false);
                    this.UpgradeButtons.gameObject.SetActive(false);
                    this.UpgradeOnlyCoinsButton.gameObject.SetActive(true);
                }
                else
                {
                    this.AllUpgradeButtons.gameObject.SetActive(false);
                    this.UpgradeOnlyCoinsButton.gameObject.SetActive(false);
                    
                    if (Building.SP.CurrentUpgradeData.PriceCoins > 0)
                    {
                        this.UpgradeButtons.gameObject.SetActive(false);
                        this.UpgradeCoinsButtons.gameObject.SetActive(true);
                    }
                    else
                    {
                        this.UpgradeButtons.gameObject.SetActive(true);
                    }
                }
                
                this.InactiveAllUpgradeButtons.SetActive(false);
                this.InactiveButtons.gameObject.SetActive(false);
                
                this.UpgradePlayerLevel.color = Color.white;
            }
            else
            {
                // Below MinLevel, each type shows the disabled version of its own group. All
                // active groups are then hidden and the level label turns red.
                if (Building.SP.SectorBuildings[this.currentBuildingId].Type == Building.BuildingTypes.wall)
                {
                    this.InactiveAllUpgradeButtons.SetActive(true);
                    this.InactiveButtons.gameObject.SetActive(false);
                    this.InactiveUpgradeOnlyCoinsButton.gameObject.SetActive(false);
                }
                else if (Building.SP.SectorBuildings[this.currentBuildingId].Type == Building.BuildingTypes.construction)
                {
                    this.InactiveAllUpgradeButtons.SetActive(false);
                    this.InactiveButtons.gameObject.SetActive(false);
                    this.InactiveUpgradeOnlyCoinsButton.gameObject.SetActive(true);
                }
                else
                {
                    this.InactiveAllUpgradeButtons.SetActive(false);
                    this.InactiveButtons.gameObject.SetActive(true);
                    this.InactiveUpgradeOnlyCoinsButton.gameObject.SetActive(false);
                }
                
                this.UpgradeOnlyCoinsButton.gameObject.SetActive(false);
                this.AllUpgradeButtons.gameObject.SetActive(false);
                this.UpgradeButtons.gameObject.SetActive(false);
                
                this.UpgradePlayerLevel.color = Color.red;
            }
            
            this.InstantUpgradeCosts.text = Building.SP.CurrentUpgradeData.InstantUpgradeCosts.ToString();
            this.UpgradeCoinsCostsInstant.text = Building.SP.CurrentUpgradeData.InstantUpgradeCosts.ToString();
            this.UpgradeCoinsCostsOnly.text = Building.SP.CurrentUpgradeData.InstantUpgradeCosts.ToString();
            
            // Duration is in seconds and is formatted as hours, minutes and seconds.
            this.UpgradeDuration.text = TimeAddon.ConvertSecondsToTimeString(Building.SP.CurrentUpgradeData.Duration, TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
            
            // Construction is paid in coins only. No resource rows are added, and the coin cost
            // and data block move to x -66 and x 240. Other types place CostsCoins at x 260 with
            // the data at x 70 when coins are charged; otherwise CostsCoins is hidden and the data
            // sits at x 157.
            if (Building.SP.SectorBuildings[this.currentBuildingId].Type == Building.BuildingTypes.construction)
            {
                this.CostsCoins.SetActive(true);
                this.CostsCoins.transform.localPosition = new Vector3(-66, 0, 0);
                this.UpgradeData.transform.localPosition = new Vector3(240, -271.5f, 0);
                this.UpgradeCoinsCosts.text = Building.SP.CurrentUpgradeData.PriceCoins.ToString();
            }
            else
            {
                if (Building.SP.CurrentUpgradeData.PriceCoins > 0)
                {
                    this.CostsCoins.SetActive(true);
                    this.CostsCoins.transform.localPosition = new Vector3(260, 0, 0);
                    this.UpgradeCoinsCostsBTN.text = Building.SP.CurrentUpgradeData.PriceCoins.ToString();
                    this.UpgradeCoinsCosts.text = Building.SP.CurrentUpgradeData.PriceCoins.ToString();
                    this.UpgradeData.transform.localPosition = new Vector3(70, -271.5f, 0);
                }
                else
                {
                    this.CostsCoins.SetActive(false);
                    this.UpgradeData.transform.localPosition = new Vector3(157, -271.5f, 0);
                }
             
                // One row is added for each resource with a positive cost, in this fixed order,
                // and that order becomes the row order in the grid. Zero or negative amounts add
                // no row.
                if (Building.SP.CurrentUpgradeData.Resources.Hydrogen > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.hydrogen, Building.SP.CurrentUpgradeData.Resources.Hydrogen, "ressourceIcon_" + (int)GameResources.RessourceTyp.hydrogen);
                }
        
                if (Building.SP.CurrentUpgradeData.Resources.Oil > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.oil, Building.SP.CurrentUpgradeData.Resources.Oil, "ressourceIcon_" + (int)GameResources.RessourceTyp.oil);
                }
                
                if (Building.SP.CurrentUpgradeData.Resources.Mineral > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.mineral, Building.SP.CurrentUpgradeData.Resources.Mineral, "ressourceIcon_" + (int)GameResources.RessourceTyp.mineral);
                }
        
                if (Building.SP.CurrentUpgradeData.Resources.Water > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.water, Building.SP.CurrentUpgradeData.Resources.Water, "ressourceIcon_" + (int)GameResources.RessourceTyp.water);
                }
        
                if (Building.SP.CurrentUpgradeData.Resources.IronOre > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.ironOre, Building.SP.CurrentUpgradeData.Resources.IronOre, "ressourceIcon_" + (int)GameResources.RessourceTyp.ironOre);
                }
        
                if (Building.SP.CurrentUpgradeData.Resources.Algae > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.algae, Building.SP.CurrentUpgradeData.Resources.Algae, "ressourceIcon_" + (int)GameResources.RessourceTyp.algae);
                }
        
                if (Building.SP.CurrentUpgradeData.Resources.ProteinPowder > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.proteinPowder, Building.SP.CurrentUpgradeData.Resources.ProteinPowder, "ressourceIcon_" + (int)GameResources.RessourceTyp.proteinPowder);
                }
        
                if (Building.SP.CurrentUpgradeData.Resources.Fuel > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.fuel, Building.SP.CurrentUpgradeData.Resources.Fuel, "ressourceIcon_" + (int)GameResources.RessourceTyp.fuel);
                }
                
                if (Building.SP.CurrentUpgradeData.Resources.Crystal > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.crystal, Building.SP.CurrentUpgradeData.Resources.Crystal, "ressourceIcon_" + (int)GameResources.RessourceTyp.crystal);
                }
                
                if (Building.SP.CurrentUpgradeData.Resources.EnergyDrink > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.energyDrink, Building.SP.CurrentUpgradeData.Resources.EnergyDrink, "ressourceIcon_" + (int)GameResources.RessourceTyp.energyDrink);
                }
                
                if (Building.SP.CurrentUpgradeData.Resources.Ammo > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.ammo, Building.SP.CurrentUpgradeData.Resources.Ammo, "ressourceIcon_" + (int)GameResources.RessourceTyp.ammo);
                }
                
                if (Building.SP.CurrentUpgradeData.Resources.Gas > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.gas, Building.SP.CurrentUpgradeData.Resources.Gas, "ressourceIcon_" + (int)GameResources.RessourceTyp.gas);
                }
                
                // Only the non-construction path adds cost rows, so only this path asks the cost
                // grid to lay out again.
                this.DetailCostsGrid.GetComponent<UIGrid>().repositionNow = true;
            }
        }
        else
        {
            // No upgrade exists. Each type shows its disabled button group, every active group is
            // hidden, and the data block is hidden too.
            this.UpgradeInfoText.transform.parent.gameObject.SetActive(true);
            this.UpgradeInfoText.text = Translation.SP.GetTranslation("NO_UPGRADE_AVAILIBLE");
            
            if (Building.SP.SectorBuildings[this.currentBuildingId].Type != Building.BuildingTypes.wall && Building.SP.SectorBuildings[this.currentBuildingId].Type != Building.BuildingTypes.construction)
            {
                this.InactiveButtons.gameObject.SetActive(true);
                this.InactiveAllUpgradeButtons.SetActive(false);
                this.InactiveUpgradeOnlyCoinsButton.gameObject.SetActive(false);
            }
            else if (Building.SP.SectorBuildings[this.currentBuildingId].Type == Building.BuildingTypes.construction)
            {
                this.InactiveAllUpgradeButtons.SetActive(false);
                this.InactiveButtons.gameObject.SetActive(false);
                this.InactiveUpgradeOnlyCoinsButton.gameObject.SetActive(true);
            }
            else
            {
                this.InactiveButtons.gameObject.SetActive(false);
                this.InactiveUpgradeOnlyCoinsButton.gameObject.SetActive(false);
                this.InactiveAllUpgradeButtons.SetActive(true);
            }
            
            this.UpgradeButtons.gameObject.SetActive(false);
            this.UpgradeOnlyCoinsButton.gameObject.SetActive(false);
            this.UpgradeCoinsButtons.gameObject.SetActive(false);
            this.AllUpgradeButtons.gameObject.SetActive(false);
            this.UpgradeData.SetActive(false);
        }
        
        // Init hides ContentObject, so only the first call after Init hides the loader background
        // and shows the panel. Later calls just refresh the panel in place.
        if (!this.ContentObject.activeSelf)
        {
            BuildingOverviewWindow.SP.LoaderBG.SetActive(false);
            this.ContentObject.SetActive(true);
        }
    }

    /// <summary>
    /// Normal upgrade, passing false where InstantUpgrade passes true. It is skipped while a
    /// network request is pending.
    /// </summary>
    public void Upgrade()
    {
        if (!NetworkController.SP.RequestInProgress)
        {
            UpgradeController.SP.InitUpgrade(this.currentBuildingId, false);
        }
    }

    /// <summary>
    /// Closes the overview window, then sends the upgrade request with the current UpgradeID and a
    /// true flag. This path checks RequestInProgress neither here nor through UpgradeController.
    /// </summary>
    public void UpgradeWithCoins()
    {
        BuildingOverviewWindow.SP.OnClickCloseWindow();
        NetworkFunctionsBuildings.SP.UpgradeBuildingRequest(this.currentBuildingId, Building.SP.CurrentUpgradeData.UpgradeID, true);
    }
    
    private void SetCosts(GameResources.RessourceTyp id, int costs, string icon)
    {
        // Instantiated at the origin, then reparented. Assigning transform.parent keeps the world
        // scale, so localScale is reset to 1 afterwards to match the grid.
        GameObject costRow = Instantiate(this.CostsItem, new Vector3(), new Quaternion()) as GameObject;
        costRow.transform.parent = this.DetailCostsGrid.transform;
        costRow.transform.localScale = new Vector3(1f, 1f, 1f);
        costRow.GetComponent<ResourceChildren>().SetResourceData(id, costs, icon);
        // The name uses the count before Add, so the first row is ressource_0, then ressource_1,
        // and so on.
        costRow.name = "ressource_" + this.costsItems.Count;
        this.costsItems.Add(costRow);
    }
    
    /// <summary>
    /// A bar showing only a current value and a maximum, through UpgradeBar.MaximumValueParameter,
    /// with no upgrade value. It is named and tracked like the other parameter bars.
    /// </summary>
    private void SetCurrentMaximumParameters(int amount, string icon, int maxAmount, string description)
    {
        GameObject parameterRow = Instantiate(this.CurrentUpgrade, new Vector3(), new Quaternion()) as GameObject;
        parameterRow.transform.parent = this.CurrentParametersGrid.transform;
        parameterRow.transform.localScale = new Vector3(1f, 1f, 1f);
        parameterRow.GetComponent<UpgradeBar>().MaximumValueParameter(amount, icon, maxAmount, description);
        parameterRow.name = "parameter_" + this.currentParametersItems.Count;
        this.currentParametersItems.Add(parameterRow);
    }

    /// <summary>
    /// The fifth argument to UpgradeBar.Init is true only when UpgradeID is above 0. The
    /// description text is passed last, after an empty string.
    /// </summary>
    private void SetCurrentParameters(int amount, string icon, int upgradeAmount, int maxAmount, bool showTime, string description)
    {
        GameObject parameterRow = Instantiate(this.CurrentUpgrade, new Vector3(), new Quaternion()) as GameObject;
        parameterRow.transform.parent = this.CurrentParametersGrid.transform;
        parameterRow.transform.localScale = new Vector3(1f, 1f, 1f);
        
        if (Building.SP.CurrentUpgradeData.UpgradeID > 0)
        {
            parameterRow.GetComponent<UpgradeBar>().Init(amount, icon, upgradeAmount, maxAmount, true, showTime, string.Empty, description);
        }
        else
        {
            parameterRow.GetComponent<UpgradeBar>().Init(amount, icon, upgradeAmount, maxAmount, false, showTime, string.Empty, description);
        }
        parameterRow.name = "parameter_" + this.currentParametersItems.Count;
        this.currentParametersItems.Add(parameterRow);
    }
}
