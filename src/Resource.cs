using System.Collections.Generic;
using UnityEngine;
using Assets;
using LightForce;

/// <summary>
/// Class for handling the resources on the sector (storage of production out on the planes).
/// </summary>
///

public class Resource : MonoBehaviour
{
    #region Structs

    /// <summary>
    /// Structure of resource data.
    /// </summary>
    public struct ResourceData
    {
        /// <summary>
        /// The current amount of stored in this building.
        /// </summary>
        public int CurrentAmountStorage;
        /// <summary>
        /// Time in seconds until production is finished.
        /// </summary>
        public int EndTime;
        /// <summary>
        /// If the building is currently producing.
        /// </summary>
        public bool Producing;
        /// <summary>
        /// Time in seconds, that it takes one item to be produce.
        /// </summary>
        public int ProductionRate;
        /// <summary>
        /// Time between each production.
        /// </summary>
        public float ProductionTime;
        /// <summary>
        /// Remaining time to finish the production.
        /// </summary>
        public int RemainingTime;
        /// <summary>
        /// The max amount that this building can store.
        /// </summary>
        public int MaxAmountStorage;
        /// <summary>
        /// The resource of the building.
        /// </summary>
        public GameResources.RessourceTyp Resource;
        /// <summary>
        /// Costs for booster.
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
    /// Dictionary with all resource productions on the current sector. The key is the ID of the building.
    /// </summary>
    public Dictionary<string, ResourceData> RessourceProductions { get; set; }

    /// <summary>
    /// A list of time events for productions.
    /// </summary>
    public List<TimerController.Timer> TimeEvents { get; set; }

    /// <summary>
    /// A list of time events for booster.
    /// </summary>
    public List<TimerController.Timer> BoosterTimeEvents { get; set; }

    /// <summary>
    /// Singleton of ResourceProduction.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static Resource SP;

    #endregion

    #region Functions

    /// <summary>
    /// Sets the instance of the Singleton.
    /// </summary>
    private void Awake()
    {
        // The first instance becomes SP; later instances still create their own collections.
        if (SP == null)
        {
            SP = this;
        }

        // Keyed by building ID, the same keys that the timers' ObjectReference holds.
        RessourceProductions = new Dictionary<string, ResourceData>();
        TimeEvents = new List<TimerController.Timer>();
        BoosterTimeEvents = new List<TimerController.Timer>();
    }

    /// <summary>
    /// Updates the class itself every frame.
    /// </summary>
    private void Update()
    {
        // Runs only on the player's own sector and outside fights; time is not taken off
        // otherwise.
        if (Sector.SP.CurrentSector.IsOwner)
        {
            if (!Fight.SP.FightInformation.Active)
            {
                for (int i = 0; i < TimeEvents.Count; ++i)
                {
                    // Timers whose building is gone from the sector are removed in the else branch
                    // below.
                    if (Building.SP.SectorBuildings.ContainsKey(TimeEvents[i].ObjectReference))
                    {
                        if (RessourceProductions[TimeEvents[i].ObjectReference].Producing)
                        {
                            TimeEvents[i].RemainingTime -= Time.deltaTime;

                            if (TimeEvents[i].RemainingTime <= 0)
                            {
                                // Each tick restarts the timer with ProductionTime, so one unit is
                                // produced per cycle.
                                TimeEvents[i].RemainingTime = RessourceProductions[TimeEvents[i].ObjectReference].ProductionTime;

                                // Below the maximum one unit is added; at the maximum production
                                // stops instead.
                                if (RessourceProductions[TimeEvents[i].ObjectReference].CurrentAmountStorage < RessourceProductions[TimeEvents[i].ObjectReference].MaxAmountStorage)
                                {
                                    ResourceData production = RessourceProductions[TimeEvents[i].ObjectReference];
                                    // The production entry and the building storage are both
                                    // raised by one, keeping the two counts in step.
                                    production.CurrentAmountStorage++;
                                    RessourceProductions[TimeEvents[i].ObjectReference] = production;

                                    // Update sector building
                                    Building.StorageData editData = Building.SP.SectorBuildings[TimeEvents[i].ObjectReference].Storage;
                                    editData.Amount++;
                                    Building.SP.SectorBuildings[TimeEvents[i].ObjectReference].Storage = editData;

                                    // Check if NotificationPin flag has to be set (42% of max amount storage):
                                    if ((Building.SP.SectorBuildings[TimeEvents[i].ObjectReference].State == Building.BuildingStates.Normal) && (production.CurrentAmountStorage >= production.MaxAmountStorage * 42 / 100) && (!Building.SP.SectorBuildings[TimeEvents[i].ObjectReference].ShowNotification))
                                    {
                                        Building.SP.SectorBuildings[TimeEvents[i].ObjectReference].ShowNotification = true;

                                        // Check if building controller exists
                                        if (BuildingController.SP != null)
                                        {
                                            BuildingController.SP.SetPin(TimeEvents[i].ObjectReference, BuildingController.SP.ResourcePin);
                                        }
                                    }
                                }
                                else
                                {
                                    ResourceData production = RessourceProductions[TimeEvents[i].ObjectReference];
                                    // Production stops at full storage; the timer stays in the
                                    // list but is skipped while Producing is false.
                                    production.Producing = false;
                                    RessourceProductions[TimeEvents[i].ObjectReference] = production;

                                    // Deactivate model animation
                                    Building.SP.SectorBuildings[TimeEvents[i].ObjectReference].Building.GetComponent<AbstractBuilding>().DeactivateModelAnimation();
                                }
                            }
                        }
                    }
                    else
                    {
                        TimeEvents.RemoveAt(i);
                    }
                }

                // handle booster time events
                for (int i = 0; i < BoosterTimeEvents.Count; ++i)
                {
                    // Booster timers count down only for buildings still on the sector.
                    if (Building.SP.SectorBuildings.ContainsKey(BoosterTimeEvents[i].ObjectReference))
                    {
                        BoosterTimeEvents[i].RemainingTime -= Time.deltaTime;

                        // end
                        if (BoosterTimeEvents[i].RemainingTime <= 0)
                        {
                            // When a booster ends, building info is requested from the server; the
                            // timer stays in the list, so the request repeats each frame.
                            NetworkFunctionsBuildings.SP.GetInfoRequest(BoosterTimeEvents[i].ObjectReference);
                        }
                    }
                }
            }
        }
    }
    #endregion
}
