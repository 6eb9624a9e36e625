using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

/// <summary>
/// Sends the unit production requests of the barracks, archery, war factory and airfield (module
/// "Units") and applies each reply to Barracks.SP, the army and the open UnitProduction window.
/// </summary>
/// <remarks>
/// Requests (buildingId = sector.buildings[].id; ident = productions[].ident):
///   getProductions       buildingId                                       -> {availableUnits:[unit], buildingData:building, ownUnits?:[unit]}
///   startProduction      buildingId, units[i][type], units[i][withCoins]  -> productionReply
///                        (type = unit configId, withCoins = 0|1, i = 0.. in the order queued)
///   finishProduction     buildingId, ident                                -> productionReply
///   finishAllProductions buildingId                                       -> productionReply
///   abortProduction      buildingId, ident                                -> productionReply
///   checkProductions     buildingId, unitId (configId of the first queued unit) -> productionReply
/// productionReply = {buildingData:building, playerData?:player, storageData?:storage, ownUnits?:[unit]}
/// building.data of these building types (also read from every building reply through
/// NetworkFunctionsBuildings.UpdateBuildingData), all keys required:
///   {maxProductions:i, totalSkipCosts:i,
///    productions:[{ident:s, unitId:i, skipCosts:i, startTime:i, endTime:i}]}   queue order, [0] = running
/// unit = the shape of Units/getAvailableUnits; availableUnits = the units this building type produces
/// (unit.production == building.type); ownUnits = the whole army, finished units included.
/// </remarks>
public class NetworkFunctionsBarracks : MonoBehaviour
{
    #region singelton

    /// <summary>
    /// The SingletonPattern.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static NetworkFunctionsBarracks SP;

    #endregion

    /// <summary>
    /// Gets or sets the units queued by UnitProduction that are not sent yet.
    /// </summary>
    public List<ProductionListData> CurrentProductionList { get; set; }

    /// <summary>
    /// Gets or sets the building the queued units of CurrentProductionList belong to.
    /// </summary>
    public string ListBuildingId { get; set; }

    #region Requests

    /// <summary>
    /// Asks the server whether the first unit in the queue is finished.
    /// </summary>
    /// <param name="buildingId">Building ID string.</param>
    /// <param name="unitId">The unit type of the first production.</param>
    public void CheckForUnitsRequest(string buildingId, int unitId)
    {
        ParameterCollection parameters = this.NewRequest("checkProductions", buildingId);
        parameters.Add("unitId", unitId);
        NetworkController.SP.AddRequest(parameters, this.ProductionCallback, false, false);
    }

    /// <summary>
    /// Finishes the whole queue of a building with coins.
    /// </summary>
    /// <param name="buildingId">Building ID string.</param>
    public void FinishCompleteProductionRequest(string buildingId)
    {
        NetworkController.SP.AddRequest(this.NewRequest("finishAllProductions", buildingId), this.FinishAllProductionsCallback, false, false);
    }

    /// <summary>
    /// Finishes one production with coins.
    /// </summary>
    /// <param name="buildingId">Building ID string.</param>
    /// <param name="productionIdent">The production ident.</param>
    public void FinishProductionRequest(string buildingId, string productionIdent)
    {
        ParameterCollection parameters = this.NewRequest("finishProduction", buildingId);
        parameters.Add("ident", productionIdent);
        NetworkController.SP.AddRequest(parameters, this.ProductionCallback, false, false);
    }

    /// <summary>
    /// Removes one production from the queue.
    /// </summary>
    /// <param name="buildingId">Building ID string.</param>
    /// <param name="productionIdent">The production ident.</param>
    public void AbortProductionRequest(string buildingId, string productionIdent)
    {
        ParameterCollection parameters = this.NewRequest("abortProduction", buildingId);
        parameters.Add("ident", productionIdent);
        NetworkController.SP.AddRequest(parameters, response => this.ProductionCallback(response, productionIdent), false, false);
    }

    /// <summary>
    /// Requests the units and the queue of a building for the production window.
    /// </summary>
    /// <param name="buildingId">Building ID string.</param>
    public void GetUnitsRequest(string buildingId)
    {
        NetworkController.SP.AddRequest(this.NewRequest("getProductions", buildingId), this.GetUnitsCallback, false, false);
    }

    /// <summary>
    /// Updates the productions and timers of a building and refreshes the production window when it
    /// shows this building; the units that left the queue, but for the one aborted, count for the
    /// quests.
    /// </summary>
    /// <param name="table">The building data.</param>
    /// <param name="abortedIdent">The ident of the aborted production, else empty.</param>
    public void SetProductionForBuilding(JsonObject table, string abortedIdent = "")
    {
        this.UpdateProductions(table, abortedIdent);
        if (MenuController.SP.GetState() == MenuController.MenuStates.buildingOverview
            && BuildingOverviewWindow.SP.GetBuildingId() == table.GetString("id"))
        {
            UnitProduction.SP.UpdateInfo();
            UnitProduction.SP.SetProductionIndex(0);
        }
    }

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Awake() is called one time at startup.
    /// </summary>
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }

        this.CurrentProductionList = new List<ProductionListData>();
        this.ListBuildingId = string.Empty;
    }

    /// <summary>
    /// Sends the units queued by UnitProduction in one startProduction request once no other
    /// request is running.
    /// </summary>
    private void Update()
    {
        if (this.CurrentProductionList.Count > 0 && !NetworkController.SP.RequestInProgress)
        {
            ParameterCollection parameters = this.NewRequest("startProduction", this.ListBuildingId);
            for (int i = 0; i < this.CurrentProductionList.Count; i++)
            {
                parameters.Add("units[" + i + "][type]", this.CurrentProductionList[i].Type);
                parameters.Add("units[" + i + "][withCoins]", this.CurrentProductionList[i].WithCoins);
            }

            this.CurrentProductionList.Clear();
            NetworkController.SP.AddRequest(parameters, this.StartProductionCallback, false, false);
        }
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// Called when the units of a building arrive: fills the unit list, the army and the queue of the
    /// window.
    /// </summary>
    /// <param name="response">The response.</param>
    private void GetUnitsCallback(IJsonResult response)
    {
        JsonObject returnValue = response.ToObject();
        Barracks.SP.AvailableUnits = NetworkFunctionsFightingUnits.SP.UpdateFightingUnitsData(returnValue.GetArray("availableUnits"));
        if (returnValue.ContainsKey("ownUnits"))
        {
            FightingUnits.SP.FightingUnitsInformation = NetworkFunctionsFightingUnits.SP.UpdateFightingUnitsData(returnValue.GetArray("ownUnits"));
        }

        this.UpdateProductions(returnValue.GetObject("buildingData"), string.Empty);
        UnitProduction.SP.SetAvailableUnits();
        UnitProduction.SP.UpdateInfo();
        UnitProduction.SP.SetProductionIndex(0);
    }

    /// <summary>
    /// Called when a production was started, checked or finished.
    /// </summary>
    /// <param name="response">The response.</param>
    private void ProductionCallback(IJsonResult response)
    {
        this.ProductionCallback(response, string.Empty);
    }

    /// <summary>
    /// Called when a production was started, checked, finished or aborted.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <param name="abortedIdent">The ident of the aborted production, else empty.</param>
    private void ProductionCallback(IJsonResult response, string abortedIdent)
    {
        JsonObject returnValue = response.ToObject();

        // Player, storage and army come first: the window refresh reads settlers and unit counts.
        if (returnValue.ContainsKey("playerData"))
        {
            NetworkFunctionsPlayer.SP.UpdatePlayerData(returnValue.GetObject("playerData"));
        }

        if (returnValue.ContainsKey("storageData"))
        {
            NetworkFunctionsPlayer.SP.UpdateStorageData(returnValue.GetObject("storageData"));
        }

        if (returnValue.ContainsKey("ownUnits"))
        {
            FightingUnits.SP.FightingUnitsInformation = NetworkFunctionsFightingUnits.SP.UpdateFightingUnitsData(returnValue.GetArray("ownUnits"));
        }

        this.SetProductionForBuilding(returnValue.GetObject("buildingData"), abortedIdent);
    }

    /// <summary>
    /// Called when units were queued; in the tutorial the training step moves on once enough
    /// soldiers are trained.
    /// </summary>
    /// <param name="response">The response.</param>
    private void StartProductionCallback(IJsonResult response)
    {
        this.ProductionCallback(response);
        if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial && Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 14)
        {
            TutorialController.SP.CheckSoldierTraining();
        }
    }

    /// <summary>
    /// Counts for the quests the units of a building that left its queue, but for the one aborted.
    /// </summary>
    /// <param name="id">Building ID string.</param>
    /// <param name="before">The queue before the reply.</param>
    /// <param name="abortedIdent">The ident of the aborted production, else empty.</param>
    private void CountFinishedUnits(string id, List<Barracks.ProductionUnit> before, string abortedIdent)
    {
        List<Barracks.ProductionUnit> after = Barracks.SP.GetBarrackInfo(id).ProductionUnits;
        List<int> finishedUnits = new List<int>();
        for (int i = 0; before != null && i < before.Count; i++)
        {
            if (before[i].Ident.Length > 0 && before[i].Ident != abortedIdent && !after.Exists(p => p.Ident == before[i].Ident))
            {
                finishedUnits.Add(before[i].UnitID);
            }
        }

        // QuestController lives in the base scene; a check answered while loading counts nothing.
        if (finishedUnits.Count > 0 && QuestController.SP != null)
        {
            QuestController.SP.CheckQuestStates(1, StoryQuests.QuestTaskType.produceUnits, finishedUnits);
        }
    }

    /// <summary>
    /// Called when the whole queue was finished; in the tutorial this ends the training step.
    /// </summary>
    /// <param name="response">The response.</param>
    private void FinishAllProductionsCallback(IJsonResult response)
    {
        this.ProductionCallback(response);
        if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial && Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 15)
        {
            TutorialController.SP.ChangeTutorialStep();
        }
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Creates the parameters of a Units request for a building.
    /// </summary>
    /// <param name="action">The action.</param>
    /// <param name="buildingId">Building ID string.</param>
    /// <returns>The parameters.</returns>
    private ParameterCollection NewRequest(string action, string buildingId)
    {
        ParameterCollection parameters = new ParameterCollection();
        parameters.Add("module", "Units");
        parameters.Add("action", action);
        parameters.Add("buildingId", buildingId);
        return parameters;
    }

    /// <summary>
    /// Stores the queue of a building in Barracks.SP and keeps one timer for its first unit
    /// (TimeEvents) and one for the whole queue (TimeAll); the units that left the queue, but for
    /// the one aborted, count for the quests.
    /// </summary>
    /// <param name="table">The building data.</param>
    /// <param name="abortedIdent">The ident of the aborted production, else empty.</param>
    private void UpdateProductions(JsonObject table, string abortedIdent)
    {
        string id = table.GetString("id");
        List<Barracks.ProductionUnit> before = Barracks.SP.GetBarrackInfo(id).ProductionUnits;
        JsonObject data = table.GetObject("data");
        JsonArray productions = data.GetArray("productions");
        Barracks.BarrackInfo info = new Barracks.BarrackInfo();
        info.MaxProductions = data.GetInt("maxProductions").Value;
        info.TotalSkipCosts = data.GetInt("totalSkipCosts").Value;
        info.ProductionUnits = new List<Barracks.ProductionUnit>();
        for (int i = 0; i < productions.Count; i++)
        {
            JsonObject production = (JsonObject)productions[i];
            Barracks.ProductionUnit unit = new Barracks.ProductionUnit();
            unit.Ident = production.GetString("ident");
            unit.UnitID = production.GetInt("unitId").Value;
            unit.SkipCosts = production.GetInt("skipCosts").Value;
            unit.StartTime = production.GetInt("startTime").Value;
            unit.EndTime = production.GetInt("endTime").Value;
            info.ProductionUnits.Add(unit);
        }

        Barracks.SP.UnitProductions[id] = info;
        this.CountFinishedUnits(id, before, abortedIdent);
        bool producing = info.ProductionUnits.Count > 0;
        if (producing)
        {
            // The last production ends the queue, so the server must list them in queue order.
            this.SetTimer(Barracks.SP.TimeEvents, id, info.ProductionUnits[0].StartTime, info.ProductionUnits[0].EndTime);
            this.SetTimer(Barracks.SP.TimeAll, id, info.ProductionUnits[0].StartTime, info.ProductionUnits[info.ProductionUnits.Count - 1].EndTime);
        }
        else
        {
            Barracks.SP.TimeEvents.RemoveAll(t => t.ObjectReference == id);
            Barracks.SP.TimeAll.RemoveAll(t => t.ObjectReference == id);
        }

        // set or remove production animation
        if (Building.SP.SectorBuildings.ContainsKey(id))
        {
            Building.SP.SectorBuildings[id].IsProducing = producing;
            if (Building.SP.SectorBuildings[id].Building != null
                && Building.SP.SectorBuildings[id].Building.GetComponent<AbstractBuilding>() != null)
            {
                if (producing)
                {
                    Building.SP.SectorBuildings[id].Building.GetComponent<AbstractBuilding>().ActivateModelAnimation();
                }
                else
                {
                    Building.SP.SectorBuildings[id].Building.GetComponent<AbstractBuilding>().DeactivateModelAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Sets the timer of a building in a timer list; an existing timer is updated in place, so the
    /// list keeps one timer per building and its order.
    /// </summary>
    /// <param name="timers">The timer list.</param>
    /// <param name="id">Building ID string.</param>
    /// <param name="startTime">The start timestamp.</param>
    /// <param name="endTime">The end timestamp.</param>
    private void SetTimer(List<TimerController.Timer> timers, string id, int startTime, int endTime)
    {
        TimerController.Timer timer = timers.Find(t => t.ObjectReference == id);
        if (timer == null)
        {
            timer = new TimerController.Timer();
            timer.ObjectReference = id;
            timers.Add(timer);
        }

        timer.StartTime = startTime;
        timer.EndTime = endTime;
        timer.RemainingTime = endTime - TimerController.GetTimestamp();
    }

    #endregion

    /// <summary>
    /// One unit queued in the production window.
    /// </summary>
    public struct ProductionListData
    {
        /// <summary>
        /// The unit type (configId).
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
        public int Type;

        /// <summary>
        /// 1 when the unit is paid with coins instead of resources, else 0.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
        public int WithCoins;
    }
}
