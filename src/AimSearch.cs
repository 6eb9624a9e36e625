/*
 * Declares only data for unit targeting: an AI state enum, a target record with building ids and
 * Vector2 waypoints, and a state paired with a unit id.
 */
using System.Collections.Generic;

using UnityEngine;

public class AimSearch : MonoBehaviour
{
    public enum UnitAIState
    {
        waiting,
        choseAim,
        calculatePath,
        informSwarm
    }

    public struct AimSearchData
    {
        public string BuildingTargetId;
        public string OriginalBuildingTargetId;
        public List<Vector2> Waypoints;
    }

    public struct UnitAIData
    {
        public UnitAIState State;
        public int UnitId;
    }
}
