using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using LightForce;

/// <summary>
/// Citizen spawnning controller. Mostly responsible for
/// generating pathfinding for the citizens, and the deletion of them afterwards
/// </summary>
public class CitizenSpawnController : MonoBehaviour
{
    /// <summary>
    /// Instance of the static class.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static CitizenSpawnController SP;

    /// <summary>
    /// The citizen prefabs;
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject[] CitizenPrefabs;

    /// <summary>
    /// The citizen list, stores all of the spawned citizen.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public List<GameObject> Citizen;

    /// <summary>
    ///  Flag that determines whether the citizen are active
    /// </summary>
    private bool citizenActive;

    /// <summary>
    /// The max amount of citizen that were spawned.
    /// </summary>
    private int maxCount;

    /// <summary>
    /// The model index, used for the option of a spawnable citizen model variety.
    /// </summary>
    private int modell;

    /// <summary>
    /// Flag determines whether path was found or no
    /// </summary>
    private bool pathFound;

    /// <summary>
    /// The position that represents the target of the pathfinding.
    /// </summary>
    private Vector2 target;

    /// <summary>
    /// List of temp nodes used for generation
    /// </summary>
    private List<Vector2> pathCheckList = new List<Vector2>();

    /// <summary>
    /// The list of waypoints, takes on the generated path result.
    /// </summary>
    private List<Vector3> waypoints = new List<Vector3>();

    /// <summary>
    /// Unitys Awake. Sets the instance, and instantiates a new citizen spawnpoint gameobject.
    /// </summary>
    void Awake()
    {
        SP = this;
        // This creates the empty parent object that GeneratePath later finds by the name
        // "Citizen".
        new GameObject("Citizen");
    }

    /// <summary>
    /// Activates the spawning of the citizens regarding path.
    /// </summary>
    public void Activate()
    {
        this.maxCount = 0;

        if (Building.SP != null)
        {
            // So the other players cant view it...
            if (Sector.SP.CurrentSector.IsOwner)
            {
                foreach (KeyValuePair<string, Building.BuildingData> bData in Building.SP.SectorBuildings)
                {
                    // maxCount only rises after each coroutine runs its search. Coroutines run
                    // synchronously up to their first yield, so the cap of 20 citizens holds
                    // during this loop.
                    if (bData.Value.Type != Building.BuildingTypes.wall && maxCount < 20)
                    {
                        // Building positions are passed as x/z grid cells.
                        this.StartCoroutine(this.GeneratePath(new Vector2(bData.Value.Position.x, bData.Value.Position.z)));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Deactivates the specified citizen gameobjects.
    /// </summary>
    public void Deactivate()
    {
        foreach (GameObject citizen in this.Citizen)
        {
            Destroy(citizen);
        }

        this.Citizen.Clear();
        this.target = new Vector2(0, 0);
    }
    //// ---------------------------------------------- HEAVY PATHFINDING GENERATION ----------------------------------------------//////

    /// <summary>
    /// Routine that calculates the path for the generated citizens
    /// </summary>
    /// <returns>The path.</returns>
    /// <param name="spawnPos">Spawn position.</param>
    protected IEnumerator GeneratePath(Vector2 spawnPos)
    {
        Vector2 start = spawnPos;
        Rect rect = Sector.SP.SectorRect;

        // The search only runs when this object's own x/z lies inside the sector and the start
        // differs from target.
        if (rect.Contains(new Vector2(this.transform.position.x, this.transform.position.z)) && start != this.target)
        {
            this.waypoints.Clear();

            this.pathCheckList = new List<Vector2>();
            bool searching = true;
            // The search works on a fresh copy of Sector.SP.PathMap, so marking cells does not
            // change the shared map.
            PathNode[,] pathMap = new PathNode[Sector.SP.CurrentSector.SizeWidth, Sector.SP.CurrentSector.SizeHeight];

            for (int x = 0; x < Sector.SP.CurrentSector.SizeWidth; x++)
            {
                for (int y = 0; y < Sector.SP.CurrentSector.SizeHeight; y++)
                {
                    pathMap[x, y] = new PathNode(Sector.SP.PathMap[x, y]);
                }
            }

            // Marking a cell as nothing means it has been visited, so the start cell is never
            // queued again.
            pathMap[(int)start.x, (int)start.y].State = PathNodeState.nothing;

            this.pathCheckList.Add(start);
            while (searching)
            {
                if (this.pathCheckList.Count > 0)
                {
                    Vector2 neighbour = new Vector2();
                    neighbour.x = 0;
                    neighbour.y = 0;

                    // This is a breadth-first search over 8 neighbours: first the 4 straight ones,
                    // then the 4 diagonals.
                    for (int i = 0; i < 8; i++)
                    {
                        switch (i)
                        {
                            case 0:
                                neighbour.x = this.pathCheckList[0].x + 1;
                                neighbour.y = this.pathCheckList[0].y;
                                break;
                            case 1:
                                neighbour.x = this.pathCheckList[0].x;
                                neighbour.y = this.pathCheckList[0].y + 1;
                                break;
                            case 2:
                                neighbour.x = this.pathCheckList[0].x - 1;
                                neighbour.y = this.pathCheckList[0].y;
                                break;
                            case 3:
                                neighbour.x = this.pathCheckList[0].x;
                                neighbour.y = this.pathCheckList[0].y - 1;
                                break;
                            case 4:
                                neighbour.x = this.pathCheckList[0].x + 1;
                                neighbour.y = this.pathCheckList[0].y + 1;
                                break;
                            case 5:
                                neighbour.x = this.pathCheckList[0].x + 1;
                                neighbour.y = this.pathCheckList[0].y - 1;
                                break;
                            case 6:
                                neighbour.x = this.pathCheckList[0].x - 1;
                                neighbour.y = this.pathCheckList[0].y + 1;
                                break;
                            case 7:
                                neighbour.x = this.pathCheckList[0].x - 1;
                                neighbour.y = this.pathCheckList[0].y - 1;
                                break;
                        }

                        // Only in-sector cells that are not buildings, walls or already visited
                        // are expanded.
                        if (Sector.SP.SectorRect.Contains(neighbour) && pathMap[(int)neighbour.x, (int)neighbour.y].State != PathNodeState.building && pathMap[(int)neighbour.x, (int)neighbour.y].State != PathNodeState.wall && pathMap[(int)neighbour.x, (int)neighbour.y].State != PathNodeState.nothing)
                        {
                            pathMap[(int)neighbour.x, (int)neighbour.y].Parent = this.pathCheckList[0];

                            // Reaching target stops the outer loop, but the remaining neighbours
                            // of this cell are still visited.
                            if (neighbour == this.target)
                            {
                                pathMap[(int)neighbour.x, (int)neighbour.y].State = PathNodeState.target;
                                searching = false;
                                this.pathFound = true;
                            }
                            else
                            {
                                this.pathCheckList.Add(neighbour);
                                pathMap[(int)neighbour.x, (int)neighbour.y].State = PathNodeState.nothing;
                            }
                        }
                    }

                    // The head of the list is removed after its neighbours are expanded, which
                    // makes the list a FIFO queue.
                    this.pathCheckList.RemoveAt(0);
                }
                else
                {
                    // The search failed once the queue is empty. pathFound is a field shared by
                    // every coroutine, so each run sets it before reading it.
                    searching = false;
                    this.pathFound = false;
                }
            }

            if (this.pathFound)
            {
                this.modell = UnityEngine.Random.Range(0, this.CitizenPrefabs.Length);

                // The grid cell becomes world x and z at height 0.
                GameObject go = Instantiate(this.CitizenPrefabs[this.modell], new Vector3(spawnPos.x, 0, spawnPos.y), new Quaternion()) as GameObject;

                go.transform.parent = GameObject.Find("Citizen").transform;
                go.GetComponent<SimpleRandomMovement>().StartActivityTimer();

                this.Citizen.Add(go);
                this.maxCount++;
            }
        }

        yield return 0;
    }
}
