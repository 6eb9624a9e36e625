/*
 * Builds a preview of what the player's next level brings: which buildings, units and spells (and
 * their upgrade steps) are unlocked, and what rewards are handed out. Init reads the player's
 * current level, looks up the entry for Level + 1 in LevelUpConfig, and resolves each id against
 * the shop, unit and spell tables. It then instantiates one prefab per entry, under either the
 * unlock grid or the rewards grid. The two private lists own these spawned objects, so
 * DeleteEntries can destroy them before the next Init rebuilds the window. ScrollBack and
 * ScrollForward then step the unlock strip sideways in fixed 145-unit moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// UI component for the level-up preview popup. It relies on the inspector fields being assigned
/// and on the singleton instances of the other managers (Player, Translation, LevelUpConfig, Shop,
/// FightingUnits, FightingSpells) being present.
/// </summary>
public class LevelUpPreviewWindow : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UnityEngine.GameObject ArrowLeft;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UnityEngine.GameObject ArrowRight;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UnityEngine.GameObject BoosterItem;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Headline;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel LevelInfo;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UnityEngine.GameObject LevelUpContent;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UnityEngine.GameObject RewardItem;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UnityEngine.GameObject RewardItems;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UnityEngine.Transform RewardsGrid;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UnityEngine.GameObject UnitItem;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UnityEngine.GameObject UnlockedItems;

    /// <summary>
    /// Set in Awake by the first instance only; a later instance leaves it pointing at the first
    /// one.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static LevelUpPreviewWindow SP;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UnityEngine.GameObject UnlockItem;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UnityEngine.GameObject UnlockItems;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UnityEngine.Transform UnlockItemsGrid;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UnityEngine.Transform UnlockItemsScrollview;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UnityEngine.GameObject WindowBG;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel XpInfo;

    /// <summary>
    /// Every object created by SetRewards, SetShieldReward, SetBoosterRewards and SetUnits, in
    /// creation order. Its count doubles as the next write index into the DynamicLayoutCenter
    /// Elements array.
    /// </summary>
    private List<UnityEngine.GameObject> rewardItems = new List<UnityEngine.GameObject>();

    /// <summary>
    /// Every object created by SetUnlockItems. Its count drives the unlock strip layout in Init and
    /// the scroll limit in ScrollForward.
    /// </summary>
    private List<UnityEngine.GameObject> unlockItems = new List<UnityEngine.GameObject>();

    /// <summary>
    /// Destroys every spawned unlock and reward object, empties both lists, and returns the unlock
    /// scroll view to x = 0 with a clip offset x of 0. Init calls it before rebuilding, so entries
    /// never pile up across openings.
    /// </summary>
    public void DeleteEntries()
    {
        for (int i = 0; i < this.unlockItems.Count; i++)
        {
            UnityEngine.Object.Destroy(this.unlockItems[i]);
        }

        this.unlockItems.Clear();
        for (int i = 0; i < this.rewardItems.Count; i++)
        {
            UnityEngine.Object.Destroy(this.rewardItems[i]);
        }

        this.rewardItems.Clear();
        // Centering is switched off here and switched back on only by SetupScrollbar, after the
        // new children have been laid out.
        this.UnlockItemsGrid.GetComponent<UICenterOnChild>().enabled = false;
        // The panel's local x and its clip offset x are reset together, so the clipped area stays
        // in step with the moved content.
        this.UnlockItemsScrollview.localPosition = new UnityEngine.Vector3(0f, this.UnlockItemsScrollview.localPosition.y, this.UnlockItemsScrollview.localPosition.z);
        this.UnlockItemsScrollview.GetComponent<UIPanel>().clipOffset = new UnityEngine.Vector2(0f, this.UnlockItemsScrollview.GetComponent<UIPanel>().clipOffset.y);
    }

    /// <summary>
    /// Fills the whole window for the current player level. The intro popup animation starts while
    /// LevelUpContent is hidden; only OnFinish shows it again. If there is no config entry for
    /// Level + 1, the texts are cleared and both item sections are hidden.
    /// </summary>
    public void Init()
    {
        this.WindowBG.GetComponent<PopUpAnimation>().StartAnimation();
        this.LevelUpContent.SetActive(false);
        string translation = Translation.SP.GetTranslation("LEVEL_INFO");
        translation = translation.Replace("##Level##", Player.SP.CurrentPlayerData.PlayerLevel.Level.ToString());
        this.LevelInfo.text = translation;
        // A missing key for Level + 1 is treated as having no next level to preview.
        if (LevelUpConfig.SP.LevelUp.ContainsKey(Player.SP.CurrentPlayerData.PlayerLevel.Level + 1))
        {
            translation = Translation.SP.GetTranslation("XP_INFO");
            // Remaining XP is LevelUpXP minus Xp, grouped by the player's culture with no
            // decimals. For example, 5000 - 3750 gives "1,250" in a culture that groups with
            // commas.
            translation = translation.Replace("##XP##", (Player.SP.CurrentPlayerData.PlayerLevel.LevelUpXP - Player.SP.CurrentPlayerData.PlayerLevel.Xp).ToString("n0", Player.SP.Culture_Info));
            this.XpInfo.text = translation;
            translation = Translation.SP.GetTranslation("LEVEL_UP_PREVIEW_HEADLINE");
            translation = translation.Replace("##Level##", (Player.SP.CurrentPlayerData.PlayerLevel.Level + 1).ToString());
            this.Headline.text = translation;
        }
        else
        {
            this.XpInfo.text = string.Empty;
            this.Headline.text = string.Empty;
        }

        // Clearing happens after the texts are set but before any new items are spawned, so the
        // list counts below start from zero.
        this.DeleteEntries();
        if (LevelUpConfig.SP.LevelUp.ContainsKey(Player.SP.CurrentPlayerData.PlayerLevel.Level + 1))
        {
            // Newly unlocked buildings. Any id that is not in ShopBuildingEntries is skipped
            // silently.
            for (int i = 0; i < LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings.Count; i++)
            {
                if (Shop.SP.ShopBuildingEntries.ContainsKey(LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings[i]))
                {
                    // The sprite index is Model plus an offset: 9 for defenses and walls, 2 for all
                    // others. For example, a wall of Model 3 gives "Building_12".
                    int picNumber = 2;
                    if (Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings[i]].Type == (int)Building.BuildingTypes.defense || Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings[i]].Type == (int)Building.BuildingTypes.wall)
                    {
                        picNumber = 9;
                    }

                    this.SetUnlockItems(Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings[i]].Name, "Building_" + (Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings[i]].Model + picNumber), "ressourceIcon_" + Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Buildings[i]].ResourceID);
                }
            }

            // Building upgrades reuse the building sprite and append a second line with the
            // translated "STEP" label and the upgrade level.
            for (int i = 0; i < LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.BuildingUpgrades.Count; i++)
            {
                if (Shop.SP.ShopBuildingEntries.ContainsKey(LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.BuildingUpgrades[i].Id))
                {
                    int picNumber = 2;
                    if (Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.BuildingUpgrades[i].Id].Type == (int)Building.BuildingTypes.defense || Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.BuildingUpgrades[i].Id].Type == (int)Building.BuildingTypes.wall)
                    {
                        picNumber = 9;
                    }

                    this.SetUnlockItems(Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.BuildingUpgrades[i].Id].Name + "\n" + Translation.SP.GetTranslation("STEP") + ": " + LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.BuildingUpgrades[i].Level, "Building_" + (Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.BuildingUpgrades[i].Id].Model + picNumber), "ressourceIcon_" + Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.BuildingUpgrades[i].Id].ResourceID);
                }
            }

            // Units, unit upgrades, spells and spell upgrades follow the same pattern, checked
            // against their own config tables. Each passes the same fixed resource icon name
            // instead of one taken from its entry.
            for (int i = 0; i < LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Units.Count; i++)
            {
                if (FightingUnits.SP.UnitsConfig.ContainsKey(LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Units[i]))
                {
                    this.SetUnlockItems(FightingUnits.SP.UnitsConfig[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Units[i]].Name, "Unit_" + FightingUnits.SP.UnitsConfig[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Units[i]].Type, "ressourceIcon_-1");
                }
            }

            for (int i = 0; i < LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.UnitUpgrades.Count; i++)
            {
                if (FightingUnits.SP.UnitsConfig.ContainsKey(LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.UnitUpgrades[i].Id))
                {
                    this.SetUnlockItems(FightingUnits.SP.UnitsConfig[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.UnitUpgrades[i].Id].Name + "\n" + Translation.SP.GetTranslation("STEP") + ": " + LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.UnitUpgrades[i].Level, "Unit_" + FightingUnits.SP.UnitsConfig[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.UnitUpgrades[i].Id].Type, "ressourceIcon_-1");
                }
            }

            for (int i = 0; i < LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Spells.Count; i++)
            {
                if (FightingSpells.SP.SpellsConfig.ContainsKey(LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Spells[i]))
                {
                    this.SetUnlockItems(FightingSpells.SP.SpellsConfig[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Spells[i]].Name, "Spell_" + FightingSpells.SP.SpellsConfig[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.Spells[i]].Type, "ressourceIcon_-1");
                }
            }

            for (int i = 0; i < LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.SpellUpgrades.Count; i++)
            {
                if (FightingSpells.SP.SpellsConfig.ContainsKey(LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.SpellUpgrades[i].Id))
                {
                    this.SetUnlockItems(FightingSpells.SP.SpellsConfig[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.SpellUpgrades[i].Id].Name + "\n" + Translation.SP.GetTranslation("STEP") + ": " + LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.SpellUpgrades[i].Level, "Spell_" + FightingSpells.SP.SpellsConfig[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].UnlockItem.SpellUpgrades[i].Id].Type, "ressourceIcon_-1");
                }
            }

            // The unlock strip's layout depends on how many unlock entries were actually created,
            // not on how many ids the config listed.
            if (this.unlockItems.Count > 0)
            {
                this.UnlockedItems.SetActive(true);
                // With unlocks showing, the rewards block moves down to y -95; without them it
                // moves up to y 30, taking the freed space.
                this.RewardItems.transform.localPosition = new UnityEngine.Vector3(0f, -95f, 0f);
                this.UnlockItemsGrid.GetComponent<UIGrid>().repositionNow = true;
                // The strip starts at x -290, and the clip offset moves by +290 to match.
                // ScrollBack and ScrollForward measure their limits against this starting point.
                this.UnlockItemsScrollview.localPosition = new UnityEngine.Vector3(-290f, this.UnlockItemsScrollview.localPosition.y, this.UnlockItemsScrollview.localPosition.z);
                this.UnlockItemsScrollview.GetComponent<UIPanel>().clipOffset = new UnityEngine.Vector2(290f, this.UnlockItemsScrollview.GetComponent<UIPanel>().clipOffset.y);
                // More than four entries is the only case that turns on scrolling and the arrow
                // buttons.
                if (this.unlockItems.Count > 4)
                {
                    this.UnlockItems.transform.localPosition = new UnityEngine.Vector3(0f, -115f, 0f);
                    this.UnlockItemsScrollview.GetComponent<UIScrollView>().enabled = true;
                    this.ArrowLeft.SetActive(true);
                    this.ArrowRight.SetActive(true);
                }
                else
                {
                    // Exactly four entries sit at x 0 without scrolling.
                    if (this.unlockItems.Count > 3)
                    {
                        this.UnlockItems.transform.localPosition = new UnityEngine.Vector3(0f, -115f, 0f);
                    }
                    else
                    {
                        // For three or fewer entries the strip shifts 70 per extra entry: 1 entry
                        // gives x -70, 2 give x 0 and 3 give x 70.
                        this.UnlockItems.transform.localPosition = new UnityEngine.Vector3((float)(-70 + ((this.unlockItems.Count - 1) * 70)), -115f, 0f);
                    }

                    this.UnlockItemsScrollview.GetComponent<UIScrollView>().enabled = false;
                    this.ArrowLeft.SetActive(false);
                    this.ArrowRight.SetActive(false);
                }
            }
            else
            {
                this.UnlockedItems.SetActive(false);
                this.RewardItems.transform.localPosition = new UnityEngine.Vector3(0f, 30f, 0f);
            }

            // The Elements array is sized from RewardCount. Each Set* helper writes to index
            // rewardItems.Count - 1, so the reward entries spawned below must not outnumber
            // RewardCount, or the write goes past the end of the array.
            this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements = new UnityEngine.Transform[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].RewardCount];
            // The order of these calls sets the order of Elements: fights, shield, building
            // boosters, coins, resources, then units. Zero-valued fights, shield and coins are
            // left out.
            if (LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Fights > 0)
            {
                this.SetRewards(LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Fights, "icn_fight");
            }

            if (LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Shield > 0)
            {
                // The shield value is in seconds and is shown as an hours-and-minutes string
                // rather than an amount.
                this.SetShieldReward(TimeAddon.ConvertSecondsToTimeString(LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Shield, TimeAddon.TimeFormatOptions.HoursMinutes), "Icon_shield_activ");
            }

            // Each booster entry is shown with an amount of 1, however often the same id appears.
            for (int i = 0; i < LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.BuildingBooster.Count; i++)
            {
                int picNumber = 2;
                // Booster buildings are looked up without a ContainsKey check, unlike unlocks, so
                // every id here must exist in ShopBuildingEntries. The same defense/wall offset rule
                // as for unlocks picks the sprite.
                if (Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.BuildingBooster[i]].Type == (int)Building.BuildingTypes.defense || Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.BuildingBooster[i]].Type == (int)Building.BuildingTypes.wall)
                {
                    picNumber = 9;
                }

                this.SetBoosterRewards(1, "Building_" + (Shop.SP.ShopBuildingEntries[LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.BuildingBooster[i]].Model + picNumber));
            }

            if (LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Coins > 0)
            {
                this.SetRewards(LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Coins, "Icon_coin");
            }

            // Resource rewards build their icon name from the enum's integer value.
            for (int i = 0; i < LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Resources.Count; i++)
            {
                this.SetRewards(LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Resources[i].Amount, "ressourceIcon_" + (int)LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Resources[i].Resource);
            }

            for (int i = 0; i < LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Units.Count; i++)
            {
                this.SetUnits(LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Units[i].Amount, "Unit_" + LevelUpConfig.SP.LevelUp[Player.SP.CurrentPlayerData.PlayerLevel.Level + 1].Reward.Units[i].Id);
            }

            // Reposition runs only after all reward slots have been filled, so every element of
            // the array is laid out at once.
            this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Reposition();
            // Re-enabling the centering is deferred to a coroutine instead of being done right
            // away.
            this.StartCoroutine(this.SetupScrollbar());
        }
        else
        {
            // With no next level, both sections are hidden. Only the rewards position is changed
            // in the branch above; it is not re-activated there.
            this.UnlockedItems.SetActive(false);
            this.RewardItems.SetActive(false);
        }
    }

    /// <summary>
    /// Closes the preview by returning the menu controller to its in-game state.
    /// </summary>
    public void OnClickCloseWindow()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }

    /// <summary>
    /// The only method here that sets LevelUpContent active again after Init hides it.
    /// </summary>
    public void OnFinish()
    {
        this.LevelUpContent.SetActive(true);
    }

    /// <summary>
    /// Steps the unlock strip back by one 145-unit slot, moving the clip offset the opposite way to
    /// match. From the start position of -290 it does nothing, because -290 is not below -295.
    /// </summary>
    public void ScrollBack()
    {
        // The -295 threshold sits just below the start of -290. For example, after one forward
        // step to -435, a back step returns to -290 and stops there.
        if (this.UnlockItemsScrollview.localPosition.x < -295f)
        {
            this.UnlockItemsScrollview.localPosition = new UnityEngine.Vector3(this.UnlockItemsScrollview.localPosition.x + 145f, this.UnlockItemsScrollview.localPosition.y, this.UnlockItemsScrollview.localPosition.z);
            this.UnlockItemsScrollview.GetComponent<UIPanel>().clipOffset = new UnityEngine.Vector2(this.UnlockItemsScrollview.GetComponent<UIPanel>().clipOffset.x - 145f, this.UnlockItemsScrollview.GetComponent<UIPanel>().clipOffset.y);
        }
    }

    /// <summary>
    /// Steps the unlock strip forward by one 145-unit slot. The panel moves left and the clip
    /// offset moves right by the same amount.
    /// </summary>
    public void ScrollForward()
    {
        // The limit allows Count - 4 forward steps from -290. With 6 entries the limit is -2*145 -
        // 218 = -508, so x goes -290 → -435 → -580 and then stops. With 5 entries the limit is
        // -363, which allows one step.
        if (this.UnlockItemsScrollview.localPosition.x > -(this.unlockItems.Count - 4) * 145 - 218)
        {
            this.UnlockItemsScrollview.localPosition = new UnityEngine.Vector3(this.UnlockItemsScrollview.localPosition.x - 145f, this.UnlockItemsScrollview.localPosition.y, this.UnlockItemsScrollview.localPosition.z);
            this.UnlockItemsScrollview.GetComponent<UIPanel>().clipOffset = new UnityEngine.Vector2(this.UnlockItemsScrollview.GetComponent<UIPanel>().clipOffset.x + 145f, this.UnlockItemsScrollview.GetComponent<UIPanel>().clipOffset.y);
        }
    }

    /// <summary>
    /// Registers this component as SP only if no instance has registered yet.
    /// </summary>
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// Spawns a booster reward from the BoosterItem prefab and fills it with an amount and icon
    /// through UnitRewards. Like the other reward helpers, it records the object in rewardItems and
    /// in the layout's Elements array.
    /// </summary>
    private void SetBoosterRewards(int amount, string icon)
    {
        UnityEngine.GameObject item = UnityEngine.Object.Instantiate(this.BoosterItem, default(UnityEngine.Vector3), default(UnityEngine.Quaternion)) as UnityEngine.GameObject;
        // Assigning the parent keeps the world transform, so scale and local position are then
        // reset to put the item at the grid's origin. The layout places it later.
        item.transform.parent = this.RewardsGrid;
        item.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
        item.transform.localPosition = default(UnityEngine.Vector3);
        item.GetComponent<UnitRewards>().SetUnitData(amount, icon);
        // The name's index is the list count before the add, which equals the Elements slot
        // written just below. The first reward is therefore "Rewards_0", in slot 0.
        item.name = "Rewards_" + this.rewardItems.Count;
        this.rewardItems.Add(item);
        this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements[this.rewardItems.Count - 1] = item.transform;
    }

    /// <summary>
    /// Spawns a generic reward from the RewardItem prefab. Fights, coins and resources all use this
    /// with an amount and an icon name.
    /// </summary>
    private void SetRewards(int amount, string icon)
    {
        UnityEngine.GameObject item = UnityEngine.Object.Instantiate(this.RewardItem, default(UnityEngine.Vector3), default(UnityEngine.Quaternion)) as UnityEngine.GameObject;
        item.transform.parent = this.RewardsGrid;
        item.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
        item.transform.localPosition = default(UnityEngine.Vector3);
        item.GetComponent<UnitRewards>().SetUnitData(amount, icon);
        item.name = "Rewards_" + this.rewardItems.Count;
        this.rewardItems.Add(item);
        this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements[this.rewardItems.Count - 1] = item.transform;
    }

    /// <summary>
    /// Same as SetRewards, but hands UnitRewards a preformatted time string through SetTimeData
    /// instead of a numeric amount.
    /// </summary>
    private void SetShieldReward(string time, string icon)
    {
        UnityEngine.GameObject item = UnityEngine.Object.Instantiate(this.RewardItem, default(UnityEngine.Vector3), default(UnityEngine.Quaternion)) as UnityEngine.GameObject;
        item.transform.parent = this.RewardsGrid;
        item.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
        item.transform.localPosition = default(UnityEngine.Vector3);
        item.GetComponent<UnitRewards>().SetTimeData(time, icon);
        item.name = "Rewards_" + this.rewardItems.Count;
        this.rewardItems.Add(item);
        this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements[this.rewardItems.Count - 1] = item.transform;
    }

    /// <summary>
    /// Spawns a unit reward from the UnitItem prefab. Its icon name is "Unit_" followed by the unit
    /// id from the reward config.
    /// </summary>
    private void SetUnits(int amount, string icon)
    {
        UnityEngine.GameObject item = UnityEngine.Object.Instantiate(this.UnitItem, default(UnityEngine.Vector3), default(UnityEngine.Quaternion)) as UnityEngine.GameObject;
        item.transform.parent = this.RewardsGrid;
        item.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
        item.transform.localPosition = default(UnityEngine.Vector3);
        item.GetComponent<UnitRewards>().SetUnitData(amount, icon);
        item.name = "Rewards_" + this.rewardItems.Count;
        this.rewardItems.Add(item);
        this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements[this.rewardItems.Count - 1] = item.transform;
    }

    /// <summary>
    /// Spawns one entry in the unlock strip. Unlike the reward helpers, it is not added to any
    /// Elements array; its placement comes from the UIGrid on UnlockItemsGrid, which Init flags
    /// with repositionNow.
    /// </summary>
    private void SetUnlockItems(string name, string picture, string resourceIcon)
    {
        UnityEngine.GameObject item = UnityEngine.Object.Instantiate(this.UnlockItem, default(UnityEngine.Vector3), default(UnityEngine.Quaternion)) as UnityEngine.GameObject;
        item.transform.parent = this.UnlockItemsGrid;
        item.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
        item.transform.localPosition = default(UnityEngine.Vector3);
        item.name = "UnlockItem_" + this.unlockItems.Count;
        // The picture and resource icon are passed as names for UnlockItemManager to resolve.
        item.GetComponent<UnlockItemManager>().SetItem(name, picture, resourceIcon);
        this.unlockItems.Add(item);
    }

    /// <summary>
    /// Waits 15 end-of-frame yields and then turns centering back on for the unlock grid. Each Init
    /// starts a new run of this coroutine.
    /// </summary>
    private IEnumerator SetupScrollbar()
    {
        for (int j = 0; j < 15; j++)
        {
            yield return new UnityEngine.WaitForEndOfFrame();
        }

        this.UnlockItemsGrid.GetComponent<UICenterOnChild>().enabled = true;
    }
}
