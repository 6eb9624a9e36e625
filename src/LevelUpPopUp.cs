/*
 * Fills a level-up pop-up with what the next player level unlocks and grants, and handles its
 * scrolling and closing. SetData clears earlier entries and reads the LevelUpConfig entry for the
 * current level plus one. It instantiates an unlock prefab for each building, upgrade, unit and
 * spell found in the shop or fighting configs, and records newly unlocked buildings in the shop's
 * unlock table. It then lays out the unlock strip and fills a fixed-size Elements array on the
 * rewards grid with reward prefabs in a set order. A coroutine resets the unlock scroll view after
 * three frames, ScrollBack and ScrollForward step it by 145 units, and CloseEvent refreshes quest
 * and shop unlock data before sending the player home or into a tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelUpPopUp : MonoBehaviour 
{
    /// <summary>
    /// Both arrows are toggled together by SetData and are shown only when there are more than
    /// three unlock entries.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ArrowLeft;

    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ArrowRight;
    
    /// <summary>
    /// Prefab for building booster rewards; unlike the other reward prefabs, its UnitRewards Icon
    /// also gets a depth, set above the picture.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject BoosterItem;

	/// <summary>
	/// Prefab shared by the fights, coins, resource and shield rewards.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject RewardItem;
    
    /// <summary>
    /// Section holding the unlock strip; SetData hides it when the next level unlocks nothing.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject UnlockedItems;
    
	/// <summary>
	/// Placed at y -105 below the unlock section, or moved up to y 30 when that section is hidden.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject RewardItems;
    
	/// <summary>
	/// Parent of every reward entry; its DynamicLayoutCenter Elements array is sized in SetData and
	/// filled by index.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform RewardsGrid;

	[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject UnitItem;
    
	/// <summary>
	/// Prefab instantiated once per unlock entry and filled through its UnlockItemManager.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject UnlockItem;
    
	/// <summary>
	/// Its x position is chosen from the unlock count: 127 for one entry, 56.5 for two, -15 for
	/// three or more.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject UnlockItems;

	/// <summary>
	/// Parent of the unlock entries; its UIGrid is told to reposition once all of them are added.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform UnlockItemsGrid;

	/// <summary>
	/// Moved together with its UIPanel clipOffset to page through the unlock entries.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform UnlockItemsScrollview;

    /// <summary>
    /// Reward instances in creation order; an instance's index here is both its slot in the
    /// Elements array and the number in its name.
    /// </summary>
    private List<GameObject> rewardItems = new List<GameObject>();

    /// <summary>
    /// Unlock instances; their count drives the strip position, arrow visibility and the
    /// ScrollForward limit.
    /// </summary>
    private List<GameObject> unlockItems = new List<GameObject>();

    public void CloseEvent()
    {
        NetworkFunctionsQuest.SP.GetStoryQuests(false);

        UnlockedItemsController.SP.SetShopUnlockItemsData();

        // Outside an owned sector the pop-up closes through the fight end window's way home; in an
        // owned sector only level 6 opens the additional tutorial, and any other level does
        // nothing further.
        if (!Sector.SP.CurrentSector.IsOwner)
        {
            FightEndWindow.SP.GoHome();
        }
        else
        {
            if (Player.SP.CurrentPlayerData.PlayerLevel.Level == 6)
            {
                // The tutorial window is initialised with the level before the menu switches to
                // it.
                AdditionalTutorialWindow.SP.Init(Player.SP.CurrentPlayerData.PlayerLevel.Level);
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.additionalTutorial);
            }
        }
    }

    /// <summary>
    /// Destroys every instantiated unlock and reward object and empties both lists, so SetData can
    /// run again without stacking entries; Unity's Destroy takes effect at the end of the frame, so
    /// the objects linger until then.
    /// </summary>
    public void DeleteEntries()
    {
        for (int i = 0; i < this.unlockItems.Count; i++) 
        {
            Destroy(this.unlockItems[i]);
        }

        this.unlockItems.Clear();

        for (int i = 0; i < this.rewardItems.Count; i++) 
        {
            Destroy(this.rewardItems[i]);
        }

        this.rewardItems.Clear();
    }

    public void ScrollBack()
    {
        // Steps one entry back while x is below -290; moving the panel by +145 and its clipOffset
        // by -145 shifts the content while the clip window stays in place. From the start position
        // -215 nothing happens, since -215 is not below -290.
        if (this.UnlockItemsScrollview.localPosition.x < -290)
        {
            this.UnlockItemsScrollview.localPosition = new Vector3(this.UnlockItemsScrollview.localPosition.x + 145, this.UnlockItemsScrollview.localPosition.y, this.UnlockItemsScrollview.localPosition.z);
            this.UnlockItemsScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(this.UnlockItemsScrollview.GetComponent<UIPanel>().clipOffset.x - 145, this.UnlockItemsScrollview.GetComponent<UIPanel>().clipOffset.y);
        }
    }

    public void ScrollForward()
    {
        // The limit is -(count - 4) * 145 - 218. With 6 entries it is -508: starting at -215, x
        // steps to -360, -505 and -650, where the check fails; ScrollBack then returns through
        // -505 and -360 to -215.
        if (this.UnlockItemsScrollview.localPosition.x > -(this.unlockItems.Count - 4) * 145 - 218)
        {
            this.UnlockItemsScrollview.localPosition = new Vector3(this.UnlockItemsScrollview.localPosition.x - 145, this.UnlockItemsScrollview.localPosition.y, this.UnlockItemsScrollview.localPosition.z);
            this.UnlockItemsScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(this.UnlockItemsScrollview.GetComponent<UIPanel>().clipOffset.x + 145, this.UnlockItemsScrollview.GetComponent<UIPanel>().clipOffset.y);
        }
    }

    /// <summary>
    /// Everything shown comes from LevelUp[Level + 1], so that entry must exist; each unlock id
    /// missing from its config dictionary is skipped without any message.
    /// </summary>
    public void SetData()
    {
        this.DeleteEntries();

        int i = 0;
        int picNumber = 0;

        // Each listed building found in ShopBuildingEntries is added to Shop.SP.UnlockedItems
        // under its Category, creating that list on first use; ids are appended without a
        // duplicate check, so every SetData call appends them again.
        for (i = 0; i < LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings.Count; i++) 
        {
            if (Shop.SP.ShopBuildingEntries.ContainsKey(LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings[i]))
            {
                // Laboratories are neither listed nor recorded in UnlockedItems.
                if (Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings[i]].Type != (int)Building.BuildingTypes.laboratory)
                {
                    // picNumber is an offset added to the building's Model to pick the picture: 9
                    // for defenses and walls, and 2 for every other type.
                    picNumber = 2;

                    if (Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings[i]].Type == (int)Building.BuildingTypes.defense 
                        || Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings[i]].Type == (int)Building.BuildingTypes.wall)
                    {
                        // With Model 3, a defense or wall gives the picture "Building_12" and any
                        // other type gives "Building_5".
                        picNumber = 9;
                    }

                    if (!Shop.SP.UnlockedItems.ContainsKey((int)Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings[i]].Category))
                    {
                        Shop.SP.UnlockedItems.Add((int)Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings[i]].Category, new List<int>());
                    }

                    Shop.SP.UnlockedItems[(int)Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings[i]].Category].Add(Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings[i]].Id);

                    // The label is the building name, the picture uses the offset model number,
                    // and the resource icon is named from the building's ResourceID.
                    this.SetUnlockItems(
                        Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings[i]].Name,
                        "Building_" + (Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings[i]].Model + picNumber),
                        "ressourceIcon_" + Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings[i]].ResourceID);
                }
            }
        }

        // Unlike new buildings, upgrades include laboratories and write nothing to UnlockedItems;
        // their label gets a second line with the translated "STEP" text and the upgrade level,
        // such as the name, a line break, then that text followed by ": 3".
        for (i = 0; i < LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.BuildingUpgrades.Count; i++) 
        {
            if (Shop.SP.ShopBuildingEntries.ContainsKey(LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.BuildingUpgrades[i].Id))
            {
                picNumber = 2;

                if (Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.BuildingUpgrades[i].Id].Type == (int)Building.BuildingTypes.defense
                    || Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.BuildingUpgrades[i].Id].Type == (int)Building.BuildingTypes.wall)
                {
                    picNumber = 9;
                }

                this.SetUnlockItems(
                    Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.BuildingUpgrades[i].Id].Name 
                    + "\n" + Translation.SP.GetTranslation("STEP") + ": " 
                    + LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.BuildingUpgrades[i].Level,
                    "Building_" + (Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.BuildingUpgrades[i].Id].Model + picNumber),
                    "ressourceIcon_" + Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.BuildingUpgrades[i].Id].ResourceID);
            }
        }

        // Units and spells use "Unit_" or "Spell_" plus the config Type for the picture, and the
        // fixed icon "ressourceIcon_-1" in place of a resource id.
        for (i = 0; i < LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Units.Count; i++) 
        {
            if (FightingUnits.SP.UnitsConfig.ContainsKey(LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Units[i])) 
            {
                this.SetUnlockItems(
                    FightingUnits.SP.UnitsConfig[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Units[i]].Name,
                    "Unit_" + FightingUnits.SP.UnitsConfig[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Units[i]].Type,
                    "ressourceIcon_-1");
            }
        }

        for (i = 0; i < LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.UnitUpgrades.Count; i++) 
        {
            if (FightingUnits.SP.UnitsConfig.ContainsKey(LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.UnitUpgrades[i].Id))
            {
                this.SetUnlockItems(
                    FightingUnits.SP.UnitsConfig[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.UnitUpgrades[i].Id].Name 
                    + "\n" + Translation.SP.GetTranslation("STEP") + ": " 
                    + LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.UnitUpgrades[i].Level,
                    "Unit_" + FightingUnits.SP.UnitsConfig[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.UnitUpgrades[i].Id].Type,
                    "ressourceIcon_-1");
            }
        }

        for (i = 0; i < LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Spells.Count; i++) 
        {
            if (FightingSpells.SP.SpellsConfig.ContainsKey(LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Spells[i])) 
            {
                this.SetUnlockItems(
                    FightingSpells.SP.SpellsConfig[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Spells[i]].Name,
                    "Spell_" + FightingSpells.SP.SpellsConfig[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Spells[i]].Type,
                    "ressourceIcon_-1");
            }
        }

        for (i = 0; i < LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.SpellUpgrades.Count; i++) 
        {
            if (FightingSpells.SP.SpellsConfig.ContainsKey(LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.SpellUpgrades[i].Id))
            {
                this.SetUnlockItems(
                    FightingSpells.SP.SpellsConfig[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.SpellUpgrades[i].Id].Name 
                    + "\n" + Translation.SP.GetTranslation("STEP") + ": " 
                    + LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.SpellUpgrades[i].Level,
                    "Spell_" + FightingSpells.SP.SpellsConfig[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.SpellUpgrades[i].Id].Type,
                    "ressourceIcon_-1");
            }
        }

        // Requested once, after all six unlock lists have added their entries.
        this.UnlockItemsGrid.GetComponent<UIGrid>().repositionNow = true;

        if (this.unlockItems.Count > 0)
        {
            this.UnlockedItems.SetActive(true);
            this.RewardItems.transform.localPosition = new Vector3(0, -105, 0);

            // From one to three entries the x position moves left by 70.5 per entry: 127, 56.5,
            // -15; more than three keeps -15 and relies on the arrows for paging.
            if (this.unlockItems.Count == 1) 
            {
                this.UnlockItems.transform.localPosition = new Vector3(127, 75.5f, 0);    
            } 
            else if (this.unlockItems.Count == 2) 
            {
                this.UnlockItems.transform.localPosition = new Vector3(56.5f, 75.5f, 0);    
            } 
            else 
            {
                this.UnlockItems.transform.localPosition = new Vector3(-15, 75.5f, 0);
            }

            if (this.unlockItems.Count > 3)
            {
                this.ArrowLeft.SetActive(true);
                this.ArrowRight.SetActive(true);
            }
            else
            {
                this.ArrowLeft.SetActive(false);
                this.ArrowRight.SetActive(false);
            }
        }
        else
        {
            this.UnlockedItems.SetActive(false);
            this.RewardItems.transform.localPosition = new Vector3(0, 30, 0);
        }

        // Each reward method writes its transform at index rewardItems.Count - 1, so RewardCount
        // must be at least the number of rewards created below (fights, shield, each booster,
        // coins, each resource, each unit) or the write goes out of range; slots left over stay
        // null.
        this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements = new Transform[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].RewardCount];

        // Rewards are created in a fixed order that sets their slots: fights, shield, boosters,
        // coins, resources, units.
        if (LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Fights > 0)
        {
            this.SetRewards(
                LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Fights,
                "icn_fight");
        }

        if (LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Shield > 0)
        {
            // The shield reward is a number of seconds, shown as an hours-and-minutes string.
            this.SetShieldReward(
                TimeAddon.ConvertSecondsToTimeString(LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Shield, TimeAddon.TimeFormatOptions.HoursMinutes),
                "Icon_shield_activ");
        }

        // Booster ids are looked up directly, without a ContainsKey check, so each must exist in
        // ShopBuildingEntries; every booster is shown with amount 1 and the same picture offset as
        // the unlock entries.
        for (i = 0; i < LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.BuildingBooster.Count; i++) 
        {
            picNumber = 2;

            if (Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.BuildingBooster[i]].Type == (int)Building.BuildingTypes.defense
                || Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.BuildingBooster[i]].Type == (int)Building.BuildingTypes.wall)
            {
                picNumber = 9;
            }

            this.SetBoosterRewards(
                1,
                "Building_" + (Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.BuildingBooster[i]].Model + picNumber));
        }

        if (LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Coins > 0)
        {
            this.SetRewards(
                LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Coins,
                "Icon_coin");
        }

        for (i = 0; i < LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Resources.Count; i++)
        {
            // The resource enum value is cast to int to build the icon name.
            this.SetRewards(
                LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Resources[i].Amount,
                "ressourceIcon_" + (int)LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Resources[i].Resource);
        }

        for (i = 0; i < LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Units.Count; i++)
        {
            // Unit rewards build their picture from the unit Id, whereas unit unlocks use the
            // config Type.
            this.SetUnits(
                LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Units[i].Amount,
                "Unit_" + LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Units[i].Id);
        }

        // Called only after every slot in Elements has been assigned.
        this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Reposition();

        // The scroll view reset runs in a coroutine so it lands a few frames after this setup.
        StartCoroutine(SetupScrollbar());
    }

    /// <summary>
    /// Builds one booster reward under RewardsGrid; depths are 351 for the background, 352 for
    /// amount and picture, 353 for the icon, so the icon draws over the picture.
    /// </summary>
    private void SetBoosterRewards(int amount, string icon)
    {
        GameObject item = Instantiate(this.BoosterItem, new Vector3(), new Quaternion()) as GameObject;
        // Setting transform.parent keeps the world transform, so scale and local position are
        // reset right after to sit at the grid's origin with unit scale.
        item.transform.parent = this.RewardsGrid;
        item.transform.localScale = new Vector3(1, 1, 1);
        item.transform.localPosition = new Vector3();

        item.GetComponent<UIFilledSprite>().depth = 351;
        item.GetComponent<UnitRewards>().UnitAmount.depth = 352;
        item.GetComponent<UnitRewards>().Picture.depth = 352;
        item.GetComponent<UnitRewards>().Icon.depth = 353;

        item.GetComponent<UnitRewards>().SetUnitData(amount, icon);

        // The name is taken before Add, so the first reward is "Rewards_0", matching its Elements
        // slot.
        item.name = "Rewards_" + this.rewardItems.Count;

        this.rewardItems.Add(item);

        // Shared by all reward methods: the new entry's slot is the last list index.
        this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements[this.rewardItems.Count - 1] = item.transform;
    }

    /// <summary>
    /// Same steps as SetRewards, but the entry is filled with SetTimeData and a time string in
    /// place of an amount.
    /// </summary>
    private void SetShieldReward(string time, string icon)
    {
        GameObject item = Instantiate(this.RewardItem, new Vector3(), new Quaternion()) as GameObject;
        item.transform.parent = this.RewardsGrid;
        item.transform.localScale = new Vector3(1, 1, 1);
        item.transform.localPosition = new Vector3();

        item.GetComponent<UIFilledSprite>().depth = 351;
        item.GetComponent<UnitRewards>().UnitAmount.depth = 352;
        item.GetComponent<UnitRewards>().Picture.depth = 352;

        item.GetComponent<UnitRewards>().SetTimeData(time, icon);

        item.name = "Rewards_" + this.rewardItems.Count;

        this.rewardItems.Add(item);

        this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements[this.rewardItems.Count - 1] = item.transform;
    }

    /// <summary>
    /// Generic reward entry from the RewardItem prefab, filled with an amount and an icon name.
    /// </summary>
    private void SetRewards(int amount, string icon)
    {
        GameObject item = Instantiate(this.RewardItem, new Vector3(), new Quaternion()) as GameObject;
        item.transform.parent = this.RewardsGrid;
        item.transform.localScale = new Vector3(1, 1, 1);
        item.transform.localPosition = new Vector3();

        item.GetComponent<UIFilledSprite>().depth = 351;
        item.GetComponent<UnitRewards>().UnitAmount.depth = 352;
        item.GetComponent<UnitRewards>().Picture.depth = 352;

        item.GetComponent<UnitRewards>().SetUnitData(amount, icon);

        item.name = "Rewards_" + this.rewardItems.Count;

        this.rewardItems.Add(item);

        this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements[this.rewardItems.Count - 1] = item.transform;
    }

    /// <summary>
    /// Same steps as SetRewards but from the UnitItem prefab.
    /// </summary>
    private void SetUnits(int amount, string icon)
    {
        GameObject item = Instantiate(this.UnitItem, new Vector3(), new Quaternion()) as GameObject;
        item.transform.parent = this.RewardsGrid;
        item.transform.localScale = new Vector3(1, 1, 1);
        item.transform.localPosition = new Vector3();

        item.GetComponent<UIFilledSprite>().depth = 351;
        item.GetComponent<UnitRewards>().UnitAmount.depth = 352;
        item.GetComponent<UnitRewards>().Picture.depth = 352;

        item.GetComponent<UnitRewards>().SetUnitData(amount, icon);

        item.name = "Rewards_" + this.rewardItems.Count;

        this.rewardItems.Add(item);

        this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements[this.rewardItems.Count - 1] = item.transform;
    }

    /// <summary>
    /// Creates one unlock entry under UnlockItemsGrid; it is not put in any layout array, so the
    /// UIGrid reposition places it.
    /// </summary>
    private void SetUnlockItems(string name, string picture, string resourceIcon)
    {
        GameObject item = Instantiate(this.UnlockItem, new Vector3(), new Quaternion()) as GameObject;
        item.transform.parent = this.UnlockItemsGrid;
        item.transform.localScale = new Vector3(1, 1, 1);
        item.transform.localPosition = new Vector3();

        // Named from the count before Add, so the first entry is "UnlockItem_0".
        item.name = "UnlockItem_" + this.unlockItems.Count;

        item.GetComponent<UnlockItemManager>().SetItem(name, picture, resourceIcon);

        this.unlockItems.Add(item);
    }

    /// <summary>
    /// Waits for the end of three frames, then puts the scroll view at x -215 with clipOffset x
    /// 215, the start position from which ScrollBack does not move.
    /// </summary>
    private IEnumerator SetupScrollbar()
    {
        for (int i = 0; i < 3; i++ )
        {
            yield return new WaitForEndOfFrame();
        }

        // Position and clipOffset are set as a pair, the same way the scroll methods move them, so
        // that content and clip window stay aligned.
        this.UnlockItemsScrollview.localPosition = new Vector3(-215f, this.UnlockItemsScrollview.localPosition.y, this.UnlockItemsScrollview.localPosition.z);
        this.UnlockItemsScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(215f, this.UnlockItemsScrollview.GetComponent<UIPanel>().clipOffset.y);
    }
}
