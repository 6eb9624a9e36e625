using System.Collections.Generic;
using UnityEngine;
using Assets;
using LightForce;

/// <summary>
/// Class for wares.
/// </summary>
///

public class Production : MonoBehaviour
{
    #region Structs

    /// <summary>
    /// Production data of wares.
    /// </summary>
    public struct ProductionData
    {
        /// <summary>
        /// Current amount in storage.
        /// </summary>
        public int CurrentAmountStorage;
        /// <summary>
        /// EndTime of production.
        /// </summary>
        public int EndTime;
        /// <summary>
        /// List of input resources for the current production if producing.
        /// </summary>
        public List<ResourceCheck.ResourceCostsData> Input;
        /// <summary>
        /// Maximum amount in storage.
        /// </summary>
        public int MaxAmountStorage;
        /// <summary>
        /// Maximum production rate.
        /// </summary>
        public int MaxProduction;
        /// <summary>
        /// Minimum production rate.
        /// </summary>
        public int MinProduction;
        /// <summary>
        /// Flag for production process.
        /// </summary>
        public bool Producing;
        /// <summary>
        /// The amount that current production is for.
        /// </summary>
        public int ProducingAmount;
        /// <summary>
        /// Flag that indicates if current production is possible.
        /// </summary>
        public bool ProductionPossible;
        /// <summary>
        /// Production rate.
        /// </summary>
        public int ProductionRate;
        /// <summary>
        /// The remaining time.
        /// </summary>
        public int RemainingTime;
        /// <summary>
        /// The resource type.
        /// </summary>
        public GameResources.RessourceTyp Resource;
        /// <summary>
        /// The costs fos skip the production.
        /// </summary>
        public int SkipCosts;
        /// <summary>
        /// Time when the production was started.
        /// </summary>
        public int StartTime;
        /// <summary>
        /// Costs of the booster.
        /// </summary>
        public int BoosterPrice;
        /// <summary>
        /// Booster duration in seconds.
        /// </summary>
        public int BoosterTime;
    }

    #endregion

    #region Properties

    /// <summary>
    /// A list of time events for productions.
    /// </summary>
    public List<TimerController.Timer> TimeEvents { get; set; }

    /// <summary>
    /// Dictionary with all ware productions on the current sector. The key is the ID of the building.
    /// </summary>
    public Dictionary<string, ProductionData> WareProductions { get; set; }

    /// <summary>
    /// A list of time events for booster.
    /// </summary>
    public List<TimerController.Timer> BoosterTimeEvents { get; set; }

    /// <summary>
    /// Singleton of ResourceProduction.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static Production SP;

    #endregion

    #region Functions

    /// <summary>
    /// Sets the instance of the Singleton.
    /// </summary>
    private void Awake()
    {
        // The first instance becomes SP; later instances still create their own lists.
        if (SP == null)
        {
            SP = this;
        }

        // Each timer's ObjectReference is a building ID that must also be a key in
        // WareProductions, or the lookup in Update throws.
        TimeEvents = new List<TimerController.Timer>();
        WareProductions = new Dictionary<string, ProductionData>();
        BoosterTimeEvents = new List<TimerController.Timer>();
    }

    /// <summary>
    /// Updates the class itself every frame.
    /// </summary>
    private void Update()
    {
        // Production runs only on the player's own sector and pauses during a fight, since
        // deltaTime is simply not taken off then.
        if (Sector.SP.CurrentSector.IsOwner)
        {
            if (!Fight.SP.FightInformation.Active)
            {
                for (int i = 0; i < TimeEvents.Count; ++i)
                {
                    // Only running productions lose time; a paused entry keeps its RemainingTime.
                    if (WareProductions[TimeEvents[i].ObjectReference].Producing)
                    {
                        TimeEvents[i].RemainingTime -= Time.deltaTime;

                        // Adds one stored unit each time another unit's worth of time passes.
                        // 3600/ProductionRate is seconds per unit. Example: rate 2, server
                        // RemainingTime 3600 s, storage 0: the threshold is 3600 − 1800 × 1 = 1800
                        // s, so storage becomes 1 once the timer drops below 1800 s.
                        if (TimeEvents[i].RemainingTime < WareProductions[TimeEvents[i].ObjectReference].RemainingTime - 3600f / WareProductions[TimeEvents[i].ObjectReference].ProductionRate * (WareProductions[TimeEvents[i].ObjectReference].CurrentAmountStorage + 1))
                        {
                            // Dictionary values are struct copies; the changed copy must be stored
                            // back under the same key.
                            ProductionData edit = WareProductions[TimeEvents[i].ObjectReference];
                            edit.CurrentAmountStorage++;
                            WareProductions[TimeEvents[i].ObjectReference] = edit;
                        }

                        // end producing?
                        if (TimeEvents[i].RemainingTime <= 0)
                        {
                            // Set production to producing false.
                            ProductionData editProduction = WareProductions[TimeEvents[i].ObjectReference];
                            // At the end the storage is set to the full ordered amount, whatever
                            // the per-unit counting above reached.
                            editProduction.Producing = false;
                            editProduction.CurrentAmountStorage = WareProductions[TimeEvents[i].ObjectReference].ProducingAmount;
                            WareProductions[TimeEvents[i].ObjectReference] = editProduction;

                            // Set production building as not producing
                            Building.SP.SectorBuildings[TimeEvents[i].ObjectReference].IsProducing = false;

                            // Set showNotification flag to true to display pin above building
                            Building.SP.SectorBuildings[TimeEvents[i].ObjectReference].ShowNotification = true;

                            // Change building storage amount
                            Building.StorageData edit = Building.SP.SectorBuildings[TimeEvents[i].ObjectReference].Storage;
                            // Keeps the building's storage equal to the production's final amount.
                            edit.Amount = WareProductions[TimeEvents[i].ObjectReference].ProducingAmount;
                            Building.SP.SectorBuildings[TimeEvents[i].ObjectReference].Storage = edit;

                            // Check if building controller exists
                            if (BuildingController.SP != null)
                            {
                                // activate pin
                                BuildingController.SP.SetPin(TimeEvents[i].ObjectReference, BuildingController.SP.ResourcePin);
                            }

                            // Check if building overview for this building is open and update menu
                            if ((BuildingOverviewWindow.SP.GetBuildingId() == TimeEvents[i].ObjectReference) && (MenuController.SP.GetState() == MenuController.MenuStates.buildingOverview))
                            {
                                // Refreshes the open overview only when it shows this very
                                // building.
                                ProductionTab.SP.UpdateInfo();
                            }

                            // Deactivate model animation
                            if (null != Building.SP.SectorBuildings[TimeEvents[i].ObjectReference].Building)
                            {
                                // The building model can be null when it is not in the scene,
                                // hence the check.
                                Building.SP.SectorBuildings[TimeEvents[i].ObjectReference].Building.GetComponent<AbstractBuilding>().DeactivateModelAnimation();
                            }

                            // remove time event
                            TimeEvents.RemoveAt(i);
                        }
                    }
                }

                // handle booster time events
                for (int i = 0; i < BoosterTimeEvents.Count; ++i)
                {
                    // Booster timers for buildings no longer on the sector are not counted down.
                    if (Building.SP.SectorBuildings.ContainsKey(BoosterTimeEvents[i].ObjectReference))
                    {
                        BoosterTimeEvents[i].RemainingTime -= Time.deltaTime;

                        // end
                        if (BoosterTimeEvents[i].RemainingTime <= 0)
                        {
                            // When a booster ends, building info is requested from the server. The
                            // timer is not removed here, so the request repeats each frame until
                            // the list changes.
                            NetworkFunctionsBuildings.SP.GetInfoRequest(BoosterTimeEvents[i].ObjectReference);
                        }
                    }
                }
            }
        }
    }

    #endregion
}
