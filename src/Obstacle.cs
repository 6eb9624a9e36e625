using System.Collections.Generic;
using UnityEngine;
using Assets;

/// <summary>
/// Class for player sector obstacles.
/// </summary>
///

public class Obstacle : MonoBehaviour
{
    #region Properties

    /// <summary>
    /// Current obstacle.
    /// </summary>
    public ObstacleData CurrentObstacle { get; set; }

    /// <summary>
    /// Dictionary with all obstacles on the current sector. The key is the id of the obstacle.
    /// </summary>
    public Dictionary<string, ObstacleData> SectorObstacles { get; set; }

    /// <summary>
    /// Singleton of the Obstacle Class.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static Obstacle SP;

    #endregion

    #region

    /// <summary>
    /// Structure of the obstacle.
    /// </summary>
    public class ObstacleData
    {
        #region Properties

        /// <summary>
        /// The costs to remove a obstacle with currency.
        /// </summary>
        public int CurrencyCosts { get; set; }

        /// <summary>
        /// The costs of the blocked resources in one amount.
        /// </summary>
        public int PriceResourcesLocked { get; set; }

        /// <summary>
        /// The timestamp until the removal of the obstacle.
        /// </summary>
        public int EndTime { get; set; }

        /// <summary>
        /// The basic building id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Level of the obstacle.
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// The model of the obstacle.
        /// </summary>
        public int ModelId { get; set; }

        /// <summary>
        /// The name of the obstacle.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Reference to the obstacle.
        /// </summary>
        public AbstractObstacles Obstacle { get; set; }

        /// <summary>
        /// The spot across the sectors of the player.
        /// </summary>
        public Vector4 Position { get; set; }

        /// <summary>
        /// List of the resource cost of the obstacle.
        /// </summary>
        public List<ResourceCheck.ResourceCostsData> ResourceCosts { get; set; }

        /// <summary>
        /// Size of the obstacle.
        /// </summary>
        public Vector3 Size { get; set; }

        /// <summary>
        /// State of the obstacle.
        /// </summary>
        public ObstacleStates State { get; set; }

        #endregion
    }

    /// <summary>
    /// States that the obstacle can be.
    /// </summary>
    public enum ObstacleStates
    {
        /// <summary>
        /// Normal state.
        /// </summary>
        normal,
        /// <summary>
        /// Being removed state.
        /// </summary>
        removing
    }

    /// <summary>
    /// Class for the obstacle time event.
    /// </summary>
    public class ObstacleTimeEvent : TimerController.TimeEvent
    {
        #region Constructor

        /// <summary>
        /// Creates an instance of ObstacleTimeEvent.
        /// </summary>
        /// <param name="timestamp">Timestamp of the execution.</param>
        /// <param name="obstacleId">The ID of the obstacle.</param>
        public ObstacleTimeEvent(int timestamp, string obstacleId)
            : base(timestamp)
        {
            // The ID is kept instead of the data object so Execute looks up the obstacle as it is
            // when the timer fires.
            this.ObstacleID = obstacleId;
        }

        #endregion
        #region Properties

        /// <summary>
        /// The ID of the obstacle.
        /// </summary>
        public string ObstacleID { get; set; }

        /// <summary>
        /// Executes the timer stuff.
        /// </summary>
        protected override void Execute()
        {
            // Both calls look the ID up in SectorObstacles; an ID not in the dictionary throws
            // KeyNotFoundException. The time display goes first, then the obstacle itself is
            // deleted.
            Obstacle.SP.SectorObstacles[this.ObstacleID].Obstacle.DestroyInfoDisplayTime();
            Obstacle.SP.SectorObstacles[this.ObstacleID].Obstacle.Delete();
        }
        #endregion
    }

    #endregion

    #region Functions

    /// <summary>
    /// Sets the instance of the Singleton.
    /// </summary>
    private void Awake()
    {
        // The first instance becomes SP; later instances still create their own data.
        if (SP == null)
        {
            SP = this;
        }

        // ObstacleData is a class, so this gives a real object with default values rather than a
        // null reference.
        this.CurrentObstacle = new ObstacleData();
        // Keyed by obstacle ID; ObstacleTimeEvent reads entries from here when it fires.
        this.SectorObstacles = new Dictionary<string, ObstacleData>();
    }

    #endregion
}
