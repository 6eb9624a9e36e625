using System;

using System.Diagnostics.CodeAnalysis;

using UnityEngine;
using Assets;

/// <summary>
/// Class for the achievement reward window.
/// </summary>
public class AchievementReward : MonoBehaviour
{
	/// <summary>
	/// Self singleton <see cref="AchievementReward"/> reference.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static AchievementReward SP;

	/// <summary>
	/// Gets or sets the achievement info reference.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel AchievementInfo;

	/// <summary>
	/// Gets or sets the achievement text reference.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel AchievementName;

	/// <summary>
	/// Gets or sets the achievement reward amount.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel AchievementRewardAmount;

	/// <summary>
	/// Gets or sets the achievement reward icon.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite AchievementRewardIcon;

	/// <summary>
	/// Gets or sets the fraction sprite for the achievement step.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite Step;

	/// <summary>
	/// Gets or sets the reward game object.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Reward;

	/// <summary>
	/// Initialize achievement data.
	/// </summary>
	public void Init()
	{
		SoundController.SP.PlaySound(5);
		// Only the head of the reached-achievement queue is shown; the list must hold at least one
		// entry when this is called, since index 0 is read without a count check.
		this.AchievementName.text = Translation.SP.GetTranslation("ACHIEVEMENT_" + Achievements.SP.CurrentReachedAchievement[0].Id) + " " + Translation.SP.GetTranslation("ACHIEVEMENT_RANK") + " " + Translation.SP.GetTranslation("ACHIEVEMENT_STEP_" + Achievements.SP.CurrentReachedAchievement[0].Step);
		this.AchievementInfo.text = Achievements.SP.CurrentReachedAchievement[0].NextAmount + " " + Translation.SP.GetTranslation("ACHIEVEMENT_TODO_" + Achievements.SP.CurrentReachedAchievement[0].Id);

		this.Step.spriteName = "Achievement_Category_" + Achievements.SP.CurrentReachedAchievement[0].Id + "_Step_" + Achievements.SP.CurrentReachedAchievement[0].Step;

		// With no rewards the reward object is hidden, so an empty reward list shows no stale
		// amount or icon from the previous achievement.
		if (Achievements.SP.CurrentReachedAchievement[0].Reward.Count > 0)
		{
			this.Reward.SetActive(true);
			// The single amount label and icon are overwritten on each pass, so with several
			// rewards only the last one is displayed.
			for (int i = 0; i < Achievements.SP.CurrentReachedAchievement[0].Reward.Count; i++)
			{
				this.AchievementRewardAmount.text = Achievements.SP.CurrentReachedAchievement[0].Reward[i].Amount.ToString();
				// Reward types other than star money and resource leave the icon sprite as it was.
				if (Achievements.SP.CurrentReachedAchievement[0].Reward[i].Type == (int)StoryQuests.QuestRewardType.premium)
				{
					this.AchievementRewardIcon.spriteName = "icon_star";
				}
				else if (Achievements.SP.CurrentReachedAchievement[0].Reward[i].Type == (int)StoryQuests.QuestRewardType.resource)
				{
					this.AchievementRewardIcon.spriteName = "Icon_coin";
				}
			}
		}
		else
		{
			this.Reward.SetActive(false);
		}
	}

	/// <summary>
	/// Called when close button is clicked.
	/// </summary>
	public void OnClickCloseWindow()
	{
		// Each close click consumes one queued achievement; the window only steps back once the
		// queue is empty.
		if (Achievements.SP.CurrentReachedAchievement.Count > 0)
		{
			// While a request is pending the click is ignored and the queue is left untouched, so
			// no achievement is dropped without its reward request being sent.
			if (!NetworkController.SP.RequestInProgress)
			{
				// The server id is read before RemoveAt, because removing first would shift the
				// next achievement into index 0.
				string serverId = Achievements.SP.CurrentReachedAchievement[0].ServerId;
				Achievements.SP.CurrentReachedAchievement.RemoveAt(0);
				NetworkFunctionsRanking.SP.GetAchievementRewardRequest(serverId);
			}
		}
		else
		{
			// The menu state is stepped back first so that the state checked next is the one being
			// returned to.
			MenuController.SP.MenustateStepBack();
			if (MenuController.SP.GetState() == MenuController.MenuStates.ranking)
			{
				RankingWindow.SP.SetAchievements();
			}
			else if (!Sector.SP.CurrentSector.IsOwner && !Player.SP.CurrentPlayerData.PlayerInteraction.IsVisitFriend)
			{
				FightEndWindow.SP.GoHome();
			}
		}
	}

	/// <summary>
	/// Called by unity on script creation.
	/// </summary>
	private void Awake()
	{
		// The first instance keeps the static reference; later instances do not replace it.
		if (SP == null)
		{
			SP = this;
		}
	}
}
