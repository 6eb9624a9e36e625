/*
 * Sends building requests to the server through NetworkController and applies the JSON responses
 * to the shared building state in Building.SP, then refreshes pins, player data, storage, upgrade
 * windows, quests, achievements and tutorial steps. Each request method builds a
 * ParameterCollection with module "Building", an action and ids, and registers one of the private
 * callbacks. Most callbacks pass each returned building object through UpdateBuildingData, which
 * builds a fresh BuildingData and replaces or adds the entry in SectorBuildings. The isUpgrade and
 * isBuilding fields carry state from a request to its callback, where they select the quest check
 * and are reset. The instance is reached through the static SP, which Awake sets only while it is
 * still null, so the first instance to wake keeps it.
 */
using System; 
using System.Collections.Generic; 
using System.Diagnostics.CodeAnalysis; 
using UnityEngine;
using Assets;

/**
 * Controls the network functions for the buildings
 */
public class NetworkFunctionsBuildings : MonoBehaviour
{
    /// <summary>
    /// The suppression lets SP stay a public static field, so other components can reach the
    /// instance that Awake registers without holding a reference.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static NetworkFunctionsBuildings SP;
    /// <summary>
    /// Set by FinishUpgradeInstant, by InstantUpgradeBuildingRequest, and by GetInfoRequest when
    /// the stored building is Upgrading. GetInfoCallback and UpgradeBuildingCallback read it to run
    /// the upgradeBuilding quest check, and both reset it to false.
    /// </summary>
    private bool isUpgrade = false;
    /// <summary>
    /// Set only by GetInfoRequest when the stored building is in the Building state, and read only
    /// by GetInfoCallback. There it triggers the buyBuilding quest and achievement checks, but only
    /// when isUpgrade is not also set, and it is then reset.
    /// </summary>
    private bool isBuilding = false;

    /**
     * Inits the class
     */
    private void Awake()
    {
        // set static variable
        if (SP == null) SP = this;
    }

    /**
     * Sends a finish building instant request
     * @param buildingID The id of the new building
     */
    public void FinishBuildingInstant(string buildingID)
    {
        // build form for request
        ParameterCollection form = new ParameterCollection();
        // Every form names the server module and an action, and the building id is sent as text. A
        // null id throws on the ToString call before any request is queued.
        form.Add("module", "Building");
        form.Add("action", "finishInstant");
        form.Add("id", buildingID.ToString());

        // send request
        NetworkController.SP.AddRequest(form, this.FinishBuildingCallback, false, false);
    }

    /**
     * Sends a finish upgrade instant request
     * @param buildingID The id of the new building
     */
    public void FinishUpgradeInstant(string buildingID)
    {
        // remember the upgrade for the quest check in the callback
        this.isUpgrade = true;

        // build form for request
        ParameterCollection form = new ParameterCollection();
        // The finishUpgradeInstant response goes to UpgradeBuildingCallback, not
        // FinishBuildingCallback. The isUpgrade flag set above therefore makes that callback run
        // the upgradeBuilding quest check.
        form.Add("module", "Building");
        form.Add("action", "finishUpgradeInstant");
        form.Add("id", buildingID.ToString());

        // send request
        NetworkController.SP.AddRequest(form, this.UpgradeBuildingCallback, false, false);
    }
    
    /**
     * Sends a building information request
     * @param buildingID The id of the new building
     */
    public void GetInfoRequest(string buildingID)
    {
        // remember the upgrade for the quest check in the callback
        if (Building.SP.SectorBuildings[buildingID].State == Building.BuildingStates.Upgrading)
        {
            // The flags record the state stored locally when the request is sent. GetInfoCallback
            // can still tell which quest task applies after UpdateBuildingData has replaced the
            // entry with the server's data.
            this.isUpgrade = true;
        }

        // remember the construction for the quest check in the callback
        if (Building.SP.SectorBuildings[buildingID].State == Building.BuildingStates.Building)
        {
            // Neither flag is cleared here. A flag set by an earlier request stays set until
            // GetInfoCallback or UpgradeBuildingCallback resets it.
            this.isBuilding = true;
        }

        // build form for request
        ParameterCollection form = new ParameterCollection();
        // GetSkipCostsRequest and GetUpgradeDataRequest send the same getInfo action. Only the
        // callback differs, so what happens to the response depends on which of the three methods
        // sent it.
        form.Add("module", "Building");
        form.Add("action", "getInfo");
        form.Add("id", buildingID.ToString());

        // send request
        NetworkController.SP.AddRequest(form, this.GetInfoCallback, false, false);
    }
    
    /**
     * Get the form for a move request
     * @param id The id of the building to move
     * @param posX The new position X
     * @param posY The new position Y
     * @param rotate The new building rotation
     * @param buildingNumber building number in the array
     * @param isWall If it is a wall
     * @param oldForm ParameterCollection with old data
     */
    public ParameterCollection GetMoveManyBuildingsForm(string id, float posX, float posY, float rotate, int buildingNumber, bool isWall, ParameterCollection oldForm = null)
    {
        // build form for request
        ParameterCollection form = new ParameterCollection();
        // Passing null starts a new batch, and the module, action and isWall header is written
        // only then. Passing an earlier form reuses it and only appends another indexed entry, so
        // isWall always comes from the first call of a batch.
        if (oldForm == null)
        {
            form.Add("module", "Building");
            form.Add("action", "move");
            form.Add("isWall", isWall);
        }
        else
        {
            // The collection allocated above is dropped. The caller's form is mutated in place and
            // returned, so the caller's variable and the return value refer to the same
            // collection.
            form = oldForm;
        }

        // Each entry is keyed by buildingNumber. For example, buildingNumber 2 with id "b" adds
        // "id[2]", "posX[2]", "posY[2]" and "rotation[2]". Callers must give each building in a
        // batch its own number so entries do not collide.
        form.Add("id[" + buildingNumber + "]", id.ToString());
        form.Add("posX[" + buildingNumber + "]", posX.ToString());
        form.Add("posY[" + buildingNumber + "]", posY.ToString());
        form.Add("rotation[" + buildingNumber + "]", rotate.ToString());

        // The finished form is meant to be sent through MoveManyBuildingsRequest, whose callback
        // applies the returned positions.
        return form;
    }

    /**
     * Sends a not available building window request
     * @param buildingID The id of the new building
     */
    public void GetSkipCostsRequest(string buildingID)
    {
        // build form for request
        ParameterCollection form = new ParameterCollection();
        // The response only opens the finish popup in GetSkipCostsCallback. The stored building
        // data is not updated from it.
        form.Add("module", "Building");
        form.Add("action", "getInfo");
        form.Add("id", buildingID.ToString());

        // send request
        NetworkController.SP.AddRequest(form, this.GetSkipCostsCallback, false, false);
    }

    /**
     * Sends a request to get upgrade data
     * @param id ID to get upgrade data from 
     */
    public void GetUpgradeDataRequest(string id)
    {
        // build form for request
        ParameterCollection form = new ParameterCollection();
        // GetUpgradeDataCallback refreshes CurrentUpgradeData and MaxUpgradeData from this
        // response and may open the upgrade popup.
        form.Add("module", "Building");
        form.Add("action", "getInfo");
        form.Add("id", id.ToString());

        // send request
        NetworkController.SP.AddRequest(form, this.GetUpgradeDataCallback, false, false);
    }

    /**
     * Sends a instant upgrade building request
     * @param id ID
     * @param upgradeId The id of the upgrade
     */
    public void InstantUpgradeBuildingRequest(string id, int upgradeId)
    {
        // remember the upgrade for the quest check in the callback
        this.isUpgrade = true;

        // build form for request
        ParameterCollection form = new ParameterCollection();
        form.Add("module", "Building");
        form.Add("action", "upgradeInstant");
        form.Add("id", id.ToString());
        // Both the building id and the chosen upgradeId are sent. The response goes through
        // UpgradeBuildingCallback, where the isUpgrade flag set above selects the upgradeBuilding
        // quest check.
        form.Add("upgradeId", upgradeId.ToString());

        // send request
        NetworkController.SP.AddRequest(form, this.UpgradeBuildingCallback, false, false);
    }

    /**
     * Sends a move many buildings request
     * @param form The request form
     */
    public void MoveManyBuildingsRequest(ParameterCollection form)
    {
        // send request
        NetworkController.SP.AddRequest(form, this.UpdateMovementCallback, false, false);
    }

    /**
     * Sends a remove building request
     * @param id ID
     */
    public void RemoveBuildingRequest(string id)
    {
        // build form for request
        ParameterCollection form = new ParameterCollection();
        // The response only refreshes player data in RemoveBuildingCallback. The local
        // SectorBuildings entry is not changed by this file's handling of it.
        form.Add("module", "Building");
        form.Add("action", "remove");
        form.Add("id", id.ToString());

        // send request
        NetworkController.SP.AddRequest(form, this.RemoveBuildingCallback, false, false);
    }
    
    /**
     * Update the server response data of all buildings from the player
     * @param table Table with building data
     */
    public void UpdateAllBuildings(JsonObject table)
    {
        // Build Array with new building data
        JsonArray buildings = table.GetArray("buildings");

        // clear old data
        Building.SP.VictorySectorBuildings.Clear();

        // Pins are cleared only when a BuildingController instance has registered itself in its
        // SP.
        if (BuildingController.SP != null)
        {
            BuildingController.SP.SectorPins.Clear();
        }

        // Each entry is rebuilt by UpdateBuildingData, which re-adds it to the just-cleared
        // VictorySectorBuildings and replaces or adds it in SectorBuildings. SectorBuildings
        // itself is not cleared, so ids missing from the response keep their old entries there.
        for (int i = 0; i < buildings.Count; i++)
        {
            // The element is cast directly, so a non-object entry in the array throws
            // InvalidCastException.
            JsonObject buildingData = (JsonObject)buildings[i];
            this.UpdateBuildingData(buildingData);
        }

        // set new building count
        Building.SP.BuildingCount = Building.SP.VictorySectorBuildings.Count;
    }
    
    /**
     * Update the server response data of a specific building
     * @param table Table with building data
     */
    public void UpdateBuildingData(JsonObject table)
    {
        // create new building class
        Building.BuildingData newBuilding = new Building.BuildingData();

        // fill data with server response
        newBuilding.ID = table.GetString("id");
        newBuilding.Name = table.GetString("name");
        // GetInt yields a nullable value here. Both .Value and the explicit enum casts throw
        // InvalidOperationException when a field has no value, so every key read in this method
        // must be present in the response.
        newBuilding.Type = (Building.BuildingTypes)table.GetInt("type");
        newBuilding.Level = table.GetInt("level").Value;
        newBuilding.ConfigId = table.GetInt("configId").Value;
        newBuilding.State = (Building.BuildingStates)table.GetInt("state");
        newBuilding.NextState = table.GetInt("nextState").Value;
        newBuilding.ModelId = table.GetInt("model").Value;
        newBuilding.MaxModelId = table.GetInt("maxModelId").Value;
        newBuilding.DestroyedModelId = table.GetObject("size").GetInt("width").Value;
        newBuilding.BuildingSiteModelId = table.GetObject("size").GetInt("width").Value;
        // The server's 2D coordinates are packed into a Vector4: server x goes to X, Y is fixed at
        // 0, server y goes to Z, and rotation goes to W. For example, x 4, y 7 and rotation 90
        // give (4, 0, 7, 90).
        newBuilding.Position = new Vector4(table.GetObject("position").GetInt("x").Value, 0, table.GetObject("position").GetInt("y").Value, table.GetInt("rotation").Value);
        // Width maps to X and height to Z, with Y fixed at 1. For example, width 3 and height 2
        // give (3, 1, 2).
        newBuilding.Size = new Vector3(table.GetObject("size").GetInt("width").Value, 1, table.GetObject("size").GetInt("height").Value);
        newBuilding.Health = table.GetObject("health").GetInt("current").Value;
        newBuilding.HealthMax = table.GetObject("health").GetInt("maximum").Value;
        newBuilding.UpgradeLevel = table.GetInt("nextUpgradeLevel").Value;
        // The notification starts off. Only the resource and production branches, which run only
        // in the owned sector outside base tests, can turn it on.
        newBuilding.ShowNotification = false;
        newBuilding.AttackPoints = new List<Vector2>();
        // SetAttackPoints is called after position, size and the other fields above are filled,
        // since it receives the whole newBuilding. Its result replaces the empty list assigned
        // just before.
        newBuilding.AttackPoints = Building.SP.SetAttackPoints(newBuilding);

        // set defense data
        if (newBuilding.Type == Building.BuildingTypes.defense)
        {
            // The defense data is copied into a local, filled, and assigned back at the end of
            // this block. This stores the result whether DefenseData is a struct or a class.
            Building.DefenseData newDefense = newBuilding.Defense;
            newDefense.AttackRange = table.GetObject("data").GetInt("range").Value;
            newDefense.Damage = table.GetObject("data").GetInt("damage").Value;
            // Speeds arrive as doubles and are narrowed to float. GetDouble's result is cast
            // directly rather than through .Value.
            newDefense.AttackSpeed = (float)table.GetObject("data").GetDouble("speed");
            newDefense.MaxAttackSpeed = (float)table.GetObject("data").GetDouble("maxSpeed");
            newDefense.AttackScope = table.GetObject("data").GetInt("scope").Value;

            // The first pass only counts slots: ground adds two (close and range combat) and air
            // adds one. The length is therefore 0 to 3; for example, ground true and air false
            // gives 2.
            int indexArray = 0;
            if (table.GetObject("data").GetBool("ground").Value)
            {
                indexArray += 2;
            }

            if (table.GetObject("data").GetBool("air").Value)
            {
                indexArray++;
            }

            // A defense with neither ground nor air set gets an empty AttackType array rather than
            // null.
            newDefense.AttackType = new FightingUnits.AttackTypes[indexArray];

            // The counter restarts at 0 so the second pass writes from the start, always in the
            // order closeCombat, rangeCombat, air. With both flags set the array is [closeCombat,
            // rangeCombat, air]; with only air set it is [air].
            indexArray = 0;
            if (table.GetObject("data").GetBool("ground").Value)
            {
                newDefense.AttackType[indexArray] = FightingUnits.AttackTypes.closeCombat;
                indexArray++;
                newDefense.AttackType[indexArray] = FightingUnits.AttackTypes.rangeCombat;
                indexArray++;
            }

            if (table.GetObject("data").GetBool("air").Value)
            {
                newDefense.AttackType[indexArray] = FightingUnits.AttackTypes.air;
                indexArray++;
            }

            // Writes the filled local back onto the building.
            newBuilding.Defense = newDefense;
        }

        // only in the main sector
        if (Sector.SP.CurrentSector.IsOwner && !Fight.SP.IsBaseTest)
        {
            // set production/storage data
            Building.StorageData newStorage = newBuilding.Storage;
            // Outside the player's own sector, or during a base test, this whole block is skipped.
            // Storage, IsProducing, ProductionRate and ProductionQueue then keep the defaults of
            // the fresh BuildingData, and no per-type production data is forwarded to the other
            // network classes.
            if (newBuilding.Type == Building.BuildingTypes.resource)
            {
                // Set power/resource bonus
                NetworkFunctionsResources.SP.SetResourceProductionForBuilding(table);

                // The full building table is handed to NetworkFunctionsResources before this
                // branch reads its own storage and production fields from the same "data" object.
                newBuilding.IsProducing = table.GetObject("data").GetBool("producing").Value;
                newBuilding.ShowNotification = table.GetObject("data").GetObject("storage").GetBool("notification").Value;

                // The collect notification only shows while the building is Normal, whatever the
                // server sends.
                if (newBuilding.State != Building.BuildingStates.Normal)
                {
                    // For example, the server sending notification true while the building is
                    // Upgrading yields false here.
                    newBuilding.ShowNotification = false;
                }

                newStorage.Amount = table.GetObject("data").GetObject("storage").GetInt("current").Value;
                newStorage.MaxAmount = table.GetObject("data").GetObject("storage").GetInt("maximum").Value;
                // The resource id is cast from the nullable int, so a missing "resource" key
                // throws here.
                newStorage.Resource = (GameResources.RessourceTyp)table.GetObject("data").GetInt("resource");
                newBuilding.ProductionRate = table.GetObject("data").GetInt("productionRate").Value;
            }
            else if (newBuilding.Type == Building.BuildingTypes.barracks || newBuilding.Type ==Building.BuildingTypes.warfactory || newBuilding.Type == Building.BuildingTypes.airfield || newBuilding.Type == Building.BuildingTypes.archery)
            {
                // set production queue
                newBuilding.ProductionQueue = table.GetObject("data").GetInt("maxProductions").Value;

                // set production
                JsonArray productions = table.GetObject("data").GetArray("productions");

                // Production is inferred from the list length: two queued entries give true and an
                // empty array gives false. The queue contents are handled by
                // NetworkFunctionsBarracks from the same table.
                if (productions.Count > 0)
                {
                    newBuilding.IsProducing = true;
                }
                else
                {
                    newBuilding.IsProducing = false;
                }

                NetworkFunctionsBarracks.SP.SetProductionForBuilding(table);
            }
            else if (newBuilding.Type == Building.BuildingTypes.production)
            {
                // set storage data
                newStorage.Amount = table.GetObject("data").GetObject("storage").GetInt("current").Value;
                // Unlike the resource branch, this branch ignores the server's notification flag
                // and derives it below from production state and stored amount.
                newStorage.MaxAmount = table.GetObject("data").GetObject("storage").GetInt("maximum").Value;
                newStorage.Resource = (GameResources.RessourceTyp)table.GetObject("data").GetInt("resource");
                newBuilding.ProductionRate = table.GetObject("data").GetInt("productionRate").Value;
                newBuilding.IsProducing = table.GetObject("data").GetBool("producing").Value;

                // change notification icon state
                if (!newBuilding.IsProducing && newStorage.Amount > 0)
                {
                    // The collect notification shows only when production has stopped and
                    // something is stored. For example, producing false with amount 40 gives true,
                    // producing true with amount 40 gives false, and producing false with amount 0
                    // gives false.
                    newBuilding.ShowNotification = true;
                }
                else
                {
                    newBuilding.ShowNotification = false;
                }

                // Detailed production data is forwarded using the whole building table.
                NetworkFunctionsProduction.SP.SetProductionForBuilding(table);
            }
            else if (newBuilding.Type == Building.BuildingTypes.house)
            {
                // Houses never produce. Their storage fields are reused to hold the current and
                // maximum settler count from "settlers".
                newBuilding.IsProducing = false;

                newStorage.Amount = table.GetObject("data").GetObject("settlers").GetInt("current").Value;
                newStorage.MaxAmount = table.GetObject("data").GetObject("settlers").GetInt("maximum").Value;
            }
            else if (newBuilding.Type == Building.BuildingTypes.research)
            {
                // set production
                JsonArray productions = table.GetObject("data").GetArray("productions");

                // Research uses the same non-empty productions test as the military buildings but
                // sets no ProductionQueue, and forwards the table to NetworkFunctionsAcademy.
                if (productions.Count > 0)
                {
                    newBuilding.IsProducing = true;
                }
                else
                {
                    newBuilding.IsProducing = false;
                }

                NetworkFunctionsAcademy.SP.SetProductionForBuilding(table);
            }

            // save new building data storage
            newBuilding.Storage = newStorage;
        }

        // update building data
        if (Building.SP.SectorBuildings.ContainsKey(table.GetString("id")))
        {
            // An existing entry is replaced only when it has a building object with an
            // AbstractBuilding component. In that case the info display timer is destroyed before
            // the GameObject, and the model is rebuilt. If the entry exists without such an
            // object, the stored data is left unchanged and newBuilding is not stored.
            if (Building.SP.SectorBuildings[table.GetString("id")].Building != null && Building.SP.SectorBuildings[table.GetString("id")].Building.GetComponent<AbstractBuilding>() != null)
            {
                Building.SP.SectorBuildings[table.GetString("id")].Building.GetComponent<AbstractBuilding>().DestroyInfoDisplayTime();
                GameObject.Destroy(Building.SP.SectorBuildings[table.GetString("id")].Building.gameObject);
                // The new data must be stored before InstantiateBuilding, which receives only the
                // id.
                Building.SP.SectorBuildings[table.GetString("id")] = newBuilding;

                // instantiate new building
                BuildingController.SP.InstantiateBuilding(newBuilding.ID);
            }
        }
        else
        {
            // New ids are stored without creating a model. FinishBuildingCallback and
            // GetInfoCallback remove the old entry first to reach this branch, then call
            // UpdateAllBuildings to refresh the pins.
            Building.SP.SectorBuildings.Add(newBuilding.ID, newBuilding);
        }

        // add to victory sector buildings
        if (!Building.SP.VictorySectorBuildings.ContainsKey(table.GetString("id")) && newBuilding.Type != Building.BuildingTypes.wall)
        {
            // Walls never enter VictorySectorBuildings, so the BuildingCount set in
            // UpdateAllBuildings excludes them. An id already present keeps its earlier object;
            // UpdateAllBuildings clears the collection first so each id is added fresh.
            Building.SP.VictorySectorBuildings.Add(newBuilding.ID, newBuilding);
        }

        // set new timestamp 
        if (table.GetInt("currentTime").Value > 0)
        {
            // Only a positive currentTime resets the timer base, so 0 or a negative value leaves
            // it unchanged. A missing key still throws in the condition through .Value.
            TimerController.NewTimestamp(table.GetInt("currentTime").Value);
        }
    }

    /**
     * Update the movement of many buildings
     * @param response Callback from the build request
     */
    public void UpdateMovementCallback(IJsonResult response)
    {
        // Only the stored positions are changed; no model is moved or re-instantiated here.
        JsonObject table = response.ToObject();

        // Build array with building data
        JsonArray array = table.GetArray("buildingData");

        for (int i = 0; i < array.Count; i++)
        {
            JsonObject building = (JsonObject)array[i];
            // Each returned id must already exist in SectorBuildings, or the indexer fails.
            // Position can be assigned through the indexer only because BuildingData is a class,
            // so the stored object itself is changed. The mapping is the same as in
            // UpdateBuildingData: x to X, y to Z, rotation to W.
            string id = building.GetString("id");

            // set new position
            Building.SP.SectorBuildings[id].Position = new Vector4(
                building.GetObject("position").GetInt("x").Value,
                0,
                building.GetObject("position").GetInt("y").Value,
                building.GetInt("rotation").Value);
        }
    }

    /**
     * Update the server response data of specific upgrade
     * @param building Table with upgrade data and building id
     */
    public void UpdateUpgradeData(JsonObject building)
    {
        // Update building upgrade data
        Building.UpgradeData currentUpgradeData;
        // The method takes the whole response. The building id comes from "buildingData", and
        // every other value comes from its "upgradeInfo" object.
        currentUpgradeData = new Building.UpgradeData();
        JsonObject table = building.GetObject("upgradeInfo");
        currentUpgradeData.BuildingId = building.GetObject("buildingData").GetString("id");

        currentUpgradeData.IsActive = table.GetBool("upgradeActive").Value;
        currentUpgradeData.NextUpgradeLevel = table.GetInt("nextUpgradeLevel").Value;

        // Costs and next-level stats are read only when a next upgrade is available. Otherwise
        // UpgradeID -1 marks that no further upgrade exists, and every other field keeps its
        // default.
        if (table.GetBool("nextUpgradeAvailable").Value)
        {
            currentUpgradeData.UpgradeID = table.GetObject("nextUpgrade").GetInt("id").Value;
            currentUpgradeData.ModelId = table.GetObject("nextUpgrade").GetInt("model").Value;
            currentUpgradeData.RequiredWorkers = table.GetObject("nextUpgrade").GetInt("requiredWorkers").Value;
            currentUpgradeData.Duration = table.GetObject("nextUpgrade").GetInt("duration").Value;
            currentUpgradeData.MinLevel = table.GetObject("nextUpgrade").GetInt("requiredLevel").Value;
            currentUpgradeData.ProductionQueue = table.GetObject("nextUpgrade").GetInt("queue").Value;
            currentUpgradeData.Health = table.GetObject("nextUpgrade").GetInt("health").Value;
            currentUpgradeData.Damage = table.GetObject("nextUpgrade").GetInt("damage").Value;
            currentUpgradeData.ProductionRate = table.GetObject("nextUpgrade").GetInt("productionRate").Value;
            currentUpgradeData.Storage = table.GetObject("nextUpgrade").GetInt("storage").Value;
            currentUpgradeData.AttackRange = table.GetObject("nextUpgrade").GetInt("attackRange").Value;
            currentUpgradeData.AttackSpeed = table.GetObject("nextUpgrade").GetInt("attackSpeed").Value;
            currentUpgradeData.Settlers = table.GetObject("nextUpgrade").GetInt("settlers").Value;
            currentUpgradeData.MaximumActiveUnits = table.GetObject("nextUpgrade").GetInt("maxUnits").Value;

            // The coin price is nested under "price". Resource keys differ from field names in
            // places: "minerals" maps to Mineral, "ore" to IronOre and "crystals" to Crystal.
            currentUpgradeData.PriceCoins = table.GetObject("nextUpgrade").GetObject("price").GetInt("coins").Value;
            currentUpgradeData.Resources.Hydrogen = table.GetObject("nextUpgrade").GetObject("resources").GetInt("hydrogen").Value;
            currentUpgradeData.Resources.Oil = table.GetObject("nextUpgrade").GetObject("resources").GetInt("oil").Value;
            currentUpgradeData.Resources.Mineral = table.GetObject("nextUpgrade").GetObject("resources").GetInt("minerals").Value;
            currentUpgradeData.Resources.Water = table.GetObject("nextUpgrade").GetObject("resources").GetInt("water").Value;
            currentUpgradeData.Resources.IronOre = table.GetObject("nextUpgrade").GetObject("resources").GetInt("ore").Value;
            currentUpgradeData.Resources.Algae = table.GetObject("nextUpgrade").GetObject("resources").GetInt("algae").Value;
            currentUpgradeData.Resources.ProteinPowder = table.GetObject("nextUpgrade").GetObject("resources").GetInt("protein_powder").Value;
            currentUpgradeData.Resources.Fuel = table.GetObject("nextUpgrade").GetObject("resources").GetInt("fuel").Value;
            currentUpgradeData.Resources.Crystal = table.GetObject("nextUpgrade").GetObject("resources").GetInt("crystals").Value;
            currentUpgradeData.Resources.EnergyDrink = table.GetObject("nextUpgrade").GetObject("resources").GetInt("energy_drink").Value;
            currentUpgradeData.Resources.Ammo = table.GetObject("nextUpgrade").GetObject("resources").GetInt("ammo").Value;
            currentUpgradeData.Resources.Gas = table.GetObject("nextUpgrade").GetObject("resources").GetInt("gas").Value;

            // The locked-resource price comes from nextUpgrade. The instant-upgrade coin cost
            // comes from the top level of upgradeInfo.
            currentUpgradeData.PriceResourcesLocked = table.GetObject("nextUpgrade").GetInt("resourcesLocked").Value;
            currentUpgradeData.InstantUpgradeCosts = table.GetInt("coinsPriceInstantUpgrade").Value;
        }
        else
        {
            // Set max upgrade reached
            currentUpgradeData.UpgradeID = -1;
        }

        // Stored globally, so windows such as the upgrade popup read the latest values from
        // Building.SP rather than from this response.
        Building.SP.CurrentUpgradeData = currentUpgradeData;

        // Update the current and max values
        Building.UpgradeData maxUpgradeData;
        // The max-level data is a separate object. When "maxUpgrade" is absent it is stored with
        // all fields, including UpgradeID, at their defaults.
        maxUpgradeData = new Building.UpgradeData();

        // Check if next upgrade is max
        if (table.ContainsKey("maxUpgrade"))
        {
            maxUpgradeData.UpgradeID = table.GetObject("maxUpgrade").GetInt("id").Value;

            maxUpgradeData.ProductionQueue = table.GetObject("maxUpgrade").GetInt("queue").Value;
            maxUpgradeData.Health = table.GetObject("maxUpgrade").GetInt("health").Value;
            maxUpgradeData.Damage = table.GetObject("maxUpgrade").GetInt("damage").Value;
            maxUpgradeData.ProductionRate = table.GetObject("maxUpgrade").GetInt("productionRate").Value;
            maxUpgradeData.Storage = table.GetObject("maxUpgrade").GetInt("storage").Value;
            maxUpgradeData.AttackRange = table.GetObject("maxUpgrade").GetInt("attackRange").Value;
            maxUpgradeData.AttackSpeed = table.GetObject("maxUpgrade").GetInt("attackSpeed").Value;
            maxUpgradeData.Settlers = table.GetObject("maxUpgrade").GetInt("settlers").Value;
            maxUpgradeData.MaximumActiveUnits = table.GetObject("maxUpgrade").GetInt("maxUnits").Value;
        }

        Building.SP.MaxUpgradeData = maxUpgradeData;

        // update data on upgrade window if it's open
        if (BuildingOverviewWindow.SP.GetBuildingId() == currentUpgradeData.BuildingId && MenuController.SP.GetState() == MenuController.MenuStates.buildingOverview && BuildingOverviewWindow.SP.UpgradeContent.activeSelf)
        {
            // The window is refreshed only when all three hold: the overview shows this building,
            // the menu is in buildingOverview, and the upgrade content is active. The displayed
            // name uses the level from buildingData.
            BuildingOverviewWindow.SP.UpdateBuildingName(building.GetObject("buildingData").GetInt("level").Value);
            UpgradeBuilding.SP.UpdateInfo();
        }
    }

    /**
     * Sends a upgrade all walls request
     * @param ids ID list of all walls to upgrade
     */
    public void UpgradeAllWallsRequest(List<string> ids)
    {
        // build form for request
        ParameterCollection form = new ParameterCollection();
        form.Add("module", "Building");
        form.Add("action", "upgradeWalls");

        // Ids are sent as indexed keys: ["a", "b"] gives wallIds[0]=a and wallIds[1]=b. An empty
        // list sends only module and action.
        for (int i = 0; i < ids.Count; i++)
        {
            form.Add("wallIds[" + i + "]", ids[i]);
        }
        
        // send request
        NetworkController.SP.AddRequest(form, this.UpgradeWallsCallback, false, false);
    }

    /**
     * Sends a upgrade costs all walls request
     * @param ids ID list of all walls to buy the upgrade for
     */
    public void UpgradeAllWallsUpgradeCostsRequest(List<string> ids)
    {
        // build form for request
        ParameterCollection form = new ParameterCollection();
        form.Add("module", "Building");
        form.Add("action", "getWallUpgradeCosts");

        // Uses the same indexed wallIds layout as the upgrade request. The response goes to
        // UpgradeCostsWallsCallback, which builds the price list.
        for (int i = 0; i < ids.Count; i++)
        {
            form.Add("wallIds[" + i + "]", ids[i]);
        }

        // send request
        NetworkController.SP.AddRequest(form, this.UpgradeCostsWallsCallback, false, false);
    }
    
    /**
     * Sends a upgrade building request
     * @param id ID
     * @param upgradeId The id of the upgrade
     * @param buyWithCoins Buy the upgrade with coins or resources
     */
    public void UpgradeBuildingRequest(string id, int upgradeId, bool buyWithCoins)
    {
        // build form for request
        ParameterCollection form = new ParameterCollection();
        form.Add("module", "Building");
        form.Add("action", "upgrade");
        form.Add("id", id.ToString());
        form.Add("upgradeId", upgradeId.ToString());

        if (buyWithCoins)
        {
            // "locked" is added only when buying with coins. For a resource purchase the key is
            // omitted entirely rather than sent as 0.
            form.Add("locked", 1);
        }

        // send request
        NetworkController.SP.AddRequest(form, this.UpgradeBuildingCallback, false, false);
    }

    /**
     * Callback from the FinishBuildingRequest
     * @param response Callback from the request
     */
    private void FinishBuildingCallback(IJsonResult response)
    {
        // The old model, its info display timer and its entry are removed first.
        // UpdateBuildingData then takes its add branch, and UpdateAllBuildings rebuilds the pins
        // afterward.
        JsonObject table = response.ToObject();

        // destroy the old pin
        if (Building.SP.SectorBuildings.ContainsKey(table.GetObject("buildingData").GetString("id")))
        {
            Building.SP.SectorBuildings[table.GetObject("buildingData").GetString("id")].Building.gameObject.GetComponent<AbstractBuilding>().DestroyInfoDisplayTime();
            GameObject.Destroy(Building.SP.SectorBuildings[table.GetObject("buildingData").GetString("id")].Building.gameObject);
            Building.SP.SectorBuildings.Remove(table.GetObject("buildingData").GetString("id"));
        }

        // The finished-construction sound plays for every response, after removal and before the
        // data update.
        SoundController.SP.PlaySound(SoundController.Clips.FinishedConstruction);

        // update building data     
        this.UpdateBuildingData(table.GetObject("buildingData"));

        // update player data
        NetworkFunctionsPlayer.SP.UpdatePlayerData(table.GetObject("playerData"));

        // update pins
        BuildingController.SP.UpdateAllBuildings();

        // check if new storageData 
        if (table.ContainsKey("storageData"))
        {
            // Storage data is optional in the response and applied only when present.
            NetworkFunctionsPlayer.SP.UpdateStorageData(table.GetObject("storageData"));
        }

        // next timer state
        if (UpgradeController.SP.State == 1)
        {
            // next control action
            UpgradeController.SP.Upgrade(1);
        }
        else
        {
            // Update upgrade window
            this.UpdateUpgradeData(table);
        }

        //Tutorial Check
        if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            // Only tutorial step 10 advances the tutorial here. GetInfoCallback handles steps 9
            // and 10.
            if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 10)
            {
                TutorialController.SP.ChangeTutorialStep();
            }
        }

        // check quests
        List<int> buildingConfigIds = new List<int>();
        // The quest check receives a one-element list holding the finished building's configId,
        // with a count of 1 for the buyBuilding task.
        buildingConfigIds.Add(table.GetObject("buildingData").GetInt("configId").Value);
        QuestController.SP.CheckQuestStates(1, StoryQuests.QuestTaskType.buyBuilding, buildingConfigIds);
        // The type is compared as an int with the wall enum value, so finished walls count for
        // quests but not for the buy-buildings achievement.
        if (table.GetObject("buildingData").GetInt("type").Value != (int)Building.BuildingTypes.wall)
        {
            AchievmentController.SP.CheckAchievementStates(1, Achievements.AchievementType.buyBuildings);
        }
    }
    
    /**
     * Callback from the GetInfoRequest
     * @param response Callback from the request
     */
    private void GetInfoCallback(IJsonResult response)
    {
        // The branches below depend on the isUpgrade and isBuilding flags set by GetInfoRequest.
        JsonObject table = response.ToObject();

        // destroy the old pin
        if (Building.SP.SectorBuildings.ContainsKey(table.GetObject("buildingData").GetString("id")) && Building.SP.SectorBuildings[table.GetObject("buildingData").GetString("id")].Building != null)
        {
            // The old entry is removed only when it has a building object. An entry without one
            // stays, and UpdateBuildingData then leaves its data unchanged.
            Building.SP.SectorBuildings[table.GetObject("buildingData").GetString("id")].Building.gameObject.GetComponent<AbstractBuilding>().DestroyInfoDisplayTime();
            GameObject.Destroy(Building.SP.SectorBuildings[table.GetObject("buildingData").GetString("id")].Building.gameObject);
            Building.SP.SectorBuildings.Remove(table.GetObject("buildingData").GetString("id"));
        }

        // update building data     
        this.UpdateBuildingData(table.GetObject("buildingData"));

        // update player data
        NetworkFunctionsPlayer.SP.UpdatePlayerData(table.GetObject("playerData"));

        // update pins
        BuildingController.SP.UpdateAllBuildings();

        // check if new storageData 
        if (table.ContainsKey("storageData"))
        {
            NetworkFunctionsPlayer.SP.UpdateStorageData(table.GetObject("storageData"));
        }

        // check quests
        if (this.isUpgrade)
        {
            // isUpgrade is tested before isBuilding, so when both are set only the upgradeBuilding
            // quest runs.
            List<int> buildingConfigIds = new List<int>();
            buildingConfigIds.Add(table.GetObject("buildingData").GetInt("configId").Value);
            QuestController.SP.CheckQuestStates(1, StoryQuests.QuestTaskType.upgradeBuilding, buildingConfigIds);
        }
        else if (this.isBuilding)
        {
            List<int> buildingConfigIds = new List<int>();
            buildingConfigIds.Add(table.GetObject("buildingData").GetInt("configId").Value);
            QuestController.SP.CheckQuestStates(1, StoryQuests.QuestTaskType.buyBuilding, buildingConfigIds);

            if (table.GetObject("buildingData").GetInt("type").Value != (int)Building.BuildingTypes.wall)
            {
                AchievmentController.SP.CheckAchievementStates(1, Achievements.AchievementType.buyBuildings);
            }
        }
        else
        {
            // The construction sound plays only when neither flag was set, i.e. for plain info
            // refreshes.
            SoundController.SP.PlaySound(SoundController.Clips.FinishedConstruction);
        }

        // Both flags are reset whatever branch ran, so the next request starts with neither set.
        this.isUpgrade = false;
        this.isBuilding = false;

        //Tutorial Check
        if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            // Step 9 is first moved to 10 and then, like step 10, passed to ChangeTutorialStep.
            // For example, at step 9 the stored step becomes 10 before the change call.
            if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 9 || Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 10)
            {
                if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 9)
                {
                    // The player data is copied out, incremented and assigned back. The assignment
                    // stores the new step whether PlayerData is a struct or a class.
                    Player.PlayerData currentData = Player.SP.CurrentPlayerData;
                    currentData.Tutorial.TutorialStep++;
                    Player.SP.CurrentPlayerData = currentData;
                }

                TutorialController.SP.ChangeTutorialStep();
            }
        }
    }
    
    /**
     * Callback from the GetSkipCostsRequest
     * @param response Callback from the request
     */
    private void GetSkipCostsCallback(IJsonResult response)
    {
        // Only the Upgrading and Building states open the popup, and both pass the same nextState,
        // state and name. Any other state does nothing, and the stored building data is not
        // updated from this response.
        JsonObject json = response.ToObject();

        // building is currently being upgraded
        if (json.GetObject("buildingData").GetInt("state").Value == (int)Building.BuildingStates.Upgrading)
        {
            // show upgrade window
            FinishBuildingWindow.SP.ShowPopup(json.GetObject("buildingData").GetInt("nextState").Value, (Building.BuildingStates)json.GetObject("buildingData").GetInt("state"), json.GetObject("buildingData").GetString("name"));
        }
        else if (json.GetObject("buildingData").GetInt("state") == (int)Building.BuildingStates.Building)
        {
            // show building window
            FinishBuildingWindow.SP.ShowPopup(json.GetObject("buildingData").GetInt("nextState").Value, (Building.BuildingStates)json.GetObject("buildingData").GetInt("state"), json.GetObject("buildingData").GetString("name"));
        }
    }

    /**
     * Callback from the GetUpgradeDataRequest
     * @param response Callback from the request
     */
    private void GetUpgradeDataCallback(IJsonResult response)
    {
        // The upgrade data is refreshed first, so the popup initialised below reads the new
        // CurrentUpgradeData.
        JsonObject table = response.ToObject();
 
        // Update upgrade info
        this.UpdateUpgradeData(table);

        // build upgrade popup
        if (BuildingController.SP.GetPlaceMode() == PlaceMode.globalPlace)
        {
            // The popup opens only in global place mode; in any other mode only the stored upgrade
            // data changes.
            UpgradePopUp.SP.Init(table.GetObject("buildingData").GetString("id"));

            // switch to the upgrade popup menu state
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.upgradePopup);
        }
    }

    /**
     * Callback from the RemoveBuildingRequest
     * @param response Callback from the request
     */
    private void RemoveBuildingCallback(IJsonResult response)
    {
        // Only player data is refreshed from a remove response.
        JsonObject table = response.ToObject();

        // update player data        
        NetworkFunctionsPlayer.SP.UpdatePlayerData(table.GetObject("playerData"));
    }

    /**
     * Callback from the UpgradeBuildingRequest
     * @param response Callback from the request
     */
    private void UpgradeBuildingCallback(IJsonResult response)
    {
        // The building is updated before the animation check, so the animation runs on the
        // re-instantiated model when the entry existed.
        JsonObject table = response.ToObject();

        // update building data     
        this.UpdateBuildingData(table.GetObject("buildingData"));

        // Play new level up animation
        if (table.GetObject("buildingData").GetInt("state").Value == (int)Building.BuildingStates.Normal)
        {
            // The level-up animation plays only when the returned state is Normal; a building
            // still Upgrading gets none.
            BuildingController.SP.StartLevelUpAni(table.GetObject("buildingData").GetString("id"));
        }

        // update player data
        NetworkFunctionsPlayer.SP.UpdatePlayerData(table.GetObject("playerData"));

        // update storage
        if (table.ContainsKey("storageData"))
        {
            NetworkFunctionsPlayer.SP.UpdateStorageData(table.GetObject("storageData"));
        }

        // Walls are checked after every upgrade response, whatever the building type.
        BuildingController.SP.CheckWalls();

        // Tutorial Check
        if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            // Only tutorial step 25 advances the tutorial from here.
            if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 25)
            {
                TutorialController.SP.ChangeTutorialStep();
            }
        }

        // check quests
        if (this.isUpgrade)
        {
            // The upgradeBuilding quest is checked only when a preceding request set isUpgrade.
            List<int> buildingConfigIds = new List<int>();
            buildingConfigIds.Add(table.GetObject("buildingData").GetInt("configId").Value);
            QuestController.SP.CheckQuestStates(1, StoryQuests.QuestTaskType.upgradeBuilding, buildingConfigIds);
        }

        // The flag is reset unconditionally, so a later upgrade response does not count as an
        // upgrade unless its request sets it again.
        this.isUpgrade = false;

        // next timer state
        if (UpgradeController.SP.State == 1)
        {
            // next control action
            UpgradeController.SP.Upgrade(2);
        }
        else
        {
            // Update upgrade window
            this.UpdateUpgradeData(table);
        }
    }

    /**
     * Callback from the UpgradeAllWallsUpgradeCostsRequest
     * @param response Callback from the request
     */
    private void UpgradeCostsWallsCallback(IJsonResult response)
    {
        // The response must hold coin and worker costs. The resource object is optional, and each
        // resource is added only when its amount is above 0.
        JsonObject json = response.ToObject();

        // Get buy upgrade prices
        List<ResourceCheck.ResourceCostsData> prices = new List<ResourceCheck.ResourceCostsData>();

        // Coin and worker amounts are read with .Value, so missing keys throw before any popup is
        // shown.
        int priceCoins = json.GetObject("costs").GetInt("coins").Value;
        int priceWorkers = json.GetObject("costs").GetInt("workers").Value;

        // Create resources
        if (json.GetObject("costs").ContainsKey("resources"))
        {
            // Hydrogen
            if (json.GetObject("costs").GetObject("resources").GetInt("hydrogen").Value > 0)
            {
                // Prices keep a fixed order (hydrogen, oil, minerals, water, ore, algae, protein
                // powder, fuel, crystals, energy drink, ammo, gas) and skip zeros. For example,
                // oil 50, gas 10 and all others 0 give [oil 50, gas 10].
                ResourceCheck.ResourceCostsData newResource;
                newResource = new ResourceCheck.ResourceCostsData();
                newResource.Amount = json.GetObject("costs").GetObject("resources").GetInt("hydrogen").Value;
                newResource.Resource = GameResources.RessourceTyp.hydrogen;
                prices.Add(newResource);
            }

            // Oil
            if (json.GetObject("costs").GetObject("resources").GetInt("oil").Value > 0)
            {
                ResourceCheck.ResourceCostsData newResource;
                newResource = new ResourceCheck.ResourceCostsData();
                newResource.Amount = json.GetObject("costs").GetObject("resources").GetInt("oil").Value;
                newResource.Resource = GameResources.RessourceTyp.oil;
                prices.Add(newResource);
            }

            // Mineral
            if (json.GetObject("costs").GetObject("resources").GetInt("minerals").Value > 0)
            {
                // The server key "minerals" maps to the mineral resource type.
                ResourceCheck.ResourceCostsData newResource;
                newResource = new ResourceCheck.ResourceCostsData();
                newResource.Amount = json.GetObject("costs").GetObject("resources").GetInt("minerals").Value;
                newResource.Resource = GameResources.RessourceTyp.mineral;
                prices.Add(newResource);
            }

            // Water
            if (json.GetObject("costs").GetObject("resources").GetInt("water").Value > 0)
            {
                ResourceCheck.ResourceCostsData newResource;
                newResource = new ResourceCheck.ResourceCostsData();
                newResource.Amount = json.GetObject("costs").GetObject("resources").GetInt("water").Value;
                newResource.Resource = GameResources.RessourceTyp.water;
                prices.Add(newResource);
            }

            // IronOre
            if (json.GetObject("costs").GetObject("resources").GetInt("ore").Value > 0)
            {
                // The server key "ore" maps to the ironOre resource type.
                ResourceCheck.ResourceCostsData newResource;
                newResource = new ResourceCheck.ResourceCostsData();
                newResource.Amount = json.GetObject("costs").GetObject("resources").GetInt("ore").Value;
                newResource.Resource = GameResources.RessourceTyp.ironOre;
                prices.Add(newResource);
            }

            // Algae
            if (json.GetObject("costs").GetObject("resources").GetInt("algae").Value > 0)
            {
                ResourceCheck.ResourceCostsData newResource;
                newResource = new ResourceCheck.ResourceCostsData();
                newResource.Amount = json.GetObject("costs").GetObject("resources").GetInt("algae").Value;
                newResource.Resource = GameResources.RessourceTyp.algae;
                prices.Add(newResource);
            }

            // ProteinPowder
            if (json.GetObject("costs").GetObject("resources").GetInt("protein_powder").Value > 0)
            {
                ResourceCheck.ResourceCostsData newResource;
                newResource = new ResourceCheck.ResourceCostsData();
                newResource.Amount = json.GetObject("costs").GetObject("resources").GetInt("protein_powder").Value;
                newResource.Resource = GameResources.RessourceTyp.proteinPowder;
                prices.Add(newResource);
            }

            // Fuel
            if (json.GetObject("costs").GetObject("resources").GetInt("fuel").Value > 0)
            {
                ResourceCheck.ResourceCostsData newResource;
                newResource = new ResourceCheck.ResourceCostsData();
                newResource.Amount = json.GetObject("costs").GetObject("resources").GetInt("fuel").Value;
                newResource.Resource = GameResources.RessourceTyp.fuel;
                prices.Add(newResource);
            }

            // Crystal
            if (json.GetObject("costs").GetObject("resources").GetInt("crystals").Value > 0)
            {
                // The server key "crystals" maps to the crystal resource type.
                ResourceCheck.ResourceCostsData newResource;
                newResource = new ResourceCheck.ResourceCostsData();
                newResource.Amount = json.GetObject("costs").GetObject("resources").GetInt("crystals").Value;
                newResource.Resource = GameResources.RessourceTyp.crystal;
                prices.Add(newResource);
            }

            // Energy Drink
            if (json.GetObject("costs").GetObject("resources").GetInt("energy_drink").Value > 0)
            {
                ResourceCheck.ResourceCostsData newResource;
                newResource = new ResourceCheck.ResourceCostsData();
                newResource.Amount = json.GetObject("costs").GetObject("resources").GetInt("energy_drink").Value;
                newResource.Resource = GameResources.RessourceTyp.energyDrink;
                prices.Add(newResource);
            }

            // Ammo
            if (json.GetObject("costs").GetObject("resources").GetInt("ammo").Value > 0)
            {
                ResourceCheck.ResourceCostsData newResource;
                newResource = new ResourceCheck.ResourceCostsData();
                newResource.Amount = json.GetObject("costs").GetObject("resources").GetInt("ammo").Value;
                newResource.Resource = GameResources.RessourceTyp.ammo;
                prices.Add(newResource);
            }

            // Gas
            if (json.GetObject("costs").GetObject("resources").GetInt("gas").Value > 0)
            {
                ResourceCheck.ResourceCostsData newResource;
                newResource = new ResourceCheck.ResourceCostsData();
                newResource.Amount = json.GetObject("costs").GetObject("resources").GetInt("gas").Value;
                newResource.Resource = GameResources.RessourceTyp.gas;
                prices.Add(newResource);
            }
        }

        // In global place mode the costs go to the confirmation popup and the menu switches to it;
        // otherwise the HUD wall panel shows them.
        if (BuildingController.SP.GetPlaceMode() == PlaceMode.globalPlace)
        {
            // upgrade walls with confirmation popup
            UpgradePopUp.SP.WallsUpgradeData(prices, priceCoins, priceWorkers);

            // switch to the upgrade popup menu state
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.upgradePopup);
        }
        else
        {
            // upgrade walls in hud
            UpdateWallsHUD.SP.SetUpgradeMode(prices, priceCoins, priceWorkers);
        }
    }
    
    /**
     * Callback from the upgrade all walls request
     * @param response Callback from the request
     */
    private void UpgradeWallsCallback(IJsonResult response)
    {
        // Walls are rebuilt one by one. No quest flags are read or reset here.
        JsonObject table = response.ToObject();

        // Build Array with new building data
        JsonArray buildings = table.GetArray("buildingData");

        // Each wall is updated before its level-up animation starts, and only walls whose returned
        // state is Normal are animated.
        for (int i = 0; i < buildings.Count; i++)
        {
            JsonObject buildingData = (JsonObject)buildings[i];

            // update building data     
            this.UpdateBuildingData(buildingData);

            // Play new level up animation
            if (buildingData.GetInt("state").Value == (int)Building.BuildingStates.Normal)
            {
                BuildingController.SP.StartLevelUpAni(buildingData.GetString("id"));
            }
        }

        // update player data
        NetworkFunctionsPlayer.SP.UpdatePlayerData(table.GetObject("playerData"));

        // update storage
        if (table.ContainsKey("storageData"))
        {
            // Storage data is optional and applied only when present.
            NetworkFunctionsPlayer.SP.UpdateStorageData(table.GetObject("storageData"));
        }

        // show upgrade pop up again to show all new building data
        if (BuildingController.SP.NextAction == BuildingController.WorkerActionStates.Upgrading)
        {
            // When the pending worker action is an upgrade, the upgrade view is reinitialised for
            // that building so it shows the new data.
            UpgradeBuilding.SP.Init(BuildingController.SP.NextActionBuilding);
        }

        // Walls are re-checked once, after all wall entries and player data have been updated.
        BuildingController.SP.CheckWalls();
    }
}
