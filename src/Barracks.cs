/*
 * Tracks unit production per barracks in one component reached through the static SP. Production
 * queues are keyed by string building id, available units sit in a map keyed by integer id, and
 * there are two timer lists. Each frame, while the player owns the sector and no fight runs,
 * Update counts down TimeEvents. When a timer for a known barracks expires, it asks the server to
 * check units for that building and its first queued unit, then removes the timer.
 */
using System.Collections.Generic;

using UnityEngine;
using Assets;

public class Barracks : MonoBehaviour
{
    /* max productions in one single barrack */
    public const int ProductionSlots = 15;

    public struct ProductionUnit
    {
        public int EndTime;
        public string Ident;
        public int SkipCosts;
        public int StartTime;
        public int UnitID;
    }

    /* data classes */

    public class BarrackInfo
    {
        public int MaxProductions { get; set; }

        public List<ProductionUnit> ProductionUnits { get; set; }

        public int TotalSkipCosts { get; set; }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static Barracks SP;

    public Dictionary<int, FightingUnits.FightingUnitData> AvailableUnits { get; set; }

    public List<TimerController.Timer> TimeAll { get; set; }

    public List<TimerController.Timer> TimeEvents { get; set; }

    public Dictionary<string, BarrackInfo> UnitProductions { get; set; }

    /* get single barrack info by ID */
    public BarrackInfo GetBarrackInfo(string id)
    {
        // Unknown ids get a new, unstored BarrackInfo whose ProductionUnits is null and whose
        // counts are 0.
        if (this.UnitProductions.ContainsKey(id))
        {
            return this.UnitProductions[id];
        }

        return new BarrackInfo();
    }

    /* ============================================================================================================== */

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }

        this.AvailableUnits = new Dictionary<int, FightingUnits.FightingUnitData>();
        this.TimeAll = new List<TimerController.Timer>();
        this.TimeEvents = new List<TimerController.Timer>();
        this.UnitProductions = new Dictionary<string, BarrackInfo>();
    }

    private void Update()
    {
        if (Sector.SP.CurrentSector.IsOwner)
        {
            /* if we have no fight */
            if (!Fight.SP.FightInformation.Active)
            {
                for (int i = 0; i < this.TimeEvents.Count; i++)
                {
                    // Only timers in TimeEvents count down; TimeAll is not touched here.
                    this.TimeEvents[i].RemainingTime -= Time.deltaTime;
                    if (this.TimeEvents[i].RemainingTime <= 0.0f)
                    {
                        if (this.UnitProductions.ContainsKey(this.TimeEvents[i].ObjectReference))
                        {
                            // Reads ProductionUnits[0], so the barracks entry must hold at least
                            // one queued unit when its timer expires.
                            NetworkFunctionsBarracks.SP.CheckForUnitsRequest(this.TimeEvents[i].ObjectReference, this.UnitProductions[this.TimeEvents[i].ObjectReference].ProductionUnits[0].UnitID);

                            this.TimeEvents.RemoveAt(i);
                        }
                    }
                }
            }
        }
    }
}
