/*
 * Drives one building on a sector grid through placement, animation, defense and damage. Init
 * takes the BuildingData, moves the transform onto its cell, marks the grid through
 * SetPositionState, and then prepares either the defender view (attack range trigger) or the owner
 * view (idle pin, build timer). In placement mode, Select frees the cells, SetActive and Translate
 * move the model while PlaceCheck recolours the indicator, and Place or Cancel writes the cells
 * back. In a fight, trigger callbacks collect unit ids for Update to shoot at, and ReceiveDamage
 * lowers health; at zero it removes the building from the shared singleton registries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;
using LightForce;

public class AbstractBuilding : MonoBehaviour
{
    /// <summary>
    /// Trigger collider that marks the defense reach. Init enables and sizes it only when viewing a
    /// foreign sector or a base test with Defense.Damage above zero; in the player's own sector it
    /// is disabled. Its OnTriggerEnter and OnTriggerExit events fill attackingUnits.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public BoxCollider AttackRange;

    /// <summary>
    /// Played through soundPlayer.PlayOneShot for each hit that deals damage, and only while the
    /// player's SoundVolume setting is true.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public AudioClip AttackSound;

    /// <summary>
    /// Assigned by ChangeMaterial for MaterialType.BuildMode. If this, BuildingMaterialStandard or
    /// BuildingRenderers is null, ChangeMaterial returns without changing anything.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Material BuildingMaterialBuildMode;

    /// <summary>
    /// Serves both as the Standard material and as the key into materialStore, from which the
    /// tinted Upgrade and Damage copies are derived.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Material BuildingMaterialStandard;

    /// <summary>
    /// ChangeMaterial iterates these as MeshRenderer, so the explicit cast in its foreach requires
    /// every entry to be a MeshRenderer.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Renderer[] BuildingRenderers;

    /// <summary>
    /// Passed to every RecieveDamage call this building makes. Init forces it to -1 for all
    /// non-defense types. In the splash branch of Update, the value -2 switches the shot to the
    /// RocketSilo component instead of Projectile.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public int HitEffectIndex;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public bool IsWallCorner;

    /// <summary>
    /// Init enables the BoxCollider on this transform in both the attack and own-base branches, and
    /// Select moves this object to the "SelectedBuilding" layer.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform Model;

    /// <summary>
    /// Played and stopped only for non-defense buildings. Init destroys this component when the
    /// building is shown outside the owner's idle view, so later null checks skip it.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Animation ModelAnimation;

    /// <summary>
    /// Switched on and off together with ModelAnimation; null entries are skipped.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform[] ModelAnimationObjects;

    /// <summary>
    /// Used only for the defense type. Entries are played and stopped without a null check, so each
    /// element must be assigned.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Animation[] ModelFightAnimation;

    /// <summary>
    /// Started and stopped with ForEach directly, so the list itself must be non-null from the
    /// inspector before any animation call.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public List<ParticleSystem> ModelParticles;

    /// <summary>
    /// Height of the upgrade and idle pins above the model. The info displays scale it by 35 for
    /// the hit point bar and by 23 for the timer as their screen offsets.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public float PinHeight;

    /// <summary>
    /// Only element 0 is used. The same object is repositioned for every shot rather than
    /// instantiated, and it must carry Projectile, LaserEffect or RocketSilo depending on the
    /// turret branch that fires it.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject[] Projectile;

    /// <summary>
    /// Rotated with LookAt toward the current target on each shot.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform[] RevolvingPieces;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Shadow;

    /// <summary>
    /// For each shot, Projectile[0] is moved to each of these positions in turn, takes its parent's
    /// rotation and receives SetTarget.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform[] ShootPos;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject[] ShopBG;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public int ShopSize;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Texture[] ShopTextures;

    /// <summary>
    /// Toggled by ChangeUnderground; a null value makes that call do nothing.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Underground;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Vector2 ShopPosition = new Vector2(-3f, -50f);

    /// <summary>
    /// Static cache shared by all buildings, keyed first by MaterialType and then by the standard
    /// material. Buildings with the same BuildingMaterialStandard therefore share one tinted copy
    /// per type. Only Upgrade and Damage reach it, because Standard and BuildMode use the
    /// serialized materials directly.
    /// </summary>
    private static Dictionary<AbstractBuilding.MaterialType, Dictionary<Material, Material>> materialStore = new Dictionary<AbstractBuilding.MaterialType, Dictionary<Material, Material>>();

    /// <summary>
    /// Set of unit ids in range; each key maps to itself. It is created in Init, so trigger events
    /// before Init would find it null.
    /// </summary>
    private Dictionary<int, int> attackingUnits;
    /// <summary>
    /// Ordered companion of attackingUnits that Update walks by index. Entry order decides which
    /// unit the single-target branches pick first.
    /// </summary>
    private List<int> attackingUnitsKeys;
    /// <summary>
    /// Divisor for Defense.AttackSpeed. Init sets it to 2 for AttackScope above zero, and after the
    /// first firing pass Update drops it back to 1. For example, with AttackSpeed 2 the first
    /// splash shot comes after 1 second and later ones every 2 seconds.
    /// </summary>
    private float attackSpeedModifier = 1f;
    /// <summary>
    /// Seconds accumulated while units are in range; reset to 0 on each shot, when no units remain
    /// and when a stun ends.
    /// </summary>
    private float attackTime;
    /// <summary>
    /// Wall ids met by the last CheckIsReachable search; cleared when the target was reached. It
    /// stays null until that method first runs.
    /// </summary>
    private List<string> blockingWallsId;
    /// <summary>
    /// Time since the last hit, used to return to the standard material after 0.1 seconds.
    /// </summary>
    private float damageTime;
    private ObjectInfoDisplay infoDisplayHitPoints;
    private ObjectInfoDisplay infoDisplayTimeRemaining;
    /// <summary>
    /// True when Init ran with setBlockedFields false. DeactivateModelAnimation then hides the idle
    /// pin instead of re-evaluating it.
    /// </summary>
    private bool isBuildFromShop = false;
    /// <summary>
    /// Starts true and is cleared at the end of Init, so Update does nothing for an instance that
    /// was never initialised.
    /// </summary>
    private bool isShopModell = true;
    private bool isStun;
    /// <summary>
    /// Data.Position captured when SetActive(true) starts a move; Cancel restores it.
    /// </summary>
    private Vector4 lastValidPosition;
    private PlaceIndicator placeIndicator;
    /// <summary>
    /// Set by ReceiveDamage; tells Update to time the damage tint.
    /// </summary>
    private bool receivedDamage;

    /// <summary>
    /// Idle pin instance created in Init for the owner's production-style buildings.
    /// CheckSleepingParticles decides whether it is visible.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    private GameObject sleepingModell;
    private AudioSource soundPlayer;
    /// <summary>
    /// Remaining stun seconds, counted down in Update while isStun is true.
    /// </summary>
    private float stunTime;
    /// <summary>
    /// Upgrade pin instance created by SetUpgradePinState and destroyed by
    /// ActivateNonProductivePin.
    /// </summary>
    private GameObject upgradePin;
    /// <summary>
    /// Record shared with Building.SP.SectorBuildings. Its Position holds grid x, y and z, with w
    /// as the yaw in degrees; 0, 90, 180 and 270 are the handled values.
    /// </summary>
    public Building.BuildingData Data { get; set; }

    /// <summary>
    /// Created empty in Init.
    /// </summary>
    public List<GameObject> FriendPins { get; set; }

    /// <summary>
    /// Set true in Init and rewritten by CheckIsReachable, either from its own search or when a
    /// blocking wall is named by another building's call.
    /// </summary>
    public bool IsReachable { get; set; }

    /// <summary>
    /// Last committed grid position, refreshed by Init, Place, Cancel and SetOriginalPosition.
    /// </summary>
    public Vector4 OriginalPosition { get; set; }

    /// <summary>
    /// The idle pin is re-evaluated first. Defense buildings then play every fight animation; other
    /// types play ModelAnimation and show ModelAnimationObjects. ModelParticles start for all
    /// types.
    /// </summary>
    public void ActivateModelAnimation()
    {
        this.CheckSleepingParticles();
        if (this.Data.Type == Building.BuildingTypes.defense)
        {
            for (int i = 0; i < this.ModelFightAnimation.Length; i++)
            {
                this.ModelFightAnimation[i].Play();
            }
        }
        else
        {
            if (this.ModelAnimation != null)
            {
                this.ModelAnimation.Play();
            }

            for (int i = 0; i < this.ModelAnimationObjects.Length; i++)
            {
                if (this.ModelAnimationObjects[i] != null)
                {
                    this.ModelAnimationObjects[i].gameObject.SetActive(true);
                }
            }
        }

        this.ModelParticles.ForEach(delegate(ParticleSystem obj)
        {
            obj.Play();
        });
    }

    /// <summary>
    /// Despite the name, this only re-evaluates the idle pin through CheckSleepingParticles and
    /// then removes the upgrade pin if one exists.
    /// </summary>
    public void ActivateNonProductivePin()
    {
        this.CheckSleepingParticles();
        if (this.upgradePin != null)
        {
            UnityEngine.Object.Destroy(this.upgradePin);
        }
    }

    /// <summary>
    /// Puts the building back where the move started. Select had freed the cells at that spot, so
    /// the cells must be re-marked there.
    /// </summary>
    public void Cancel()
    {
        // Data.Position must be restored before SetPositionState runs, because that method marks
        // cells from Data.Position; the transform gets the +0.5 offset that centres the model on
        // the cell.
        this.Data.Position = this.lastValidPosition;
        this.transform.position = new Vector3(this.lastValidPosition.x + 0.5f, 0f, this.lastValidPosition.z + 0.5f);
        this.OriginalPosition = this.Data.Position;
        this.SetActive(false, false);
        this.SetPositionState(false);
    }

    /// <summary>
    /// Picks the serialized material for Standard and BuildMode. For Upgrade and Damage it makes,
    /// once per standard material, a copy whose "_MultColor" is set, and reuses it afterwards.
    /// </summary>
    public void ChangeMaterial(AbstractBuilding.MaterialType materialType)
    {
        if (this.BuildingRenderers == null || this.BuildingMaterialBuildMode == null || this.BuildingMaterialStandard == null)
        {
            return;
        }

        Material material;
        if (materialType == AbstractBuilding.MaterialType.Standard)
        {
            material = this.BuildingMaterialStandard;
        }
        else if (materialType == AbstractBuilding.MaterialType.BuildMode)
        {
            material = this.BuildingMaterialBuildMode;
        }
        else
        {
            // The inner dictionary is created on first use of each tint type.
            if (!materialStore.ContainsKey(materialType))
            {
                materialStore.Add(materialType, new Dictionary<Material, Material>());
            }

            if (!materialStore[materialType].ContainsKey(this.BuildingMaterialStandard))
            {
                // Example: the first Damage request for a standard material creates a copy with
                // _MultColor (0.1, 0.1, 0.1) and stores it. The next damaged building that uses
                // the same standard material gets that stored copy instead of a new one.
                material = new Material(this.BuildingMaterialStandard);
                if (materialType == AbstractBuilding.MaterialType.Upgrade)
                {
                    material.SetColor("_MultColor", new Color(0f, 0.2f, 0f));
                }
                else
                {
                    material.SetColor("_MultColor", new Color(0.1f, 0.1f, 0.1f));
                }

                materialStore[materialType].Add(this.BuildingMaterialStandard, material);
            }
            else
            {
                material = materialStore[materialType][this.BuildingMaterialStandard];
            }
        }

        // Every listed renderer gets the same material through sharedMaterial, so the cached copy
        // is referenced, not cloned per renderer.
        foreach (MeshRenderer renderer in this.BuildingRenderers)
        {
            renderer.sharedMaterial = material;
        }
    }

    public void ChangeUnderground(bool enable)
    {
        if (this.Underground != null)
        {
            this.Underground.SetActive(enable);
        }
    }

    /// <summary>
    /// Runs a best-first search from Data.AttackPoints[0] to the left or right edge column on the
    /// same row, over nodes built from Sector.SP.PathMap. Building and wall cells are not expanded,
    /// and walls met are recorded in blockingWallsId. If wallId is non-empty, other buildings that
    /// listed that wall as a blocker are then marked reachable without a new search.
    /// </summary>
    public void CheckIsReachable(string wallId)
    {
        bool isAreachable = false;
        // A fresh list on each call, so walls from an earlier search never carry over.
        this.blockingWallsId = new List<string>();
        List<PathNode> closed = new List<PathNode>();
        List<PathNode> open = new List<PathNode>();
        Vector2 Start = this.Data.AttackPoints[0];
        int end = 0;

        // Chooses the nearer side edge. With SizeWidth 50 and x = 40, |40 - 50| = 10 is less than
        // 40, so end is 49; with x = 10, 40 is not less than 10, so end is 0.
        if (Mathf.Abs(this.Data.AttackPoints[0].x - Sector.SP.CurrentSector.SizeWidth) < Mathf.Abs(0f - this.Data.AttackPoints[0].x))
        {
            end = 49;
        }
        else
        {
            end = 0;
        }

        Vector2 Target = new Vector2(end, this.Data.AttackPoints[0].y);
        // Grid sized to the current sector; every cell gets its own PathNode made from the shared
        // PathMap entry.
        PathNode[,] pathMap = new PathNode[Sector.SP.CurrentSector.SizeWidth, Sector.SP.CurrentSector.SizeHeight];
        for (int W = 0; W < Sector.SP.CurrentSector.SizeWidth; W++)
        {
            for (int H = 0; H < Sector.SP.CurrentSector.SizeHeight; H++)
            {
                pathMap[W, H] = new PathNode(Sector.SP.PathMap[W, H]);
            }
        }

        int pathSteps = 0;
        // When Start already equals Target, no search runs and isAreachable stays false.
        if (Start != Target)
        {
            Vector2 startV = Start;
            Vector2 targetV = new Vector2(Mathf.Floor(Target.x), Mathf.Floor(Target.y));
            for (int W = 0; W < Sector.SP.CurrentSector.SizeWidth; W++)
            {
                for (int H = 0; H < Sector.SP.CurrentSector.SizeHeight; H++)
                {
                    // DistanceToStart starts as the straight-line distance to the start.
                    // DistanceToTarget ends as the sum of both straight-line distances: for cell
                    // (3,4), start (0,0) and target (0,8), each distance is 5, so it becomes 10.
                    pathMap[W, H].DistanceToStart = Mathf.Abs(Vector2.Distance(new Vector2(W, H), startV));
                    pathMap[W, H].DistanceToTarget = Mathf.Abs(Vector2.Distance(new Vector2(W, H), targetV));
                    pathMap[W, H].DistanceToTarget = pathMap[W, H].DistanceToStart + pathMap[W, H].DistanceToTarget;
                }
            }

            // The start cell's state is cleared so it is never treated as a building or wall.
            pathMap[(int)startV.x, (int)startV.y].State = PathNodeState.nothing;
            open.Add(pathMap[(int)startV.x, (int)startV.y]);
            bool loop = true;
            while (loop)
            {
                pathSteps++;
                // open is kept sorted by DistanceComparer, so index 0 is the node with the lowest
                // CompleteDistance.
                PathNode current = open[0];
                open.RemoveAt(0);
                closed.Add(current);
                for (int i = 0; i < current.Neighebors.Count; i++)
                {
                    if (closed.Contains(pathMap[(int)current.Neighebors[i].x, (int)current.Neighebors[i].y]))
                    {
                        continue;
                    }
                    else
                    {
                        Vector2 node = current.Neighebors[i];
                        // The cost to the neighbour is the current node's DistanceToStart plus the
                        // distance between the two cell positions.
                        float tentative_g_score = current.DistanceToStart + Vector2.Distance(current.Position, current.Neighebors[i]);

                        if (open.Contains(pathMap[(int)current.Neighebors[i].x, (int)current.Neighebors[i].y]))
                        {
                            // A neighbour already in open is left alone unless this route is
                            // strictly shorter.
                            if (tentative_g_score >= pathMap[(int)current.Neighebors[i].x, (int)current.Neighebors[i].y].DistanceToStart)
                            {
                                continue;
                            }
                        }

                        // Building and wall cells end the route there. Wall ids are appended with
                        // no duplicate check, so a wall touched from several cells can appear more
                        // than once.
                        if (pathMap[(int)node.x, (int)node.y].State == PathNodeState.building || pathMap[(int)node.x, (int)node.y].State == PathNodeState.wall)
                        {
                            if (pathMap[(int)node.x, (int)node.y].State == PathNodeState.wall)
                            {
                                this.blockingWallsId.Add(Sector.SP.SectorArrayData[(int)node.x, (int)node.y].BuildingId);
                            }
                        }
                        else
                        {
                            PathNode neighbourNode = pathMap[(int)current.Neighebors[i].x, (int)current.Neighebors[i].y];
                            neighbourNode.Parent = current.Position;
                            neighbourNode.DistanceToStart = tentative_g_score;
                            neighbourNode.CompleteDistance = tentative_g_score + pathMap[(int)current.Neighebors[i].x, (int)current.Neighebors[i].y].DistanceToTarget;
                            pathMap[(int)current.Neighebors[i].x, (int)current.Neighebors[i].y] = neighbourNode;

                            // The open entry is matched by Position and given the new
                            // CompleteDistance. A new neighbour is appended, and the list is then
                            // re-sorted.
                            if (open.Contains(pathMap[(int)current.Neighebors[i].x, (int)current.Neighebors[i].y]))
                            {
                                for (int p = 0; p < open.Count; p++)
                                {
                                    if (open[p].Position == current.Neighebors[i])
                                    {
                                        PathNode openEntry = open[p];
                                        openEntry.CompleteDistance = pathMap[(int)current.Neighebors[i].x, (int)current.Neighebors[i].y].CompleteDistance;
                                        open[p] = openEntry;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                open.Add(pathMap[(int)current.Neighebors[i].x, (int)current.Neighebors[i].y]);
                            }

                            open.Sort(new DistanceComparer());
                        }
                    }
                }

                // Reaching the target means a route exists around every wall, so the recorded
                // blockers are discarded.
                if (current.Position == targetV)
                {
                    loop = false;
                    isAreachable = true;
                    this.blockingWallsId.Clear();
                }

                // An empty open list ends the search as unreachable and leaves the walls met in
                // blockingWallsId.
                if (open.Count == 0)
                {
                    loop = false;
                    isAreachable = false;
                }
            }
        }

        this.IsReachable = isAreachable;
        // An empty wallId skips the propagation step entirely.
        if (wallId.Length > 0)
        {
            foreach (KeyValuePair<string, Building.BuildingData> entry in Building.SP.SectorBuildings)
            {
                // Walls themselves and entries without a spawned Building object are skipped; only
                // currently unreachable buildings whose blocker list contains wallId are switched
                // to reachable.
                if (entry.Value.Type != Building.BuildingTypes.wall && entry.Value.Building != null)
                {
                    if (entry.Value.Building.GetComponent<AbstractBuilding>().IsReachable == false)
                    {
                        for (int i = 0; i < entry.Value.Building.GetComponent<AbstractBuilding>().blockingWallsId.Count; i++)
                        {
                            if (entry.Value.Building.GetComponent<AbstractBuilding>().blockingWallsId[i] == wallId)
                            {
                                entry.Value.Building.GetComponent<AbstractBuilding>().IsReachable = true;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirrors ActivateModelAnimation. For non-defense types, the idle pin is hidden for shop-built
    /// instances and re-evaluated otherwise; particles stop for all types.
    /// </summary>
    public void DeactivateModelAnimation()
    {
        if (this.Data.Type == Building.BuildingTypes.defense)
        {
            for (int i = 0; i < this.ModelFightAnimation.Length; i++)
            {
                this.ModelFightAnimation[i].Stop();
            }
        }
        else
        {
            if (this.ModelAnimation != null)
            {
                this.ModelAnimation.Stop();
            }

            for (int i = 0; i < this.ModelAnimationObjects.Length; i++)
            {
                if (this.ModelAnimationObjects[i] != null)
                {
                    this.ModelAnimationObjects[i].gameObject.SetActive(false);
                }
            }

            if (!this.isBuildFromShop)
            {
                this.CheckSleepingParticles();
            }
            else
            {
                if (this.sleepingModell != null)
                {
                    this.sleepingModell.SetActive(false);
                }
            }
        }

        this.ModelParticles.ForEach(delegate(ParticleSystem obj)
        {
            obj.Stop();
        });
    }

    /// <summary>
    /// Hides the idle pin without touching the upgrade pin.
    /// </summary>
    public void DeactivateNonProductivePin()
    {
        if (this.sleepingModell != null)
        {
            this.sleepingModell.SetActive(false);
        }
    }

    /// <summary>
    /// Stops all ModelParticles; OnEnable calls it too.
    /// </summary>
    public void DeactivateParticles()
    {
        this.ModelParticles.ForEach(delegate (ParticleSystem obj)
        {
            obj.Stop();
        });
    }

    /// <summary>
    /// Frees the grid cells before destroying the object, so the footprint becomes buildable again.
    /// </summary>
    public void Delete()
    {
        this.SetPositionState(true);
        UnityEngine.Object.Destroy(this.gameObject);
    }

    /// <summary>
    /// Calls ObjectInfoDisplay.Destroy on whichever displays exist, while Remove destroys their
    /// game objects directly.
    /// </summary>
    public void DestroyInfoDisplayTime()
    {
        if (this.infoDisplayTimeRemaining != null)
        {
            this.infoDisplayTimeRemaining.Destroy();
        }

        if (this.infoDisplayHitPoints != null)
        {
            this.infoDisplayHitPoints.Destroy();
        }
    }

    public void DestroyShadow()
    {
        UnityEngine.Object.Destroy(this.Shadow);
    }

    /// <summary>
    /// Returns the live list, not a copy; it is null until CheckIsReachable has run.
    /// </summary>
    public List<string> GetBlockingWalls()
    {
        return this.blockingWallsId;
    }

    /// <summary>
    /// Must be called once after instantiation and before Update, since Update, the triggers and
    /// most methods read Data and the collections created here. The order matters: Data is assigned
    /// first, the transform and grid cells follow, then the view-specific setup, and finally
    /// isShopModell is cleared.
    /// </summary>
    public void Init(Building.BuildingData buildingData, bool setBlockedFields)
    {
        this.Data = buildingData;
        // With setBlockedFields false, the grid cells are not marked and the building counts as
        // shop-built.
        this.isBuildFromShop = !setBlockedFields;

        this.IsReachable = true;
        this.soundPlayer = this.gameObject.GetComponent<AudioSource>();

        for (int i = 0; i < this.ShopBG.Length; i++)
        {
            this.ShopBG[i].SetActive(false);
        }

        // The upgrade pin appears only in global place mode for a Normal building. For example,
        // UpgradeLevel 3 with player level 5 gets a pin; UpgradeLevel 0 or 6 does not.
        if (BuildingController.SP.GetPlaceMode() == PlaceMode.globalPlace && this.Data.State == Building.BuildingStates.Normal)
        {
            if (this.Data.UpgradeLevel > 0)
            {
                if (this.Data.UpgradeLevel <= Player.SP.CurrentPlayerData.PlayerLevel.Level)
                {
                    this.SetUpgradePinState();
                }
            }
        }

        // Grid coordinates are cell corners, so +0.5 centres the model; Position.w becomes the
        // yaw.
        this.transform.position = new Vector3(this.Data.Position.x + 0.5f, 0f, this.Data.Position.z + 0.5f);
        this.transform.eulerAngles = new Vector3(0f, this.Data.Position.w, 0f);
        this.OriginalPosition = this.Data.Position;
        if (setBlockedFields)
        {
            this.SetPositionState(false);
        }

        if (this.Data.Type != Building.BuildingTypes.defense)
        {
            this.HitEffectIndex = -1;
        }

        this.attackingUnits = new Dictionary<int, int>();
        this.attackingUnitsKeys = new List<int>();
        this.FriendPins = new List<GameObject>();

        // Foreign sectors and base tests get the defender setup. The idle pin is destroyed and the
        // attack trigger is sized.
        if (Sector.SP.CurrentSector.IsOwner == false || Fight.SP.IsBaseTest)
        {
            // Attack.
            if (this.sleepingModell != null)
            {
                UnityEngine.Object.Destroy(this.sleepingModell);
            }

            this.Model.GetComponent<BoxCollider>().enabled = true;
            if (this.AttackRange != null)
            {
                if (this.Data.Defense.Damage > 0)
                {
                    this.AttackRange.enabled = true;
                    // The trigger extends AttackRange cells beyond the footprint on both sides.
                    // Example: AttackRange 4 with Size (3, _, 2) gives a box 11 by 0.5 by 10.
                    this.AttackRange.size = new Vector3((this.Data.Defense.AttackRange * 2) + this.Data.Size.x, 0.5f, (this.Data.Defense.AttackRange * 2) + this.Data.Size.z);
                    this.AttackRange.center = new Vector3(0.5f, 0.25f, 0.5f);
                }
                else
                {
                    this.AttackRange.enabled = false;
                }

                // Splash turrets (AttackScope above zero) start at double speed for their first
                // shot.
                if (this.Data.Defense.AttackScope > 0)
                {
                    this.attackSpeedModifier = 2f;
                }
                else
                {
                    this.attackSpeedModifier = 1f;
                }
            }
        }
        else
        {
            // Own base.
            if (BuildingController.SP.GetPlaceMode() == PlaceMode.none && Building.SP.SectorBuildings[this.Data.ID].State == Building.BuildingStates.Normal)
            {
                // Only these types get an idle pin, and only when not placing and the registry
                // entry for this ID is Normal. The pin sits at Size.x / 2 on both horizontal axes,
                // PinHeight up.
                if (this.Data.Type == Building.BuildingTypes.production || this.Data.Type == Building.BuildingTypes.resource || this.Data.Type == Building.BuildingTypes.barracks || this.Data.Type == Building.BuildingTypes.airfield || this.Data.Type == Building.BuildingTypes.warfactory || this.Data.Type == Building.BuildingTypes.archery || this.Data.Type == Building.BuildingTypes.house)
                {
                    this.sleepingModell = UnityEngine.Object.Instantiate(BuildingController.SP.NonProductivePin, default(Vector3), default(Quaternion)) as GameObject;
                    this.sleepingModell.name = "NonproductivePin";
                    this.sleepingModell.transform.parent = this.transform;
                    this.sleepingModell.transform.localPosition = new Vector3(Data.Size.x / 2f, PinHeight, Data.Size.x / 2f);
                }
            }

            // Creates the placement indicator on first use and keeps it hidden; the attack trigger
            // is switched off in the owner's view.
            this.SetPlaceIndicator(false, false);
            if (this.AttackRange != null)
            {
                this.AttackRange.enabled = false;
            }

            this.Model.GetComponent<BoxCollider>().enabled = true;
        }

        if (this.Data.State == Building.BuildingStates.Normal)
        {
            // Construction, storage and main buildings always animate when Normal, regardless of
            // production.
            if (this.Data.Type == Building.BuildingTypes.construction || this.Data.Type == Building.BuildingTypes.storage || this.Data.Type == Building.BuildingTypes.main)
            {
                this.ActivateModelAnimation();
            }
            else
            {
                // Other types follow IsProducing only in the owner's idle view. In a fight, a
                // foreign sector or a base test they are stopped and their ModelAnimation
                // component is destroyed.
                if (!(Fight.SP.FightInformation.Active) && Sector.SP.CurrentSector.IsOwner && !Fight.SP.IsBaseTest)
                {
                    if (this.Data.IsProducing)
                    {
                        this.ActivateModelAnimation();
                    }
                    else
                    {
                        this.DeactivateModelAnimation();
                    }
                }
                else
                {
                    this.DeactivateModelAnimation();
                    Destroy(this.ModelAnimation);
                }
            }
        }

        // From here on, Update runs its fight logic.
        this.isShopModell = false;

        // The build or upgrade timer is shown only in the owner's view.
        if (Sector.SP.CurrentSector.IsOwner && !Fight.SP.IsBaseTest)
        {
            this.UpdateState();
        }
    }

    /// <summary>
    /// Commits a move at the current Data.Position. It does not call PlaceCheck, so callers are
    /// expected to have checked the spot.
    /// </summary>
    public void Place()
    {
        this.SetActive(false, false);
        this.SetPositionState(false);
        this.OriginalPosition = this.Data.Position;
    }

    /// <summary>
    /// Checks that the rotated footprint and the one-cell ring around it lie inside the sector with
    /// margin and are free and buildable. The bounds test keeps every scanned index inside the
    /// array for all four rotations; any other w passes the bounds test and returns true without
    /// scanning.
    /// </summary>
    public bool PlaceCheck()
    {
        bool canSelectPos = true;
        Vector4 pos = this.Data.Position;
        Vector3 gSizeLocal = this.GetGlobalGroundSize();
        Vector3 gSizeGlobal = (Vector3)pos + gSizeLocal;
        int wCounter = 0, hCounter = 0, wCounterO = 0, hCounterO = 0;
        Vector2 bSize = new Vector2(Sector.SP.CurrentSector.SizeWidth, Sector.SP.CurrentSector.SizeHeight);

        // pos.x >= 3 and gSizeGlobal.x >= 1 keep the ring's low side at index 0 or above. pos.x <
        // width - 1 and gSizeGlobal.x + 2 < width - 1 keep its high side below the width; z is
        // tested the same way.
        if (pos.x >= 3f && pos.x < bSize.x - 1 && pos.z >= 3f && pos.z < bSize.y - 1 && gSizeGlobal.x >= 1f && gSizeGlobal.x + 2 < bSize.x - 1 && gSizeGlobal.z >= 1f && gSizeGlobal.z + 2 < bSize.y - 1)
        {
            switch ((int)pos.w)
            {
                // Rotation 0 scans x from -1 to gSizeLocal.x + 1 and z from -1 to gSizeLocal.z +
                // 1. For Size (2, _, 3), gSizeLocal is (1, 1, 2), so 4 by 5 = 20 cells: the 2 by 3
                // footprint plus its ring.
                case 0:
                    wCounter = -1;
                    hCounter = -1;
                    do
                    {
                        do
                        {
                            if (Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].SlotOccupied || !Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingAllowed)
                            {
                                // A blocked cell rejects the spot, except when this is a wall and
                                // the cell holds another wall whose origin differs from this
                                // wall's x and z; walls may therefore touch neighbouring walls.
                                if (this.Data.Type != Building.BuildingTypes.wall || Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId].Type != Building.BuildingTypes.wall || (this.Data.Position.x == Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId].Position.x && this.Data.Position.z == Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId].Position.z))
                                {
                                    canSelectPos = false;
                                }
                            }

                            hCounter++;
                            hCounterO++;
                        }
                        while (hCounter <= gSizeLocal.z + 1f);
                        hCounter = -1;
                        hCounterO = 0;
                        wCounter++;
                        wCounterO++;
                    }
                    while (wCounter <= gSizeLocal.x + 1f);

                    break;
                // Rotation 90 walks x upward and z downward from +1 to gSizeLocal.z - 1. For Size
                // (2, _, 3), gSizeLocal is (2, 1, -1), giving 5 by 4 = 20 cells.
                case 90:
                    wCounter = -1;
                    hCounter = 1;
                    do
                    {
                        do
                        {
                            if (Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].SlotOccupied || !Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingAllowed)
                            {
                                if (this.Data.Type != Building.BuildingTypes.wall || Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId].Type != Building.BuildingTypes.wall || (this.Data.Position.x == Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId].Position.x && this.Data.Position.z == Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId].Position.z))
                                {
                                    canSelectPos = false;
                                }
                            }

                            hCounter--;
                            hCounterO--;
                        }
                        while (hCounter >= gSizeLocal.z - 1f);
                        hCounter = 1;
                        hCounterO = 0;
                        wCounter++;
                        wCounterO++;
                    }
                    while (wCounter <= gSizeLocal.x + 1f);

                    break;
                // Rotation 180 walks both axes downward from +1, since both components of
                // gSizeLocal are zero or negative.
                case 180:
                    wCounter = 1;
                    hCounter = 1;
                    do
                    {
                        do
                        {
                            if (Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].SlotOccupied || !Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingAllowed)
                            {
                                if (this.Data.Type != Building.BuildingTypes.wall || Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId].Type != Building.BuildingTypes.wall || (this.Data.Position.x == Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId].Position.x && this.Data.Position.z == Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId].Position.z))
                                {
                                    canSelectPos = false;
                                }
                            }

                            hCounter--;
                            hCounterO--;
                        }
                        while (hCounter >= gSizeLocal.z - 1f);
                        hCounter = 1;
                        hCounterO = 0;
                        wCounter--;
                        wCounterO--;
                    }
                    while (wCounter >= (gSizeLocal.x - 1));

                    break;
                // Rotation 270 walks x downward from +1 and z upward from -1, matching the signs
                // GetGlobalGroundSize gives for 270.
                case 270:
                    wCounter = 1;
                    hCounter = -1;
                    do
                    {
                        do
                        {
                            if (Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].SlotOccupied || !Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingAllowed)
                            {
                                if (this.Data.Type != Building.BuildingTypes.wall || Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId].Type != Building.BuildingTypes.wall || (this.Data.Position.x == Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId].Position.x && this.Data.Position.z == Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId].Position.z))
                                {
                                    canSelectPos = false;
                                }
                            }

                            hCounter++;
                            hCounterO++;
                        }
                        while (hCounter <= gSizeLocal.z + 1f);
                        hCounter = -1;
                        hCounterO = 0;
                        wCounter--;
                        wCounterO--;
                    }
                    while (wCounter >= (gSizeLocal.x - 1));

                    break;
            }
        }
        else
        {
            canSelectPos = false;
        }

        return canSelectPos;
    }

    /// <summary>
    /// Subtracts the damage, tints the model, updates storage rewards and the hit point bar, and on
    /// zero or less health replaces the building with its wreck and clears it from every fight and
    /// sector list.
    /// </summary>
    public void ReceiveDamage(int damage)
    {
        this.Data.Health -= damage;
        this.ChangeMaterial(AbstractBuilding.MaterialType.Damage);
        this.receivedDamage = true;
        if (this.Data.Type == Building.BuildingTypes.storage)
        {
            // The reward is the lost share of health in percent. With HealthMax 1000 and Health
            // 250 it is 75, so SetReward gets 0.75 and the storage entry gets 75; below zero
            // health it stays 100.
            float reward = 100;
            if (this.Data.Health >= 0)
            {
                reward = 100 - ((float)this.Data.Health / (float)this.Data.HealthMax * 100f);
            }

            FightHUD.SP.SetReward(reward / 100f);

            if (NetworkFunctionsFightingUnits.SP.StorageBuildings.ContainsKey(this.Data.ID))
            {
                NetworkFunctionsFightingUnits.SP.StorageBuildings[this.Data.ID] = Mathf.CeilToInt(reward);
            }
            else
            {
                NetworkFunctionsFightingUnits.SP.StorageBuildings.Add(this.Data.ID, Mathf.CeilToInt(reward));
            }

            // The shared StorageAnimationCounter caps these loot particle effects at three; each
            // is placed at a random local point inside the footprint.
            if (BuildingController.SP.StorageAnimationCounter < 3)
            {
                GameObject particle = UnityEngine.Object.Instantiate(BuildingController.SP.StorageDestroyParticles, default(Vector3), default(Quaternion)) as GameObject;
                particle.transform.parent = this.transform;
                particle.transform.localPosition = new Vector3(UnityEngine.Random.Range(2f, this.Data.Size.x - 1), 0f, UnityEngine.Random.Range(2f, this.Data.Size.z - 1));
                particle.name = "StorageDestroy_" + reward;
                particle.GetComponent<StorageParticles>().Init(Fight.SP.FightInformation.ResourceReward);
                BuildingController.SP.StorageAnimationCounter++;
            }
        }

        // Walls never get a hit point bar. For other types, the first hit asks
        // SetInfoDisplayHitPoints to create one.
        if (this.Data.Type != Building.BuildingTypes.wall)
        {
            if (this.infoDisplayHitPoints == null)
            {
                this.SetInfoDisplayHitPoints(true);
            }

            this.infoDisplayHitPoints.ChangeProgressBar(this.Data.Health, this.Data.HealthMax);
            // Debug builds show "health / max" as text; other builds show only the bar.
            if (UnityEngine.Debug.isDebugBuild)
            {
                this.infoDisplayHitPoints.ChangeText(this.Data.Health + " / " + this.Data.HealthMax);
            }
            else
            {
                this.infoDisplayHitPoints.ChangeText(string.Empty);
            }
        }

        if (this.Data.Health <= 0)
        {
            // The cells are freed first, so the wreck and later path checks see the footprint as
            // empty.
            this.SetPositionState(true);
            GameObject destroyParticles = UnityEngine.Object.Instantiate(BuildingController.SP.DestroyParticles);
            destroyParticles.name = "DestroyParticles_" + this.Data.Name + "_" + this.Data.ID;
            destroyParticles.transform.parent = GameObject.Find("Buildings").transform;
            // The particles are offset by half of Size.x from the origin toward the footprint, in
            // the direction set by the rotation; Size.x is used for both axes.
            switch ((int)this.Data.Position.w)
            {
                case 0:
                    destroyParticles.transform.position = new Vector3(this.transform.position.x + (this.Data.Size.x / 2), 0.5f, this.transform.position.z + (this.Data.Size.x / 2));
                    break;
                case 90:
                    destroyParticles.transform.position = new Vector3(this.transform.position.x + (this.Data.Size.x / 2), 0.5f, this.transform.position.z - this.Data.Size.x / 2);
                    break;
                case 180:
                    destroyParticles.transform.position = new Vector3(this.transform.position.x - (this.Data.Size.x / 2), 0.5f, this.transform.position.z - (this.Data.Size.x / 2));
                    break;
                case 270:
                    destroyParticles.transform.position = new Vector3(this.transform.position.x - (this.Data.Size.x / 2), 0.5f, this.transform.position.z + this.Data.Size.x / 2);
                    break;
            }

            // The wreck prefab comes from DestroyedPrefabs by DestroyedModelId and takes the same
            // cell position and yaw as the building.
            Transform destroyedBuilding = UnityEngine.Object.Instantiate(BuildingController.SP.DestroyedPrefabs[this.Data.DestroyedModelId]);
            destroyedBuilding.parent = GameObject.Find("Buildings").transform;
            destroyedBuilding.name = "Destroyed_" + this.Data.Name + "_" + this.Data.ID;
            destroyedBuilding.transform.position = new Vector3(this.Data.Position.x + 0.5f, 0f, this.Data.Position.z + 0.5f);
            destroyedBuilding.transform.eulerAngles = new Vector3(0f, this.Data.Position.w, 0f);
            BuildingController.SP.DestroyedBuildings.Add(destroyedBuilding);
            NetworkFunctionsFightingUnits.SP.DestroyedBuilding.Add(this.Data.ID);
            destroyedBuilding.GetComponent<DestroyedBuilding>().PlaySound();

            this.SetInfoDisplayHitPoints(false);
            // The ID is dropped from the fight's building and wall lists, then from the sector and
            // victory registries.
            for (int i = 0; i < Fight.SP.FightBuildings.Count; i++)
            {
                if (Fight.SP.FightBuildings[i] == this.Data.ID)
                {
                    Fight.SP.FightBuildings.RemoveAt(i);
                }
            }

            for (int i = 0; i < Fight.SP.FightWalls.Count; i++)
            {
                if (Fight.SP.FightWalls[i] == this.Data.ID)
                {
                    Fight.SP.FightWalls.RemoveAt(i);
                }
            }

            Building.SP.SectorBuildings.Remove(this.Data.ID);
            Building.SP.VictorySectorBuildings.Remove(this.Data.ID);

            // SetSkulls receives true only when the main building falls.
            if (this.Data.Type == Building.BuildingTypes.main)
            {
                FightHUD.SP.SetSkulls(true);
            }
            else
            {
                FightHUD.SP.SetSkulls(false);
            }

            // When no victory buildings remain and the army still has units, a fight update is
            // sent at once.
            if (Building.SP.VictorySectorBuildings.Count == 0 && FightingCharacterController.SP.Army.Count > 0)
            {
                NetworkFunctionsFightingUnits.SP.FightUpdate();
            }

            Player.PlayerData playerData = Player.SP.CurrentPlayerData;
            // In the tutorial step tested here, destroying a wall opens the next tutorial popup
            // and starts the wreck's step counter.
            if (playerData.Tutorial.TutorialStep == -3 && this.Data.Type == Building.BuildingTypes.wall)
            {
                TutorialInfo.SP.Init(Translation.SP.GetTranslation("TUTORIAL_DESCRIPTION_6"), false);
                TutorialController.SP.OpenPopUp(0);
                destroyedBuilding.GetComponent<DestroyedBuilding>().StartNextStepCounter();
            }

            // Keys are copied first, and every leader whose target building is this ID is told to
            // stop moving.
            var keyList = new List<int>(FightingCharacterController.SP.Leaders.Keys);
            for (int i = 0; i < keyList.Count; i++)
            {
                if (FightingCharacterController.SP.Leaders[keyList[i]].GetComponent<AbstractCharacter>().GetTargetBuilding() == this.Data.ID)
                {
                    FightingCharacterController.SP.Leaders[keyList[i]].GetComponent<AbstractCharacter>().StopMoving();
                }
            }

            // Walls are also reported to FightingCharacterController through AddWall.
            if (this.Data.Type == Building.BuildingTypes.wall)
            {
                FightingCharacterController.SP.AddWall(this.Data.ID);
            }

            UnityEngine.Object.Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Removes the object and destroys its info displays' game objects. Unlike Delete, it does not
    /// free the grid cells.
    /// </summary>
    public void Remove()
    {
        if (this.infoDisplayTimeRemaining != null)
        {
            UnityEngine.Object.Destroy(this.infoDisplayTimeRemaining.gameObject);
        }

        if (this.infoDisplayHitPoints != null)
        {
            UnityEngine.Object.Destroy(this.infoDisplayHitPoints.gameObject);
        }

        this.SetActive(false, false);
        UnityEngine.Object.Destroy(this.gameObject);
    }

    /// <summary>
    /// Frees its own cells first, so PlaceCheck during the move does not count the building's own
    /// footprint as occupied.
    /// </summary>
    public void Select(bool activateArrows)
    {
        this.SetPositionState(true);
        this.Model.gameObject.layer = LayerMask.NameToLayer("SelectedBuilding");
        this.SetActive(true, activateArrows);
    }

    /// <summary>
    /// Shows the indicator for a shop preview without touching grid cells or the layer.
    /// </summary>
    public void SelectInShop()
    {
        this.SetActive(true, true);
    }

    public void SetOriginalPosition()
    {
        this.OriginalPosition = this.Data.Position;
    }

    /// <summary>
    /// If the indicator has not been created yet, the null access throws and is caught, so the call
    /// does nothing.
    /// </summary>
    public void SetPlaceIndicator(bool placeable)
    {
        try
        {
            this.placeIndicator.SetAllColors(placeable);
        }
        catch (Exception)
        {
            return;
        }
    }

    /// <summary>
    /// Creates a new pin on each call and keeps only the latest reference, placed at Size.x / 2 on
    /// both horizontal axes at PinHeight.
    /// </summary>
    public void SetUpgradePinState()
    {
        this.upgradePin = UnityEngine.Object.Instantiate(BuildingController.SP.PossibleUpgradePin, default(Vector3), default(Quaternion)) as GameObject;
        upgradePin.transform.parent = this.transform;
        this.upgradePin.transform.localPosition = new Vector3(this.Data.Size.x / 2, this.PinHeight, this.Data.Size.x / 2);
        this.upgradePin.name = "UpgradePin";
    }

    /// <summary>
    /// The effect is parented to the "Buildings" object rather than to this building; Update then
    /// holds fire until stunTime runs out.
    /// </summary>
    public void StunBuilding(float time)
    {
        GameObject effect = Instantiate(BuildingController.SP.StunBuildingEffect);
        effect.name = "StunEffect_" + this.Data.Name + "_" + this.Data.ID;
        effect.transform.parent = GameObject.Find("Buildings").transform;
        effect.transform.position = new Vector3(this.transform.position.x + (this.Data.Size.x / 2), 0.05f, this.transform.position.z + (this.Data.Size.x / 2));
        effect.GetComponent<StunEffect>().StartAnimation(time);
        this.stunTime = time;
        this.isStun = true;
    }

    /// <summary>
    /// Keeps Position.y and w, moves the transform by the same +0.5 cell offset, and recolours the
    /// indicator from a fresh PlaceCheck on every move.
    /// </summary>
    public void Translate(Vector3 position)
    {
        this.Data.Position = new Vector4(position.x, this.Data.Position.y, position.z, this.Data.Position.w);
        this.transform.position = new Vector3(position.x + 0.5f, this.transform.position.y, position.z + 0.5f);
        BuildingController.SP.SetPlaceIndicator(this.PlaceCheck());
    }

    /// <summary>
    /// Gives the signed offset from the origin cell to the far corner cell for the current yaw,
    /// with y fixed at 1. For Size (3, _, 2): rotation 0 gives (2, 1, 1), 90 gives (1, 1, -2), 180
    /// gives (-2, 1, -1) and 270 gives (-1, 1, 2); any other yaw gives zero.
    /// </summary>
    protected Vector3 GetGlobalGroundSize()
    {
        Vector3 gSizeLocal = new Vector3();
        switch ((int)this.Data.Position.w)
        {
            case 0:
                gSizeLocal = new Vector3(this.Data.Size.x - 1f, 1f, this.Data.Size.z - 1f);
                break;
            case 90:
                gSizeLocal = new Vector3(this.Data.Size.z - 1, 1f, -this.Data.Size.x + 1f);
                break;
            case 180:
                gSizeLocal = new Vector3(-this.Data.Size.x + 1f, 1f, -this.Data.Size.z + 1f);
                break;
            case 270:
                gSizeLocal = new Vector3(-this.Data.Size.z + 1f, 1f, this.Data.Size.x - 1f);
                break;
        }

        return gSizeLocal;
    }

    /// <summary>
    /// Shows the idle pin only in normal mode for a registered Normal building that is idle.
    /// Production and resource buildings show it when not producing and no notification is pending.
    /// Barracks-style buildings show it when not producing and RealSettler is below SettlerAmount.
    /// Every other case hides it.
    /// </summary>
    private void CheckSleepingParticles()
    {
        if (BuildingController.SP.GetPlaceMode() == PlaceMode.none && Building.SP.SectorBuildings.ContainsKey(this.Data.ID))
        {
            if (Building.SP.SectorBuildings[this.Data.ID].State == Building.BuildingStates.Normal)
            {
                if (this.Data.Type == Building.BuildingTypes.production || this.Data.Type == Building.BuildingTypes.resource)
                {
                    if (Building.SP.SectorBuildings[this.Data.ID].ShowNotification)
                    {
                        if (this.sleepingModell != null)
                        {
                            this.sleepingModell.SetActive(false);
                        }
                    }
                    else if (Data.IsProducing == false)
                    {
                        if (this.sleepingModell != null)
                        {
                            this.sleepingModell.SetActive(true);
                        }
                    }
                    else
                    {
                        if (this.sleepingModell != null)
                        {
                            this.sleepingModell.SetActive(false);
                        }
                    }
                }
                else if (this.Data.Type == Building.BuildingTypes.barracks || this.Data.Type == Building.BuildingTypes.airfield || this.Data.Type == Building.BuildingTypes.warfactory || this.Data.Type == Building.BuildingTypes.archery)
                {
                    if (Building.SP.SectorBuildings[this.Data.ID].IsProducing || Player.SP.CurrentPlayerData.RealSettler >= Player.SP.CurrentPlayerData.SettlerAmount)
                    {
                        if (this.sleepingModell != null)
                        {
                            this.sleepingModell.SetActive(false);
                        }
                    }
                    else if (!this.Data.IsProducing && this.sleepingModell != null)
                    {
                        this.sleepingModell.SetActive(true);
                    }
                }
                else if (this.Data.Type == Building.BuildingTypes.construction || this.Data.Type == Building.BuildingTypes.storage || this.Data.Type == Building.BuildingTypes.main || this.Data.Type == Building.BuildingTypes.house || this.Data.Type == Building.BuildingTypes.wall || this.Data.Type == Building.BuildingTypes.defense)
                {
                    if (this.sleepingModell != null)
                    {
                        this.sleepingModell.SetActive(false);
                    }
                }
            }
            else
            {
                if (this.sleepingModell != null)
                {
                    this.sleepingModell.SetActive(false);
                }
            }
        }
        else
        {
            if (this.sleepingModell != null)
            {
                this.sleepingModell.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Unity calls this each time the component is enabled; it hides the idle pin and stops
    /// particles.
    /// </summary>
    private void OnEnable()
    {
        if (this.sleepingModell != null)
        {
            this.sleepingModell.SetActive(false);
        }

        this.DeactivateParticles();
    }

    /// <summary>
    /// Only objects on the "Unit" layer count. If the unit belongs to a known swarm, every member
    /// of that swarm is registered at once; ids already present are skipped, so the dictionary and
    /// key list stay in step.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Unit"))
        {
            if (FightingCharacterController.SP.Swarms.ContainsKey(other.gameObject.GetComponent<AbstractCharacter>().GetSwarmId()))
            {
                foreach (KeyValuePair<int, GameObject> element in FightingCharacterController.SP.Swarms[other.gameObject.GetComponent<AbstractCharacter>().GetSwarmId()])
                {
                    if (!this.attackingUnits.ContainsKey(element.Value.GetComponent<AbstractCharacter>().GetUnitId()))
                    {
                        this.attackingUnits.Add(element.Value.GetComponent<AbstractCharacter>().GetUnitId(), element.Value.GetComponent<AbstractCharacter>().GetUnitId());
                        this.attackingUnitsKeys.Add(element.Value.GetComponent<AbstractCharacter>().GetUnitId());
                    }
                }
            }
            else
            {
                if (!this.attackingUnits.ContainsKey(other.gameObject.GetComponent<AbstractCharacter>().GetUnitId()))
                {
                    this.attackingUnits.Add(other.gameObject.GetComponent<AbstractCharacter>().GetUnitId(), other.gameObject.GetComponent<AbstractCharacter>().GetUnitId());
                    this.attackingUnitsKeys.Add(other.gameObject.GetComponent<AbstractCharacter>().GetUnitId());
                }
            }
        }
    }

    /// <summary>
    /// Mirrors OnTriggerEnter: a swarm member leaving removes the whole swarm. Each id is removed
    /// from the dictionary and its first match from the key list.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Unit"))
        {
            if (FightingCharacterController.SP.Swarms.ContainsKey(other.gameObject.GetComponent<AbstractCharacter>().GetSwarmId()))
            {
                foreach (KeyValuePair<int, GameObject> element in FightingCharacterController.SP.Swarms[other.gameObject.GetComponent<AbstractCharacter>().GetSwarmId()])
                {
                    if (this.attackingUnits.ContainsKey(element.Value.GetComponent<AbstractCharacter>().GetUnitId()))
                    {
                        this.attackingUnits.Remove(element.Value.GetComponent<AbstractCharacter>().GetUnitId());
                        for (int i = 0; i < this.attackingUnitsKeys.Count; i++)
                        {
                            if (this.attackingUnitsKeys[i] == element.Value.GetComponent<AbstractCharacter>().GetUnitId())
                            {
                                this.attackingUnitsKeys.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                if (this.attackingUnits.ContainsKey(other.gameObject.GetComponent<AbstractCharacter>().GetUnitId()))
                {
                    this.attackingUnits.Remove(other.gameObject.GetComponent<AbstractCharacter>().GetUnitId());
                    for (int i = 0; i < this.attackingUnitsKeys.Count; i++)
                    {
                        if (this.attackingUnitsKeys[i] == other.gameObject.GetComponent<AbstractCharacter>().GetUnitId())
                        {
                            this.attackingUnitsKeys.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows or hides the indicator. For defense buildings, it also toggles the range rings of
    /// every defense building in the sector, passing true for this one and false for the others.
    /// </summary>
    private void SetActive(bool active, bool activateArrows)
    {
        this.SetPlaceIndicator(active, activateArrows);

        if (Data.Type == Building.BuildingTypes.defense)
        {
            foreach (KeyValuePair<string, Building.BuildingData> entry in Building.SP.SectorBuildings)
            {
                if (entry.Value.Type == Building.BuildingTypes.defense)
                {
                    if (entry.Value.ID.Equals(Data.ID))
                    {
                        entry.Value.Building.GetComponent<AbstractBuilding>().placeIndicator.ActivateAttackRange(active, true);
                    }
                    else
                    {
                        entry.Value.Building.GetComponent<AbstractBuilding>().placeIndicator.ActivateAttackRange(active, false);
                    }
                }
            }
        }

        if (active)
        {
            // Entering move mode records the start position for Cancel, enlarges the model
            // slightly, stops a Normal building's animation and translates in place to colour the
            // indicator.
            this.lastValidPosition = this.Data.Position;
            this.transform.localScale = new Vector3(1.01f, 1.01f, 1.01f);
            if (this.Data.State == Building.BuildingStates.Normal)
            {
                this.DeactivateModelAnimation();
            }

            this.Translate(this.Data.Position);
        }
        else
        {
            this.transform.localScale = new Vector3(1f, 1f, 1f);
            // Leaving move mode restores scale and animation. Defense buildings stay still, walls
            // join the always-animated types, and the rest follow IsProducing.
            if (this.Data.State == Building.BuildingStates.Normal && this.Data.Type != Building.BuildingTypes.defense)
            {
                if (this.Data.Type == Building.BuildingTypes.construction || this.Data.Type == Building.BuildingTypes.storage || this.Data.Type == Building.BuildingTypes.main || this.Data.Type == Building.BuildingTypes.wall)
                {
                    this.ActivateModelAnimation();
                }
                else
                {
                    if (this.Data.IsProducing)
                    {
                        this.ActivateModelAnimation();
                    }
                    else
                    {
                        this.DeactivateModelAnimation();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates the hit point bar only while no timer display exists. Its width is 90 plus the
    /// square root of HealthMax, capped at 160: HealthMax 2500 gives 140, and 10000 gives 160.
    /// </summary>
    private void SetInfoDisplayHitPoints(bool active)
    {
        if (active && this.infoDisplayTimeRemaining == null)
        {
            this.infoDisplayHitPoints = MenuController.SP.CreateNewInfoDisplay(BuildingController.SP.InfoDisplayHitpoints, this.transform, new Vector3(), new Vector2(0f, this.PinHeight * 35f));
            
            float progressBarWidth = 90f + Mathf.Sqrt(Data.HealthMax);
            if (progressBarWidth > 160f)
            {
                progressBarWidth = 160f;
            }

            infoDisplayHitPoints.gameObject.GetComponent<ObjectInfoDisplay>().InfoDisplayProgressBar.GetComponent<UISprite>().width = Mathf.CeilToInt(progressBarWidth);

            // The inlay's bounding box is slightly larger than the frame's, so it is narrowed to fit inside the bar.
            infoDisplayHitPoints.gameObject.GetComponent<ObjectInfoDisplay>().InfoDisplayProgressBarInlay.width = Mathf.CeilToInt(progressBarWidth -3f);
            this.infoDisplayHitPoints.ChangeProgressBar(this.Data.Health, this.Data.HealthMax);
            if (UnityEngine.Debug.isDebugBuild)
            {
                this.infoDisplayHitPoints.ChangeText(this.Data.Health + " / " + this.Data.HealthMax);
            }
            else
            {
                this.infoDisplayHitPoints.ChangeText(string.Empty);
            }
        }
        else if (!active && this.infoDisplayHitPoints != null)
        {
            this.infoDisplayHitPoints.Destroy();
        }
    }

    /// <summary>
    /// Showing registers a BuildingTimeEvent for Data.NextState with TimerController and starts the
    /// countdown at NextState minus the current timestamp. Hiding destroys the display if it
    /// exists.
    /// </summary>
    private void SetInfoDisplayTimeRemaining(bool active)
    {
        if (active && this.infoDisplayTimeRemaining == null)
        {
            TimerController.TimeEvents.Add(new Building.BuildingTimeEvent(Data.NextState, this.Data.ID));
            this.infoDisplayTimeRemaining = MenuController.SP.CreateNewInfoDisplay(BuildingController.SP.InfoDisplayTimeRemaining, this.transform, new Vector3(), new Vector2(-3f, this.PinHeight * 23f));
            this.infoDisplayTimeRemaining.ChangeTimer(this.Data.NextState - TimerController.GetTimestamp());
        }
        else if (!active && this.infoDisplayTimeRemaining != null)
        {
            this.infoDisplayTimeRemaining.Destroy();
        }
    }

    /// <summary>
    /// Creates the indicator on first use, offset by -1.5 on x and z and 0.02 above ground, sized
    /// by Data.Size; later calls only show or hide it.
    /// </summary>
    private void SetPlaceIndicator(bool active, bool activateArrows)
    {
        if (this.placeIndicator == null)
        {
            var ring = GameObject.Instantiate(BuildingController.SP.PlaceIndicatorPrefab);
            ring.transform.position = this.transform.position + new Vector3(-1.5f, 0.02f, -1.5f);
            ring.transform.parent = this.transform;
            this.placeIndicator = ring.GetComponent<PlaceIndicator>();
            this.placeIndicator.Setup(this.Data.Size, this);
        }

        this.placeIndicator.SetActive(active, activateArrows);
    }

    /// <summary>
    /// Marks (empty false) or frees (empty true) exactly the footprint cells, without a ring, using
    /// the same rotation walks as PlaceCheck. An empty ID or a footprint that does not fit inside
    /// the grid changes nothing; freeing during a fight also resets the path node state to
    /// notChecked.
    /// </summary>
    private void SetPositionState(bool empty = false)
    {
        if (this.Data.ID.Length == 0)
        {
            return;
        }

        Vector4 pos = this.Data.Position;
        Vector3 gSize = this.GetGlobalGroundSize();
        Vector3 posMax = (Vector3)pos + gSize;

        int wCounter = 0, hCounter = 0;
        Vector2 bSize = new Vector2(Sector.SP.CurrentSector.SizeWidth, Sector.SP.CurrentSector.SizeHeight);

        if (pos.x >= 0f && pos.x < bSize.x && pos.z >= 0f && pos.z < bSize.y && posMax.x >= 0f && posMax.x < bSize.x && posMax.z >= 0f && posMax.z < bSize.y)
        {
            switch ((int)pos.w)
            {
                // For rotation 90 with Size (2, _, 3), gSize is (2, 1, -1): x runs 0..2 and z runs
                // 0..-1, giving 6 cells, which equals Size.x times Size.z.
                case 0:
                    do
                    {
                        do
                        {
                            if (empty)
                            {
                                Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].SlotOccupied = false;
                                Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId = string.Empty;
                                if (Fight.SP.FightInformation.Active)
                                {
                                    Sector.SP.PathMap[(int)pos.x + wCounter, (int)pos.z + hCounter].State = PathNodeState.notChecked;
                                }
                            }
                            else
                            {
                                Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].SlotOccupied = true;
                                Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId = this.Data.ID;
                            }

                            hCounter++;
                        }
                        while (hCounter <= gSize.z);
                        hCounter = 0;
                        wCounter++;
                    }
                    while (wCounter <= gSize.x);

                    break;
                case 90:
                    do
                    {
                        do
                        {
                            if (empty)
                            {
                                Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].SlotOccupied = false;
                                Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId = string.Empty;
                                if (Fight.SP.FightInformation.Active)
                                {
                                    Sector.SP.PathMap[(int)pos.x + wCounter, (int)pos.z + hCounter].State = PathNodeState.notChecked;
                                }
                            }
                            else
                            {
                                Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].SlotOccupied = true;
                                Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId = this.Data.ID;
                            }

                            hCounter--;
                        }
                        while (hCounter >= gSize.z);
                        hCounter = 0;
                        wCounter++;
                    }
                    while (wCounter <= gSize.x);

                    break;
                case 180:
                    do
                    {
                        do
                        {
                            if (empty)
                            {
                                Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].SlotOccupied = false;
                                Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId = string.Empty;
                                if (Fight.SP.FightInformation.Active)
                                {
                                    Sector.SP.PathMap[(int)pos.x + wCounter, (int)pos.z + hCounter].State = PathNodeState.notChecked;
                                }
                            }
                            else
                            {
                                Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].SlotOccupied = true;
                                Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId = this.Data.ID;
                            }

                            hCounter--;
                        }
                        while (hCounter >= gSize.z);
                        hCounter = 0;
                        wCounter--;
                    }
                    while (wCounter >= gSize.x);

                    break;
                case 270:
                    do
                    {
                        do
                        {
                            if (empty)
                            {
                                Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].SlotOccupied = false;
                                Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId = string.Empty;
                                if (Fight.SP.FightInformation.Active)
                                {
                                    Sector.SP.PathMap[(int)pos.x + wCounter, (int)pos.z + hCounter].State = PathNodeState.notChecked;
                                }
                            }
                            else
                            {
                                Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].SlotOccupied = true;
                                Sector.SP.SectorArrayData[(int)pos.x + wCounter, (int)pos.z + hCounter].BuildingId = this.Data.ID;
                            }

                            hCounter++;
                        }
                        while (hCounter <= gSize.z);
                        hCounter = 0;
                        wCounter--;
                    }
                    while (wCounter >= gSize.x);

                    break;
            }
        }
    }

    /// <summary>
    /// Does nothing before Init or outside a fight. Defense buildings fire when the interval
    /// allows, and any building that was hit returns to its standard material after 0.1 seconds.
    /// </summary>
    private void Update()
    {
        if (this.isShopModell)
        {
            return;
        }

        if (Fight.SP.FightInformation.Active)
        {
            if (this.Data.Type == Building.BuildingTypes.defense)
            {
                // A stunned turret only counts down; it neither fires nor accumulates attackTime.
                if (!this.isStun)
                {
                    if (this.attackingUnits.Count > 0)
                    {
                        this.attackTime += Time.deltaTime;
                        bool isAttack = false;
                        int damage = this.Data.Defense.Damage;
                        int deductionCounter = 0;

                        // Fires when attackTime reaches AttackSpeed divided by the modifier. With
                        // AttackSpeed 1.5 and modifier 1 that is after 1.5 seconds in range; with
                        // modifier 2, after 0.75 seconds.
                        if (this.attackTime >= this.Data.Defense.AttackSpeed / this.attackSpeedModifier)
                        {
                            if (this.Data.Defense.AttackScope == 0)
                            {
                                // Singleshot turrets.
                                for (int i = 0; i < this.attackingUnitsKeys.Count; i++)
                                {
                                    // Single-target mode takes the first key in order whose unit
                                    // is alive and has an AttackType this turret accepts. Keys for
                                    // dead or missing units are removed.
                                    if (FightingCharacterController.SP.Army.ContainsKey(this.attackingUnitsKeys[i]) && FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].GetComponent<AbstractCharacter>().GetCurrentHitpoints() > 0)
                                    {
                                        if (!isAttack)
                                        {
                                            for (int j = 0; j < this.Data.Defense.AttackType.Length; j++)
                                            {
                                                if (this.Data.Defense.AttackType[j] == FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].GetComponent<AbstractCharacter>().GetData().AttackType)
                                                {
                                                    // Rotation.
                                                    for (int k = 0; k < this.RevolvingPieces.Length; k++)
                                                    {
                                                        // The aim point's height is fixed at 1, so the
                                                        // pieces turn only horizontally.
                                                        this.RevolvingPieces[k].LookAt(new Vector3(FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].transform.position.x, 1f, FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].transform.position.z), Vector3.up);
                                                    }

                                                    // Animation.
                                                    this.attackTime = 0f;
                                                    this.ActivateModelAnimation();
                                                    this.ModelParticles.ForEach(delegate (ParticleSystem obj)
                                                    {
                                                        obj.Play();
                                                    });

                                                    // Projectile.
                                                    if (this.Projectile.Length > 0 && this.ShootPos.Length > 0)
                                                    {
                                                        for (int k = 0; k < this.ShootPos.Length; k++)
                                                        {
                                                            this.Projectile[0].transform.position = this.ShootPos[k].position;
                                                            this.Projectile[0].transform.rotation = this.ShootPos[k].parent.rotation;
                                                            // Air units are aimed at height 2; ground units at
                                                            // their own position.
                                                            if (FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].GetComponent<AbstractCharacter>().GetData().AttackType == FightingUnits.AttackTypes.air)
                                                            {
                                                                this.Projectile[0].GetComponent<Projectile>().SetTarget(new Vector3(FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].transform.position.x, 2f, FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].transform.position.z), 1);
                                                            }
                                                            else
                                                            {
                                                                this.Projectile[0].GetComponent<Projectile>().SetTarget(FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].transform.position, 1);
                                                            }
                                                        }
                                                    }

                                                    // Damage.
                                                    if (damage > 0)
                                                    {
                                                        // A hit with no damage still animates and fires the
                                                        // projectile, but plays no sound and calls no
                                                        // RecieveDamage.
                                                        Player.PlayerData playerData = Player.SP.CurrentPlayerData;
                                                        if (playerData.Settings.SoundVolume == true)
                                                        {
                                                            this.soundPlayer.priority = 124;
                                                            this.soundPlayer.PlayOneShot(this.AttackSound);
                                                        }

                                                        FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].GetComponent<AbstractCharacter>().RecieveDamage(damage, this.HitEffectIndex);
                                                    }

                                                    isAttack = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        this.attackingUnitsKeys.RemoveAt(i);
                                    }
                                }
                            }
                            else if (this.Data.Defense.AttackScope == -1)
                            {
                                // Shotgun turrets.
                                for (int i = 0; i < this.attackingUnitsKeys.Count; i++)
                                {
                                    // Shotgun mode hits every matching unit in key order. The
                                    // first one drives the rotation and laser, and each later hit
                                    // deals Damage/10 (integer division) less.
                                    if (FightingCharacterController.SP.Army.ContainsKey(this.attackingUnitsKeys[i]) && FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].GetComponent<AbstractCharacter>().GetCurrentHitpoints() > 0)
                                    {
                                        for (int j = 0; j < this.Data.Defense.AttackType.Length; j++)
                                        {
                                            if (this.Data.Defense.AttackType[j] == FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].GetComponent<AbstractCharacter>().GetData().AttackType)
                                            {
                                                if (!isAttack)
                                                {
                                                    // Rotation.
                                                    for (int k = 0; k < this.RevolvingPieces.Length; k++)
                                                    {
                                                        this.RevolvingPieces[k].LookAt(FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].transform.position);
                                                    }

                                                    // Animation.
                                                    this.attackTime = 0f;
                                                    this.ActivateModelAnimation();
                                                    this.ModelParticles.ForEach(delegate (ParticleSystem obj)
                                                    {
                                                        obj.Play();
                                                    });

                                                    // Lasergun.
                                                    if (this.Projectile.Length > 0)
                                                    {
                                                        // The laser runs from the footprint centre at height
                                                        // 1.5 to the target, with 2.5 as the third argument.
                                                        this.Projectile[0].GetComponent<LaserEffect>().SetLaser(new Vector3(this.Data.Position.x + (this.Data.Size.x / 2), 1.5f, this.Data.Position.z + (this.Data.Size.z / 2)), FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].transform.position, 2.5f);
                                                    }
                                                    isAttack = true;
                                                }

                                                // Example with Damage 50: hits deal 50, 45 and so on
                                                // down to 5, so 10 units are struck and the eleventh
                                                // would get 0 and is skipped. With Damage 9, 9/10 is
                                                // 0, so every unit takes 9.
                                                damage = this.Data.Defense.Damage - (deductionCounter * (this.Data.Defense.Damage / 10));
                                                if (damage > 0)
                                                {
                                                    deductionCounter++;
                                                    Player.PlayerData playerData = Player.SP.CurrentPlayerData;
                                                    if (playerData.Settings.SoundVolume == true)
                                                    {
                                                        this.soundPlayer.priority = 124;
                                                        this.soundPlayer.PlayOneShot(this.AttackSound);
                                                    }

                                                    FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].GetComponent<AbstractCharacter>().RecieveDamage(damage, this.HitEffectIndex);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Dead or missing units are dropped from attackingUnits
                                        // here; their key stays in attackingUnitsKeys.
                                        this.attackingUnits.Remove(this.attackingUnitsKeys[i]);
                                    }
                                }
                            }
                            else
                            {
                                // Splash turrets.
                                for (int i = 0; i < this.attackingUnitsKeys.Count; i++)
                                {
                                    // Splash mode picks the first matching live unit as the
                                    // primary target. It then deals the same damage to every other
                                    // army unit within AttackScope world units of that target,
                                    // including units outside this building's trigger.
                                    if (FightingCharacterController.SP.Army.ContainsKey(this.attackingUnitsKeys[i]) && FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].GetComponent<AbstractCharacter>().GetCurrentHitpoints() > 0)
                                    {
                                        if (!isAttack)
                                        {
                                            for (int j = 0; j < this.Data.Defense.AttackType.Length; j++)
                                            {
                                                if (this.Data.Defense.AttackType[j] == FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].GetComponent<AbstractCharacter>().GetData().AttackType)
                                                {
                                                    // Rotation.
                                                    for (int k = 0; k < this.RevolvingPieces.Length; k++)
                                                    {
                                                        this.RevolvingPieces[k].LookAt(FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].transform.position);
                                                    }

                                                    // Animation.
                                                    this.attackTime = 0f;
                                                    this.ActivateModelAnimation();
                                                    this.ModelParticles.ForEach(delegate (ParticleSystem obj)
                                                    {
                                                        obj.Play();
                                                    });

                                                    // Projectile.
                                                    if (this.Projectile.Length > 0 && this.ShootPos.Length > 0)
                                                    {
                                                        for (int k = 0; k < this.ShootPos.Length; k++)
                                                        {
                                                            this.Projectile[0].transform.position = this.ShootPos[k].position;
                                                            // A HitEffectIndex of -2 launches RocketSilo with a
                                                            // reset rotation instead of a Projectile shot.
                                                            if (this.HitEffectIndex == -2)
                                                            {
                                                                this.Projectile[0].transform.rotation = new Quaternion();
                                                                this.Projectile[0].GetComponent<RocketSilo>().StartAnimation(FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].transform.position);
                                                            }
                                                            else
                                                            {
                                                                this.Projectile[0].transform.rotation = this.ShootPos[k].parent.rotation;
                                                                if (FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].GetComponent<AbstractCharacter>().GetData().AttackType == FightingUnits.AttackTypes.air)
                                                                {
                                                                    this.Projectile[0].GetComponent<Projectile>().SetTarget(new Vector3(FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].transform.position.x, 2f, FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].transform.position.z), 1);
                                                                }
                                                                else
                                                                {
                                                                    this.Projectile[0].GetComponent<Projectile>().SetTarget(FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].transform.position, 1);
                                                                }
                                                            }
                                                        }
                                                    }

                                                    isAttack = true;

                                                    // Damage.
                                                    if (damage > 0)
                                                    {
                                                        deductionCounter++;
                                                        Player.PlayerData playerData = Player.SP.CurrentPlayerData;
                                                        if (playerData.Settings.SoundVolume == true)
                                                        {
                                                            this.soundPlayer.priority = 124;
                                                            this.soundPlayer.PlayOneShot(this.AttackSound);
                                                        }

                                                        FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].GetComponent<AbstractCharacter>().RecieveDamage(damage, this.HitEffectIndex);

                                                        // Loop all players near the directly attacked unit.
                                                        var keyList = new List<int>(FightingCharacterController.SP.Army.Keys);
                                                        // Army keys are copied first; each unit other than
                                                        // the primary is tested by straight-line distance.
                                                        int attackScope = this.Data.Defense.AttackScope;
                                                        for (int k = 0; k < keyList.Count; k++)
                                                        {
                                                            if (FightingCharacterController.SP.Army[keyList[k]].GetComponent<AbstractCharacter>().GetUnitId() != FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].GetComponent<AbstractCharacter>().GetUnitId())
                                                            {
                                                                if (Vector3.Distance(FightingCharacterController.SP.Army[this.attackingUnitsKeys[i]].transform.position, FightingCharacterController.SP.Army[keyList[k]].transform.position) <= attackScope)
                                                                {
                                                                    FightingCharacterController.SP.Army[keyList[k]].GetComponent<AbstractCharacter>().RecieveDamage(damage, this.HitEffectIndex);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        this.attackingUnits.Remove(this.attackingUnitsKeys[i]);
                                    }
                                }
                            }

                            // The speed boost from Init applies to the first firing pass only.
                            if (this.attackSpeedModifier == 2f)
                            {
                                this.attackSpeedModifier = 1f;
                            }
                        }
                    }
                    else
                    {
                        // Reset turrets to fix problems with the attack animations.
                        if (this.attackTime > 0f)
                        {
                            this.attackTime = 0f;
                        }
                    }
                }
                else
                {
                    // Example: a 3 second stun stops fire for 3 seconds. attackTime is then reset,
                    // so the next shot waits a full interval.
                    this.stunTime -= Time.deltaTime;
                    if (this.stunTime <= 0f)
                    {
                        this.attackTime = 0f;
                        this.isStun = false;
                    }
                }
            }

            // ReceiveDamage sets the Damage material; it returns to Standard once 0.1 seconds of
            // fight frames have passed.
            if (this.receivedDamage)
            {
                this.damageTime += Time.deltaTime;
                if (this.damageTime >= 0.1f)
                {
                    this.ChangeMaterial(AbstractBuilding.MaterialType.Standard);
                    this.receivedDamage = false;
                    this.damageTime = 0f;
                }
            }
        }
    }

    /// <summary>
    /// Building and Upgrading show the countdown; every other state hides it.
    /// </summary>
    private void UpdateState()
    {
        if (Data.State == Building.BuildingStates.Building)
        {
            SetInfoDisplayTimeRemaining(true);
        }

        else if (Data.State == Building.BuildingStates.Upgrading)
        {
            SetInfoDisplayTimeRemaining(true);
        }
        else
        {
            SetInfoDisplayTimeRemaining(false);
        }
    }

    /// <summary>
    /// Orders nodes by ascending CompleteDistance, with null entries first. Equal distances
    /// compare as 0, as List.Sort requires.
    /// </summary>
    private class DistanceComparer : IComparer<PathNode>
    {
        public int Compare(PathNode a, PathNode b)
        {
            if (a == null)
            {
                return -1;
            }

            if (b == null)
            {
                return 1;
            }

            return a.CompleteDistance.CompareTo(b.CompleteDistance);
        }
    }

    /// <summary>
    /// Standard and BuildMode use the serialized materials. Upgrade and Damage are cached tinted
    /// copies of BuildingMaterialStandard built by ChangeMaterial.
    /// </summary>
    public enum MaterialType
    {
        Standard = 0,
        BuildMode = 1,
        Upgrade = 2,
        Damage = 3
    }
}
