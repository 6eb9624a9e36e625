using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Fighting spells
/// </summary>
public class FightingSpells : MonoBehaviour
{
    #pragma warning disable SA1401 // Fields must be private
    /// <summary>
    /// The attribute only silences the analyzer rule for the public static field below it.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static FightingSpells SP;
    #pragma warning restore SA1401 // Fields must be private
    
    /// <summary>
    /// Gets or sets a list of all player spell variants
    /// </summary>
    public Dictionary<int, FightingSpellsData> FightingSpellsInformation { get; set; }

    /// <summary>
    /// Gets or sets a list of all spell variants
    /// </summary>
    public Dictionary<int, FightingSpellsData> SpellsConfig { get; set; }

    /// <summary>
    /// Initializes variables of the class
    /// </summary>
    private void Awake()
    {
        // Only the first instance becomes SP. Both dictionaries start empty until they are filled
        // from elsewhere.
        if (SP == null)
        {
            SP = this;
        }

        // This dictionary is keyed by an int, separate from SpellsConfig, which holds every spell
        // variant.
        this.FightingSpellsInformation = new Dictionary<int, FightingSpellsData>();
        this.SpellsConfig = new Dictionary<int, FightingSpellsData>();
    }

    /// <summary>
    /// Kind of action
    /// </summary>
    public enum ActionTypes
    {
        /// <summary>
        /// The values start with none, so a zeroed FightingSpellsData defaults to no action.
        /// </summary>
        none,
        damage,
        stun,
        heal,
        resurrect,
        unitBoost,
        extraReward,
        unitHaste
    }

    /// <summary>
    /// Fighting spells type
    /// </summary>
    public struct FightingSpellsData
    {
        /// <summary>
        /// Gets or sets the spell action
        /// </summary>
        public ActionTypes Action;

        /// <summary>
        /// Gets or sets the distance for possible spell actions
        /// </summary>
        public int ActionRange;

        /// <summary>
        /// Gets or sets the maximum range for multiple spell actions
        /// </summary>
        public int AttackScope;

        /// <summary>
        /// Gets or sets the speed of spell actions
        /// </summary>
        public int AttackSpeed;

        /// <summary>
        /// Gets or sets the type of attack
        /// </summary>
        public FightingUnits.AttackTypes AttackType;

        /// <summary>
        /// Gets or sets the duration to build the spell
        /// </summary>
        public int BuildDuration;

        /// <summary>
        /// Gets or sets the level of the building the spell is brought by
        /// </summary>
        public int BuildingLevel;

        /// <summary>
        /// Gets or sets the amount of coins to buy the spell
        /// </summary>
        public int Coins;

        /// <summary>
        /// Gets or sets if the build resources are locked
        /// </summary>
        public int PriceResourcesLocked;

        /// <summary>
        /// Gets or sets the amount of possible spell damage
        /// </summary>
        public int Damage;

        /// <summary>
        /// Gets or sets the amount of gold a boost spell brings
        /// </summary>
        public float Gold;

        /// <summary>
        /// Gets or sets the time a target is affected by a boost spell
        /// </summary>
        public float Haste;

        /// <summary>
        /// Gets or sets the amount of healing points a spell causes
        /// </summary>
        public float Heal;

        /// <summary>
        /// Gets or sets the spell level
        /// </summary>
        public int Level;

        /// <summary>
        /// Maximum upgrade steps that are possible for each spell
        /// </summary>
        public int MaxUpgradeSteps;

        /// <summary>
        /// Gets or sets the spell's name
        /// </summary>
        public string Name;

        /// <summary>
        /// Gets or sets the spell no
        /// </summary>
        public int Number;

        /// <summary>
        /// Gets or sets the primary target
        /// </summary>
        public Building.BuildingTypes PrimaryTargets;

        /// <summary>
        /// Gets or sets the player level required to bring the spell into the magazine
        /// </summary>
        public int RequiredLevel;

        /// <summary>
        /// Gets or sets needed resources to build the spell
        /// </summary>
        public List<ResourceCheck.ResourceCostsData> Resources;

        /// <summary>
        /// Gets or sets the resurrect rate
        /// </summary>
        public float Resurrect;

        /// <summary>
        /// Gets or sets the secondary target
        /// </summary>
        public Building.BuildingTypes SecundaryTargets;

        /// <summary>
        /// Gets or sets all possible package data
        /// Key is package ID
        /// </summary>
        public Dictionary<int, FightingUnits.PackageData> SpellPackages;

        /// <summary>
        /// Gets or sets the duration of the spell effect
        /// </summary>
        public int SpellDuration;

        /// <summary>
        /// Gets or sets the spell type
        /// </summary>
        public int Type;

        /// <summary>
        /// Gets or sets the upgrade step that is needed for building
        /// </summary>
        public int UpgradeStep;

        /// <summary>
        /// Gets or sets which amount of settlers is needed to produce or unlock the spell
        /// </summary>
        public int SettlerAmount;
    }
}
