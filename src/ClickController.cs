/*
 * Turns pointer input into game actions: Click casts a ray from the main camera through the screen
 * position and tests a fixed sequence of layers (Pin, FriendPin, Building, Obstacle, LandingPlace,
 * Floor), handling only the first one that yields a hit. World clicks are considered only when the
 * hovered NGUI object is the UI root; otherwise Click just plays a button sound. SpawnUnit and
 * Update share the spawnUnit, spawnTime and spawnPoint fields to throttle unit spawning, and
 * MoveBuilding switches the game into global place mode for a pressed building. Awake stores the
 * singleton and asks PlayerInputEvent to register the click, spawn and move-building events.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;
using LightForce;

/// <summary>
/// Click controller.
/// </summary>
public class ClickController : MonoBehaviour
{
    /// <summary>
    /// Instance of the static class.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static ClickController SP;

    /// <summary>
    /// Spawn Time in case of multiple clicks
    /// </summary>
    private float spawnTime;

    /// <summary>
    /// Wheter the units should be spawned or not.
    /// </summary>
    private bool spawnUnit;

    /// <summary>
    /// The point for unit spawns.
    /// </summary>
    private Vector3 spawnPoint = new Vector3();

    /// <summary>
    /// Do when the specified position is clicked.
    /// </summary>
    /// <param name="pos">Position.</param>
    public void Click(Vector3 pos)
    {
        // World actions run only when the hovered object is the UI root itself, meaning no widget
        // lies under the pointer; any other hovered object goes to the sound-only branch at the
        // end.
        if (UICamera.hoveredObject.name.Equals("UI Root (2D)"))
        {
            if (MenuController.SP.GetState() == MenuController.MenuStates.inGame && PopupManager.Instance.ActivePopups.Count == 0)
            {
                // Click the resource pin
                RaycastHit hit;
                // Each raycast is masked to a single layer, so the chain ranks layers rather than
                // distance: a pin anywhere along the ray wins even when a building is nearer to
                // the camera.
                if (Physics.Raycast(Camera.main.ScreenPointToRay(pos), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Pin")))
                {
                    if (this.IsRayCastHitValid(hit))
                    {
                        Player.PlayerData playerData = Player.SP.CurrentPlayerData;
                        // && binds tighter than ||, so this reads as: not in the tutorial, or in
                        // the tutorial at step 4 or 5.
                        if (!playerData.Tutorial.IsTutorial || playerData.Tutorial.IsTutorial && (playerData.Tutorial.TutorialStep == 4 || playerData.Tutorial.TutorialStep == 5))
                        {
                            SoundController.SP.PlaySound(SoundController.Clips.ResourceClaim);
                            // GetComponentInParent finds the ResourcePin whether it sits on the
                            // hit collider or on one of its ancestors.
                            hit.collider.GetComponentInParent<ResourcePin>().Clicked();
                        }
                    }
                }
                else if (Physics.Raycast(Camera.main.ScreenPointToRay(pos), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("FriendPin")))
                {
                    // Click the friend pins
                    if (this.IsRayCastHitValid(hit))
                    {
                        Player.PlayerData playerData = Player.SP.CurrentPlayerData;

                        if (!playerData.Tutorial.IsTutorial)
                        {
                            SoundController.SP.PlaySound(SoundController.Clips.ResourceClaim);

                            hit.collider.GetComponentInParent<FriendPin>().Clicked();
                        }
                    }
                }
                else if (Physics.Raycast(Camera.main.ScreenPointToRay(pos), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Building")))
                {
                    // Buildings react only to in-bounds hits and never while a fight is active.
                    if (this.IsRayCastHitValid(hit) && !Fight.SP.FightInformation.Active)
                    {
                        // Building character (Village)
                        if (Sector.SP.CurrentSector.IsOwner)
                        {
                            // The component is looked up on the collider first and then on its
                            // direct parent, so it works with colliders on either the building
                            // root or one child level below.
                            AbstractBuilding building = hit.collider.GetComponent<AbstractBuilding>() ?? hit.collider.transform.parent.GetComponent<AbstractBuilding>();
                            string ident = building.Data.ID;

                            Player.PlayerData playerData = Player.SP.CurrentPlayerData;
                            // During the tutorial this returns unless the clicked building is the
                            // expected one: an unfinished barracks at step 9, a finished barracks
                            // at step 13, or a storage at step 23. Outside the tutorial the first
                            // operand is false, so every building passes.
                            if (playerData.Tutorial.IsTutorial &&
                                !(playerData.Tutorial.IsTutorial && playerData.Tutorial.TutorialStep == 9 && Building.SP.SectorBuildings[ident].Type == Building.BuildingTypes.barracks && building.Data.State == Building.BuildingStates.Building ||
                                playerData.Tutorial.IsTutorial && playerData.Tutorial.TutorialStep == 13 && Building.SP.SectorBuildings[ident].Type == Building.BuildingTypes.barracks && building.Data.State == Building.BuildingStates.Normal ||
                                playerData.Tutorial.IsTutorial && playerData.Tutorial.TutorialStep == 23 && Building.SP.SectorBuildings[ident].Type == Building.BuildingTypes.storage))
                            {
                                // in the tutorial only the expected building reacts
                                return;
                            }

                            // In global place mode, clicking an existing building makes it the one
                            // being placed; this is the same call sequence MoveBuilding uses.
                            if (BuildingController.SP.GetPlaceMode() == PlaceMode.globalPlace)
                            {
                                // place building after clicked on other building
                                BuildMenuHUD.SP.ResetForNewBuilding();
                                MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);

                                BuildingController.SP.ChooseBuilding(Building.SP.SectorBuildings[ident].Building.GetComponent<AbstractBuilding>());
                                BuildMenuHUD.SP.SetPlaceMode(
                                    3,
                                    Building.SP.SectorBuildings[ident].Building,
                                    Building.SP.SectorBuildings[ident].Building.GetComponent<AbstractBuilding>().Data.Name,
                                    Building.SP.SectorBuildings[ident].Building.GetComponent<AbstractBuilding>().Data.Type);

                                SoundController.SP.PlaySound(SoundController.Clips.ClickBuilding);
                            }
                            else
                            {
                                SoundController.SP.PlaySound(SoundController.Clips.UIButton);

                                // show building overview or finish window
                                if (building.Data.State == Building.BuildingStates.Normal)
                                {
                                    // A building in Normal state opens the overview window; any
                                    // other state opens the finish window keyed by the building
                                    // ID.
                                    MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
                                    BuildingOverviewWindow.SP.Init(building.transform);

                                    // tutorial click on building: barracks or storage
                                    if (playerData.Tutorial.IsTutorial && playerData.Tutorial.TutorialStep == 13 || playerData.Tutorial.IsTutorial && playerData.Tutorial.TutorialStep == 23)
                                    {
                                        // Clicking the finished barracks (step 13) or the storage
                                        // (step 23) advances the tutorial.
                                        TutorialController.SP.ChangeTutorialStep();
                                    }
                                }
                                else
                                {
                                    FinishBuildingWindow.SP.Init(building.Data.ID);

                                    // tutorial click on unfinished barracks
                                    if (playerData.Tutorial.IsTutorial && playerData.Tutorial.TutorialStep == 9)
                                    {
                                        // Clicking the unfinished barracks at step 9 advances the
                                        // tutorial.
                                        TutorialController.SP.ChangeTutorialStep();
                                    }
                                }
                            }
                        }
                    }
                }
                else if (Physics.Raycast(Camera.main.ScreenPointToRay(pos), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Obstacle")))
                {
                    // Obstacles are clickable only outside place mode, outside fights and outside
                    // the tutorial, and only while in Normal state.
                    if (this.IsRayCastHitValid(hit) && BuildingController.SP.GetPlaceMode() == PlaceMode.none && !Fight.SP.FightInformation.Active && Player.SP.CurrentPlayerData.Tutorial.IsTutorial == false)
                    {
                        AbstractObstacles obstacle = hit.collider.GetComponent<AbstractObstacles>() ?? hit.collider.transform.parent.GetComponent<AbstractObstacles>();
                        if (obstacle.Data.State == Obstacle.ObstacleStates.normal)
                        {
                            SoundController.SP.PlaySound(SoundController.Clips.UIButton);

                            ObstacleRemove.SP.Init(obstacle.Data.Id);
                            MenuController.SP.SwitchMenuState(MenuController.MenuStates.removeObstacle);
                        }
                    }
                }

                // Click fight landing place
                else if (Physics.Raycast(Camera.main.ScreenPointToRay(pos), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("LandingPlace")))
                {
                    // This branch does not call IsRayCastHitValid, so the hit point is not limited
                    // to the sector bounds; it repeats only the menu and hover checks.
                    if (MenuController.SP.GetState() == MenuController.MenuStates.inGame && UICamera.hoveredObject.name.Equals("UI Root (2D)"))
                    {
                        // Set player's army daily life position to the fight landing place position
                        FightingCharacterController.SP.OnClick(hit.point);
                    }
                }

                // Click on the grid
                else if (Physics.Raycast(Camera.main.ScreenPointToRay(pos), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Floor")))
                {
                    // A floor click in global place mode resets the HUD for a new building rather
                    // than placing anything here.
                    if (this.IsRayCastHitValid(hit) && !Fight.SP.FightInformation.Active)
                    {
                        // if place building
                        if (Sector.SP.CurrentSector.IsOwner && BuildingController.SP.GetPlaceMode() == PlaceMode.globalPlace)
                        {
                            SoundController.SP.PlaySound(SoundController.Clips.ClickBuilding);
                            BuildMenuHUD.SP.ResetForNewBuilding();
                        }
                    }
                }
            }
        }
        else
        {
            // The close button gets its own sound; any other object with a UIButton gets the
            // generic one, and objects without one stay silent.
            if (UICamera.hoveredObject.name.Equals("CloseBTN"))
            {
                SoundController.SP.PlaySound(SoundController.Clips.ButtonClose);
            }
            else if (UICamera.hoveredObject.GetComponent<UIButton>() != null)
            {
                SoundController.SP.PlaySound(SoundController.Clips.UIButton);
            }
        }
    }

    /// <summary>
    /// Do when the specified position is clicked to spawn unit to fight.
    /// </summary>
    /// <param name="pos">Position.</param>
    public void SpawnUnit(Vector3 pos)
    {
        // The handler unsubscribes itself, so further spawn presses are not delivered until Update
        // re-adds it 0.5 s later; only the first position in that window is used. Example: at 60
        // fps each frame subtracts about 0.0167, so the spawn fires about 30 frames after the
        // press.
        if (!this.spawnUnit)
        {
            PlayerInputEvent.SpawnUnit -= this.SpawnUnit;
            this.spawnTime = 0.5f;
            this.spawnPoint = pos;
            this.spawnUnit = true;
        }
    }

    /// <summary>
    /// Moves the building.
    /// </summary>
    /// <param name="pos">Position of the building.</param>
    public void MoveBuilding(Vector3 pos)
    {
        // Moving a building is refused during the tutorial, in any place mode, outside the in-game
        // menu, with open popups, or once Fight.SP.StartFight is set.
        Player.PlayerData playerData = Player.SP.CurrentPlayerData;

        if (!playerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() == PlaceMode.none && MenuController.SP.GetState() == MenuController.MenuStates.inGame && PopupManager.Instance.ActivePopups.Count == 0 && !Fight.SP.StartFight)
        {
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(pos), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Building")))
            {
                // These place-mode calls run on any Building-layer hit, before the bounds, fight
                // and ownership checks below.
                MenuController.SP.ActivatePlaceMode(true);
                BuildingController.SP.PlaceGrid.SetActive(true);
                BuildingController.SP.SetPinActive(false);
                FightingCharacterController.SP.UnitLandingPlace.SetActive(true);
                FightingCharacterController.SP.UnitLandingPlaceFont.SetActive(true);
                BuildingController.SP.SwitchPlaceMode(PlaceMode.globalPlace);

                if (this.IsRayCastHitValid(hit) && !Fight.SP.FightInformation.Active)
                {
                    // Building character (Village)
                    if (Sector.SP.CurrentSector.IsOwner)
                    {
                        AbstractBuilding building = hit.collider.GetComponent<AbstractBuilding>() ?? hit.collider.transform.parent.GetComponent<AbstractBuilding>();
                        string ident = building.Data.ID;

                        BuildMenuHUD.SP.ResetForNewBuilding();
                        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);

                        // The building is fetched again from Building.SP.SectorBuildings by its
                        // ID, so the ID must be a key of that dictionary.
                        BuildingController.SP.ChooseBuilding(Building.SP.SectorBuildings[ident].Building.GetComponent<AbstractBuilding>());
                        BuildMenuHUD.SP.SetPlaceMode(
                            3,
                            Building.SP.SectorBuildings[ident].Building,
                            Building.SP.SectorBuildings[ident].Building.GetComponent<AbstractBuilding>().Data.Name,
                            Building.SP.SectorBuildings[ident].Building.GetComponent<AbstractBuilding>().Data.Type);

                        SoundController.SP.PlaySound(SoundController.Clips.ClickBuilding);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unity Awake.
    /// </summary>
    private void Awake()
    {
        // Only the first instance becomes SP, but every instance still registers the input events
        // below.
        if (SP == null)
        {
            SP = this;
        }

        PlayerInputEvent.AddClickEvent();
        PlayerInputEvent.AddSpawnEvent();
        PlayerInputEvent.AddMoveBuildingEvent();
    }

    /// <summary>
    /// Unity Update.
    /// </summary>
    private void Update()
    {
        if (this.spawnUnit)
        {
            // spawnTime counts down by frame time only while a spawn is pending.
            this.spawnTime -= Time.deltaTime;
            if (this.spawnTime <= 0.0f)
            {
                // Re-subscribing here closes the throttle window opened by SpawnUnit; the stored
                // point is then sent to FightingCharacterController.
                PlayerInputEvent.SpawnUnit += this.SpawnUnit;
                this.spawnUnit = false;

                // Set player's army daily life position to the fight landing place position
                FightingCharacterController.SP.OnClick(this.spawnPoint);
            }
        }
    }

    /// <summary>
    /// Determines whether this ray cast if valid based on sector rect.
    /// </summary>
    /// <returns><c>true</c> if this ray cast is valid; otherwise, <c>false</c>.</returns>
    /// <param name="hit">Hit.</param>
    private bool IsRayCastHitValid(RaycastHit hit)
    {
        // A hit is valid only in the in-game menu state with the pointer over the UI root, and
        // with x in [0, width) and z in [0, height) of the sector rect, measured from the world
        // origin; the rect's own x and y are not used. Example: with width 40, x = 39.9 is valid
        // and x = 40 is not.
        if (MenuController.SP.GetState() == MenuController.MenuStates.inGame && UICamera.hoveredObject.name.Equals("UI Root (2D)"))
        {
            if (hit.point.x >= 0 && hit.point.x < Sector.SP.SectorRect.width &&
                hit.point.z >= 0 && hit.point.z < Sector.SP.SectorRect.height)
            {
                return true;
            }
        }

        return false;
    }
}
