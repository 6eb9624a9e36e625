using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

/// <summary>
/// Building
/// </summary>
public class Building : MonoBehaviour
{
    #pragma warning disable SA1401 // Fields must be private
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static Building SP;
    #pragma warning restore SA1401 // Fields must be private
    
    /// <summary>
    /// Gets or sets the count of all buildings of the current sector
    /// </summary>
    public int BuildingCount { get; set; }

    /// <summary>
    /// Gets or sets the current building
    /// </summary>
    public BuildingData CurrentBuilding { get; set; }

    /// <summary>
    /// Gets or sets the current data of an upgrading building
    /// </summary>
    public UpgradeData CurrentUpgradeData { get; set; }

    /// <summary>
    /// Gets or sets the maximum upgrade data of the current building
    /// It defines the biggest upgrade step
    /// </summary>
    public UpgradeData MaxUpgradeData { get; set; }

    /// <summary>
    /// Gets or sets the building information of the current sector
    /// </summary>
    public Dictionary<string, BuildingData> SectorBuildings { get; set; }

    /// <summary>
    /// Gets or sets the victory building information of an enemy
    /// </summary>
    public Dictionary<string, BuildingData> VictorySectorBuildings { get; set; }

    /// <summary>
    /// Sets the attack points of one building according to its size
    /// </summary>
    /// <param name="data">Building data</param>
    /// <returns>List of attack points</returns>
    public List<Vector2> SetAttackPoints(BuildingData data)
    {
        List<Vector2> attackPoints = new List<Vector2>();
        // data.Size.x is a float, so the division is already fractional and CeilToInt rounds it
        // up: a size of 4 gives 4 / 3 = 1.33, so attackDif is 2; a size of 2 gives 0.67, so
        // attackDif is 1.
        int attackDif = Mathf.CeilToInt(data.Size.x / 3);

        // Buildings wider than one cell get two rings of four points each, eight in all;
        // single-cell buildings take the fixed eight-point pattern in the else branch.
        if (data.Size.x > 1)
        {
            // Position.w holds the rotation in degrees. It is rounded so that near values such as
            // 89.9 still match a case; any value other than 90, 180 or 270 falls through to the
            // unrotated default layout.
            switch (Mathf.RoundToInt(data.Position.w))
            {
                case 90:
                    // Each pass adds one point per side, and the two passes make eight points. The
                    // order of the Add calls decides the list order that callers read.
                    for (int i = 0; i < 2; i++)
                    {
                        // Under a 90 degree rotation the footprint runs along negative z, so
                        // offsets on this axis are subtracted and Size.z and Size.x swap roles.
                        attackPoints.Add(new Vector2(data.Position.x + data.Size.z, data.Position.z - attackDif));
                        attackPoints.Add(new Vector2(data.Position.x - 1, data.Position.z - attackDif));
                        attackPoints.Add(new Vector2(data.Position.x + attackDif, data.Position.z + 1));
                        attackPoints.Add(new Vector2(data.Position.x + attackDif, data.Position.z - data.Size.x));
                        // attackDif doubles rather than stepping by a fixed amount, so with
                        // attackDif 2 the second pass sits at offset 4, not 3 or 6.
                        attackDif += attackDif;
                    }
                    break;
                case 180:
                    for (int i = 0; i < 2; i++)
                    {
                        // Under a 180 degree rotation the footprint extends toward negative x and
                        // negative z from Position.
                        attackPoints.Add(new Vector2(data.Position.x - attackDif, data.Position.z - data.Size.z));
                        attackPoints.Add(new Vector2(data.Position.x - attackDif, data.Position.z + 1));
                        attackPoints.Add(new Vector2(data.Position.x - data.Size.x, data.Position.z - attackDif));
                        attackPoints.Add(new Vector2(data.Position.x + 1, data.Position.z - attackDif));
                        attackDif += attackDif;
                    }
                    break;
                case 270:
                    for (int i = 0; i < 2; i++)
                    {
                        // Under a 270 degree rotation the footprint extends toward negative x and
                        // positive z.
                        attackPoints.Add(new Vector2(data.Position.x - data.Size.z, data.Position.z + attackDif));
                        attackPoints.Add(new Vector2(data.Position.x + 1, data.Position.z + attackDif));
                        attackPoints.Add(new Vector2(data.Position.x - attackDif, data.Position.z + data.Size.x));
                        attackPoints.Add(new Vector2(data.Position.x - attackDif, data.Position.z - 1));
                        attackDif += attackDif;
                    }
                    break;
                default:
                    for (int i = 0; i < 2; i++)
                    {
                        // With no rotation the footprint extends toward positive x and positive z,
                        // so the far sides lie at Position plus Size and the near sides at
                        // Position minus 1.
                        attackPoints.Add(new Vector2(data.Position.x + attackDif, data.Position.z + data.Size.z));
                        attackPoints.Add(new Vector2(data.Position.x + attackDif, data.Position.z - 1));
                        attackPoints.Add(new Vector2(data.Position.x - 1, data.Position.z + attackDif));
                        attackPoints.Add(new Vector2(data.Position.x + data.Size.x, data.Position.z + attackDif));
                        attackDif += attackDif;
                    }
                    break;
            }
        }
        else
        {
            switch (Mathf.RoundToInt(data.Position.w))
            {
                // For a single cell, the first four points are diagonal neighbours and the last
                // four are edge neighbours. Some diagonal points repeat here, so the list can
                // contain duplicates.
                case 90:
                    attackPoints.Add(new Vector2(data.Position.x + 1, data.Position.z - 1));
                    attackPoints.Add(new Vector2(data.Position.x - 1, data.Position.z + 1));
                    attackPoints.Add(new Vector2(data.Position.x - 1, data.Position.z + 1));
                    attackPoints.Add(new Vector2(data.Position.x + 1, data.Position.z - 1));
                    attackPoints.Add(new Vector2(data.Position.x + data.Size.z, data.Position.z));
                    attackPoints.Add(new Vector2(data.Position.x - 1, data.Position.z));
                    attackPoints.Add(new Vector2(data.Position.x, data.Position.z + 1));
                    attackPoints.Add(new Vector2(data.Position.x, data.Position.z - data.Size.x));
                    break;
                case 180:
                    attackPoints.Add(new Vector2(data.Position.x + 1, data.Position.z - 1));
                    attackPoints.Add(new Vector2(data.Position.x - 1, data.Position.z + 1));
                    attackPoints.Add(new Vector2(data.Position.x - 1, data.Position.z + 1));
                    attackPoints.Add(new Vector2(data.Position.x + 1, data.Position.z - 1));
                    attackPoints.Add(new Vector2(data.Position.x, data.Position.z - data.Size.z));
                    attackPoints.Add(new Vector2(data.Position.x, data.Position.z + 1));
                    attackPoints.Add(new Vector2(data.Position.x - data.Size.z, data.Position.z));
                    attackPoints.Add(new Vector2(data.Position.x + 1, data.Position.z));
                    break;
                case 270:
                    attackPoints.Add(new Vector2(data.Position.x - 1, data.Position.z + 1));
                    attackPoints.Add(new Vector2(data.Position.x + 1, data.Position.z - 1));
                    attackPoints.Add(new Vector2(data.Position.x + 1, data.Position.z + 1));
                    attackPoints.Add(new Vector2(data.Position.x - 1, data.Position.z - 1));
                    attackPoints.Add(new Vector2(data.Position.x - data.Size.z, data.Position.z));
                    attackPoints.Add(new Vector2(data.Position.x + 1, data.Position.z));
                    attackPoints.Add(new Vector2(data.Position.x, data.Position.z + data.Size.x));
                    attackPoints.Add(new Vector2(data.Position.x, data.Position.z - 1));
                    break;
                default:
                    attackPoints.Add(new Vector2(data.Position.x + 1, data.Position.z + 1));
                    attackPoints.Add(new Vector2(data.Position.x - 1, data.Position.z - 1));
                    attackPoints.Add(new Vector2(data.Position.x - 1, data.Position.z + 1));
                    attackPoints.Add(new Vector2(data.Position.x + 1, data.Position.z - 1));
                    attackPoints.Add(new Vector2(data.Position.x, data.Position.z + data.Size.z));
                    attackPoints.Add(new Vector2(data.Position.x, data.Position.z - 1));
                    attackPoints.Add(new Vector2(data.Position.x - 1, data.Position.z));
                    attackPoints.Add(new Vector2(data.Position.x + data.Size.x, data.Position.z));
                    break;
            }
        }

        // The list always holds exactly eight points, whatever the size or rotation.
        return attackPoints;
    }

    /// <summary>
    /// Initializes variables of the class
    /// </summary>
    private void Awake()
    {
        // Only the first instance becomes SP; later instances keep their own fields but cannot be
        // reached through SP.
        if (SP == null)
        {
            SP = this;
        }

        // Collections are created here, so SP's members are non-null only after Awake has run.
        // Code that reads them earlier sees null.
        this.CurrentBuilding = new BuildingData();
        // UpgradeData is a struct, so default leaves every number at zero and every reference
        // field null.
        this.CurrentUpgradeData = default(UpgradeData);
        this.SectorBuildings = new Dictionary<string, BuildingData>();
        this.VictorySectorBuildings = new Dictionary<string, BuildingData>();
    }

    /// <summary>
    /// Building data
    /// </summary>
    public class BuildingData
    {
        /// <summary>
        /// Gets or sets the targets for attacking
        /// </summary>
        public List<Vector2> AttackPoints { get; set; }

        /// <summary>
        /// Gets or sets the transform of a building
        /// </summary>
        public Transform Building { get; set; }

        /// <summary>
        /// Gets or sets the configuration id of a building
        /// </summary>
        public int ConfigId { get; set; }

        /// <summary>
        /// Gets or sets the building site model id
        /// </summary>
        public int BuildingSiteModelId { get; set; }

        /// <summary>
        /// Gets or sets the category icon id
        /// </summary>
        public int CategoryIcon { get; set; }

        /// <summary>
        /// Gets or sets the defense data of a building
        /// </summary>
        public DefenseData Defense { get; set; }

        /// <summary>
        /// Gets or sets the destroyed model id
        /// </summary>
        public int DestroyedModelId { get; set; }

        /// <summary>
        /// Gets or sets the current health of a building
        /// </summary>
        public int Health { get; set; }

        /// <summary>
        /// Gets or sets the maximum health of a building
        /// </summary>
        public int HealthMax { get; set; }

        /// <summary>
        /// Gets or sets the building id
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the production time is over
        /// </summary>
        public bool IsProducing { get; set; }

        /// <summary>
        /// Gets or sets the current building level
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// Gets or sets the maximum model id
        /// </summary>
        public int MaxModelId { get; set; }

        /// <summary>
        /// Gets or sets the model id
        /// </summary>
        public int ModelId { get; set; }

        /// <summary>
        /// Gets or sets the name of a building
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the next state of a building
        /// </summary>
        public int NextState { get; set; }

        /// <summary>
        /// Gets or sets the building position and rotation
        /// </summary>
        public Vector4 Position { get; set; }

        /// <summary>
        /// Gets or sets the product of the building
        /// </summary>
        public int Production { get; set; }

        /// <summary>
        /// Gets or sets the product queue
        /// </summary>
        public int ProductionQueue { get; set; }

        /// <summary>
        /// Gets or sets the ProductionRate
        /// </summary>
        public int ProductionRate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a notification is shown once a building is placed
        /// </summary>
        public bool ShowNotification { get; set; }

        /// <summary>
        /// Gets or sets the building size
        /// </summary>
        public Vector3 Size { get; set; }

        /// <summary>
        /// Gets or sets the building state
        /// </summary>
        public BuildingStates State { get; set; }

        /// <summary>
        /// Gets or sets the storage data of the building
        /// </summary>
        public StorageData Storage { get; set; }

        /// <summary>
        /// Gets or sets the building type
        /// </summary>
        public BuildingTypes Type { get; set; }

        /// <summary>
        /// Gets or sets the upgrade level
        /// </summary>
        public int UpgradeLevel { get; set; }
    }

    /// <summary>
    /// Building time event
    /// </summary>
    public class BuildingTimeEvent : TimerController.TimeEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BuildingTimeEvent"/> class
        /// </summary>
        /// <param name="timestamp">Timestamp of time event</param>
        /// <param name="buildingId">ID of the requested building</param>
        public BuildingTimeEvent(int timestamp, string buildingId)
          : base(timestamp)
        {
            // The building is looked up by this id when the timer fires, not when the event is
            // created.
            this.BuildingID = buildingId;
        }

        /// <summary>
        /// Gets or sets the requested building id
        /// </summary>
        public string BuildingID { get; set; }

        /// <summary>
        /// Event was executed
        /// </summary>
        protected override void Execute()
        {
            // The server is asked for fresh info only if the building is still in this sector and
            // still building or upgrading. A building that was removed, or that already went back
            // to Normal, is skipped without a request.
            if (Building.SP.SectorBuildings.ContainsKey(this.BuildingID) && Building.SP.SectorBuildings[this.BuildingID].State != Building.BuildingStates.Normal)
            {
                NetworkFunctionsBuildings.SP.GetInfoRequest(this.BuildingID);
            }
        }
    }

    /// <summary>
    /// Building state
    /// </summary>
    public enum BuildingStates
    {
        /// <summary>
        /// Building is in normal state
        /// </summary>
        Normal,

        /// <summary>
        /// Building is in building process
        /// </summary>
        Building,

        /// <summary>
        /// Building is in upgrading process
        /// </summary>
        Upgrading
    }
    
    /// <summary>
    /// Building types
    /// </summary>
    public enum BuildingTypes
    {
        /// <summary>
        /// The names are lowercase. If these values are matched to data by name, renaming them
        /// would break that matching.
        /// </summary>
        main,
        barracks,
        defense,
        storage,
        wall,
        traps,
        resource,
        production,
        archery,
        warfactory,
        airfield,
        research,
        laboratory,
        construction,
        house
    }

    /// <summary>
    /// Defense data of a building
    /// </summary>
    public struct DefenseData
    {
        /// <summary>
        /// Distance for possible attacks
        /// </summary>
        public int AttackRange;

        /// <summary>
        /// Scope of a hit
        /// </summary>
        public int AttackScope;

        /// <summary>
        /// Attack speed of a defending unit
        /// </summary>
        public float AttackSpeed;

        /// <summary>
        /// Type of attack
        /// </summary>
        public FightingUnits.AttackTypes[] AttackType;

        /// <summary>
        /// Damage points
        /// </summary>
        public int Damage;

        /// <summary>
        /// Maximum attack speed
        /// </summary>
        public float MaxAttackSpeed;
    }

    /// <summary>
    /// Storage data of a building
    /// </summary>
    public struct StorageData
    {
        /// <summary>
        /// Actually stored resources
        /// </summary>
        public int Amount;

        /// <summary>
        /// Maximum resource amount
        /// </summary>
        public int MaxAmount;

        /// <summary>
        /// Resource type
        /// </summary>
        public GameResources.RessourceTyp Resource;
    }

    /// <summary>
    /// Upgrade data of a building
    /// </summary>
    public struct UpgradeData
    {
        /// <summary>
        /// These fields carry no per-field docs; each one holds the target value for the upgrade
        /// step named by UpgradeID.
        /// </summary>
        public int AttackRange;
        public int AttackSpeed;
        public string BuildingId;
        public int Damage;
        public int Duration;
        public int Health;
        public int InstantUpgradeCosts;
        public bool IsActive;
        public int MaximumActiveUnits;
        public int MinLevel;
        public int ModelId;
        public int NextUpgradeLevel;
        public int PriceCoins;
        public int PriceResourcesLocked;
        public int ProductionQueue;
        public int ProductionRate;
        public int RequiredWorkers;
        public GameResources.Resources Resources;
        public int Settlers;
        public int Storage;
        public int UpgradeID;
    }
}
