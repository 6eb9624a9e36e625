/*
 * Drives a building upgrade through a chain of numbered checks: 0 waits for any running production
 * to finish or be skipped, 1 checks workers, 2 checks resources unless the upgrade is instant, and
 * 3 sends the upgrade request. Each passing check calls Upgrade with the next number right away,
 * so a full pass runs within one call. A failing check at 0 or 1 opens a window or records a
 * pending action and leaves State at that number, so a later Upgrade call can resume; failures at
 * 2 and 3 end with State -1. The building id and instant flag from InitUpgrade persist in fields,
 * and prices come from Building.SP.CurrentUpgradeData.
 */
using UnityEngine;
using Assets;

public class UpgradeController : MonoBehaviour
{
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static UpgradeController SP;
    private string currentBuildingId;
    private bool isInstantUpgrade;

    /// <summary>
    /// -1 means no upgrade in progress; it is set in Awake, when a resource check fails, and just
    /// before the request is sent.
    /// </summary>
    public int State { get; set; }

    public void InitUpgrade(string buildingID, bool isInstantUpgrade)
    {
        this.currentBuildingId = buildingID;
        this.isInstantUpgrade = isInstantUpgrade;

        // Always restarts at the production check, whatever State a previous upgrade stopped in.
        this.Upgrade(0);
    }

    /// <summary>
    /// Invoked by name from the low-coins popups below, so renaming it breaks their OK button.
    /// </summary>
    public void OpenPayment()
    {
        PaymentWindow.SP.Init();
    }

    public void Upgrade(int state)
    {
        this.State = state;

        switch (this.State)
        {
            case 0:
                this.CheckProduction();
                break;
            case 1:
                this.CheckWorker();
                break;
            case 2:
                // Instant upgrades skip the resource check; their coin price is checked in
                // StartUpgrade instead.
                if (!this.isInstantUpgrade)
                {
                    this.CheckResources();
                }
                else
                {
                    this.Upgrade(3);
                }

                break;
            case 3:
                this.State = -1;
                this.StartUpgrade();
                break;
        }
    }

    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }

        this.State = -1;
    }

    private void CheckProduction()
    {
        // Resource buildings pass even while producing; other producing buildings must have their
        // current job skipped first.
        if (!Building.SP.SectorBuildings[this.currentBuildingId].IsProducing || Building.SP.SectorBuildings[this.currentBuildingId].Type == Building.BuildingTypes.resource)
        {
            this.Upgrade(1);
        }
        else
        {
            // Building types not listed here open nothing, and State stays 0.
            switch (Building.SP.SectorBuildings[this.currentBuildingId].Type)
            {
                case Building.BuildingTypes.barracks:
                case Building.BuildingTypes.archery:
                case Building.BuildingTypes.warfactory:
                case Building.BuildingTypes.airfield:
                    UnitProduction.SP.OpenSkipCurrentProduction(this.currentBuildingId);
                    break;
                case Building.BuildingTypes.research:
                    AcademyWindow.SP.OpenSkipCurrentEducation(this.currentBuildingId);
                    break;
                case Building.BuildingTypes.production:
                    ProductionTab.SP.OpenSkipCurrentProduction(this.currentBuildingId);
                    break;
            }
        }
    }

    private void CheckResources()
    {
        ResourceCheck.ResourceCheckData ResourceCheckResult = ResourceCheck.SP.CheckResources(Building.SP.CurrentUpgradeData.PriceCoins, Building.SP.CurrentUpgradeData.Resources);

        // With enough coins and resources, the chain goes straight on to StartUpgrade within this
        // same call.
        if (!ResourceCheckResult.ResourceCheckFailed)
        {
            this.Upgrade(3);

            return;
        }
        else
        {
            // Ends the chain; the branches below only show a popup, send the request directly, or
            // open the buy-resource menu.
            this.State = -1;

            // A coins entry means coins are short. The popup shows the missing amount and its OK
            // button opens the payment window.
            if (ResourceCheckResult.PopUpInfo.ContainsKey(GameResources.RessourceTyp.coins))
            {
                string warningText = Translation.SP.GetTranslation("ERROR_CODE_87");
                warningText = warningText.Replace("##Currency##", ResourceCheckResult.PopUpInfo[GameResources.RessourceTyp.coins] + " " + Translation.SP.GetTranslation("COINS"));
                PopupManager.NewPopup(warningText, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
                SoundController.SP.PlaySound(SoundController.Clips.UIButton);
            }
            else
            {
                // In global place mode PriceResourcesLocked is compared with the player's coins:
                // with 40 locked and 30 coins the popup names 40 coins; with 50 coins the window
                // closes and the request goes out with its third argument true, unlike the false
                // in StartUpgrade.
                if (BuildingController.SP.GetPlaceMode() == PlaceMode.globalPlace)
                {
                    if (Building.SP.CurrentUpgradeData.PriceResourcesLocked > Player.SP.CurrentPlayerData.Coins)
                    {
                        string warningText = Translation.SP.GetTranslation("ERROR_CODE_87");
                        warningText = warningText.Replace("##Currency##", Building.SP.CurrentUpgradeData.PriceResourcesLocked + " " + Translation.SP.GetTranslation("COINS"));
                        PopupManager.NewPopup(warningText, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
                        SoundController.SP.PlaySound(SoundController.Clips.UIButton);
                        return;
                    }

                    UpgradePopUp.SP.OnClickCloseWindow();
                    NetworkFunctionsBuildings.SP.UpgradeBuildingRequest(this.currentBuildingId, Building.SP.CurrentUpgradeData.UpgradeID, true);
                    return;
                }
                else
                {
                    // Elsewhere the player is sent to the buy-resource menu with the missing
                    // amounts and the locked price, tagged as an upgrade action.
                    BuyResourcePopUp.SP.Init(ResourceCheckResult.PopUpInfo, Building.SP.CurrentUpgradeData.PriceResourcesLocked, BuyResourcePopUp.ActionStates.upgradeBuilding);
                    MenuController.SP.SwitchMenuState(MenuController.MenuStates.buyResource);
                }
            }
        }
    }

    private void CheckWorker()
    {
        // On success, a pending upgrade recorded by an earlier failed check is cleared before
        // moving on.
        if (BuildingController.SP.WorkerCheck(Building.SP.CurrentUpgradeData.RequiredWorkers))
        {
            if (BuildingController.SP.NextAction == BuildingController.WorkerActionStates.Upgrading)
            {
                BuildingController.SP.NextAction = BuildingController.WorkerActionStates.none;
                BuildingController.SP.NextActionBuilding = string.Empty;
            }

            this.Upgrade(2);
        }
        else
        {
            // Records this building as waiting on workers; State stays 1 so the chain can continue
            // from here.
            BuildingController.SP.NextAction = BuildingController.WorkerActionStates.Upgrading;
            BuildingController.SP.NextActionBuilding = this.currentBuildingId;
        }
    }

    private void StartUpgrade()
    {
        if (this.isInstantUpgrade)
        {
            // Equal coins are enough: a cost of 100 with 100 coins sends the request.
            if (Building.SP.CurrentUpgradeData.InstantUpgradeCosts <= Player.SP.CurrentPlayerData.Coins)
            {
                if (BuildingController.SP.GetPlaceMode() == PlaceMode.globalPlace)
                {
                    UpgradePopUp.SP.OnClickCloseWindow();
                }
                else
                {
                    MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
                }

                NetworkFunctionsBuildings.SP.InstantUpgradeBuildingRequest(this.currentBuildingId, Building.SP.CurrentUpgradeData.UpgradeID);
            }
            else
            {
                string warningText = Translation.SP.GetTranslation("ERROR_CODE_87");
                warningText = warningText.Replace("##Currency##", Building.SP.CurrentUpgradeData.InstantUpgradeCosts + " " + Translation.SP.GetTranslation("COINS"));
                PopupManager.NewPopup(warningText, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
                SoundController.SP.PlaySound(SoundController.Clips.UIButton);
            }
        }
        else
        {
            // Regular upgrades close the building overview window and send the request with false.
            BuildingOverviewWindow.SP.OnClickCloseWindow();
            NetworkFunctionsBuildings.SP.UpgradeBuildingRequest(this.currentBuildingId, Building.SP.CurrentUpgradeData.UpgradeID, false);
        }
    }
}
