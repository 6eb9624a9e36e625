/*
 * Drives the production panel of one resource building, keyed by the building id that Init stores.
 * Init sets the icons and the name, rebuilds 30 fill units and calls UpdateInfo. UpdateInfo fills
 * the labels, the booster state, the fill units and the collect button. Update then refreshes the
 * amount, the fill and the booster countdown every frame. The collect and booster buttons lead
 * into popups whose OK buttons name ClearStorage, BuyBooster, OpenPayment or OpenStorageUpgrade as
 * strings. Those names must stay in step with the methods.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

public class ResourceProduction : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static ResourceProduction SP;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject AmountAni;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIGrid AmountGrid;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject BoosterBTN;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject BoosterInactiveBTN;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BoosterPrice;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BoosterTimeInfo;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject CollectButton;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject CollectButtonInactive;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ContentObject;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel CurrentProduce;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite CurrentProduceIcon;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ProductionName;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ProgressUnit;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite ResourceIcon;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ResourceOutputPerHour;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel StorageAmount;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite StorageIcon;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TimeBG;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject TimeShine;

    /// <summary>
    /// Holds the fill-unit objects that Init creates under AmountGrid. UpdateInfo and Update
    /// recolour them by index.
    /// </summary>
    private List<GameObject> amountUnits = new List<GameObject>();
    private string currentBuildingId = string.Empty;
    /// <summary>
    /// Scratch buffer for building translated popup and label texts.
    /// </summary>
    private string tmp = string.Empty;
    /// <summary>
    /// Holds the position of this building's event in BoosterTimeEvents, or -1 if there is none.
    /// Update reuses it each frame without searching again.
    /// </summary>
    private int boosterTimeIndex;

    public void BuyBooster()
    {
        // Nothing happens while another network request is pending.
        if (NetworkController.SP.RequestInProgress == false)
        {
            // If the price exceeds the player's coins, a warning with the price in coins is shown.
            // Its OK button opens the payment window instead of buying.
            if (Resource.SP.RessourceProductions[this.currentBuildingId].BoosterPrice > Player.SP.CurrentPlayerData.Coins)
            {
                this.tmp = Translation.SP.GetTranslation("ERROR_CODE_87");
                this.tmp = this.tmp.Replace("##Currency##", Resource.SP.RessourceProductions[this.currentBuildingId].BoosterPrice.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));
                PopupManager.NewPopup(this.tmp, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
                SoundController.SP.PlaySound(SoundController.Clips.Error);
            }
            else
            {
                NetworkFunctionsResources.SP.BuyBooster(this.currentBuildingId);
            }
        }
    }

    public void ClearStorage()
    {
        if (NetworkController.SP.RequestInProgress == false)
        {
            // Only the first time event that belongs to this building is removed. The server
            // request then collects the stored resources.
            for (int i = 0; i < Resource.SP.TimeEvents.Count; i++)
            {
                if (Resource.SP.TimeEvents[i].ObjectReference == this.currentBuildingId)
                {
                    Resource.SP.TimeEvents.RemoveAt(i);
                    break;
                }
            }

            NetworkFunctionsResources.SP.GetResources(this.currentBuildingId, false);
        }
    }

    public void Init(string buildingId)
    {
        this.currentBuildingId = buildingId;
        // Sprite and translation keys are built from the integer value of the produced resource
        // type.
        this.ResourceIcon.spriteName = "ressourceIcon_" + (int)Resource.SP.RessourceProductions[this.currentBuildingId].Resource;
        this.CurrentProduceIcon.spriteName = "ressourceIcon_" + (int)Resource.SP.RessourceProductions[this.currentBuildingId].Resource;
        this.StorageIcon.spriteName = "ressourceIcon_" + (int)Resource.SP.RessourceProductions[this.currentBuildingId].Resource;
        // The StorageAmount label sits inside a ResourceChildren row, which is told the resource
        // type here.
        this.StorageAmount.gameObject.transform.parent.GetComponent<ResourceChildren>().SetResourceID(Resource.SP.RessourceProductions[this.currentBuildingId].Resource);
        this.ProductionName.text = Translation.SP.GetTranslation("RESOURCE_" + (int)Resource.SP.RessourceProductions[this.currentBuildingId].Resource);
        BuildingOverviewWindow.SP.SetActionTabIcon("ressourceIcon_" + (int)Resource.SP.RessourceProductions[this.currentBuildingId].Resource);

        // Zeit-Einheiten (für die Produktions-Anzeige) destroyen und neu erstellen
        for (int i = 0; i < this.amountUnits.Count; i++)
        {
            // Destroy takes effect at the end of the frame, and the list is emptied at once so the
            // new units start at index 0.
            Destroy(this.amountUnits[i]);
        }

        this.amountUnits.Clear();

        // 30 = max. Anzahl in Stored Resources
        for (int i = 0; i < 30; i++)
        {
            GameObject newProgressUnit = Instantiate(this.ProgressUnit, Vector3.zero, Quaternion.identity) as GameObject;
            // Assigning a parent keeps the world transform, so scale and position are reset to
            // local identity values afterwards.
            newProgressUnit.transform.parent = this.AmountGrid.transform;
            newProgressUnit.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            newProgressUnit.transform.localPosition = Vector3.zero;

            newProgressUnit.name = "amount_" + this.amountUnits.Count;
            this.amountUnits.Add(newProgressUnit);
        }

        // The grid lays the 30 new units out again.
        this.AmountGrid.GetComponent<UIGrid>().repositionNow = true;

        // Fenster mit Daten befüllen
        this.UpdateInfo();

        // The loader background is hidden and the content revealed only the first time, when the
        // content is still inactive.
        if (this.ContentObject.activeSelf == false)
        {
            BuildingOverviewWindow.SP.LoaderBG.SetActive(false);
            this.ContentObject.SetActive(true);
        }
    }

    public void OnClickBuyBooster()
    {
        this.tmp = Translation.SP.GetTranslation("BOOST_RESOURCES");
        // The booster duration in seconds is shown as hours and minutes. OK leads to BuyBooster,
        // and the price is passed to the popup as an extra argument.
        this.tmp = this.tmp.Replace("##Hours##", TimeAddon.ConvertSecondsToTimeString(Resource.SP.RessourceProductions[this.currentBuildingId].BoosterTime, TimeAddon.TimeFormatOptions.HoursMinutes));

        PopupManager.NewPopup(this.tmp, Translation.SP.GetTranslation("BOOST_PORDUCTION_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "BuyBooster"), Resource.SP.RessourceProductions[this.currentBuildingId].BoosterPrice);
    }

    public void OnClickClearStorage()
    {
        // Comparing current and maximum of the central storage decides between collecting at once,
        // a partial-fill warning and a full-storage error.
        if (Storage.SP.CurrentAmount < Storage.SP.MaxAmount)
        {
            // Lagerung hat noch Platz
            if (Resource.SP.RessourceProductions[this.currentBuildingId].CurrentAmountStorage + Storage.SP.CurrentAmount <= Storage.SP.MaxAmount)
            {
                // Resourcen passen noch ins Lager 
                this.ClearStorage();
            }
            else
            {
                // Only the free space fits. With a maximum of 1000, 900 already stored and 250
                // waiting, the text reads "100 / 250" plus the resource name. OK still collects
                // through ClearStorage, and Upgrade opens the storage upgrade.
                int maxResourcesToFill = Storage.SP.MaxAmount - Storage.SP.CurrentAmount;
                this.tmp = Translation.SP.GetTranslation("FILL_STORAGE_TO_LIMIT");
                this.tmp = this.tmp.Replace("##Resource##", maxResourcesToFill.ToString("n0", Player.SP.Culture_Info) + " / " + Resource.SP.RessourceProductions[this.currentBuildingId].CurrentAmountStorage + " " + Translation.SP.GetTranslation("RESOURCE_" + (int)Resource.SP.RessourceProductions[this.currentBuildingId].Resource));

                PopupManager.NewPopup(this.tmp, Translation.SP.GetTranslation("FILL_STORAGE_TO_LIMIT_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "ClearStorage"), new PopupManager.PopupButton(Translation.SP.GetTranslation("UPGRADE"), this, "OpenStorageUpgrade"));
            }
        }
        else
        {
            // The storage is full, so only the upgrade option is offered.
            PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_95"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("UPGRADE"), this, "OpenStorageUpgrade"));
        }
    }

    public void OpenPayment()
    {
        PaymentWindow.SP.Init();
    }

    public void OpenStorageUpgrade()
    {
        BuildingOverviewWindow.SP.OpenStorageUpgradeWindow();
    }

    public void SetInstance()
    {
        // The first instance to call this stays the singleton, and later calls are ignored.
        if (SP == null)
        {
            SP = this;
        }
    }

    public void UpdateInfo()
    {
        // Searches for the first booster event of this building; -1 means no booster.
        this.boosterTimeIndex = -1;
        for (int i = 0; i < Resource.SP.BoosterTimeEvents.Count; i++)
        {
            if (Resource.SP.BoosterTimeEvents[i].ObjectReference == this.currentBuildingId)
            {
                this.boosterTimeIndex = i;
                break;
            }
        }

        this.tmp = Translation.SP.GetTranslation("RESOURCE_PRODUCTION_OUTPUT");
        this.tmp = this.tmp.Replace("##AMOUNT##", Resource.SP.RessourceProductions[this.currentBuildingId].ProductionRate.ToString("n0", Player.SP.Culture_Info));

        this.ResourceOutputPerHour.text = this.tmp;
        this.StorageAmount.text = Resource.SP.RessourceProductions[this.currentBuildingId].CurrentAmountStorage.ToString("n0", Player.SP.Culture_Info) + " /" + Resource.SP.RessourceProductions[this.currentBuildingId].MaxAmountStorage.ToString("n0", Player.SP.Culture_Info);
        this.CurrentProduce.text = Resource.SP.RessourceProductions[this.currentBuildingId].CurrentAmountStorage.ToString("n0", Player.SP.Culture_Info) + " / " + Resource.SP.RessourceProductions[this.currentBuildingId].MaxAmountStorage.ToString("n0", Player.SP.Culture_Info);

        // The stored amount as a share of capacity, for example 150 of 300 gives 0.5.
        float fillRatio = (float)Resource.SP.RessourceProductions[this.currentBuildingId].CurrentAmountStorage / (float)Resource.SP.RessourceProductions[this.currentBuildingId].MaxAmountStorage;

        // An active booster with time left hides the buy button, shows the inactive one with the
        // gold background and shine, and prints the remaining time in hours, minutes and seconds.
        if (this.boosterTimeIndex > -1 && Resource.SP.BoosterTimeEvents[this.boosterTimeIndex].RemainingTime > 0.0f)
        {
            this.BoosterBTN.SetActive(false);
            this.BoosterInactiveBTN.SetActive(true);
            this.TimeBG.spriteName = "hg_belohnung_gold";
            this.TimeShine.SetActive(true);
            this.BoosterTimeInfo.text = Translation.SP.GetTranslation("BOOSTER_TIME") + " " + TimeAddon.ConvertSecondsToTimeString((int)Resource.SP.BoosterTimeEvents[this.boosterTimeIndex].RemainingTime, TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
        }
        else
        {
            // With no booster running, the buy button is shown with its price and the normal
            // background returns.
            this.BoosterBTN.SetActive(true);
            this.BoosterPrice.text = Resource.SP.RessourceProductions[this.currentBuildingId].BoosterPrice.ToString("n0", Player.SP.Culture_Info);

            this.BoosterInactiveBTN.SetActive(false);
            this.TimeBG.spriteName = "hud_kampf";
            this.TimeShine.SetActive(false);
        }

        for (int i = 0; i < this.amountUnits.Count; i++)
        {
            // Each unit stands for 3 percent of capacity. A ratio of 0.5 gives 16.67, so units 0
            // to 16 (17 of 30) are lit. A ratio of 1.0 gives 33.3 and lights all 30.
            if (i < fillRatio / (0.03f))
            {
                this.amountUnits[i].GetComponent<UISprite>().spriteName = "zeit_a";
            }
            else
            {
                this.amountUnits[i].GetComponent<UISprite>().spriteName = "zeit_i";
            }
        }

        // A running fill animation is stopped first. It is started only when the building is
        // producing and AmountAni is inactive at that point.
        if (this.AmountAni.activeSelf)
        {
            this.AmountAni.GetComponent<ProgressBar>().DeactivateAnimation();
        }

        if (Resource.SP.RessourceProductions[this.currentBuildingId].Producing && this.AmountAni.activeSelf == false)
        {
            this.AmountAni.GetComponent<ProgressBar>().ActivateAnimation();
        }

        // Collecting is offered only when something is stored; otherwise the inactive button is
        // shown.
        if (Resource.SP.RessourceProductions[this.currentBuildingId].CurrentAmountStorage > 0)
        {
            this.CollectButton.SetActive(true);
            this.CollectButtonInactive.SetActive(false);
        }
        else
        {
            this.CollectButton.SetActive(false);
            this.CollectButtonInactive.SetActive(true);
        }
    }

    /// <summary>
    /// Runs every frame once Init has set the building id, and repeats the amount text and
    /// fill-unit logic of UpdateInfo.
    /// </summary>
    private void Update()
    {
        this.CurrentProduce.text = Resource.SP.RessourceProductions[this.currentBuildingId].CurrentAmountStorage.ToString("n0", Player.SP.Culture_Info) + " /" + Resource.SP.RessourceProductions[this.currentBuildingId].MaxAmountStorage.ToString("n0", Player.SP.Culture_Info);
        float fillRatio = (float)Resource.SP.RessourceProductions[this.currentBuildingId].CurrentAmountStorage / (float)Resource.SP.RessourceProductions[this.currentBuildingId].MaxAmountStorage;

        for (int i = 0; i < this.amountUnits.Count; i++)
        {
            if (i < fillRatio / (0.03f))
            {
                this.amountUnits[i].GetComponent<UISprite>().spriteName = "zeit_a";
            }
            else
            {
                this.amountUnits[i].GetComponent<UISprite>().spriteName = "zeit_i";
            }
        }

        // Update can only switch the collect button on. Switching it off is left to UpdateInfo.
        if (Resource.SP.RessourceProductions[this.currentBuildingId].CurrentAmountStorage > 0 && this.CollectButton.activeSelf == false)
        {
            this.CollectButton.SetActive(true);
            this.CollectButtonInactive.SetActive(false);
        }

        // The countdown text is refreshed only while time remains. At zero it keeps its last value
        // until UpdateInfo runs again.
        if (this.boosterTimeIndex > -1 && Resource.SP.BoosterTimeEvents[this.boosterTimeIndex].RemainingTime > 0.0f)
        {
            this.BoosterTimeInfo.text = Translation.SP.GetTranslation("BOOSTER_TIME") + " " + TimeAddon.ConvertSecondsToTimeString((int)Resource.SP.BoosterTimeEvents[this.boosterTimeIndex].RemainingTime, TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
        }
    }
}
