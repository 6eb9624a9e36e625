using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

/// <summary>
/// Places the obstacles of the current sector (Obstacle.SP.SectorObstacles) in the world, the way
/// BuildingController does it for the buildings.
/// </summary>
public class ObstacleController : MonoBehaviour
{
    #region singelton

    /// <summary>
    /// The obstacle controller Singleton.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static ObstacleController SP;

    #endregion

    /// <summary>
    /// The different obstacle prefabs, indexed by the model id (ObstacleData.ModelId, the server's blockId).
    /// Each carries an AbstractObstacles component.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform[] ObstaclePrefabs;

    /// <summary>
    /// Indicates the remaining time while an obstacle is being removed.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public ObjectInfoDisplay InfoDisplayTimeRemaining;

    /// <summary>
    /// Instantiates the model of one obstacle and marks its cells on the sector grid.
    /// </summary>
    /// <param name="obstacleId">The obstacle ID, a key of Obstacle.SP.SectorObstacles.</param>
    public void InstantiateObstacles(string obstacleId)
    {
        Obstacle.ObstacleData data = Obstacle.SP.SectorObstacles[obstacleId];
        Transform newModel = Instantiate(this.ObstaclePrefabs[data.ModelId]) as Transform;
        newModel.parent = GameObject.Find("Obstacles").transform;
        newModel.name = "obstacle_" + data.Id;
        data.Obstacle = newModel.GetComponent<AbstractObstacles>();
        data.Obstacle.Init(data, true);
    }

    /// <summary>
    /// Updates all obstacles from the actual sector.
    /// </summary>
    public void UpdateAllObstacles()
    {
        foreach (KeyValuePair<string, Obstacle.ObstacleData> obstacle in Obstacle.SP.SectorObstacles)
        {
            // Only obstacles without a model are instantiated. One whose removal has already ended
            // was deleted by its ObstacleTimeEvent and is not brought back.
            if (obstacle.Value.Obstacle == null
                && !(obstacle.Value.State == Obstacle.ObstacleStates.removing && obstacle.Value.EndTime < TimerController.GetTimestamp()))
            {
                this.InstantiateObstacles(obstacle.Key);
            }
        }

        // Obstacles block the path of the units, so the path map is rebuilt after them.
        Sector.SP.SetPathMap();
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        SP = this;
        // Creates the "Obstacles" parent that every instantiated model is attached to through
        // GameObject.Find.
        new GameObject("Obstacles");
    }
}
