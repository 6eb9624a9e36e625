/*
 * Shows finished-quest results one at a time and lets the player claim the reward for each. Init
 * queues a result, unless one with the same id and type is already waiting. It also restarts the
 * window's pop-up animation and hides the content until OnFinish shows it again. SetDetails fills
 * the window from the front entry: the win or loss header, then either the task (mini and time
 * quests) or a finished text (story quests), then one reward item per configured reward, each
 * built by SetReward. OnClickGetReward sends the reward request for that front entry, drops it,
 * and then either shows the next entry or leaves the menu state.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

public class QuestFinishedPopup : MonoBehaviour
{
    /// <summary>
    /// Shared instance, set by Awake to the first popup that wakes; the other classes here reach
    /// the popup only through it.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static QuestFinishedPopup SP;

    /// <summary>
    /// SetDetails toggles NPCWin and NPCLoose against each other, so only one of them shows per
    /// result.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject NPCLoose;

    /// <summary>
    /// Shown for mini and time quests, which display a task icon and amount; hidden for story
    /// quests, which use QuestDescription instead.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject TaskObject;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject NPCWin;

    /// <summary>
    /// Init hides this while the window animates in, and OnFinish shows it again.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject QuestFinishContent;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel QuestInfo;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel QuestDescription;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel RewardHeadline;

    /// <summary>
    /// Prefab cloned once per reward by SetReward; it must carry a QuestRewards component.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject RewardItem;

    /// <summary>
    /// Parent of the reward clones; its DynamicLayoutCenter component holds their transforms in
    /// Elements and lays them out.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform RewardsGrid;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel TaskAmount;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TaskIcon;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject WindowBG;
    /// <summary>
    /// Results waiting to be shown, in arrival order. Index 0 is the one on screen, so SetDetails
    /// and OnClickGetReward both need at least one entry.
    /// </summary>
    private List<QuestFinishedData> questFinished = new List<QuestFinishedData>();
    /// <summary>
    /// Reward clones made for the current entry, destroyed at the start of each SetDetails call.
    /// Its count also gives SetReward the next free slot in the grid's Elements array.
    /// </summary>
    private List<GameObject> rewardItems = new List<GameObject>();

    /// <summary>
    /// Queues a result without filling in the details. A second call with the same ident and type
    /// while the first is still queued returns at once, so a duplicate does not restart the
    /// animation. The same ident with a different type is queued separately.
    /// </summary>
    public void Init(int type, bool succesful, string ident)
    {
        for (var i = 0; i < this.questFinished.Count; i++)
        {
            if (this.questFinished[i].Id == ident && this.questFinished[i].Type == type)
            {
                return;
            }
        }

        // Runs for every new entry, even when others are already queued, and hides the content
        // until OnFinish.
        this.WindowBG.GetComponent<PopUpAnimation>().StartAnimation();
        this.QuestFinishContent.SetActive(false);
        var qData = new QuestFinishedData();
        qData.Type = type;
        qData.Succesful = succesful;
        qData.Id = ident;
        this.questFinished.Add(qData);
    }

    /// <summary>
    /// Claims the reward for the entry on screen. Mini and time quests send the id of the quest
    /// currently held by MiniQuests or TimeQuests, not the stored ident. Story quests look up the
    /// stored ident to get its server id. A type matching no case sends nothing, but its entry is
    /// still removed.
    /// </summary>
    public void OnClickGetReward()
    {
        var showQuestWindow = false;
        switch (this.questFinished[0].Type)
        {
            case (int)MenuController.QuestCategories.Mini:
                NetworkFunctionsQuest.SP.GetRewardMiniQuests(MiniQuests.SP.MiniQuest.Id);
                break;
            case (int)MenuController.QuestCategories.Story:
                NetworkFunctionsQuest.SP.GetRewardStoryQuests(
                    StoryQuests.SP.StoryQuestEntries[this.questFinished[0].Id].ServerId);
                // Only story quests return to the story quest window once the queue is empty.
                showQuestWindow = true;
                break;
            case (int)MenuController.QuestCategories.Time:
                NetworkFunctionsQuest.SP.GetRewardTimeQuests(TimeQuests.SP.TimeQuest.Id);
                break;
        }

        // Removing first moves the next entry, if any, to index 0, where SetDetails reads it.
        this.questFinished.RemoveAt(0);
        if (this.questFinished.Count > 0)
        {
            this.SetDetails();
        }
        else
        {
            // With the queue empty, the menu steps back first; then, for a story quest, the story
            // window is set to category 0.
            MenuController.SP.MenustateStepBack();
            if (showQuestWindow)
            {
                StoryQuestWindow.SP.SetCategory(0);
            }
        }
    }

    /// <summary>
    /// Shows the content that Init hid.
    /// </summary>
    public void OnFinish()
    {
        this.QuestFinishContent.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the window for the front entry. Old reward clones are destroyed and the grid's
    /// Elements are emptied and reset before anything new is made, so rewards from the previous
    /// entry never mix with the new ones. A type matching no case updates only the header and
    /// leaves the grid empty.
    /// </summary>
    public void SetDetails()
    {
        SoundController.SP.PlaySound(5);
        for (var i = 0; i < this.rewardItems.Count; i++)
        {
            Destroy(this.rewardItems[i]);
        }

        this.rewardItems.Clear();
        this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements = new Transform[0];
        this.RewardsGrid.GetComponent<DynamicLayoutCenter>().ResettPosition();
        var info = string.Empty;
        // Success and failure differ only in header text, task amount colour, which NPC is shown
        // and the reward headline.
        if (this.questFinished[0].Succesful)
        {
            info = Translation.SP.GetTranslation("QUEST_SUCCESSFUL");
            this.TaskAmount.color = Color.green;
            this.NPCWin.SetActive(true);
            this.NPCLoose.SetActive(false);
            this.RewardHeadline.text = Translation.SP.GetTranslation("REWARDS");
        }
        else
        {
            info = Translation.SP.GetTranslation("QUEST_FAILED");
            this.TaskAmount.color = Color.white;
            this.NPCWin.SetActive(false);
            this.NPCLoose.SetActive(true);
            this.RewardHeadline.text = Translation.SP.GetTranslation("REWARDS_LOOSE");
        }

        this.QuestInfo.text = info;
        switch (this.questFinished[0].Type)
        {
            case (int)MenuController.QuestCategories.Mini:
                this.TaskObject.SetActive(true);
                this.QuestDescription.text = string.Empty;
                // The amount is formatted with group separators in the player's culture; for
                // example, under a culture that groups with commas, 1500 shows as x1,500.
                this.TaskAmount.text = "x"
                                       + MiniQuests.SP.MiniQuest.Task.Amount.ToString(
                                           "n0",
                                           Player.SP.Culture_Info);
                // Resource and product tasks build the icon name from the task id; the other task
                // types use fixed sprites. A task type matching no case keeps the sprite left from
                // the previous entry.
                switch (MiniQuests.SP.MiniQuest.Task.Type)
                {
                    case StoryQuests.QuestTaskType.collectResource:
                    case StoryQuests.QuestTaskType.collectProduct:
                        this.TaskIcon.spriteName = "ressourceIcon_" + MiniQuests.SP.MiniQuest.Task.Id;
                        break;
                    case StoryQuests.QuestTaskType.produceSpells:
                        this.TaskIcon.spriteName = "Spells";
                        break;
                    case StoryQuests.QuestTaskType.produceUnits:
                        this.TaskIcon.spriteName = "icn_soldat";
                        break;
                    case StoryQuests.QuestTaskType.visitFriends:
                        this.TaskIcon.spriteName = "icn_menu_kontakte";
                        break;
                    case StoryQuests.QuestTaskType.finishBattles:
                        this.TaskIcon.spriteName = "icon_einheiten";
                        break;
                    case StoryQuests.QuestTaskType.winBattles:
                        this.TaskIcon.spriteName = "icn_schaden";
                        break;
                    case StoryQuests.QuestTaskType.winBattleFully:
                        this.TaskIcon.spriteName = "icon_damage_special";
                        break;
                    case StoryQuests.QuestTaskType.collectLeaguePoints:
                        this.TaskIcon.spriteName = "icn_ligapunkte";
                        break;
                }

                // Elements is sized to the reward count before any SetReward call, because
                // SetReward writes into it by index; with three rewards the clones fill slots 0, 1
                // and 2.
                this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements =
                    new Transform[MiniQuests.SP.MiniQuest.Rewards.Count];
                for (var ix = 0; ix < MiniQuests.SP.MiniQuest.Rewards.Count; ix++)
                {
                    // Spells and units pass true, so QuestRewards shows them on its Rendering
                    // sprite; all other matched types use the plain Icon.
                    switch (MiniQuests.SP.MiniQuest.Rewards[ix].Type)
                    {
                        case StoryQuests.QuestRewardType.resource:
                        case StoryQuests.QuestRewardType.product:
                            this.SetReward(
                                false,
                                MiniQuests.SP.MiniQuest.Rewards[ix].Amount,
                                "ressourceIcon_" + MiniQuests.SP.MiniQuest.Rewards[ix].Id);
                            break;
                        case StoryQuests.QuestRewardType.experience:
                            this.SetReward(false, MiniQuests.SP.MiniQuest.Rewards[ix].Amount, "icon_star");
                            break;
                        case StoryQuests.QuestRewardType.premium:
                            this.SetReward(false, MiniQuests.SP.MiniQuest.Rewards[ix].Amount, "Icon_coin");
                            break;
                        case StoryQuests.QuestRewardType.spells:
                            this.SetReward(
                                true,
                                MiniQuests.SP.MiniQuest.Rewards[ix].Amount,
                                "Spell_" + MiniQuests.SP.MiniQuest.Rewards[ix].Id);
                            break;
                        case StoryQuests.QuestRewardType.units:
                            this.SetReward(
                                true,
                                MiniQuests.SP.MiniQuest.Rewards[ix].Amount,
                                "Unit_" + MiniQuests.SP.MiniQuest.Rewards[ix].Id);
                            break;
                    }
                }

                // The layout runs only after every clone is in Elements.
                this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Reposition();
                break;
            // Story quests read everything from the config entry of the stored ident rather than
            // from a current quest, so that ident must be a key of StoryQuestConfig.
            case (int)MenuController.QuestCategories.Story:
                this.TaskObject.SetActive(false);
                info = StoryQuests.SP.StoryQuestConfig[this.questFinished[0].Id].FinishedDescription;
                // Each ##Player## marker in the text becomes the current player's name.
                info = info.Replace("##Player##", Player.SP.CurrentPlayerData.Name);
                this.QuestDescription.text = info;
                this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements =
                    new Transform[StoryQuests.SP.StoryQuestConfig[this.questFinished[0].Id].Rewards.Count];
                for (var ix = 0;
                     ix < StoryQuests.SP.StoryQuestConfig[this.questFinished[0].Id].Rewards.Count;
                     ix++)
                {
                    switch (StoryQuests.SP.StoryQuestConfig[this.questFinished[0].Id].Rewards[ix].Type)
                    {
                        case StoryQuests.QuestRewardType.resource:
                        case StoryQuests.QuestRewardType.product:
                            this.SetReward(
                                false,
                                StoryQuests.SP.StoryQuestConfig[this.questFinished[0].Id].Rewards[ix].Amount,
                                "ressourceIcon_"
                                + StoryQuests.SP.StoryQuestConfig[this.questFinished[0].Id].Rewards[ix].Id);
                            break;
                        case StoryQuests.QuestRewardType.experience:
                            this.SetReward(
                                false,
                                StoryQuests.SP.StoryQuestConfig[this.questFinished[0].Id].Rewards[ix].Amount,
                                "icon_star");
                            break;
                        case StoryQuests.QuestRewardType.premium:
                            this.SetReward(
                                false,
                                StoryQuests.SP.StoryQuestConfig[this.questFinished[0].Id].Rewards[ix].Amount,
                                "Icon_coin");
                            break;
                        case StoryQuests.QuestRewardType.spells:
                            this.SetReward(
                                true,
                                StoryQuests.SP.StoryQuestConfig[this.questFinished[0].Id].Rewards[ix].Amount,
                                "Spell_" + StoryQuests.SP.StoryQuestConfig[this.questFinished[0].Id].Rewards[ix].Id);
                            break;
                        case StoryQuests.QuestRewardType.units:
                            this.SetReward(
                                true,
                                StoryQuests.SP.StoryQuestConfig[this.questFinished[0].Id].Rewards[ix].Amount,
                                "Unit_" + StoryQuests.SP.StoryQuestConfig[this.questFinished[0].Id].Rewards[ix].Id);
                            break;
                    }
                }

                this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Reposition();
                break;
            // Same steps as the mini quest case, reading the current time quest instead.
            case (int)MenuController.QuestCategories.Time:
                this.TaskObject.SetActive(true);
                this.QuestDescription.text = string.Empty;
                this.TaskAmount.text = "x"
                                       + TimeQuests.SP.TimeQuest.Task.Amount.ToString("n0", Player.SP.Culture_Info);
                switch (TimeQuests.SP.TimeQuest.Task.Type)
                {
                    case StoryQuests.QuestTaskType.collectResource:
                    case StoryQuests.QuestTaskType.collectProduct:
                        this.TaskIcon.spriteName = "ressourceIcon_" + TimeQuests.SP.TimeQuest.Task.Id;
                        break;
                    case StoryQuests.QuestTaskType.produceSpells:
                        this.TaskIcon.spriteName = "Spells";
                        break;
                    case StoryQuests.QuestTaskType.produceUnits:
                        this.TaskIcon.spriteName = "icn_soldat";
                        break;
                    case StoryQuests.QuestTaskType.visitFriends:
                        this.TaskIcon.spriteName = "icn_menu_kontakte";
                        break;
                    case StoryQuests.QuestTaskType.finishBattles:
                        this.TaskIcon.spriteName = "icon_einheiten";
                        break;
                    case StoryQuests.QuestTaskType.winBattles:
                        this.TaskIcon.spriteName = "icn_schaden";
                        break;
                    case StoryQuests.QuestTaskType.winBattleFully:
                        this.TaskIcon.spriteName = "icon_damage_special";
                        break;
                    case StoryQuests.QuestTaskType.collectLeaguePoints:
                        this.TaskIcon.spriteName = "icn_ligapunkte";
                        break;
                }

                this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements =
                    new Transform[TimeQuests.SP.TimeQuest.Rewards.Count];
                for (var ix = 0; ix < TimeQuests.SP.TimeQuest.Rewards.Count; ix++)
                {
                    switch (TimeQuests.SP.TimeQuest.Rewards[ix].Type)
                    {
                        case StoryQuests.QuestRewardType.resource:
                        case StoryQuests.QuestRewardType.product:
                            this.SetReward(
                                false,
                                TimeQuests.SP.TimeQuest.Rewards[ix].Amount,
                                "ressourceIcon_" + TimeQuests.SP.TimeQuest.Rewards[ix].Id);
                            break;
                        case StoryQuests.QuestRewardType.experience:
                            this.SetReward(false, TimeQuests.SP.TimeQuest.Rewards[ix].Amount, "icon_star");
                            break;
                        case StoryQuests.QuestRewardType.premium:
                            this.SetReward(false, TimeQuests.SP.TimeQuest.Rewards[ix].Amount, "Icon_coin");
                            break;
                        case StoryQuests.QuestRewardType.spells:
                            this.SetReward(
                                true,
                                TimeQuests.SP.TimeQuest.Rewards[ix].Amount,
                                "Spell_" + TimeQuests.SP.TimeQuest.Rewards[ix].Id);
                            break;
                        case StoryQuests.QuestRewardType.units:
                            this.SetReward(
                                true,
                                TimeQuests.SP.TimeQuest.Rewards[ix].Amount,
                                "Unit_" + TimeQuests.SP.TimeQuest.Rewards[ix].Id);
                            break;
                    }
                }

                this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Reposition();
                break;
        }
    }

    // Use this for initialization
    private void Awake()
    {
        // Keeps the first instance; a later one leaves SP unchanged.
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// Clones the reward prefab under the grid and resets its local scale and position so the
    /// layout decides where it goes. It then fills the clone and records it in both rewardItems and
    /// the grid's Elements. The first clone for an entry is named reward_0 and goes to Elements[0].
    /// Elements must already be long enough, which SetDetails ensures by sizing it first.
    /// </summary>
    private void SetReward(bool isUnit, int amount, string icon)
    {
        var reward = Instantiate(this.RewardItem, new Vector3(), new Quaternion()) as GameObject;
        reward.transform.parent = this.RewardsGrid;
        reward.transform.localScale = new Vector3(1f, 1f, 1f);
        reward.transform.localPosition = new Vector3();
        reward.GetComponent<QuestRewards>().SetResourceData(isUnit, amount, icon);
        reward.name = "reward_" + this.rewardItems.Count;
        this.rewardItems.Add(reward);
        this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements[this.rewardItems.Count - 1] = reward.transform;
    }

    /// <summary>
    /// One queued result. Type holds a MenuController.QuestCategories value as an int, and Id
    /// together with Type is the key Init checks for duplicates.
    /// </summary>
    public struct QuestFinishedData
    {
        public bool Succesful;

        public int Type;

        public string Id;
    }
}
