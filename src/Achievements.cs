/*
 * Holds the player's achievement progress in one component reached through the static SP: a map
 * from integer key to AchievementData and a list of achievements currently reached. Both
 * collections are created empty in Awake and nothing here fills them, so other code must populate
 * them after Awake runs.
 */
using System.Collections.Generic;

using UnityEngine;

public class Achievements : MonoBehaviour
{
    public struct AchievemenRewardData
    {
        public int Amount;
        public int Type;
    }

    public enum AchievementType
    {
        /// <summary>
        /// Listed first, so its value is 0 and default(AchievementType) is none.
        /// </summary>
        none,
        buildSoldier,         /* Soldat bauen */
        buildGrenadeLauncher, /* Granatwerfer bauen */
        buildMechII,          /* Mech II bauen */
        buildBomber,          /* Bomber bauen */
        winFights,            /* Angriffe gewonnen */
        collectLeaguePoints,  /* Siegpunkte gesammelt */
        buyBuildings,         /* Gebäude gekauft */
        collectOil,           /* Öl gesammelt */
        collectMinerals,      /* Death Silver abgebaut */
        collectIron,          /* Eisen gesammelt */
        collectAlgae,         /* Algen gesammelt */
        collectEnergyDrinks,  /* Energydrinks gesammelt */
        collectAmmo,          /* Munition gesammelt */
        collectFriendSymbols, /* Bündnisstützpunkte gesetzt */
        storeWater,           /* Wasser eingelagert */
        storeHydrogen,        /* Wasserstoff eingelagert */
        storeFuel,            /* Benzin eingelagert */
        storeGas,             /* Gas eingelagert */
        collectSettlers       /* Siedler gesammelt */
    }

    public struct AchievementData
    {
        public int BasicAmount;
        public int CurrentAmount;
        public bool Finished;
        public bool GotReward;
        public int Icon;
        public int Id;
        public int NextAmount;
        public int Step;
        /// <summary>
        /// A list, so one achievement can pay several rewards, each an integer Type with an Amount.
        /// </summary>
        public List<AchievemenRewardData> Reward;
        public string ServerId;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static Achievements SP;

    public List<AchievementData> CurrentReachedAchievement { get; set; }

    public Dictionary<int, AchievementData> PlayerAchievements { get; set; }

    private void Awake()
    {
        // Only the first instance is kept as SP; a second one still builds its own empty
        // collections.
        if (SP == null)
        {
            SP = this;
        }

        this.PlayerAchievements = new Dictionary<int, AchievementData>();
        this.CurrentReachedAchievement = new List<AchievementData>();
    }
}
