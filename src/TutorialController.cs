/*
 * Runs a step-by-step tutorial driven by the step number in
 * Player.SP.CurrentPlayerData.Tutorial.TutorialStep. For the current step, BeginNextStep first
 * removes the previous pointer arrow. It then shows a translated hint through TutorialInfo and one
 * of MenuController's tutorial popups, moves the camera, opens menus and places a new arrow via
 * RepostionArrow. ChangeTutorialStep advances the tutorial: positive steps are saved through
 * NetworkFunctionsPlayer, finishing step 26 saves 100 and opens story quests, and zero or negative
 * steps count down locally and re-enter BeginNextStep at once. Other components report progress
 * through CheckSectorPins, CheckSoldierTraining and SetArrowSliderAnimation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using UnityEngine;
using LightForce;

public class TutorialController : MonoBehaviour
{
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static TutorialController SP;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public Transform DefaulArrowParent;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject TutorialArrow;
	
	/// <summary>
	/// Holds the last value passed to SetArrowSliderAnimation.
	/// </summary>
	public bool SliderAnimationState { get; set; }

	/// <summary>
	/// The most recently created arrow; creating a new one overwrites this field without destroying
	/// the old one.
	/// </summary>
	private GameObject arrow;

	/// <summary>
	/// Cached headquarters key for CenterCameraOnHQ; when empty, that method searches the sector
	/// buildings instead.
	/// </summary>
	private string headQuarterId = string.Empty;
	
    /// <summary>
    /// Sets up the scene for the current TutorialStep. Positive steps form the main sequence (1 to
    /// 26), and negative steps (-1 to -9) form a sub-sequence entered from step 0.
    /// </summary>
    public void BeginNextStep()
    {
        Debug.Log(Player.SP.CurrentPlayerData.Tutorial.TutorialStep);
		
		// Destroys the arrow left by the previous step, because the active branch of
		// RepostionArrow replaces the field without destroying the old arrow.
		this.RepostionArrow(false, this.transform);
		
		// Stays empty when no matching building is found, so the later ContainsKey checks on it
		// skip the camera and shader work.
		string buildingID = string.Empty;

		var tmpData = Player.SP.CurrentPlayerData;
		switch (tmpData.Tutorial.TutorialStep)
		{
			// Hides every tutorial popup, darkens the screen, clears the cached HQ key and
			// advances, which saves step 2.
			case 1:
				OpenPopUp(-1);
				MenuController.SP.TutorialScreenDarkener.SetActive(true);
				headQuarterId= string.Empty;
				this.ChangeTutorialStep();
				break;
			case 2:
				// The fight request is sent only when no fight is active, so running this step
				// again does not start a second fight against TutorialEnemy1's home sector.
				if (Fight.SP.FightInformation.Active == false)
                {
                    MenuController.SP.TutorialScreenDarkener.SetActive(true);
                    Fight.SP.SetUnits = false;
                    Fight.SP.StartFight = true;
                    NetworkFunctionsFightingUnits.SP.GetPVPSectorRequest(Player.SP.CurrentPlayerData.Tutorial.TutorialEnemy1.HomeSector);
                }
				string tutorialText2 = Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_2");
				// Puts the player's name in place of the ##Name## placeholder in the translated
				// hint.
				tutorialText2 = tutorialText2.Replace("##Name##", Player.SP.CurrentPlayerData.Name);
				TutorialInfo.SP.Init(tutorialText2, true);
				break;
			// Highlights the first building of type main in dictionary order and centres the
			// camera on it.
			case -1:
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_3"), true);
				OpenPopUp(0);
				foreach (KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
				{
					if (item.Value.Type == Building.BuildingTypes.main)
					{
						buildingID = item.Value.ID;
						break;
					}
				}
				if (Building.SP.SectorBuildings.ContainsKey(buildingID))
				{
					// Centres on the middle of the building footprint. For example, Position (10,
					// y, 4) and Size (4, y, 6) give (12, 0, 7).
					CameraController.Instance.CenterCamera(new Vector3(Building.SP.SectorBuildings[buildingID].Position.x + (Building.SP.SectorBuildings[buildingID].Size.x / 2f), 0, Building.SP.SectorBuildings[buildingID].Position.z + (Building.SP.SectorBuildings[buildingID].Size.z / 2f)));
					BuildingController.SP.SetPlacementShader(buildingID);
				}
				break;
			// Has no screen of its own: ChangeTutorialStep counts down to -3 and calls
			// BeginNextStep again straight away.
			case -2:
				this.ChangeTutorialStep();
				break;
			case -3:
				// Places the arrow over the landing grid, stops its animation, restores normal
				// building shaders and switches the unit HUD to card 9 before the hint is shown.
				this.RepostionArrow(true, FightingCharacterController.SP.UnitLandingPlace.GetComponent<SwitchShader>().TutorialGrid.transform, new Vector3(2.5f, 5f, 0), true);
				FightingCharacterController.SP.UnitLandingPlace.GetComponent<SwitchShader>().ChangetAnimationState(false);
				BuildingController.SP.SetNormalShader();
				UnitHUD.SP.SwitchToCard(9);
				foreach (KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
				{
					if (item.Value.Type == Building.BuildingTypes.main)
					{
						buildingID = item.Value.ID;
						break;
					}
				}
				if (Building.SP.SectorBuildings.ContainsKey(buildingID))
				{
					CameraController.Instance.CenterCamera(new Vector3(Building.SP.SectorBuildings[buildingID].Position.x + (Building.SP.SectorBuildings[buildingID].Size.x / 2f), 0, Building.SP.SectorBuildings[buildingID].Position.z + (Building.SP.SectorBuildings[buildingID].Size.z / 2f)));
				}
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_5"), false);
				OpenPopUp(0);
				break;
			// Uses a fixed camera point (25, 0, 0) instead of a building position.
			case -4:
				this.RepostionArrow(true, FightingCharacterController.SP.UnitLandingPlace.GetComponent<SwitchShader>().TutorialGrid.transform, new Vector3(2.5f, 5f, 0), true);
				UnitHUD.SP.SwitchToCard(2);
				CameraController.Instance.CenterCamera(new Vector3(25, 0, 0));
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_6"), false);
				OpenPopUp(0);
				break;
			case -5:
				this.RepostionArrow(true, FightingCharacterController.SP.UnitLandingPlace.GetComponent<SwitchShader>().TutorialGrid.transform, new Vector3(2.5f, 5f, 0), true);
				UnitHUD.SP.SwitchToCard(12);
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_7"), false);
				OpenPopUp(0);
				break;
			case -6:
				this.RepostionArrow(true, FightingCharacterController.SP.UnitLandingPlace.GetComponent<SwitchShader>().TutorialGrid.transform, new Vector3(2.5f, 5f, 0), true);
				UnitHUD.SP.SwitchToCard(1);
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_8"), false);
				OpenPopUp(0);
				break;
			// Only re-creates the landing-grid arrow; no hint or popup is changed.
			case -7:
				this.RepostionArrow(true, FightingCharacterController.SP.UnitLandingPlace.GetComponent<SwitchShader>().TutorialGrid.transform, new Vector3(2.5f, 5f, 0), true);
				break;
			// Same as -7: only the arrow is re-created.
			case -8:
				this.RepostionArrow(true, FightingCharacterController.SP.UnitLandingPlace.GetComponent<SwitchShader>().TutorialGrid.transform, new Vector3(2.5f, 5f, 0), true);
				break;
			// Stops the landing-grid animation and hides all tutorial popups.
			case -9:
				FightingCharacterController.SP.UnitLandingPlace.GetComponent<SwitchShader>().ChangetAnimationState(false);
				OpenPopUp(-1);
				break;
			// Shows the hint with its flag set to true and centres the camera on the headquarters.
			case 3:
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_9"), true);

				this.CenterCameraOnHQ();

				OpenPopUp(0);
				break;
			// Shows only the first sector pin and points the arrow at its resource's parent; every
			// other pin is hidden. With no pins, no arrow is created.
			case 4:
				this.CenterCameraOnHQ();
                if (BuildingController.SP.SectorPins.Count > 0)
                {
                    BuildingController.SP.SectorPins[0].SetActive(true);
					this.RepostionArrow(true, BuildingController.SP.SectorPins[0].GetComponent<ResourcePin>().Resource.transform.parent, new Vector3(2f, 5f, 0), true);
				}
				for (int i = 1; i < BuildingController.SP.SectorPins.Count; i++)
				{
					BuildingController.SP.SectorPins[i].SetActive(false);
				}						
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_10"), false);
				OpenPopUp(0);
				break;
			// Repeats step 4 exactly, with the same hint text.
			case 5:
				this.CenterCameraOnHQ();
                if (BuildingController.SP.SectorPins.Count > 0)
                {
                    BuildingController.SP.SectorPins[0].SetActive(true);
					this.RepostionArrow(true, BuildingController.SP.SectorPins[0].GetComponent<ResourcePin>().Resource.transform.parent, new Vector3(2f, 5f, 0), true);
				}
				for (int i = 1; i < BuildingController.SP.SectorPins.Count; i++)
				{
                    BuildingController.SP.SectorPins[i].SetActive(false);
				}				
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_10"), false);
				OpenPopUp(0);
				break;
			// The arrow is parented directly to the bottom menu, because updatePosition defaults
			// to false here.
			case 6:
				this.CenterCameraOnHQ();
				this.RepostionArrow(true, PlayerDataHUD.SP.MenuBottom.gameObject.transform, new Vector3(155f, 13.5f, 0));
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_11"), false);
				OpenPopUp(0);
				break;
			// Opens the shop only if it is not already the active menu, so running the step again
			// does not re-initialise the shop.
			case 7:
				this.CenterCameraOnHQ();
				OpenPopUp(-1);
				if (MenuController.SP.GetState() != MenuController.MenuStates.shop)
				{
					ShopWindow.SP.SetOpenShopParameter(-1, -1);
					ShopWindow.SP.InitShop();
					MenuController.SP.SwitchMenuState(MenuController.MenuStates.shop);
				}
				this.RepostionArrow(true, ShopWindow.SP.gameObject.transform, new Vector3(160f, -340f, 0));
				break;
			// Points at the build menu; placement is restarted with the barracks only when a place
			// mode is already active.
			case 8:
				// If the player is already placing something, this restarts placement with the
				// barracks shop building; with several matches the last one in the dictionary
				// wins.
				if (BuildingController.SP.GetPlaceMode() != PlaceMode.none)
				{
					// If no shop entry has the barracks type, this stays 0 and entry 0 is looked
					// up.
					int shopEntryId = 0;
					foreach (KeyValuePair<int, Shop.ShopBuildingData> pair in Shop.SP.ShopBuildingEntries)
					{
						if (pair.Value.Type == (int)Building.BuildingTypes.barracks)
						{
							shopEntryId = pair.Value.Id;
						}
					}
					BuildingController.SP.PlaceBuildingFromShop(Shop.SP.ShopBuildingEntries[shopEntryId], false);
				}
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_12"), false);
				OpenPopUp(0);
				this.RepostionArrow(true, BuildMenuHUD.SP.gameObject.transform, new Vector3(-75f, -90f, 0f));
				break;
			// Looks for the first barracks. While its state is anything other than Normal, it is
			// highlighted; once it is Normal, the tutorial skips ahead. If there is no barracks,
			// nothing happens after the hint.
			case 9:
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_13"), false);
				OpenPopUp(0);
				MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
				foreach (KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
				{
					if (item.Value.Type == Building.BuildingTypes.barracks)
					{
						buildingID = item.Value.ID;
						break;
					}
				}
				if (Building.SP.SectorBuildings.ContainsKey(buildingID))
				{
					if (Building.SP.SectorBuildings[buildingID].State != Building.BuildingStates.Normal)
					{
						CameraController.Instance.CenterCamera(new Vector3(Building.SP.SectorBuildings[buildingID].Position.x + (Building.SP.SectorBuildings[buildingID].Size.x / 2f), 0, Building.SP.SectorBuildings[buildingID].Position.z + (Building.SP.SectorBuildings[buildingID].Size.z / 2f)));
						BuildingController.SP.SetPlacementShader(buildingID);
						this.RepostionArrow(true, Building.SP.SectorBuildings[buildingID].Building.transform, new Vector3(0.4f, 3.5f, 0f), true, 0, buildingID);
					}
					else
					{
						// Worked case: at step 9 the local value becomes 10, and
						// ChangeTutorialStep then saves 11, skipping step 10.
						tmpData = Player.SP.CurrentPlayerData;
						tmpData.Tutorial.TutorialStep++;
						Player.SP.CurrentPlayerData = tmpData;
						this.ChangeTutorialStep();
					}
				}
				break;
			// Opens the finish-building window only when no popup is open. The step advances once
			// the barracks is back in the Normal state.
			case 10:
				OpenPopUp(-1);
				BuildingController.SP.SetNormalShader();
				foreach (KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
				{
					if (item.Value.Type == Building.BuildingTypes.barracks)
					{
						buildingID = item.Value.ID;
						break;
					}
				}
				// Prevents stacking the finish-building window on top of another popup when this
				// step runs again.
				if (PopupManager.Instance.ActivePopups.Count == 0)
				{
					FinishBuildingWindow.SP.Init(buildingID);
				}				
				if (Building.SP.SectorBuildings.ContainsKey(buildingID))
				{
					if (Building.SP.SectorBuildings[buildingID].State != Building.BuildingStates.Normal)
					{
						this.RepostionArrow(true, PopupManager.Instance.gameObject.transform, new Vector3(65f, -155f, 0));
					}
					else
					{
						this.ChangeTutorialStep();
					}
				}
				break;
			// Steps 11 and 12 have no screen and advance straight away, saving 12 and 13.
			case 11:
				this.ChangeTutorialStep();
				break;
			case 12:
				this.ChangeTutorialStep();
				break;
			// Returns to the in-game menu, closes one open popup if there is any, and highlights
			// the barracks.
			case 13:
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_17"), false);
				OpenPopUp(0);
				MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
				if (PopupManager.Instance.ActivePopups.Count > 0)
				{
					PopupManager.Instance.ClosePopup();
				}
				foreach (KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
				{
					if (item.Value.Type == Building.BuildingTypes.barracks)
					{
						buildingID = item.Value.ID;
						break;
					}
				}
				if (Building.SP.SectorBuildings.ContainsKey(buildingID))
				{
					CameraController.Instance.CenterCamera(new Vector3(Building.SP.SectorBuildings[buildingID].Position.x + (Building.SP.SectorBuildings[buildingID].Size.x / 2f), 0, Building.SP.SectorBuildings[buildingID].Position.z + (Building.SP.SectorBuildings[buildingID].Size.z / 2f)));
					BuildingController.SP.SetPlacementShader(buildingID);
					this.RepostionArrow(true, Building.SP.SectorBuildings[buildingID].Building.transform, new Vector3(0.4f, 3.5f, 0f), true, 0, buildingID);
				}
				break;
			// The barracks overview is opened only if it is not already showing; otherwise only
			// the arrow is placed.
			case 14:
				OpenPopUp(-1);
				BuildingController.SP.SetNormalShader();
				if (MenuController.SP.GetState() != MenuController.MenuStates.buildingOverview)
				{
					foreach (KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
					{
						if (item.Value.Type == Building.BuildingTypes.barracks)
						{
							buildingID = item.Value.ID;
							break;
						}
					}
					MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
					BuildingOverviewWindow.SP.Init(Building.SP.SectorBuildings[buildingID].Building);
				}
				this.RepostionArrow(true, BuildingOverviewWindow.SP.gameObject.transform, new Vector3(160f, -350, 0));
				break;
			// While the barracks is producing, its overview is kept open with an arrow on it;
			// otherwise the step advances. The lookup here has no ContainsKey guard.
			case 15:
				foreach (KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
				{
					if (item.Value.Type == Building.BuildingTypes.barracks)
					{
						buildingID = item.Value.ID;
						break;
					}
				}
				if (Building.SP.SectorBuildings[buildingID].IsProducing)
				{
					if (MenuController.SP.GetState() != MenuController.MenuStates.buildingOverview)
					{
						MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
						BuildingOverviewWindow.SP.Init(Building.SP.SectorBuildings[buildingID].Building);
					}
					this.RepostionArrow(true, BuildingOverviewWindow.SP.gameObject.transform, new Vector3(455f, 76.6f, 0));
				}
				else
				{
					this.ChangeTutorialStep();
				}
				break;
			// Goes back in game and points at the bottom menu at a different offset from step 6.
			case 16:
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_20"), false);
				OpenPopUp(0);
				MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
				this.RepostionArrow(true, PlayerDataHUD.SP.MenuBottom.gameObject.transform, new Vector3(-60f, 10.5f, 0));
				break;
			// Opens the enemy choice window unless the PvP choice menu is already active.
			case 17:
				OpenPopUp(-1);
				if (MenuController.SP.GetState() != MenuController.MenuStates.pvpChoice)
				{
					EnemyChoiceWindow.SP.InitChoice(string.Empty);
					MenuController.SP.SwitchMenuState(MenuController.MenuStates.pvpChoice);
				}
				this.RepostionArrow(true, EnemyChoiceWindow.SP.gameObject.transform, new Vector3(125f, -240f, 0));
				break;
			// Like step 2, but against TutorialEnemy2 and without turning the darkener on.
			case 18:
				if (Fight.SP.FightInformation.Active == false)
				{
					Fight.SP.SetUnits = false;
					Fight.SP.StartFight = true;
					NetworkFunctionsFightingUnits.SP.GetPVPSectorRequest(Player.SP.CurrentPlayerData.Tutorial.TutorialEnemy2.HomeSector);
				}
				foreach (KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
				{
					if (item.Value.Type == Building.BuildingTypes.main)
					{
						buildingID = item.Value.ID;
						break;
					}
				}
				if (Building.SP.SectorBuildings.ContainsKey(buildingID))
				{
					CameraController.Instance.CenterCamera(new Vector3(Building.SP.SectorBuildings[buildingID].Position.x + (Building.SP.SectorBuildings[buildingID].Size.x / 2f), 0, Building.SP.SectorBuildings[buildingID].Position.z + (Building.SP.SectorBuildings[buildingID].Size.z / 2f)));
				}
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_22"), false);
				OpenPopUp(0);
				break;
			// Shows only a hint, with the flag set to true.
			case 19:
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_23"), true);
				OpenPopUp(0);
				break;
			// Points at the shop window without switching to the shop menu.
			case 20:
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_24"), false);
				OpenPopUp(0);
				this.RepostionArrow(true, ShopWindow.SP.gameObject.transform, new Vector3(160f, -370, 0));
				break;
			// Same as step 7: opens the shop if needed and points at the same place.
			case 21:
				OpenPopUp(-1);
				if (MenuController.SP.GetState() != MenuController.MenuStates.shop)
				{
					ShopWindow.SP.SetOpenShopParameter(-1, -1);
					ShopWindow.SP.InitShop();
					MenuController.SP.SwitchMenuState(MenuController.MenuStates.shop);
				}
				this.RepostionArrow(true, ShopWindow.SP.gameObject.transform, new Vector3(160f, -340f, 0));
				break;
			// Like step 8, but places the defence entry chosen below.
			case 22:
				if (BuildingController.SP.GetPlaceMode() != PlaceMode.none)
				{
					int shopEntryId = 0;
					foreach (KeyValuePair<int, Shop.ShopBuildingData> pair in Shop.SP.ShopBuildingEntries)
					{
						if (pair.Value.Type == (int)Building.BuildingTypes.defense)
						{
							// Looks only for shop entry 24 of the defense type; if it is
							// absent, shopEntryId stays 0.
							if (pair.Value.Id == 24)
							{
								shopEntryId = pair.Value.Id;
							}
						}
					}
					BuildingController.SP.PlaceBuildingFromShop(Shop.SP.ShopBuildingEntries[shopEntryId], false);
				}
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_25"), false);
				OpenPopUp(0);
				this.RepostionArrow(true, BuildMenuHUD.SP.gameObject.transform, new Vector3(-75f, -90f, 0f));
				break;
			// Highlights the first storage building, as step 13 does for the barracks.
			case 23:
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_26"), false);
				OpenPopUp(0);
				MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
				foreach (KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
				{
					if (item.Value.Type == Building.BuildingTypes.storage)
					{
						buildingID = item.Value.ID;
						break;
					}
				}
				if (Building.SP.SectorBuildings.ContainsKey(buildingID))
				{
					CameraController.Instance.CenterCamera(new Vector3(Building.SP.SectorBuildings[buildingID].Position.x + (Building.SP.SectorBuildings[buildingID].Size.x / 2f), 0, Building.SP.SectorBuildings[buildingID].Position.z + (Building.SP.SectorBuildings[buildingID].Size.z / 2f)));
					BuildingController.SP.SetPlacementShader(buildingID);
					this.RepostionArrow(true, Building.SP.SectorBuildings[buildingID].Building.transform, new Vector3(0.4f, 3.5f, 0f), true, 0, buildingID);
				}
				break;
			// Opens the storage overview unless an overview is already showing.
			case 24:
				OpenPopUp(-1);
				BuildingController.SP.SetNormalShader();
				if (MenuController.SP.GetState() != MenuController.MenuStates.buildingOverview)
				{
					foreach (KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
					{
						if (item.Value.Type == Building.BuildingTypes.storage)
						{
							buildingID = item.Value.ID;
							break;
						}
					}
					MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
					BuildingOverviewWindow.SP.Init(Building.SP.SectorBuildings[buildingID].Building);
				}
				this.RepostionArrow(true, BuildingOverviewWindow.SP.gameObject.transform, new Vector3(-395f, -65f, 0));
				break;
			// Also opens the upgrade tab, but only when the overview is opened here.
			case 25:
				if (MenuController.SP.GetState() != MenuController.MenuStates.buildingOverview)
				{
					foreach (KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
					{
						if (item.Value.Type == Building.BuildingTypes.storage)
						{
							buildingID = item.Value.ID;
							break;
						}
					}
					MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
					BuildingOverviewWindow.SP.Init(Building.SP.SectorBuildings[buildingID].Building);
					BuildingOverviewWindow.SP.InitTabUpgrade();
				}
				this.RepostionArrow(true, BuildingOverviewWindow.SP.gameObject.transform, new Vector3(25f, -350, 0));
				break;
			// Final screen; the TutorialDone tracking event is sent each time this step is set up.
			case 26:
				MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
				TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_27"), true);
				OpenPopUp(0);

				MobileAppTrackingManager.TrackEvent(MobileAppTrackingManager.Events.TutorialDone);
				break;
		}
    }

    /// <summary>
    /// Does nothing unless the player is in the tutorial. Positive steps are saved as step + 1
    /// through NetworkFunctionsPlayer, and this method does not call BeginNextStep for them. Zero
    /// and negative steps are decremented locally and re-run at once, so -2 moves to -3 within the
    /// same call.
    /// </summary>
    public void ChangeTutorialStep()
    {
        if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial == true)
		{
            if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep > 0)
			{
                int nextProgress = Player.SP.CurrentPlayerData.Tutorial.TutorialStep + 1;
				// Step 26 completing gives 27. It is saved as 100, all tutorial popups are hidden
				// and the story quests window is opened.
				if (nextProgress == 27)
				{
					OpenPopUp(-1);
					NetworkFunctionsPlayer.SP.SaveTutorialStep(100);
					MenuController.SP.SwitchMenuState(MenuController.MenuStates.storyQuests);
					StoryQuestWindow.SP.Init();
				}
				else
				{
					NetworkFunctionsPlayer.SP.SaveTutorialStep(nextProgress);
				}
			}
			else
			{
				// The decremented copy is written back through the CurrentPlayerData setter before
				// BeginNextStep reads it.
				var tmpData = Player.SP.CurrentPlayerData;
				tmpData.Tutorial.TutorialStep--;
				Player.SP.CurrentPlayerData = tmpData;
				this.BeginNextStep();				
			}
		}
    }

	/// <summary>
	/// Advances the tutorial unconditionally.
	/// </summary>
	public void CheckSectorPins()
	{
		this.ChangeTutorialStep();
	}

	/// <summary>
	/// Advances only once RealSettler is 3 or more; with fewer, calls have no effect.
	/// </summary>
	public void CheckSoldierTraining()
	{
		if (Player.SP.CurrentPlayerData.RealSettler >= 3)
		{	
			this.ChangeTutorialStep();
		}
	}
	
	/// <summary>
	/// Hides every tutorial popup, then shows the one at index. Passing -1 leaves them all hidden,
	/// and index must be below the TutorialPopUps length.
	/// </summary>
	public void OpenPopUp(int index)
	{
		for (int popupIndex = 0; popupIndex < MenuController.SP.TutorialPopUps.Length; popupIndex++)
		{
			MenuController.SP.TutorialPopUps[popupIndex].gameObject.SetActive(false);
		}
		if (index > -1)
		{
			MenuController.SP.TutorialPopUps[index].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// With active false, destroys the current arrow if there is one, and the other arguments are
	/// ignored. With active true, clones the prefab and passes the target, offset and building id
	/// to TutorialArrow.Init. The offset defaults to zero.
	/// </summary>
	public void RepostionArrow(bool active, Transform parent, Vector3 offset = new Vector3(), bool updatePosition = false, float rotationZ = 0, string buildingId = "")
	{
		if (active)
		{
			this.arrow = Instantiate(this.TutorialArrow, new Vector3(), new Quaternion()) as GameObject;
			this.arrow.name = "tutorialArrow";
			if (updatePosition)
			{
				// The target is not the parent in this branch; it is handed only to Init, and
				// rotationZ is not applied.
				this.arrow.transform.parent = this.DefaulArrowParent;
				this.arrow.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			else
			{
				// Attaches the arrow under the target at its local origin and turns it rotationZ
				// degrees about the Z axis.
				this.arrow.transform.parent = parent;
				this.arrow.transform.localScale = new Vector3(1f, 1f, 1f);
				this.arrow.transform.localPosition = new Vector3(0f, 0f, 0f);
				this.arrow.transform.Rotate(new Vector3(0f, 0f, 1f), rotationZ);
			}
			this.arrow.GetComponent<TutorialArrow>().Init(updatePosition, parent, offset, buildingId);
		}
		else
		{
			if (this.arrow != null)
			{
				Destroy(this.arrow);
			}
		}	
	}

	/// <summary>
	/// Expects an arrow to have been created by RepostionArrow, since it reads the component from
	/// the arrow field.
	/// </summary>
	public void SetArrowSliderAnimation(bool state)
	{
		this.SliderAnimationState = state;
		this.arrow.GetComponent<TutorialArrow>().SetArrowSliderAnimation(state);
	}

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }

	/// <summary>
	/// Uses the cached headquarters key when set; otherwise uses the first building of type main.
	/// If neither yields a known key, the camera is not moved.
	/// </summary>
	private void CenterCameraOnHQ()
	{
		string hqId = string.Empty;
		if (this.headQuarterId.Length == 0)
		{
			foreach (KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
			{
				if (item.Value.Type == Building.BuildingTypes.main)
				{
					hqId = item.Value.ID;
					break;
				}
			}
		}
		else
		{
			hqId = this.headQuarterId;
		}
		if (Building.SP.SectorBuildings.ContainsKey(hqId))
		{
			CameraController.Instance.CenterCamera(new Vector3(Building.SP.SectorBuildings[hqId].Position.x + (Building.SP.SectorBuildings[hqId].Size.x / 2f), 0, Building.SP.SectorBuildings[hqId].Position.z + (Building.SP.SectorBuildings[hqId].Size.z / 2f)));
		}
	}
}
