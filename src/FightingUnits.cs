using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// Fighting units
/// </summary>
public class FightingUnits : MonoBehaviour
{
    #pragma warning disable SA1401 // Fields must be private
    /// <summary>
    /// The attribute only silences the analyzer rule for the public static field below it.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static FightingUnits SP;
    #pragma warning restore SA1401 // Fields must be private

    /// <summary>
    /// Gets or sets a list of all player unit variants
    /// </summary>
    public Dictionary<int, FightingUnitData> FightingUnitsInformation { get; set; }

    /// <summary>
    /// Gets or sets a list of all unit variants
    /// </summary>
    public Dictionary<int, FightingUnitData> UnitsConfig { get; set; }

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

        // Player-owned unit variants are kept apart from UnitsConfig, which holds every unit
        // variant; both are keyed by an int.
        this.FightingUnitsInformation = new Dictionary<int, FightingUnitData>();
        this.UnitsConfig = new Dictionary<int, FightingUnitData>();
    }

    /// <summary>
    /// Type of attack
    /// </summary>
    public enum AttackTypes
    {
        /// <summary>
        /// Close combat
        /// </summary>
        closeCombat = 0,

        /// <summary>
        /// Air
        /// </summary>
        air = 1,

        /// <summary>
        /// Range combat
        /// </summary>
        rangeCombat = 2
    }

    /// <summary>
    /// Detailed fighting unit data
    /// </summary>
    public struct FightingUnitData
    {
        /// <summary>
        /// Gets or sets the distance for possible unit attacks
        /// </summary>
        public int ActionRange;

        /// <summary>
        /// Gets or sets a value indicating whether the unit is attacking all possible targets
        /// </summary>
        public bool AttackAll;

        /// <summary>
        /// Gets or sets the maximum range for multiple unit attacks
        /// </summary>
        public int AttackScope;

        /// <summary>
        /// Gets or sets the speed of unit attacks
        /// </summary>
        public float AttackSpeed;

        /// <summary>
        /// Gets or sets the type of attack
        /// </summary>
        public AttackTypes AttackType;

        /// <summary>
        /// Gets or sets the duration to build the unit
        /// </summary>
        public int BuildDuration;

        /// <summary>
        /// Gets or sets the level of the building the unit is brought by
        /// </summary>
        public int BuildingLevel;

        /// <summary>
        /// Gets or sets the amount of coins to buy the unit
        /// </summary>
        public int Coins;

        /// <summary>
        /// Gets or sets the amount of healing points of the unit
        /// </summary>
        public float Healing;

        /// <summary>
        /// Gets or sets the speed of the healing process
        /// </summary>
        public float HealSpeed;

        /// <summary>
        /// Gets or sets the total life points
        /// </summary>
        public int Hitpoints;

        /// <summary>
        /// Gets or sets a value indicating whether the unit has healing capabilities
        /// </summary>
        public bool IsHealer;

        /// <summary>
        /// Gets or sets the level
        /// </summary>
        public int Level;

        /// <summary>
        /// Gets or sets the movement speed
        /// </summary>
        public float MoveSpeed;

        /// <summary>
        /// Gets or sets the unit's name
        /// </summary>
        public string Name;

        /// <summary>
        /// Gets or sets the amount of possible attack while fighting
        /// </summary>
        public int NormalDamage;

        /// <summary>
        /// Gets or sets the amount of normal DPS
        /// </summary>
        public float NormalDPS;

        /// <summary>
        /// Gets or sets the amount of special DPS
        /// </summary>
        public float SpecialDPS;

        /// <summary>
        /// Gets or sets the no
        /// </summary>
        public int Number;

        /// <summary>
        /// Gets or sets the primary target
        /// </summary>
        public Building.BuildingTypes PrimaryTargets;

        /// <summary>
        /// Gets or sets which building is needed to produce or unlock the unit
        /// </summary>
        public int ProductionBuilding;

        /// <summary>
        /// Gets or sets the resources
        /// </summary>
        public GameResources.Resources Ressources;

        /// <summary>
        /// Gets or sets the secundary target
        /// </summary>
        public Building.BuildingTypes SecundaryTargets;

        /// <summary>
        /// Gets or sets which amount of settlers is needed to produce or unlock the unit
        /// </summary>
        public int SettlerAmount;

        /// <summary>
        /// Gets or sets the type of special attack
        /// </summary>
        public SpecialAttacks SpecialAttack;

        /// <summary>
        /// Gets or sets the time of special attack
        /// </summary>
        public float SpecialAttackTime;

        /// <summary>
        /// Gets or sets the amount of special attack damage
        /// </summary>
        public int SpecialDamage;

        /// <summary>
        /// Gets or sets the unit type
        /// </summary>
        public int Type;

        /// <summary>
        /// Gets or sets all possible package data
        /// Key is package no
        /// </summary>
        public Dictionary<int, PackageData> UnitPackages;

        /// <summary>
        /// Gets or sets the upgrade step that is needed for building
        /// </summary>
        public int UpgradeStep;
    }

    /// <summary>
    /// Package data
    /// </summary>
    public struct PackageData
    {
        /// <summary>
        /// Gets or sets the possible amount of purchasable units that the package includes
        /// </summary>
        public int Amount;

        /// <summary>
        /// Gets or sets a possible discount
        /// </summary>
        public int Discount;

        /// <summary>
        /// Gets or sets the coins price of the package
        /// </summary>
        public int Price;
    }

    /// <summary>
    /// Type of special attack
    /// </summary>
    public enum SpecialAttacks
    {
        /// <summary>
        /// No Special attack
        /// </summary>
        none,

        /// <summary>
        /// Used for vortex
        /// </summary>
        stun
    }
}
