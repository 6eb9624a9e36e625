/*
 * Holds story quest progress next to per-quest config, both keyed by quest id, and decides when to
 * ask for a refresh. UpdateStoryQuests does nothing during the tutorial. Otherwise it compares
 * each unrewarded quest's task Amount values with the config tasks at the same positions. It calls
 * NetworkFunctionsQuest.SP.GetStoryQuests(true) for each quest whose tasks all reach their
 * targets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class StoryQuests : MonoBehaviour
{
	[SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static StoryQuests SP;

	public bool CheckFightQuestState { get; set; }

	public Dictionary<string, StoryQuests.StoryQuestConfigData> StoryQuestConfig { get; set; }

	public Dictionary<string, StoryQuests.StoryQuestData> StoryQuestEntries { get; set; }

	public void UpdateStoryQuests()
	{
        var storyQuests = this.StoryQuestEntries;
        var storyQuestsKeys = default(List<string>);
		if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
		{
		    // The loop walks a copy of the keys, so it never enumerates the dictionary itself.
		    storyQuestsKeys = new List<string>(storyQuests.Keys);

			for (var keyIndex = 0; keyIndex < storyQuestsKeys.Count; keyIndex++)
			{
			    var questId = storyQuestsKeys[keyIndex];
			    var storyQuest = storyQuests[questId];
			    var storyQuestTasks = storyQuest.Tasks;

                // Quests that were already rewarded or that have no tasks are skipped.
                if (!storyQuest.GotReward && 0 < storyQuestTasks.Count)
				{
					var allTasksMet = true;

					for (var taskIndex = 0; taskIndex < storyQuestTasks.Count; taskIndex++)
					{
					    var storyQuestConfig = this.StoryQuestConfig;
					    
                        var task = storyQuestTasks[taskIndex];
                        var taskAmount = task.Amount;

                        // A quest missing from the config, or a task past the config's task count,
                        // is never compared and so counts as met. For example, tasks with Amount
                        // [3, 5] fail against config [3, 6] on the second task but pass against
                        // config [3].
                        if (this.StoryQuestConfig.ContainsKey(questId))
						{
							if (taskIndex < storyQuestConfig[questId].Tasks.Count && taskAmount < storyQuestConfig[questId].Tasks[taskIndex].Amount)
							{
								allTasksMet = false;
							}
						}
					}
					if (allTasksMet)
					{
						// This call sits inside the loop, so one pass can send several requests,
						// one for each finished quest.
						NetworkFunctionsQuest.SP.GetStoryQuests(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// The first instance becomes SP, and both dictionaries start empty.
	/// </summary>
	private void Awake()
	{
		if (StoryQuests.SP == null)
		{
			StoryQuests.SP = this;
		}
		this.StoryQuestEntries = new Dictionary<string, StoryQuests.StoryQuestData>();
		this.StoryQuestConfig = new Dictionary<string, StoryQuests.StoryQuestConfigData>();
	}

	public enum QuestRewardType
	{
		premium,
		resource,
		experience,
		product,
		spells,
		units
	}

	public enum QuestTaskType
	{
		collectResource,
		collectProduct,
		visitFriends,
		produceUnits,
		produceSpells,
		finishBattles,
		winBattles,
		winBattleFully,
		collectLeaguePoints,
		buyBuilding,
		upgradeBuilding,
		upgradeUnit,
		upgradeSpell,
		spellOnDuty,
		unitOnDuty,
		friendInvites,
		collectSettlers,
		changeName,
	}
	
	public struct RewardData
	{
		public int Amount;
		public int Id;
		public StoryQuests.QuestRewardType Type;
	}

	public struct StoryQuestConfigData
	{
		public string Description;
		public string FinishedDescription;
		public string Id;
		public int Level;
		public List<StoryQuests.RewardData> Rewards;
		public List<StoryQuests.TaskData> Tasks;
		public string Title;
	}

	public struct StoryQuestData
	{
		public string Id;
		public string ServerId;
		public bool Solved;
		public bool GotReward;
		public List<StoryQuests.TaskData> Tasks;
	}

	/// <summary>
	/// This type serves both for quest entries and for config targets, and UpdateStoryQuests reads
	/// only Amount from each.
	/// </summary>
	public struct TaskData
	{
		public int Amount;
		public int Level;
		public int CurrentAmount;
		public int Id;
		public StoryQuests.QuestTaskType Type;
	}
}
