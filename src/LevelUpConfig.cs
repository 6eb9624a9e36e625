using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for level up configurations.
/// </summary>
///

public class LevelUpConfig : MonoBehaviour
{
    #region Structs

    /// <summary>
    /// LevelUp config struct.
    /// </summary>
    public struct LevelUpData
    {
        /// <summary>
        /// Reward struct.
        /// </summary>
        public RewardData Reward;
        /// <summary>
        /// Config for unlockables struct.
        /// </summary>
        public UnlockData UnlockItem;
        /// <summary>
        /// Amount of units received for level up.
        /// </summary>
        public int RewardCount;
    }

    /// <summary>
    /// Reward Struct.
    /// </summary>
    public struct RewardData
    {
        /// <summary>
        /// Amount of coins.
        /// </summary>
        public int Coins;
        /// <summary>
        /// List of resources.
        /// </summary>
        public List<ResourceCheck.ResourceCostsData> Resources;
        /// <summary>
        /// List of units.
        /// </summary>
        public List<RewardUnitsData> Units;
        /// <summary>
        /// Amount of fights.
        /// </summary>
        public int Fights;
        /// <summary>
        /// Amount of shield time in seconds.
        /// </summary>
        public int Shield;
        /// <summary>
        /// List of buildings that can get a booster.
        /// </summary>
        public List<int> BuildingBooster;
    }

    /// <summary>
    /// Reward Struct
    /// </summary>
    public struct RewardUnitsData
    {
        /// <summary>
        /// Amount of units.
        /// </summary>
        public int Amount;
        /// <summary>
        /// Type of unit.
        /// </summary>
        public int Id;
    }

    /// <summary>
    /// Structure of level up config for unlockables.
    /// </summary>
    public struct UnlockData
    {
        /// <summary>
        /// List of buildings IDs to unlock.
        /// </summary>
        public List<int> Buildings;
        /// <summary>
        /// List of unlockable building upgrades.
        /// </summary>
        public List<UnlockUpgradeData> BuildingUpgrades;
        /// <summary>
        /// List of spells IDs to unlock.
        /// </summary>
        public List<int> Spells;
        /// <summary>
        /// List of unlockable spell upgrades.
        /// </summary>
        public List<UnlockUpgradeData> SpellUpgrades;
        /// <summary>
        /// List of units IDs to unlock.
        /// </summary>
        public List<int> Units;
        /// <summary>
        /// List of unlockable unit upgrades.
        /// </summary>
        public List<UnlockUpgradeData> UnitUpgrades;
    }

    /// <summary>
    /// Structure of unlocked upgrades for units
    /// </summary>
    public struct UnlockUpgradeData
    {
        /// <summary>
        /// Unit ID
        /// </summary>
        public int Id;
        /// <summary>
        /// Upgrade Level.
        /// </summary>
        public int Level;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Dictionary that contains level and its configuration.
    /// </summary>
    public Dictionary<int, LevelUpData> LevelUp { get; set; }

    /// <summary>
    /// Singleton object of LevelUp.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static LevelUpConfig SP;

    #endregion

    #region Functions

    /// <summary>
    /// Sets the instance of the Singleton.
    /// </summary>
    private void Awake()
    {
        // Only the first instance to wake becomes the shared SP; later instances keep running but
        // are not reachable through SP.
        if (SP == null)
        {
            // Other classes read level-up data through this static field, so it must be set before
            // any of them run.
            SP = this;
        }

        // Starts with an empty table, so lookups by level find nothing until the table is filled
        // from elsewhere.
        LevelUp = new Dictionary<int, LevelUpData>();
    }

    #endregion
}
