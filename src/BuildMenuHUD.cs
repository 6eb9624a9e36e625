using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// The BuildMenuHUD class.
/// </summary>
public class BuildMenuHUD : MonoBehaviour
{
    /// <summary>
    /// The SP.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static BuildMenuHUD SP;

    /// <summary>
    /// The building name.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BuildingName;

    /// <summary>
    /// The globale place buttons.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform GlobalePlaceButtons;
    
    /// <summary>
    /// The multi choose button.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform MultiChooseButton;

    /// <summary>
    /// The place buttons.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform PlaceButtons;

    /// <summary>
    /// The shop buttons.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform ShopButtons;

    /// <summary>
    /// The upgrade button.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite UpgradeButton;

    /// <summary>
    /// The building identifier.
    /// </summary>
    private string buildingId;

    /// <summary>
    /// The building object.
    /// </summary>
    private Transform buildingObject;

    /// <summary>
    /// Building Type
    /// </summary>
    private Building.BuildingTypes buildingType;

    /// <summary>
    /// The upgrade walls.
    /// </summary>
    private List<string> upgradeWalls;

    /// <summary>
    /// The list of all walls of the same kind in a row.
    /// </summary>
    private List<string> walls;
   
    /// <summary>
    /// Closes place mode.
    /// </summary>
    public void ClosePlaceMode()
    {
        // Hides the first HUD entry, which SetPlaceMode made visible.
        MenuController.SP.Hud[(int)MenuController.HUDElelements.buildingMenu].gameObject.SetActive(false);
        this.buildingObject = null;
        BuildingController.SP.SetNormalShader();
        // Resets the colour of a selected wall row. An empty list means no row was chosen.
        if (this.walls.Count > 0)
        {
            BuildingController.SP.SetDeselectedMaterialColor(this.walls);
        }

        // The wall check runs only for walls, after the menu has closed.
        if (this.buildingType == Building.BuildingTypes.wall)
        {
            BuildingController.SP.CheckWalls();
        }
    }

    /// <summary>
    /// Gets the walls.
    /// </summary>
    /// <returns>
    /// The <see cref="System.Collections.Generic.List`1"/>.
    /// </returns>
    public List<string> GetWalls()
    {
        return this.upgradeWalls;
    }
    
    /// <summary>
    /// Is called on buy item.
    /// </summary>
    public void OnClickBuyItem()
    {
        if (BuildingController.SP.PurchaseBuilding())
        {
            // Walls keep the menu open after a purchase. Every other type closes it.
            if (this.buildingObject.GetComponent<AbstractBuilding>().Data.Type != Building.BuildingTypes.wall)
            {
                this.ClosePlaceMode();
            }
        }
    }

    /// <summary>
    /// Is called on close menu.
    /// </summary>
    public void OnClickCloseMenu()
    {
        var data = Player.SP.CurrentPlayerData;
        // While the tutorial is active, closing the menu does nothing.
        if (!data.Tutorial.IsTutorial)
        {
            BuildingController.SP.CancelInteraction();
            this.ClosePlaceMode();
        }
    }

    /// <summary>
    /// Is called on delete item.
    /// </summary>
    public void OnClickDeleteItem()
    {
        var data = Player.SP.CurrentPlayerData;
        // While the tutorial is active, deleting does nothing.
        if (!data.Tutorial.IsTutorial)
        {
            // In purchase mode the new building is cancelled. In any other mode only the current
            // interaction is.
            if (BuildingController.SP.GetPlaceMode() == PlaceMode.purchase)
            {
                BuildingController.SP.CancelBuilding();
            }
            else
            {
                BuildingController.SP.CancelInteraction();
            }

            this.ClosePlaceMode();
        }
    }

    /// <summary>
    /// Is called on multi choose item.
    /// </summary>
    public void OnClickMultiChooseItem()
    {
        // A row can be selected only once per open, because walls is refilled only while it is
        // empty and is reset in SetPlaceMode.
        if (this.walls.Count == 0)
        {
            // The row is gathered only while the building passes its own placement check.
            if (this.buildingObject.GetComponent<AbstractBuilding>().PlaceCheck())
            {
                this.walls = BuildingController.SP.GetAllWallsInARow(this.buildingId);
                BuildingController.SP.SelectWallRow(this.buildingId, this.walls);
            }
        }
    }

    /// <summary>
    /// Is called on open upgrade menu.
    /// </summary>
    public void OnClickOpenUpgradeMenu()
    {
        // A negative upgrade level leaves the menu open and sends no request.
        if (this.buildingObject.GetComponent<AbstractBuilding>().Data.UpgradeLevel > -1)
        {
            var lvl = this.buildingObject.GetComponent<AbstractBuilding>().Data.UpgradeLevel;
            Player.PlayerData data = Player.SP.CurrentPlayerData;
            if (lvl <= data.PlayerLevel.Level
                && this.buildingObject.GetComponent<AbstractBuilding>().Data.State == Building.BuildingStates.Normal)
            {
                // The interaction is cancelled and the menu closed before the request goes out.
                // ClosePlaceMode keeps walls, so the row gathered earlier is still there for the
                // loop below.
                BuildingController.SP.CancelInteraction();
                this.ClosePlaceMode();

                // With one wall or none in the row, only this building's upgrade data is
                // requested.
                if (this.walls.Count > 1)
                {
                    this.upgradeWalls = new List<string>();
                    // Each wall in the row goes through the same level test as the selected
                    // building, minus the possession check. For example, with the player at level
                    // 3, walls at levels 2, 3 and 5 give two entries.
                    for (var i = 0; i < this.walls.Count; i++)
                    {
                        if (Building.SP.SectorBuildings[this.walls[i]].UpgradeLevel >= 0)
                        {
                            var wallUpgradeLevel = Building.SP.SectorBuildings[this.walls[i]].UpgradeLevel;
                            Player.PlayerData playerData = Player.SP.CurrentPlayerData;
                            if (wallUpgradeLevel <= playerData.PlayerLevel.Level)
                            {
                                 this.upgradeWalls.Add(this.walls[i]);
                            }
                        }
                    }

                    // The popup is given the selected building's id, while the cost request
                    // carries only the filtered wall ids.
                    UpgradePopUp.SP.SetBuildingId(this.buildingId);
                    NetworkFunctionsBuildings.SP.UpgradeAllWallsUpgradeCostsRequest(this.upgradeWalls);
                }
                else
                {
                    NetworkFunctionsBuildings.SP.GetUpgradeDataRequest(this.buildingId);
                }
            }
        }
    }

    /// <summary>
    /// Is called on place item.
    /// </summary>
    public void OnClickPlaceItem()
    {
        // If placing fails in global place mode, the interaction is cancelled and the menu closed
        // anyway. In other modes it stays open.
        if (BuildingController.SP.PlaceBuilding())
        {
            if (this.walls.Count > 0)
            {
                BuildingController.SP.SetDeselectedMaterialColor(this.walls);
            }

            this.ClosePlaceMode();
        }
        else if (BuildingController.SP.GetPlaceMode() == PlaceMode.globalPlace)
        {
            BuildingController.SP.CancelInteraction();
            this.ClosePlaceMode();
        }
    }

    /// <summary>
    /// Resets for new building.
    /// </summary>
    public void ResetForNewBuilding()
    {
        BuildingController.SP.SetNormalShader();
        // This may close the menu, which also recolours walls. The check that follows repeats that
        // for the non-closing path.
        this.OnClickPlaceItem();

        if (this.walls.Count > 0)
        {
            BuildingController.SP.SetDeselectedMaterialColor(this.walls);
        }
    }

    /// <summary>
    /// Ring menu positioning.
    /// </summary>
    public void RingMenuPositioning()
    {
        // The menu is placed only while a building is held. Its world position is projected to the
        // screen, and the UI camera maps it back so the ring sits over the building.
        if (this.buildingObject != null)
        {
            var screenPos = (Vector2)Camera.main.WorldToScreenPoint(this.buildingObject.position);
            this.transform.position = UICamera.currentCamera.ScreenToWorldPoint(screenPos);
        }
    }

    /// <summary>
    /// Sets the place mode.
    /// </summary>
    /// <param name="placeState">
    /// State of the place.
    /// </param>
    /// <param name="buildingObject">
    /// The building object.
    /// </param>
    /// <param name="name">
    /// The name.
    /// </param>
    /// <param name="type">
    /// The type.
    /// </param>
    public void SetPlaceMode(int placeState, Transform buildingObject, string name, Building.BuildingTypes type)
    {
        // Both lists are replaced on every open, so a wall row selected for the previous building
        // never carries over. Awake also creates walls, so the Count checks below never see null
        // before the first open.
        this.upgradeWalls = new List<string>();
        this.walls = new List<string>();

        this.buildingObject = buildingObject;
        this.buildingType = type;
        this.BuildingName.text = name;

        // The building id is read once here and reused by the row selection and the upgrade
        // requests, so it stays tied to the building this menu was opened for.
        this.buildingId = this.buildingObject.GetComponent<AbstractBuilding>().Data.ID;

        this.buildingObject.GetComponent<AbstractBuilding>().SetPlaceIndicator(true);
        BuildingController.SP.SetPlacementShader(this.buildingId);
        MenuController.SP.Hud[(int)MenuController.HUDElelements.buildingMenu].gameObject.SetActive(true);
        this.RingMenuPositioning();
        // Only 1, 2 and 3 are handled. Any other value leaves the three button groups as they were
        // left by the last open.
        switch (placeState)
        {
            case 1:
                this.PlaceButtons.gameObject.SetActive(true);
                this.ShopButtons.gameObject.SetActive(false);
                this.GlobalePlaceButtons.gameObject.SetActive(false);
                break;
            case 2:
                this.PlaceButtons.gameObject.SetActive(false);
                this.ShopButtons.gameObject.SetActive(true);
                this.GlobalePlaceButtons.gameObject.SetActive(false);
                break;
            case 3:
                this.PlaceButtons.gameObject.SetActive(false);
                this.ShopButtons.gameObject.SetActive(false);
                this.GlobalePlaceButtons.gameObject.SetActive(true);
                break;
        }

        // The upgrade button is shown as available only when the upgrade level is not negative,
        // does not exceed the player's level, and the building is Normal. This is the same test
        // OnClickOpenUpgradeMenu applies before it acts.
        if (this.buildingObject.GetComponent<AbstractBuilding>().Data.UpgradeLevel > -1)
        {
            var lvl = this.buildingObject.GetComponent<AbstractBuilding>().Data.UpgradeLevel;
            Player.PlayerData data = Player.SP.CurrentPlayerData;
            if (lvl <= data.PlayerLevel.Level
                && this.buildingObject.GetComponent<AbstractBuilding>().Data.State == Building.BuildingStates.Normal)
            {
                this.UpgradeButton.spriteName = "b_small_n";
            }
            else
            {
                this.UpgradeButton.spriteName = "b_small_i";
            }
        }
        else
        {
            this.UpgradeButton.spriteName = "b_small_i";
        }

        // The multi choose button is hidden first and shown again only for a wall opened with
        // state 3 while the controller is in global place mode.
        this.MultiChooseButton.gameObject.SetActive(false);
        if (type == Building.BuildingTypes.wall)
        {
            if (placeState == 3 && BuildingController.SP.GetPlaceMode() == PlaceMode.globalPlace)
            {
                this.MultiChooseButton.gameObject.SetActive(true);
            }
        }
    }


    /// <summary>
    /// Awakes this instance.
    /// </summary>
    private void Awake()
    {
        // The first instance keeps SP, and later instances do not replace it.
        if (SP == null)
        {
            SP = this;
        }

        this.walls = new List<string>();
    }
}
