/*
 * Places an obstacle on the sector grid and shows a countdown while it is being removed. Init
 * stores the obstacle data, moves the object to the centre of its anchor cell with a yaw taken
 * from Position.w, and can stamp the footprint into Sector.SP.SectorArrayData before calling
 * UpdateState. UpdateState creates the countdown display, and registers a matching timer event,
 * the first time the state is removing. It destroys the display when the state is normal.
 * GetGlobalGroundSize turns the footprint into signed grid offsets for the four right-angle
 * rotations, and SetPositionState uses them to walk the covered cells.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

public class AbstractObstacles : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform Model;

    /// <summary>
    /// Countdown display made by SetInfoDisplayTimeRemaining; it stays null until the obstacle
    /// first reaches the removing state.
    /// </summary>
    private ObjectInfoDisplay infoDisplayTimeRemaining;

    /// <summary>
    /// Position holds the anchor cell in x and z and the yaw in degrees in w; Size holds the
    /// footprint extent along x and z.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Obstacle.ObstacleData Data { get; set; }

    public void Delete()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// The null check lets callers use this whether or not a countdown was ever shown.
    /// </summary>
    public void DestroyInfoDisplayTime()
    {
        if (infoDisplayTimeRemaining != null)
        {
            infoDisplayTimeRemaining.Destroy();
        }
    }

    public void Init(Obstacle.ObstacleData obstacleData, bool setBlockedFields)
    {
        // Data must be set first because the layer, position, rotation, grid stamping and state
        // update below all read it.
        Data = obstacleData;
        gameObject.layer = LayerMask.NameToLayer("Obstacle");
        // The +0.5 offsets put the object at the centre of its anchor cell rather than on its
        // corner, e.g. cell (4, 6) becomes world (4.5, 0, 6.5).
        transform.position = new Vector3(Data.Position.x + 0.5f, 0, Data.Position.z + 0.5f);
        transform.eulerAngles = new Vector3(0, Data.Position.w, 0);

        // When false the grid is left untouched, so the covered cells stay free for pathing and
        // placement.
        if (setBlockedFields)
        {
            SetPositionState();
        }

        UpdateState();
    }

    public void UpdateState()
    {
        // States other than normal and removing leave the countdown as it is.
        if (Data.State == Obstacle.ObstacleStates.normal)
        {
            SetInfoDisplayTimeRemaining(false);
        }
        else if (Data.State == Obstacle.ObstacleStates.removing)
        {
            SetInfoDisplayTimeRemaining(true);
        }
    }

    /// <summary>
    /// Returns the offset from the anchor cell to the opposite footprint corner in grid units after
    /// rotation; each extent is the size minus one, so a 1 by 1 obstacle gives zero. Example: Size
    /// x 3, z 2 at 90 degrees gives (1, 1, -2), one cell further in +x and two in -z.
    /// </summary>
    protected Vector3 GetGlobalGroundSize()
    {
        Vector3 globalSize;
        // The cast truncates, so only exact 0, 90, 180 or 270 select a rotated size; any other
        // angle falls to the zero vector.
        switch ((int)Data.Position.w)
        {
            case 0:
                globalSize = new Vector3(Data.Size.x - 1, 1, Data.Size.z - 1);
                break;
            case 90:
                globalSize = new Vector3(Data.Size.z - 1, 1, -Data.Size.x + 1);
                break;
            case 180:
                globalSize = new Vector3(-Data.Size.x + 1, 1, -Data.Size.z + 1);
                break;
            case 270:
                globalSize = new Vector3(-Data.Size.z + 1, 1, Data.Size.x - 1);
                break;
            default:
                globalSize = new Vector3();
                break;
        }

        return globalSize;
    }

    private void SetInfoDisplayTimeRemaining(bool active)
    {
        // The null guard keeps repeated UpdateState calls from adding a second timer event or
        // display while one exists.
        if (active && infoDisplayTimeRemaining == null)
        {
            TimerController.TimeEvents.Add(new Obstacle.ObstacleTimeEvent(Data.EndTime, Data.Id));
            // The display is parented to this obstacle's transform with zero offsets.
            infoDisplayTimeRemaining = MenuController.SP.CreateNewInfoDisplay(ObstacleController.SP.InfoDisplayTimeRemaining, transform, new Vector3(), new Vector2());
            // The countdown starts from the remaining time, EndTime minus the current timestamp.
            infoDisplayTimeRemaining.ChangeTimer(Data.EndTime - TimerController.GetTimestamp());
        }
        else if (!active && infoDisplayTimeRemaining != null)
        {
            infoDisplayTimeRemaining.Destroy();
        }
    }

    /// <summary>
    /// Marks every cell of the footprint as occupied by this obstacle's Id, or with empty true
    /// clears occupancy and Id again.
    /// </summary>
    private void SetPositionState(bool empty = false)
    {
        // Obstacles without an Id are not stamped into the grid.
        if (Data.Id.Equals(string.Empty))
        {
            return;
        }

        Vector4 pos = Data.Position;
        Vector3 groundSize = GetGlobalGroundSize();
        // Casting the Vector4 drops the yaw in w; only x and z of the far corner are used below.
        Vector3 farCorner = (Vector3)pos + groundSize;
        int j = 0;
        int k = 0;
        Vector2 sectorSize = new Vector2(Sector.SP.CurrentSector.SizeWidth, Sector.SP.CurrentSector.SizeHeight);
        // Both the anchor and the far corner must lie inside the sector, otherwise no cell is
        // written.
        if (pos.x >= 0 && pos.x < sectorSize.x && pos.z >= 0 && pos.z < sectorSize.y && farCorner.x >= 0 && farCorner.x < sectorSize.x && farCorner.z >= 0 && farCorner.z < sectorSize.y)
        {
            // Each case steps j along x and k along z in the sign of the matching groundSize
            // component, from the anchor to the far corner inclusive. Example: anchor (4, 6) at 90
            // with ground size (1, 1, -2) visits x 4 and 5 with z 6, 5 and 4, six cells. Other
            // angles write nothing.
            switch ((int)pos.w)
            {
                case 0:
                    // The do-while runs its body at least once, so the anchor cell is written even
                    // when groundSize is zero.
                    do
                    {
                        do
                        {
                            if (empty)
                            {
                                Sector.SP.SectorArrayData[(int)pos.x + j, (int)pos.z + k].SlotOccupied = false;
                                Sector.SP.SectorArrayData[(int)pos.x + j, (int)pos.z + k].BuildingId = string.Empty;
                            }
                            else
                            {
                                Sector.SP.SectorArrayData[(int)pos.x + j, (int)pos.z + k].SlotOccupied = true;
                                Sector.SP.SectorArrayData[(int)pos.x + j, (int)pos.z + k].BuildingId = Data.Id;
                            }

                            k++;
                        }
                        while (k <= groundSize.z);

                        // k is reset before the next column so each column restarts at the
                        // anchor's z.
                        k = 0;
                        j++;
                    }
                    while (j <= groundSize.x);

                    break;
                case 90:
                    do
                    {
                        do
                        {
                            if (empty)
                            {
                                Sector.SP.SectorArrayData[(int)pos.x + j, (int)pos.z + k].SlotOccupied = false;
                                Sector.SP.SectorArrayData[(int)pos.x + j, (int)pos.z + k].BuildingId = string.Empty;
                            }
                            else
                            {
                                Sector.SP.SectorArrayData[(int)pos.x + j, (int)pos.z + k].SlotOccupied = true;
                                Sector.SP.SectorArrayData[(int)pos.x + j, (int)pos.z + k].BuildingId = Data.Id;
                            }

                            k--;
                        }
                        while (k >= groundSize.z);

                        k = 0;
                        j++;
                    }
                    while (j <= groundSize.x);

                    break;
                case 180:
                    do
                    {
                        do
                        {
                            if (empty)
                            {
                                Sector.SP.SectorArrayData[(int)pos.x + j, (int)pos.z + k].SlotOccupied = false;
                                Sector.SP.SectorArrayData[(int)pos.x + j, (int)pos.z + k].BuildingId = string.Empty;
                            }
                            else
                            {
                                Sector.SP.SectorArrayData[(int)pos.x + j, (int)pos.z + k].SlotOccupied = true;
                                Sector.SP.SectorArrayData[(int)pos.x + j, (int)pos.z + k].BuildingId = Data.Id;
                            }

                            k--;
                        }
                        while (k >= groundSize.z);

                        k = 0;
                        j--;
                    }
                    while (j >= groundSize.x);

                    break;
                case 270:
                    do
                    {
                        do
                        {
                            if (empty)
                            {
                                Sector.SP.SectorArrayData[(int)pos.x + j, (int)pos.z + k].SlotOccupied = false;
                                Sector.SP.SectorArrayData[(int)pos.x + j, (int)pos.z + k].BuildingId = string.Empty;
                            }
                            else
                            {
                                Sector.SP.SectorArrayData[(int)pos.x + j, (int)pos.z + k].SlotOccupied = true;
                                Sector.SP.SectorArrayData[(int)pos.x + j, (int)pos.z + k].BuildingId = Data.Id;
                            }

                            k++;
                        }
                        while (k <= groundSize.z);

                        k = 0;
                        j--;
                    }
                    while (j >= groundSize.x);

                    break;
            }
        }
    }
}
