using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class for the game map data.
/// </summary>
///

public class Map : MonoBehaviour
{
    #region Structs

    /// <summary>
    /// Current map data.
    /// </summary>
    public struct MapData
    {
        /// <summary>
        /// Map background ID.
        /// </summary>
        public int BackgroundId;
        /// <summary>
        /// Map id.
        /// </summary>
        public string Id;
        /// <summary>
        /// Map name.
        /// </summary>
        public string Name;
        /// <summary>
        /// Territories with their sectors of the current map.
        /// </summary>
        public Dictionary<string, TerritoryData> Territories;
        /// <summary>
        /// Total conquered sectors.
        /// </summary>
        public int TotalConquered;
        /// <summary>
        /// Total sectors - player home bases.
        /// </summary>
        public int TotalSectors;
        /// <summary>
        /// Total steps for tutorial.
        /// </summary>
        public int TotalSteps;
        /// <summary>
        /// Total territories on this map.
        /// </summary>
        public int TotalTerritories;
    }

    /// <summary>
    /// Dictionary with all available maps. The key is the order.
    /// </summary>
    public struct MapListData
    {
        /// <summary>
        /// Map id.
        /// </summary>
        public string Id;
        /// <summary>
        /// Map name.
        /// </summary>
        public string Name;
        /// <summary>
        /// Order.
        /// </summary>
        public int Order;
    }

    /// <summary>
    /// Different sector types.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.NamingRules", "SA1307:AccessibleFieldsMustBeginWIthUpperCaseLetter", Justification = "Reviewed.")]
    public enum SectorTypes
    {
        /// <summary>
        /// Sector type step.
        /// </summary>
        step,
        /// <summary>
        /// Sector type sector.
        /// </summary>
        sector,
        /// <summary>
        /// Type home base.
        /// </summary>
        homebase,
        /// <summary>
        /// Type point.
        /// </summary>
        point
    }

    /// <summary>
    /// Territory Data.
    /// </summary>
    public struct TerritoryData
    {
        /// <summary>
        /// Conquered by player.
        /// </summary>
        public bool Conquered;
        /// <summary>
        /// Is the next sector to conquer.
        /// </summary>
        public bool IsNext;
        /// <summary>
        /// Position on the Map.
        /// </summary>
        public Vector2 Position;
        /// <summary>
        /// Id of the sector.
        /// </summary>
        public string SectorId;
        /// <summary>
        /// Sector type.
        /// </summary>
        public SectorTypes Type;
        /// <summary>
        /// List of rewards if a territory is conquered.
        /// </summary>
        public List<ResourceCheck.ResourceCostsData> ResourceReward;
    }

    #endregion

    #region Properties

    /// <summary>
    /// The current map identifier.
    /// </summary>
    public string CurrentMapId { get; set; }

    /// <summary>
    /// Current map data.
    /// </summary>
    public MapData CurrentMapData { get; set; }

    /// <summary>
    /// Current map order.
    /// </summary>
    public int CurrentMapOrder { get; set; }

    /// <summary>
    /// Maps that can be chosen, keyed by their order value, so iterating keys in order gives the
    /// map sequence.
    /// </summary>
    public Dictionary<int, MapListData> MapList { get; set; }

    /// <summary>
    /// Singleton of Map class.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static Map SP;

    #endregion

    /// <summary>
    /// Sets the instance of the Singleton.
    /// </summary>
    private void Awake()
    {
        // The first Map to wake becomes SP; any later instance still builds its own empty data
        // below.
        if (SP == null)
        {
            SP = this;
        }

        // MapData is a struct with a null Territories dictionary by default, so it is rebuilt here
        // with an empty one.
        CurrentMapData = new MapData();
        // Reading a struct property returns a copy; the copy is changed and written back, because
        // a direct member assignment on the property would not compile.
        MapData insert = CurrentMapData;
        insert.Territories = new Dictionary<string, TerritoryData>();
        // Writes to this instance's own data, so each instance gets its own territories.
        CurrentMapData = insert;
        // Empty until filled; code reading MapList can rely on it never being null after Awake.
        MapList = new Dictionary<int, MapListData>();
    }
}
