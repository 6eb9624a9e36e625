/*
 * Walks a character across the sector grid cell by cell. SetTarget runs a breadth-first search
 * over a PathNode map built from Sector.SP.SectorArrayData. It traces parents back from the target
 * into cell-centre waypoints and starts the walk animation. While no search runs, Update moves
 * towards the first waypoint, drops it on arrival and, after the last one, reports the target
 * reached or plans again for a target queued with SetNewTargetAfterLastWayPoint. Arrival and
 * failure play the idle animation and restart the SimpleRandomMovement timer, which must be on the
 * same object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using LightForce;

public class CharacterMovementDummy : MonoBehaviour
{
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Animation Ani;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public string AnimationName;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public AudioSource SoundPlayer;

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public AudioClip[] Sounds;

    /// <summary>
    /// Search queue: cells are appended at the end and taken from index 0, giving breadth-first
    /// order.
    /// </summary>
    private List<Vector2> pathCheckList = new List<Vector2>();
    /// <summary>
    /// Cells from the target back to the start, start excluded; read in reverse to build the
    /// waypoints.
    /// </summary>
    private List<Vector2> pathList = new List<Vector2>();
    /// <summary>
    /// Set when a new target is to be planned only after the current waypoints are used up.
    /// </summary>
    private bool newPathAfterLastWaypoint = false;

    private bool pathFound = false;
    /// <summary>
    /// False while GeneratePath runs so Update does not walk a half-built waypoint list.
    /// </summary>
    private bool pathReady = true;

    private PathNode[,] pathMap;
    /// <summary>
    /// GoToNextWaypoint multiplies this by 20 and Time.deltaTime, giving 0.8 units per second.
    /// </summary>
    private float speed = 0.04f;
    private bool targetReached = true;
    private Vector2 target;
    private List<Vector3> waypoints = new List<Vector3>();

    /// <summary>
    /// Stores the target without interrupting the current walk; planning happens when the last
    /// waypoint is reached, so it has no effect while the waypoint list is empty.
    /// </summary>
    public void SetNewTargetAfterLastWayPoint(Vector2 target)
    {
        this.target = target;
        targetReached = false;
        newPathAfterLastWaypoint = true;
    }

    public void SetTarget(Vector2 target)
    {
        this.target = target;
        // A character already within 0.1 of the target cell centre finishes at once without
        // searching.
        if (Vector3.Distance(transform.position, new Vector3(this.target.x + 0.5f, 0, this.target.y + 0.5f)) < 0.1f)
        {
            OnTargetReached();
            return;
        }

        this.target = target;
        targetReached = false;
        StartCoroutine(GeneratePath());
    }

    protected void AddWaypoint(Vector2 waypoint)
    {
        // Converts a grid cell to the world position of its centre on the ground plane.
        waypoints.Add(new Vector3(waypoint.x + 0.5f, 0, waypoint.y + 0.5f));
    }

    protected virtual void Update()
    {
        if (pathReady)
        {
            if (waypoints.Count > 0)
            {
                GoToNextWaypoint();
            }
        }
    }

    /// <summary>
    /// All work happens before the single yield, so the path is ready when StartCoroutine returns.
    /// If the character is outside the sector rectangle or already in the target cell, nothing is
    /// planned, old waypoints remain and no callback fires.
    /// </summary>
    protected IEnumerator GeneratePath(bool ignoreUnreachable = false)
    {
        pathReady = false;

        // The start is the cell under the character, found by flooring its x and z.
        Vector2 start = new Vector2(Mathf.Floor(transform.position.x), Mathf.Floor(transform.position.z));

        Rect sectorRect = Sector.SP.SectorRect;
        if (sectorRect.Contains(new Vector2(transform.position.x, transform.position.z)) && start != target)
        {
            waypoints.Clear();

            pathCheckList = new List<Vector2>();
            pathMap = new PathNode[Sector.SP.CurrentSector.SizeWidth, Sector.SP.CurrentSector.SizeHeight];
            pathList = new List<Vector2>();
            bool searching = true;

            for (int i = 0; i < Sector.SP.CurrentSector.SizeWidth; i++)
            {
                for (int j = 0; j < Sector.SP.CurrentSector.SizeHeight; j++)
                {
                    PathNode node = new PathNode();
                    // Occupied cells are blocked, though the neighbour checks below still let the
                    // search enter one that is the target.
                    if (Sector.SP.SectorArrayData[i, j].SlotOccupied)
                    {
                        node.State = PathNodeState.building;
                    }
                    else if (((i == Sector.SP.CurrentSector.SizeWidth
                                || i == Sector.SP.CurrentSector.SizeWidth - 1)
                            && (j < 3 || j > 6))
                        && ((start.x < Sector.SP.CurrentSector.SizeWidth
                                && target.x >= Sector.SP.CurrentSector.SizeWidth)
                            || (start.x >= Sector.SP.CurrentSector.SizeWidth
                                && target.x < Sector.SP.CurrentSector.SizeWidth)))
                    {
                        // At the sector's width edge, cells outside rows 3 to 6 are blocked when
                        // start and target lie on different sides of that edge, so a crossing
                        // passes only through those rows.
                        node.State = PathNodeState.building;
                    }
                    else if ((i == Sector.SP.CurrentSector.SizeWidth
                                && start.x < Sector.SP.CurrentSector.SizeWidth
                                && target.x < Sector.SP.CurrentSector.SizeWidth)
                            || (i == Sector.SP.CurrentSector.SizeWidth - 1
                                && start.x >= Sector.SP.CurrentSector.SizeWidth
                                && target.x >= Sector.SP.CurrentSector.SizeWidth))
                    {
                        // Edge-column cells are also blocked when start and target lie on the same
                        // side of the width edge.
                        node.State = PathNodeState.building;
                    }
                    else
                    {
                        node.State = PathNodeState.notChecked;
                    }

                    pathMap[i, j] = node;
                }
            }

            // The start is marked visited, so no neighbour gets it as a child and the trace back
            // ends there.
            pathMap[(int)start.x, (int)start.y].State = PathNodeState.nothing;
            pathCheckList.Add(start);

            while (searching)
            {
                if (pathCheckList.Count > 0)
                {
                    Vector2 neighbour;
                    neighbour.x = 0;
                    neighbour.y = 0;

                    // Only the four axis neighbours are generated, in the order +x, -x, +z, -z;
                    // this order picks which of several equally short paths is found.
                    for (int i = 0; i < 4; i++)
                    {
                        switch (i)
                        {
                            case 0:
                                neighbour.x = pathCheckList[0].x + 1;
                                neighbour.y = pathCheckList[0].y;
                                break;
                            case 1:
                                neighbour.x = pathCheckList[0].x - 1;
                                neighbour.y = pathCheckList[0].y;
                                break;
                            case 2:
                                neighbour.x = pathCheckList[0].x;
                                neighbour.y = pathCheckList[0].y + 1;
                                break;
                            case 3:
                                neighbour.x = pathCheckList[0].x;
                                neighbour.y = pathCheckList[0].y - 1;
                                break;
                            case 4:
                                neighbour.x = pathCheckList[0].x + 1;
                                neighbour.y = pathCheckList[0].y + 1;
                                break;
                            case 5:
                                neighbour.x = pathCheckList[0].x + 1;
                                neighbour.y = pathCheckList[0].y - 1;
                                break;
                            case 6:
                                neighbour.x = pathCheckList[0].x - 1;
                                neighbour.y = pathCheckList[0].y + 1;
                                break;
                            case 7:
                                neighbour.x = pathCheckList[0].x - 1;
                                neighbour.y = pathCheckList[0].y - 1;
                                break;
                        }

                        if (sectorRect.Contains(neighbour))
                        {
                            // A blocked neighbour is skipped unless it is the target, so a
                            // character can walk into an occupied target cell.
                            if (pathMap[(int)neighbour.x, (int)neighbour.y].State == PathNodeState.building
                                && neighbour != target)
                            {
                                continue;
                            }

                            // The next three checks still refuse a blocked target: a +x step onto
                            // the width column, a +x step from any column at or beyond width minus
                            // one, and a -x step from any column not beyond the width.
                            if (pathMap[(int)neighbour.x, (int)neighbour.y].State == PathNodeState.building
                                && i == 0
                                && neighbour.x == Sector.SP.CurrentSector.SizeWidth)
                            {
                                continue;
                            }

                            if (pathMap[(int)neighbour.x, (int)neighbour.y].State == PathNodeState.building
                                && i == 0
                                && !(pathCheckList[0].x < Sector.SP.CurrentSector.SizeWidth - 1))
                            {
                                continue;
                            }

                            if (pathMap[(int)neighbour.x, (int)neighbour.y].State == PathNodeState.building
                                && i == 1
                                && !(pathCheckList[0].x > Sector.SP.CurrentSector.SizeWidth))
                            {
                                continue;
                            }

                            // State nothing marks the start and cells already queued; any other
                            // cell takes the current cell as parent on first discovery, which in
                            // breadth-first order is a shortest route by step count.
                            if (pathMap[(int)neighbour.x, (int)neighbour.y].State != PathNodeState.nothing)
                            {
                                pathMap[(int)neighbour.x, (int)neighbour.y].Parent = pathCheckList[0];

                                // Reaching the target ends the search at once; the target itself
                                // is never queued.
                                if (neighbour == target)
                                {
                                    pathMap[(int)neighbour.x, (int)neighbour.y].State = PathNodeState.target;
                                    searching = false;
                                    pathFound = true;
                                }
                                else
                                {
                                    pathCheckList.Add(neighbour);
                                    pathMap[(int)neighbour.x, (int)neighbour.y].State = PathNodeState.nothing;
                                }
                            }
                        }
                    }

                    // An empty queue means every reachable cell was visited without meeting the
                    // target.
                    pathCheckList.RemoveAt(0);
                }
                else
                {
                    searching = false;
                    pathFound = false;
                }
            }

            if (pathFound)
            {
                // Follows parents from target to start. Example: start (2, 3), target (2, 5) gives
                // pathList (2, 5), (2, 4), reversed into waypoints (2.5, 0, 4.5) and (2.5, 0,
                // 5.5).
                Vector2 tracePosition = target;
                while (tracePosition != start)
                {
                    pathList.Add(tracePosition);
                    tracePosition = pathMap[(int)tracePosition.x, (int)tracePosition.y].Parent;
                }

                for (int i = pathList.Count - 1; i >= 0; i--)
                {
                    if (waypoints.Count > 0)
                    {
                        // When the next cell differs from the last waypoint in both x and z, a
                        // corner waypoint at the old x and new z is inserted, keeping movement
                        // axis-aligned.
                        if (waypoints[waypoints.Count - 1].x - 0.5f != pathList[i].x && waypoints[waypoints.Count - 1].z - 0.5f != pathList[i].y)
                        {
                            AddWaypoint(new Vector2(waypoints[waypoints.Count - 1].x - 0.5f, pathList[i].y));
                        }
                    }

                    AddWaypoint(pathList[i]);
                }

                Ani.Play(AnimationName + "Walk");
            }
            else
            {
                // With ignoreUnreachable true, a failed search leaves the character without
                // callback or animation change.
                if (!ignoreUnreachable)
                {
                    OnTargetUnreachable();
                }
            }
        }

        pathReady = true;
        yield return 0;
    }

    protected void GoToNextWaypoint()
    {
        // MoveTowards does not overshoot, so the character lands exactly on the waypoint and the
        // 0.01 threshold then removes it.
        if (Vector3.Distance(transform.position, waypoints[0]) > 0.01f)
        {
            transform.position = Vector3.MoveTowards(transform.position, waypoints[0], Time.deltaTime * 20f * speed);
            transform.LookAt(waypoints[0]);
        }
        else
        {
            waypoints.RemoveAt(0);
            if (waypoints.Count == 0)
            {
                // A queued new target suppresses OnTargetReached, so arrival is reported only for
                // the final destination.
                if (!targetReached && !newPathAfterLastWaypoint)
                {
                    targetReached = true;
                    OnTargetReached();
                }

                if (newPathAfterLastWaypoint)
                {
                    newPathAfterLastWaypoint = false;
                    // Plans toward the target stored by SetNewTargetAfterLastWayPoint, starting
                    // from the cell just reached.
                    StartCoroutine(GeneratePath());
                }
            }
        }
    }

    protected virtual void OnTargetReached()
    {
        Ani.Play(AnimationName + "Idle");
        gameObject.GetComponent<SimpleRandomMovement>().StartActivityTimer();
    }

    protected virtual void OnTargetUnreachable()
    {
        Ani.Play(AnimationName + "Idle");
        gameObject.GetComponent<SimpleRandomMovement>().StartActivityTimer();
    }
}
