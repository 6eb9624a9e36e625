/*
 * Drives the building upgrade pop-up in one of two modes. If the building is a wall and
 * BuildMenuHUD reports more than one wall, it shows a bulk wall upgrade, using coins, workers and
 * resource costs supplied by WallsUpgradeData. Otherwise it shows the single upgrade from
 * Building.SP.CurrentUpgradeData with a duration row and buttons for instant, normal, coin-priced
 * or instant-only upgrades. Each Init call rebuilds the cost rows under DetailCostsGrid and
 * chooses the visible buttons from a ResourceCheck result. The click handlers do nothing while a
 * network request is in progress.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

public class UpgradePopUp : MonoBehaviour
{
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static UpgradePopUp SP;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject CostsItem;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public Transform DetailCostsGrid;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel Headline;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject InstantOnlyButton;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel InstantOnlyCoinsCosts;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject InstantUpgradeButton;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel InstantUpgradeCoinsCosts;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ResourceInfo;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject UpgradeButton;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject UpgradeCoinsButton;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel UpgradeCoinsCosts;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel UpgradeInfo;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject WallUpgradeButton;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject WallUpgradeCoinsButton;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public UILabel WallUpgradeCoinsCosts;

	/// <summary>
	/// Coin price of the bulk wall upgrade, set only by WallsUpgradeData.
	/// </summary>
	private int coins;

	/// <summary>
	/// Rows created by the last Init call. The list is created in Awake, so Init must not run
	/// before Awake.
	/// </summary>
	private List<GameObject> costsItems;

	private string currentBuildingId;

	/// <summary>
	/// Worker count passed to BuildingController.SP.WorkerCheck when all walls are upgraded.
	/// </summary>
	private int workers;

	/// <summary>
	/// Resource costs of the bulk wall upgrade, stored as a copy of the list given to
	/// WallsUpgradeData.
	/// </summary>
	private List<ResourceCheck.ResourceCostsData> resources = new List<ResourceCheck.ResourceCostsData>();

	/// <summary>
	/// Wall ids from BuildMenuHUD. The first id becomes the pending action building when workers
	/// are short.
	/// </summary>
	private List<string> walls = new List<string>();

	public void Init(string buildingID)
	{
		// The id must be a key of Building.SP.SectorBuildings, because every lookup below indexes
		// by it.
		this.currentBuildingId = buildingID;

		// Old rows are destroyed and the list is cleared, so the grid offsets below count only
		// this call's rows.
		for(int i = 0; i < this.costsItems.Count; i++)
		{
			Destroy(this.costsItems[i]);
		}

		this.costsItems.Clear();

		// Produces a headline of the form name, translated level word, level number.
		this.Headline.text = Building.SP.SectorBuildings[this.currentBuildingId].Name + " " + Translation.SP.GetTranslation("BUILDING_LEVEL") + " " + Building.SP.SectorBuildings[this.currentBuildingId].Level;

		this.walls = new List<string>(BuildMenuHUD.SP.GetWalls());

		// A lone wall falls through to the single-building branch.
		if (Building.SP.SectorBuildings[this.currentBuildingId].Type == Building.BuildingTypes.wall && this.walls.Count > 1)
		{
			var infoText = Translation.SP.GetTranslation("UPGRADE_WALLS_POPUP_INFORMATION");
			infoText = infoText.Replace("##BuildingName##", Building.SP.SectorBuildings[this.currentBuildingId].Name);
			infoText = infoText.Replace("##Amount##", this.walls.Count.ToString());

			this.UpgradeInfo.text = infoText;

			// Called with 0 where OnClickUpgradeAllWalls passes this.coins. ResourceInfo therefore
			// reflects the check against the resources list here.
			var popUpData = ResourceCheck.SP.CheckResources(0, this.resources);
			this.ResourceInfo.SetActive(popUpData.ResourceCheckFailed);

			if(this.coins > 0)
			{
				this.SetCosts(GameResources.RessourceTyp.coins, this.coins, "Icon_coin");
			}

			for(int i = 0; i < this.resources.Count; i++)
			{
				this.SetCosts(this.resources[i].Resource, this.resources[i].Amount, "ressourceIcon_" + (int)this.resources[i].Resource);
			}

			// Flags the UIGrid to re-lay its children on its next update.
			this.DetailCostsGrid.GetComponent<UIGrid>().repositionNow = true;

			// Because && binds tighter than ||, the cases are: 2 resources plus coins (3 rows)
			// gives -160.5; 1 resource plus coins, or 2 resources without coins (2 rows), gives
			// -82.5; coins alone gives 0. Any other count keeps the grid's previous position.
			if (this.resources.Count == 2 && this.coins > 0)
			{
				this.DetailCostsGrid.transform.localPosition = new Vector3(-160.5f, 0f, 0f);
			}
			else if (this.resources.Count == 1 && this.coins > 0 || this.resources.Count == 2)
			{
				this.DetailCostsGrid.transform.localPosition = new Vector3(-82.5f, 0f, 0f);
			}
			else if (this.resources.Count == 0 && this.coins > 0)
			{
				this.DetailCostsGrid.transform.localPosition = new Vector3(0f, 0f, 0f);
			}

			// Wall mode hides all four single-building buttons.
			this.InstantUpgradeButton.SetActive(false);
			this.UpgradeButton.SetActive(false);
			this.UpgradeCoinsButton.SetActive(false);
			this.InstantOnlyButton.SetActive(false);

			// If the resource check fails, the coin-priced wall button replaces the plain one and
			// shows this.coins.
			if (popUpData.ResourceCheckFailed)
			{
				this.WallUpgradeButton.SetActive(false);
				this.WallUpgradeCoinsButton.SetActive(true);
				this.WallUpgradeCoinsCosts.text = this.coins.ToString();
			}
			else
			{
				this.WallUpgradeButton.SetActive(true);
				this.WallUpgradeCoinsButton.SetActive(false);
			}
		}
		else
		{
			// The ##Current## and ##Next## placeholders get the level and the level plus one, so a
			// level-3 building shows 3 and 4.
			var infoText = Translation.SP.GetTranslation("UPGRADE_POPUP_INFORMATION");
			infoText = infoText.Replace("##BuildingName##", Building.SP.SectorBuildings[this.currentBuildingId].Name);
			infoText = infoText.Replace("##Current##", Building.SP.SectorBuildings[this.currentBuildingId].Level.ToString());
			infoText = infoText.Replace("##Next##", (Building.SP.SectorBuildings[this.currentBuildingId].Level + 1).ToString());

			this.UpgradeInfo.text = infoText;

			// This checks the upgrade's own Resources object, not the wall list.
			var popUpData = ResourceCheck.SP.CheckResources(0, Building.SP.CurrentUpgradeData.Resources);
			this.ResourceInfo.SetActive(popUpData.ResourceCheckFailed);

			// The rows follow this fixed order: coins, the resources in sequence, then the
			// duration row last.
			if (Building.SP.CurrentUpgradeData.PriceCoins > 0)
			{
				this.SetCosts(GameResources.RessourceTyp.coins, Building.SP.CurrentUpgradeData.PriceCoins, "Icon_coin");
			}

			if (Building.SP.CurrentUpgradeData.Resources.Hydrogen > 0)
			{
				this.SetCosts(GameResources.RessourceTyp.hydrogen, Building.SP.CurrentUpgradeData.Resources.Hydrogen, "ressourceIcon_" + (int)GameResources.RessourceTyp.hydrogen);
			}

			if (Building.SP.CurrentUpgradeData.Resources.Oil > 0)
			{
				this.SetCosts(GameResources.RessourceTyp.oil, Building.SP.CurrentUpgradeData.Resources.Oil, "ressourceIcon_" + (int)GameResources.RessourceTyp.oil);
			}

			if (Building.SP.CurrentUpgradeData.Resources.Mineral > 0)
			{
				this.SetCosts(GameResources.RessourceTyp.mineral, Building.SP.CurrentUpgradeData.Resources.Mineral, "ressourceIcon_" + (int)GameResources.RessourceTyp.mineral);
			}

			if (Building.SP.CurrentUpgradeData.Resources.Water > 0)
			{
				this.SetCosts(GameResources.RessourceTyp.water, Building.SP.CurrentUpgradeData.Resources.Water, "ressourceIcon_" + (int)GameResources.RessourceTyp.water);
			}

			if (Building.SP.CurrentUpgradeData.Resources.IronOre > 0)
			{
				this.SetCosts(GameResources.RessourceTyp.ironOre, Building.SP.CurrentUpgradeData.Resources.IronOre, "ressourceIcon_" + (int)GameResources.RessourceTyp.ironOre);
			}

			if (Building.SP.CurrentUpgradeData.Resources.Algae > 0)
			{
				this.SetCosts(GameResources.RessourceTyp.algae, Building.SP.CurrentUpgradeData.Resources.Algae, "ressourceIcon_" + (int)GameResources.RessourceTyp.algae);
			}

			if (Building.SP.CurrentUpgradeData.Resources.ProteinPowder > 0)
			{
				this.SetCosts(GameResources.RessourceTyp.proteinPowder, Building.SP.CurrentUpgradeData.Resources.ProteinPowder, "ressourceIcon_" + (int)GameResources.RessourceTyp.proteinPowder);
			}

			if (Building.SP.CurrentUpgradeData.Resources.Fuel > 0)
			{
				this.SetCosts(GameResources.RessourceTyp.fuel, Building.SP.CurrentUpgradeData.Resources.Fuel, "ressourceIcon_" + (int)GameResources.RessourceTyp.fuel);
			}

			if (Building.SP.CurrentUpgradeData.Resources.Crystal > 0)
			{
				this.SetCosts(GameResources.RessourceTyp.crystal, Building.SP.CurrentUpgradeData.Resources.Crystal, "ressourceIcon_" + (int)GameResources.RessourceTyp.crystal);
			}

			if (Building.SP.CurrentUpgradeData.Resources.EnergyDrink > 0)
			{
				this.SetCosts(GameResources.RessourceTyp.energyDrink, Building.SP.CurrentUpgradeData.Resources.EnergyDrink, "ressourceIcon_" + (int)GameResources.RessourceTyp.energyDrink);
			}

			if (Building.SP.CurrentUpgradeData.Resources.Ammo > 0)
			{
				this.SetCosts(GameResources.RessourceTyp.ammo, Building.SP.CurrentUpgradeData.Resources.Ammo, "ressourceIcon_" + (int)GameResources.RessourceTyp.ammo);
			}

			if (Building.SP.CurrentUpgradeData.Resources.Gas > 0)
			{
				this.SetCosts(GameResources.RessourceTyp.gas, Building.SP.CurrentUpgradeData.Resources.Gas, "ressourceIcon_" + (int)GameResources.RessourceTyp.gas);
			}

			if (Building.SP.CurrentUpgradeData.Duration > 0)
			{
				// The time row is created only for a positive duration. It uses the enum value -1
				// and amount 0, and SetTime then overwrites the amount text with the formatted
				// time.
				this.SetTime((GameResources.RessourceTyp)(-1), TimeAddon.ConvertSecondsToTimeString(Building.SP.CurrentUpgradeData.Duration, TimeAddon.TimeFormatOptions.HoursMinutesSeconds), "uhr");
			}

			this.DetailCostsGrid.GetComponent<UIGrid>().repositionNow = true;

			// The count includes the time row. For example, coins plus one resource plus the
			// duration gives 3 rows and an x offset of -160.5. Counts of 2 or 5 and above keep the
			// grid's previous position.
			if (this.costsItems.Count == 1)
			{
				this.DetailCostsGrid.transform.localPosition = new Vector3(0f, 0f, 0f);
			}
			else if (this.costsItems.Count == 3)
			{
				this.DetailCostsGrid.transform.localPosition = new Vector3(-160.5f, 0f, 0f);
			}
			else if (this.costsItems.Count == 4)
			{
				this.DetailCostsGrid.transform.localPosition = new Vector3(-245f, 0f, 0f);
			}

			this.WallUpgradeButton.SetActive(false);
			this.WallUpgradeCoinsButton.SetActive(false);
			this.InstantOnlyButton.SetActive(false);

			// The instant button is visible by default, and both instant labels show
			// InstantUpgradeCosts.
			this.InstantUpgradeButton.SetActive(true);
			this.InstantUpgradeCoinsCosts.text = Building.SP.CurrentUpgradeData.InstantUpgradeCosts.ToString();
			this.InstantOnlyCoinsCosts.text = Building.SP.CurrentUpgradeData.InstantUpgradeCosts.ToString();

			// Construction sites offer only the instant-only button.
			if (Building.SP.SectorBuildings[this.currentBuildingId].Type == Building.BuildingTypes.construction)
			{
				this.UpgradeButton.SetActive(false);
				this.InstantUpgradeButton.SetActive(false);
				this.UpgradeCoinsButton.SetActive(false);
				this.InstantOnlyButton.SetActive(true);
			}
			else if (popUpData.ResourceCheckFailed)
			{
				this.UpgradeButton.SetActive(false);
				this.UpgradeCoinsButton.SetActive(true);
				this.UpgradeCoinsCosts.text = Building.SP.CurrentUpgradeData.PriceResourcesLocked.ToString();
			}
			else
			{
				this.UpgradeButton.SetActive(true);
				this.UpgradeCoinsButton.SetActive(false);
			}
		}
	}

	public void OnClickCloseWindow()
	{
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
	}

	public void OnClickInstantUpgrade()
	{
		// Clicks while a request is pending are dropped, not queued.
		if (!NetworkController.SP.RequestInProgress)
		{
			// The second argument is true for the instant path and false in OnClickUpgrade.
			UpgradeController.SP.InitUpgrade(this.currentBuildingId, true);
		}
	}

	public void OnClickUpgrade()
	{
		if (!NetworkController.SP.RequestInProgress)
		{
			UpgradeController.SP.InitUpgrade(this.currentBuildingId, false);
		}
	}

	public void OnClickUpgradeAllWalls()
	{
		if (!NetworkController.SP.RequestInProgress)
		{
			// When WorkerCheck fails, no request is sent. Only an Upgrading action for the first
			// wall is stored on BuildingController.
			if (!BuildingController.SP.WorkerCheck(this.workers))
			{
				BuildingController.SP.NextAction = BuildingController.WorkerActionStates.Upgrading;
				BuildingController.SP.NextActionBuilding = this.walls[0];
			}
			else
			{
				// Once workers suffice, a previously stored Upgrading action is cleared before the
				// upgrade continues.
				if (BuildingController.SP.NextAction == BuildingController.WorkerActionStates.Upgrading)
				{
					BuildingController.SP.NextAction = BuildingController.WorkerActionStates.none;
					BuildingController.SP.NextActionBuilding = string.Empty;
				}

				// Unlike Init, this passes the wall coin price so that the coin amount is checked
				// as well.
				var popUpData = ResourceCheck.SP.CheckResources(this.coins, this.resources);

				if (!popUpData.ResourceCheckFailed)
				{
					// The window switches back to the in-game state before the request for every
					// wall id is sent.
					this.OnClickCloseWindow();
					NetworkFunctionsBuildings.SP.UpgradeAllWallsRequest(this.walls);
				}
				else if (popUpData.PopUpInfo.ContainsKey(GameResources.RessourceTyp.coins))
				{
					var message = Translation.SP.GetTranslation("ERROR_CODE_87");
					message = message.Replace("##Currency##", popUpData.PopUpInfo[GameResources.RessourceTyp.coins] + " " + Translation.SP.GetTranslation("COINS"));
					// The OK button names OpenPayment by string, so renaming that method requires
					// changing this string too.
					PopupManager.NewPopup(message, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));

					SoundController.SP.PlaySound(SoundController.Clips.Error);
				}
			}
		}
	}

	public void OpenPayment()
	{
		PaymentWindow.SP.Init();
	}

	/// <summary>
	/// Stores the id without rebuilding, so WallsUpgradeData can later rebuild for it.
	/// </summary>
	public void SetBuildingId(string id)
	{
		this.currentBuildingId = id;
	}

	/// <summary>
	/// Stores a copy of the wall costs, then calls Init again with the current id. That id must
	/// already be set by SetBuildingId or an earlier Init call.
	/// </summary>
	public void WallsUpgradeData(List<ResourceCheck.ResourceCostsData> resources, int coins, int workers)
	{
		this.coins = coins;
		this.workers = workers;
		this.resources = new List<ResourceCheck.ResourceCostsData>(resources);

		this.Init(this.currentBuildingId);
	}

	/// <summary>
	/// The first instance becomes SP. Every instance creates its own costsItems list.
	/// </summary>
	private void Awake()
	{
		if (SP == null)
		{
			SP = this;
		}

		this.costsItems = new List<GameObject>();
	}

	/// <summary>
	/// Parents a new row to the grid and resets its scale. No position is set here because the
	/// UIGrid arranges the rows.
	/// </summary>
	private void SetCosts(GameResources.RessourceTyp id, int costs, string icon)
	{
		var costRow = Instantiate(CostsItem, new Vector3(), new Quaternion()) as GameObject;
		costRow.transform.parent = this.DetailCostsGrid.transform;
		costRow.transform.localScale = new Vector3(1f, 1f, 1f);
		costRow.GetComponent<ResourceChildren>().SetResourceData(id, costs, icon);
		costRow.name = "ressource_" + this.costsItems.Count;
		this.costsItems.Add(costRow);
	}

	/// <summary>
	/// Builds the duration row with the same prefab as the cost rows and adds it to costsItems, so
	/// it counts toward the grid offsets in Init.
	/// </summary>
	private void SetTime(GameResources.RessourceTyp id, string time, string icon)
	{
		var timeRow = Instantiate(CostsItem, new Vector3(), new Quaternion()) as GameObject;
		timeRow.transform.parent = this.DetailCostsGrid.transform;
		timeRow.transform.localScale = new Vector3(1f, 1f, 1f);

		timeRow.GetComponent<ResourceChildren>().SetResourceData(id, 0, icon);
		timeRow.GetComponent<ResourceChildren>().SetResourceAmountAsString(Color.white, time);

		timeRow.name = "ressource_" + this.resources.Count;
		this.costsItems.Add(timeRow);
	}
}
