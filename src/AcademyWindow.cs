/*
 * Runs an academy upgrade screen for one building, whose id is kept in actualBuildingID. Init
 * stores that id, clears the selection and requests the building's upgrades over the network.
 * SetTab marks a tab and rebuilds the view through UpdateInfo. That view is either the running
 * upgrade, with a 30-segment progress bar and a countdown, or a scrollable grid of upgrade buttons
 * filtered by tab; clicking a button goes through SetUnitID and SetCurrentUpgrade to fill the
 * details panel. Start and skip actions check levels, resources or coins before sending a request,
 * and otherwise show a popup. Update refreshes the countdown or steps the scroll animation each
 * frame, and locks scrolling while any popup is open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

/// <summary>
/// Academy window.
/// </summary>
public class AcademyWindow : MonoBehaviour
{
	/// <summary>
	/// Shared instance used by other windows; assigned by SetInstance, where the first caller wins.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static AcademyWindow SP;

	/// <summary>
	/// Prefab instantiated anew in every UpdateInfo that lists upgrades; its instance must carry
	/// UIWrapContent and UICenterOnChild, because both are fetched from it.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject AvailableUpgradeGrid;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ContentObject;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject CurrentUpgrade;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel CurrentUpgradeInfo;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Details;

	/// <summary>
	/// Parent of the item grid. Scrolling moves its localPosition and its UIPanel clipOffset by the
	/// same amount in opposite directions, so the clip window follows the content.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public Transform EnemyScrollview;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject InfoDetail;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel InstantUpgradePrice;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject NonUpgradeBTN;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel NonUpgradeBTNText;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject NoUpgradeAvailible;

	/// <summary>
	/// Prefab for one progress-bar segment; it needs a UISprite, because its sprite name is
	/// switched to show progress.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ProgressUnit;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ResearchButton;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UIGrid RessourceGrid;

	/// <summary>
	/// Prefab for one resource cost row; it needs a ResourceChildren component, which receives the
	/// resource data.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject RessourcePrefab;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject StartUpgrade;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite TabAirfield;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite TabBaracks;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite TabShootingRange;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite TabSpells;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite TabWeaponry;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject TimeAni;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UIGrid TimeGrid;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject UpgradeBTN;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel UpgradeBTNText;

	/// <summary>
	/// Prefab for one upgrade button; it needs an UpgradeChildren component for its data, lock
	/// state and slot background.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject UpgradeButtonPrefab;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel UpgradeLevel;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel UpgradeProgressTime;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel UpgradeTime;

	/// <summary>
	/// Key into Building.SP.SectorBuildings and Academy.SP.GetAcedemyInfo; set by Init and
	/// OpenSkipCurrentEducation, and read by every request this window sends.
	/// </summary>
	private string actualBuildingID = string.Empty;

	/// <summary>
	/// Grid instance holding the current upgrade buttons; destroyed and rebuilt on every
	/// UpdateInfo.
	/// </summary>
	private GameObject itemGrid;

	/// <summary>
	/// Distance scrolled so far in the current step animation; reset to 0 once it reaches 200.
	/// </summary>
	private float jumpWidth = 0;

	/// <summary>
	/// Pool of resource rows, kept across selections; index i shows NextUpgrade.Resources[i].
	/// </summary>
	private List<GameObject> resources = new List<GameObject>();

	/// <summary>
	/// Seconds gathered since the last 20-unit scroll step.
	/// </summary>
	private float scrollTime = 0;

	private bool startBack = false;

	private bool startForward = false;

	/// <summary>
	/// Tab filter from 0 to 4, used by UpdateInfo to choose which upgrades get buttons.
	/// </summary>
	private int tabId = 0;

	/// <summary>
	/// The 30 progress segments created for a running upgrade, in display order.
	/// </summary>
	private List<GameObject> timeUnits = new List<GameObject>();

	/// <summary>
	/// Index into Academy.SP.TimeEvents for this building's event; it keeps its old value when no
	/// event matches.
	/// </summary>
	private int timeIndex;

	private string message = string.Empty;

	/// <summary>
	/// Seconds left until the running event's EndTime.
	/// </summary>
	private float time = 0;

	/// <summary>
	/// Id of the selected or running upgrade; empty means nothing is selected.
	/// </summary>
	private string upgrade = string.Empty;

	private List<GameObject> upgradeButtons = new List<GameObject>();

	/// <summary>
	/// Needs itemGrid to exist, so it only works after UpdateInfo has built the button grid.
	/// </summary>
	public void CenterItem(Transform item)
	{
		itemGrid.GetComponent<UICenterOnChild>().CenterOn(item);
	}

	public int GetTabId()
	{
		return this.tabId;
	}

	/// <summary>
	/// Content stays hidden until the next SetTab call shows it, and the tab resets to the first
	/// one.
	/// </summary>
	public void Init(string buildingID)
	{
		this.upgrade = string.Empty;
		this.ContentObject.SetActive(false);
		this.actualBuildingID = buildingID;

		this.tabId = 0;

		NetworkFunctionsAcademy.SP.GetUpgradesRequest(this.actualBuildingID);
	}

	/// <summary>
	/// The skip price comes from the first running production upgrade. The OK button calls
	/// SkipUpgrade by its name as a string, so renaming that method breaks this popup.
	/// </summary>
	public void OnClickConfirmSkipUpgrade()
	{
		PopupManager.NewPopup(Translation.SP.GetTranslation("UPGRADE_SKIP_CONFIRM"), Translation.SP.GetTranslation("UPGRADE_SKIP_CONFIRM_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "SkipUpgrade"), Academy.SP.GetAcedemyInfo(this.actualBuildingID).ProductionUpgrades[0].SkipCosts);
	}

	public void OnClickOpenDetails()
	{
		UpgradeDetail.SP.SetDetail(this.upgrade);
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.academyDetails);
	}

	/// <summary>
	/// Clicks are ignored while either scroll animation is running, so each accepted click moves
	/// exactly one 200-unit step.
	/// </summary>
	public void OnClickScrollBack()
	{
		if (!this.startBack && !this.startForward)
		{
			this.startBack = true;
		}
	}

	public void OnClickScrollForward()
	{
		if (!this.startBack && !this.startForward)
		{
			this.startForward = true;
		}
	}

	/// <summary>
	/// Checks run in order and stop at the first failure: a pending network request, then the
	/// building level against RequiredAcademyUpgrade, then the player level against RequiredLevel,
	/// then resources. Each failure shows a popup with an error sound.
	/// </summary>
	public void OnClickStartUpgrade()
	{
		if (!NetworkController.SP.RequestInProgress)
		{
			if (Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.RequiredAcademyUpgrade > Building.SP.SectorBuildings[this.actualBuildingID].Level)
			{
				this.message = Translation.SP.GetTranslation("ERROR_CODE_96");
				// The ##Level## placeholder in the translated text takes the building level needed
				// for the next step.
				this.message = this.message.Replace("##Level##", Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.RequiredAcademyUpgrade.ToString());
				PopupManager.NewPopup(this.message, Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
				SoundController.SP.PlaySound(SoundController.Clips.Error);
			}
			else if (Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.RequiredLevel > Player.SP.CurrentPlayerData.PlayerLevel.Level)
			{
				this.message = Translation.SP.GetTranslation("ERROR_CODE_88");
				this.message = this.message.Replace("##Level##", Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.RequiredLevel.ToString());
				PopupManager.NewPopup(this.message, Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
				SoundController.SP.PlaySound(SoundController.Clips.Error);
			}
			else
			{
				ResourceCheck.ResourceCheckData resourceCheckData = ResourceCheck.SP.CheckResources(0, Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.Resources);

				if (!resourceCheckData.ResourceCheckFailed)
				{
					// The false flag marks a normal start; StartUpgradeWithCoins sends the same
					// request with true.
					NetworkFunctionsAcademy.SP.StartProductionRequest(this.actualBuildingID, Academy.SP.AcademyUpgrades[this.upgrade].ID, false);
				}
				else if (resourceCheckData.PopUpInfo.ContainsKey(GameResources.RessourceTyp.coins))
				{
					this.message = Translation.SP.GetTranslation("ERROR_CODE_87");
					// The missing coin amount is formatted with the player's culture and no
					// decimals, for example 1234 becomes "1,234 COINS" under an English culture.
					this.message = this.message.Replace("##Currency##", resourceCheckData.PopUpInfo[GameResources.RessourceTyp.coins].ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));
					PopupManager.NewPopup(this.message, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
					SoundController.SP.PlaySound(SoundController.Clips.Error);
				}
				else
				{
					// The buy screen is told it was opened for an academy upgrade, and gets the
					// locked resource price of the next step.
					BuyResourcePopUp.SP.Init(resourceCheckData.PopUpInfo, Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.PriceResourcesLocked, BuyResourcePopUp.ActionStates.academyUpgrade);
					MenuController.SP.SwitchMenuState(MenuController.MenuStates.buyResource);
				}
			}
		}
	}

	public void OpenPayment()
	{
		PaymentWindow.SP.Init();
	}

	/// <summary>
	/// Lets other screens start a skip for any building. It overwrites actualBuildingID, so later
	/// actions in this window also target that building.
	/// </summary>
	public void OpenSkipCurrentEducation(string id)
	{
		this.actualBuildingID = id;

		PopupManager.NewPopup(Translation.SP.GetTranslation("UPGRADE_SKIP_BY_BUILDING_UPGRADE_CONFIRM"), Translation.SP.GetTranslation("UPGRADE_SKIP_CONFIRM_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "SkipUpgrade"), Academy.SP.GetAcedemyInfo(this.actualBuildingID).ProductionUpgrades[0].SkipCosts);
	}

	/// <summary>
	/// Positive offsets move the content right and the clip window left by the same amount, so
	/// earlier items come into view.
	/// </summary>
	public void ScrollBack(float offset)
	{
		this.EnemyScrollview.localPosition = new Vector3(this.EnemyScrollview.localPosition.x + offset, this.EnemyScrollview.localPosition.y, this.EnemyScrollview.localPosition.z);
		this.EnemyScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(this.EnemyScrollview.GetComponent<UIPanel>().clipOffset.x - offset, this.EnemyScrollview.GetComponent<UIPanel>().clipOffset.y);
	}

	public void SetInstance()
	{
		if (AcademyWindow.SP == null)
		{
			AcademyWindow.SP = this;
		}
	}

	/// <summary>
	/// Tab ids in order: 0 barracks, 1 shooting range, 2 airfield, 3 weaponry, 4 spells. Other ids
	/// leave the tab sprites unchanged and still rebuild the view, which then shows no buttons.
	/// </summary>
	public void SetTab(int id)
	{
		this.tabId = id;

		switch (this.tabId)
		{
			case 0:
				this.TabBaracks.spriteName = "tab_s";
				this.TabShootingRange.spriteName = "tab_n";
				this.TabAirfield.spriteName = "tab_n";
				this.TabWeaponry.spriteName = "tab_n";
				this.TabSpells.spriteName = "tab_n";
				break;
			case 1:
				this.TabBaracks.spriteName = "tab_n";
				this.TabShootingRange.spriteName = "tab_s";
				this.TabAirfield.spriteName = "tab_n";
				this.TabWeaponry.spriteName = "tab_n";
				this.TabSpells.spriteName = "tab_n";
				break;
			case 2:
				this.TabBaracks.spriteName = "tab_n";
				this.TabShootingRange.spriteName = "tab_n";
				this.TabAirfield.spriteName = "tab_s";
				this.TabWeaponry.spriteName = "tab_n";
				this.TabSpells.spriteName = "tab_n";
				break;
			case 3:
				this.TabBaracks.spriteName = "tab_n";
				this.TabShootingRange.spriteName = "tab_n";
				this.TabAirfield.spriteName = "tab_n";
				this.TabWeaponry.spriteName = "tab_s";
				this.TabSpells.spriteName = "tab_n";
				break;
			case 4:
				this.TabBaracks.spriteName = "tab_n";
				this.TabShootingRange.spriteName = "tab_n";
				this.TabAirfield.spriteName = "tab_n";
				this.TabWeaponry.spriteName = "tab_n";
				this.TabSpells.spriteName = "tab_s";
				break;
		}

		// The selection is cleared before the rebuild, so no details from the old tab remain.
		this.upgrade = string.Empty;
		UpdateInfo();

		// Only the first SetTab after Init takes this branch: it hides the loader and shows the
		// content that Init hid.
		if (this.ContentObject.activeSelf == false)
		{
			BuildingOverviewWindow.SP.LoaderBG.SetActive(false);
			this.ContentObject.SetActive(true);
		}
	}

	/// <summary>
	/// Choosing the already selected id does nothing. Otherwise every button is reset to its locked
	/// or normal background, and the chosen one is highlighted unless it is locked. The id is
	/// stored even for a locked button, so its details still appear.
	/// </summary>
	public void SetUnitID(string upgradeId, GameObject box)
	{
		if (!this.upgrade.Equals(upgradeId))
		{
			this.upgrade = upgradeId;

			for (var j = 0; j < this.upgradeButtons.Count; j++)
			{
				if (this.upgradeButtons[j].GetComponent<UpgradeChildren>().IsLocked())
				{
					this.upgradeButtons[j].GetComponent<UpgradeChildren>().SlotBG.spriteName = "Karte_i";
				}
				else
				{
					this.upgradeButtons[j].GetComponent<UpgradeChildren>().SlotBG.spriteName = "Karte_n";
				}
			}

			if (!box.GetComponent<UpgradeChildren>().IsLocked())
			{
				box.GetComponent<UpgradeChildren>().SlotBG.spriteName = "Karte_s";
			}

			SetCurrentUpgrade();
		}
	}

	/// <summary>
	/// Compares local coins with the skip price before sending the finish request. For example,
	/// with 50 coins and a price of 80, no request is sent and the popup offers payment for "80
	/// COINS".
	/// </summary>
	public void SkipUpgrade()
	{
		if (!NetworkController.SP.RequestInProgress)
		{
			if (Player.SP.CurrentPlayerData.Coins >= Academy.SP.GetAcedemyInfo(this.actualBuildingID).ProductionUpgrades[0].SkipCosts)
			{
				NetworkFunctionsAcademy.SP.FinishProductionRequest(this.actualBuildingID, Academy.SP.GetAcedemyInfo(this.actualBuildingID).ProductionUpgrades[0].Ident);
			}
			else
			{
				this.message = Translation.SP.GetTranslation("ERROR_CODE_87");
				this.message = this.message.Replace("##Currency##", Academy.SP.GetAcedemyInfo(this.actualBuildingID).ProductionUpgrades[0].SkipCosts.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));
				PopupManager.NewPopup(this.message, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
				SoundController.SP.PlaySound(SoundController.Clips.Error);
			}
		}
	}

	/// <summary>
	/// Sends no checks of its own; the true flag asks the server to start the upgrade using coins.
	/// </summary>
	public void StartUpgradeWithCoins()
	{
		NetworkFunctionsAcademy.SP.StartProductionRequest(this.actualBuildingID, Academy.SP.AcademyUpgrades[this.upgrade].ID, true);
	}

	/// <summary>
	/// Rebuilds the whole view from Academy.SP. Old buttons and the old grid are destroyed, and
	/// then either the running-upgrade panel or a fresh button grid is built.
	/// </summary>
	public void UpdateInfo()
	{
		// Finds this building's time event; later indexing into TimeEvents depends on timeIndex
		// set here.
		for (var i = 0; i < Academy.SP.TimeEvents.Count; i++)
		{
			if (Academy.SP.TimeEvents[i].ObjectReference == this.actualBuildingID)
			{
				this.timeIndex = i;
				break;
			}
		}
		if (this.upgradeButtons.Count > 0)
		{
			this.upgradeButtons.ForEach(delegate(GameObject obj)
			{
				Destroy(obj);
			});
			this.upgradeButtons.Clear();
		}
		Destroy(this.itemGrid);

		// Resets the scroll position to the origin; a failure is only logged, so the rebuild goes
		// on.
		try
		{
			this.EnemyScrollview.localPosition = new Vector3();
			this.EnemyScrollview.GetComponent<UIPanel>().clipOffset = new Vector2();
		}
		catch (Exception e)
		{
			Debug.LogWarning(e);
		}

		// Stops any running bar animation so that it restarts cleanly below.
		if (this.TimeAni.activeSelf)
		{
			this.TimeAni.GetComponent<ProgressBar>().DeactivateAnimation();
		}

		// A running production upgrade takes the whole view; no buttons are built in this branch.
		if (Academy.SP.GetAcedemyInfo(this.actualBuildingID).ProductionUpgrades.Count > 0)
		{
			this.StartUpgrade.SetActive(false);
			this.CurrentUpgrade.SetActive(true);
			this.ResearchButton.SetActive(false);

			if (!this.TimeAni.activeSelf)
			{
				this.TimeAni.GetComponent<ProgressBar>().ActivateAnimation();
			}

			this.InstantUpgradePrice.text = Academy.SP.GetAcedemyInfo(this.actualBuildingID).ProductionUpgrades[0].SkipCosts.ToString();
			// The running upgrade becomes the current id, so the detail screen opens on it.
			this.upgrade = Academy.SP.GetAcedemyInfo(this.actualBuildingID).ProductionUpgrades[0].UpgradeID;
			this.time = (float)(Academy.SP.TimeEvents[this.timeIndex].EndTime - TimerController.GetTimestamp());
			this.UpgradeProgressTime.text = TimeAddon.ConvertSecondsToTimeString(Mathf.FloorToInt(this.time), TimeAddon.TimeFormatOptions.HoursMinutesSeconds);

			// Old segments are destroyed here, and the list is cleared after the info text is set.
			for (var i = 0; i < this.timeUnits.Count; i++)
			{
				Destroy(this.timeUnits[i]);
			}
			this.message = Translation.SP.GetTranslation("FIGHTING_UPGRADE_INFO");
			this.message = this.message.Replace("##Upgrade##", Academy.SP.AcademyUpgrades[Academy.SP.GetAcedemyInfo(this.actualBuildingID).ProductionUpgrades[0].UpgradeID].Name);
			// The text names the step being researched, which is the current step plus one.
			this.message = this.message.Replace("##Level##", (Academy.SP.AcademyUpgrades[Academy.SP.GetAcedemyInfo(this.actualBuildingID).ProductionUpgrades[0].UpgradeID].CurrentValues.Step + 1).ToString());
			this.CurrentUpgradeInfo.text = this.message;
			this.timeUnits.Clear();

			// Always 30 segments, so each one stands for 0.03 of the total duration.
			for (var i = 0; i < 30; i++)
			{
				GameObject obj = Instantiate(this.ProgressUnit, new Vector3(), new Quaternion()) as GameObject;
				obj.transform.parent = this.TimeGrid.transform;
				obj.transform.localScale = new Vector3(1, 1, 1);
				obj.transform.localPosition = new Vector3();
				obj.name = "time_" + this.timeUnits.Count;
				this.timeUnits.Add(obj);
			}

			this.TimeGrid.GetComponent<UIGrid>().repositionNow = true;

			// Fraction of the duration that has passed. For example, start 1000, end 1600 and now
			// 1300 give 300 / 600 = 0.5.
			float timespan = (float)(TimerController.GetTimestamp() - Academy.SP.TimeEvents[this.timeIndex].StartTime) / (float)(Academy.SP.TimeEvents[this.timeIndex].EndTime - Academy.SP.TimeEvents[this.timeIndex].StartTime);

			for (var i = 0; i < this.timeUnits.Count; i++)
			{
				// A segment is lit while its index is below timespan / 0.03. At 0.5 that bound is
				// 16.67, so segments 0 to 16 (17 of 30) are lit.
				if (i < timespan / 0.03f)
				{
					this.timeUnits[i].GetComponent<UISprite>().spriteName = "zeit_a";
				}
				else
				{
					this.timeUnits[i].GetComponent<UISprite>().spriteName = "zeit_i";
				}
			}
		}
		else
		{
			// Without a running upgrade, a new grid is placed under the scroll view to hold this
			// tab's buttons.
			this.itemGrid = Instantiate(this.AvailableUpgradeGrid, new Vector3(), new Quaternion()) as GameObject;
			this.itemGrid.transform.parent = this.EnemyScrollview;
			this.itemGrid.transform.localScale = new Vector3(1, 1, 1);
			this.itemGrid.transform.localPosition = new Vector3();
			this.itemGrid.name = "ItemGrid";

			this.upgrade = string.Empty;

			this.StartUpgrade.SetActive(true);
			this.CurrentUpgrade.SetActive(false);
			this.ResearchButton.SetActive(true);
			this.NonUpgradeBTN.SetActive(false);
			this.UpgradeBTN.SetActive(false);

			// lowestId tracks the button with the smallest RequiredAcademyUpgrade; ties keep the
			// first one. Starting at 1000 means items needing 1000 or more are never chosen.
			int lowestId = -1;
			int lowestRequiredUpgrade = 1000;

			var count = 0;

			// The tab picks upgrades by type and model: tab 0 unit models 1–4, tab 1 models 5–8,
			// tab 2 models 13–16, tab 3 models 9–12, and tab 4 all spell upgrades.
			foreach (KeyValuePair<string, Academy.AcademyData> item in Academy.SP.AcademyUpgrades)
			{
				switch (this.tabId)
				{
					case 0:
						if (item.Value.Type == Academy.UpgradeTypes.unit)
						{
							if (item.Value.Model == 1 || item.Value.Model == 2 || item.Value.Model == 3 || item.Value.Model == 4)
							{
								this.SetUpgrade(item.Value);

								if (item.Value.NextUpgrade.RequiredAcademyUpgrade < lowestRequiredUpgrade)
								{
									lowestId = count;
									lowestRequiredUpgrade = item.Value.NextUpgrade.RequiredAcademyUpgrade;
								}
								count++;
							}
						}
						break;
					case 1:
						if (item.Value.Type == Academy.UpgradeTypes.unit)
						{
							if (item.Value.Model == 5 || item.Value.Model == 6 || item.Value.Model == 7 || item.Value.Model == 8)
							{
								this.SetUpgrade(item.Value);

								if (item.Value.NextUpgrade.RequiredAcademyUpgrade < lowestRequiredUpgrade)
								{
									lowestId = count;
									lowestRequiredUpgrade = item.Value.NextUpgrade.RequiredAcademyUpgrade;
								}
								count++;
							}
						}
						break;
					case 2:
						if (item.Value.Type == Academy.UpgradeTypes.unit)
						{
							if (item.Value.Model == 13 || item.Value.Model == 14 || item.Value.Model == 15 || item.Value.Model == 16)
							{
								this.SetUpgrade(item.Value);

								if (item.Value.NextUpgrade.RequiredAcademyUpgrade < lowestRequiredUpgrade)
								{
									lowestId = count;
									lowestRequiredUpgrade = item.Value.NextUpgrade.RequiredAcademyUpgrade;
								}
								count++;
							}
						}
						break;
					case 3:
						if (item.Value.Type == Academy.UpgradeTypes.unit)
						{
							if (item.Value.Model == 9 || item.Value.Model == 10 || item.Value.Model == 11 || item.Value.Model == 12)
							{
								this.SetUpgrade(item.Value);

								if (item.Value.NextUpgrade.RequiredAcademyUpgrade < lowestRequiredUpgrade)
								{
									lowestId = count;
									lowestRequiredUpgrade = item.Value.NextUpgrade.RequiredAcademyUpgrade;
								}
								count++;
							}
						}
						break;
					case 4:
						if (item.Value.Type == Academy.UpgradeTypes.spells)
						{
							this.SetUpgrade(item.Value);

							if (item.Value.NextUpgrade.RequiredAcademyUpgrade < lowestRequiredUpgrade)
							{
								lowestId = count;
								lowestRequiredUpgrade = item.Value.NextUpgrade.RequiredAcademyUpgrade;
							}
						}
						break;
				}
			}

			// Lays out the new buttons in the wrap content before their positions are read below.
			this.itemGrid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();

			// The bounds check matters because SetUpgrade adds no button when the building is
			// unknown. In that case lowestId may not index a real button.
			if (lowestId > -1 && lowestId < this.upgradeButtons.Count)
			{
				try
				{
					// Scrolls so the chosen button sits at the origin: the content moves by minus
					// its x and the clip offset by plus its x.
					this.EnemyScrollview.localPosition = new Vector3((this.upgradeButtons[lowestId].transform.localPosition.x * -1), this.EnemyScrollview.localPosition.y, this.EnemyScrollview.localPosition.z);
					this.EnemyScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(this.upgradeButtons[lowestId].transform.localPosition.x, this.EnemyScrollview.GetComponent<UIPanel>().clipOffset.y);
				}
				catch (Exception e)
				{
					Debug.LogWarning(e);
				}
			}
		}
	}

	/// <summary>
	/// The mirror of ScrollBack: content moves left and the clip right, so later items come into
	/// view.
	/// </summary>
	private void ScrollForward(float offset)
	{
		this.EnemyScrollview.localPosition = new Vector3(this.EnemyScrollview.localPosition.x - offset, this.EnemyScrollview.localPosition.y, this.EnemyScrollview.localPosition.z);
		this.EnemyScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(this.EnemyScrollview.GetComponent<UIPanel>().clipOffset.x + offset, this.EnemyScrollview.GetComponent<UIPanel>().clipOffset.y);
	}

	/// <summary>
	/// Fills the details panel for the id in upgrade. An empty or unknown id shows the "no upgrade"
	/// panel instead.
	/// </summary>
	private void SetCurrentUpgrade()
	{
		for (var i = 0; i < Academy.SP.TimeEvents.Count; i++)
		{
			if (Academy.SP.TimeEvents[i].ObjectReference == this.actualBuildingID)
			{
				this.timeIndex = i;
				break;
			}
		}
		if (this.upgrade.Length > 0 && Academy.SP.AcademyUpgrades.ContainsKey(this.upgrade))
		{
			this.NoUpgradeAvailible.SetActive(false);
			this.Details.SetActive(true);

			// A next step with at least one resource cost is treated as available. With no costs,
			// SetUpgrade also marks the item as max level, and only a plain "RESEARCH" button is
			// shown here.
			if (Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.Resources.Count > 0)
			{
				this.UpgradeLevel.gameObject.transform.parent.gameObject.SetActive(true);
				this.UpgradeTime.gameObject.transform.parent.gameObject.SetActive(true);

				// The level label shows the current step, while the buttons name step + 1. For
				// example, step 2 gives "RESEARCH: 3. STEP".
				this.UpgradeLevel.text = Academy.SP.AcademyUpgrades[this.upgrade].CurrentValues.Step.ToString();
				this.UpgradeTime.text = TimeAddon.ConvertSecondsToTimeString(Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.ProductionTime, TimeAddon.TimeFormatOptions.HoursMinutesSeconds);

				// Resource rows are created once and then reused by index for later selections.
				// Missing rows are added and unused rows are hidden.
				if (this.resources.Count == 0)
				{
					for (var i = 0; i < Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.Resources.Count; i++)
					{
						this.SetResource(Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.Resources[i].Resource, Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.Resources[i].Amount, "ressourceIcon_" + (int)Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.Resources[i].Resource);
					}
				}
				else
				{
					for (var i = 0; i < Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.Resources.Count; i++)
					{
						if (i >= this.resources.Count)
						{
							this.SetResource(Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.Resources[i].Resource, Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.Resources[i].Amount, "ressourceIcon_" + (int)Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.Resources[i].Resource);
						}
						else
						{
							this.resources[i].SetActive(true);
							this.resources[i].GetComponent<ResourceChildren>().SetResourceData(Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.Resources[i].Resource, Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.Resources[i].Amount, "ressourceIcon_" + (int)Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.Resources[i].Resource);
						}
					}

					// Rows past the current cost count are hidden. For example, with 4 rows and 2
					// costs, rows 2 and 3 are hidden.
					for (var i = Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.Resources.Count; i < this.resources.Count; i++)
					{
						this.resources[i].SetActive(false);
					}
				}

				this.RessourceGrid.repositionNow = true;

				// When the building is below the required academy level, the non-upgrade button is
				// shown in place of the real one.
				if (Academy.SP.AcademyUpgrades[this.upgrade].NextUpgrade.RequiredAcademyUpgrade > Building.SP.SectorBuildings[this.actualBuildingID].Level)
				{
					this.NonUpgradeBTNText.text = Translation.SP.GetTranslation("RESEARCH") + ": " + (Academy.SP.AcademyUpgrades[this.upgrade].CurrentValues.Step + 1) + ". " + Translation.SP.GetTranslation("STEP");
					this.NonUpgradeBTN.SetActive(true);
					this.UpgradeBTN.SetActive(false);
				}
				else
				{
					this.UpgradeBTNText.text = Translation.SP.GetTranslation("RESEARCH") + ": " + (Academy.SP.AcademyUpgrades[this.upgrade].CurrentValues.Step + 1) + ". " + Translation.SP.GetTranslation("STEP");
					this.NonUpgradeBTN.SetActive(false);
					this.UpgradeBTN.SetActive(true);
				}				
			}
			else
			{
				this.UpgradeLevel.gameObject.transform.parent.gameObject.SetActive(false);
				this.UpgradeTime.gameObject.transform.parent.gameObject.SetActive(false);

				this.NonUpgradeBTNText.text = Translation.SP.GetTranslation("RESEARCH");
				this.NonUpgradeBTN.SetActive(true);
				this.UpgradeBTN.SetActive(false);
			}
		}
		else
		{
			this.NoUpgradeAvailible.SetActive(true);
			this.Details.SetActive(false);
		}
	}

	/// <summary>
	/// Appends a new row, named by its index, so the list order matches the order of
	/// NextUpgrade.Resources.
	/// </summary>
	private void SetResource(GameResources.RessourceTyp id, int amount, string icon)
	{
		GameObject res = Instantiate(this.RessourcePrefab, new Vector3(), new Quaternion()) as GameObject;
		res.transform.parent = this.RessourceGrid.transform;
		res.transform.localScale = new Vector3(1, 1, 1);
		res.GetComponent<ResourceChildren>().SetResourceData(id, amount, icon);
		res.name = "ressource_" + this.resources.Count;
		this.resources.Add(res);
	}

	/// <summary>
	/// Adds nothing when the building id is not in SectorBuildings. An item with no next-step
	/// resources is passed as max level.
	/// </summary>
	private void SetUpgrade(Academy.AcademyData upgradeItem)
	{
		if (Building.SP.SectorBuildings.ContainsKey(this.actualBuildingID))
		{
			GameObject box = Instantiate(this.UpgradeButtonPrefab, new Vector3(), new Quaternion()) as GameObject;
			box.transform.parent = this.itemGrid.transform;
			box.transform.localScale = new Vector3(1, 1, 1);
			box.transform.localPosition = new Vector3();
			var hasMaxLevel = false;

			if (upgradeItem.NextUpgrade.Resources.Count == 0)
			{
				hasMaxLevel = true;
			}

			// Each button gets the grid's world position along with the building's level and name,
			// which it uses for its own display.
			box.GetComponent<UpgradeChildren>().SetUpgradeData(upgradeItem.Name, upgradeItem.Model, upgradeItem.ID, upgradeItem.NextUpgrade.RequiredAcademyUpgrade, Building.SP.SectorBuildings[this.actualBuildingID].Level, Building.SP.SectorBuildings[this.actualBuildingID].Name, upgradeItem.CurrentValues.Step, upgradeItem.Type, this.itemGrid.transform.position, hasMaxLevel);
			this.upgradeButtons.Add(box);
		}
	}

	/// <summary>
	/// Runs every frame: the countdown and bar while an upgrade runs, otherwise the scroll
	/// animation, and in both cases the popup scroll lock.
	/// </summary>
	private void Update()
	{
		// The timeIndex bound stops indexing past the event list if events were removed. The
		// scroll animation only runs when no production upgrade is active.
		if (Academy.SP.GetAcedemyInfo(this.actualBuildingID).ProductionUpgrades.Count > 0 && Academy.SP.TimeEvents.Count > this.timeIndex)
		{
			this.time = (float)(Academy.SP.TimeEvents[this.timeIndex].EndTime - TimerController.GetTimestamp());
			this.UpgradeProgressTime.text = TimeAddon.ConvertSecondsToTimeString(Mathf.FloorToInt(this.time), TimeAddon.TimeFormatOptions.HoursMinutesSeconds);

			// Same fraction as in UpdateInfo, so the bar keeps filling as time passes.
			float timespan = (float)(TimerController.GetTimestamp() - Academy.SP.TimeEvents[this.timeIndex].StartTime) / (float)(Academy.SP.TimeEvents[this.timeIndex].EndTime - Academy.SP.TimeEvents[this.timeIndex].StartTime);

			for (var i = 0; i < this.timeUnits.Count; i++)
			{
				if (i < timespan / 0.03f)
				{
					this.timeUnits[i].GetComponent<UISprite>().spriteName = "zeit_a";
				}
				else
				{
					this.timeUnits[i].GetComponent<UISprite>().spriteName = "zeit_i";
				}
			}
		}
		else
		{
			if (this.startBack)
			{
				// Each step moves 20 units once more than 0.01 seconds have built up, for 10 steps
				// per 200-unit jump. Resetting scrollTime to 0 drops the remainder, so at 60
				// frames per second it moves about one step per frame.
				if (this.jumpWidth < 200)
				{
					this.scrollTime += Time.deltaTime;
					if (this.scrollTime > 0.01f)
					{
						this.scrollTime = 0;
						this.jumpWidth += 20;
						this.ScrollBack(20);
					}
				}
				else
				{
					this.jumpWidth = 0;
					this.startBack = false;
				}
			}

			if (this.startForward)
			{
				if (this.jumpWidth < 200)
				{
					this.scrollTime += Time.deltaTime;
					if (this.scrollTime > 0.01f)
					{
						this.scrollTime = 0;
						this.jumpWidth += 20;
						this.ScrollForward(20);
					}
				}
				else
				{
					this.jumpWidth = 0;
					this.startForward = false;
				}
			}
		}
		// Turns off dragging in the scroll view while any popup is open, and turns it back on once
		// all popups close.
		if (PopupManager.Instance.ActivePopups.Count > 0)
		{
			if (this.EnemyScrollview.GetComponent<UIScrollView>().enabled)
			{
				this.EnemyScrollview.GetComponent<UIScrollView>().enabled = false;
			}
		}
		else
		{
			if (!this.EnemyScrollview.GetComponent<UIScrollView>().enabled)
			{
				this.EnemyScrollview.GetComponent<UIScrollView>().enabled = true;
			}
		}
	}
}
