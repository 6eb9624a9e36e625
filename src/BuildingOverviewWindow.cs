/*
 * Runs the building overview window. Init takes a building's transform, reads its AbstractBuilding
 * data, and picks the tab icon, the arrows and the content panel for its type. A kept list of keys
 * for Normal-state buildings of the same type lets JumpNextBuilding and JumpPrevoiusBuilding cycle
 * through them by calling Init again. A unit id set through SetUnitID before Init is handed to the
 * unit production panel. Most user actions are ignored while the player's tutorial is active, and
 * the two tab initialisers are gated by tutorial step.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics.CodeAnalysis;
public class BuildingOverviewWindow : MonoBehaviour
{
	/// <summary>
	/// Read by the storage shortcuts. The storage's AbstractBuilding state decides between opening
	/// this window and the finish-building window.
	/// </summary>
	public Transform Storage { get; set; }
	/// <summary>
	/// Read by OpenHeadQuarterOverviewWindow in the same way as Storage.
	/// </summary>
	public Transform Headquarter { get; set; }
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject AcademyContent;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject HeaderAnimation;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject HeadquarterContent;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject MenuTabs;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ProductionContent;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject RemoveBuildingTab;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ResourceProductionContent;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject StorageContent;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject TabAction;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite TabActionBG;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite TabActionIcon;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject TabParent;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UISprite TabUpgradeBG;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel TextBuildingName;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject UnitProductionContent;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject UpgradeContent;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ArrowLeft;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ArrowRight;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject LoaderBG;
	/// <summary>
	/// Set to the first instance in Awake; other code reaches the window through it.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static BuildingOverviewWindow SP;
	/// <summary>
	/// tabState records which of these was last opened. InitTabAction records action even when its
	/// fallback shows the upgrade panel.
	/// </summary>
	public enum BuildingTab
	{
		action = 0,
		info = 1,
		upgrade = 2
	}
	/// <summary>
	/// ID of the building currently shown. The jump methods look it up in buildingKeys to find
	/// their position.
	/// </summary>
	private string buildingId = string.Empty;
	/// <summary>
	/// Filled by Init only when empty, so it keeps the keys from the first building opened until
	/// OnClickCloseWindow or DeleteObject clears it.
	/// </summary>
	private List<string> buildingKeys;
	private AbstractBuilding buildingScript;
	private BuildingTab tabState;
	/// <summary>
	/// -1 means no unit is preselected. OnClickCloseWindow resets it to this value.
	/// </summary>
	private int unitId = -1;
	/// <summary>
	/// Only the first instance becomes SP. Each child panel registers its own instance here, so
	/// those components must exist on the assigned GameObjects.
	/// </summary>
	private void Awake()
	{
		if (SP == null)
		{
			SP = this;
		}
		
		ProductionContent.GetComponent<ProductionTab>().SetInstance();
		AcademyContent.GetComponent<AcademyWindow>().SetInstance();
		UnitProductionContent.GetComponent<UnitProduction>().SetInstance();
		StorageContent.GetComponent<StorageOverview>().SetInstance();
		UpgradeContent.GetComponent<UpgradeBuilding>().SetInstance();
		ResourceProductionContent.GetComponent<ResourceProduction>().SetInstance();
		HeadquarterContent.GetComponent<HeadquarterWindow>().SetInstance();
		
		buildingKeys = new List<string>();
	}
	/// <summary>
	/// The popup's OK button calls DeleteObject by method name on this component, so renaming that
	/// method breaks the confirmation. Nothing happens during the tutorial.
	/// </summary>
	public void ConfirmDeleteObject()
	{
		Player.PlayerData data = Player.SP.CurrentPlayerData;
		if (!data.Tutorial.IsTutorial)
		{
			MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
			PopupManager.NewPopup(Translation.SP.GetTranslation("BUILDING_DELETE_CONFIRM"), Translation.SP.GetTranslation("BUILDING_DELETE_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "DeleteObject"));
		}
	}
	public void DeleteObject()
	{
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
		BuildingController.SP.DeleteBuilding(buildingScript);
		// Clearing the keys makes the next Init rebuild the list without the deleted building.
		buildingKeys.Clear();
	}
	/// <summary>
	/// Collects the walls in a row with the current building and highlights them. It hands them to
	/// UpdateWallsHUD, returns to the in-game state and puts that HUD into delete mode.
	/// </summary>
	public void DeleteWallRowObjects()
	{
		List<string> walls = new List<string>();
		walls.AddRange(BuildingController.SP.GetAllWallsInARow(buildingId));
		BuildingController.SP.SetSelectedMaterialColor(walls);
		UpdateWallsHUD.SP.InitUpgradeWalls(Building.SP.SectorBuildings[buildingId].Building, walls);
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
		UpdateWallsHUD.SP.SetDeleteMode();
	}
	/// <summary>
	/// Collects every wall in the sector whatever its state, unlike the Normal-only filter in Init.
	/// </summary>
	public void DeleteAllWallObjects()
	{
		List<string> walls = new List<string>();
		foreach (KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
		{
			if (item.Value.Type == Building.BuildingTypes.wall)
			{
				walls.Add(item.Value.ID);
			}
		}

		BuildingController.SP.SetSelectedMaterialColor(walls);
		UpdateWallsHUD.SP.InitUpgradeWalls(Building.SP.SectorBuildings[buildingId].Building, walls);
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
		UpdateWallsHUD.SP.SetDeleteMode();
	}
	public string GetBuildingId()
	{
		return buildingId;
	}
	public void SetUnitID(int id)
	{
		unitId = id;
	}
	public BuildingTab GetBuildingTab()
	{
		return tabState;
	}
	public void Init(Transform building)
	{
		// A null transform, or one without an AbstractBuilding, only logs a warning. The header
		// and tab components at the end are still restarted.
		if (building != null)
		{
			if (building.GetComponent<AbstractBuilding>() != null)
			{
				LoaderBG.SetActive(true);
				buildingScript = building.GetComponent<AbstractBuilding>();
				buildingScript.Data = buildingScript.Data;
				buildingId = buildingScript.Data.ID;

				// For example, opening barracks A while barracks B is also Normal gives [A, B].
				// Jumping to B calls Init again, which reuses the same list.
				if (buildingKeys.Count == 0)
				{
					foreach (KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
					{
						if (item.Value.Type == buildingScript.Data.Type && item.Value.State == Building.BuildingStates.Normal)
						{
							buildingKeys.Add(item.Key);
						}
					}
				}

				// Arrows are shown only when there are at least two buildings to cycle through.
				if (buildingKeys.Count > 1)
				{
					ArrowLeft.SetActive(true);
					ArrowRight.SetActive(true);
				}
				else
				{
					ArrowLeft.SetActive(false);
					ArrowRight.SetActive(false);
				}
				
				// The remove tab shows only in debug builds. Later branches hide it again for
				// storage, main and construction buildings.
				if (!Debug.isDebugBuild)
				{
					RemoveBuildingTab.SetActive(false);
				}
				else
				{
					RemoveBuildingTab.SetActive(true);
				}

				TabAction.SetActive(true);
				// Default tab position. Types without an action tab move the tabs to 328.1 and
				// hide TabAction.
				TabParent.transform.localPosition = new Vector3(-432.6f, 240.3f, 0);
				
				TextBuildingName.text = buildingScript.Data.Name + " " + Translation.SP.GetTranslation("BUILDING_LEVEL") + " " + buildingScript.Data.Level;
				// The four unit-production types share the unit panel in InitTabAction; only their
				// icons differ here.
				if (buildingScript.Data.Type == Building.BuildingTypes.barracks || buildingScript.Data.Type == Building.BuildingTypes.warfactory || buildingScript.Data.Type == Building.BuildingTypes.airfield || buildingScript.Data.Type == Building.BuildingTypes.archery)
				{
					if (buildingScript.Data.Type == Building.BuildingTypes.barracks) 
					{
						TabActionIcon.spriteName = "icn_soldat";
					}
					else if (buildingScript.Data.Type == Building.BuildingTypes.warfactory) 
					{
						TabActionIcon.spriteName = "icn_waffenfabrik";
					}
					else if (buildingScript.Data.Type == Building.BuildingTypes.airfield) 
					{
						TabActionIcon.spriteName = "icn_icn_flugplatz1";
					}
					else if (buildingScript.Data.Type == Building.BuildingTypes.archery) 
					{
						TabActionIcon.spriteName = "icnicn_schießstand";
					}
				}
				else if (buildingScript.Data.Type == Building.BuildingTypes.resource)
				{
					TabActionIcon.spriteName = string.Empty;
				}
				else if (buildingScript.Data.Type == Building.BuildingTypes.production)
				{
					TabActionIcon.spriteName = string.Empty;
				}
				else if (buildingScript.Data.Type == Building.BuildingTypes.storage)
				{
					TabActionIcon.spriteName = "Icon_storage";
					RemoveBuildingTab.SetActive(false);
				}
				else if (buildingScript.Data.Type == Building.BuildingTypes.laboratory)
				{
					TabActionIcon.spriteName = "Spells";
				}
				else if (buildingScript.Data.Type == Building.BuildingTypes.research)
				{
					TabActionIcon.spriteName = "Research";
				}
				else if (buildingScript.Data.Type == Building.BuildingTypes.main)
				{
					TabActionIcon.spriteName = "icn_soldat";
					RemoveBuildingTab.SetActive(false);
				}
				else if (buildingScript.Data.Type == Building.BuildingTypes.construction)
				{
					TabParent.transform.localPosition = new Vector3(-432.6f, 328.1f, 0);
					TabAction.SetActive(false);
					RemoveBuildingTab.SetActive(false);
				}
				else
				{
					TabParent.transform.localPosition = new Vector3(-432.6f, 328.1f, 0);
					TabAction.SetActive(false);
				}
				
				// Opens the action content so the newly selected building replaces whatever panel
				// was showing.
				InitTabAction();
			}
			else
			{
				Debug.LogWarning("Selected building needs an AbstractBuilding-Script on it.");
			}
		}
		else
		{
			Debug.LogWarning("No building selected.");
		}

		// Runs on every call, including both warning paths.
		HeaderAnimation.GetComponent<WindowHeader>().Start();
		MenuTabs.GetComponent<MenuTabs>().Start();
	}
	/// <summary>
	/// Refreshes the title with a new level without a full Init. It relies on buildingScript from
	/// an earlier successful Init.
	/// </summary>
	public void UpdateBuildingName(int level)
	{
		TextBuildingName.text = buildingScript.Data.Name + " " + Translation.SP.GetTranslation("BUILDING_LEVEL") + " " + level;
	}
	public void InitTabAction()
	{
		Player.PlayerData data = Player.SP.CurrentPlayerData;
		// During the tutorial, step 25 leaves the current panel untouched.
		if (data.Tutorial.IsTutorial)	
		{
			if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)	
			{
				return;
			}

			if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 25)	
			{
				return;
			}
		}
		
		// Every panel is hidden and one is activated by type. Any type not listed, such as
		// laboratory or construction, falls back to the upgrade panel with the upgrade tab
		// highlighted.
		DeactivateAllTabs();
		TabActionBG.spriteName = "tab_s";

		if (buildingScript.Data.Type == Building.BuildingTypes.barracks || buildingScript.Data.Type == Building.BuildingTypes.warfactory || buildingScript.Data.Type == Building.BuildingTypes.airfield || buildingScript.Data.Type == Building.BuildingTypes.archery)
		{
			UnitProductionContent.gameObject.SetActive(true);
			// The unit id is passed before the panel's Init. It is -1 when the window was opened
			// without an army entry.
			UnitProductionContent.GetComponent<UnitProduction>().SetUnitID(unitId);
			UnitProductionContent.GetComponent<UnitProduction>().Init(buildingScript.Data.ID);
		}
		else if (buildingScript.Data.Type == Building.BuildingTypes.resource)
		{
			ResourceProductionContent.gameObject.SetActive(true);
			ResourceProductionContent.GetComponent<ResourceProduction>().Init(buildingScript.Data.ID);
		}
		else if (buildingScript.Data.Type == Building.BuildingTypes.production)
		{
			ProductionContent.gameObject.SetActive(true);
			ProductionContent.GetComponent<ProductionTab>().Init(buildingScript.Data.ID);
		}
		else if (buildingScript.Data.Type == Building.BuildingTypes.storage)
		{
			StorageContent.gameObject.SetActive(true);
			StorageContent.GetComponent<StorageOverview>().Init();
		}
		else if (buildingScript.Data.Type == Building.BuildingTypes.research) 
		{
			AcademyContent.gameObject.SetActive(true);
			AcademyContent.GetComponent<AcademyWindow>().Init(buildingScript.Data.ID);
		}
		else if (buildingScript.Data.Type == Building.BuildingTypes.main) 
		{
			HeadquarterContent.gameObject.SetActive(true);
			HeadquarterContent.GetComponent<HeadquarterWindow>().Init();
		}
		else 
		{
			TabActionBG.spriteName = "tab_n";
			TabUpgradeBG.spriteName = "tab_s";
			UpgradeContent.gameObject.SetActive(true);
			UpgradeContent.GetComponent<UpgradeBuilding>().Init(buildingScript.Data.ID);
		}
		
		tabState = BuildingTab.action;
	}
	public void InitTabUpgrade()
	{
		Player.PlayerData data = Player.SP.CurrentPlayerData;
		// During the tutorial only steps 24, 25 and 26 may open the upgrade tab.
		if (data.Tutorial.IsTutorial)
		{
			if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
			{
				return;
			}

			if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep != 24)
			{
				if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep != 25)
				{
					if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep != 26)
					{
						return;
					}
				}
			}
		}
		
		DeactivateAllTabs();
		UpgradeContent.gameObject.SetActive(true);
		TabUpgradeBG.spriteName = "tab_s";
		LoaderBG.SetActive(true);
		UpgradeContent.GetComponent<UpgradeBuilding>().Init(buildingScript.Data.ID);
		tabState = BuildingTab.upgrade;
		
		// At step 24 the tutorial advances only after the upgrade panel has been initialised.
		if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
		{
			if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 24)
			{
				TutorialController.SP.ChangeTutorialStep();	
			}
		}
	}
	/// <summary>
	/// Moves to the next key and wraps around: with [A, B, C] and C shown, A opens next. If the
	/// current id is not in the list, nothing happens.
	/// </summary>
	public void JumpNextBuilding()
	{
		Player.PlayerData data = Player.SP.CurrentPlayerData;
		if (!data.Tutorial.IsTutorial)
		{
			if (buildingKeys.Count > 0)
			{
				int i;
				for (i = 0; i < buildingKeys.Count; i++)
				{
					if (buildingKeys[i] == buildingId)
					{
						if (i == buildingKeys.Count - 1) 
						{
							Init(Building.SP.SectorBuildings[buildingKeys[0]].Building.transform);
						}
						else 
						{
							Init(Building.SP.SectorBuildings[buildingKeys[i + 1]].Building.transform);
						}
						break;
					}
				}
			}
		}
	}
	/// <summary>
	/// Mirror of JumpNextBuilding: with [A, B, C] and A shown, C opens next.
	/// </summary>
	public void JumpPrevoiusBuilding()
	{
		Player.PlayerData data = Player.SP.CurrentPlayerData;
		if (!data.Tutorial.IsTutorial)
		{
			int i = 0;
			for (i = 0; i < buildingKeys.Count; i++)
			{
				if (buildingKeys[i] == buildingId)
				{
					if (i - 1 < 0)
					{
						Init(Building.SP.SectorBuildings[buildingKeys[buildingKeys.Count - 1]].Building.transform);
					}
					else
					{
						Init(Building.SP.SectorBuildings[buildingKeys[i - 1]].Building.transform);
					}
					break;
				}
			}
		}
	}
	/// <summary>
	/// Switches back to the in-game state before the worker check, so the window closes even when
	/// the check fails and place mode is not entered.
	/// </summary>
	public void MoveObject()
	{
		Player.PlayerData data = Player.SP.CurrentPlayerData;
		if (!data.Tutorial.IsTutorial)
		{
			MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
			if (BuildingController.SP.WorkerCheck(1))
			{
				BuildingController.SP.ChooseBuilding(buildingScript);
				BuildMenuHUD.SP.SetPlaceMode(1, buildingScript.transform, buildingScript.Data.Name, buildingScript.Data.Type);
			}
		}
	}
	/// <summary>
	/// Resetting unitId and the key list lets the next Init start fresh.
	/// </summary>
	public void OnClickCloseWindow()
	{
		Player.PlayerData data = Player.SP.CurrentPlayerData;
		if (!data.Tutorial.IsTutorial)
		{
			unitId = -1;
			buildingKeys.Clear();
			MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
		}
	}
	/// <summary>
	/// When the storage is in Normal state, the overview opens on it and goes straight to the
	/// upgrade tab. Otherwise the window closes and the finish-building window is initialised for
	/// it. Nothing happens during the tutorial or while a place mode is active.
	/// </summary>
	public void OpenStorageUpgradeWindow()
	{
		Player.PlayerData data = Player.SP.CurrentPlayerData;
		if (!data.Tutorial.IsTutorial)
		{
			if (BuildingController.SP.GetPlaceMode() == PlaceMode.none)
			{
				if (Storage.GetComponent<AbstractBuilding>().Data.State == Building.BuildingStates.Normal)
				{
					MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
					Init(Storage);
					InitTabUpgrade();
				}
				else
				{
					MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
					FinishBuildingWindow.SP.Init(Storage.GetComponent<AbstractBuilding>().Data.ID);
				}
			}
		}
	}
	/// <summary>
	/// Like the upgrade shortcut, but it is also skipped when the overview is already open. It
	/// shows the action tab through Init, and on the finish path it does not switch menu state.
	/// </summary>
	public void OpenStorageOverviewWindow()
	{
		Player.PlayerData data = Player.SP.CurrentPlayerData;
		if (!data.Tutorial.IsTutorial)
		{
			if (BuildingController.SP.GetPlaceMode() == PlaceMode.none)
			{
				if (MenuController.SP.GetState() != MenuController.MenuStates.buildingOverview)
				{
					if (Storage.GetComponent<AbstractBuilding>().Data.State == Building.BuildingStates.Normal)
					{
						MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
						Init(Storage);
					}
					else
					{
						FinishBuildingWindow.SP.Init(Storage.GetComponent<AbstractBuilding>().Data.ID);
					}
				}
			}
		}
	}
	/// <summary>
	/// Same flow as OpenStorageOverviewWindow, applied to the Headquarter transform.
	/// </summary>
	public void OpenHeadQuarterOverviewWindow()
	{
		Player.PlayerData data = Player.SP.CurrentPlayerData;
		if (!data.Tutorial.IsTutorial)
		{
			if (BuildingController.SP.GetPlaceMode() == PlaceMode.none)
			{
				if (MenuController.SP.GetState() != MenuController.MenuStates.buildingOverview)
				{
					if (Headquarter.GetComponent<AbstractBuilding>().Data.State == Building.BuildingStates.Normal)
					{
						MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
						Init(Headquarter);
					}
					else
					{
						FinishBuildingWindow.SP.Init(Headquarter.GetComponent<AbstractBuilding>().Data.ID);
					}
				}
			}
		}
	}
	/// <summary>
	/// Lets a panel replace the icon that Init chose.
	/// </summary>
	public void SetActionTabIcon(string name)
	{
		TabActionIcon.spriteName = name;
	}
	/// <summary>
	/// Hides every content panel and resets both tab backgrounds to "tab_n"; callers then activate
	/// one panel and highlight its tab.
	/// </summary>
	private void DeactivateAllTabs()
	{
		UpgradeContent.SetActive(false);
		UnitProductionContent.SetActive(false);
		ResourceProductionContent.SetActive(false);
		ProductionContent.SetActive(false);
		StorageContent.SetActive(false);
		AcademyContent.SetActive(false);
		HeadquarterContent.SetActive(false);
		TabActionBG.spriteName = "tab_n";
		TabUpgradeBG.spriteName = "tab_n";
	}
}
