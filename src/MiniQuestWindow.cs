/*
 * Shows the current mini quest from MiniQuests.SP, either as an active task with progress and
 * rewards or as a cooldown with a countdown and a skip cost. Init sets openMenu and asks
 * NetworkFunctionsQuest for the quest data. SetMenuState switches to the miniQuests menu only
 * while that flag is set, and it picks the panel to animate. ShowDetails fills the labels and
 * rebuilds the reward icons. The click handlers send the player to the building, shop, friend list
 * or battle choice the task needs. Some of them store buildingId and shopCategory for OpenShop,
 * which runs from a popup button by its method name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Assets;

public class MiniQuestWindow : MonoBehaviour {
	//init sender
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static MiniQuestWindow SP;
	
	// Menu Elements
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ActiveQuest;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel CooldownTime;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UIProgressBar Progress;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel ProgressValue;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject QuestActiveContent;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject QuestCooldown;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject QuestCooldownContent;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject RewardItem;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public Transform RewardsGrid;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel SkipCooldownCost;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel TaskAmount;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel TaskDescription;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite TaskIcon;
	
	// others
	private int buildingId;
	/// <summary>
	/// Set by Init and cleared at the end of SetMenuState, so the switch to the miniQuests menu
	/// state happens once per Init.
	/// </summary>
	private bool openMenu;
	/// <summary>
	/// Written by OnClickGoToBuilding together with buildingId and read later by OpenShop, after
	/// the player confirms the popup.
	/// </summary>
	private int shopCategory;
	/// <summary>
	/// Reward objects created by SetReward; ShowDetails destroys and clears them before it builds a
	/// new set, so icons never pile up across refreshes.
	/// </summary>
	private List<GameObject> rewardItems = new List<GameObject>();
	
	/// <summary>
	/// The window itself is filled later, when SetMenuState and ShowDetails run.
	/// </summary>
	public void Init()
	{
		openMenu = true;
		NetworkFunctionsQuest.SP.GetMiniQuests();
	}
	
	public void OnClickCloseWindow()
	{
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
	}
	
	/// <summary>
	/// Tries to open the building overview for a building that can do the task. When no such
	/// building exists, it stores a shop category and building id and shows a warning popup whose
	/// OK button calls OpenShop. Battle and friend tasks go straight to their screens.
	/// </summary>
	public void OnClickGoToBuilding()
	{
		shopCategory = 0;
		
		switch(MiniQuests.SP.MiniQuest.Task.Type)
		{
			case StoryQuests.QuestTaskType.collectResource:
			case StoryQuests.QuestTaskType.collectProduct:
				foreach(KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
				{
					if(
						item.Value.Type == Building.BuildingTypes.resource ||
						item.Value.Type == Building.BuildingTypes.production
						)
					{
						// The task Id is read as a resource type here, so a building matches only
						// when its storage holds the resource the task asks for.
						if(item.Value.Storage.Resource == (GameResources.RessourceTyp)MiniQuests.SP.MiniQuest.Task.Id)
						{
							MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
							BuildingOverviewWindow.SP.Init(item.Value.Building);
							return;
						}
					}
				}
				
				// Resource tasks open shop category 1 and product tasks category 2, both with the
				// task Id as the building id.
				if(MiniQuests.SP.MiniQuest.Task.Type == StoryQuests.QuestTaskType.collectResource)
				{
					shopCategory = 1;				
				}
				else
				{
					shopCategory = 2;					
				}
				
				buildingId = MiniQuests.SP.MiniQuest.Task.Id;
			
				// The string "OpenShop" names a method on this object for the popup button, so
				// renaming OpenShop would break this button.
				PopupManager.NewPopup(Translation.SP.GetTranslation("ACTION_FAILED_BY_BUILDING"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenShop"));
				SoundController.SP.PlaySound(SoundController.Clips.Error);
				break;
			case StoryQuests.QuestTaskType.produceSpells:
				foreach(KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
				{
					if(item.Value.Type == Building.BuildingTypes.laboratory)
					{
						MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
						// SetUnitID runs before Init so the overview opens with the task's spell
						// selected.
						BuildingOverviewWindow.SP.SetUnitID(MiniQuests.SP.MiniQuest.Task.Id);
						BuildingOverviewWindow.SP.Init(item.Value.Building);
						return;
					}
				}
			
				// With no laboratory in the sector, the shop opens on category 4 with the fixed
				// building id 12.
				shopCategory = 4;
				buildingId = 12;
			
				PopupManager.NewPopup(Translation.SP.GetTranslation("ACTION_FAILED_BY_BUILDING"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenShop"));
				SoundController.SP.PlaySound(SoundController.Clips.Error);
				break;
			case StoryQuests.QuestTaskType.produceUnits:
				foreach(KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
				{
					// The needed building type comes from the unit's configured
					// ProductionBuilding, looked up by the task Id in UnitsConfig.
					if(item.Value.Type == (Building.BuildingTypes)FightingUnits.SP.UnitsConfig[MiniQuests.SP.MiniQuest.Task.Id].ProductionBuilding)
					{
						MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
						BuildingOverviewWindow.SP.SetUnitID(MiniQuests.SP.MiniQuest.Task.Id);
						BuildingOverviewWindow.SP.Init(item.Value.Building);
						return;
					}
				}
			
				shopCategory = 0;
				// The same ProductionBuilding value serves as the shop building id when no such
				// building is built yet.
				buildingId = FightingUnits.SP.UnitsConfig[MiniQuests.SP.MiniQuest.Task.Id].ProductionBuilding;
			
				PopupManager.NewPopup(Translation.SP.GetTranslation("ACTION_FAILED_BY_BUILDING"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenShop"));
				SoundController.SP.PlaySound(SoundController.Clips.Error);
				break;
			// Returns to the game view, sets the friend list flag, hides the three bottom HUD
			// menus and requests the friend overview.
			case StoryQuests.QuestTaskType.visitFriends:
				MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
				NetworkFunctionsFriends.SP.OpenFriendList = true;
				PlayerDataHUD.SP.MenuBottomLeft.SetActive(false);
				PlayerDataHUD.SP.MenuBottomRight.SetActive(false);
				PlayerDataHUD.SP.MenuBottom.SetActive(false);
				NetworkFunctionsFriends.SP.FriendOverviewRequest();
				break;
			case StoryQuests.QuestTaskType.finishBattles:
			case StoryQuests.QuestTaskType.winBattles:
			case StoryQuests.QuestTaskType.winBattleFully:
			case StoryQuests.QuestTaskType.collectLeaguePoints:
				// All battle-related tasks lead to the PvP choice screen; InitChoice runs with an
				// empty string while the state is inGame, before the switch to pvpChoice.
				MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
				EnemyChoiceWindow.SP.InitChoice(string.Empty);
				MenuController.SP.SwitchMenuState(MenuController.MenuStates.pvpChoice);
				break;
		}
	}
  
	/// <summary>
	/// Checks the skip cost against the player's coins first; if the player has too few, a popup's
	/// OK button calls OpenPayment by name instead of sending a request.
	/// </summary>
	public void OnClickSkipCooldown()
	{
		if(MiniQuests.SP.MiniQuest.SkipCooldownCosts > Player.SP.CurrentPlayerData.Coins)
		{
			string text = Translation.SP.GetTranslation("ERROR_CODE_87");
			// The cost and the translated coin word fill the ##Currency## placeholder, e.g. a cost
			// of 50 becomes "50 " followed by the COINS translation.
			text = text.Replace("##Currency##",MiniQuests.SP.MiniQuest.SkipCooldownCosts+" "+Translation.SP.GetTranslation("COINS"));
			PopupManager.NewPopup(text,Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
			SoundController.SP.PlaySound(SoundController.Clips.Error);
			return;
		}
		
		// SetMenuState hides this content while a cooldown runs, so it is enabled again here
		// before the skip request goes out.
		QuestActiveContent.SetActive(true);
		NetworkFunctionsQuest.SP.SkipQuestCooldown(0);
	}

	public void OnClickSkipQuest()
	{
		// Sends the current quest's Id with a second argument of 0.
		NetworkFunctionsQuest.SP.SkipQuest(MiniQuests.SP.MiniQuest.Id,0);
	}

	/// <summary>
	/// Enables the content panel that matches the cooldown state, undoing the SetActive(false) that
	/// SetMenuState applied to the other panel.
	/// </summary>
	public void OnFinish()
	{
		if(MiniQuests.SP.MiniQuest.Cooldown > 0)
		{
			QuestCooldownContent.SetActive(true);
		}else
		{
			QuestActiveContent.SetActive(true);
		}
	}

	public void OpenPayment()
	{
		PaymentWindow.SP.Init();
	}
	
	public void OpenShop()
	{
		// Uses the values stored by OnClickGoToBuilding; without a prior call both stay at their
		// defaults of 0.
		ShopWindow.SP.SetOpenShopParameter(buildingId, shopCategory);
		ShopWindow.SP.InitShop();
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.shop);
	}

	/// <summary>
	/// Animates the cooldown panel when Cooldown is above zero, otherwise the active quest panel,
	/// and hides the content of the other one.
	/// </summary>
	public void SetMenuState()
	{
		if(openMenu)
		{
			MenuController.SP.SwitchMenuState(MenuController.MenuStates.miniQuests);
		}

		if(MiniQuests.SP.MiniQuest.Cooldown > 0)
		{
			QuestCooldown.GetComponent<PopUpAnimation>()
				.StartAnimation();
			
			QuestActiveContent.SetActive(false);
		}
		else
		{
			ActiveQuest.GetComponent<PopUpAnimation>()
				.StartAnimation();
			
			QuestCooldownContent.SetActive(false);
		}
		
		openMenu = false;
	}

	public void ShowDetails()
	{
		// Both panels are hidden first so that exactly one is shown after the cooldown check.
		QuestCooldown.SetActive(false);
		ActiveQuest.SetActive(false);
		string text;
		
		if(MiniQuests.SP.MiniQuest.Cooldown > 0)
		{
			QuestCooldown.SetActive(true);
			
			CooldownTime.text = TimeAddon.ConvertSecondsToTimeString((int)MiniQuests.SP.MiniQuest.Cooldown, TimeAddon.TimeFormatOptions.MinutesSeconds);
			SkipCooldownCost.text = MiniQuests.SP.MiniQuest.SkipCooldownCosts.ToString("n0", Player.SP.Culture_Info);
		}
		else
		{
			ActiveQuest.SetActive(true);
			
			// The translation key is built from the task type's numeric enum value, e.g. a type
			// with value 3 gives "QUEST_TASK_3".
			text = Translation.SP.GetTranslation("QUEST_TASK_"+(int)MiniQuests.SP.MiniQuest.Task.Type);

			switch(MiniQuests.SP.MiniQuest.Task.Type)
			{
				case StoryQuests.QuestTaskType.collectResource:
				case StoryQuests.QuestTaskType.collectProduct:
					TaskIcon.spriteName = "ressourceIcon_"+MiniQuests.SP.MiniQuest.Task.Id;
					break;
				case StoryQuests.QuestTaskType.produceSpells:
					TaskIcon.spriteName = "Spells";
					break;
				case StoryQuests.QuestTaskType.produceUnits:
					TaskIcon.spriteName = "icn_soldat";
					// Only unit tasks fill a placeholder, replacing ##Unit## with the translated
					// name of the unit with the task Id.
					text = text.Replace("##Unit##", Translation.SP.GetTranslation("UNIT_"+MiniQuests.SP.MiniQuest.Task.Id));
					break;
				case StoryQuests.QuestTaskType.visitFriends:
					TaskIcon.spriteName = "icn_menu_kontakte";
					break;
				case StoryQuests.QuestTaskType.finishBattles:
					TaskIcon.spriteName = "icon_einheiten";
					break;
				case StoryQuests.QuestTaskType.winBattles:
					TaskIcon.spriteName = "icn_schaden";
					break;
				case StoryQuests.QuestTaskType.winBattleFully:
					TaskIcon.spriteName = "icon_damage_special";
					break;
				case StoryQuests.QuestTaskType.collectLeaguePoints:
					TaskIcon.spriteName = "icn_ligapunkte";
					break;
			}
			TaskDescription.text = text;
			TaskAmount.text = "x"+MiniQuests.SP.MiniQuest.Task.Amount.ToString("n0", Player.SP.Culture_Info);
			// Progress is the fraction done, e.g. CurrentAmount 3 and Amount 10 give 0.3.
			Progress.value = (float)MiniQuests.SP.MiniQuest.Task.CurrentAmount / (float)MiniQuests.SP.MiniQuest.Task.Amount;
			ProgressValue.text = MiniQuests.SP.MiniQuest.Task.CurrentAmount.ToString("n0", Player.SP.Culture_Info)+" / "+MiniQuests.SP.MiniQuest.Task.Amount.ToString("n0", Player.SP.Culture_Info);

			int i;
			// Old reward objects are destroyed before new ones are made, so a refresh replaces the
			// icons instead of adding to them.
			for(i=0; i < rewardItems.Count; i++)
			{
				Destroy(rewardItems[i]);
			}
			rewardItems.Clear();

			// The layout array is sized to the reward count before any SetReward call, because
			// SetReward writes into it by index.
			RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements = new Transform[MiniQuests.SP.MiniQuest.Rewards.Count];
			
			for(i=0; i < MiniQuests.SP.MiniQuest.Rewards.Count; i++)
			{
				switch(MiniQuests.SP.MiniQuest.Rewards[i].Type)
				{
					case StoryQuests.QuestRewardType.resource:
					case StoryQuests.QuestRewardType.product:
						SetReward(false, MiniQuests.SP.MiniQuest.Rewards[i].Amount, "ressourceIcon_"+MiniQuests.SP.MiniQuest.Rewards[i].Id);
						break;
					case StoryQuests.QuestRewardType.experience:
						SetReward(false, MiniQuests.SP.MiniQuest.Rewards[i].Amount, "icon_star");
						break;
					case StoryQuests.QuestRewardType.premium:
						SetReward(false, MiniQuests.SP.MiniQuest.Rewards[i].Amount, "Icon_coin");
						break;
					case StoryQuests.QuestRewardType.spells:
						SetReward(true, MiniQuests.SP.MiniQuest.Rewards[i].Amount, "Spell_"+MiniQuests.SP.MiniQuest.Rewards[i].Id);
						break;
					case StoryQuests.QuestRewardType.units:
						SetReward(true, MiniQuests.SP.MiniQuest.Rewards[i].Amount, "Unit_"+MiniQuests.SP.MiniQuest.Rewards[i].Id);
						break;
				}
			}
			
			// Positions the new reward objects once all of them are in place.
			RewardsGrid.GetComponent<DynamicLayoutCenter>().Reposition();
		}
	}

	private void Awake()
	{
		if(SP == null)
		{
			SP = this;
		}
	}
	
	/// <summary>
	/// Creates one reward icon under RewardsGrid and records it in rewardItems and in the layout's
	/// Elements slot at the same index.
	/// </summary>
	private void SetReward(bool isUnit, int costs, string icon)
	{	
		GameObject itemObject = Instantiate(RewardItem,new Vector3(0,0,0),new Quaternion(0,0,0,0)) as GameObject;
		// Local scale and position are reset after reparenting so each icon sits at the grid's
		// origin at unit scale, ready for Reposition.
		itemObject.transform.parent = RewardsGrid;
		itemObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		itemObject.transform.localPosition = new Vector3(0,0,0);
		itemObject.GetComponent<QuestRewards>().SetResourceData(isUnit, costs, icon);
		
		// Named by the count before it is added, so icons are reward_0, reward_1 and so on, in the
		// same order as Rewards.
		itemObject.name = "reward_"+rewardItems.Count;
		rewardItems.Add(itemObject);
		RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements[rewardItems.Count - 1] = itemObject.transform;
	}

	/// <summary>
	/// Refreshes the countdown and skip cost every frame, only while the miniQuests menu is open
	/// and a cooldown is running.
	/// </summary>
	private void Update()
	{
		if(MenuController.SP.GetState() != MenuController.MenuStates.miniQuests)
		{
			return;
		}
		
		if(MiniQuests.SP.MiniQuest.Cooldown > 0)
		{
			CooldownTime.text = TimeAddon.ConvertSecondsToTimeString((int)MiniQuests.SP.MiniQuest.Cooldown, TimeAddon.TimeFormatOptions.MinutesSeconds);
			SkipCooldownCost.text = MiniQuests.SP.MiniQuest.SkipCooldownCosts.ToString("n0", Player.SP.Culture_Info);
		}
	}
}
