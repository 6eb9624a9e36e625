/*
 * Runs the floating menu that acts on a whole row of walls at once, reached through the static SP
 * set in Awake. A caller first passes the building and the wall list to InitUpgradeWalls.
 * SetUpgradeMode or SetDeleteMode then stores the mode and costs, fills the labels and shows the
 * HUD over the building. OnClickUpgradeWalls either upgrades the row after worker and resource
 * checks or deletes it. Every click path ends in ClosePlaceMode, which hides the HUD and forgets
 * the building.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
public class UpdateWallsHUD : MonoBehaviour
{
    /// <summary>
    /// Set to the first instance that wakes; later instances leave it unchanged.
    /// </summary>
    public static UpdateWallsHUD SP;
    public UILabel CoinsAmount;
    public UISprite CoinsIcon;
    public UILabel DeleteInfo;
    public UILabel Info;

    public UISprite ResourceIcon1;
    public UISprite ResourceIcon2;
    public UILabel ResourceName1;
    public UILabel ResourceName2;
    /// <summary>
    /// Building the menu is placed over. It is null after ClosePlaceMode, which stops
    /// RingMenuPositioning from moving the menu.
    /// </summary>
    private Transform buildingObject;
    private int coins;
    /// <summary>
    /// Chooses what OnClickUpgradeWalls does: true after SetUpgradeMode, false after SetDeleteMode.
    /// </summary>
    private bool isUpgrade;
    /// <summary>
    /// Costs copied in by SetUpgradeMode and reused, with coins and workers, for the checks at
    /// click time.
    /// </summary>
    private List<ResourceCheck.ResourceCostsData> resources = new List<ResourceCheck.ResourceCostsData>();
    private List<string> walls = new List<string>();
    private int workers;

    /// <summary>
    /// Copies the walls into this object's own list, so later edits to the caller's list do not
    /// change which walls are acted on. It must run before either mode setter, since both read
    /// walls.Count.
    /// </summary>
    public void InitUpgradeWalls(Transform buildingObject, List<string> walls)
    {
        this.buildingObject = buildingObject;
        this.walls.Clear();
        this.walls.AddRange(walls);
    }

    public void OnClickCloseMenu()
    {
        this.ClosePlaceMode();
    }

    public void OnClickUpgradeWalls()
    {
        // While a network request is running, the click only closes the menu.
        if (!NetworkController.SP.RequestInProgress)
        {
            if (this.isUpgrade)
            {
                // With enough workers, any Upgrading action queued earlier is cleared before the
                // resource check.
                if (BuildingController.SP.WorkerCheck(this.workers))
                {
                    if (BuildingController.SP.NextAction == BuildingController.WorkerActionStates.Upgrading)
                    {
                        BuildingController.SP.NextAction = BuildingController.WorkerActionStates.none;
                        BuildingController.SP.NextActionBuilding = string.Empty;
                    }

                    // Checks coins and every copied resource cost together. Only a pass sends the
                    // upgrade request, covering all walls in one call.
                    ResourceCheck.ResourceCheckData resourceCheck = ResourceCheck.SP.CheckResources(this.coins, this.resources);
                    if (!resourceCheck.ResourceCheckFailed)
                    {

                        NetworkFunctionsBuildings.SP.UpgradeAllWallsRequest(this.walls);
                    }
                    else
                    {
                        // A failed check shows a popup only when coins are short, and its OK
                        // button names OpenPayment on this object. Other shortfalls get no popup
                        // here.
                        if (resourceCheck.PopUpInfo.ContainsKey(GameResources.RessourceTyp.coins))
                        {
                            string text = Translation.SP.GetTranslation("ERROR_CODE_87");
                            text = text.Replace("##Currency##", resourceCheck.PopUpInfo[GameResources.RessourceTyp.coins] + " " + Translation.SP.GetTranslation("COINS"));
                            PopupManager.NewPopup(
                               text,
                                Translation.SP.GetTranslation("WARNING"),
                                new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
                            SoundController.SP.PlaySound(SoundController.Clips.Error);
                        }
                    }
                }
                else
                {
                    // Without enough workers, the upgrade is queued as the next action, keyed by
                    // the first wall, so walls must not be empty here.
                    BuildingController.SP.NextAction = BuildingController.WorkerActionStates.Upgrading;
                    BuildingController.SP.NextActionBuilding = this.walls[0];
                }
            }
            else
            {
                // Needs buildingObject set, so InitUpgradeWalls must have run since the last
                // close.
                BuildingController.SP.DeleteWallRow(this.buildingObject.GetComponent<AbstractBuilding>(), this.walls);
            }
        }

        // Reached on every path, so each click hides the menu and clears buildingObject.
        this.ClosePlaceMode();
    }

    public void OpenPayment()
    {
        PaymentWindow.SP.Init();
    }

    /// <summary>
    /// Projects the building's position to the screen with the main camera, then back into world
    /// space with the UI camera so the menu sits over the building. The cast to Vector2 drops the
    /// screen depth, so ScreenToWorldPoint gets z = 0.
    /// </summary>
    public void RingMenuPositioning()
    {
        if (this.buildingObject != null)
        {
            Vector2 screenPoint = Camera.main.WorldToScreenPoint(this.buildingObject.position);
            this.transform.position = UICamera.currentCamera.ScreenToWorldPoint(screenPoint);  
        }
    }

    /// <summary>
    /// Hides every cost slot and shows only the delete text, with ##Amount## replaced by the wall
    /// count.
    /// </summary>
    public void SetDeleteMode()
    {
        this.isUpgrade = false;
        string text = Translation.SP.GetTranslation("DELETE_ALL_INFO");
        text = text.Replace("##Amount##", this.walls.Count.ToString());
        this.DeleteInfo.text = text;
        this.Info.text = string.Empty;

        this.ResourceName1.gameObject.SetActive(false);
        this.ResourceIcon1.gameObject.SetActive(false);

        this.ResourceName2.gameObject.SetActive(false);
        this.ResourceIcon2.gameObject.SetActive(false);

        this.CoinsAmount.gameObject.SetActive(false);
        this.CoinsIcon.gameObject.SetActive(false);

        MenuController.SP.Hud[(int)MenuController.HUDElelements.upgradeWallsHUD].gameObject.SetActive(true);
        this.RingMenuPositioning();
    }

    /// <summary>
    /// The slot layout depends on the cost count. Two resources fill both slots and coins go to the
    /// coin label. One resource fills slot one, and coins, if above 0, take slot two. No resources
    /// put coins in slot one, even at 0. Example: one resource costing 300 plus 150 coins shows 300
    /// in slot one and 150 with the coin icon in slot two. Costs past the second are not shown but
    /// still count in the click-time check.
    /// </summary>
    public void SetUpgradeMode(List<ResourceCheck.ResourceCostsData> resources, int coins, int workers)
    {
        this.isUpgrade = true;
        this.coins = coins;
        this.workers = workers;
        this.resources.Clear();
        this.resources.AddRange(resources);

        // Slot two and the coin label start hidden and are shown again only by the branches that
        // use them.
        this.ResourceName2.gameObject.SetActive(false);
        this.ResourceIcon2.gameObject.SetActive(false);

        this.CoinsAmount.gameObject.SetActive(false);
        this.CoinsIcon.gameObject.SetActive(false);

        if (this.resources.Count > 0)
        {
            this.ResourceName1.gameObject.SetActive(true);
            this.ResourceIcon1.gameObject.SetActive(true);
            this.ResourceName1.text = this.resources[0].Amount.ToString("n0",Player.SP.Culture_Info);
            this.ResourceIcon1.spriteName = "ressourceIcon_" + (int)this.resources[0].Resource;
            // An amount turns red when it exceeds what storage holds for that resource.
            if (this.resources[0].Amount > Storage.SP.StorageResources[this.resources[0].Resource].Amount)
            {
                this.ResourceName1.color = Color.red;
            }
            else
            {
                this.ResourceName1.color = Color.white;
            }

            if (this.resources.Count > 1)
            {
                this.ResourceName2.gameObject.SetActive(true);
                this.ResourceIcon2.gameObject.SetActive(true);
                this.ResourceName2.text = this.resources[1].Amount.ToString("n0", Player.SP.Culture_Info);
                this.ResourceIcon2.spriteName = "ressourceIcon_" + (int)this.resources[1].Resource;
                if (this.resources[1].Amount > Storage.SP.StorageResources[this.resources[1].Resource].Amount)
                {
                    this.ResourceName2.color = Color.red;
                }
                else
                {
                    this.ResourceName2.color = Color.white;
                }

                if (this.coins > 0)
                {
                    this.CoinsAmount.gameObject.SetActive(true);
                    this.CoinsIcon.gameObject.SetActive(true);
                    this.CoinsAmount.text = this.coins.ToString("n0",Player.SP.Culture_Info);
                    this.CoinsIcon.spriteName = "Icon_coin";

                    if (this.coins > Player.SP.CurrentPlayerData.Coins)
                    {
                        this.CoinsAmount.color = Color.red;
                    } 
                    else
                    {
                        this.CoinsAmount.color = Color.white;
                    }
                }
            } 
            else if (this.coins > 0)
            {
                this.ResourceName2.gameObject.SetActive(true);
                this.ResourceIcon2.gameObject.SetActive(true);
                this.ResourceName2.text = this.coins.ToString("n0",Player.SP.Culture_Info);
                this.ResourceIcon2.spriteName = "Icon_coin";

                if (this.coins > Player.SP.CurrentPlayerData.Coins)
                {
                    this.ResourceName2.color = Color.red;
                }
                else
                {
                    this.ResourceName2.color = Color.white;
                }
            }
        }
        else
        {
            // Slot one is activated here, since a previous mode may have hidden it.
            this.ResourceName1.gameObject.SetActive(true);
            this.ResourceIcon1.gameObject.SetActive(true);
            this.ResourceName1.text = this.coins.ToString("n0",Player.SP.Culture_Info);
            this.ResourceIcon1.spriteName = "Icon_coin";
            if (this.coins > Player.SP.CurrentPlayerData.Coins)
            {
                this.ResourceName1.color = Color.red;
            }
            else
            {
                this.ResourceName1.color = Color.white;
            }
        } 

        string text = Translation.SP.GetTranslation("UPGRADE_ALL_INFO");
        // The count is formatted with group separators from the player's culture, so 1200 walls
        // may read as 1,200.
        text = text.Replace("##Amount##", this.walls.Count.ToString("n0",Player.SP.Culture_Info));
        this.Info.text = text;

        MenuController.SP.Hud[(int)MenuController.HUDElelements.upgradeWallsHUD].gameObject.SetActive(true);
        this.RingMenuPositioning();
    }

    /// <summary>
    /// Only the first instance becomes SP; later ones do not replace it.
    /// </summary>
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// The wall list and costs are kept until the next Init or mode call.
    /// </summary>
    private void ClosePlaceMode()
    {
        BuildingController.SP.SetDeselectedMaterialColor(this.walls);
        MenuController.SP.Hud[(int)MenuController.HUDElelements.upgradeWallsHUD].gameObject.SetActive(false);
        this.buildingObject = null;
    }
}
