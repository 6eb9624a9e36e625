using System;
using System.Collections;

using System.Collections.Generic;

using System.Diagnostics.CodeAnalysis;

using UnityEngine;

/// <summary>
/// Class for ranking fight popup window.
/// </summary>
public class RankingFightPopup : MonoBehaviour
{
	/// <summary>
	/// Self singleton <see cref="RankingFightPopup"/> reference.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static RankingFightPopup SP;

	/// <summary>
	/// Gets or sets the pvp players avatar sprite.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite Avatar;

	/// <summary>
	/// Gets or sets the current fights count label.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel CurrentFights;

	/// <summary>
	/// Gets or sets the Defence label.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel DefendFights;

	/// <summary>
	/// Gets or sets the enemy no reward info.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject EnemyNoRewardInfo;

	/// <summary>
	/// Gets or sets the enemy to low info.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject EnemyToLowInfo;

	/// <summary>
	/// Gets or sets the fight button object.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject FightBTN;

	/// <summary>
	/// Gets or sets the league sprite.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite League;

	/// <summary>
	/// Gets or sets the player level label.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Level;

	/// <summary>
	/// Gets or sets the lost fame label.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel LostFame;

	/// <summary>
	/// Gets or sets the pvp players info league sprite.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite PlayerInfoLeague;

	/// <summary>
	/// Gets or sets the player info level label.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel PlayerInfoLevel;

	/// <summary>
	/// Gets or sets the player name label.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel PlayerName;

	/// <summary>
	/// Gets or sets the ranking points label.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Points;

	/// <summary>
	/// Gets or sets the resource prefab.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ResourcePrefab;

	/// <summary>
	/// Gets or sets the reward resource grid transform.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public Transform RewardGrid;

	/// <summary>
	/// Gets or sets the shield label reference.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Shield;

	/// <summary>
	/// Gets or sets the button object for shield.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ShieldBTN;

	/// <summary>
	/// Gets or sets the gained fame label.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel WonFame;

	/// <summary>
	/// The current search index.
	/// </summary>
	private int index;

	/// <summary>
	/// A list witch contains all already created layout items.
	/// </summary>
	private List<GameObject> lootItems;

	/// <summary>
	/// The selected ranking entry.
	/// </summary>
	private Ranking.RankingEntryData rankingEntry;

	/// <summary>
	/// The ranking category type.
	/// </summary>
	private int rankingType;

	/// <summary>
	/// The check state for requirements.
	/// </summary>
	private int state;

	/// <summary>
	/// Initialization for ranking fight popup window.
	/// </summary>
	/// <param name="entry">
	/// Ranking player container.
	/// </param>
	/// <param name="rankingType">
	/// Ranking category type.
	/// </param>
	public void Init(Ranking.RankingEntryData entry, int rankingType)
	{
		// Reward items from a previously opened entry are destroyed so the grid only holds this
		// entry's rewards.
		for (int i = 0; i < this.lootItems.Count; i++)
		{
			Destroy(this.lootItems[i]);
		}

		this.lootItems.Clear();

		// The grid is reset to its origin before new items are added and centred again.
		this.RewardGrid.transform.localPosition = new Vector3(0, 0, 0);
		
		this.rankingType = rankingType;
		// If the entry is not found in the list, index stays 0 and later shield reads come from
		// the first ranking entry.
		this.index = 0;
		// Category 1 is the league list and 2 the level list; any other value keeps index at 0.
		switch (this.rankingType)
		{
			case 1:
				for (int i = 0; i < Ranking.SP.LeagueRanking.Ranking.Count; i++)
				{
					if (entry.Id == Ranking.SP.LeagueRanking.Ranking[i].Id)
					{
						this.index = i;
						break;
					}
				}

				break;
			case 2:
				for (int i = 0; i < Ranking.SP.LevelRanking.Ranking.Count; i++)
				{
					if (entry.Id == Ranking.SP.LevelRanking.Ranking[i].Id)
					{
						this.index = i;
						break;
					}
				}

				break;
		}

		this.rankingEntry = entry;
		this.PlayerName.text = this.rankingEntry.PlayerName;
		// The fame text is first written to Level, then overwritten on the next line with the
		// level value.
		this.Level.text = this.Points.text = this.rankingEntry.Fame.ToString("n0", Player.SP.Culture_Info);
		this.PlayerInfoLevel.text = this.Level.text = this.rankingEntry.Level.ToString("n0", Player.SP.Culture_Info);
		this.League.spriteName = "League_Icon_" + this.rankingEntry.League;
		this.Avatar.spriteName = "Avatar_" + this.rankingEntry.Avatar;
		this.PlayerInfoLeague.spriteName = "League_Icon_" + this.rankingEntry.League;
		this.CurrentFights.text = this.rankingEntry.WonFights.ToString();
		this.DefendFights.text = this.rankingEntry.DefendFights.ToString();
		this.LostFame.text = this.rankingEntry.FameLoose.ToString();
		this.WonFame.text = this.rankingEntry.FameWin.ToString();
		// A shielded player cannot be attacked, so the fight button is replaced by the shield
		// timer.
		if (this.rankingEntry.Shield > 0)
		{
			this.FightBTN.SetActive(false);
			this.ShieldBTN.SetActive(true);
			this.Shield.text = TimeAddon.ConvertSecondsToTimeString((int)this.rankingEntry.Shield, TimeAddon.TimeFormatOptions.DaysHoursMinutes);
		}
		else
		{
			this.FightBTN.SetActive(true);
			this.ShieldBTN.SetActive(false);
		}

		this.EnemyNoRewardInfo.SetActive(false);
		this.EnemyToLowInfo.SetActive(false);
		// A zero fame gain takes precedence over the reward list and shows the too-low notice
		// instead.
		if (this.rankingEntry.FameWin == 0)
		{
			this.EnemyToLowInfo.SetActive(true);
		}
		else if (this.rankingEntry.FightRewards.Count > 0)
		{
			// The layout array is sized to the reward count before SetResourceReward fills it slot
			// by slot.
			this.RewardGrid.GetComponent<DynamicLayoutCenter>().Elements = new Transform[this.rankingEntry.FightRewards.Count];
			for (int i = 0; i < this.rankingEntry.FightRewards.Count; i++)
			{
				this.SetResourceReward((int)this.rankingEntry.FightRewards[i].Resource, this.rankingEntry.FightRewards[i].Amount, "ressourceIcon_" + (int)this.rankingEntry.FightRewards[i].Resource);
			}
		}
		else
		{
			this.EnemyNoRewardInfo.SetActive(true);
		}
		
		// Centring is deferred, see SetupEnemyContent.
		this.StartCoroutine(this.SetupEnemyContent());
	}

	/// <summary>
	/// Called when close button is clicked.
	/// </summary>
	public void OnClickCloseWindow()
	{
		MenuController.SP.MenustateStepBack();
	}

	/// <summary>
	/// Called when fight button is clicked.
	/// </summary>
	public void OnClickStartFight()
	{
		// Fighting oneself or a player without a home sector does nothing.
		if (this.rankingEntry.Id != Player.SP.CurrentPlayerData.Id && !this.rankingEntry.HomeSector.Equals(string.Empty))
		{
			switch (this.rankingType)
			{
				case 1:
					// The shield is refreshed from the live ranking list through the stored index
					// before the checks run.
					this.rankingEntry.Shield = Ranking.SP.LeagueRanking.Ranking[this.index].Shield;
					break;
				case 2:
					this.rankingEntry.Shield = Ranking.SP.LevelRanking.Ranking[this.index].Shield;
					break;
			}

			// With no fights left the buy-fights window opens instead of the checks.
			if (Player.SP.CurrentPlayerData.FightsInfo.CurrentFights > 0)
			{
				// The checks start at state 1 and run in order: units, own shield, storage, then
				// the fight.
				this.state = 1;
				this.CheckFightState();
			}
			else
			{
				BuyFightWindow.SP.Init(MenuController.MenuStates.ranking, false);
				MenuController.SP.SwitchMenuState(MenuController.MenuStates.buyFights);
			}
		}
	}

	/// <summary>
	/// Called when headquarter button is clicked.
	/// </summary>
	public void OpenHeadquarter()
	{
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
		BuildingOverviewWindow.SP.OpenHeadQuarterOverviewWindow();
	}

	/// <summary>
	/// Called when fight button is clicked.
	/// </summary>
	public void StartFight()
	{
		Fight.SP.SetUnits = false;
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
		NetworkFunctionsFightingUnits.SP.GetPVPSectorRequest(this.rankingEntry.HomeSector);
	}

	/// <summary>
	/// Called by unity on script creation.
	/// </summary>
	private void Awake()
	{
		if (SP == null)
		{
			SP = this;
		}

		// The list is created here, so Init must not run before Awake.
		this.lootItems = new List<GameObject>();
	}

	/// <summary>
	/// Checks if a fight can be started at the selected sector.
	/// </summary>
	private void CheckFightState()
	{
		// Each step advances state before it shows a popup, so the popup's CheckFightState button
		// resumes at the next step and no check is repeated.
		switch (this.state)
		{
			#region CheckFightUnitsState 
			case 1:
				this.state = 2;
				bool hasFightingUnits = false;
				List<FightingUnits.FightingUnitData> data = new List<FightingUnits.FightingUnitData>(FightingUnits.SP.FightingUnitsInformation.Values);
				for (int i = 0; i < data.Count; i++)
				{
					if (data[i].Number > 0)
					{
						hasFightingUnits = true;
					}
				}

				if (!hasFightingUnits)
				{
					// Both buttons end this check: OK leaves for the headquarter, Fight continues
					// with the next check anyway.
					PopupManager.NewPopup(
						Translation.SP.GetTranslation("NO_FIGHTING_UNITS"),
						Translation.SP.GetTranslation("WARNING"),
						new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenHeadquarter"),
						new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_FIGHT"), this, "CheckFightState"));
				}
				else
				{
					this.CheckFightState();
				}

				break;
			#endregion

			#region CheckShieldDurationState
			case 2:
				this.state = 3;
				if (Player.SP.CurrentPlayerData.ShieldDuration > 0)
				{
					PopupManager.NewPopup(
						Translation.SP.GetTranslation("SHIELD_ACTIVE"),
						Translation.SP.GetTranslation("WARNING"),
						new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "CheckFightState"));
				}
				else
				{
					this.CheckFightState();
				}

				break;
			#endregion

			#region CheckForFreeStorageSpace
			case 3:
				this.state = 4;
				// Loot is summed over all rewards and compared with free storage, e.g. 300 + 500 =
				// 800 fits only if MaxAmount - CurrentAmount is at least 800.
				int lootAmount = 0;
				for (int i = 0; i < this.rankingEntry.FightRewards.Count; i++)
				{
					lootAmount += this.rankingEntry.FightRewards[i].Amount;
				}

				// A zero fame gain warns first, and the storage check is then skipped for this
				// entry.
				if (this.rankingEntry.FameWin == 0)
				{
					PopupManager.NewPopup(
						Translation.SP.GetTranslation("ENEMY_TO_LOW"),
						Translation.SP.GetTranslation("WARNING"),
						new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "CheckFightState"));
				}
				else if (lootAmount <= Storage.SP.MaxAmount - Storage.SP.CurrentAmount)
				{
					this.CheckFightState();
				}
				else
				{
					PopupManager.NewPopup(
						Translation.SP.GetTranslation("FIGHT_MAXIMUM_STORAGE_LIMIT"),
						Translation.SP.GetTranslation("WARNING"),
						new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "CheckFightState"));
				}

				break;
			#endregion

			// Only reached after all three checks have advanced the state.
			case 4:
				this.StartFight();
				break;
		}
	}

	/// <summary>
	/// Sets the enemies planet reward item size and text.
	/// </summary>
	/// <param name="id">
	/// Resource id
	/// </param>
	/// <param name="costs">
	/// Amount of Resource
	/// </param>
	/// <param name="icon">
	/// The icon name.
	/// </param>
	private void SetResourceReward(int id, int costs, string icon)
	{
		// The instance is placed under the grid with unit scale so the layout measures it at its
		// prefab size.
		GameObject rewardItem = Instantiate(this.ResourcePrefab, new Vector3(0, 0, 0), new Quaternion()) as GameObject;
		rewardItem.transform.parent = this.RewardGrid;
		rewardItem.transform.localScale = new Vector3(1, 1, 1);
		rewardItem.transform.localPosition = new Vector3(0, 0, 0);

		rewardItem.GetComponent<QuestRewards>().SetResourceData(false, costs, icon);
		rewardItem.name = "reward_" + this.lootItems.Count;
		this.lootItems.Add(rewardItem);
		// The slot is the item's position in lootItems, so the count must not exceed the array
		// length set in Init.
		this.RewardGrid.GetComponent<DynamicLayoutCenter>().Elements[this.lootItems.Count - 1] = rewardItem.transform;
	}

	/// <summary>
	/// Sets the enemies planet costs text.
	/// </summary>
	/// <returns>
	/// Update intervall for rendering view.
	/// </returns>
	private IEnumerator SetupEnemyContent()
	{
		// Waits three frames so the new items have been laid out before Reposition measures them.
		for (int i = 0; i < 3; i++)
		{
			yield return new WaitForEndOfFrame();
		}

		if (this.lootItems.Count > 0)
		{
			this.RewardGrid.GetComponent<DynamicLayoutCenter>().Reposition();
		}
	}

	/// <summary>
	/// Called by unity every frame.
	/// </summary>
	private void Update()
	{
		// While the popup is shown and the shield runs, the timer follows the live ranking list
		// every frame; once it reaches 0 the updates stop and the buttons are not switched back.
		if (MenuController.SP.GetState() == MenuController.MenuStates.rankingFight && this.rankingEntry.Shield > 0)
		{
			switch (this.rankingType)
			{
				case 1:
					this.rankingEntry.Shield = Ranking.SP.LeagueRanking.Ranking[this.index].Shield;
					break;
				case 2:
					this.rankingEntry.Shield = Ranking.SP.LevelRanking.Ranking[this.index].Shield;
					break;
			}

			this.Shield.text = TimeAddon.ConvertSecondsToTimeString((int)this.rankingEntry.Shield, TimeAddon.TimeFormatOptions.DaysHoursMinutes);
		}
	}
}
