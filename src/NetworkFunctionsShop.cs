/*
 * Sends the shop's server requests and applies their responses to the client's game state. Each
 * request method builds a ParameterCollection with module "Shop" and an action, then hands it to
 * NetworkController.SP with the matching callback. The overview callback rebuilds the Shop.SP
 * building, resource package, shield and avatar lists from the response; the purchase callbacks
 * push returned player, storage and building data into the other singletons and trigger quest,
 * sound and tutorial updates. BuyResourcesRequest stores the package id in a field that
 * BuyResourcesCallback later reads, so a resource purchase must go through that request method
 * first.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Assets;

/// <summary>
/// 	Handels all functions refering to shops.
/// </summary>
public class NetworkFunctionsShop : MonoBehaviour
{
	/// <summary>
	/// Static instance that other classes call; Awake assigns it.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static NetworkFunctionsShop SP;
	/// <summary>
	/// Id of the most recent resource package requested; BuyResourcesCallback reads it to find the
	/// package's resource and amount for quest checks, then resets it to 0.
	/// </summary>
	private int resourcePackageId;

	/// <summary>
	/// Request to buy buildings.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="posX">Position x.</param>
	/// <param name="posY">Position y.</param>
	/// <param name="rot">Rotation.</param>
	/// <param name="buyWithCoins">Buy with coins</param>
	public void BuyBuildingRequest(int id, float posX, float posY, int rot, bool buyWithCoins)
	{
		ParameterCollection parameter = new ParameterCollection();
		parameter.Add("module", "Shop");
		parameter.Add("action", "buyBuilding");
		parameter.Add("shopId", id);
		parameter.Add("posX", posX);
		parameter.Add("posY", posY);
		parameter.Add("rotation", rot);
		// The "locked" parameter is sent only when buying with coins; otherwise the key is left
		// out of the request.
		if (buyWithCoins)
		{
			parameter.Add("locked", 1);
		}
		
		NetworkController.SP.AddRequest(parameter, BuyBuildingCallback, false, false);
	}

	/// <summary>
	/// Request to buy resources.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void BuyResourcesRequest(int id)
	{
		// Must be stored before the request is queued, because BuyResourcesCallback looks up this
		// id once the response arrives.
		resourcePackageId = id;
		ParameterCollection parameter = new ParameterCollection();
		parameter.Add("module", "Shop");
		parameter.Add("action", "buyResources");
		parameter.Add("packageId", id);
		
		NetworkController.SP.AddRequest(parameter, BuyResourcesCallback, false, false);
	}

	/// <summary>
	/// Request to buy shields.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void BuyShieldRequest(int id)
	{
		ParameterCollection parameter = new ParameterCollection();
		parameter.Add("module", "Shop");
		parameter.Add("action", "buyShield");
		parameter.Add("shieldId", id);
		
		NetworkController.SP.AddRequest(parameter, BuyShieldCallback, false, false);
	}
	
	/// <summary>
	/// Request to exchange resources.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="amount">Amount.</param>
	public void ExchangeResourcesRequest(int id, int amount)
	{
		ParameterCollection parameter = new ParameterCollection();
		parameter.Add("module", "Shop");
		parameter.Add("action", "exchangeResources");
		parameter.Add("resourceId", id);
		parameter.Add("amount", amount);
		
		NetworkController.SP.AddRequest(parameter, ExchangeResourcesCallback, false, false);
	}

	/// <summary>
	/// Rebuilds each shop list from the server's overview, then either moves the loader on or
	/// refreshes the open shop window, depending on the active scene.
	/// </summary>
	public void ShopOverviewCallback(IJsonResult response)
	{
		JsonObject jsonObject = response.ToObject();
		
		// Buildings.
		JsonArray buildings = jsonObject.GetArray("buildings");
		
		// Cleared before refilling, so entries dropped by the server do not survive from an
		// earlier overview.
		Shop.SP.ShopBuildingEntries.Clear();
		
		for (int i = 0; i < buildings.Count; i++)
		{
			JsonObject jsonItem = (JsonObject)buildings[i];
			Shop.ShopBuildingData tempShopBuilding = new Shop.ShopBuildingData();
			
			tempShopBuilding.Id = jsonItem.GetInt("id").Value;
			tempShopBuilding.Name = jsonItem.GetString("name");
			tempShopBuilding.Type = jsonItem.GetInt("type").Value;
			tempShopBuilding.Category = (Shop.ShopBuildingCategory)jsonItem.GetInt("category").Value;
			tempShopBuilding.Model = jsonItem.GetInt("model").Value;
			// Only production and resource buildings read an "output" resource id; every other
			// category gets -1.
			if (tempShopBuilding.Category == Shop.ShopBuildingCategory.production || tempShopBuilding.Category == Shop.ShopBuildingCategory.resources)
			{
				tempShopBuilding.ResourceID = jsonItem.GetInt("output").Value;
			}
			else
			{
				tempShopBuilding.ResourceID = -1;
			}

			tempShopBuilding.PriceCoins = jsonItem.GetObject("price").GetInt("coins").Value;
			
			tempShopBuilding.Resources.Hydrogen       = jsonItem.GetObject("resources").GetInt("hydrogen").Value;
			tempShopBuilding.Resources.Oil            = jsonItem.GetObject("resources").GetInt("oil").Value;
			tempShopBuilding.Resources.Mineral        = jsonItem.GetObject("resources").GetInt("minerals").Value;
			tempShopBuilding.Resources.Water          = jsonItem.GetObject("resources").GetInt("water").Value;
			tempShopBuilding.Resources.IronOre        = jsonItem.GetObject("resources").GetInt("ore").Value;
			tempShopBuilding.Resources.Algae          = jsonItem.GetObject("resources").GetInt("algae").Value;
			tempShopBuilding.Resources.ProteinPowder  = jsonItem.GetObject("resources").GetInt("protein_powder").Value;
			tempShopBuilding.Resources.Fuel           = jsonItem.GetObject("resources").GetInt("fuel").Value;
			tempShopBuilding.Resources.Crystal        = jsonItem.GetObject("resources").GetInt("crystals").Value;
			tempShopBuilding.Resources.EnergyDrink    = jsonItem.GetObject("resources").GetInt("energy_drink").Value;
			tempShopBuilding.Resources.Ammo           = jsonItem.GetObject("resources").GetInt("ammo").Value;
			tempShopBuilding.Resources.Gas            = jsonItem.GetObject("resources").GetInt("gas").Value;
			
			tempShopBuilding.RequiredLevel = jsonItem.GetInt("requiredLevel").Value;
			tempShopBuilding.RequiredWorkers = jsonItem.GetInt("requiredWorkers").Value;
			
			tempShopBuilding.Width = jsonItem.GetObject("dimensions").GetInt("width").Value;
			tempShopBuilding.Height = jsonItem.GetObject("dimensions").GetInt("height").Value;
			tempShopBuilding.Health = jsonItem.GetInt("health").Value;
			// Defense buildings get attack data from the "data" object, and production buildings
			// get their input cost list; other types skip both blocks.
			if (tempShopBuilding.Type == (int)Building.BuildingTypes.defense)
			{
				tempShopBuilding.Defense = new Building.DefenseData();
				tempShopBuilding.Defense.AttackRange = jsonItem.GetObject("data").GetInt("range").Value;
				tempShopBuilding.Defense.Damage = jsonItem.GetObject("data").GetInt("damage").Value;
				tempShopBuilding.Defense.AttackScope = jsonItem.GetObject("data").GetInt("scope").Value;
				tempShopBuilding.Defense.AttackSpeed = jsonItem.GetObject("data").GetInt("speed").Value;
				tempShopBuilding.Hitpoints = jsonItem.GetInt("health").Value;
				tempShopBuilding.AttackTypeAir = jsonItem.GetObject("data").GetBool("air").Value;
				tempShopBuilding.AttackTypeGround = jsonItem.GetObject("data").GetBool("ground").Value;
			}
			else if (tempShopBuilding.Type == (int)Building.BuildingTypes.production)
			{
				tempShopBuilding.Input = new List<ResourceCheck.ResourceCostsData>();
				JsonArray input = jsonItem.GetArray("input");
				for (int j = 0; j < input.Count; j++)
				{
					JsonObject jsonInput = (JsonObject)input[j];
					ResourceCheck.ResourceCostsData ressource = new ResourceCheck.ResourceCostsData();
					ressource.Resource = (GameResources.RessourceTyp)jsonInput.GetInt("type").Value;
					ressource.Amount = jsonInput.GetInt("amount").Value;
					
					tempShopBuilding.Input.Add(ressource);
				}
			}
			
			tempShopBuilding.NextLevelUnlock		= jsonItem.GetInt("nextUnlockLevel").Value;
			// MaxAmount becomes the smaller of the two limits, e.g. sectorBuildPlaces 5 and
			// maxAmountPerLevel 3 give 3, while 2 and 4 give 2.
			tempShopBuilding.MaxAmount              = jsonItem.GetInt("sectorBuildPlaces").Value;
			if (jsonItem.GetInt("maxAmountPerLevel").Value < jsonItem.GetInt("sectorBuildPlaces").Value)
			{
				tempShopBuilding.MaxAmount          = jsonItem.GetInt("maxAmountPerLevel").Value;
			}
			
			tempShopBuilding.CurrentAmount          = jsonItem.GetInt("currentAmount").Value;

			// When the building cannot be built in this sector, only IsNotAllowedInSector is set,
			// and the two "maximum reached" flags are left untouched.
			if (jsonItem.GetBool("canBeBuildInSector").Value)
			{
				tempShopBuilding.IsNotAllowedInSector = false;
				
				// Reaching the overall per-level limit marks both flags; otherwise the sector flag
				// compares CurrentAmount with MaxAmount, so 3 placed against a MaxAmount of 3
				// counts as reached.
				if (jsonItem.GetInt("buildingAmountOverAll").Value >= jsonItem.GetInt("maxAmountPerLevel").Value)
				{
					tempShopBuilding.MaximumOverAllIsReached = true;
					tempShopBuilding.MaximumInSectorIsReached = true;
				}
				else
				{
					tempShopBuilding.MaximumOverAllIsReached = false;
					if (tempShopBuilding.CurrentAmount >= tempShopBuilding.MaxAmount)
					{
						tempShopBuilding.MaximumInSectorIsReached = true;
					}
					else
					{
						tempShopBuilding.MaximumInSectorIsReached = false;
					}
				}
			}
			else
			{
				tempShopBuilding.IsNotAllowedInSector = true;
			}
			
			tempShopBuilding.Duration               = jsonItem.GetInt("duration").Value;
			tempShopBuilding.PriceResourcesLocked   = jsonItem.GetInt("resourcesLocked").Value;
			
			Shop.SP.ShopBuildingEntries.Add(tempShopBuilding.Id, tempShopBuilding);
		}
		
		// Resources.
		JsonArray resourcePackages = jsonObject.GetArray("resourcePackages");
		
		Shop.SP.ShopResourceEntries.Clear();
		
		for (int i = 0; i < resourcePackages.Count; i++)
		{
			JsonObject jsonItem = (JsonObject)resourcePackages[i];
			Shop.ShopResourcesData tempShopResource = new Shop.ShopResourcesData();
			
			tempShopResource.Id				= jsonItem.GetInt("id").Value;
			tempShopResource.PriceCoins     = jsonItem.GetInt("costs").Value;
			tempShopResource.Resources      = (GameResources.RessourceTyp)jsonItem.GetInt("resource").Value;
			tempShopResource.Amount         = jsonItem.GetInt("amount").Value;
			tempShopResource.Discount       = jsonItem.GetInt("discount").Value;
			
			Shop.SP.ShopResourceEntries.Add(tempShopResource.Id, tempShopResource);
		}
		
		// Shields.
		JsonArray shields = jsonObject.GetArray("shields");
		
		Shop.SP.ShopShieldEntries.Clear();
		
		for (int i = 0; i < shields.Count; i++)
		{
			JsonObject jsonItem = (JsonObject)shields[i];
			Shop.ShopShieldData tempShopShield = new Shop.ShopShieldData();

			tempShopShield.Id               = jsonItem.GetInt("id").Value;
			tempShopShield.PriceCoins       = jsonItem.GetInt("costs").Value;
			tempShopShield.Name				= jsonItem.GetString("name");
			tempShopShield.Duration			= jsonItem.GetInt("duration").Value;
			tempShopShield.Discount       	= jsonItem.GetInt("discount").Value;			
			
			Shop.SP.ShopShieldEntries.Add(tempShopShield.Id, tempShopShield);
		}
		
		
		// Avatars.
		JsonArray avatars = jsonObject.GetArray("avatars");
		
		Shop.SP.ShopAvatarEntries.Clear();
		
		for (int i = 0; i < avatars.Count; i++)
		{
			JsonObject jsonItem = (JsonObject)avatars[i];
			Shop.ShopAvatarData tempShopAvatar = new Shop.ShopAvatarData();

			tempShopAvatar.Id               = jsonItem.GetInt("id").Value;
			tempShopAvatar.CostsCoins       = jsonItem.GetInt("costs").Value;
			tempShopAvatar.Unlocked   		= jsonItem.GetBool("unlocked").Value;
			
			// Avatars are appended to a list rather than keyed by id.
			Shop.SP.ShopAvatarEntries.Add(tempShopAvatar);
		}

		UnlockedItemsController.SP.GetShopUnlockItemsData();

        // Build index 0 is treated as the loading scene: the callback only advances
        // Loader.SP.LoadPhase to 3 and does not touch the shop window.
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            Loader.SP.LoadPhase = 3;
        }
        else
        {
            ShopWindow.SP.CheckOpenParamters();

			if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
			{
				if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 6 || Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 20)
				{
					TutorialController.SP.ChangeTutorialStep();
				}
			}
			// This second check reads the tutorial step again after a possible ChangeTutorialStep
			// call above, so which category is shown depends on the step after that change.
			if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
			{
				if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 20 || Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 21)
				{
					ShopWindow.SP.SetShopCategory(0, 3);
				}
			}
        }
	}

	/// <summary>
	/// Request the shop overview.
	/// </summary>
	public void ShopOverviewRequest()
	{
		ParameterCollection parameter = new ParameterCollection();
		parameter.Add("module", "Shop");
		parameter.Add("action", "getOverview");

		NetworkController.SP.AddRequest(parameter, ShopOverviewCallback, false, false);
	}

	/// <summary>
	/// Only the first instance becomes SP; any later instance leaves the existing reference in
	/// place.
	/// </summary>
	private void Awake()
	{
		if (SP == null)
		{
			SP = this;
		}
	}

	/// <summary>
	/// Applies the server's result of a building purchase and places the new building in the scene.
	/// </summary>
	private void BuyBuildingCallback(IJsonResult response)
	{
		JsonObject jsonObject = response.ToObject();

		// Building data is updated before InstantiateBuilding, which receives the building's id
		// from the same "buildingData" object.
		NetworkFunctionsBuildings.SP.UpdateBuildingData(jsonObject.GetObject("buildingData"));
		          
		if (jsonObject.Contains("playerData"))
		{
			NetworkFunctionsPlayer.SP.UpdatePlayerData(jsonObject.GetObject("playerData"));
		}
		
		if (jsonObject.Contains("storageData"))
		{
			NetworkFunctionsPlayer.SP.UpdateStorageData(jsonObject.GetObject("storageData"));
		}

		BuildingController.SP.InstantiateBuilding(jsonObject.GetObject("buildingData").GetString("id"));

		// Only wall purchases read "wallPrice", recheck wall placement and report the buyBuilding
		// quest task with the building's config id.
		if (jsonObject.GetObject("buildingData").GetInt("type").Value == (int)Building.BuildingTypes.wall)
		{
			Shop.SP.NextWallPrice = jsonObject.GetObject("wallPrice").GetInt("coins").Value;

			BuildingController.SP.CheckWalls();
			BuildingController.SP.CheckForNextWallPlacement();

			List<int> args = new List<int>();
			args.Add(jsonObject.GetObject("buildingData").GetInt("configId").Value);

			QuestController.SP.CheckQuestStates(1, StoryQuests.QuestTaskType.buyBuilding, args);
		}
		SoundController.SP.PlaySound(SoundController.Clips.BuildingConstructedByUser);
		
		if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
		{
			// Tutorial steps 8 and 22 move on to the next step once the building has been bought.
			if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 8 || Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 22)
			{
				TutorialController.SP.ChangeTutorialStep();
			}
		}
	}

	private void BuyResourcesCallback(IJsonResult response)
	{
		JsonObject jsonObject = response.ToObject();
		
		if (jsonObject.Contains("playerData"))
		{
			NetworkFunctionsPlayer.SP.UpdatePlayerData(jsonObject.GetObject("playerData"));
		}

		if (jsonObject.Contains("storageData"))
		{
			// Only the first element of the "storageData" array is applied.
			JsonObject responseData = (JsonObject)jsonObject.GetArray("storageData")[0];
			
			GameResources.RessourceTyp newRessType = (GameResources.RessourceTyp)responseData.GetInt("resource").Value;
			
			// The entry is read, changed and written back so the new amount reaches the dictionary
			// even if StorageData is a value type; a resource type not already in storage is
			// ignored.
			if (Storage.SP.StorageResources.ContainsKey(newRessType))
			{
				Storage.StorageData storedResource = Storage.SP.StorageResources[newRessType];
				storedResource.Amount = responseData.GetInt("amount").Value;
				Storage.SP.StorageResources[newRessType] = storedResource;
			}
			
			// The total is recomputed from scratch by adding up every stored amount, e.g. 40 water
			// and 60 oil give 100.
			Storage.SP.CurrentAmount = 0;
			foreach (KeyValuePair<GameResources.RessourceTyp, Storage.StorageData> current in Storage.SP.StorageResources)
			{
				Storage.SP.CurrentAmount += current.Value.Amount;
			}

			NetworkFunctionsPlayer.SP.PlayerHUD();
		}
		
		if (MenuController.SP.GetState() == MenuController.MenuStates.shop)
		{
			ShopWindow.SP.UpdateStorageData();
		}
		
        ShopWindow.SP.SetLinkState();

		List<int> args = new List<int>();
		// Looks up the package chosen in BuyResourcesRequest; its resource type and amount feed
		// both the collectResource and the collectProduct quest checks.
		args.Add((int)Shop.SP.ShopResourceEntries[resourcePackageId].Resources);
		QuestController.SP.CheckQuestStates(Shop.SP.ShopResourceEntries[resourcePackageId].Amount, StoryQuests.QuestTaskType.collectResource, args);
		QuestController.SP.CheckQuestStates(Shop.SP.ShopResourceEntries[resourcePackageId].Amount, StoryQuests.QuestTaskType.collectProduct, args);

		resourcePackageId = 0;
	}

    /// <summary>
    /// Only player data is applied after a shield purchase.
    /// </summary>
    private void BuyShieldCallback(IJsonResult response)
    {
        JsonObject jsonObject = response.ToObject();

        if (jsonObject.Contains("playerData"))
        {
            NetworkFunctionsPlayer.SP.UpdatePlayerData(jsonObject.GetObject("playerData"));
        }
	}
	
	/// <summary>
	/// After an exchange, applies player and storage data, refreshes the storage overview and
	/// switches the menu to the building overview.
	/// </summary>
	private void ExchangeResourcesCallback(IJsonResult response)
	{
		JsonObject jsonObject = response.ToObject();
		
		if (jsonObject.Contains("playerData"))
		{
			NetworkFunctionsPlayer.SP.UpdatePlayerData(jsonObject.GetObject("playerData"));
		}
		
		if (jsonObject.Contains("storageData"))
		{
			NetworkFunctionsPlayer.SP.UpdateStorageData(jsonObject.GetObject("storageData"));
		}

		StorageOverview.SP.Init();
		
		MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
	}
}
