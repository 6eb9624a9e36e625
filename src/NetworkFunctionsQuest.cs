/*
 * Builds quest requests for the server and turns the JSON replies into the mini, time and story
 * quest data held by MiniQuests.SP, TimeQuests.SP and StoryQuests.SP, then moves the menu, quest
 * windows and HUD to match. Each public request method fills a ParameterCollection with module
 * "Quests" and an action, and passes it to NetworkController.SP.AddRequest together with one of
 * the private callbacks. Each callback parses the reply, rebuilds quest data through
 * MiniQuestUpdate, TimeQuestUpdate or StoryQuestUpdate, then overlays cooldowns by turning a
 * server end stamp into time left against TimerController.GetTimestamp. Other scripts reach the
 * component through the static SP field set in Awake. GetStoryQuests leaves a flag in
 * showQuestWindow that UpdateStoryQuestCallback reads later. The config and full-list callbacks
 * set Loader.SP.LoadPhase instead of refreshing the HUD while the first scene in the build list is
 * active.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.SceneManagement;
using Assets;

/// <summary>
/// Handling all network rquests of the quest module.
/// </summary>
public class NetworkFunctionsQuest : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// The singleton instance of this component to give other components access to it.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static NetworkFunctionsQuest SP;

    /// <summary>
    /// The flag indicating the open quest window status.
    /// </summary>
    private bool showQuestWindow = false;

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// The Unity Awake() method.
    /// </summary>
    private void Awake()
    {
        // Only the first instance to wake claims SP; any later instance runs this check, finds SP
        // already set and leaves it pointing at the earlier one.
        if (SP == null)
        {
            SP = this;
        }
    }

    #endregion

    #region Functions

    /// <summary>
    /// The callback handling the mini quest update check.
    /// </summary>
    /// <param name="response">The network response.</param>
    private void CheckMiniQuestCallback(IJsonResult response)
    {
        // Handles replies to getSingle for a mini quest; the reply must hold a "quest" object and
        // may hold a "cooldown" object with "end" and "skipCost".
        var result = response.ToObject();

        // MiniQuestUpdate replaces the whole mini quest with freshly built data, so the cooldown
        // below has to be applied afterwards or it would be lost.
        this.MiniQuestUpdate(result.GetObject("quest"));

        MiniQuests.MiniQuestData tempData = MiniQuests.SP.MiniQuest;
        // A positive end stamp becomes time left: with end 1300 and a current timestamp of 1240,
        // Cooldown is 60. A missing cooldown object or an end of 0 gives Cooldown 0, and
        // SkipCooldownCosts is then left as MiniQuestUpdate built it.
        if (result.ContainsKey("cooldown") && result.GetObject("cooldown").GetInt("end").Value > 0)
        {
            tempData.Cooldown = result.GetObject("cooldown").GetInt("end").Value - TimerController.GetTimestamp();
            tempData.SkipCooldownCosts = result.GetObject("cooldown").GetInt("skipCost").Value;
        }
        else
        {
            tempData.Cooldown = 0;
        }

        // The quest is read into a local, its cooldown fields are changed, and the whole value is
        // assigned back so the stored quest carries them.
        MiniQuests.SP.MiniQuest = tempData;

        // The result popup appears only for a solved quest with no cooldown left; an unsolved
        // quest or one still cooling down causes no window change here, unlike
        // UpdateMiniQuestCallback.
        if (MiniQuests.SP.MiniQuest.Solved)
        {
            if (MiniQuests.SP.MiniQuest.Cooldown <= 0)
            {
                // Mini quests are always reported as solved here and have no story key, so the
                // third argument is an empty string.
                QuestFinishedPopup.SP.Init((int)MenuController.QuestCategories.Mini, true, string.Empty);
                // When the result screen is already showing, only Init runs; SetDetails and the
                // state switch are skipped.
                if (MenuController.SP.GetState() != MenuController.MenuStates.questResult)
                {
                    QuestFinishedPopup.SP.SetDetails();
                    MenuController.SP.SwitchMenuState(MenuController.MenuStates.questResult);
                }
            }
        }

        // Runs on every path, whether or not a popup was opened.
        PlayerDataHUD.SP.UpdateQuestData();
    }

    /// <summary>
    /// The callback handling the time quest update check.
    /// </summary>
    /// <param name="response">The network response.</param>
    private void CheckTimeQuestCallback(IJsonResult response)
    {
        // Handles getSingle replies for a time quest and the reply to startTimeQuest; the reply
        // must hold a "quest" object and may hold a "cooldown" object.
        var result = response.ToObject();

        // TimeQuestUpdate rebuilds the time quest, including StartTime and RemainingTime, before
        // the cooldown and the outcome checks below read them.
        this.TimeQuestUpdate(result.GetObject("quest"));

        TimeQuests.TimeQuestData tempData = TimeQuests.SP.TimeQuest;
        // Same conversion as for mini quests: end 1300 against a timestamp of 1240 gives Cooldown
        // 60, while a missing cooldown or end 0 gives 0.
        if (result.ContainsKey("cooldown") && result.GetObject("cooldown").GetInt("end").Value > 0)
        {
            tempData.Cooldown = result.GetObject("cooldown").GetInt("end").Value - TimerController.GetTimestamp();
            tempData.SkipCooldownCosts = result.GetObject("cooldown").GetInt("skipCost").Value;
        }
        else
        {
            tempData.Cooldown = 0;
        }

        TimeQuests.SP.TimeQuest = tempData;

        // A quest counts as over once it has started (StartTime above 0) and is either solved or
        // out of time. For example, StartTime 100, Solved false and RemainingTime 0 takes this
        // branch; StartTime 0 never does.
        if (TimeQuests.SP.TimeQuest.StartTime > 0 && (TimeQuests.SP.TimeQuest.Solved || TimeQuests.SP.TimeQuest.RemainingTime <= 0))
        {
            // With no cooldown left the outcome is shown at once; during a cooldown the time quest
            // window is shown instead.
            if (TimeQuests.SP.TimeQuest.Cooldown <= 0)
            {
                // Solved is passed through, so a quest that ran out of time without being solved
                // reaches the popup with false.
                QuestFinishedPopup.SP.Init((int)MenuController.QuestCategories.Time, TimeQuests.SP.TimeQuest.Solved, string.Empty);
                if (MenuController.SP.GetState() != MenuController.MenuStates.questResult)
                {
                    QuestFinishedPopup.SP.SetDetails();
                    MenuController.SP.SwitchMenuState(MenuController.MenuStates.questResult);
                }
            }
            else
            {
                // Shows the time quest details and only switches the menu when the time quest
                // screen is not already active.
                TimeQuestWindow.SP.ShowDetails();
                if (MenuController.SP.GetState() != MenuController.MenuStates.timeQuests)
                {
                    TimeQuestWindow.SP.SetMenuState();
                }
            }
        }
        else
        {
            // Covers quests that have not started or are still running; the detail window
            // refreshes in place or is opened.
            TimeQuestWindow.SP.ShowDetails();
            if (MenuController.SP.GetState() != MenuController.MenuStates.timeQuests)
            {
                TimeQuestWindow.SP.SetMenuState();
            }
        }

        // Refreshes the HUD's quest display after every path above.
        PlayerDataHUD.SP.UpdateQuestData();
    }

    /// <summary>
    /// Update the indicated mini quest.
    /// </summary>
    /// <param name="entry">The quest entry.</param>
    private void MiniQuestUpdate(JsonObject entry)
    {
        // Builds a new MiniQuestData from the entry and stores it, so any field not read here,
        // such as Cooldown and SkipCooldownCosts, starts from the value a new MiniQuestData has;
        // callers set the cooldown afterwards.
        MiniQuests.MiniQuestData tempData = new MiniQuests.MiniQuestData();
        tempData.Id = entry.GetString("id");
        tempData.Solved = entry.GetBool("finished").Value;
        tempData.SkipCosts = entry.GetInt("skipCost").Value;
        tempData.Task = new StoryQuests.TaskData();
        // The integer is cast straight to the enum, so a number outside QuestTaskType becomes an
        // enum value with no name.
        tempData.Task.Type = (StoryQuests.QuestTaskType)entry.GetInt("taskType").Value;
        if (tempData.Task.Type == StoryQuests.QuestTaskType.collectResource || tempData.Task.Type == StoryQuests.QuestTaskType.collectProduct || tempData.Task.Type == StoryQuests.QuestTaskType.produceUnits)
        {
            tempData.Task.Id = entry.GetObject("todo").GetInt("itemId").Value;
        }
        else
        {
            tempData.Task.Id = -1;
        }

        tempData.Task.Amount = entry.GetObject("todo").GetInt("amount").Value;
        tempData.Task.CurrentAmount = entry.GetInt("current").Value;
        tempData.Rewards = new List<StoryQuests.RewardData>();
        // Each element of the reward array becomes one RewardData; an empty array leaves an empty
        // Rewards list.
        JsonArray rewards = entry.GetArray("reward");
        for (int i = 0; i < rewards.Count; i++)
        {
            JsonObject data = (JsonObject)rewards[i];
            StoryQuests.RewardData tempReward = new StoryQuests.RewardData();
            tempReward.Type = (StoryQuests.QuestRewardType)data.GetInt("rewardType").Value;
            tempReward.Amount = data.GetInt("amount").Value;
            // These four reward types carry an item id under "item"; every other reward type gets
            // Id -1.
            if (tempReward.Type == StoryQuests.QuestRewardType.resource || tempReward.Type == StoryQuests.QuestRewardType.product || tempReward.Type == StoryQuests.QuestRewardType.spells || tempReward.Type == StoryQuests.QuestRewardType.units)
            {
                tempReward.Id = data.GetInt("item").Value;
            }
            else
            {
                tempReward.Id = -1;
            }

            tempData.Rewards.Add(tempReward);
        }

        // Replaces the stored mini quest, so when a caller passes several entries in turn, the
        // last one processed is the one kept.
        MiniQuests.SP.MiniQuest = tempData;
    }

    /// <summary>
    /// The callback handling the update of the quest reward.
    /// </summary>
    /// <param name="response">The network response.</param>
    private void RewardUpdate(IJsonResult response)
    {
        // Handles getReward replies for all three quest categories; every top-level key is
        // optional and only the parts present are applied.
        var result = response.ToObject();

        if (result.ContainsKey("cooldown"))
        {
            // The cooldown's questType picks which quest's cooldown to update; Story and any other
            // value match no case, so their cooldown data is ignored.
            switch (result.GetObject("cooldown").GetInt("questType").Value)
            {
                case (int)MenuController.QuestCategories.Mini:
                    MiniQuests.MiniQuestData miniQuestData = MiniQuests.SP.MiniQuest;
                    // A positive end becomes time left, for example end 500 and timestamp 470
                    // gives 30; otherwise the cooldown is cleared to 0 and the skip cost is kept.
                    if (result.GetObject("cooldown").GetInt("end").Value > 0)
                    {
                        miniQuestData.Cooldown = result.GetObject("cooldown").GetInt("end").Value - TimerController.GetTimestamp();
                        miniQuestData.SkipCooldownCosts = result.GetObject("cooldown").GetInt("skipCost").Value;
                    }
                    else
                    {
                        miniQuestData.Cooldown = 0;
                    }

                    MiniQuests.SP.MiniQuest = miniQuestData;
                    break;

                // Same handling as the mini branch, applied to the stored time quest.
                case (int)MenuController.QuestCategories.Time:
                    TimeQuests.TimeQuestData timeQuestData = TimeQuests.SP.TimeQuest;
                    if (result.GetObject("cooldown").GetInt("end").Value > 0)
                    {
                        timeQuestData.Cooldown = result.GetObject("cooldown").GetInt("end").Value - TimerController.GetTimestamp();
                        timeQuestData.SkipCooldownCosts = result.GetObject("cooldown").GetInt("skipCost").Value;
                    }
                    else
                    {
                        timeQuestData.Cooldown = 0;
                    }

                    TimeQuests.SP.TimeQuest = timeQuestData;
                    break;
            }
        }

        // Player and storage data in the reply are handed to NetworkFunctionsPlayer, which owns
        // their parsing.
        if (result.ContainsKey("playerData"))
        {
            NetworkFunctionsPlayer.SP.UpdatePlayerData(result.GetObject("playerData"));
        }

        if (result.ContainsKey("storageData"))
        {
            NetworkFunctionsPlayer.SP.UpdateStorageData(result.GetObject("storageData"));
        }

        // When present, the owned unit list is replaced by the list rebuilt from the reply array.
        if (result.ContainsKey("ownUnits"))
        {
            FightingUnits.SP.FightingUnitsInformation = NetworkFunctionsFightingUnits.SP.UpdateFightingUnitsData(result.GetArray("ownUnits"));
        }

        // When present, the owned spell list is replaced in the same way.
        if (result.ContainsKey("ownSpells"))
        {
            FightingSpells.SP.FightingSpellsInformation = NetworkFunctionsFightingSpells.SP.UpdateFightingSpellsData(result.GetArray("ownSpells"));
        }

        // The HUD quest display is refreshed whether or not any of the optional keys were present.
        PlayerDataHUD.SP.UpdateQuestData();

        // When at least one popup is active, the menu is switched back to the in-game state.
        if (PopupManager.Instance.ActivePopups.Count > 0)
        {
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
        }
    }

    /// <summary>
    /// Update the indicated story quest.
    /// </summary>
    /// <param name="entry">The quest entry.</param>
    private void StoryQuestUpdate(JsonObject entry)
    {
        // Builds one story quest entry and adds it to StoryQuests.SP.StoryQuestEntries under its
        // "_ident" string; every caller clears that collection before adding a reply's entries.
        StoryQuests.StoryQuestData tempData = new StoryQuests.StoryQuestData();
        tempData.Id = entry.GetString("_ident");

        // on the client the _id is named serverId whereas the name on the server is called the other way round
        tempData.ServerId = entry.GetString("_id");
        // Finished and gotReward are read separately, so a quest can be solved but not yet
        // rewarded; UpdateStoryQuestCallback looks for exactly that case.
        tempData.Solved = entry.GetBool("finished").Value;
        tempData.GotReward = entry.GetBool("gotReward").Value;
        tempData.Tasks = new List<StoryQuests.TaskData>();

        // Without a "current" object the entry keeps an empty Tasks list. Each key found inside
        // adds tasks: array keys add one task per element with an Id, and single-value keys add
        // one task with no Id set.
        if (entry.ContainsKey("current"))
        {
            if (entry.GetObject("current").ContainsKey("resourceAmount"))
            {
                JsonArray entries = entry.GetObject("current").GetArray("resourceAmount");
                for (int i = 0; i < entries.Count; i++)
                {
                    JsonObject data = (JsonObject)entries[i];
                    StoryQuests.TaskData newData = new StoryQuests.TaskData();
                    newData.Type = StoryQuests.QuestTaskType.collectResource;
                    // In entries, Amount holds the player's progress read from "current", not the
                    // target; the target for the same "_ident" is held in StoryQuestConfig, built
                    // by StoryQuestConfigCallback. CurrentAmount is not set here.
                    newData.Amount = data.GetInt("current").Value;
                    // For resource tasks the id comes from "type", while the other array tasks
                    // below use "configId".
                    newData.Id = data.GetInt("type").Value;
                    tempData.Tasks.Add(newData);
                }
            }

            if (entry.GetObject("current").ContainsKey("settlerAmount"))
            {
                StoryQuests.TaskData newData = new StoryQuests.TaskData();
                newData.Type = StoryQuests.QuestTaskType.collectSettlers;
                newData.Amount = entry.GetObject("current").GetInt("settlerAmount").Value;
                tempData.Tasks.Add(newData);
            }

            if (entry.GetObject("current").ContainsKey("fightAmountPercent"))
            {
                StoryQuests.TaskData newData = new StoryQuests.TaskData();
                newData.Type = StoryQuests.QuestTaskType.winBattleFully;
                // Battle progress sits one level deeper, in fightAmountPercent.current.
                newData.Amount = entry.GetObject("current").GetObject("fightAmountPercent").GetInt("current").Value;
                tempData.Tasks.Add(newData);
            }

            if (entry.GetObject("current").ContainsKey("fightSpellAmount"))
            {
                JsonArray entries = entry.GetObject("current").GetArray("fightSpellAmount");
                for (int i = 0; i < entries.Count; i++)
                {
                    JsonObject data = (JsonObject)entries[i];
                    StoryQuests.TaskData newData = new StoryQuests.TaskData();
                    newData.Type = StoryQuests.QuestTaskType.spellOnDuty;
                    newData.Amount = data.GetInt("current").Value;
                    newData.Id = data.GetInt("configId").Value;
                    tempData.Tasks.Add(newData);
                }
            }

            if (entry.GetObject("current").ContainsKey("fightUnitAmount"))
            {
                JsonArray entries = entry.GetObject("current").GetArray("fightUnitAmount");
                for (int i = 0; i < entries.Count; i++)
                {
                    JsonObject data = (JsonObject)entries[i];
                    StoryQuests.TaskData newData = new StoryQuests.TaskData();
                    newData.Type = StoryQuests.QuestTaskType.unitOnDuty;
                    newData.Amount = data.GetInt("current").Value;
                    newData.Id = data.GetInt("configId").Value;
                    tempData.Tasks.Add(newData);
                }
            }

            if (entry.GetObject("current").ContainsKey("fame"))
            {
                StoryQuests.TaskData newData = new StoryQuests.TaskData();
                newData.Type = StoryQuests.QuestTaskType.collectLeaguePoints;
                newData.Amount = entry.GetObject("current").GetInt("fame").Value;
                tempData.Tasks.Add(newData);
            }

            if (entry.GetObject("current").ContainsKey("friendInvitesAmount"))
            {
                StoryQuests.TaskData newData = new StoryQuests.TaskData();
                newData.Type = StoryQuests.QuestTaskType.friendInvites;
                newData.Amount = entry.GetObject("current").GetInt("friendInvitesAmount").Value;
                tempData.Tasks.Add(newData);
            }

            if (entry.GetObject("current").ContainsKey("produceUnitAmount"))
            {
                JsonArray entries = entry.GetObject("current").GetArray("produceUnitAmount");
                for (int i = 0; i < entries.Count; i++)
                {
                    JsonObject data = (JsonObject)entries[i];
                    StoryQuests.TaskData newData = new StoryQuests.TaskData();
                    newData.Type = StoryQuests.QuestTaskType.produceUnits;
                    newData.Amount = data.GetInt("current").Value;
                    newData.Id = data.GetInt("configId").Value;
                    tempData.Tasks.Add(newData);
                }
            }

            if (entry.GetObject("current").ContainsKey("researchUnitLevel"))
            {
                JsonArray entries = entry.GetObject("current").GetArray("researchUnitLevel");
                for (int i = 0; i < entries.Count; i++)
                {
                    JsonObject data = (JsonObject)entries[i];
                    StoryQuests.TaskData newData = new StoryQuests.TaskData();
                    newData.Type = StoryQuests.QuestTaskType.upgradeUnit;
                    // For the research tasks the progress value read from "current" is stored in
                    // Amount like the other counts.
                    newData.Amount = data.GetInt("current").Value;
                    newData.Id = data.GetInt("configId").Value;
                    tempData.Tasks.Add(newData);
                }
            }

            if (entry.GetObject("current").ContainsKey("produceSpellAmount"))
            {
                JsonArray entries = entry.GetObject("current").GetArray("produceSpellAmount");
                for (int i = 0; i < entries.Count; i++)
                {
                    JsonObject data = (JsonObject)entries[i];
                    StoryQuests.TaskData newData = new StoryQuests.TaskData();
                    newData.Type = StoryQuests.QuestTaskType.produceSpells;
                    newData.Amount = data.GetInt("current").Value;
                    newData.Id = data.GetInt("configId").Value;
                    tempData.Tasks.Add(newData);
                }
            }

            if (entry.GetObject("current").ContainsKey("researchSpellLevel"))
            {
                JsonArray entries = entry.GetObject("current").GetArray("researchSpellLevel");
                for (int i = 0; i < entries.Count; i++)
                {
                    JsonObject data = (JsonObject)entries[i];
                    StoryQuests.TaskData newData = new StoryQuests.TaskData();
                    newData.Type = StoryQuests.QuestTaskType.upgradeSpell;
                    newData.Amount = data.GetInt("current").Value;
                    newData.Id = data.GetInt("configId").Value;
                    tempData.Tasks.Add(newData);
                }
            }

            if (entry.GetObject("current").ContainsKey("buyBuildingAmount"))
            {
                JsonArray entries = entry.GetObject("current").GetArray("buyBuildingAmount");
                for (int i = 0; i < entries.Count; i++)
                {
                    JsonObject data = (JsonObject)entries[i];
                    StoryQuests.TaskData newData = new StoryQuests.TaskData();
                    newData.Type = StoryQuests.QuestTaskType.buyBuilding;
                    newData.Amount = data.GetInt("current").Value;
                    newData.Id = data.GetInt("configId").Value;
                    tempData.Tasks.Add(newData);
                }
            }

            if (entry.GetObject("current").ContainsKey("buildingUpgradeAmountLevel"))
            {
                JsonArray entries = entry.GetObject("current").GetArray("buildingUpgradeAmountLevel");
                for (int i = 0; i < entries.Count; i++)
                {
                    JsonObject data = (JsonObject)entries[i];
                    StoryQuests.TaskData newData = new StoryQuests.TaskData();
                    newData.Type = StoryQuests.QuestTaskType.upgradeBuilding;
                    newData.Amount = data.GetInt("current").Value;
                    newData.Id = data.GetInt("configId").Value;
                    tempData.Tasks.Add(newData);
                }
            }

            if (entry.GetObject("current").ContainsKey("changeName"))
            {
                StoryQuests.TaskData newData = new StoryQuests.TaskData();
                newData.Type = StoryQuests.QuestTaskType.changeName;
                // changeName is read as an integer and stored as the task amount.
                newData.Amount = entry.GetObject("current").GetInt("changeName").Value;
                tempData.Tasks.Add(newData);
            }
        }

        // Keyed by "_ident", the same key StoryQuestConfigCallback uses, so an entry can be
        // matched with its config.
        StoryQuests.SP.StoryQuestEntries.Add(entry.GetString("_ident"), tempData);
    }

    /// <summary>
    /// Update the indicated time quest.
    /// </summary>
    /// <param name="entry">The quest entry.</param>
    private void TimeQuestUpdate(JsonObject entry)
    {
        // Same parsing as MiniQuestUpdate, plus the countdown fields; the new TimeQuestData
        // replaces the stored time quest, so cooldown fields start from a new TimeQuestData's
        // values until a caller sets them.
        TimeQuests.TimeQuestData tempData = new TimeQuests.TimeQuestData();
        tempData.Id = entry.GetString("id");
        tempData.Solved = entry.GetBool("finished").Value;
        tempData.SkipCosts = entry.GetInt("skipCost").Value;
        tempData.Task = new StoryQuests.TaskData();
        tempData.Task.Type = (StoryQuests.QuestTaskType)entry.GetInt("taskType").Value;
        if (tempData.Task.Type == StoryQuests.QuestTaskType.collectResource || tempData.Task.Type == StoryQuests.QuestTaskType.collectProduct || tempData.Task.Type == StoryQuests.QuestTaskType.produceUnits)
        {
            tempData.Task.Id = entry.GetObject("todo").GetInt("itemId").Value;
        }
        else
        {
            tempData.Task.Id = -1;
        }

        tempData.Task.Amount = entry.GetObject("todo").GetInt("amount").Value;
        tempData.Task.CurrentAmount = entry.GetInt("current").Value;
        tempData.Rewards = new List<StoryQuests.RewardData>();
        JsonArray rewards = entry.GetArray("reward");
        for (int i = 0; i < rewards.Count; i++)
        {
            JsonObject data = (JsonObject)rewards[i];
            StoryQuests.RewardData tempReward = new StoryQuests.RewardData();
            tempReward.Type = (StoryQuests.QuestRewardType)data.GetInt("rewardType").Value;
            tempReward.Amount = data.GetInt("amount").Value;
            // These four reward types read "item"; every other reward type gets Id -1.
            if (tempReward.Type == StoryQuests.QuestRewardType.resource || tempReward.Type == StoryQuests.QuestRewardType.product || tempReward.Type == StoryQuests.QuestRewardType.spells || tempReward.Type == StoryQuests.QuestRewardType.units)
            {
                tempReward.Id = data.GetInt("item").Value;
            }
            else
            {
                tempReward.Id = -1;
            }

            tempData.Rewards.Add(tempReward);
        }

        // The countdown object is required here; its start and end stamps are in the units of
        // TimerController.GetTimestamp.
        tempData.StartTime = entry.GetObject("countdown").GetInt("start").Value;
        tempData.EndTime = entry.GetObject("countdown").GetInt("end").Value;
        // Time left is clamped at zero: EndTime 2000 with timestamp 1850 gives 150, while EndTime
        // 1800 gives 0 instead of -50, and equal values give 0.
        if (tempData.EndTime >= TimerController.GetTimestamp())
        {
            tempData.RemainingTime = tempData.EndTime - TimerController.GetTimestamp();
        }
        else
        {
            tempData.RemainingTime = 0;
        }

        // Replaces the stored time quest, so when several entries are processed, the last one is
        // the one kept.
        TimeQuests.SP.TimeQuest = tempData;
    }

    /// <summary>
    /// Stores the story quest config received from the server.
    /// </summary>
    /// <param name="response">The network response.</param>
    private void StoryQuestConfigCallback(IJsonResult response)
    {
        // Rebuilds the full story quest config from the "config" array; the reply must contain
        // that array.
        var result = response.ToObject();

        JsonArray config = result.GetArray("config");

        // Cleared first so the collection holds only the entries from this reply.
        StoryQuests.SP.StoryQuestConfig.Clear();

        for (int i = 0; i < config.Count; i++)
        {
            JsonObject entry = (JsonObject)config[i];

            StoryQuests.StoryQuestConfigData tempData = new StoryQuests.StoryQuestConfigData();
            tempData.Id = entry.GetString("_ident");
            tempData.Title = entry.GetString("name");
            tempData.Description = entry.GetString("desc");
            tempData.FinishedDescription = entry.GetString("successDesc");
            // The required player level is taken from "requiredMinLevel".
            tempData.Level = entry.GetInt("requiredMinLevel").Value;
            tempData.Rewards = new List<StoryQuests.RewardData>();

            JsonArray rewards = entry.GetArray("reward");

            for (int j = 0; j < rewards.Count; j++)
            {
                JsonObject data = (JsonObject)rewards[j];
                StoryQuests.RewardData tempReward = new StoryQuests.RewardData();
                // Config rewards name their type key "type", unlike quest rewards, which use
                // "rewardType".
                tempReward.Type = (StoryQuests.QuestRewardType)data.GetInt("type").Value;
                tempReward.Amount = data.GetInt("amount").Value;
                // Resource and product rewards take their id from "resourceId", spells and units
                // from "item", and all other reward types get -1.
                if (tempReward.Type == StoryQuests.QuestRewardType.resource || tempReward.Type == StoryQuests.QuestRewardType.product)
                {
                    tempReward.Id = data.GetInt("resourceId").Value;
                }
                else if (tempReward.Type == StoryQuests.QuestRewardType.spells || tempReward.Type == StoryQuests.QuestRewardType.units)
                {
                    tempReward.Id = data.GetInt("item").Value;
                }
                else
                {
                    tempReward.Id = -1;
                }

                tempData.Rewards.Add(tempReward);
            }

            tempData.Tasks = new List<StoryQuests.TaskData>();
            if (entry.ContainsKey("todo"))
            {
                if (entry.GetObject("todo").ContainsKey("resourceAmount"))
                {
                    JsonArray entries = entry.GetObject("todo").GetArray("resourceAmount");
                    for (int j = 0; j < entries.Count; j++)
                    {
                        JsonObject data = (JsonObject)entries[j];
                        StoryQuests.TaskData newData = new StoryQuests.TaskData();
                        newData.Type = StoryQuests.QuestTaskType.collectResource;
                        newData.Amount = data.GetInt("amount").Value;
                        newData.Id = data.GetInt("type").Value;
                        tempData.Tasks.Add(newData);
                    }
                }

                if (entry.GetObject("todo").ContainsKey("settlerAmount"))
                {
                    StoryQuests.TaskData newData = new StoryQuests.TaskData();
                    newData.Type = StoryQuests.QuestTaskType.collectSettlers;
                    newData.Amount = entry.GetObject("todo").GetInt("settlerAmount").Value;
                    tempData.Tasks.Add(newData);
                }

                if (entry.GetObject("todo").ContainsKey("fightAmountPercent"))
                {
                    StoryQuests.TaskData newData = new StoryQuests.TaskData();
                    newData.Type = StoryQuests.QuestTaskType.winBattleFully;
                    // The battle target is read from fightAmountPercent.fightAmount, the
                    // counterpart of the entry's fightAmountPercent.current.
                    newData.Amount = entry.GetObject("todo").GetObject("fightAmountPercent").GetInt("fightAmount").Value;
                    tempData.Tasks.Add(newData);
                }

                if (entry.GetObject("todo").ContainsKey("fightSpellAmount"))
                {
                    JsonArray entries = entry.GetObject("todo").GetArray("fightSpellAmount");
                    for (int j = 0; j < entries.Count; j++)
                    {
                        JsonObject data = (JsonObject)entries[j];
                        StoryQuests.TaskData newData = new StoryQuests.TaskData();
                        newData.Type = StoryQuests.QuestTaskType.spellOnDuty;
                        newData.Amount = data.GetInt("amount").Value;
                        newData.Id = data.GetInt("configId").Value;
                        tempData.Tasks.Add(newData);
                    }
                }

                if (entry.GetObject("todo").ContainsKey("fightUnitAmount"))
                {
                    JsonArray entries = entry.GetObject("todo").GetArray("fightUnitAmount");
                    for (int j = 0; j < entries.Count; j++)
                    {
                        JsonObject data = (JsonObject)entries[j];
                        StoryQuests.TaskData newData = new StoryQuests.TaskData();
                        newData.Type = StoryQuests.QuestTaskType.unitOnDuty;
                        newData.Amount = data.GetInt("amount").Value;
                        newData.Id = data.GetInt("configId").Value;
                        tempData.Tasks.Add(newData);
                    }
                }

                if (entry.GetObject("todo").ContainsKey("fame"))
                {
                    StoryQuests.TaskData newData = new StoryQuests.TaskData();
                    newData.Type = StoryQuests.QuestTaskType.collectLeaguePoints;
                    newData.Amount = entry.GetObject("todo").GetInt("fame").Value;
                    tempData.Tasks.Add(newData);
                }

                if (entry.GetObject("todo").ContainsKey("friendInvitesAmount"))
                {
                    StoryQuests.TaskData newData = new StoryQuests.TaskData();
                    newData.Type = StoryQuests.QuestTaskType.friendInvites;
                    newData.Amount = entry.GetObject("todo").GetInt("friendInvitesAmount").Value;
                    tempData.Tasks.Add(newData);
                }

                if (entry.GetObject("todo").ContainsKey("produceUnitAmount"))
                {
                    JsonArray entries = entry.GetObject("todo").GetArray("produceUnitAmount");
                    for (int j = 0; j < entries.Count; j++)
                    {
                        JsonObject data = (JsonObject)entries[j];
                        StoryQuests.TaskData newData = new StoryQuests.TaskData();
                        newData.Type = StoryQuests.QuestTaskType.produceUnits;
                        newData.Amount = data.GetInt("amount").Value;
                        newData.Id = data.GetInt("configId").Value;
                        tempData.Tasks.Add(newData);
                    }
                }

                if (entry.GetObject("todo").ContainsKey("researchUnitLevel"))
                {
                    JsonArray entries = entry.GetObject("todo").GetArray("researchUnitLevel");
                    for (int j = 0; j < entries.Count; j++)
                    {
                        JsonObject data = (JsonObject)entries[j];
                        StoryQuests.TaskData newData = new StoryQuests.TaskData();
                        newData.Type = StoryQuests.QuestTaskType.upgradeUnit;
                        // For unit research the target is a level, read from "level" into Amount.
                        newData.Amount = data.GetInt("level").Value;
                        newData.Id = data.GetInt("configId").Value;
                        tempData.Tasks.Add(newData);
                    }
                }

                if (entry.GetObject("todo").ContainsKey("produceSpellAmount"))
                {
                    JsonArray entries = entry.GetObject("todo").GetArray("produceSpellAmount");
                    for (int j = 0; j < entries.Count; j++)
                    {
                        JsonObject data = (JsonObject)entries[j];
                        StoryQuests.TaskData newData = new StoryQuests.TaskData();
                        newData.Type = StoryQuests.QuestTaskType.produceSpells;
                        newData.Amount = data.GetInt("amount").Value;
                        newData.Id = data.GetInt("configId").Value;
                        tempData.Tasks.Add(newData);
                    }
                }

                if (entry.GetObject("todo").ContainsKey("researchSpellLevel"))
                {
                    JsonArray entries = entry.GetObject("todo").GetArray("researchSpellLevel");
                    for (int j = 0; j < entries.Count; j++)
                    {
                        JsonObject data = (JsonObject)entries[j];
                        StoryQuests.TaskData newData = new StoryQuests.TaskData();
                        newData.Type = StoryQuests.QuestTaskType.upgradeSpell;
                        // For spell research the target is also a level, read from "level" into
                        // Amount.
                        newData.Amount = data.GetInt("level").Value;
                        newData.Id = data.GetInt("configId").Value;
                        tempData.Tasks.Add(newData);
                    }
                }

                if (entry.GetObject("todo").ContainsKey("buyBuildingAmount"))
                {
                    JsonArray entries = entry.GetObject("todo").GetArray("buyBuildingAmount");
                    for (int j = 0; j < entries.Count; j++)
                    {
                        JsonObject data = (JsonObject)entries[j];
                        StoryQuests.TaskData newData = new StoryQuests.TaskData();
                        newData.Type = StoryQuests.QuestTaskType.buyBuilding;
                        newData.Amount = data.GetInt("amount").Value;
                        newData.Id = data.GetInt("configId").Value;
                        tempData.Tasks.Add(newData);
                    }
                }

                if (entry.GetObject("todo").ContainsKey("buildingUpgradeAmountLevel"))
                {
                    JsonArray entries = entry.GetObject("todo").GetArray("buildingUpgradeAmountLevel");
                    for (int j = 0; j < entries.Count; j++)
                    {
                        JsonObject data = (JsonObject)entries[j];
                        StoryQuests.TaskData newData = new StoryQuests.TaskData();
                        newData.Type = StoryQuests.QuestTaskType.upgradeBuilding;
                        newData.Amount = data.GetInt("amount").Value;
                        // Building upgrades are the only tasks that carry both a count in Amount
                        // and a target level in Level.
                        newData.Level = data.GetInt("level").Value;
                        newData.Id = data.GetInt("configId").Value;
                        tempData.Tasks.Add(newData);
                    }
                }

                if (entry.GetObject("todo").ContainsKey("changeName"))
                {
                    StoryQuests.TaskData newData = new StoryQuests.TaskData();
                    newData.Type = StoryQuests.QuestTaskType.changeName;
                    newData.Amount = entry.GetObject("todo").GetInt("changeName").Value;
                    tempData.Tasks.Add(newData);
                }
            }

            // Keyed by "_ident" so StoryQuestEntries entries can look up their titles, rewards and
            // targets here.
            StoryQuests.SP.StoryQuestConfig.Add(entry.GetString("_ident"), tempData);
        }

        // While the first scene in the build list is active, the load phase is advanced to 10
        // after the config is stored.
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            Loader.SP.LoadPhase = 10;
        }
    }

    /// <summary>
    /// Update the complete quest list.
    /// </summary>
    /// <param name="response">The network response.</param>
    private void UpdateAllQuestCallback(IJsonResult response)
    {
        // Handles the getAll reply; it requires a "quests" array and a "cooldowns" object
        // containing "mini" and "time" objects.
        var result = response.ToObject();

        JsonArray quests = result.GetArray("quests");

        // Only story entries are cleared here, because mini and time quests are single values that
        // their update methods overwrite.
        StoryQuests.SP.StoryQuestEntries.Clear();

        for (int i = 0; i < quests.Count; i++)
        {
            JsonObject entry = (JsonObject)quests[i];
            // Each entry is routed by questType; a value matching none of the three categories is
            // skipped.
            switch (entry.GetInt("questType").Value)
            {
                case (int)MenuController.QuestCategories.Mini:
                    this.MiniQuestUpdate(entry);
                    break;

                case (int)MenuController.QuestCategories.Story:
                    this.StoryQuestUpdate(entry);
                    break;

                case (int)MenuController.QuestCategories.Time:
                    this.TimeQuestUpdate(entry);
                    break;
            }
        }

        // Here the cooldown is applied when the server's "running" flag is true, not when end is
        // positive; end 900 with timestamp 870 gives 30. When running is false, the fields keep
        // the values the stored quest already had.
        if (result.GetObject("cooldowns").GetObject("mini").GetBool("running").Value)
        {
            MiniQuests.MiniQuestData miniQuestData = MiniQuests.SP.MiniQuest;
            miniQuestData.Cooldown = result.GetObject("cooldowns").GetObject("mini").GetInt("end").Value - TimerController.GetTimestamp();
            miniQuestData.SkipCooldownCosts = result.GetObject("cooldowns").GetObject("mini").GetInt("skipCost").Value;
            MiniQuests.SP.MiniQuest = miniQuestData;
        }

        if (result.GetObject("cooldowns").GetObject("time").GetBool("running").Value)
        {
            TimeQuests.TimeQuestData timeQuestData = TimeQuests.SP.TimeQuest;
            timeQuestData.Cooldown = result.GetObject("cooldowns").GetObject("time").GetInt("end").Value - TimerController.GetTimestamp();
            timeQuestData.SkipCooldownCosts = result.GetObject("cooldowns").GetObject("time").GetInt("skipCost").Value;
            TimeQuests.SP.TimeQuest = timeQuestData;
        }

        // During loading in the first build scene, the load phase is set to 7 and the method
        // returns before the HUD refresh.
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            Loader.SP.LoadPhase = 7;
            return;
        }

        // Outside that scene the HUD quest display is refreshed.
        PlayerDataHUD.SP.UpdateQuestData();
    }

    /// <summary>
    /// The callback handling the mini quest update.
    /// </summary>
    /// <param name="response">The network response.</param>
    private void UpdateMiniQuestCallback(IJsonResult response)
    {
        // Handles replies to getMiniQuests and to mini quest skips; "quests", "cooldown" and
        // "playerData" are all optional.
        var result = response.ToObject();

        // The array may hold several mini quest objects, and each replaces the previous one, so
        // the last one remains. Without the key, the stored mini quest is kept and only its
        // cooldown changes.
        if (result.ContainsKey("quests"))
        {
            JsonArray quests = result.GetArray("quests"); // array of miniQuestData objects
            for (int i = 0; i < quests.Count; i++)
            {
                JsonObject entry = (JsonObject)quests[i];
                this.MiniQuestUpdate(entry);
            }
        }

        MiniQuests.MiniQuestData tempData = MiniQuests.SP.MiniQuest;
        // End 1300 at timestamp 1240 gives Cooldown 60; no cooldown object or end 0 sets 0.
        if (result.ContainsKey("cooldown") && result.GetObject("cooldown").GetInt("end").Value > 0)
        {
            tempData.Cooldown = result.GetObject("cooldown").GetInt("end").Value - TimerController.GetTimestamp();
            tempData.SkipCooldownCosts = result.GetObject("cooldown").GetInt("skipCost").Value;
        }
        else
        {
            tempData.Cooldown = 0;
        }

        MiniQuests.SP.MiniQuest = tempData;

        // A solved quest with no cooldown goes to the result popup; a solved quest still cooling
        // down, or an unsolved quest, shows the mini quest window instead.
        if (MiniQuests.SP.MiniQuest.Solved)
        {
            if (MiniQuests.SP.MiniQuest.Cooldown <= 0)
            {
                QuestFinishedPopup.SP.Init((int)MenuController.QuestCategories.Mini, true, string.Empty);
                if (MenuController.SP.GetState() != MenuController.MenuStates.questResult)
                {
                    QuestFinishedPopup.SP.SetDetails();
                    MenuController.SP.SwitchMenuState(MenuController.MenuStates.questResult);
                }
            }
            else
            {
                // Refreshes the details; when the window is not the current menu state,
                // SetMenuState brings it up.
                MiniQuestWindow.SP.ShowDetails();
                if (MenuController.SP.GetState() != MenuController.MenuStates.miniQuests)
                {
                    MiniQuestWindow.SP.SetMenuState();
                }
                else
                {
                    // When the window is already the current state, both content objects are
                    // switched on directly instead of changing state.
                    MiniQuestWindow.SP.QuestActiveContent.SetActive(true);
                    MiniQuestWindow.SP.QuestCooldownContent.SetActive(true);
                }
            }
        }
        else
        {
            MiniQuestWindow.SP.ShowDetails();
            if (MenuController.SP.GetState() != MenuController.MenuStates.miniQuests)
            {
                MiniQuestWindow.SP.SetMenuState();
            }
            else
            {
                MiniQuestWindow.SP.QuestActiveContent.SetActive(true);
                MiniQuestWindow.SP.QuestCooldownContent.SetActive(true);
            }
        }

        // Player data changes from a paid skip arrive here and are applied after the quest state.
        if (result.ContainsKey("playerData"))
        {
            NetworkFunctionsPlayer.SP.UpdatePlayerData(result.GetObject("playerData"));
        }

        PlayerDataHUD.SP.UpdateQuestData();
    }

    /// <summary>
    /// The callback handling the story quest update.
    /// </summary>
    /// <param name="response">The network response.</param>
    private void UpdateStoryQuestCallback(IJsonResult response)
    {
        // Handles the getStoryQuests reply and rebuilds all story quest entries.
        var result = response.ToObject();

        // Cleared before checking for "quests", so a reply without that key leaves no story
        // entries at all.
        StoryQuests.SP.StoryQuestEntries.Clear();

        if (result.ContainsKey("quests"))
        {
            JsonArray quests = result.GetArray("quests");
            for (int i = 0; i < quests.Count; i++)
            {
                JsonObject entry = (JsonObject)quests[i];
                this.StoryQuestUpdate(entry);
            }
        }

        // The loop walks a fixed list of keys taken before any popup calls, and reads each entry
        // through the dictionary by key.
        List<string> keyList = new List<string>(StoryQuests.SP.StoryQuestEntries.Keys);
        for (int i = 0; i < keyList.Count; i++)
        {
            // Each quest that is finished but not yet rewarded gets an Init call with its key.
            // SetDetails and the state switch run only while the menu is not already in
            // questResult.
            if (StoryQuests.SP.StoryQuestEntries[keyList[i]].Solved && !StoryQuests.SP.StoryQuestEntries[keyList[i]].GotReward)
            {
                QuestFinishedPopup.SP.Init((int)MenuController.QuestCategories.Story, true, keyList[i]);
                if (MenuController.SP.GetState() != MenuController.MenuStates.questResult)
                {
                    QuestFinishedPopup.SP.SetDetails();
                    MenuController.SP.SwitchMenuState(MenuController.MenuStates.questResult);
                }
            }
        }

        // The story window is set to category 0 only when the triggering GetStoryQuests asked for
        // it and no result popup has taken over the menu.
        if (this.showQuestWindow && MenuController.SP.GetState() != MenuController.MenuStates.questResult)
        {
            StoryQuestWindow.SP.SetCategory(0);
        }
    }

    /// <summary>
    /// The callback handling the time quest update.
    /// </summary>
    /// <param name="response">The network response.</param>
    private void UpdateTimeQuestCallback(IJsonResult response)
    {
        // Handles replies to getTimeQuests and to time quest skips; every top-level key is
        // optional.
        var result = response.ToObject();

        // Each entry replaces the stored time quest, so the last one in the array is kept; without
        // the key the current time quest stays and only its cooldown is updated.
        if (result.ContainsKey("quests"))
        {
            JsonArray quests = result.GetArray("quests");
            for (int i = 0; i < quests.Count; i++)
            {
                JsonObject entry = (JsonObject)quests[i];
                this.TimeQuestUpdate(entry);
            }
        }

        TimeQuests.TimeQuestData tempData = TimeQuests.SP.TimeQuest;
        // Same conversion as elsewhere: end 1300 at timestamp 1240 gives 60, and a missing
        // cooldown or end 0 gives 0.
        if (result.ContainsKey("cooldown") && result.GetObject("cooldown").GetInt("end").Value > 0)
        {
            tempData.Cooldown = result.GetObject("cooldown").GetInt("end").Value - TimerController.GetTimestamp();
            tempData.SkipCooldownCosts = result.GetObject("cooldown").GetInt("skipCost").Value;
        }
        else
        {
            tempData.Cooldown = 0;
        }

        TimeQuests.SP.TimeQuest = tempData;

        // Same outcome rule as CheckTimeQuestCallback: started and either solved or out of time.
        // The result popup appears only with no cooldown left.
        if (TimeQuests.SP.TimeQuest.StartTime > 0 && (TimeQuests.SP.TimeQuest.Solved || TimeQuests.SP.TimeQuest.RemainingTime <= 0))
        {
            if (TimeQuests.SP.TimeQuest.Cooldown <= 0)
            {
                QuestFinishedPopup.SP.Init((int)MenuController.QuestCategories.Time, TimeQuests.SP.TimeQuest.Solved, string.Empty);
                if (MenuController.SP.GetState() != MenuController.MenuStates.questResult)
                {
                    QuestFinishedPopup.SP.SetDetails();
                    MenuController.SP.SwitchMenuState(MenuController.MenuStates.questResult);
                }
            }
            else
            {
                TimeQuestWindow.SP.ShowDetails();
                if (MenuController.SP.GetState() != MenuController.MenuStates.timeQuests)
                {
                    TimeQuestWindow.SP.SetMenuState();
                }
            }
        }
        else
        {
            TimeQuestWindow.SP.ShowDetails();
            if (MenuController.SP.GetState() != MenuController.MenuStates.timeQuests)
            {
                TimeQuestWindow.SP.SetMenuState();
            }
        }

        // Player data from a paid skip is applied after the quest state and before the HUD
        // refresh.
        if (result.ContainsKey("playerData"))
        {
            NetworkFunctionsPlayer.SP.UpdatePlayerData(result.GetObject("playerData"));
        }

        PlayerDataHUD.SP.UpdateQuestData();
    }

    #endregion

    #region Network Calls

    /// <summary>
    /// Sends a request to update all quests.
    /// </summary>
    public void GetAllQuestsRequest()
    {
        // Asks for every quest category at once; the reply goes to UpdateAllQuestCallback.
        ParameterCollection collection = new ParameterCollection();
        collection.Add("module", "Quests");
        collection.Add("action", "getAll");

        // All requests in this class pass the same two false flags to AddRequest.
        NetworkController.SP.AddRequest(collection, this.UpdateAllQuestCallback, false, false);
    }

    /// <summary>
    /// Sends a request to retrieve the story quest config.
    /// </summary>
    public void StoryQuestConfigRequest()
    {
        // Requests the story quest definitions; StoryQuestConfigCallback replaces the stored
        // config with them.
        ParameterCollection collection = new ParameterCollection();
        collection.Add("module", "Quests");
        collection.Add("action", "getStoryQuestConfig");

        NetworkController.SP.AddRequest(collection, this.StoryQuestConfigCallback, false, false);
    }

    /// <summary>
    /// Sends a request to update the mini quests.
    /// </summary>
    public void GetMiniQuests()
    {
        // The reply is handled by UpdateMiniQuestCallback, which also opens or refreshes the mini
        // quest window.
        ParameterCollection collection = new ParameterCollection();
        collection.Add("module", "Quests");
        collection.Add("action", "getMiniQuests");

        NetworkController.SP.AddRequest(collection, this.UpdateMiniQuestCallback, false, false);
    }

    /// <summary>
    /// Sends a request to check the provided quest.
    /// </summary>
    /// <param name="ident">The quest identification.</param>
    /// <param name="type">The quest type.</param>
    public void GetQuest(string ident, int type)
    {
        // This request sends its quest type and id under "type" and "id", while the reward and
        // skip requests use "questType" and "questId".
        ParameterCollection collection = new ParameterCollection();
        collection.Add("module", "Quests");
        collection.Add("action", "getSingle");
        collection.Add("type", type);
        collection.Add("id", ident);
        // Only mini and time quests are queued, each with its own check callback; any other type
        // builds the parameters but sends nothing.
        if (type == (int)MenuController.QuestCategories.Mini)
        {
            NetworkController.SP.AddRequest(collection, this.CheckMiniQuestCallback, false, false);
        }
        else if (type == (int)MenuController.QuestCategories.Time)
        {
            NetworkController.SP.AddRequest(collection, this.CheckTimeQuestCallback, false, false);
        }
    }

    /// <summary>
    /// Sends a request to retrieve the solved reward of the set mini quest.
    /// </summary>
    /// <param name="id">The mini quest identification.</param>
    public void GetRewardMiniQuests(string id)
    {
        // The three reward requests differ only in the questType they send, and all three replies
        // go to RewardUpdate.
        ParameterCollection collection = new ParameterCollection();
        collection.Add("module", "Quests");
        collection.Add("action", "getReward");
        collection.Add("questId", id);
        collection.Add("questType", (int)MenuController.QuestCategories.Mini);

        NetworkController.SP.AddRequest(collection, this.RewardUpdate, false, false);
    }

    /// <summary>
    /// Sends a request to retrieve the solved reward of the set story quest.
    /// </summary>
    /// <param name="id">The story quest identification.</param>
    public void GetRewardStoryQuests(string id)
    {
        // Story rewards share the getReward action and callback; RewardUpdate ignores a cooldown
        // whose questType is Story.
        ParameterCollection collection = new ParameterCollection();
        collection.Add("module", "Quests");
        collection.Add("action", "getReward");
        collection.Add("questId", id);
        collection.Add("questType", (int)MenuController.QuestCategories.Story);

        NetworkController.SP.AddRequest(collection, this.RewardUpdate, false, false);
    }

    /// <summary>
    /// Sends a request to retrieve the solved reward of the set time quest.
    /// </summary>
    /// <param name="id">The time quest identification.</param>
    public void GetRewardTimeQuests(string id)
    {
        // Time quest rewards use the same path, and RewardUpdate updates the time quest's cooldown
        // if the reply contains one.
        ParameterCollection collection = new ParameterCollection();
        collection.Add("module", "Quests");
        collection.Add("action", "getReward");
        collection.Add("questId", id);
        collection.Add("questType", (int)MenuController.QuestCategories.Time);

        NetworkController.SP.AddRequest(collection, this.RewardUpdate, false, false);
    }

    /// <summary>
    /// Sends a request to update the story quests.
    /// </summary>
    /// <param name="openWindow">The open quest window flag.</param>
    public void GetStoryQuests(bool openWindow)
    {
        // Requests the story quest list; openWindow decides whether the story window is shown once
        // the reply is processed.
        ParameterCollection collection = new ParameterCollection();
        collection.Add("module", "Quests");
        collection.Add("action", "getStoryQuests");

        // Stored before the request is queued so that UpdateStoryQuestCallback reads it when the
        // reply comes in.
        this.showQuestWindow = openWindow;

        NetworkController.SP.AddRequest(collection, this.UpdateStoryQuestCallback, false, false);
    }

    /// <summary>
    /// Sends a request to update the time quests.
    /// </summary>
    public void GetTimeQuests()
    {
        // The reply is handled by UpdateTimeQuestCallback, which also opens or refreshes the time
        // quest window.
        ParameterCollection collection = new ParameterCollection();
        collection.Add("module", "Quests");
        collection.Add("action", "getTimeQuests");

        NetworkController.SP.AddRequest(collection, this.UpdateTimeQuestCallback, false, false);
    }

    /// <summary>
    /// Sends a request to skip the indicated quest type for gold.
    /// </summary>
    /// <param name="ident">The indicated quest entry.</param>
    /// <param name="type">The quest entry type.</param>
    public void SkipQuest(string ident, int type)
    {
        // Skips a quest for coins. The reply reuses the category's normal update callback, so the
        // quest, its cooldown and player data are refreshed together.
        ParameterCollection collection = new ParameterCollection();
        collection.Add("module", "Quests");
        collection.Add("action", "skipQuestForCoins");
        collection.Add("questType", type);
        collection.Add("questId", ident);
        // Only mini and time quests are queued; any other type builds the parameters but sends
        // nothing.
        if (type == (int)MenuController.QuestCategories.Mini)
        {
            NetworkController.SP.AddRequest(collection, this.UpdateMiniQuestCallback, false, false);
        }
        else if (type == (int)MenuController.QuestCategories.Time)
        {
            NetworkController.SP.AddRequest(collection, this.UpdateTimeQuestCallback, false, false);
        }
    }

    /// <summary>
    /// Sends a request to skip the cooldown of the indicated quest type for gold.
    /// </summary>
    /// <param name="type">The quest entry type.</param>
    public void SkipQuestCooldown(int type)
    {
        // Skips a category's cooldown rather than a single quest, so no quest id is sent; only
        // mini and time types are queued.
        ParameterCollection collection = new ParameterCollection();
        collection.Add("module", "Quests");
        collection.Add("action", "skipCooldown");
        collection.Add("questType", type);
        if (type == (int)MenuController.QuestCategories.Mini)
        {
            NetworkController.SP.AddRequest(collection, this.UpdateMiniQuestCallback, false, false);
        }
        else if (type == (int)MenuController.QuestCategories.Time)
        {
            NetworkController.SP.AddRequest(collection, this.UpdateTimeQuestCallback, false, false);
        }
    }

    /// <summary>
    /// Sends a request to start the indicated time quest.
    /// </summary>
    /// <param name="ident">The id of the quest.</param>
    public void StartTimeQuests(string ident)
    {
        // Starting a time quest is answered through CheckTimeQuestCallback, which rebuilds the
        // quest with its new countdown and shows the time quest window.
        ParameterCollection collection = new ParameterCollection();
        collection.Add("module", "Quests");
        collection.Add("action", "startTimeQuest");
        collection.Add("questId", ident);

        NetworkController.SP.AddRequest(collection, this.CheckTimeQuestCallback, false, false);
    }
    #endregion
}
