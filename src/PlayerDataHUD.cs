/*
 * Keeps the player HUD in step with the game's singletons. The first instance to wake stores
 * itself in SP, sets the default panel layout and builds three rows of fifteen progress units.
 * RegisterPlayerUpdateEvent hooks OnPlayerDataChange to the player data update event, and
 * OnDestroy unhooks it. That handler rewrites labels, bars, badges and menu visibility from
 * Player, Storage, Shop and Friends data. Update ticks the fight, shield and time quest countdowns
 * every frame, while UpdateQuestData, which ends by calling UpdateQuestProgress, refreshes the
 * quest icons, countdown and fill units when called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The serialized fields are wired in the Unity inspector; the methods read state from other
/// singletons and write it into these widgets.
/// </summary>
public class PlayerDataHUD : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the first instance only; a later instance leaves it pointing at the first.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static PlayerDataHUD SP;
    
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ActivityRewardBTN;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Coins;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject CurrencyInfo;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Fame;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel FightCounter;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject FightInfo;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject FightTimeAnimation;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject FirstPaymentButton;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject FriendActivities;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject FriendInfo;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject FriendInvites;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject FriendList;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject FriendListCloseBTN;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject FriendListMenu;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel FriendName;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel FriendPins;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject FriendRequestBTN;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject FriendsButton;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel GlobalStorage;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite LeagueIcon;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Level;

    /// <summary>
    /// Fills with the elapsed part of the current fight timer, and is shown full (1 of 1) when no
    /// timer runs.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISimpleBar MaximumFightsBar;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject MenuBottom;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject MenuBottomLeft;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject MenuBottomRight;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject MessageButton;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject MiniQuestAnimation;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIGrid MiniQuestGrid;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite MiniQuestIcon;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject NewMessage;

    /// <summary>
    /// Shown only while Shop reports unlocked items, toggled through SetNewShopItemsMarker.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject NewShopItemsMarker;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel NextFightTime;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject PlayerDetails;

    /// <summary>
    /// Prefab cloned fifteen times into each quest grid in Awake; UpdateQuestProgress looks up a
    /// UISprite on each clone to swap its sprite name.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ProgressUnit;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject RankingButton;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite RightMenuArrow;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject RightSideMenu;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject SettingsButton;

    /// <summary>
    /// Shows RealSettler against SettlerAmount; SoldierAmountBarEnd is shown with it only when the
    /// bar is full.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISimpleBar SettlerBar;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Shield;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite ShieldIcon;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite SoldierAmountBarEnd;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject StarterPackageButton;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIGrid StoryQuestGrid;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject TimeQuestAnimation;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel TimeQuestCountdown;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIGrid TimeQuestGrid;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TimeQuestIcon;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Workers;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel XP;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISimpleBar XPBar;

    /// <summary>
    /// Filled in Awake with units inserted at index 0, so the list runs in reverse creation order
    /// and index 0 holds the clone named amount_14.
    /// </summary>
    private List<GameObject> miniQuestUnits = new List<GameObject>();
    private List<GameObject> storyQuestUnits = new List<GameObject>();
    /// <summary>
    /// Same reverse order: timeQuestUnits[0] is the clone named time_14.
    /// </summary>
    private List<GameObject> timeQuestUnits = new List<GameObject>();
    
    /// <summary>
    /// Each call adds one more subscription, and OnDestroy removes one, so it is meant to be called
    /// once per instance.
    /// </summary>
    public void RegisterPlayerUpdateEvent()
    {
        // Only subscribes while the scene with build index 1 is active; in any other scene the HUD
        // gets no player data events.
        if (SceneManager.GetActiveScene().buildIndex == 1)
        {
            NetworkFunctionsPlayer.SP.PlayerDataUpdate += this.OnPlayerDataChange;
            // Runs the handler once right away with a null sender so the HUD shows current data
            // without waiting for the next network update.
            this.OnPlayerDataChange(null, EventArgs.Empty);
        }
    }

    /// <summary>
    /// OnPlayerDataChange clears and re-sets the marker on every update, so a value set from
    /// elsewhere lasts only until the next player data change.
    /// </summary>
    public void SetNewShopItemsMarker(bool state)
    {
        this.NewShopItemsMarker.SetActive(state);
    }

    public void UpdatePins(int amount)
    {
        // Builds the same text as a visit in OnPlayerDataChange, but uses the given count in place
        // of PinDone. For example, amount 3 with PinMax 10 gives the translated label followed by
        // "3 / 10". It reads CurrentVisitedFriend, so it expects a friend visit in progress.
        this.FriendPins.text = Translation.SP.GetTranslation("VISIT_FRIEND_PINS") + " " + amount + " / " + Friends.SP.CurrentVisitedFriend.PinMax;
    }

    /// <summary>
    /// Picks the mini and time quest icons, starts or stops their animations and sets the time
    /// quest countdown, all from the quest singletons' current state.
    /// </summary>
    public void UpdateQuestData()
    {
        // A cooldown of zero or less means the mini quest is live, and the icon then reflects its
        // task type.
        if (MiniQuests.SP.MiniQuest.Cooldown <= 0)
        {
            // Task types not listed here leave whatever sprite was set before.
            switch (MiniQuests.SP.MiniQuest.Task.Type)
            {
                case StoryQuests.QuestTaskType.collectLeaguePoints:
                    this.MiniQuestIcon.spriteName = "icn_ligapunkte";
                    break;
                case StoryQuests.QuestTaskType.collectResource:
                case StoryQuests.QuestTaskType.collectProduct:
                    // Resource and product tasks share one naming rule keyed by task id, so Id 7
                    // selects "ressourceIcon_7".
                    this.MiniQuestIcon.spriteName = "ressourceIcon_" + MiniQuests.SP.MiniQuest.Task.Id;
                    break;
                case StoryQuests.QuestTaskType.finishBattles:
                    this.MiniQuestIcon.spriteName = "icon_einheiten";
                    break;
                case StoryQuests.QuestTaskType.produceSpells:
                    this.MiniQuestIcon.spriteName = "Spells";
                    break;
                case StoryQuests.QuestTaskType.produceUnits:
                    this.MiniQuestIcon.spriteName = "icn_soldat";
                    break;
                case StoryQuests.QuestTaskType.visitFriends:
                    this.MiniQuestIcon.spriteName = "icn_menu_kontakte";
                    break;
                case StoryQuests.QuestTaskType.winBattles:
                    this.MiniQuestIcon.spriteName = "icn_kampf_totenkopf";
                    break;
                case StoryQuests.QuestTaskType.winBattleFully:
                    this.MiniQuestIcon.spriteName = "icon_damage_special";
                    break;
            }

            // Checking activeSelf first keeps an animation that is already running from being
            // activated again on each refresh.
            if (!this.MiniQuestAnimation.activeSelf)
            {
                this.MiniQuestAnimation.GetComponent<ProgressBar>().ActivateAnimation();
            }
        }
        else
        {
            // While on cooldown the mini quest shows the "uhr" sprite and its animation is
            // stopped.
            this.MiniQuestIcon.spriteName = "uhr";
            if (this.MiniQuestAnimation.activeSelf)
            {
                this.MiniQuestAnimation.GetComponent<ProgressBar>().DeactivateAnimation();
            }
        }

        // A StartTime of zero or less counts as no time quest started, which shows the same idle
        // icon and stopped animation as a cooldown.
        if (TimeQuests.SP.TimeQuest.StartTime > 0)
        {
            if (TimeQuests.SP.TimeQuest.Cooldown <= 0)
            {
                switch (TimeQuests.SP.TimeQuest.Task.Type)
                {
                    case StoryQuests.QuestTaskType.collectLeaguePoints:
                        this.TimeQuestIcon.spriteName = "icn_ligapunkte";
                        break;
                    case StoryQuests.QuestTaskType.collectResource:
                    case StoryQuests.QuestTaskType.collectProduct:
                        this.TimeQuestIcon.spriteName = "ressourceIcon_" + TimeQuests.SP.TimeQuest.Task.Id;
                        break;
                    case StoryQuests.QuestTaskType.finishBattles:
                        this.TimeQuestIcon.spriteName = "icon_einheiten";
                        break;
                    case StoryQuests.QuestTaskType.produceSpells:
                        this.TimeQuestIcon.spriteName = "Spells";
                        break;
                    case StoryQuests.QuestTaskType.produceUnits:
                        this.TimeQuestIcon.spriteName = "icn_soldat";
                        break;
                    case StoryQuests.QuestTaskType.visitFriends:
                        this.TimeQuestIcon.spriteName = "icn_menu_kontakte";
                        break;
                    case StoryQuests.QuestTaskType.winBattles:
                        this.TimeQuestIcon.spriteName = "icn_kampf_totenkopf";
                        break;
                    case StoryQuests.QuestTaskType.winBattleFully:
                        this.TimeQuestIcon.spriteName = "icon_damage_special";
                        break;
                }

                if (!this.TimeQuestAnimation.activeSelf)
                {
                    this.TimeQuestAnimation.GetComponent<ProgressBar>().ActivateAnimation();
                }
            }
            else
            {
                this.TimeQuestIcon.spriteName = "uhr";
                if (this.TimeQuestAnimation.activeSelf)
                {
                    this.TimeQuestAnimation.GetComponent<ProgressBar>().DeactivateAnimation();
                }
            }
        }
        else
        {
            this.TimeQuestIcon.spriteName = "uhr";
            if (this.TimeQuestAnimation.activeSelf)
            {
                this.TimeQuestAnimation.GetComponent<ProgressBar>().DeactivateAnimation();
            }
        }

        // The countdown is written only for a live, unsolved quest with time left; a live quest
        // that is solved or out of time keeps its previous text. Update rewrites this label every
        // frame and switches to hours and minutes from 3600 seconds up, so this MinutesSeconds
        // text holds only until the next frame.
        if (TimeQuests.SP.TimeQuest.Cooldown <= 0)
        {
            if (TimeQuests.SP.TimeQuest.RemainingTime > 0)
            {
                if (!TimeQuests.SP.TimeQuest.Solved)
                {
                    this.TimeQuestCountdown.text =
                    TimeAddon.ConvertSecondsToTimeString(
                        (int)TimeQuests.SP.TimeQuest.RemainingTime,
                        TimeAddon.TimeFormatOptions.MinutesSeconds);
                }
            }
        }
        else
        {
            this.TimeQuestCountdown.text = string.Empty;
            if (this.TimeQuestAnimation.activeSelf)
            {
                this.TimeQuestAnimation.GetComponent<ProgressBar>().DeactivateAnimation();
            }
        }

        // Refreshing the fill units last keeps the icons and bars drawn from the same quest state.
        this.UpdateQuestProgress();
    }

    /// <summary>
    /// Paints the time and mini quest unit rows green or transparent from each task's CurrentAmount
    /// over Amount. It works on the lists filled in Awake, so before Awake has run there is nothing
    /// to paint.
    /// </summary>
    public void UpdateQuestProgress()
    {
        // Reused for both quests; the mini quest branch computes its own value before reading it.
        float progress = 0;

        if (TimeQuests.SP.TimeQuest.StartTime > 0)
        {
            if (TimeQuests.SP.TimeQuest.Cooldown <= 0)
            {
                // The cast to float makes this a float division even when both amounts are
                // integers, so 3 of 12 gives 0.25 rather than 0.
                progress = (float)TimeQuests.SP.TimeQuest.Task.CurrentAmount
                             / TimeQuests.SP.TimeQuest.Task.Amount;
                for (int a = 0; a < this.timeQuestUnits.Count; a++)
                {
                    // Each of the 15 units stands for one fifteenth of progress. Unit a turns
                    // green while a is below progress × unit count. For example, 5 of 10 gives 0.5
                    // × 15 = 7.5, so units 0 to 7 (eight units) are green. All 15 are green only
                    // once progress reaches 1. If Amount is 0, the float division yields
                    // infinity (all green) or, for 0 / 0, NaN (no comparison holds, so all
                    // transparent).
                    if (a < progress * this.timeQuestUnits.Count)
                    {
                        this.timeQuestUnits[a].GetComponent<UISprite>().spriteName = "b_quest_filler_green";
                    }
                    else
                    {
                        this.timeQuestUnits[a].GetComponent<UISprite>().spriteName = "b_quest_filler_transparent";
                    }
                }
            }
            else
            {
                // A time quest on cooldown shows an empty row.
                for (int a = 0; a < this.timeQuestUnits.Count; a++)
                {
                    this.timeQuestUnits[a].GetComponent<UISprite>().spriteName = "b_quest_filler_transparent";
                }
            }
        }
        else
        {
            // A time quest that has not started also shows an empty row.
            for (int a = 0; a < this.timeQuestUnits.Count; a++)
            {
                this.timeQuestUnits[a].GetComponent<UISprite>().spriteName = "b_quest_filler_transparent";
            }
        }

        if (MiniQuests.SP.MiniQuest.Cooldown <= 0)
        {
            // For example, 9 of 10 gives 0.9 × 15 = 13.5, so indices 0 to 13 turn green and only
            // index 14, the clone named amount_0, stays transparent.
            progress = (float)MiniQuests.SP.MiniQuest.Task.CurrentAmount
                            / MiniQuests.SP.MiniQuest.Task.Amount;
            for (int a = 0; a < this.miniQuestUnits.Count; a++)
            {
                // The same one unit per fifteenth rule as the time quest applies here. With 15
                // units, only a finished quest shows a full bar.
                if (a < progress * this.miniQuestUnits.Count)
                {
                    this.miniQuestUnits[a].GetComponent<UISprite>().spriteName = "b_quest_filler_green";
                }
                else
                {
                    this.miniQuestUnits[a].GetComponent<UISprite>().spriteName = "b_quest_filler_transparent";
                }
            }
        }
        else
        {
            // While on cooldown the mini quest row is shown empty.
            for (int a = 0; a < this.miniQuestUnits.Count; a++)
            {
                this.miniQuestUnits[a].GetComponent<UISprite>().spriteName = "b_quest_filler_transparent";
            }
        }
    }

    /// <summary>
    /// Sets the starting layout and builds the fill units before any update handler or
    /// UpdateQuestProgress call can use them.
    /// </summary>
    private void Awake()
    {
        // Only the first instance becomes SP; a later one still runs the rest of Awake and builds
        // its own units.
        if (SP == null)
        {
            SP = this;
        }

        // Default layout: own fight and currency panels and the bottom menus are visible, and
        // every friend panel is hidden. OnPlayerDataChange later adjusts these from player state.
        this.FightInfo.SetActive(true);
        this.CurrencyInfo.SetActive(true);
        this.FriendList.SetActive(false);
        this.FriendListCloseBTN.SetActive(false);
        this.FriendListMenu.SetActive(false);
        this.FriendActivities.SetActive(false);
        this.FriendInfo.SetActive(false);
        this.MenuBottomLeft.SetActive(true);
        this.MenuBottomRight.SetActive(true);
        this.MenuBottom.SetActive(true);

        // UpdateQuestProgress spreads progress over the unit count, so the bar looks full only
        // when the quest is finished.
        for (int a = 0; a < 15; a++)
        {
            // Each clone is parented to the grid and then has its local scale and position reset.
            // Assigning transform.parent keeps the world transform, which would otherwise leave a
            // local scale that offsets the grid's own scale.
            GameObject unit = Instantiate(this.ProgressUnit, new Vector3(), new Quaternion()) as GameObject;
            unit.transform.parent = this.TimeQuestGrid.transform;
            unit.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            unit.transform.localPosition = new Vector3();
            unit.name = "time_" + a;
            // Inserting at index 0 reverses the list, so timeQuestUnits[0] is time_14 and the
            // green fill in UpdateQuestProgress begins at the last clone created.
            this.timeQuestUnits.Insert(0, unit);
        }

        // Asks the NGUI grid to lay out the newly added children on its next update instead of
        // leaving them all at the local origin.
        this.TimeQuestGrid.GetComponent<UIGrid>().repositionNow = true;

        for (int a = 0; a < 15; a++)
        {
            GameObject unit = Instantiate(this.ProgressUnit, new Vector3(), new Quaternion()) as GameObject;
            unit.transform.parent = this.MiniQuestGrid.transform;
            unit.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            unit.transform.localPosition = new Vector3();
            // Mini and story units share the amount_ prefix, each within its own grid.
            unit.name = "amount_" + a;
            this.miniQuestUnits.Insert(0, unit);
        }

        this.MiniQuestGrid.GetComponent<UIGrid>().repositionNow = true;

        for (int a = 0; a < 15; a++)
        {
            GameObject unit = Instantiate(this.ProgressUnit, new Vector3(), new Quaternion()) as GameObject;
            unit.transform.parent = this.StoryQuestGrid.transform;
            unit.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            unit.transform.localPosition = new Vector3();
            unit.name = "amount_" + a;
            this.storyQuestUnits.Insert(0, unit);
        }

        this.StoryQuestGrid.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Removes the handler added in RegisterPlayerUpdateEvent. Removing a handler that was never
    /// added, as in scenes other than build index 1, leaves a plain C# event unchanged.
    /// </summary>
    private void OnDestroy()
    {
        NetworkFunctionsPlayer.SP.PlayerDataUpdate -= this.OnPlayerDataChange;
    }

    /// <summary>
    /// Rebuilds the whole HUD from current player state. The sender and args are not read, which is
    /// why RegisterPlayerUpdateEvent can pass null.
    /// </summary>
    private void OnPlayerDataChange(object src, EventArgs args)
    {
        // XP and Level use plain ToString, so unlike coins, fame and storage they get no grouping
        // separators.
        this.XP.text = Player.SP.CurrentPlayerData.PlayerLevel.Xp.ToString();
        // The "n0" format gives grouping separators and no decimals in Player.SP.Culture_Info, so
        // 1234567 coins read as 1,234,567 under an English culture.
        this.Coins.text = Player.SP.CurrentPlayerData.Coins.ToString("n0", Player.SP.Culture_Info);
        this.Level.text = Player.SP.CurrentPlayerData.PlayerLevel.Level.ToString();
        this.Fame.text = Player.SP.CurrentPlayerData.League.Fame.ToString("n0", Player.SP.Culture_Info);
        // The league value is appended to a fixed prefix, so league 3 selects "League_Icon_3".
        this.LeagueIcon.spriteName = "League_Icon_" + Player.SP.CurrentPlayerData.League.League;
        this.GlobalStorage.text = Storage.SP.CurrentAmount.ToString("n0", Player.SP.Culture_Info)
                                  + " / "
                                  + Storage.SP.MaxAmount.ToString("n0", Player.SP.Culture_Info);
        // Workers are joined as current and maximum with default formatting, for example "3 / 5".
        this.Workers.text = Player.SP.CurrentPlayerData.CurrentWorkers
                               + " / "
                               + Player.SP.CurrentPlayerData.MaximumWorkers;
        // Cleared first and set again only when Shop lists unlocked items, so after each update
        // the marker matches whether that count is above zero.
        this.SetNewShopItemsMarker(false);
        if (Shop.SP.UnlockedItems.Count > 0)
        {
            this.SetNewShopItemsMarker(true);
        }

        // With a positive LevelUpXP the bar shows progress, for example Xp 250 against 1000 reads
        // "250 / 1,000". Otherwise the bar is set to 0 of 0 and the text shows only the XP total.
        if (Player.SP.CurrentPlayerData.PlayerLevel.LevelUpXP > 0)
        {
            this.XPBar.CurrentValue = Player.SP.CurrentPlayerData.PlayerLevel.Xp;
            this.XPBar.MaxValue = Player.SP.CurrentPlayerData.PlayerLevel.LevelUpXP;
            this.XPBar.BarText = Player.SP.CurrentPlayerData.PlayerLevel.Xp.ToString("n0", Player.SP.Culture_Info) + " / " + Player.SP.CurrentPlayerData.PlayerLevel.LevelUpXP.ToString("n0", Player.SP.Culture_Info);
        }
        else
        {
            this.XPBar.CurrentValue = 0;
            this.XPBar.MaxValue = 0;
            this.XPBar.BarText = Player.SP.CurrentPlayerData.PlayerLevel.Xp.ToString("n0", Player.SP.Culture_Info);
        }

        this.SettlerBar.CurrentValue = Player.SP.CurrentPlayerData.RealSettler;
        this.SettlerBar.MaxValue = Player.SP.CurrentPlayerData.SettlerAmount;

        // The bar end sprite appears only for a positive capacity that is reached or exceeded: 20
        // of 20 shows it, while 19 of 20 and 0 of 0 hide it.
        if (Player.SP.CurrentPlayerData.SettlerAmount > 0)
        {
            if (Player.SP.CurrentPlayerData.RealSettler >= Player.SP.CurrentPlayerData.SettlerAmount)
            {
                this.SoldierAmountBarEnd.gameObject.SetActive(true);
            }
            else
            {
                this.SoldierAmountBarEnd.gameObject.SetActive(false);
            }
        }
        else
        {
            this.SoldierAmountBarEnd.gameObject.SetActive(false);
        }

        // ShieldDuration decides active versus inactive, but the shown time comes from
        // ShieldTimeEvent.RemainingTime, cut to whole seconds by the int cast.
        if (Player.SP.CurrentPlayerData.ShieldDuration > 0)
        {
            this.Shield.text = TimeAddon.ConvertSecondsToTimeString((int)Player.SP.ShieldTimeEvent.RemainingTime, TimeAddon.TimeFormatOptions.HoursMinutes);
            this.ShieldIcon.spriteName = "Icon_shield_activ";
        }
        else
        {
            this.Shield.text = Translation.SP.GetTranslation("INACTIV");
            this.ShieldIcon.spriteName = "Icon_shield_inactiv";
        }

        // Fights are shown as current against maximum, for example "2 / 5".
        this.FightCounter.text = Player.SP.CurrentPlayerData.FightsInfo.CurrentFights
                                + " / "
                                + Player.SP.CurrentPlayerData.FightsInfo.MaximumFights;

        // Same fight timer block as in Update, so bar and text are set as soon as data changes.
        // The bar shows elapsed time: with StartTime 1000, EndTime 1600 and 150 seconds remaining
        // it reads 450 of 600.
        if (Player.SP.FightTimeEvent.RemainingTime > 0)
        {
            this.FightTimeAnimation.SetActive(true);
            this.NextFightTime.text = TimeAddon.ConvertSecondsToTimeString((int)Player.SP.FightTimeEvent.RemainingTime, TimeAddon.TimeFormatOptions.MinutesSeconds);
            this.MaximumFightsBar.CurrentValue = Player.SP.FightTimeEvent.EndTime - Player.SP.FightTimeEvent.StartTime - (int)Player.SP.FightTimeEvent.RemainingTime;
            this.MaximumFightsBar.MaxValue = Player.SP.FightTimeEvent.EndTime - Player.SP.FightTimeEvent.StartTime;
        }
        else
        {
            this.FightTimeAnimation.SetActive(false);
            // With no running timer the bar is full (1 of 1) and the countdown is empty.
            this.MaximumFightsBar.CurrentValue = 1;
            this.MaximumFightsBar.MaxValue = 1;
            this.NextFightTime.text = string.Empty;
        }

        // Both badges are hidden first and shown again only for a positive invite or message
        // count.
        this.FriendInvites.SetActive(false);
        if (Player.SP.CurrentPlayerData.PlayerInteraction.CurrentInvites > 0)
        {
            this.FriendInvites.SetActive(true);
        }

        this.NewMessage.SetActive(false);
        if (Player.SP.CurrentPlayerData.PlayerInteraction.CurrentMessages > 0)
        {
            this.NewMessage.SetActive(true);
        }

        // StarterPack Deaktivieren wenn bereits gekauft

        this.StarterPackageButton.SetActive(true);

        // The starter button is hidden when the player owns the package, or when PlayerPrefs holds
        // a pending payment id equal to the starter package ident. A purchase that is still
        // pending therefore also hides it.
        if (Player.SP.CurrentPlayerData.HasStartPackage || (PlayerPrefs.HasKey(PaymentController.SP.GetPendingPaymentIdKey()) && PlayerPrefs.GetString(PaymentController.SP.GetPendingPaymentIdKey()) == PaymentPackages.SP.StarterPackageIdent))
        {
            this.StarterPackageButton.SetActive(false);
        }

        // First Payment Item Deaktivieren wenn bereits gekauft

        this.FirstPaymentButton.SetActive(true);

        if (Player.SP.CurrentPlayerData.HasFirstPaymentItem)
        {
            this.FirstPaymentButton.SetActive(false);
        }

        // Den First Payment Button positionieren, wenn der Starterpack Button aktiv ist
        if (StarterPackageButton.activeSelf)
        {
            // activeSelf reflects the choice made just above, so this block must stay after the
            // starter button logic. The first payment button sits at x -125 while the starter
            // button is shown and at x -40 otherwise, both at y 480.
            this.FirstPaymentButton.transform.localPosition = new Vector3(-125.0f, 480.0f, 0.0f);
        }
        else
        {
            this.FirstPaymentButton.transform.localPosition = new Vector3(-40.0f, 480.0f, 0.0f);
        }

        // During a friend visit the player's own panels are hidden, and the friend name and pins
        // (PinDone / PinMax) are shown; UpdatePins can later change the pin count alone.
        if (Player.SP.CurrentPlayerData.PlayerInteraction.IsVisitFriend)
        {
            this.FightInfo.SetActive(false);
            this.CurrencyInfo.SetActive(false);
            this.PlayerDetails.SetActive(false);
            this.FriendRequestBTN.SetActive(false);
            this.ActivityRewardBTN.SetActive(false);
            this.FriendName.text = Translation.SP.GetTranslation("VISIT_FRIEND_NAME")
                                  + " "
                                  + Friends.SP.CurrentVisitedFriend.Name;
            this.FriendPins.text = Translation.SP.GetTranslation("VISIT_FRIEND_PINS")
                                  + " "
                                  + Friends.SP.CurrentVisitedFriend.PinDone
                                  + " / "
                                  + Friends.SP.CurrentVisitedFriend.PinMax;
        }
        else
        {
            // Outside a visit the own panels are restored; the friend name and pin labels are not
            // cleared here.
            this.FightInfo.SetActive(true);
            this.CurrencyInfo.SetActive(true);
            this.PlayerDetails.SetActive(true);
            this.FriendRequestBTN.SetActive(true);
            this.ActivityRewardBTN.SetActive(true);
        }

        // In the tutorial both side menus are hidden. Outside it they are shown only in the inGame
        // menu state with the friend list closed, and in any other case their visibility is left
        // as it was.
        if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            this.MenuBottomLeft.SetActive(false);
            this.MenuBottomRight.SetActive(false);
        }
        else
        {
            if (MenuController.SP.GetState() == MenuController.MenuStates.inGame && !NetworkFunctionsFriends.SP.OpenFriendList)
            {
                this.MenuBottomLeft.SetActive(true);
                this.MenuBottomRight.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Runs every frame so countdowns tick between player data events; it touches only the texts
    /// and bars that change with time.
    /// </summary>
    private void Update()
    {
        if (Player.SP.FightTimeEvent.RemainingTime > 0)
        {
            this.FightTimeAnimation.SetActive(true);
            this.NextFightTime.text = TimeAddon.ConvertSecondsToTimeString((int)Player.SP.FightTimeEvent.RemainingTime, TimeAddon.TimeFormatOptions.MinutesSeconds);
            this.MaximumFightsBar.CurrentValue = Player.SP.FightTimeEvent.EndTime - Player.SP.FightTimeEvent.StartTime - (int)Player.SP.FightTimeEvent.RemainingTime;
            this.MaximumFightsBar.MaxValue = Player.SP.FightTimeEvent.EndTime - Player.SP.FightTimeEvent.StartTime;
        }
        else
        {
            this.FightTimeAnimation.SetActive(false);
            this.NextFightTime.text = string.Empty;
            this.MaximumFightsBar.CurrentValue = 1;
            this.MaximumFightsBar.MaxValue = 1;
        }

        // Only the shield text ticks here; the active or inactive icon is set in
        // OnPlayerDataChange, so it changes only on a data update.
        if (Player.SP.CurrentPlayerData.ShieldDuration > 0)
        {
            this.Shield.text = TimeAddon.ConvertSecondsToTimeString((int)Player.SP.ShieldTimeEvent.RemainingTime, TimeAddon.TimeFormatOptions.HoursMinutes);
        }

        if (TimeQuests.SP.TimeQuest.Cooldown <= 0)
        {
            if (TimeQuests.SP.TimeQuest.RemainingTime > 0)
            {
                if (!TimeQuests.SP.TimeQuest.Solved)
                {
                    // From one hour up the countdown shows hours and minutes, so 5400 seconds uses
                    // HoursMinutes and 3599 seconds uses MinutesSeconds.
                    if (TimeQuests.SP.TimeQuest.RemainingTime >= 3600)
                    {
                        this.TimeQuestCountdown.text =
                            TimeAddon.ConvertSecondsToTimeString(
                                (int)TimeQuests.SP.TimeQuest.RemainingTime,
                                TimeAddon.TimeFormatOptions.HoursMinutes);
                    }
                    else
                    {
                        this.TimeQuestCountdown.text =
                            TimeAddon.ConvertSecondsToTimeString(
                                (int)TimeQuests.SP.TimeQuest.RemainingTime,
                                TimeAddon.TimeFormatOptions.MinutesSeconds);
                    }
                }
                else
                {
                    // A solved quest, one out of time or one on cooldown shows no countdown.
                    this.TimeQuestCountdown.text = string.Empty;
                }
            }
            else
            {
                this.TimeQuestCountdown.text = string.Empty;
            }
        }
        else
        {
            this.TimeQuestCountdown.text = string.Empty;
        }
    }
}
