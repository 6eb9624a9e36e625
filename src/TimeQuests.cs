/*
 * Runs one timed quest through two countdowns driven by Update. While the cooldown runs, the skip
 * price is recomputed, and when it ends the time quests are fetched again. After that the
 * remaining time counts down, and on expiry the quest is requested with GetQuest(Id, 2) unless a
 * fight is active. UpdateTimeQuest adds progress only when no cooldown is running. TimeQuestData
 * is a struct behind a property, so each change copies it, edits the copy and writes it back.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class TimeQuests : MonoBehaviour
{
	[SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static TimeQuests SP;

    public TimeQuests.TimeQuestData TimeQuest { get; set; }

	public int TimeQuestTaskAmount { get; set; }

	public void UpdateTimeQuest(int amount)
	{
		TimeQuests.TimeQuestData timeQuest;

		if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
		{
			if (this.TimeQuest.Cooldown <= 0f)
			{
				// When the time is already up, the quest is requested and the amount is not added.
				if (this.TimeQuest.RemainingTime <= 0f)
				{
					NetworkFunctionsQuest.SP.GetQuest(this.TimeQuest.Id, 2);
				}
				else
				{
					timeQuest = this.TimeQuest;
					// For example, Amount 10 with CurrentAmount 8 and amount 3 gives 11, which
					// reaches the target and sends the request.
					timeQuest.Task.CurrentAmount += amount;
					this.TimeQuest = timeQuest;

					if (this.TimeQuest.Task.CurrentAmount >= this.TimeQuest.Task.Amount)
					{
						NetworkFunctionsQuest.SP.GetQuest(this.TimeQuest.Id, 2);
					}
					PlayerDataHUD.SP.UpdateQuestProgress();
				}
			}
		}
	}

	private void Awake()
	{
		if (TimeQuests.SP == null)
		{
			TimeQuests.SP = this;
		}
		// Update changes this to 0 when time runs out during an active fight.
		this.TimeQuestTaskAmount = -1;
		// With all times at zero, Update does nothing until quest data is assigned.
		this.TimeQuest = default(TimeQuests.TimeQuestData);
	}

	private void Update()
	{
	    TimeQuests.TimeQuestData timeQuestData;

		if (this.TimeQuest.Cooldown > 0f)
		{
			timeQuestData = this.TimeQuest;
			timeQuestData.Cooldown -= Time.deltaTime;
			// The cost is the cooldown in minutes raised to 0.56, minus 5, kept at least 1 and
			// rounded up. A cooldown of 3600 s gives 60^0.56 ≈ 9.9, so the cost is 5. Any cooldown
			// up to about 24 minutes costs 1.
			timeQuestData.SkipCooldownCosts = (int)Mathf.Ceil(Mathf.Max(Mathf.Pow(timeQuestData.Cooldown / 60f, 0.56f) - 5f, 1f));
			this.TimeQuest = timeQuestData;
			if (this.TimeQuest.Cooldown <= 0f)
			{
				NetworkFunctionsQuest.SP.GetTimeQuests();
			}
		}
		else if (this.TimeQuest.RemainingTime > 0f && !this.TimeQuest.Solved)
		{
			timeQuestData = this.TimeQuest;
			timeQuestData.RemainingTime -= Time.deltaTime;
			this.TimeQuest = timeQuestData;
			if (this.TimeQuest.RemainingTime <= 0f)
			{
				// During an active fight no request is sent, and TimeQuestTaskAmount is set to 0
				// instead.
				if (!Fight.SP.FightInformation.Active)
				{
					NetworkFunctionsQuest.SP.GetQuest(TimeQuests.SP.TimeQuest.Id, 2);
				}
				else
				{
					TimeQuests.SP.TimeQuestTaskAmount = 0;
				}
			}
		}
	}

	public struct TimeQuestData
	{
		public float Cooldown;

		public int EndTime;

		public string Id;

		public float RemainingTime;

		public List<StoryQuests.RewardData> Rewards;

		public float SkipCooldownCosts;

		public int SkipCosts;

		public bool Solved;

		public int StartTime;

		public StoryQuests.TaskData Task;
	}
}
