/*
 * Sends production requests for a building to the server (collecting storage, buying a booster,
 * skipping and starting production) and applies the building state in each reply to the shared
 * client models. Every request registers CheckForResourcesCallback as its handler. That callback
 * passes the reply's buildingData to SetProductionForBuilding, then refreshes storage and player
 * data, the production tab, resource pins, quests and achievements. GetProducts saves the
 * building's current storage amount and its pinClicked flag in fields before sending. The callback
 * reads the saved amount and then resets it to zero. The static SP instance is set in Awake.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.Purchasing;
using Assets;
using LightForce;

public class NetworkFunctionsProduction : MonoBehaviour
{
    /// <summary>
    /// Global access point to the first instance that runs Awake; later instances do not replace
    /// it.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static NetworkFunctionsProduction SP;

    /// <summary>
    /// Storage amount saved by GetProducts before its request goes out. Only a value above zero
    /// makes the callback credit collect quests and achievements, and the callback resets it to 0
    /// every time.
    /// </summary>
    private int collectAmount;

    /// <summary>
    /// Set only by GetProducts and kept until the next GetProducts call, so the other requests
    /// reuse whatever value was last stored. When true, SetProductionForBuilding leaves resource
    /// pins alone.
    /// </summary>
    private bool pinClicked;

    public void GetProducts(string buildingID, bool pinClicked)
    {
        // Read before the request is sent, so the callback can credit the amount that was in
        // storage at the time of the call. The indexer expects buildingID to already be present in
        // SectorBuildings.
        this.collectAmount = Building.SP.SectorBuildings[buildingID].Storage.Amount;
        ParameterCollection parameters = new ParameterCollection();
        parameters.Add("module", "Production");
        parameters.Add("action", "clearStorage");
        parameters.Add("id", buildingID.ToString());
        this.pinClicked = pinClicked;
        NetworkController.SP.AddRequest(parameters, new Action<IJsonResult>(this.CheckForResourcesCallback), false, false);
    }

    public void BuyBooster(string buildingID)
    {
        ParameterCollection parameters = new ParameterCollection();
        parameters.Add("module", "Building");
        parameters.Add("action", "buyBooster");
        parameters.Add("id", buildingID.ToString());
        // Sent as a boolean, while the other parameters in this file are strings.
        parameters.Add("isResourceBuilding", false);
        NetworkController.SP.AddRequest(parameters, new Action<IJsonResult>(this.CheckForResourcesCallback), false, false);
    }

    /// <summary>
    /// Copies one building's production state from a buildingData object into
    /// Production.SP.WareProductions and the booster and production timer lists, and into the
    /// matching SectorBuildings entry. It then updates the building's animation, the production tab
    /// and its resource pin. Expects an "id" string and a "data" object holding every key read
    /// below; GetInt(...).Value and GetBool(...).Value are read without checks.
    /// </summary>
    public void SetProductionForBuilding(JsonObject table)
    {
        int i;
        JsonObject data = table.GetObject("data");
        Production.ProductionData wareProduction = new Production.ProductionData();
        // Starts from the stored entry when one exists for this id, otherwise from a fresh object.
        // Every field below is overwritten either way.
        if (Production.SP.WareProductions.ContainsKey(table.GetString("id")))
        {
            wareProduction = Production.SP.WareProductions[table.GetString("id")];
        }
        wareProduction.CurrentAmountStorage = data.GetObject("storage").GetInt("current").Value;
        wareProduction.MaxAmountStorage = data.GetObject("storage").GetInt("maximum").Value;
        wareProduction.Producing = data.GetBool("producing").Value;
        wareProduction.Resource = (GameResources.RessourceTyp)data.GetInt("resource").Value;
        wareProduction.ProductionRate = data.GetInt("productionRate").Value;
        // Counts what is still to be produced plus what already sits in storage. For example,
        // remainingProducts 30 with 20 in storage gives 50.
        wareProduction.ProducingAmount = data.GetInt("remainingProducts").Value + data.GetObject("storage").GetInt("current").Value;
        wareProduction.EndTime = data.GetInt("endTime").Value;
        wareProduction.StartTime = data.GetInt("startTime").Value;
        // The whole duration of the production run, not the time left from now. For example,
        // endTime 1000 and startTime 400 give 600. The production timer further down uses the
        // current timestamp instead.
        wareProduction.RemainingTime = data.GetInt("endTime").Value - data.GetInt("startTime").Value;
        wareProduction.MaxProduction = data.GetObject("productionRange").GetInt("max").Value;
        wareProduction.MinProduction = data.GetObject("productionRange").GetInt("min").Value;
        wareProduction.ProductionPossible = data.GetBool("productionPossible").Value;
        wareProduction.SkipCosts = data.GetInt("skipCosts").Value;
        // The input list is rebuilt from scratch, so no inputs from an earlier update remain.
        wareProduction.Input = new List<ResourceCheck.ResourceCostsData>();
        JsonArray jInputArray = data.GetArray("input");
        for (i = 0; i < jInputArray.Count; i++)
        {
            JsonObject input = (JsonObject)jInputArray[i];
            ResourceCheck.ResourceCostsData resourceCost = new ResourceCheck.ResourceCostsData();
            resourceCost.Resource = (GameResources.RessourceTyp)input.GetInt("resource").Value;
            resourceCost.Amount = input.GetInt("amount").Value;
            wareProduction.Input.Add(resourceCost);
        }
        wareProduction.BoosterPrice = data.GetInt("boosterPrice").Value;
        wareProduction.BoosterTime = data.GetInt("boosterDuration").Value;
        bool timerExists = false;
        // When a "booster" object is present, the first booster timer for this id is refreshed, or
        // a new one is added. When it is absent, the first matching timer is removed. Only the
        // first match is touched in each case.
        if (data.ContainsKey("booster"))
        {
            for (i = 0; i < Production.SP.BoosterTimeEvents.Count; i++)
            {
                if (Production.SP.BoosterTimeEvents[i].ObjectReference == table.GetString("id"))
                {
                    // Time left is the booster's end minus the current timestamp. For example, end
                    // 5000 at timestamp 4800 leaves 200.
                    Production.SP.BoosterTimeEvents[i].RemainingTime = data.GetObject("booster").GetInt("end").Value - TimerController.GetTimestamp();
                    timerExists = true;
                    break;
                }
            }
            if (!timerExists)
            {
                TimerController.Timer timeEvent = new TimerController.Timer();
                timeEvent.ObjectReference = table.GetString("id");
                timeEvent.StartTime = data.GetObject("booster").GetInt("start").Value;
                timeEvent.EndTime = data.GetObject("booster").GetInt("end").Value;
                timeEvent.RemainingTime = timeEvent.EndTime - TimerController.GetTimestamp();
                Production.SP.BoosterTimeEvents.Add(timeEvent);
            }
        }
        else
        {
            for (i = 0; i < Production.SP.BoosterTimeEvents.Count; i++)
            {
                if (Production.SP.BoosterTimeEvents[i].ObjectReference == table.GetString("id"))
                {
                    Production.SP.BoosterTimeEvents.RemoveAt(i);
                    break;
                }
            }
        }
        // Written back after all edits, so the dictionary holds the updated entry whether the
        // earlier lookup returned a shared instance or a copy.
        if (Production.SP.WareProductions.ContainsKey(table.GetString("id")))
        {
            Production.SP.WareProductions[table.GetString("id")] = wareProduction;
        }
        else
        {
            Production.SP.WareProductions.Add(table.GetString("id"), wareProduction);
        }
        timerExists = false;
        // A producing building keeps one production timer. Its start and end are copied from the
        // reply, and its remaining time is measured from the current timestamp. A building that is
        // not producing has its first matching timer removed.
        if (wareProduction.Producing)
        {
            for (i = 0; i < Production.SP.TimeEvents.Count; i++)
            {
                if (Production.SP.TimeEvents[i].ObjectReference == table.GetString("id"))
                {
                    Production.SP.TimeEvents[i].StartTime = wareProduction.StartTime;
                    Production.SP.TimeEvents[i].EndTime = wareProduction.EndTime;
                    Production.SP.TimeEvents[i].RemainingTime = wareProduction.EndTime - TimerController.GetTimestamp();
                    timerExists = true;
                    break;
                }
            }
            if (!timerExists)
            {
                TimerController.Timer timeEvent = new TimerController.Timer();
                timeEvent.ObjectReference = table.GetString("id");
                timeEvent.StartTime = wareProduction.StartTime;
                timeEvent.EndTime = wareProduction.EndTime;
                timeEvent.RemainingTime = wareProduction.EndTime - TimerController.GetTimestamp();
                Production.SP.TimeEvents.Add(timeEvent);
            }
            if (Building.SP.SectorBuildings.ContainsKey(table.GetString("id")))
            {
                Building.SP.SectorBuildings[table.GetString("id")].IsProducing = true;
                // Storage is read, changed and assigned back to the entry, so the new amounts take
                // effect whether StorageData is a value or a reference.
                Building.StorageData storage = Building.SP.SectorBuildings[table.GetString("id")].Storage;
                storage.Amount = table.GetObject("data").GetObject("storage").GetInt("current").Value;
                storage.MaxAmount = table.GetObject("data").GetObject("storage").GetInt("maximum").Value;
                Building.SP.SectorBuildings[table.GetString("id")].Storage = storage;
                if (Building.SP.SectorBuildings[table.GetString("id")].Building != null)
                {
                    // The animation is toggled only when the entry has a scene object attached.
                    Building.SP.SectorBuildings[table.GetString("id")].Building.GetComponent<AbstractBuilding>().ActivateModelAnimation();
                }
            }
        }
        else
        {
            for (i = 0; i < Production.SP.TimeEvents.Count; i++)
            {
                if (Production.SP.TimeEvents[i].ObjectReference == table.GetString("id"))
                {
                    Production.SP.TimeEvents.RemoveAt(i);
                    break;
                }
            }
            if (Building.SP.SectorBuildings.ContainsKey(table.GetString("id")))
            {
                Building.SP.SectorBuildings[table.GetString("id")].IsProducing = false;
                Building.StorageData storage = Building.SP.SectorBuildings[table.GetString("id")].Storage;
                storage.Amount = table.GetObject("data").GetObject("storage").GetInt("current").Value;
                storage.MaxAmount = table.GetObject("data").GetObject("storage").GetInt("maximum").Value;
                Building.SP.SectorBuildings[table.GetString("id")].Storage = storage;
                // IsProducing was set to false just above, so the result depends only on the
                // stored amount. For example, Amount 5 sets ShowNotification to true, and Amount 0
                // or below sets it to false.
                if (Building.SP.SectorBuildings[table.GetString("id")].IsProducing || Building.SP.SectorBuildings[table.GetString("id")].Storage.Amount <= 0)
                {
                    Building.SP.SectorBuildings[table.GetString("id")].ShowNotification = false;
                }
                else
                {
                    Building.SP.SectorBuildings[table.GetString("id")].ShowNotification = true;
                }
                if (Building.SP.SectorBuildings[table.GetString("id")].Building != null)
                {
                    Building.SP.SectorBuildings[table.GetString("id")].Building.GetComponent<AbstractBuilding>().DeactivateModelAnimation();
                }
            }
        }
        // The production tab is refreshed only when the overview window is showing this same
        // building.
        if (BuildingOverviewWindow.SP.GetBuildingId() == table.GetString("id"))
        {
            ProductionTab.SP.UpdateInfo();
        }
        // Pins are handled only when a BuildingController exists and the last GetProducts call did
        // not pass pinClicked as true. The server's storage notification flag decides whether a
        // pin is set or removed.
        if (BuildingController.SP != null && !this.pinClicked)
        {
            if (data.GetObject("storage").GetBool("notification").Value)
            {
                if (Building.SP.SectorBuildings.ContainsKey(table.GetString("id")))
                {
                    // A pin is set only for ids that are present in SectorBuildings.
                    BuildingController.SP.SetPin(table.GetString("id"), BuildingController.SP.ResourcePin);
                }
            }
            else
            {
                for (i = 0; i < BuildingController.SP.SectorPins.Count; i++)
                {
                    // Each pin must still have its GameObject and a ResourcePin component whose id
                    // matches this building before it is destroyed and taken out of SectorPins.
                    if (BuildingController.SP.SectorPins[i].gameObject != null && BuildingController.SP.SectorPins[i].GetComponent<ResourcePin>() != null && BuildingController.SP.SectorPins[i].GetComponent<ResourcePin>().GetId() == table.GetString("id"))
                    {
                        Destroy(BuildingController.SP.SectorPins[i]);
                        BuildingController.SP.SectorPins.RemoveAt(i);
                    }
                }
            }
        }
    }

    public void SkipProductionRequest(string buildingID)
    {
        ParameterCollection parameters = new ParameterCollection();
        parameters.Add("module", "Production");
        parameters.Add("action", "skip");
        parameters.Add("id", buildingID.ToString());
        NetworkController.SP.AddRequest(parameters, new Action<IJsonResult>(this.CheckForResourcesCallback), false, false);
    }

    public void StartProduction(string buildingID, int amount)
    {
        ParameterCollection parameters = new ParameterCollection();
        parameters.Add("module", "Production");
        parameters.Add("action", "start");
        parameters.Add("id", buildingID.ToString());
        // The requested amount is sent as a string under expectedAmount.
        parameters.Add("expectedAmount", amount.ToString());
        NetworkController.SP.AddRequest(parameters, new Action<IJsonResult>(this.CheckForResourcesCallback), false, false);
    }

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// Handles the reply to every request in this file. The reply must contain a buildingData
    /// object; storageData and playerData are applied only when present.
    /// </summary>
    private void CheckForResourcesCallback(IJsonResult response)
    {
        JsonObject data = response.ToObject();
        this.SetProductionForBuilding(data.GetObject("buildingData"));
        if (data.ContainsKey("storageData"))
        {
            NetworkFunctionsPlayer.SP.UpdateStorageData(data.GetObject("storageData"));
        }

        if (data.ContainsKey("playerData"))
        {
            NetworkFunctionsPlayer.SP.UpdatePlayerData(data.GetObject("playerData"));
        }

        // This refresh repeats the same check already done at the end of SetProductionForBuilding.
        if (BuildingOverviewWindow.SP.GetBuildingId() == data.GetObject("buildingData").GetString("id"))
        {
            ProductionTab.SP.UpdateInfo();
        }

        // Indexes SectorBuildings directly with the reply's id, so that building must already be
        // in the dictionary. A pin is set whenever its ShowNotification flag is true.
        if (BuildingController.SP != null && Building.SP.SectorBuildings[data.GetObject("buildingData").GetString("id")].ShowNotification)
        {
            BuildingController.SP.SetPin(Building.SP.SectorBuildings[data.GetObject("buildingData").GetString("id")].ID, BuildingController.SP.ResourcePin);
        }

        // Above zero only when a GetProducts call stored a positive amount that no callback has
        // reset yet. The produced resource's id is passed as the quest specifier. An achievement
        // is checked only for the five resource types listed below.
        if (this.collectAmount > 0)
        {
            List<int> questSpecifiers = new List<int>();
            questSpecifiers.Add(data.GetObject("buildingData").GetObject("data").GetInt("resource").Value);
            QuestController.SP.CheckQuestStates(this.collectAmount, StoryQuests.QuestTaskType.collectProduct, questSpecifiers);
            if (data.GetObject("buildingData").GetObject("data").GetInt("resource").Value == (int)GameResources.RessourceTyp.algae)
            {
                AchievmentController.SP.CheckAchievementStates(this.collectAmount, Achievements.AchievementType.collectAlgae);
            }
            else if (data.GetObject("buildingData").GetObject("data").GetInt("resource").Value == (int)GameResources.RessourceTyp.energyDrink)
            {
                AchievmentController.SP.CheckAchievementStates(this.collectAmount, Achievements.AchievementType.collectEnergyDrinks);
            }
            else if (data.GetObject("buildingData").GetObject("data").GetInt("resource").Value == (int)GameResources.RessourceTyp.ammo)
            {
                AchievmentController.SP.CheckAchievementStates(this.collectAmount, Achievements.AchievementType.collectAmmo);
            }
            else if (data.GetObject("buildingData").GetObject("data").GetInt("resource").Value == (int)GameResources.RessourceTyp.fuel)
            {
                AchievmentController.SP.CheckAchievementStates(this.collectAmount, Achievements.AchievementType.storeFuel);
            }
            else if (data.GetObject("buildingData").GetObject("data").GetInt("resource").Value == (int)GameResources.RessourceTyp.gas)
            {
                AchievmentController.SP.CheckAchievementStates(this.collectAmount, Achievements.AchievementType.storeGas);
            }
        }

        // Cleared so later callbacks do not credit the same collection a second time.
        this.collectAmount = 0;
        // Calls Upgrade(1) only while the upgrade controller's State is 0.
        if (UpgradeController.SP.State == 0)
        {
            UpgradeController.SP.Upgrade(1);
        }
    }
}
