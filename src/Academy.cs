/*
 * Keeps academy research state in one component reached through the static SP: production queues
 * per academy and upgrade definitions, both keyed by string id, plus two timer lists. Each frame,
 * but only while the player owns the current sector and no fight is active, Update counts down the
 * timers in TimeEvents. When one expires for an id present in AcademyProductions, it asks the
 * server to check upgrades for that id and drops the timer. All collections are created in Awake,
 * so callers must not use them before it runs.
 */
using System.Collections.Generic;

using UnityEngine;
using Assets;

public class Academy : MonoBehaviour
{
    public struct CurrentResearchData
    {
        public int Damage;
        public int SpecialDamage;
        public float Gold;
        public float Haste;
        public float Heal;
        public int Hitpoints;
        public float Resurrect;
        public int SpellDuration;
        public int Step;
    }

    public struct NextResearchData
    {
        public int Damage;
        public int SpecialDamage;
        public float Gold;
        public float Haste;
        public float Heal;
        public int Hitpoints;
        public int ProductionTime;
        public int RequiredAcademyUpgrade;
        public int RequiredLevel;
        public List<ResourceCheck.ResourceCostsData> Resources;
        public int PriceResourcesLocked;
        public float Resurrect;
        public int SpellDuration;
        public int Step;
    }

    public enum UpgradeTypes
    {
        unit,
        spells
    }

    public struct AcademyData
    {
        public string ID;
        public int MaxSteps;
        public int Model;
        public string Name;
        public CurrentResearchData CurrentValues;
        public NextResearchData NextUpgrade;
        public NextResearchData MaxUpgrade;
        public UpgradeTypes Type;
    }

    public struct AcademyProduction
    {
        public int EndTime;
        public string Ident;
        public int SkipCosts;
        public int StartTime;
        public string UpgradeID;
    }

    /* data classes */
    public class AcademyInfo
    {
        public int MaxProductions { get; set; }

        public List<AcademyProduction> ProductionUpgrades { get; set; }

        public int TotalSkipCosts { get; set; }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static Academy SP;

    public Dictionary<string, AcademyInfo> AcademyProductions { get; set; }

    public Dictionary<string, AcademyData> AcademyUpgrades { get; set; }

    public List<TimerController.Timer> TimeAll { get; set; }

    /* time objects */
    public List<TimerController.Timer> TimeEvents { get; set; }

    /* get academy production info by ID */
    public AcademyInfo GetAcedemyInfo(string id)
    {
        // A missing id yields a fresh AcademyInfo with MaxProductions 0, TotalSkipCosts 0 and
        // ProductionUpgrades null; it is not stored, so changes to it are lost.
        if (this.AcademyProductions.ContainsKey(id))
        {
            return this.AcademyProductions[id];
        }

        return new AcademyInfo();
    }

    /* ============================================================================================================== */

    private void Awake()
    {
        // Only the first instance becomes SP; later ones still create their own collections.
        if (SP == null)
        {
            SP = this;
        }

        this.AcademyProductions = new Dictionary<string, AcademyInfo>();
        this.AcademyUpgrades = new Dictionary<string, AcademyData>();
        this.TimeAll = new List<TimerController.Timer>();
        this.TimeEvents = new List<TimerController.Timer>();
    }

    private void Update()
    {
        // Timers do not advance on a foreign sector or during a fight, so their remaining time is
        // frozen then rather than lost.
        if (Sector.SP.CurrentSector.IsOwner)
        {
            /* if we have no fight */
            if (!Fight.SP.FightInformation.Active)
            {
                for (int i = 0; i < this.TimeEvents.Count; i++)
                {
                    // Time.deltaTime is in seconds, so RemainingTime is too; for example 2.0 left
                    // at 60 frames per second expires after about 120 frames.
                    this.TimeEvents[i].RemainingTime -= Time.deltaTime;
                    if (this.TimeEvents[i].RemainingTime <= 0.0f)
                    {
                        // An expired timer whose id has no production entry stays in the list and
                        // is tested again every frame.
                        if (this.AcademyProductions.ContainsKey(this.TimeEvents[i].ObjectReference))
                        {
                            NetworkFunctionsAcademy.SP.CheckForUpgradesRequest(this.TimeEvents[i].ObjectReference);

                            this.TimeEvents.RemoveAt(i);
                        }
                    }
                }
            }
        }
    }
}
