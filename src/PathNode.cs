using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// State of one grid cell during a path search.
/// </summary>
public enum PathNodeState
{
    nothing,
    notChecked,
    building,
    wall,
    target
}

/// <summary>
/// One cell of Sector.PathMap. Each search works on copies, so it can mark cells without
/// touching the map; the neighbour list is only read and is shared.
/// </summary>
public class PathNode
{
    public Vector2 Position;
    public float DistanceToStart;
    public float DistanceToTarget;
    public float CompleteDistance;
    public PathNodeState State;
    public Vector2 Parent;
    public List<Vector2> Neighebors;

    public PathNode()
    {
    }

    public PathNode(PathNode other)
    {
        this.Position = other.Position;
        this.DistanceToStart = other.DistanceToStart;
        this.DistanceToTarget = other.DistanceToTarget;
        this.CompleteDistance = other.CompleteDistance;
        this.State = other.State;
        this.Parent = other.Parent;
        this.Neighebors = other.Neighebors;
    }
}
