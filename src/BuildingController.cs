/// <summary>
/// Building controller.
/// </summary>

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;
using LightForce;

/// <summary>
/// This class contains the functionality for all buildings.
/// It initializes buildings on game start or instantiate them during the game.
/// </summary>
public class BuildingController : MonoBehaviour
{
    /// <summary>
    /// The building controller Singleton.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static BuildingController SP;

    /// <summary>
    /// The different building prefabs.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform[] BuildingPrefabs;

    /// <summary>
    /// The different building site prefabs.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform[] BuildingSitePrefabs;

    /// <summary>
    /// The different destroyed prefabs.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform[] DestroyedPrefabs;

    /// <summary>
    /// All different explosion particles for destroying buildings.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject DestroyParticles;

    /// <summary>
    /// The friend indicator over the buildings.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject FriendPin;

    /// <summary>
    /// Indicates the current hitpoints of the building.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public ObjectInfoDisplay InfoDisplayHitpoints;

    /// <summary>
    /// Indicates the remaining time of the currently active processes of the building.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public ObjectInfoDisplay InfoDisplayTimeRemaining;

    /// <summary>
    /// The level up animation for a building.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject LevelUpAni;

    /// <summary>
    /// The next action you should do with your worker building/upgrading.
    /// This value is only set if you need more workers to do the next building/upgrading action.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public WorkerActionStates NextAction;

    /// <summary>
    /// The id of the building you wanted to building/upgrade.
    /// This value is only set if you need more workers to do the next building/upgrading.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public string NextActionBuilding;

    /// <summary>
    /// The building has a non productive status indicator.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject NonProductivePin;

    /// <summary>
    /// A particle effect if you place a building successfully.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject PlaceBuildingEffect;

    /// <summary>
    /// The in-game build grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject PlaceGrid;

    /// <summary>
    /// Indicates when the building can be build at the current position (blue)
    /// or not (red) when placing a building from the shop or moving a building.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject PlaceIndicatorPrefab;

    /// <summary>
    /// The building has a upgrade reward status indicator.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject PossibleUpgradePin;

    /// <summary>
    /// The building has a resource status indicator.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ResourcePin;

    /// <summary>
    /// A temporary storage for the buildings.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public List<GameObject> SectorFriendPins;

    /// <summary>
    /// A temporary storage for the buildings with resource pins.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public List<GameObject> SectorPins;

    /// <summary>
    /// A particle effect if you destory a storage building. This will destory all the stored resources too.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject StorageDestroyParticles;

    /// <summary>
    /// This visualizes a building was stunned by a tesla tower.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject StunBuildingEffect;

    /// <summary>
    /// The different wall corner prefabs.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform[] WallCornerPrefabs;

    /// <summary>
    /// The different wall cross prefabs.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform[] WallCrossPrefabs;

    /// <summary>
    /// The different wall T-piece prefabs.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform[] WallTPiecesPrefabs;

    /// <summary>
    /// Dictionary of the building status indicators.
    /// </summary>
    private Dictionary<string, GameObject> buildPins = new Dictionary<string, GameObject>();

    /// <summary>
    /// Indicates you are purchasing more than one wall.
    /// </summary>
    private int buildingCounter;

    /// <summary>
    /// Indicates when the player grabbed a building and moves it somewhere.
    /// </summary>
    private bool buildingGrabbed;

    /// <summary>
    /// Indicates coins were used or not
    /// </summary>
    private bool buyWithCoins;

    /// <summary>
    /// The position of the building placement effect.
    /// </summary>
    private Vector3 effectPosition;

    /// <summary>
    /// The time between the different resource building placement effects.
    /// </summary>
    private float effectTime;

    /// <summary>
    /// Data of the last purchased building including costs and timers. This is used for wall purchasing.
    /// </summary>
    private Shop.ShopBuildingData lastItemData;

    /// <summary>
    /// The position of the last purchased building. This is used for wall purchasing.
    /// </summary>
    private Vector2 lastPlacementPosition;

    /// <summary>
    /// Indicates the current interaction state for buildings ingame.
    /// </summary>
    private PlaceMode placeMode;

    /// <summary>
        /// Indicates if the building can be placed or not.
        /// </summary>
    private bool placeState;

    /// <summary>
    /// The building placement effect resource enumeration.
    /// </summary>
    private List<ResourceCheck.ResourceCostsData> resourceCosts;

    /// <summary>
    /// Indicates if the particle effect for placing a building is playing or not.
    /// </summary>
    private bool startPlaceEffect;

    /// <summary>
    /// Gets or sets the pin indicating daily resource production availability.
    /// </summary>
    /// <value>
    /// The daily resource pin object.
    /// </value>
    public GameObject DailyResourcePinObject { get; set; }

    /// <summary>
    /// Gets or sets the list of destroyed buildings.
    /// </summary>
    /// <value>
    /// The destroyed buildings.
    /// </value>
    public List<Transform> DestroyedBuildings { get; set; }

    /// <summary>
    /// Gets or sets the list of currently selected buildings.
    /// </summary>
    /// <remarks>
    /// More than one building can be selected for purchasing more than one wall.
    /// Only one building can be selected for all the other buildings.
    /// </remarks>
    /// <value>
    /// The selected buildings.
    /// </value>
    public List<SelectedBuilding> SelectedBuildings { get; set; }

    /// <summary>
    /// Gets or sets the restriction of the maximum storage animations aka resource maximum storage particle effects.
    /// </summary>
    /// <value>
    /// The storage animation counter.
    /// </value>
    public int StorageAnimationCounter { get; set; }

    /// <summary>
    /// Cancels the current wall/s placement.
    /// </summary>
    public void CancelBuilding()
    {
        // Resets the camera's stored mouse position before the wall previews are discarded.
        CameraController.Instance.ResetMousePosition();
        // In globalPlace mode the controller stays in that mode. In every other mode it returns to
        // none, which unhooks the drag handler and restores the click handler, the grid and the
        // pins.
        if (this.placeMode != PlaceMode.globalPlace)
        {
            this.SwitchPlaceMode(PlaceMode.none);
        }

        // DeselectBuilding removes the entry it is given from SelectedBuildings, so the loop ends
        // once every preview is handled. Remove must run first, while the entry is still at index
        // 0.
        while (this.SelectedBuildings.Count > 0)
        {
            // These previews come from the shop and have no server record, so they are removed
            // instead of being moved back to an old position.
            this.SelectedBuildings[0].Building.Remove();
            this.DeselectBuilding(this.SelectedBuildings[0].Building);
        }

        // Clearing both fields ends a wall chain. Later wall purchases start again at
        // "(CurrentAmount + 0/Max)" in the name label, and PlaceNextWall has no last position to
        // continue from.
        this.buildingCounter = 0;
        this.lastPlacementPosition = new Vector2(-1, -1);
    }

    /// <summary>
    /// Cancels the building placement of an already existing building.
    /// </summary>
    public void CancelInteraction()
    {
        // Used for buildings that already exist, such as a moved building or a selected row of
        // walls. This mirrors the shop-preview cancel above.
        if (this.placeMode != PlaceMode.globalPlace)
        {
            this.SwitchPlaceMode(PlaceMode.none);
        }

        // Each pass handles index 0 and then removes it through DeselectBuilding. Every selected
        // building gets Cancel before its entry is dropped.
        while (this.SelectedBuildings.Count > 0)
        {
            // Cancel runs only on a building that is still set. DeselectBuilding below is called
            // either way.
            if (this.SelectedBuildings[0].Building != null)
            {
                this.SelectedBuildings[0].Building.Cancel();
            }

            this.DeselectBuilding(this.SelectedBuildings[0].Building);
        }
    }

    /// <summary>
    /// Checks if the resources are enough to purchase the next wall placement.
    /// </summary>
    public void CheckForNextWallPlacement()
    {
        // Uses lastItemData, which PlaceBuildingFromShop stores when a shop placement starts. This
        // method therefore needs a shop placement to have happened first.
        ResourceCheck.ResourceCheckData resource = ResourceCheck.SP.CheckResources(
            this.lastItemData.PriceCoins,
            this.lastItemData.Resources);
        // On failure the player is shown one of two popups. A coin shortage leads to the payment
        // window, and any other shortage leads to the buy-resource popup. No wall is placed in
        // either case.
        if (resource.ResourceCheckFailed)
        {
            // The entry under key (RessourceTyp)(-1) is the one shown below as a coin amount. Its
            // presence picks the coin popup over the resource popup.
            if (resource.PopUpInfo.ContainsKey((GameResources.RessourceTyp)(-1)))
            {
                string messagesLines = Translation.SP.GetTranslation("ERROR_CODE_87");
                messagesLines = messagesLines.Replace(
                    "##Currency##",
                    resource.PopUpInfo[(GameResources.RessourceTyp)(-1)] + " " + Translation.SP.GetTranslation("COINS"));

                // The OK button is given this controller and the string "OpenPayment". That string
                // must match the public method name OpenPayment below.
                PopupManager.NewPopup(
                    messagesLines,
                    Translation.SP.GetTranslation("WARNING"),
                    new PopupManager.PopupButton(
                        Translation.SP.GetTranslation("BUTTON_OK"),
                        this,
                        "OpenPayment"));
                SoundController.SP.PlaySound(SoundController.Clips.Error);
            }
            else
            {
                // Tells the shop which entry and category to return to, and links the shop menu
                // state, before the resource popup opens over it.
                ShopWindow.SP.SetNeededBuilding(this.lastItemData.Id, 0, (int)this.lastItemData.Category);
                ShopWindow.SP.SetLinkedMenustate(MenuController.MenuStates.shop);

                // The popup gets Shop.SP.NextWallPrice and the buyNextWall action. This differs
                // from PurchaseBuilding, which passes PriceResourcesLocked with buyBuilding.
                BuyResourcePopUp.SP.Init(
                    resource.PopUpInfo,
                    Shop.SP.NextWallPrice,
                    BuyResourcePopUp.ActionStates.buyNextWall);
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.buyResource);
            }
        }
        else
        {
            // Enough resources, so the next wall preview is placed at once. It is not marked as
            // bought with coins.
            this.PlaceNextWall(false);
        }
    }

    /// <summary>
    /// Checks all the types of the walls and updates the model to a corner, cross or T-piece wall model.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
    public void CheckWalls()
    {
        // x walks the sector width in the outer loop and z walks the height in the inner one. z is
        // reset to 0 after each column, so every tile is visited once.
        int x = 0;
        int z = 0;
        int buildingFlag = 0;
        Transform newModel;
        while (x <= Sector.SP.CurrentSector.SizeWidth - 1)
        {
            while (z <= Sector.SP.CurrentSector.SizeHeight - 1)
            {
                // A tile is considered only when it is occupied and its BuildingId is a known
                // sector building. Occupied tiles with unknown ids are skipped.
                if (Sector.SP.SectorArrayData[x, z].SlotOccupied && Building.SP.SectorBuildings.ContainsKey(Sector.SP.SectorArrayData[x, z].BuildingId))
                {
                    // Only walls are rebuilt. Note that every wall is rebuilt on each call,
                    // including walls whose neighbours did not change.
                    if (Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Type == Building.BuildingTypes.wall)
                    {
                        // buildingFlag is a 4-bit mask of wall neighbours: 1 for z-1, 2 for x+1, 4
                        // for z+1 and 8 for x-1. For example, walls at x+1 and z+1 give 2 + 4 = 6.
                        // Each test checks the grid bounds first so the array index stays in
                        // range.
                        buildingFlag = 0;
                        // x+1 neighbour: adds 2 when it lies inside the width, is occupied, is a
                        // known building and is a wall.
                        if (x + 1 < Sector.SP.CurrentSector.SizeWidth &&
                            Sector.SP.SectorArrayData[x + 1, z].SlotOccupied &&
                            Building.SP.SectorBuildings.ContainsKey(Sector.SP.SectorArrayData[x + 1, z].BuildingId) &&
                            Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x + 1, z].BuildingId].Type == Building.BuildingTypes.wall)
                        {
                            buildingFlag += 2;
                        }

                        // z+1 neighbour: adds 4 under the same four conditions, checked against
                        // the sector height.
                        if (z + 1 < Sector.SP.CurrentSector.SizeHeight &&
                            Sector.SP.SectorArrayData[x, z + 1].SlotOccupied &&
                            Building.SP.SectorBuildings.ContainsKey(Sector.SP.SectorArrayData[x, z + 1].BuildingId) &&
                            Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z + 1].BuildingId].Type == Building.BuildingTypes.wall)
                        {
                            buildingFlag += 4;
                        }

                        // x-1 neighbour: adds 8. The test x - 1 > -1 keeps x = 0 from reading
                        // index -1.
                        if (x - 1 > -1 &&
                            Sector.SP.SectorArrayData[x - 1, z].SlotOccupied &&
                            Building.SP.SectorBuildings.ContainsKey(Sector.SP.SectorArrayData[x - 1, z].BuildingId) &&
                            Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x - 1, z].BuildingId].Type == Building.BuildingTypes.wall)
                        {
                            buildingFlag += 8;
                        }

                        // z-1 neighbour: adds 1, with the same lower-bound guard as for x.
                        if (z - 1 > -1 &&
                            Sector.SP.SectorArrayData[x, z - 1].SlotOccupied &&
                            Building.SP.SectorBuildings.ContainsKey(Sector.SP.SectorArrayData[x, z - 1].BuildingId) &&
                            Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z - 1].BuildingId].Type == Building.BuildingTypes.wall)
                        {
                            buildingFlag++;
                        }

                        // Each case maps the mask to a prefab set and a w value. 1, 4 and 5 (z
                        // neighbours only) use the plain model with w 0. 2, 8 and 10 (x neighbours
                        // only) use it with w 90. 3, 6, 9 and 12 use corner prefabs. 7, 11, 13 and
                        // 14 use T-pieces. 15 uses the cross. 0 falls to default.
                        switch (buildingFlag)
                        {
                            // A single neighbour along z (1 or 4) keeps the plain wall model.
                            case 1:
                            case 4:
                                // The time display is removed before the old object is destroyed,
                                // because the object that owns it is about to go.
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.gameObject.GetComponent<AbstractBuilding>().DestroyInfoDisplayTime();
                                // Unity's Destroy is deferred to the end of the frame. The old
                                // object still exists for the rest of this pass, but the data
                                // entry already points at the replacement.
                                Destroy(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.gameObject);

                                // The plain model is indexed directly by ModelId in
                                // BuildingPrefabs, the same way InstantiateBuilding does it.
                                newModel = Instantiate(this.BuildingPrefabs[Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].ModelId]) as Transform;
                                // Parents the new model under the "Buildings" root that Awake
                                // creates. GameObject.Find searches for it by name on every
                                // rebuild.
                                newModel.parent = GameObject.Find("Buildings").transform;
                                newModel.name = "building_" + Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].ID;
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building = newModel;

                                // Only the w component of Position changes. x, y and z are copied
                                // from the current value. w is later sent as the fourth coordinate
                                // in move and buy requests.
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position = new Vector4(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.x, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.y, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.z, 0);
                                // Init links the new model to the same data entry. It is called
                                // after Position is updated so the model picks up the new w.
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.GetComponent<AbstractBuilding>().Init(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId], true);
                                break;
                            // A single neighbour along x (2 or 8) uses the plain model with w set
                            // to 90.
                            case 2:
                            case 8:
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.gameObject.GetComponent<AbstractBuilding>().DestroyInfoDisplayTime();
                                Destroy(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.gameObject);

                                newModel = Instantiate(this.BuildingPrefabs[Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].ModelId]) as Transform;
                                newModel.parent = GameObject.Find("Buildings").transform;
                                newModel.name = "building_" + Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].ID;
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building = newModel;

                                // w becomes 90 for a single x neighbour, against 0 for a single z
                                // neighbour.
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position = new Vector4(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.x, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.y, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.z, 90f);
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.GetComponent<AbstractBuilding>().Init(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId], true);
                                break;
                            // Neighbours on both sides of one axis form a straight run. 5 (z-1 and
                            // z+1) gets w 0 and 10 (x+1 and x-1) gets w 90.
                            case 5:
                            case 10:
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.gameObject.GetComponent<AbstractBuilding>().DestroyInfoDisplayTime();
                                Destroy(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.gameObject);
                                newModel = Instantiate(this.BuildingPrefabs[Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].ModelId]) as Transform;
                                newModel.parent = GameObject.Find("Buildings").transform;
                                newModel.name = "building_" + Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].ID;
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building = newModel;
                                // Both values of this case share the model and differ only in w.
                                if (buildingFlag == 5)
                                {
                                    Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position = new Vector4(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.x, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.y, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.z, 0);
                                }
                                else if (buildingFlag == 10)
                                {
                                    Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position = new Vector4(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.x, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.y, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.z, 90f);
                                }

                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.GetComponent<AbstractBuilding>().Init(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId], true);
                                break;
                            // Two neighbours on adjacent sides form a corner. 6 is x+1 with z+1,
                            // and 9 is z-1 with x-1.
                            case 6:
                            case 9:
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.gameObject.GetComponent<AbstractBuilding>().DestroyInfoDisplayTime();
                                Destroy(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.gameObject);

                                // The corner index is ModelId minus (BuildingPrefabs.Length - 10).
                                // For example, with 40 building prefabs and ModelId 32 this reads
                                // WallCornerPrefabs[2]. This needs wall ModelIds to sit in that
                                // range of BuildingPrefabs.
                                newModel = Instantiate(this.WallCornerPrefabs[Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].ModelId - (this.BuildingPrefabs.Length - 10)]) as Transform;
                                newModel.parent = GameObject.Find("Buildings").transform;
                                newModel.name = "building_" + Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].ID;
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building = newModel;
                                // 9 gets w 0 and 6 gets w 180. These two corners share a prefab.
                                if (buildingFlag == 9)
                                {
                                    Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position = new Vector4(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.x, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.y, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.z, 0);
                                }
                                else if (buildingFlag == 6)
                                {
                                    Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position = new Vector4(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.x, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.y, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.z, 180f);
                                }

                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.GetComponent<AbstractBuilding>().Init(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId], true);
                                break;
                            // The other pair of corners: 3 is z-1 with x+1, and 12 is z+1 with
                            // x-1.
                            case 3:
                            case 12:
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.gameObject.GetComponent<AbstractBuilding>().DestroyInfoDisplayTime();
                                Destroy(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.gameObject);

                                // Same base index as the case above plus 11. With 40 prefabs and
                                // ModelId 32 this is WallCornerPrefabs[13]. The array must hold at
                                // least that many entries.
                                newModel = Instantiate(this.WallCornerPrefabs[Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].ModelId - (this.BuildingPrefabs.Length - 10) + 11]) as Transform;
                                newModel.parent = GameObject.Find("Buildings").transform;
                                newModel.name = "building_" + Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].ID;
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building = newModel;

                                if (buildingFlag == 3)
                                {
                                    Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position = new Vector4(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.x, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.y, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.z, 0);
                                }
                                else if (buildingFlag == 12)
                                {
                                    Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position = new Vector4(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.x, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.y, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.z, 180f);
                                }

                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.GetComponent<AbstractBuilding>().Init(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId], true);
                                break;
                            // Three neighbours form a T. 11 is z-1, x+1 and x-1, and 14 is x+1,
                            // z+1 and x-1, so the z-axis arm is missing.
                            case 11:
                            case 14:
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.gameObject.GetComponent<AbstractBuilding>().DestroyInfoDisplayTime();
                                Destroy(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.gameObject);

                                // T-pieces for 11 and 14 use the shifted index with +11, the same
                                // as the second corner pair.
                                newModel = Instantiate(this.WallTPiecesPrefabs[Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].ModelId - (this.BuildingPrefabs.Length - 10) + 11]) as Transform;
                                newModel.parent = GameObject.Find("Buildings").transform;
                                newModel.name = "building_" + Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].ID;
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building = newModel;

                                if (buildingFlag == 11)
                                {
                                    Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position = new Vector4(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.x, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.y, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.z, 0);
                                }
                                else if (buildingFlag == 14)
                                {
                                    Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position = new Vector4(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.x, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.y, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.z, 180f);
                                }

                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.GetComponent<AbstractBuilding>().Init(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId], true);
                                break;
                            // Three neighbours with both z sides present: 7 adds x+1 and 13 adds
                            // x-1.
                            case 7:
                            case 13:
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.gameObject.GetComponent<AbstractBuilding>().DestroyInfoDisplayTime();
                                Destroy(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.gameObject);

                                // These T-pieces use the unshifted index, ModelId -
                                // (BuildingPrefabs.Length - 10).
                                newModel = Instantiate(this.WallTPiecesPrefabs[Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].ModelId - (this.BuildingPrefabs.Length - 10)]) as Transform;
                                newModel.parent = GameObject.Find("Buildings").transform;
                                newModel.name = "building_" + Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].ID;
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building = newModel;

                                // 7 gets w 270 and 13 gets w 90. This is the only case that uses
                                // 270.
                                if (buildingFlag == 7)
                                {
                                    Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position = new Vector4(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.x, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.y, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.z, 270f);
                                }
                                else if (buildingFlag == 13)
                                {
                                    Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position = new Vector4(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.x, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.y, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.z, 90f);
                                }

                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.GetComponent<AbstractBuilding>().Init(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId], true);
                                break;
                            // All four neighbours are walls, so the cross model is used with w 0.
                            case 15:
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.gameObject.GetComponent<AbstractBuilding>().DestroyInfoDisplayTime();
                                Destroy(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.gameObject);

                                newModel = Instantiate(this.WallCrossPrefabs[Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].ModelId - (this.BuildingPrefabs.Length - 10)]) as Transform;
                                newModel.parent = GameObject.Find("Buildings").transform;
                                newModel.name = "building_" + Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].ID;
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building = newModel;

                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position = new Vector4(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.x, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.y, Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Position.z, 0);
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.GetComponent<AbstractBuilding>().Init(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId], true);
                                break;
                            // A mask of 0 is a wall with no wall neighbours. It is rebuilt from
                            // BuildingPrefabs and its w is not changed, unlike every case above.
                            default:
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.gameObject.GetComponent<AbstractBuilding>().DestroyInfoDisplayTime();
                                Destroy(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.gameObject);
                                newModel = Instantiate(this.BuildingPrefabs[Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].ModelId]) as Transform;
                                newModel.parent = GameObject.Find("Buildings").transform;
                                newModel.name = "building_" + Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].ID;
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building = newModel;
                                Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId].Building.GetComponent<AbstractBuilding>().Init(Building.SP.SectorBuildings[Sector.SP.SectorArrayData[x, z].BuildingId], true);
                                break;
                        }
                    }
                }

                // z advances after each tile, walls or not. The x advance and z reset below move
                // the scan on to the next column.
                z++;
            }

            z = 0;
            x++;
        }
    }

    /// <summary>
    /// Selects a building to place it. This is only used for more than one adjacent walls.
    /// </summary>
    /// <param name="building">The building object.</param>
    public void ChooseBuilding(AbstractBuilding building)
    {
        // Enters place mode unless globalPlace is active. SwitchPlaceMode ignores the change when
        // a non-none mode is already set, so adding more walls keeps the current mode.
        if (this.placeMode != PlaceMode.globalPlace)
        {
            this.SwitchPlaceMode(PlaceMode.place);
        }

        this.SelectBuilding(building);
    }

    /// <summary>
    /// Deactivates all the pins.
    /// </summary>
    public void DeactivatePins()
    {
        // The null check lets this run before any sector data is loaded. In that case only the
        // sector pins are hidden.
        if (Building.SP.SectorBuildings != null)
        {
            foreach (KeyValuePair<string, Building.BuildingData> building in Building.SP.SectorBuildings)
            {
                building.Value.Building.GetComponent<AbstractBuilding>().DeactivateNonProductivePin();
            }
        }

        // Hides every entry in SectorPins; it does not destroy them. UnsetMoveBuildingMode shows
        // them again with SetPinActive(true).
        this.SetPinActive(false);
    }

    /// <summary>
    /// Deletes the the building with the given id and creates the destroyed model.
    /// </summary>
    /// <param name="building">The building object.</param>
    public void DeleteBuilding(AbstractBuilding building)
    {
        // The rubble model comes from DestroyedPrefabs at the building's DestroyedModelId. The
        // building's own model is removed separately by Delete.
        Transform destroyedBuilding = Instantiate(this.DestroyedPrefabs[building.Data.DestroyedModelId]) as Transform;
        // The rubble is set half a tile past the building's x and z. It sits at ground height 0.
        destroyedBuilding.transform.position = new Vector3(building.Data.Position.x + 0.5f, 0, building.Data.Position.z + 0.5f);
        destroyedBuilding.name = "DestroyedBuilding_" + building.Data.ID;
        destroyedBuilding.GetComponent<DestroyedBuilding>().PlaySound();
        // The server request goes out before the local Delete and dictionary removal. The id is
        // read from building.Data, which is still reachable after Delete.
        NetworkFunctionsBuildings.SP.RemoveBuildingRequest(building.Data.ID);
        building.Delete();
        Building.SP.SectorBuildings.Remove(building.Data.ID);
    }

    /// <summary>
    /// Deletes the pin by the buildingID.
    /// </summary>
    /// <param name="buildingID">The building ID.</param>
    public void DeletePin(string buildingID)
    {
        // Only pins stored in buildPins (the non-resource pins from SetPin) are handled. Resource
        // pins live only in SectorPins and are not touched here.
        if (this.buildPins.ContainsKey(buildingID))
        {
            Destroy(this.buildPins[buildingID]);
            this.buildPins.Remove(buildingID);
        }
    }

    /// <summary>
    /// Deletes a row of walls and creates the destroyed model.
    /// </summary>
    /// <param name="building">The building object.</param>
    /// <param name="row">The row with walls.</param>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
    public void DeleteWallRow(AbstractBuilding building, List<string> row)
    {
        // First pass: spawns rubble for every wall while all entries are still in SectorBuildings.
        // The second pass removes them, so rubble can't be spawned afterwards.
        for (int rc = 0; rc < row.Count; rc++)
        {
            Transform destroyedBuilding = Instantiate(this.DestroyedPrefabs[Building.SP.SectorBuildings[row[rc]].Building.GetComponent<AbstractBuilding>().Data.DestroyedModelId]) as Transform;
            destroyedBuilding.transform.position = new Vector3(Building.SP.SectorBuildings[row[rc]].Building.GetComponent<AbstractBuilding>().Data.Position.x + 0.5f, 0, Building.SP.SectorBuildings[row[rc]].Building.GetComponent<AbstractBuilding>().Data.Position.z + 0.5f);
            destroyedBuilding.name = "DestroyedBuilding_" + Building.SP.SectorBuildings[row[rc]].Building.GetComponent<AbstractBuilding>().Data.ID;
        }

        // One remove request is sent for each wall of the row.
        for (int rc = 0; rc < row.Count; rc++)
        {
            // Each wall is sent by its id from the row list, in row order.
            NetworkFunctionsBuildings.SP.RemoveBuildingRequest(row[rc]);
            Building.SP.SectorBuildings[row[rc]].Building.GetComponent<AbstractBuilding>().Delete();
            // The dictionary key is read back through the entry's own Data.ID before Remove runs.
            // It is expected to equal row[rc].
            Building.SP.SectorBuildings.Remove(Building.SP.SectorBuildings[row[rc]].Building.GetComponent<AbstractBuilding>().Data.ID);
        }
    }

    /// <summary>
    /// Finishes the first worker job instantly.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
    public void FinishFirstWorkerJob()
    {
        // GetFirstBuilding returns string.Empty when no building is building or upgrading. In that
        // case nothing happens and no popup appears.
        string buildingId = this.GetFirstBuilding();
        if (!buildingId.Equals(string.Empty))
        {
            // The cost comes from the job's NextState end time through GetSkipCosts. WorkerCheck
            // computes the same cost for its popup.
            int costEndTimeCoins = this.GetSkipCosts(Building.SP.SectorBuildings[buildingId].NextState);
            if (Player.SP.CurrentPlayerData.Coins >= costEndTimeCoins)
            {
                // If a network request is already in progress, this does nothing, and no message
                // is shown.
                if (!NetworkController.SP.RequestInProgress)
                {
                    // Building and Upgrading each have their own instant-finish request. Any other
                    // non-Normal state sends nothing.
                    if (Building.SP.SectorBuildings[buildingId].State == Building.BuildingStates.Building)
                    {
                        NetworkFunctionsBuildings.SP.FinishBuildingInstant(buildingId);
                    }
                    else if (Building.SP.SectorBuildings[buildingId].State == Building.BuildingStates.Upgrading)
                    {
                        NetworkFunctionsBuildings.SP.FinishUpgradeInstant(buildingId);
                    }
                }
            }
            else
            {
                string messagesLines = Translation.SP.GetTranslation("ERROR_CODE_87");
                messagesLines = messagesLines.Replace("##Currency##", costEndTimeCoins + " " + Translation.SP.GetTranslation("COINS"));
                PopupManager.NewPopup(messagesLines, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
                SoundController.SP.PlaySound(SoundController.Clips.Error);
            }
        }
    }

    /// <summary>
    /// Gets all walls.
    /// </summary>
    /// <returns>The wall building ids.</returns>
    /// <param name="buildingId">The building id.</param>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
    public List<string> GetAllWallsInARow(string buildingId)
    {
        // Collects the wall row that contains the given building. It scans outward in four
        // directions from the building's tile: +x, -x, +z, then -z. Each scan stops at the first
        // free tile, unknown id or non-wall. The given id is appended last.
        List<string> walls = new List<string>();
        // Scans from the tile right after the building's x, up to the sector width. Position.x is
        // cast to int for the array index.
        for (int ix = (int)Building.SP.SectorBuildings[buildingId].Position.x + 1; ix < Sector.SP.CurrentSector.SizeWidth; ix++)
        {
            // Tiles that still carry the starting building's own id are passed over without
            // stopping the scan.
            if (Sector.SP.SectorArrayData[ix, (int)Building.SP.SectorBuildings[buildingId].Position.z].BuildingId != buildingId)
            {
                if (Sector.SP.SectorArrayData[ix, (int)Building.SP.SectorBuildings[buildingId].Position.z].SlotOccupied)
                {
                    if (Building.SP.SectorBuildings.ContainsKey(Sector.SP.SectorArrayData[ix, (int)Building.SP.SectorBuildings[buildingId].Position.z].BuildingId))
                    {
                        if (Building.SP.SectorBuildings[Sector.SP.SectorArrayData[ix, (int)Building.SP.SectorBuildings[buildingId].Position.z].BuildingId].Type == Building.BuildingTypes.wall)
                        {
                            walls.Add(Sector.SP.SectorArrayData[ix, (int)Building.SP.SectorBuildings[buildingId].Position.z].BuildingId);
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }

        // Same rules as the +x scan, walking down from x-1 to 0.
        for (int ix = (int)Building.SP.SectorBuildings[buildingId].Position.x - 1; ix > -1; ix--)
        {
            if (Sector.SP.SectorArrayData[ix, (int)Building.SP.SectorBuildings[buildingId].Position.z].BuildingId != buildingId)
            {
                if (Sector.SP.SectorArrayData[ix, (int)Building.SP.SectorBuildings[buildingId].Position.z].SlotOccupied)
                {
                    if (Building.SP.SectorBuildings.ContainsKey(Sector.SP.SectorArrayData[ix, (int)Building.SP.SectorBuildings[buildingId].Position.z].BuildingId))
                    {
                        if (Building.SP.SectorBuildings[Sector.SP.SectorArrayData[ix, (int)Building.SP.SectorBuildings[buildingId].Position.z].BuildingId].Type == Building.BuildingTypes.wall)
                        {
                            walls.Add(Sector.SP.SectorArrayData[ix, (int)Building.SP.SectorBuildings[buildingId].Position.z].BuildingId);
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }

        // Along z a wall corner also ends the scan, which the x scans do not check.
        for (int iz = (int)Building.SP.SectorBuildings[buildingId].Position.z + 1; iz < Sector.SP.CurrentSector.SizeHeight; iz++)
        {
            if (Sector.SP.SectorArrayData[(int)Building.SP.SectorBuildings[buildingId].Position.x, iz].BuildingId != buildingId)
            {
                if (Sector.SP.SectorArrayData[(int)Building.SP.SectorBuildings[buildingId].Position.x, iz].SlotOccupied)
                {
                    if (Building.SP.SectorBuildings.ContainsKey(Sector.SP.SectorArrayData[(int)Building.SP.SectorBuildings[buildingId].Position.x, iz].BuildingId))
                    {
                        if (Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)Building.SP.SectorBuildings[buildingId].Position.x, iz].BuildingId].Type == Building.BuildingTypes.wall)
                        {
                            // IsWallCorner is read from the neighbour's AbstractBuilding. A corner
                            // is neither added nor scanned past.
                            if (!Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)Building.SP.SectorBuildings[buildingId].Position.x, iz].BuildingId].Building.GetComponent<AbstractBuilding>().IsWallCorner)
                            {
                                walls.Add(Sector.SP.SectorArrayData[(int)Building.SP.SectorBuildings[buildingId].Position.x, iz].BuildingId);
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }

        // Same rules as the +z scan, walking down from z-1 to 0.
        for (int iz = (int)Building.SP.SectorBuildings[buildingId].Position.z - 1; iz > -1; iz--)
        {
            if (Sector.SP.SectorArrayData[(int)Building.SP.SectorBuildings[buildingId].Position.x, iz].BuildingId != buildingId)
            {
                if (Sector.SP.SectorArrayData[(int)Building.SP.SectorBuildings[buildingId].Position.x, iz].SlotOccupied)
                {
                    if (Building.SP.SectorBuildings.ContainsKey(Sector.SP.SectorArrayData[(int)Building.SP.SectorBuildings[buildingId].Position.x, iz].BuildingId))
                    {
                        if (Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)Building.SP.SectorBuildings[buildingId].Position.x, iz].BuildingId].Type == Building.BuildingTypes.wall)
                        {
                            if (!Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)Building.SP.SectorBuildings[buildingId].Position.x, iz].BuildingId].Building.GetComponent<AbstractBuilding>().IsWallCorner)
                            {
                                walls.Add(Sector.SP.SectorArrayData[(int)Building.SP.SectorBuildings[buildingId].Position.x, iz].BuildingId);
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }

        // The clicked building is included, so the list has at least one entry even when it has no
        // wall neighbours.
        walls.Add(buildingId);
        return walls;
    }

    /// <summary>
    /// Gets the current state of the sector interactions.
    /// </summary>
    /// <returns>The current sector interaction.</returns>
    public PlaceMode GetPlaceMode()
    {
        return this.placeMode;
    }

    /// <summary>
    /// Instantiates a new building or building site.
    /// </summary>
    /// <param name="buildingID">The building ID.</param>
    public void InstantiateBuilding(string buildingID)
    {
        // Skips the call when SectorBuildings has not been created yet.
        if (Building.SP.SectorBuildings != null && Building.SP.SectorBuildings[buildingID] != null)
        {
            // Removes any earlier non-resource pin for this id before the new model is made. This
            // keeps SetPin's buildPins.Add from meeting a duplicate key later.
            this.DeletePin(buildingID);

            // A building still in the Building state gets the building-site prefab, chosen by
            // BuildingSiteModelId and named "buildingSite_" plus the id. Every other state gets
            // the finished model from BuildingPrefabs.
            if (Building.SP.SectorBuildings[buildingID].State == Building.BuildingStates.Building)
            {
                Transform newModel = Instantiate(this.BuildingSitePrefabs[Building.SP.SectorBuildings[buildingID].BuildingSiteModelId]) as Transform;
                newModel.parent = GameObject.Find("Buildings").transform;
                newModel.name = "buildingSite_" + Building.SP.SectorBuildings[buildingID].ID;
                Building.SP.SectorBuildings[buildingID].Building = newModel;
                Building.SP.SectorBuildings[buildingID].Building.GetComponent<AbstractBuilding>().Init(Building.SP.SectorBuildings[buildingID], true);
            }
            else
            {
                // The finished model is indexed by ModelId. CheckWalls may later swap this model
                // for a corner, T-piece or cross.
                Transform newModel = Instantiate(this.BuildingPrefabs[Building.SP.SectorBuildings[buildingID].ModelId]) as Transform;
                newModel.parent = GameObject.Find("Buildings").transform;
                newModel.name = "building_" + Building.SP.SectorBuildings[buildingID].ID;
                Building.SP.SectorBuildings[buildingID].Building = newModel;
                // Buildings flagged with ShowNotification get a resource pin attached right away.
                if (Building.SP.SectorBuildings[buildingID].ShowNotification)
                {
                    this.SetPin(Building.SP.SectorBuildings[buildingID].ID, this.ResourcePin);
                }

                // The storage and main buildings are handed to BuildingOverviewWindow. If several
                // exist, the last one instantiated is kept.
                if (Building.SP.SectorBuildings[buildingID].Type == Building.BuildingTypes.storage)
                {
                    BuildingOverviewWindow.SP.Storage = newModel;
                }
                else if (Building.SP.SectorBuildings[buildingID].Type == Building.BuildingTypes.main)
                {
                    BuildingOverviewWindow.SP.Headquarter = newModel;
                }

                Building.SP.SectorBuildings[buildingID].Building.GetComponent<AbstractBuilding>().Init(Building.SP.SectorBuildings[buildingID], true);
            }
        }
    }

    /// <summary>
    /// Opens the payment popup when you do not have enough coins to purchase something.
    /// </summary>
    public void OpenPayment()
    {
        // Reached by name from the "OpenPayment" popup buttons in this class.
        PaymentWindow.SP.Init();
    }

    /// <summary>
    /// Places the selected building or buildings.
    /// </summary>
    /// <returns>True if a walls were placed, otherwise false.</returns>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
    public bool PlaceBuilding()
    {
        // Returns false when nothing is selected, so the caller can tell that nothing was placed.
        if (this.SelectedBuildings.Count > 0)
        {
            foreach (SelectedBuilding selectedBuilding in this.SelectedBuildings)
            {
                // One selected building that fails its check stops the whole placement. The
                // selection and mode stay as they are.
                if (!selectedBuilding.Building.PlaceCheck())
                {
                    return false;
                }
            }

            // globalPlace stays active. Any other mode goes back to none before the buildings are
            // committed.
            if (this.placeMode != PlaceMode.globalPlace)
            {
                this.SwitchPlaceMode(PlaceMode.none);
            }

            ParameterCollection parameters = null;
            int counter = 0;
            bool parameterFlag = false;
            // parameterFlag is true only for more than one building. It is passed with every entry
            // so the form can be built for many buildings.
            if (this.SelectedBuildings.Count > 1)
            {
                parameterFlag = true;
            }

            // Only the first selected building is compared with its original position. After a
            // drag, Move puts the grabbed building at index 0, and the others moved by the same
            // amount.
            if (this.SelectedBuildings[0].Building.Data.Position.x != this.SelectedBuildings[0].Building.OriginalPosition.x || this.SelectedBuildings[0].Building.Data.Position.z != this.SelectedBuildings[0].Building.OriginalPosition.z)
            {
                while (this.SelectedBuildings.Count > 0)
                {
                    // Each call adds one building to the same parameter collection, indexed by
                    // counter 0, 1, 2 and so on. The result is one request for the whole group
                    // instead of one request per building.
                    parameters = NetworkFunctionsBuildings.SP.GetMoveManyBuildingsForm(
                        this.SelectedBuildings[0].Building.Data.ID,
                        this.SelectedBuildings[0].Building.Data.Position.x,
                        this.SelectedBuildings[0].Building.Data.Position.z,
                        this.SelectedBuildings[0].Building.Data.Position.w,
                        counter,
                        parameterFlag,
                        parameters);

                    // Place commits the move locally. DeselectBuilding then drops the entry so the
                    // next one moves to index 0.
                    this.SelectedBuildings[0].Building.Place();
                    this.DeselectBuilding(this.SelectedBuildings[0].Building);
                    counter++;
                }

                // The combined request is sent once, after all buildings are placed.
                NetworkFunctionsBuildings.SP.MoveManyBuildingsRequest(parameters);
            }
            else
            {
                // Nothing moved, so each building is cancelled and deselected and no request is
                // sent.
                while (this.SelectedBuildings.Count > 0)
                {
                    this.SelectedBuildings[0].Building.Cancel();
                    this.DeselectBuilding(this.SelectedBuildings[0].Building);
                }
            }

            // Returns true whether or not the buildings moved, because in both cases the selection
            // was resolved.
            return true;
        }

        return false;
    }

    /// <summary>
    /// Places a new building on the current grid.
    /// </summary>
    /// <param name="itemData">The data of the building from the new building.</param>
    /// <param name="placement">The position of the building.</param>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
    public void PlaceBuildingFromShop(Shop.ShopBuildingData itemData, bool buyWithCoins, Vector2 placement = default(Vector2))
    {
        // The coin flag is stored before the mode check, so it is updated even when no preview is
        // created.
        this.buyWithCoins = buyWithCoins;
        // A new preview is created only from mode none. If another placement or move is active,
        // the call does nothing.
        if (this.placeMode == PlaceMode.none)
        {
            // Keeps the shop data for PurchaseBuilding, CheckForNextWallPlacement and
            // PlaceNextWall, which all read lastItemData later.
            this.lastItemData = itemData;
            Building.BuildingData buildingData = new Building.BuildingData();
            // The preview starts with an empty id and size width × 1 × height from the shop entry.
            buildingData.ID = string.Empty;
            buildingData.Size = new Vector3(
                Shop.SP.ShopBuildingEntries[itemData.Id].Width,
                1,
                Shop.SP.ShopBuildingEntries[itemData.Id].Height);
            // Type and model id come from the shop item. Only AttackRange is copied into the new
            // DefenseData.
            buildingData.Type = (Building.BuildingTypes)itemData.Type;
            buildingData.ModelId = itemData.Model;
            buildingData.Position = new Vector4(0, 0, 0, 0);
            Building.DefenseData defense = new Building.DefenseData();
            defense.AttackRange = Shop.SP.ShopBuildingEntries[itemData.Id].Defense.AttackRange;
            buildingData.Defense = defense;

            Player.PlayerData playerData = Player.SP.CurrentPlayerData;
            // During the tutorial, tutorial steps 7 and 21 are advanced when a shop placement
            // starts.
            if (playerData.Tutorial.IsTutorial)
            {
                if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 7 ||
                Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 21)
                {
                    TutorialController.SP.ChangeTutorialStep();
                }
            }

            Transform building;
            // The preview model is created from BuildingPrefabs with the plain name "Building". It
            // is not parented under the "Buildings" root.
            building = Instantiate(this.BuildingPrefabs[buildingData.ModelId]) as Transform;
            building.name = "Building";

            // A placement of exactly (0,0) equals default(Vector2). It is treated as "no placement
            // given", and the search below runs instead.
            if (placement != new Vector2())
            {
                buildingData.Position = new Vector4(placement.x, 0, placement.y, 0);
            }
            else
            {
                // posResult stays at x = -1 until a free spot is found. That value is what the
                // test after the loop relies on.
                Vector4 posResult = new Vector4(-1, 0, -1, 0);
                bool footprintFree = true;
                Dictionary<Vector3, bool> checkPos = new Dictionary<Vector3, bool>();
                // The search starts from grid (25,25). checkPos maps each candidate to true once
                // it has been handled. The start entry is false, so it can still be tested as a
                // candidate later. Vector2 converts to Vector3 with z = 0, so Vector2 lookups find
                // these keys.
                checkPos.Add(new Vector3(25, 25, 0), false);
                List<Vector3> posToCheck = new List<Vector3>();
                posToCheck.Add(new Vector3(25, 25, 0));
                bool findPosToCheck = true;

                while (findPosToCheck)
                {
                    // The search stops once checkPos holds 2500 entries (25 * 100). It then falls
                    // back to a camera raycast or (25,25).
                    if (checkPos.Count < 25 * 100)
                    {
                        Vector2 posToProof = new Vector2();
                        posToProof.x = 0;
                        posToProof.y = 0;
                        // The eight neighbours of the queue head are tried in order: the four
                        // straight ones first, then the four diagonals. This makes the search a
                        // breadth-first spread outward from the start.
                        for (int iCount = 0; iCount < 8; iCount++)
                        {
                            switch (iCount)
                            {
                                case 0:
                                    posToProof.x = posToCheck[0].x + 1;
                                    posToProof.y = posToCheck[0].y;
                                    break;
                                case 1:
                                    posToProof.x = posToCheck[0].x;
                                    posToProof.y = posToCheck[0].y + 1;
                                    break;
                                case 2:
                                    posToProof.x = posToCheck[0].x - 1;
                                    posToProof.y = posToCheck[0].y;
                                    break;
                                case 3:
                                    posToProof.x = posToCheck[0].x;
                                    posToProof.y = posToCheck[0].y - 1;
                                    break;
                                case 4:
                                    posToProof.x = posToCheck[0].x + 1;
                                    posToProof.y = posToCheck[0].y + 1;
                                    break;
                                case 5:
                                    posToProof.x = posToCheck[0].x + 1;
                                    posToProof.y = posToCheck[0].y - 1;
                                    break;
                                case 6:
                                    posToProof.x = posToCheck[0].x - 1;
                                    posToProof.y = posToCheck[0].y + 1;
                                    break;
                                case 7:
                                    posToProof.x = posToCheck[0].x - 1;
                                    posToProof.y = posToCheck[0].y - 1;
                                    break;
                                default:
                                    break;
                            }

                            // A candidate is tested only if it was never seen, or was seen and
                            // still marked false, which only the start tile can be.
                            if ((checkPos.ContainsKey(posToProof) && checkPos[posToProof] == false) || !checkPos.ContainsKey(posToProof))
                            {
                                // Tiles outside the sector are dropped without being recorded, so
                                // they are never queued.
                                if (posToProof.x < Sector.SP.CurrentSector.SizeWidth && posToProof.x > -1 && posToProof.y < Sector.SP.CurrentSector.SizeHeight && posToProof.y > -1)
                                {
                                    // Occupied candidates still go into checkPos and the queue
                                    // (below). The search can pass through buildings to reach free
                                    // ground beyond them.
                                    if (!Sector.SP.SectorArrayData[(int)posToProof.x, (int)posToProof.y].SlotOccupied)
                                    {
                                        footprintFree = true;
                                        // The footprint test covers the building plus a one-tile
                                        // margin. For example, a 2×2 building at (10,10) checks x
                                        // and z from 9 to 12, which is 16 tiles. Each tile must be
                                        // free and lie strictly between 1 and the sector size
                                        // minus 2 on both axes.
                                        for (int ix = (int)posToProof.x - 1; ix < (int)posToProof.x + (Shop.SP.ShopBuildingEntries[itemData.Id].Width + 1); ix++)
                                        {
                                            for (int iz = (int)posToProof.y - 1; iz < (int)posToProof.y + (Shop.SP.ShopBuildingEntries[itemData.Id].Height + 1); iz++)
                                            {
                                                if (footprintFree)
                                                {
                                                    // Any margin tile in the outer two rows or columns
                                                    // of the sector fails the test, the same as an
                                                    // occupied tile.
                                                    if (ix > 1 &&
                                                        iz > 1 &&
                                                        ix < Sector.SP.CurrentSector.SizeWidth - 2 &&
                                                        iz < Sector.SP.CurrentSector.SizeHeight - 2 &&
                                                        !Sector.SP.SectorArrayData[ix, iz].SlotOccupied)
                                                    {
                                                        // Once footprintFree turns false, the remaining
                                                        // iterations do nothing, so the first blocked tile
                                                        // decides the result.
                                                        continue;
                                                    }

                                                    footprintFree = false;
                                                }
                                            }
                                        }

                                        // The first candidate that passes ends the search.
                                        // posResult takes the integer x and z of that tile.
                                        if (footprintFree)
                                        {
                                            posResult = new Vector4((int)posToProof.x, 0, (int)posToProof.y, 0);
                                            findPosToCheck = false;
                                        }
                                        else if (checkPos.ContainsKey(posToProof))
                                        {
                                            // A failed candidate is marked as handled. A new one
                                            // is also queued so its own neighbours get tried.
                                            checkPos[posToProof] = true;
                                        }
                                        else
                                        {
                                            checkPos.Add(posToProof, true);
                                            posToCheck.Add(posToProof);
                                        }
                                    }
                                    else if (checkPos.ContainsKey(posToProof))
                                    {
                                        // Same bookkeeping for an occupied tile: it is marked
                                        // handled and queued if new.
                                        checkPos[posToProof] = true;
                                    }
                                    else
                                    {
                                        checkPos.Add(posToProof, true);
                                        posToCheck.Add(posToProof);
                                    }
                                }
                            }
                        }

                        // Drops the expanded head, so the next loop pass expands the following
                        // queued tile.
                        posToCheck.RemoveAt(0);
                    }
                    else
                    {
                        findPosToCheck = false;
                    }
                }

                // When a spot was found, the camera is centred on the middle of the footprint. For
                // example, a 2×2 building at (10,10) centres on (11, 0, 11).
                if (posResult.x > -1)
                {
                    buildingData.Position = posResult;
                    CameraController.Instance.CenterCamera(new Vector3(buildingData.Position.x + (buildingData.Size.x / 2), 0, buildingData.Position.z + (buildingData.Size.z / 2)), .1f);
                }
                else
                {
                    // No spot was found, so the preview goes to the floor point under the camera's
                    // forward ray, rounded to whole tiles. The camera is not moved, because it
                    // already looks there.
                    int layerMask = 1 << LayerMask.NameToLayer("Floor");
                    RaycastHit hit;
                    if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit, Mathf.Infinity, layerMask))
                    {
                        buildingData.Position = new Vector4(Mathf.Round(hit.point.x), 0, Mathf.Round(hit.point.z), 0);
                    }
                    else
                    {
                        // Last fallback when the ray hits no floor: the preview goes to (25,25)
                        // and the camera is centred on it.
                        buildingData.Position = new Vector4(25, 0, 25, 0);
                        CameraController.Instance.CenterCamera(new Vector3(buildingData.Position.x + (buildingData.Size.x / 2), 0, buildingData.Position.z + (buildingData.Size.z / 2)), .1f);
                    }
                }
            }

            // Switches to purchase mode before selecting. SwitchPlaceMode hooks up Move, shows the
            // grid and hides the pins.
            this.SwitchPlaceMode(PlaceMode.purchase);
            AbstractBuilding buildingComponent = building.GetComponent<AbstractBuilding>();
            // The preview is initialised with false as the second argument. Existing buildings are
            // initialised with true elsewhere in this class.
            buildingComponent.Init(buildingData, false);
            this.SelectBuilding(buildingComponent);
            buildingComponent.SelectInShop();
            string buildingName = Shop.SP.ShopBuildingEntries[itemData.Id].Name;
            // Wall names carry a running count, because several walls can be bought in one chain.
            if (Shop.SP.ShopBuildingEntries[itemData.Id].Type == (int)Building.BuildingTypes.wall)
            {
                // For example, CurrentAmount 3, buildingCounter 1 and MaxAmount 10 give "Name
                // (4/10)". The counter then goes up to 2 for the next wall. CancelBuilding resets
                // the counter.
                buildingName = Shop.SP.ShopBuildingEntries[itemData.Id].Name + " (" + (Shop.SP.ShopBuildingEntries[itemData.Id].CurrentAmount + this.buildingCounter) + "/" + Shop.SP.ShopBuildingEntries[itemData.Id].MaxAmount + ")";
                this.buildingCounter++;
            }

            // The HUD gets place mode 2, the preview transform, the name and the building type.
            // The preview's indicator is then set from its current PlaceCheck result.
            BuildMenuHUD.SP.SetPlaceMode(2, buildingComponent.transform, buildingName, (Building.BuildingTypes)Shop.SP.ShopBuildingEntries[itemData.Id].Type);
            buildingComponent.SetPlaceIndicator(buildingComponent.PlaceCheck());
        }
    }

    /// <summary>
    /// Places the next wall from a chain of walls.
    /// </summary>
    /// <param name="coins">Indicates the purchase wall is bought with coins or not.</param>
    public void PlaceNextWall(bool coins)
    {
        // Switches back to the in-game menu first. This matters when the call comes from the
        // buy-resource flow.
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
        Vector2 returnValue = new Vector2(-1, -1);
        // lastPlacementPosition is set by PurchaseBuilding only after a wall purchase. Otherwise
        // it holds (-1,-1).
        Vector2 callerPosition = this.lastPlacementPosition;
        // CheckNeighbours is called with returnBlocked false, so this list holds the free
        // orthogonal tiles around the last wall. It is null when all are taken.
        List<Vector2> freeNeighbours = this.CheckNeighbours(callerPosition, false, 1);

        if (freeNeighbours != null)
        {
            // returnValue starts at (-1,-1), so this block always runs on entry.
            if (returnValue.x < 0 || returnValue.y < 0)
            {
                foreach (Vector2 tile in freeNeighbours)
                {
                    // Looks for a free tile whose opposite tile is not free, so the chain keeps
                    // going in a straight line. For example, with the last wall at (10,10) and
                    // (9,10) taken, tile (11,10) has opposite (9,10). (11,10) is picked.
                    Vector2 oppositeTile = callerPosition - (tile - callerPosition);
                    if (!freeNeighbours.Exists(obj => obj == oppositeTile))
                    {
                        returnValue = tile;
                        break;
                    }
                }
            }

            // If every free neighbour also has a free opposite, the first one is taken.
            // CheckNeighbours lists them in the order x+1, y+1, x-1, y-1.
            if (returnValue.x < 0 || returnValue.y < 0)
            {
                returnValue = freeNeighbours[0];
            }

            // Starts the next preview at the chosen tile with the stored shop data. If no
            // neighbour is free, nothing is placed.
            this.PlaceBuildingFromShop(this.lastItemData, coins, returnValue);
        }
    }

    /// <summary>
    /// Purchases the placed building.
    /// </summary>
    /// <returns>True if the building was purchased, otherwise false.</returns>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
    public bool PurchaseBuilding()
    {
        // Only the first selected building is bought. Shop purchases select a single preview.
        if (this.SelectedBuildings.Count > 0)
        {
            SelectedBuilding selectedBuilding = this.SelectedBuildings[0];
            // A failed placement check or a pending network request returns false with no popup.
            if (selectedBuilding.Building.PlaceCheck() && !NetworkController.SP.RequestInProgress)
            {
                // The resource check runs even when buying with coins. Its PopUpInfo is still
                // needed by the popups further down.
                ResourceCheck.ResourceCheckData resource = ResourceCheck.SP.CheckResources(this.lastItemData.PriceCoins, this.lastItemData.Resources);
                // Buying with coins skips the resource result. The amount and worker checks still
                // apply.
                if (!resource.ResourceCheckFailed || this.buyWithCoins)
                {
                    // At or above MaxAmount the purchase is skipped, and the ERROR_CODE_18 popup
                    // below is shown.
                    if (this.lastItemData.CurrentAmount < this.lastItemData.MaxAmount)
                    {
                        // WorkerCheck shows the skip-worker-job popup itself when workers are
                        // short. This branch only records NextAction.
                        if (this.WorkerCheck((int)this.lastItemData.RequiredWorkers))
                        {
                            CameraController.Instance.ResetMousePosition();
                            // The mode goes to none here, unlike other callers that keep
                            // globalPlace.
                            this.SwitchPlaceMode(PlaceMode.none);
                            // For walls, the effects of leaving place mode are undone: pins are
                            // hidden again and the grid and landing place are shown. This keeps
                            // the view ready for the next wall. These lines must stay after
                            // SwitchPlaceMode(none).
                            if (selectedBuilding.Building.Data.Type == Building.BuildingTypes.wall)
                            {
                                this.DeactivatePins();
                                PlaceGrid.SetActive(true);
                                FightingCharacterController.SP.UnitLandingPlace.SetActive(true);
                                FightingCharacterController.SP.UnitLandingPlaceFont.SetActive(true);
                            }

                            // The preview is deselected before the request so the selection list
                            // is empty when the next wall is chosen.
                            this.DeselectBuilding(selectedBuilding.Building);

                            // A purchase that gets this far clears any earlier waiting-for-workers
                            // state.
                            this.NextAction = WorkerActionStates.none;
                            // The request sends x, z and the integer w of the preview position
                            // along with the coin flag. The preview's own id is empty and is not
                            // sent.
                            NetworkFunctionsShop.SP.BuyBuildingRequest(this.lastItemData.Id, selectedBuilding.Building.Data.Position.x, selectedBuilding.Building.Data.Position.z, (int)selectedBuilding.Building.Data.Position.w, this.buyWithCoins);
                            // The local count is raised at once, so the MaxAmount check counts
                            // this purchase on the next wall in the chain.
                            this.lastItemData.CurrentAmount++;

                            // The effect point is the middle of the footprint at height 2. For
                            // example, a 2×2 building at (10,10) gives (11, 2, 11).
                            this.effectPosition = new Vector3(
                                selectedBuilding.Building.Data.Position.x + (selectedBuilding.Building.Data.Size.x / 2),
                                2,
                                selectedBuilding.Building.Data.Position.z + (selectedBuilding.Building.Data.Size.z / 2));

                            // Queues one effect per resource type that has a cost. Update then
                            // shows them one by one.
                            this.StartPlaceEffect(this.lastItemData.Resources);

                            // Only walls store a position for PlaceNextWall to continue from. Any
                            // other building clears the chain.
                            if (selectedBuilding.Building.Data.Type == Building.BuildingTypes.wall)
                            {
                                this.lastPlacementPosition = new Vector2(selectedBuilding.Building.Data.Position.x, selectedBuilding.Building.Data.Position.z);
                            }
                            else
                            {
                                this.lastPlacementPosition = new Vector2(-1, -1);
                            }

                            // Remove runs last, after its data has been read for the request, the
                            // effect and the chain position.
                            selectedBuilding.Building.Remove();
                            return true;
                        }
                        else
                        {
                            // Marks that a building action is waiting for workers. NextAction is
                            // cleared by the next successful purchase.
                            this.NextAction = WorkerActionStates.Building;
                            return false;
                        }
                    }
                }

                // Reached when resources fell short without coin buying, or when the maximum
                // amount was reached.
                if (this.lastItemData.CurrentAmount < this.lastItemData.MaxAmount)
                {
                    // A coin shortage, shown as the (RessourceTyp)(-1) entry, leads to the payment
                    // window. Other shortages open the buy-resource popup.
                    if (resource.PopUpInfo.ContainsKey((GameResources.RessourceTyp)(-1)))
                    {
                        string messagesLines = Translation.SP.GetTranslation("ERROR_CODE_87");
                        messagesLines = messagesLines.Replace(
                            "##Currency##",
                            resource.PopUpInfo[(GameResources.RessourceTyp)(-1)] + " " + Translation.SP.GetTranslation("COINS"));

                        PopupManager.NewPopup(
                            messagesLines,
                            Translation.SP.GetTranslation("WARNING"),
                            new PopupManager.PopupButton(
                                Translation.SP.GetTranslation("BUTTON_OK"),
                                this,
                                "OpenPayment"));
                        SoundController.SP.PlaySound(SoundController.Clips.Error);
                    }
                    else
                    {
                        // Records the shop entry and menu to return to before the resource popup
                        // opens.
                        ShopWindow.SP.SetNeededBuilding(this.lastItemData.Id, 0, (int)this.lastItemData.Category);
                        ShopWindow.SP.SetLinkedMenustate(MenuController.MenuStates.shop);

                        // Passes PriceResourcesLocked with the buyBuilding action.
                        // CheckForNextWallPlacement uses NextWallPrice instead.
                        BuyResourcePopUp.SP.Init(
                            resource.PopUpInfo,
                            this.lastItemData.PriceResourcesLocked,
                            BuyResourcePopUp.ActionStates.buyBuilding);
                        MenuController.SP.SwitchMenuState(MenuController.MenuStates.buyResource);
                    }
                }
                else
                {
                    // ERROR_CODE_18 is shown when the item is already at MaxAmount.
                    PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_18"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
                    SoundController.SP.PlaySound(SoundController.Clips.Error);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Reset wall placement.
    /// </summary>
    public void ResetWallPlacement()
    {
        // Only takes effect from mode none. If another mode is active, SwitchPlaceMode ignores it.
        this.SwitchPlaceMode(PlaceMode.purchase);
        BuildMenuHUD.SP.ClosePlaceMode();
        // CancelInteraction switches to none unless globalPlace is active, and cancels and
        // deselects everything.
        this.CancelInteraction();
        // Clears the chain position so PlaceNextWall has nothing to continue from.
        this.lastPlacementPosition = new Vector2(-1, -1);
    }

    /// <summary>
    /// Selects the wall row.
    /// </summary>
    /// <param name="clickedBuilding">The clicked building id.</param>
    /// <param name="walls">The walls of the row where the building is selected in.</param>
    public void SelectWallRow(string clickedBuilding, List<string> walls)
    {
        // The list is cleared directly, so earlier entries do not go through DeselectBuilding.
        // Their layers are not reset here.
        this.SelectedBuildings.Clear();
        for (int rc = 0; rc < walls.Count; rc++)
        {
            SelectedBuilding addBuilding = new SelectedBuilding();
            // Offset is the clicked wall's position minus this wall's position, so the clicked
            // wall gets offset 0. For example, clicked at x=10 and a wall at x=8 gives offset +2.
            // SelectedBuilding.Translate later puts that wall at target - 2.
            addBuilding.Offset = new Vector3(Building.SP.SectorBuildings[clickedBuilding].Building.position.x - Building.SP.SectorBuildings[walls[rc]].Building.position.x, 0, Building.SP.SectorBuildings[clickedBuilding].Building.position.z - Building.SP.SectorBuildings[walls[rc]].Building.position.z);
            addBuilding.Building = Building.SP.SectorBuildings[walls[rc]].Building.GetComponent<AbstractBuilding>();
            // Each wall is selected with false and shown as placeable, then given the Upgrade
            // material.
            Building.SP.SectorBuildings[walls[rc]].Building.GetComponent<AbstractBuilding>().Select(false);
            Building.SP.SectorBuildings[walls[rc]].Building.GetComponent<AbstractBuilding>().SetPlaceIndicator(true);
            this.SelectedBuildings.Add(addBuilding);
            Building.SP.SectorBuildings[walls[rc]].Building.GetComponent<AbstractBuilding>().ChangeMaterial(AbstractBuilding.MaterialType.Upgrade);
        }

        // Applies the Upgrade material again to the same ids, after all walls are selected.
        this.SetSelectedMaterialColor(walls);
    }

    /// <summary>
    /// Sets the material shader for deselected buildings.
    /// </summary>
    /// <param name="id">The id.</param>
    public void SetDeselectedMaterialColor(List<string> id)
    {
        for (int rc = 0; rc < id.Count; rc++)
        {
            // Ids missing from SectorBuildings are skipped. SetSelectedMaterialColor has no such
            // check.
            if (Building.SP.SectorBuildings.ContainsKey(id[rc]))
            {
                Building.SP.SectorBuildings[id[rc]].Building.GetComponent<AbstractBuilding>().ChangeMaterial(AbstractBuilding.MaterialType.Standard);
            }
        }
    }

    /// <summary>
    /// Sets all the friend pins over the buildings.
    /// </summary>
    public void SetFriendPins()
    {
        // Only pins whose building exists in the current sector are created.
        foreach (KeyValuePair<int, Friends.PinData> pinData in Friends.SP.FriendPins)
        {
            if (Building.SP.SectorBuildings.ContainsKey(pinData.Value.BuildingId))
            {
                GameObject pin = Instantiate(this.FriendPin) as GameObject;
                pin.name = "FriendPin_" + pinData.Value.Id;
                pin.transform.parent = Building.SP.SectorBuildings[pinData.Value.BuildingId].Building;
                pin.GetComponent<FriendPin>().Init(pinData.Value.Id);
                // Places the pin over the middle of the footprint. Its height is the building's
                // PinHeight minus 7.
                pin.transform.localPosition = new Vector3(
                    Building.SP.SectorBuildings[pinData.Value.BuildingId].Size.x / 2,
                    Building.SP.SectorBuildings[pinData.Value.BuildingId].Building.GetComponent<AbstractBuilding>().PinHeight - 7,
                    Building.SP.SectorBuildings[pinData.Value.BuildingId].Size.z / 2);
                Building.SP.SectorBuildings[pinData.Value.BuildingId].Building.GetComponent<AbstractBuilding>().FriendPins.Add(pin);
                // All pins for a building are kept in its FriendPins list. Only the first one
                // stays visible.
                if (Building.SP.SectorBuildings[pinData.Value.BuildingId].Building.GetComponent<AbstractBuilding>().FriendPins.Count > 1)
                {
                    pin.SetActive(false);
                }

                // The pins are also tracked in SectorFriendPins, which UpdateAllBuildings clears
                // before a friend visit.
                this.SectorFriendPins.Add(pin);
            }
        }
    }

    /// <summary>
    /// Sets all the pins from the buildings indicating if the building is not productive.
    /// </summary>
    public void SetNonProductivePins()
    {
        if (Building.SP.SectorBuildings != null)
        {
            // Each building decides for itself whether its non-productive pin shows.
            foreach (KeyValuePair<string, Building.BuildingData> building in Building.SP.SectorBuildings)
            {
                building.Value.Building.GetComponent<AbstractBuilding>().ActivateNonProductivePin();
            }
        }
    }

    /// <summary>
    /// Sets the normal shader material for all the buildings in the current sector.
    /// </summary>
    public void SetNormalShader()
    {
        // Reverses SetPlacementShader: underground is set to true and the standard material is
        // used for every building.
        foreach (KeyValuePair<string, Building.BuildingData> building in Building.SP.SectorBuildings)
        {
            building.Value.Building.GetComponent<AbstractBuilding>().ChangeUnderground(true);
            building.Value.Building.GetComponent<AbstractBuilding>().ChangeMaterial(AbstractBuilding.MaterialType.Standard);
        }
    }

    /// <summary>
    /// Sets the pin indicating storage overload.
    /// </summary>
    /// <param name="buildingID">The building ID.</param>
    /// <param name="pinModell">The pin modell from the building.</param>
    public void SetPin(string buildingID, GameObject pinModell)
    {
        // In globalPlace mode no pin is created at all.
        if (this.placeMode != PlaceMode.globalPlace)
        {
            // Finds the last SectorPins entry that is null (Unity treats destroyed objects as
            // null) or that belongs to this building. At most one such entry is removed per call.
            int priorPin = -1;
            for (int spc = 0; spc < this.SectorPins.Count; spc++)
            {
                if (this.SectorPins[spc] == null)
                {
                    priorPin = spc;
                }
                else if (this.SectorPins[spc].GetComponent<ResourcePin>().GetId() == buildingID)
                {
                    priorPin = spc;
                }
            }

            // A still-live match is destroyed before its list slot is removed, so a building ends
            // up with one resource pin.
            if (priorPin > -1)
            {
                if (this.SectorPins[priorPin] != null)
                {
                    Destroy(this.SectorPins[priorPin]);
                }

                this.SectorPins.RemoveAt(priorPin);
            }

            // The pin is named "BuildingPin_" plus the id and parented to the building's model, so
            // it moves with the model.
            GameObject pin = Instantiate(pinModell) as GameObject;
            pin.name = "BuildingPin_" + Building.SP.SectorBuildings[buildingID].ID;
            pin.transform.parent = Building.SP.SectorBuildings[buildingID].Building;

            // A building without AbstractBuilding gets no pin. The new object is destroyed again
            // below.
            if (Building.SP.SectorBuildings[buildingID].Building.GetComponent<AbstractBuilding>() != null)
            {
                // A resource pin gets its building id and sits above the middle of the footprint
                // at PinHeight minus 6.5.
                if (pin.GetComponent<ResourcePin>() != null)
                {
                    pin.GetComponent<ResourcePin>().Init(Building.SP.SectorBuildings[buildingID].ID);
                    pin.transform.localPosition = new Vector3(
                        Building.SP.SectorBuildings[buildingID].Size.x / 2,
                        Building.SP.SectorBuildings[buildingID].Building.GetComponent<AbstractBuilding>().PinHeight - 6.5f,
                        Building.SP.SectorBuildings[buildingID].Size.z / 2);
                }
                else
                {
                    // Any other pin is stored in buildPins by building id, at a fixed local
                    // offset. Dictionary.Add throws on a duplicate id, so the previous pin must
                    // first be removed through DeletePin, as InstantiateBuilding does.
                    this.buildPins.Add(buildingID, pin);
                    pin.transform.localPosition = new Vector3(2.4f, 0.6f, -2f);
                }

                this.SectorPins.Add(pin);
            }
            else
            {
                // Removes the pin made above when the building has no AbstractBuilding.
                Destroy(pin);
            }
        }
    }

    /// <summary>
    /// Sets the pins active or disables them.
    /// </summary>
    /// <param name="active">True for activation, false for disabling, otherwise false.</param>
    public void SetPinActive(bool active)
    {
        for (int spi = 0; spi < this.SectorPins.Count; spi++)
        {
            // Skips destroyed entries, which Unity reports as null. The entries stay in the list
            // until SetPin clears them.
            if (this.SectorPins[spi] != null)
            {
                this.SectorPins[spi].SetActive(active);
            }
        }
    }

    /// <summary>
    /// Sets the place indicator for the selected buildings if they can be build or not at the current position.
    /// </summary>
    /// <param name="indicator">True for placing, false for not placing.</param>
    public void SetPlaceIndicator(bool indicator)
    {
        // Can only turn placeState from true to false. Move sets it to true before each round of
        // translations, so one false reported in a round decides the indicator for every selected
        // building.
        if (this.placeState)
        {
            this.placeState = indicator;
        }
    }

    /// <summary>
    /// Sets all the buildings to standard material, highlighting the currently selected building.
    /// </summary>
    /// <param name="buildingid">The selected building ID.</param>
    public void SetPlacementShader(string buildingid)
    {
        foreach (KeyValuePair<string, Building.BuildingData> building in Building.SP.SectorBuildings)
        {
            building.Value.Building.GetComponent<AbstractBuilding>().ChangeUnderground(false);
            // Every building gets the BuildMode material except the one whose ID equals
            // buildingid, which keeps the standard material. Underground is set to false for all.
            building.Value.Building.GetComponent<AbstractBuilding>().ChangeMaterial(building.Value.ID.Equals(buildingid) ? AbstractBuilding.MaterialType.Standard : AbstractBuilding.MaterialType.BuildMode);
        }
    }

    /// <summary>
    /// Sets seleced material color for the specified buildings.
    /// </summary>
    /// <param name="id">The ids from the buildings.</param>
    public void SetSelectedMaterialColor(List<string> id)
    {
        for (int rc = 0; rc < id.Count; rc++)
        {
            // Every id must be a key of SectorBuildings, because no check is made here.
            Building.SP.SectorBuildings[id[rc]].Building.GetComponent<AbstractBuilding>().ChangeMaterial(AbstractBuilding.MaterialType.Upgrade);
        }
    }

    /// <summary>
    /// Sets the upgrade pins.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
    public void SetUpgradePins()
    {
        if (Building.SP.SectorBuildings != null)
        {
            foreach (KeyValuePair<string, Building.BuildingData> building in Building.SP.SectorBuildings)
            {
                // An upgrade pin is set only for buildings in Normal state whose UpgradeLevel is
                // from 1 up to the player's level. For example, UpgradeLevel 4 at player level 5
                // qualifies, and UpgradeLevel 0 never does.
                if (building.Value.State == Building.BuildingStates.Normal && building.Value.UpgradeLevel > 0 && building.Value.UpgradeLevel <= Player.SP.CurrentPlayerData.PlayerLevel.Level)
                {
                    building.Value.Building.GetComponent<AbstractBuilding>().SetUpgradePinState();
                }

                // Non-productive pins are turned off for every building, whatever happened with
                // the upgrade pin.
                building.Value.Building.GetComponent<AbstractBuilding>().DeactivateNonProductivePin();
            }
        }
    }

    /// <summary>
    /// Starts the level up animation on a building.
    /// </summary>
    /// <param name="id">The building id which will level up.</param>
    public void StartLevelUpAni(string id)
    {
        GameObject animation = Instantiate(this.LevelUpAni) as GameObject;
        animation.name = "LevelUp_" + id;
        // The animation is placed at the middle of the building's footprint at ground level.
        animation.transform.localPosition = new Vector3(
            Building.SP.SectorBuildings[id].Position.x + (Building.SP.SectorBuildings[id].Size.x / 2),
            0,
            Building.SP.SectorBuildings[id].Position.z + (Building.SP.SectorBuildings[id].Size.z / 2));
        SoundController.SP.PlaySound(8);
    }

    /// <summary>
    /// Starts the place effect.
    /// </summary>
    /// <param name="resources">The resource costs of the building.</param>
    public void StartPlaceEffect(GameResources.Resources resources)
    {
        // Builds a new queue for each purchase, which replaces any effects still waiting.
        this.resourceCosts = new List<ResourceCheck.ResourceCostsData>();

        ResourceCheck.ResourceCostsData data;
        data = new ResourceCheck.ResourceCostsData();

        // The resources are checked in a fixed order, from hydrogen to gas. Each one with a
        // positive amount adds one effect, in that order.
        if (resources.Hydrogen > 0)
        {
            data.Amount = resources.Hydrogen;
            data.Resource = GameResources.RessourceTyp.hydrogen;
            this.resourceCosts.Add(data);
        }

        if (resources.Oil > 0)
        {
            data.Amount = resources.Oil;
            data.Resource = GameResources.RessourceTyp.oil;
            this.resourceCosts.Add(data);
        }

        if (resources.Mineral > 0)
        {
            data.Amount = resources.Mineral;
            data.Resource = GameResources.RessourceTyp.mineral;
            this.resourceCosts.Add(data);
        }

        if (resources.Water > 0)
        {
            data.Amount = resources.Water;
            data.Resource = GameResources.RessourceTyp.water;
            this.resourceCosts.Add(data);
        }

        if (resources.IronOre > 0)
        {
            data.Amount = resources.IronOre;
            data.Resource = GameResources.RessourceTyp.ironOre;
            this.resourceCosts.Add(data);
        }

        if (resources.Algae > 0)
        {
            data.Amount = resources.Algae;
            data.Resource = GameResources.RessourceTyp.algae;
            this.resourceCosts.Add(data);
        }

        if (resources.ProteinPowder > 0)
        {
            data.Amount = resources.ProteinPowder;
            data.Resource = GameResources.RessourceTyp.proteinPowder;
            this.resourceCosts.Add(data);
        }

        if (resources.Fuel > 0)
        {
            data.Amount = resources.Fuel;
            data.Resource = GameResources.RessourceTyp.fuel;
            this.resourceCosts.Add(data);
        }

        if (resources.Crystal > 0)
        {
            data.Amount = resources.Crystal;
            data.Resource = GameResources.RessourceTyp.crystal;
            this.resourceCosts.Add(data);
        }

        if (resources.EnergyDrink > 0)
        {
            data.Amount = resources.EnergyDrink;
            data.Resource = GameResources.RessourceTyp.energyDrink;
            this.resourceCosts.Add(data);
        }

        if (resources.Ammo > 0)
        {
            data.Amount = resources.Ammo;
            data.Resource = GameResources.RessourceTyp.ammo;
            this.resourceCosts.Add(data);
        }

        if (resources.Gas > 0)
        {
            data.Amount = resources.Gas;
            data.Resource = GameResources.RessourceTyp.gas;
            this.resourceCosts.Add(data);
        }

        // effectTime starts at 0.75, above the 0.5 threshold in Update, so the first effect
        // appears on the next frame. The rest follow every 0.5 seconds.
        this.effectTime = 0.75f;
        this.startPlaceEffect = true;
    }

    /// <summary>
    /// Switches the specified interaction on the player.
    /// </summary>
    /// <param name="set">The interaction type which should be set.</param>
    public void SwitchPlaceMode(PlaceMode set)
    {
        // globalPlace is always applied. Other modes follow the rules below.
        if (set != PlaceMode.globalPlace)
        {
            // A non-none mode is entered only from none. A request while another mode is active is
            // ignored.
            if (set != PlaceMode.none && this.placeMode == PlaceMode.none)
            {
                this.placeMode = set;
                this.SetMoveBuildingMode();
            }
            else if (set == PlaceMode.none && this.placeMode != PlaceMode.none)
            {
                // Entering globalPlace does not remove the click handler, but
                // UnsetMoveBuildingMode adds it. Removing it here first keeps a single click
                // subscription.
                if (this.placeMode == PlaceMode.globalPlace)
                {
                    PlayerInputEvent.Click -= new PlayerInputEvent.ClickAction(ClickController.SP.Click);
                }

                this.placeMode = set;
                this.UnsetMoveBuildingMode();
            }
        }
        else
        {
            // Entering globalPlace hooks up Move and shows upgrade pins. Unlike
            // SetMoveBuildingMode, it does not show the grid, hide pins or unhook clicks.
            this.placeMode = set;
            this.SetUpgradePins();
            PlayerInputEvent.Move += new PlayerInputEvent.ClickAction(this.Move);
        }
    }

    /// <summary>
    /// Unsets all the pins which are shown if you are purchasing something for an production building that has no recipe.
    /// </summary>
    public void UnsetUnitProductionPin()
    {
        foreach (KeyValuePair<string, Building.BuildingData> building in Building.SP.SectorBuildings)
        {
            // Only barracks, archery, airfield and warfactory buildings are affected.
            if (building.Value.Type == Building.BuildingTypes.barracks ||
                building.Value.Type == Building.BuildingTypes.archery ||
                building.Value.Type == Building.BuildingTypes.airfield ||
                building.Value.Type == Building.BuildingTypes.warfactory)
            {
                // Buildings whose model has not been created yet are skipped.
                if (building.Value.Building != null)
                {
                    building.Value.Building.GetComponent<AbstractBuilding>().DeactivateNonProductivePin();
                }
            }
        }
    }

    /// <summary>
    /// Updates all buildings from the actual sector.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
    public void UpdateAllBuildings()
    {
        if (Building.SP.SectorBuildings != null)
        {
            // First creates every model that is still missing.
            foreach (KeyValuePair<string, Building.BuildingData> building in Building.SP.SectorBuildings)
            {
                if (building.Value.Building == null)
                {
                    this.InstantiateBuilding(building.Key);
                }
            }

            // CheckWalls runs after every model exists, because it reads and destroys the model of
            // each wall.
            this.CheckWalls();
        }

        // Friend pins are rebuilt only when viewing a sector the player does not own during a
        // friend visit.
        if (!Sector.SP.CurrentSector.IsOwner)
        {
            Player.PlayerData player = Player.SP.CurrentPlayerData;
            if (player.PlayerInteraction.IsVisitFriend)
            {
                // SectorFriendPins is cleared before SetFriendPins fills it again.
                SP.SectorFriendPins.Clear();
                this.SetFriendPins();
            }
        }

        // The path map is refreshed after every update, whether or not sector data existed.
        Sector.SP.SetPathMap();
    }

    /// <summary>
    /// Checks if you need more workers or not. If you miss some workers, the skip the next workerjob popup appears.
    /// </summary>
    /// <param name="requiredWorkers">The count of required workers for an action.</param>
    /// <returns>True if you have enough workers, otherwise false.</returns>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
    public bool WorkerCheck(int requiredWorkers)
    {
        // Enough workers means the required count does not exceed CurrentWorkers. For example, 2
        // required with 2 present passes.
        if (Player.SP.CurrentPlayerData.CurrentWorkers - requiredWorkers >= 0)
        {
            return true;
        }

        string messagesLines = Translation.SP.GetTranslation("ERROR_CODE_89");
        string nextWorkerJobId = this.GetFirstBuilding();
        // The popup appears only if some job is running to skip. Otherwise false is returned
        // silently.
        if (!nextWorkerJobId.Equals(string.Empty))
        {
            // The popup's OK button calls FinishFirstWorkerJob by name. The skip cost from
            // GetSkipCosts for the soonest-ending job is passed along.
            PopupManager.NewPopup(
                messagesLines,
                Translation.SP.GetTranslation("WARNING"),
                new PopupManager.PopupButton(
                    Translation.SP.GetTranslation("BUTTON_OK"),
                    this,
                    "FinishFirstWorkerJob"),
                this.GetSkipCosts(Building.SP.SectorBuildings[nextWorkerJobId].NextState));
            SoundController.SP.PlaySound(SoundController.Clips.Error);
        }

        return false;
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // Sets the shared instance that the rest of the code reaches through SP.
        SP = this;
        // Creates the "Buildings" root that the instantiate paths look up by name with
        // GameObject.Find.
        new GameObject("Buildings");
        // (-1,-1) means there is no last wall position. PlaceNextWall reads this value.
        this.lastPlacementPosition = new Vector2(-1, -1);
    }

    /// <summary>
    /// Changes the order from the selected building.
    /// </summary>
    /// <param name="buildingOrigin">The building.</param>
    private void ChangeSelectedBuildingsOrder(SelectedBuilding buildingOrigin)
    {
        // Swaps the grabbed entry to index 0. PlaceBuilding compares that entry with its original
        // position.
        int originIndex = this.SelectedBuildings.FindIndex(obj => obj == buildingOrigin);
        SelectedBuilding swap = SelectedBuildings[0];
        this.SelectedBuildings[0] = buildingOrigin;
        this.SelectedBuildings[originIndex] = swap;

        // Subtracts the grabbed building's offset from every offset, so the grabbed one becomes 0
        // and the rest keep their spacing. For example, offsets 0, 2 and 4 with the third grabbed
        // become -4, -2 and 0.
        Vector3 previousDifference = buildingOrigin.Offset;
        foreach (SelectedBuilding building in SelectedBuildings)
        {
            building.Offset -= previousDifference;
        }
    }

    /// <summary>
    /// Checks the neighbours and returns their position.
    /// </summary>
    /// <param name="initialPosition">The position where the method will search.</param>
    /// <param name="returnBlocked">Indicates if an slot is ocupied or not.</param>
    /// <param name="distance">The distance of the search from the given slot.</param>
    /// <returns>All the found sectors.</returns>
    private List<Vector2> CheckNeighbours(Vector2 initialPosition, bool returnBlocked, int distance = 1)
    {
        // Checks the four straight neighbours at the given distance, in the order x+d, y+d, x-d,
        // y-d. Tiles outside the grid are skipped.
        List<Vector2> tilesToReturn = new List<Vector2>();
        if ((int)initialPosition.x + distance < Sector.SP.CurrentSector.SizeWidth)
        {
            if (Sector.SP.SectorArrayData[(int)initialPosition.x + distance, (int)initialPosition.y].SlotOccupied == returnBlocked)
            {
                // With returnBlocked true, only occupied tiles holding walls are returned. With
                // false, every free tile is returned.
                if ((returnBlocked && Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)initialPosition.x + distance, (int)initialPosition.y].BuildingId].Type == Building.BuildingTypes.wall) || !returnBlocked)
                {
                    tilesToReturn.Add(new Vector2(initialPosition.x + distance, initialPosition.y));
                }
            }
        }

        if ((int)initialPosition.y + distance < Sector.SP.CurrentSector.SizeHeight)
        {
            if (Sector.SP.SectorArrayData[(int)initialPosition.x, (int)initialPosition.y + distance].SlotOccupied == returnBlocked)
            {
                if ((returnBlocked && Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)initialPosition.x, (int)initialPosition.y + distance].BuildingId].Type == Building.BuildingTypes.wall) || !returnBlocked)
                {
                    tilesToReturn.Add(new Vector2(initialPosition.x, initialPosition.y + distance));
                }
            }
        }

        if ((int)initialPosition.x - distance >= 0)
        {
            if (Sector.SP.SectorArrayData[(int)initialPosition.x - distance, (int)initialPosition.y].SlotOccupied == returnBlocked)
            {
                if ((returnBlocked && Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)initialPosition.x - distance, (int)initialPosition.y].BuildingId].Type == Building.BuildingTypes.wall) || !returnBlocked)
                {
                    tilesToReturn.Add(new Vector2(initialPosition.x - distance, initialPosition.y));
                }
            }
        }

        if ((int)initialPosition.y - distance >= 0)
        {
            if (Sector.SP.SectorArrayData[(int)initialPosition.x, (int)initialPosition.y - distance].SlotOccupied == returnBlocked)
            {
                if ((returnBlocked && Building.SP.SectorBuildings[Sector.SP.SectorArrayData[(int)initialPosition.x, (int)initialPosition.y - distance].BuildingId].Type == Building.BuildingTypes.wall) || !returnBlocked)
                {
                    tilesToReturn.Add(new Vector2(initialPosition.x, initialPosition.y - distance));
                }
            }
        }

        // Returns null, not an empty list, when nothing matched. Callers must check for null.
        if (tilesToReturn.Count > 0)
        {
            return tilesToReturn;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Deselect the given building.
    /// </summary>
    /// <param name="building">The building core.</param>
    private void DeselectBuilding(AbstractBuilding building)
    {
        // Moves the model back to the "Building" layer, so Move's raycast against
        // "SelectedBuilding" no longer picks it up.
        building.Model.gameObject.layer = LayerMask.NameToLayer("Building");
        int index = this.SelectedBuildings.FindIndex(obj => obj.Building == building);
        // The building must be in SelectedBuildings, because a missing one gives index -1 to
        // RemoveAt.
        this.SelectedBuildings.RemoveAt(index);
    }

    /// <summary>
    /// Gets the current building with the lowest timer.
    /// </summary>
    /// <returns>The building id.</returns>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
    private string GetFirstBuilding()
    {
        string buildingId = string.Empty;
        // An endTime of 0 means nothing has been found yet. The first busy building is taken, and
        // later ones replace it only with a smaller NextState.
        int endTime = 0;
        foreach (KeyValuePair<string, Building.BuildingData> building in Building.SP.SectorBuildings)
        {
            // Only buildings outside the Normal state count as worker jobs.
            if (building.Value.State != Building.BuildingStates.Normal)
            {
                // Keeps the smallest NextState. When two are equal, the first in dictionary order
                // wins.
                if (endTime == 0 || building.Value.NextState < endTime)
                {
                    endTime = building.Value.NextState;
                    buildingId = building.Key;
                }
            }
        }

        return buildingId;
    }

    /// <summary>
    /// Gets the skip costs for workerjobs.
    /// </summary>
    /// <param name="endTime">The time when the buildingjob has finished.</param>
    /// <returns>The costs when you call the finish instant functionality for building/upgrading.</returns>
    private int GetSkipCosts(int endTime)
    {
        // Cost is ceil(max(1, minutes^0.56 - 5)), where minutes is the remaining time divided by
        // 60. For example, 100 minutes gives 100^0.56 ≈ 13.18, minus 5 ≈ 8.18, so the cost is 9.
        // Anything up to about 24 minutes costs 1.
        return Mathf.CeilToInt(Mathf.Max(1, Mathf.Pow(((endTime - TimerController.GetTimestamp()) / 60f), 0.56f) - 5));
    }

    /// <summary>
    /// Checks if the selected building fits is valid for this sector or not.
    /// </summary>
    /// <param name="hit">The building model.</param>
    /// <returns>True if the building is suitable for this sector, otherwise false.</returns>
    private bool IsRayCastHitValid(RaycastHit hit)
    {
        // A hit is accepted only in the in-game menu state and when the hovered UI object is named
        // "UI Root (2D)".
        if (MenuController.SP.GetState() == MenuController.MenuStates.inGame && UICamera.hoveredObject.name.Equals("UI Root (2D)"))
        {
            // The point must lie in [0, width) on x and [0, height) on z of Sector.SP.SectorRect.
            if (hit.point.x >= 0)
            {
                if (hit.point.x < Sector.SP.SectorRect.width)
                {
                    if (hit.point.z >= 0)
                    {
                        if (hit.point.z < Sector.SP.SectorRect.height)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// For moving the selected building.
    /// </summary>
    /// <param name="pos">The target position.</param>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
    private void Move(Vector3 pos)
    {
        // Grab phase: runs when nothing is held and the camera is not busy. It raycasts only
        // against the "SelectedBuilding" layer.
        if (!this.buildingGrabbed && !CameraController.Instance.InAction)
        {
            // Only selected buildings are on this layer. DeselectBuilding moves models back to
            // "Building".
            int selectedBuildingLayerMask = 1 << LayerMask.NameToLayer("SelectedBuilding");
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(pos), out hit, float.PositiveInfinity, selectedBuildingLayerMask))
            {
                if (this.IsRayCastHitValid(hit) && this.SelectedBuildings != null)
                {
                    // The hit collider's parent is either a place indicator, which names its
                    // building, or the building's own transform. Both are matched against the
                    // selected entries.
                    SelectedBuilding selectedModel = this.SelectedBuildings.Find(obj =>
                    {
                        if (hit.collider.transform.parent.GetComponent<PlaceIndicator>() != null)
                        {
                            return hit.collider.transform.parent.GetComponent<PlaceIndicator>().GetBuilding() == obj.Building.transform;
                        }

                        return hit.collider.transform.parent == obj.Building.transform;
                    });

                    if (selectedModel != null)
                    {
                        // The grabbed building moves to index 0 with offset 0, so the drag below
                        // puts it under the pointer.
                        this.ChangeSelectedBuildingsOrder(selectedModel);
                        this.buildingGrabbed = true;
                        // Release is hooked up only after a grab. The camera is turned off so
                        // dragging does not pan it.
                        PlayerInputEvent.Release += new PlayerInputEvent.ClickAction(this.Release);
                        CameraController.Instance.SetActive(false);
                    }
                }
            }
        }

        // Drag phase: it can run in the same call as a grab, so the building follows the pointer
        // from the first frame.
        if (this.buildingGrabbed)
        {
            int floorLayerMask = 1 << LayerMask.NameToLayer("Floor");
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(pos), out hit, float.PositiveInfinity, floorLayerMask) && this.IsRayCastHitValid(hit))
            {
                // Sets placeState to true before translating. SetPlaceIndicator can only lower it
                // during this round.
                this.placeState = true;
                foreach (SelectedBuilding building in this.SelectedBuildings)
                {
                    // The floor hit is floored to whole tiles. For example, (10.7, 3.2) becomes
                    // (10, 0, 3). Each building then sits at that point minus its offset.
                    building.Translate(new Vector3(Mathf.Floor(hit.point.x), 0, Mathf.Floor(hit.point.z)));
                }

                // Applies the combined placeState to every selected building's indicator.
                this.SetAllSelectedBuildingsPlaceIndicator();
            }
        }
    }

    /// <summary>
    /// Releases the selected building.
    /// </summary>
    /// <param name="pos">A position vector.</param>
    private void Release(Vector3 pos)
    {
        this.buildingGrabbed = false;
        CameraController.Instance.SetActive(true);
        // Unhooks itself, so Release fires once per grab. A new delegate for the same method and
        // target still matches for removal.
        PlayerInputEvent.Release -= new PlayerInputEvent.ClickAction(this.Release);
    }

    /// <summary>
    /// Selects the building with the building script.
    /// </summary>
    /// <param name="building">The building.</param>
    private void SelectBuilding(AbstractBuilding building)
    {
        this.SelectedBuildings.Add(new SelectedBuilding());
        this.SelectedBuildings[this.SelectedBuildings.Count - 1].Building = building;
        // A new selection gets offset 0. ChangeSelectedBuildingsOrder and SelectWallRow set other
        // offsets when several buildings move together.
        this.SelectedBuildings[this.SelectedBuildings.Count - 1].Offset = new Vector3(0, 0, 0);
        building.Select(true);
    }

    /// <summary>
    /// Sets all selected buildings place indicator.
    /// </summary>
    private void SetAllSelectedBuildingsPlaceIndicator()
    {
        for (int spb = 0; spb < this.SelectedBuildings.Count; spb++)
        {
            // Every selected building shows the same shared placeState.
            this.SelectedBuildings[spb].Building.SetPlaceIndicator(this.placeState);
        }
    }

    /// <summary>
    /// Sets the moving building mode.
    /// </summary>
    private void SetMoveBuildingMode()
    {
        // Dragging is handled through Move, and normal clicks are turned off while placing.
        PlayerInputEvent.Move += new PlayerInputEvent.ClickAction(this.Move);
        // Pins are hidden and the grid and landing place are shown. UnsetMoveBuildingMode reverses
        // most of this.
        PlayerInputEvent.Click -= new PlayerInputEvent.ClickAction(ClickController.SP.Click);
        PlaceGrid.SetActive(true);
        this.DeactivatePins();
        FightingCharacterController.SP.UnitLandingPlace.SetActive(true);
        FightingCharacterController.SP.UnitLandingPlaceFont.SetActive(true);
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // The lists are created in Start, after Awake. Methods that use SelectedBuildings need
        // Start to have run.
        this.SelectedBuildings = new List<SelectedBuilding>();
        this.DestroyedBuildings = new List<Transform>();
        this.placeMode = PlaceMode.none;
    }

    /// <summary>
    /// Unsets the moving buildings mode.
    /// </summary>
    private void UnsetMoveBuildingMode()
    {
        PlayerInputEvent.Move -= new PlayerInputEvent.ClickAction(this.Move);
        // Gives click handling back and shows pins again. The landing place is hidden, but its
        // font object is left as it is.
        PlayerInputEvent.Click += new PlayerInputEvent.ClickAction(ClickController.SP.Click);
        PlaceGrid.SetActive(false);
        this.SetNonProductivePins();
        this.SetPinActive(true);
        FightingCharacterController.SP.UnitLandingPlace.SetActive(false);
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        // Work through the list of resources which are necessary for this building and show the effect for them.
        if (this.startPlaceEffect)
        {
            // An empty queue ends the effect run on the next frame.
            if (this.resourceCosts.Count > 0)
            {
                this.effectTime += Time.deltaTime;
                // The elapsed time is set back to 0 after each spawn, so effects come 0.5 seconds
                // apart.
                if (this.effectTime >= 0.5f)
                {
                    GameObject effectBuilding = Instantiate(BuildingController.SP.PlaceBuildingEffect, this.effectPosition, new Quaternion()) as GameObject;
                    effectBuilding.name = "BuildEffect";
                    effectBuilding.GetComponentInChildren<BuildingEffect>().Init(this.resourceCosts[0].Amount, this.resourceCosts[0].Resource);
                    // The head of the queue is removed after it is shown, so the effects appear in
                    // the order StartPlaceEffect added them.
                    this.resourceCosts.RemoveAt(0);
                    this.effectTime = 0;
                }
            }
            else
            {
                // Stops the per-frame check until StartPlaceEffect sets the flag again.
                this.startPlaceEffect = false;
            }
        }
    }

    /// <summary>
    /// The selected building.
    /// </summary>
    public class SelectedBuilding
    {
        /// <summary>
        /// The building.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
        public AbstractBuilding Building;

        /// <summary>
        /// The offset where the cursor hit the building.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
        public Vector3 Offset;

        /// <summary>
        /// The translate.
        /// </summary>
        /// <param name="initialPosition">The initial position.</param>
        public void Translate(Vector3 initialPosition)
        {
            // Moves the building to the target minus this entry's offset. Buildings in a group
            // keep their spacing relative to the one at offset 0.
            this.Building.Translate(initialPosition - this.Offset);
        }
    }

    /// <summary>
    /// The current action for the worker.
    /// </summary>
    public enum WorkerActionStates
    {
        /// <summary>
        /// Indicates nothing works in progress.
        /// </summary>
        none,

        /// <summary>
        /// Indicates a building is currently building.
        /// </summary>
        Building,

        /// <summary>
        /// Indicates a building is currently upgrading.
        /// </summary>
        Upgrading,
    }
}
