/*
 * Drives a barracks unit-production window in a Unity scene built with NGUI. It lists the
 * producible units in a wrapping, scrollable strip, shows the cost and settler need of the
 * selected unit, draws a row of production slots for the current building, and counts down the
 * first slot and the whole queue every frame. Init stores the building ID and sends a units
 * request, while SetAvailableUnits and UpdateInfo rebuild buttons and slots from the shared
 * Barracks, Building, FightingUnits and Storage singletons. Produce checks level, free settlers,
 * free slots and resources before UpdateProductionList queues the unit locally and records it for
 * the network layer. The skip, finish and abort handlers send a request and drop this building's
 * entry from Barracks.SP.TimeEvents.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

/// <summary>
/// Unit production class.
/// </summary>
public class UnitProduction : MonoBehaviour
{
    /// <summary>
    /// Singleton pattern.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static UnitProduction SP;

    /// <summary>
    /// Available Slots Grid Object
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject AvailableSlotsGrid = null;

    /// <summary>
    /// Available Units scrollview object
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform AvailableUnitsScrollview = null;

    /// <summary>
    /// Content Object
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ContentObject;

    /// <summary>
    /// First Prefab Object
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject FirstSlot = null;

    /// <summary>
    /// Item Grid object
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ItemGrid = null;

    /// <summary>
    /// Production Time All Slots
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ProductionAllUnitsTime = null;

    /// <summary>
    /// Production Details Object
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ProductionDetails = null;

    /// <summary>
    /// Production Details Disabled Object
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ProductionDetailsDisabled = null;

    /// <summary>
    /// Production Skip Costs for all Slots
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ProductionFinishAllCosts = null;

    /// <summary>
    /// Production skip costs object
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ProductionFinishCosts = null;

    /// <summary>
    /// Production Slots Object
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ProductionSlots = null;

    /// <summary>
    /// Production Time new Slots
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ProductionUnitTime = null;

    /// <summary>
    /// Resource Grid Object
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIGrid RessourceGrid = null;

    /// <summary>
    /// Resource Prefab Object
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject RessourcePrefab = null;

    /// <summary>
    /// Slot Prefab Object
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject SlotPrefab = null;

    /// <summary>
    /// Start Button Object
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite StartBTN = null;

    /// <summary>
    /// Unit Button Prefab Object
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject UnitButtonPrefab;

    /// <summary>
    /// Unit Settlers Counter Object
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UnitSettlers;

    /// <summary>
    /// Unit Production Time Object
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel UnitTime;

    /// <summary>
    /// Available Slots Grid Object
    /// </summary>
    private GameObject availableSlotsGrid;

    /// <summary>
    /// Item Grid Object
    /// </summary>
    private GameObject itemGrid;

    /// <summary>
    /// Jump Width over Scrollbar
    /// </summary>
    private float jumpWidth;

    /// <summary>
    /// Scroll Time Object
    /// </summary>
    private float scrollTime = 0;

    /// <summary>
    /// Start scrolling back trigger
    /// </summary>
    private bool startBack = false;

    /// <summary>
    /// Start scrolling forward trigger
    /// </summary>
    private bool startForward = false;

    /// <summary>
    /// Production Time
    /// </summary>
    private float time = 0;

    /// <summary>
    /// Remaining production time of all slots
    /// </summary>
    private float timeAll = 0;

    /// <summary>
    /// Index of the building in the total time list
    /// </summary>
    private int timeAllIndex = 0;

    /// <summary>
    /// Production Index
    /// </summary>
    private int timeIndex = 0;

    /// <summary>
    /// Unit Model Object
    /// </summary>
    private GameObject unitModell;

    /// <summary>
    /// Actual building ID for different calls
    /// </summary>
    private string actualBuildingID = string.Empty;

    /// <summary>
    /// Index of the current production Unit
    /// </summary>
    private int currentProduction = -1;

    /// <summary>
    /// Current Unit ID
    /// </summary>
    private int currentUnit = -1;

    /// <summary>
    /// Resource List
    /// </summary>
    private List<GameObject> resources = new List<GameObject>();

    /// <summary>
    /// Slot List
    /// </summary>
    private List<GameObject> slots = new List<GameObject>();

    /// <summary>
    /// Popup Text Buffer
    /// </summary>
    private string popupText = string.Empty;

    /// <summary>
    /// Unit Buttons List
    /// </summary>
    private List<GameObject> unitButtons = new List<GameObject>();

    /// <summary>
    /// Unit ID
    /// </summary>
    private int unitId = -1;

    /// <summary>
    /// Centers the ItemList on the given Item position
    /// </summary>
    /// <param name="item">The item.</param>
    public void CenterItem(Transform item)
    {
        // Centering works on the private itemGrid clone, not on the ItemGrid prefab field, so this
        // only does anything after SetAvailableUnits has instantiated that clone and parented the
        // unit buttons under it.
        this.itemGrid.GetComponent<UICenterOnChild>().CenterOn(item);
    }

    /// <summary>
    /// Completes the All.
    /// </summary>
    public void CompleteAll()
    {
        // While another network request is still pending the click is ignored entirely, with no
        // popup or sound, so the finish-all request cannot be sent a second time before the first
        // one is answered.
        if (!NetworkController.SP.RequestInProgress)
        {
            // The player's coins are compared with TotalSkipCosts of the barrack looked up by
            // actualBuildingID. For example, 500 coins against a cost of 450 passes and sends the
            // finish-all request, while 400 coins against the same cost shows the ERROR_CODE_87
            // warning instead.
            if (Player.SP.CurrentPlayerData.Coins >= Barracks.SP.GetBarrackInfo(this.actualBuildingID).TotalSkipCosts)
            {
                // The request is sent first, and the local timer entry is removed right after it,
                // without waiting for a reply, so the countdowns driven by Update no longer find
                // this building's event at its old position.
                NetworkFunctionsBarracks.SP.FinishCompleteProductionRequest(this.actualBuildingID);
                // Only the first TimeEvents entry whose ObjectReference equals the building ID is
                // removed, because the loop breaks after one removal. timeIndex is set back to 0,
                // since the removal shifts every later entry down by one place.
                for (int i = 0; i < Barracks.SP.TimeEvents.Count; i++)
                {
                    if (Barracks.SP.TimeEvents[i].ObjectReference == this.actualBuildingID)
                    {
                        Barracks.SP.TimeEvents.RemoveAt(i);
                        this.timeIndex = 0;
                        break;
                    }
                }
            }
            else
            {
                // The warning text comes from the ERROR_CODE_87 translation, whose ##Currency##
                // placeholder is replaced by the skip cost formatted with "n0" in the player's
                // culture plus the translated COINS word; with an English culture a cost of 1234
                // becomes "1,234" followed by that word.
                this.popupText = Translation.SP.GetTranslation("ERROR_CODE_87");
                this.popupText = this.popupText.Replace(
                    "##Currency##",
                    Barracks.SP.GetBarrackInfo(this.actualBuildingID).TotalSkipCosts.ToString("n0", Player.SP.Culture_Info)
                    + " " + Translation.SP.GetTranslation("COINS"));
                // The OK button names its callback by the string "OpenPayment" together with this
                // component, so that method must keep exactly that name for the button to reach
                // it.
                PopupManager.NewPopup(this.popupText, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
                SoundController.SP.PlaySound(SoundController.Clips.Error);
            }
        }
    }

    /// <summary>
    /// Completes the current.
    /// </summary>
    public void CompleteCurrent()
    {
        // CompleteCurrent is the callback named by the skip-current confirmation popup; the
        // pending-request flag is checked again here because time passes between showing that
        // popup and pressing its OK button.
        if (!NetworkController.SP.RequestInProgress)
        {
            // currentProduction stays -1 until SetProductionIndex or SetProductionUnit sets it, so
            // with no queue position chosen the call does nothing at all.
            if (this.currentProduction != -1)
            {
                // Same coin check as in CompleteAll, but against the SkipCosts of the single
                // queued unit at currentProduction, and the finish request identifies that unit by
                // its Ident together with the building ID.
                if (Player.SP.CurrentPlayerData.Coins >= Barracks.SP.GetBarrackInfo(this.actualBuildingID).ProductionUnits[this.currentProduction].SkipCosts)
                {
                    NetworkFunctionsBarracks.SP.FinishProductionRequest(this.actualBuildingID, Barracks.SP.GetBarrackInfo(this.actualBuildingID).ProductionUnits[this.currentProduction].Ident);
                    // As in CompleteAll, the first TimeEvents entry belonging to this building is
                    // removed and timeIndex goes back to 0 once the request has been sent.
                    for (int i = 0; i < Barracks.SP.TimeEvents.Count; i++)
                    {
                        if (Barracks.SP.TimeEvents[i].ObjectReference == this.actualBuildingID)
                        {
                            Barracks.SP.TimeEvents.RemoveAt(i);
                            this.timeIndex = 0;
                            break;
                        }
                    }
                }
                else
                {
                    // Same ERROR_CODE_87 text, with the one unit's skip cost, formatted "n0" in
                    // the player's culture, in place of the ##Currency## placeholder.
                    this.popupText = Translation.SP.GetTranslation("ERROR_CODE_87");
                    this.popupText = this.popupText.Replace("##Currency##", Barracks.SP.GetBarrackInfo(this.actualBuildingID).ProductionUnits[this.currentProduction].SkipCosts.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));
                    PopupManager.NewPopup(this.popupText, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
                    SoundController.SP.PlaySound(SoundController.Clips.Error);
                }
            }
        }
    }

    /// <summary>
    /// Init this production window
    /// </summary>
    /// <param name="buildingID">The building ID.</param>
    public void Init(string buildingID)
    {
        // currentUnit is cleared so the first SetUnitID(i, box) after opening always counts as a
        // change and redraws the selection, even when the same unit as last time is picked.
        this.currentUnit = -1;
        // The content stays hidden until UpdateInfo runs; that method shows it and hides the
        // loader background of BuildingOverviewWindow on its first call after this.
        this.ContentObject.SetActive(false);
        // actualBuildingID keys every later lookup into Barracks, Building and the time event
        // lists, so it must be set before any other method of this window is used for the new
        // building.
        this.actualBuildingID = buildingID;
        Player.PlayerData pd = Player.SP.CurrentPlayerData;
        // In the tutorial the unit strip cannot be dragged; outside it dragging is switched back
        // on, because the enabled flag of the shared scroll view component keeps its value between
        // openings.
        if (pd.Tutorial.IsTutorial)
        {
            this.AvailableUnitsScrollview.GetComponent<UIScrollView>().enabled = false;
        }
        else
        {
            this.AvailableUnitsScrollview.GetComponent<UIScrollView>().enabled = true;
        }

        // Time and cost labels are reset to zero values here, so figures of a building opened
        // earlier are not shown while the units request for the new building is still pending.
        this.ProductionUnitTime.text = Translation.SP.GetTranslation("TIME_FIRST_SLOT") + "\n" + TimeAddon.ConvertSecondsToTimeString(0, TimeAddon.TimeFormatOptions.MinutesSeconds);
        this.ProductionAllUnitsTime.text = Translation.SP.GetTranslation("TIME_ALL_SLOTS") + "\n" + TimeAddon.ConvertSecondsToTimeString(0, TimeAddon.TimeFormatOptions.MinutesSeconds);
        this.ProductionFinishAllCosts.text = "0";
        this.ProductionFinishCosts.text = "0";
        // Loading starts here; the strip, slots and labels are filled by later calls such as
        // SetAvailableUnits and UpdateInfo, which this method does not call itself.
        NetworkFunctionsBarracks.SP.GetUnitsRequest(buildingID);
    }

    /// <summary>
    /// Handles the press event of the abort production button
    /// </summary>
    /// <param name="id">selected production unit id</param>
    public void OnClickAbortProduction(int id)
    {
        // Aborting is refused during the tutorial and while a request is pending. id is a position
        // in the building's ProductionUnits list, and -1 means that no queue entry was chosen.
        Player.PlayerData pd = Player.SP.CurrentPlayerData;
        if (!pd.Tutorial.IsTutorial)
        {
            if (!NetworkController.SP.RequestInProgress)
            {
                if (id != -1)
                {
                    // The abort request names the queued unit by the Ident stored at
                    // ProductionUnits[id]; the local ProductionUnits list itself is not changed by
                    // this handler.
                    NetworkFunctionsBarracks.SP.AbortProductionRequest(this.actualBuildingID, Barracks.SP.GetBarrackInfo(this.actualBuildingID).ProductionUnits[id].Ident);
                    // After sending, this building's first time event is dropped and timeIndex is
                    // reset to 0, the same way as in the skip handlers.
                    for (int i = 0; i < Barracks.SP.TimeEvents.Count; i++)
                    {
                        if (Barracks.SP.TimeEvents[i].ObjectReference == this.actualBuildingID)
                        {
                            Barracks.SP.TimeEvents.RemoveAt(i);
                            this.timeIndex = 0;
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles the press event of the confirm all skip button
    /// </summary>
    public void OnClickConfirmCompleteAll()
    {
        // The confirmation only appears while timeIndex still points inside TimeEvents; with an
        // empty TimeEvents list the click does nothing, in and outside the tutorial.
        if (this.timeIndex < Barracks.SP.TimeEvents.Count)
        {
            Player.PlayerData pd = Player.SP.CurrentPlayerData;
            if (!pd.Tutorial.IsTutorial)
            {
                // Outside the tutorial a confirmation popup shows TotalSkipCosts; its OK button
                // calls CompleteAll by name, and that method checks the pending flag and the
                // player's coins.
                PopupManager.NewPopup(
                    Translation.SP.GetTranslation("UNIT_SKIP_ALL_CONFIRM"),
                    Translation.SP.GetTranslation("UNIT_SKIP_ALL_CONFIRM_HEADLINE"),
                    new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "CompleteAll"),
                    Barracks.SP.GetBarrackInfo(this.actualBuildingID).TotalSkipCosts);
            }
            else
            {
                // In the tutorial no popup and no coin check are used: finishing is sent directly,
                // but only when TutorialStep equals 15 and RealSettler equals 3; any other
                // combination leaves the click without effect.
                if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
                {
                    if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 15)
                    {
                        if (Player.SP.CurrentPlayerData.RealSettler == 3)
                        {
                            // The tutorial path sends the same finish-all request as CompleteAll
                            // and then drops this building's first time event, resetting timeIndex
                            // to 0.
                            NetworkFunctionsBarracks.SP.FinishCompleteProductionRequest(this.actualBuildingID);
                            for (int i = 0; i < Barracks.SP.TimeEvents.Count; i++)
                            {
                                if (Barracks.SP.TimeEvents[i].ObjectReference == this.actualBuildingID)
                                {
                                    Barracks.SP.TimeEvents.RemoveAt(i);
                                    this.timeIndex = 0;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles the press event of the confirm skip button
    /// </summary>
    public void OnClickConfirmCompleteCurrent()
    {
        // The popup reads SkipCosts at ProductionUnits[currentProduction], so currentProduction
        // must already hold a valid queue position; SetProductionUnit sets it to 0 as soon as the
        // queue is non-empty. The OK button calls CompleteCurrent by name.
        Player.PlayerData pd = Player.SP.CurrentPlayerData;
        if (!pd.Tutorial.IsTutorial)
        {
            PopupManager.NewPopup(
                Translation.SP.GetTranslation("UNIT_SKIP_CURRENT_CONFIRM"),
                Translation.SP.GetTranslation("UNIT_SKIP_ALL_CURRENT_HEADLINE"),
                new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "CompleteCurrent"),
                Barracks.SP.GetBarrackInfo(this.actualBuildingID).ProductionUnits[this.currentProduction].SkipCosts);
        }
    }

    /// <summary>
    /// Handles the press event of the confirm produce
    /// </summary>
    public void OnClickConfirmProduce()
    {
        // Units with a coin price above 0 first ask for confirmation, whose OK button calls
        // Produce by name; units costing 0 coins go straight to Produce without a popup.
        if (Barracks.SP.AvailableUnits[this.currentUnit].Coins > 0)
        {
            PopupManager.NewPopup(
                Translation.SP.GetTranslation("UNIT_PRODUCE_CONFIRM"),
                Translation.SP.GetTranslation("UNIT_PRODUCE_HEADLINE"),
                new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "Produce"),
                Barracks.SP.AvailableUnits[this.currentUnit].Coins);
        }
        else
        {
            this.Produce();
        }
    }

    /// <summary>
    /// Handles the press event of the back scroll button
    /// </summary>
    public void OnClickScrollBack()
    {
        // The scroll buttons only raise a flag, and Update performs the movement over several
        // frames. A new click is ignored while either direction is still running, so backward and
        // forward movements never run at the same time.
        Player.PlayerData pd = Player.SP.CurrentPlayerData;
        if (!pd.Tutorial.IsTutorial)
        {
            if (!this.startBack)
            {
                if (!this.startForward)
                {
                    this.startBack = true;
                }
            }
        }
    }

    /// <summary>
    /// Handles the press event of the forward scroll button
    /// </summary>
    public void OnClickScrollForward()
    {
        // Mirror of OnClickScrollBack: refused during the tutorial and while either scroll
        // animation is running, otherwise it only sets startForward for Update.
        Player.PlayerData pd = Player.SP.CurrentPlayerData;
        if (!pd.Tutorial.IsTutorial)
        {
            if (!this.startBack)
            {
                if (!this.startForward)
                {
                    this.startForward = true;
                }
            }
        }
    }

    /// <summary>
    /// Ons the click show detail.
    /// </summary>
    public void OnClickShowDetail()
    {
        // The detail window receives currentUnit, which is still -1 after Init until the player
        // picks a unit in the strip.
        Player.PlayerData pd = Player.SP.CurrentPlayerData;
        if (!pd.Tutorial.IsTutorial)
        {
            UnitDetailWindow.SP.Init(this.currentUnit);
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.unitDetail);
        }
    }

    /// <summary>
    /// Open Payment
    /// </summary>
    public void OpenPayment()
    {
        // Used as the OK callback of the insufficient-coins popups in CompleteAll, CompleteCurrent
        // and Produce.
        PaymentWindow.SP.Init();
    }

    /// <summary>
    /// Opens the resource shop.
    /// </summary>
    public void OpenResourceShop()
    {
        // The menu state is switched to the shop first, and the category is set afterwards with
        // the arguments 1 and 0.
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.shop);
        ShopWindow.SP.SetShopCategory(1, 0);
    }

    /// <summary>
    /// Ons the skip current production confirm.
    /// </summary>
    /// <param name="id">The id.</param>
    public void OpenSkipCurrentProduction(string id)
    {
        // Unlike the other handlers this one takes the building ID as an argument and stores it,
        // so every later call on this window works on that building until Init or this method sets
        // another one.
        this.actualBuildingID = id;
        // Same confirmation as OnClickConfirmCompleteAll but with its own text key and no tutorial
        // branch; OK runs CompleteAll, which checks the pending request and the coins.
        PopupManager.NewPopup(
            Translation.SP.GetTranslation("UNIT_SKIP_BY_BUILDING_UPGRADE_CONFIRM"),
            Translation.SP.GetTranslation("UNIT_SKIP_ALL_CONFIRM_HEADLINE"),
            new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "CompleteAll"),
            Barracks.SP.GetBarrackInfo(this.actualBuildingID).TotalSkipCosts);
    }

    /// <summary>
    /// starts the production process
    /// </summary>
    public void Produce()
    {
        // The checks run in a fixed order and only the first failing one shows a popup: required
        // building level, free settlers, free queue slot, then resources and coins.
        if (!NetworkController.SP.RequestInProgress)
        {
            // A unit whose BuildingLevel is above the building's Level is ignored without any
            // popup or sound; for example a unit needing level 5 in a level 3 building does
            // nothing.
            if (Barracks.SP.AvailableUnits[this.currentUnit].BuildingLevel <= Building.SP.SectorBuildings[this.actualBuildingID].Level)
            {
                // Free settlers are SettlerAmount minus RealSettler. With 20 settlers of which 17
                // are used, 3 are free; a unit needing 5 fails here and ##Amount## in the
                // ERROR_CODE_92 text becomes 5 - 3 = 2.
                if (Barracks.SP.AvailableUnits[this.currentUnit].SettlerAmount > Player.SP.CurrentPlayerData.SettlerAmount - Player.SP.CurrentPlayerData.RealSettler)
                {
                    int neededSettler = Barracks.SP.AvailableUnits[this.currentUnit].SettlerAmount - (Player.SP.CurrentPlayerData.SettlerAmount - Player.SP.CurrentPlayerData.RealSettler);
                    this.popupText = Translation.SP.GetTranslation("ERROR_CODE_92");
                    this.popupText = this.popupText.Replace("##Amount##", neededSettler.ToString());
                    PopupManager.NewPopup(this.popupText, Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
                    SoundController.SP.PlaySound(SoundController.Clips.Error);
                }
                else if (Barracks.SP.GetBarrackInfo(this.actualBuildingID).ProductionUnits.Count >= Barracks.SP.GetBarrackInfo(this.actualBuildingID).MaxProductions)
                {
                    // The queue is full when ProductionUnits.Count has reached MaxProductions, for
                    // example 4 queued units with a maximum of 4; the player gets a warning and
                    // the error sound.
                    PopupManager.NewPopup(Translation.SP.GetTranslation("ACTION_FAILED_BY_MAXIMUM_SLOTS"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
                    SoundController.SP.PlaySound(SoundController.Clips.Error);
                }
                else
                {
                    // CheckResources receives the unit's coin price and its resource costs; its
                    // PopUpInfo holds entries keyed by resource type, and the branches below test
                    // which types are listed there.
                    ResourceCheck.ResourceCheckData data = ResourceCheck.SP.CheckResources(Barracks.SP.AvailableUnits[this.currentUnit].Coins, Barracks.SP.AvailableUnits[this.currentUnit].Ressources);

                    if (!data.ResourceCheckFailed)
                    {
                        // The slot count is compared again right before queueing; a full queue at
                        // this point shows WARNING_MAX_PRODUCTION_REACHED instead of the
                        // maximum-slots message above.
                        if (Barracks.SP.GetBarrackInfo(this.actualBuildingID).ProductionUnits.Count < Barracks.SP.GetBarrackInfo(this.actualBuildingID).MaxProductions)
                        {
                            Player.PlayerData pdata = Player.SP.CurrentPlayerData;
                            // In the tutorial production only goes ahead at TutorialStep 14; at
                            // every other step the method returns without a popup, after all
                            // checks have already passed.
                            if (pdata.Tutorial.IsTutorial)
                            {
                                if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
                                {
                                    if (Player.SP.CurrentPlayerData.Tutorial.TutorialStep != 14)
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    return;
                                }
                            }

                            // withCoins is false here, so UpdateProductionList takes the unit's
                            // resource costs out of the local storage.
                            this.UpdateProductionList(false);
                        }
                        else
                        {
                            PopupManager.NewPopup(Translation.SP.GetTranslation("WARNING_MAX_PRODUCTION_REACHED"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
                            SoundController.SP.PlaySound(SoundController.Clips.Error);
                        }
                    }
                    else if (data.PopUpInfo.ContainsKey(GameResources.RessourceTyp.coins))
                    {
                        // Missing coins take priority over missing resources: the player is sent
                        // to the payment popup, and the raw PopUpInfo value for coins is put in
                        // place of ##Currency## without number formatting.
                        this.popupText = Translation.SP.GetTranslation("ERROR_CODE_87");
                        this.popupText = this.popupText.Replace("##Currency##", data.PopUpInfo[GameResources.RessourceTyp.coins] + " " + Translation.SP.GetTranslation("COINS"));
                        PopupManager.NewPopup(this.popupText, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
                        SoundController.SP.PlaySound(SoundController.Clips.Error);
                    }
                    else
                    {
                        // coinPrice adds up GetResourceCoinsPrice for every type listed in
                        // PopUpInfo, passing the unit's full cost of that type; for example with
                        // only oil and water listed it is the price for the oil cost plus the
                        // price for the water cost.
                        int coinPrice = 0;

                        if (data.PopUpInfo.ContainsKey(GameResources.RessourceTyp.hydrogen))
                        {
                            coinPrice += ResourceCheck.SP.GetResourceCoinsPrice(GameResources.RessourceTyp.hydrogen, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Hydrogen);
                        }

                        if (data.PopUpInfo.ContainsKey(GameResources.RessourceTyp.oil))
                        {
                            coinPrice += ResourceCheck.SP.GetResourceCoinsPrice(GameResources.RessourceTyp.oil, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Oil);
                        }

                        if (data.PopUpInfo.ContainsKey(GameResources.RessourceTyp.mineral))
                        {
                            coinPrice += ResourceCheck.SP.GetResourceCoinsPrice(GameResources.RessourceTyp.mineral, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Mineral);
                        }

                        if (data.PopUpInfo.ContainsKey(GameResources.RessourceTyp.water))
                        {
                            coinPrice += ResourceCheck.SP.GetResourceCoinsPrice(GameResources.RessourceTyp.water, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Water);
                        }

                        if (data.PopUpInfo.ContainsKey(GameResources.RessourceTyp.ironOre))
                        {
                            coinPrice += ResourceCheck.SP.GetResourceCoinsPrice(GameResources.RessourceTyp.ironOre, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.IronOre);
                        }

                        if (data.PopUpInfo.ContainsKey(GameResources.RessourceTyp.algae))
                        {
                            coinPrice += ResourceCheck.SP.GetResourceCoinsPrice(GameResources.RessourceTyp.algae, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Algae);
                        }

                        if (data.PopUpInfo.ContainsKey(GameResources.RessourceTyp.proteinPowder))
                        {
                            coinPrice += ResourceCheck.SP.GetResourceCoinsPrice(GameResources.RessourceTyp.proteinPowder, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.ProteinPowder);
                        }

                        if (data.PopUpInfo.ContainsKey(GameResources.RessourceTyp.fuel))
                        {
                            coinPrice += ResourceCheck.SP.GetResourceCoinsPrice(GameResources.RessourceTyp.fuel, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Fuel);
                        }

                        if (data.PopUpInfo.ContainsKey(GameResources.RessourceTyp.crystal))
                        {
                            coinPrice += ResourceCheck.SP.GetResourceCoinsPrice(GameResources.RessourceTyp.crystal, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Crystal);
                        }

                        if (data.PopUpInfo.ContainsKey(GameResources.RessourceTyp.energyDrink))
                        {
                            coinPrice += ResourceCheck.SP.GetResourceCoinsPrice(GameResources.RessourceTyp.energyDrink, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.EnergyDrink);
                        }

                        if (data.PopUpInfo.ContainsKey(GameResources.RessourceTyp.ammo))
                        {
                            coinPrice += ResourceCheck.SP.GetResourceCoinsPrice(GameResources.RessourceTyp.ammo, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Ammo);
                        }

                        if (data.PopUpInfo.ContainsKey(GameResources.RessourceTyp.gas))
                        {
                            coinPrice += ResourceCheck.SP.GetResourceCoinsPrice(GameResources.RessourceTyp.gas, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Gas);
                        }

                        // The buy-resource popup gets the lacking types, the summed coin price and
                        // the produceUnit action, and the menu switch makes it visible.
                        BuyResourcePopUp.SP.Init(data.PopUpInfo, coinPrice, BuyResourcePopUp.ActionStates.produceUnit);
                        MenuController.SP.SwitchMenuState(MenuController.MenuStates.buyResource);
                    }
                }
            }
        }
    }

    /// <summary>
    /// updates the production list
    /// </summary>
    /// <param name="withCoins">Produce with Coins</param>
    public void UpdateProductionList(bool withCoins)
    {
        // RealSettler rises by the unit's SettlerAmount at once, for example 17 + 5 = 22, and is
        // written back to CurrentPlayerData, so later free-settler checks in Produce and
        // SetCurrentUnit already count the queued unit.
        Player.PlayerData pd = Player.SP.CurrentPlayerData;
        pd.RealSettler += Barracks.SP.AvailableUnits[this.currentUnit].SettlerAmount;
        Player.SP.CurrentPlayerData = pd;

        // A queue entry is added with zero times, zero skip cost and an empty Ident; only UnitID
        // is filled, which is what UpdateInfo reads to draw the slot picture.
        Barracks.ProductionUnit data;
        data = new Barracks.ProductionUnit();
        data.EndTime = 0;
        data.Ident = string.Empty;
        data.SkipCosts = 0;
        data.StartTime = 0;
        data.UnitID = this.currentUnit;
        Barracks.SP.GetBarrackInfo(this.actualBuildingID).ProductionUnits.Add(data);

        // Paying with coins leaves storage untouched. Otherwise each of the twelve listed types is
        // read, lowered by the unit's cost and stored back into the dictionary, for example 300
        // oil with a cost of 120 leaves 180; a cost of 0 leaves the amount unchanged.
        if (!withCoins)
        {
            Storage.StorageData storageData;
            storageData = Storage.SP.StorageResources[GameResources.RessourceTyp.hydrogen];
            storageData.Amount = storageData.Amount - Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Hydrogen;
            Storage.SP.StorageResources[GameResources.RessourceTyp.hydrogen] = storageData;
            storageData = Storage.SP.StorageResources[GameResources.RessourceTyp.oil];
            storageData.Amount = storageData.Amount - Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Oil;
            Storage.SP.StorageResources[GameResources.RessourceTyp.oil] = storageData;
            storageData = Storage.SP.StorageResources[GameResources.RessourceTyp.mineral];
            storageData.Amount = storageData.Amount - Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Mineral;
            Storage.SP.StorageResources[GameResources.RessourceTyp.mineral] = storageData;
            storageData = Storage.SP.StorageResources[GameResources.RessourceTyp.water];
            storageData.Amount = storageData.Amount - Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Water;
            Storage.SP.StorageResources[GameResources.RessourceTyp.water] = storageData;
            storageData = Storage.SP.StorageResources[GameResources.RessourceTyp.ironOre];
            storageData.Amount = storageData.Amount - Barracks.SP.AvailableUnits[this.currentUnit].Ressources.IronOre;
            Storage.SP.StorageResources[GameResources.RessourceTyp.ironOre] = storageData;
            storageData = Storage.SP.StorageResources[GameResources.RessourceTyp.algae];
            storageData.Amount = storageData.Amount - Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Algae;
            Storage.SP.StorageResources[GameResources.RessourceTyp.algae] = storageData;
            storageData = Storage.SP.StorageResources[GameResources.RessourceTyp.proteinPowder];
            storageData.Amount = storageData.Amount - Barracks.SP.AvailableUnits[this.currentUnit].Ressources.ProteinPowder;
            Storage.SP.StorageResources[GameResources.RessourceTyp.proteinPowder] = storageData;
            storageData = Storage.SP.StorageResources[GameResources.RessourceTyp.fuel];
            storageData.Amount = storageData.Amount - Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Fuel;
            Storage.SP.StorageResources[GameResources.RessourceTyp.fuel] = storageData;
            storageData = Storage.SP.StorageResources[GameResources.RessourceTyp.crystal];
            storageData.Amount = storageData.Amount - Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Crystal;
            Storage.SP.StorageResources[GameResources.RessourceTyp.crystal] = storageData;
            storageData = Storage.SP.StorageResources[GameResources.RessourceTyp.energyDrink];
            storageData.Amount = storageData.Amount - Barracks.SP.AvailableUnits[this.currentUnit].Ressources.EnergyDrink;
            Storage.SP.StorageResources[GameResources.RessourceTyp.energyDrink] = storageData;
            storageData = Storage.SP.StorageResources[GameResources.RessourceTyp.ammo];
            storageData.Amount = storageData.Amount - Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Ammo;
            Storage.SP.StorageResources[GameResources.RessourceTyp.ammo] = storageData;
            storageData = Storage.SP.StorageResources[GameResources.RessourceTyp.gas];
            storageData.Amount = storageData.Amount - Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Gas;
            Storage.SP.StorageResources[GameResources.RessourceTyp.gas] = storageData;
        }

        // After this step ListBuildingId always equals actualBuildingID, whether it was empty,
        // pointed at another building or already matched.
        if (NetworkFunctionsBarracks.SP.ListBuildingId.Length == 0 || NetworkFunctionsBarracks.SP.ListBuildingId != this.actualBuildingID)
        {
            NetworkFunctionsBarracks.SP.ListBuildingId = this.actualBuildingID;
        }

        // Each queued unit adds one ProductionListData with the unit type and WithCoins as 1 or 0
        // to CurrentProductionList on the barracks network singleton; this method sends no
        // barracks request itself.
        NetworkFunctionsBarracks.ProductionListData prodData = new NetworkFunctionsBarracks.ProductionListData();
        prodData.Type = this.currentUnit;
        if (withCoins)
        {
            prodData.WithCoins = 1;
        }
        else
        {
            prodData.WithCoins = 0;
        }
        NetworkFunctionsBarracks.SP.CurrentProductionList.Add(prodData);

        // PlayerHUD is called on the player network singleton, then UpdateInfo redraws the slots
        // from the grown ProductionUnits list, so the new unit shows up in the next free slot at
        // once.
        NetworkFunctionsPlayer.SP.PlayerHUD();
        this.UpdateInfo();
    }

    /// <summary>
    /// Confirm_s the produce with coins.
    /// </summary>
    public void ProduceWithCoins()
    {
        // Returns to the building overview menu first, then queues the unit with withCoins set to
        // true, which skips the storage deduction in UpdateProductionList.
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
        this.UpdateProductionList(true);
    }

    /// <summary>
    /// Scrolls backwards
    /// </summary>
    /// <param name="offset">The offset.</param>
    public void ScrollBack(float offset)
    {
        // The panel moves right by offset while its clipOffset moves left by the same amount, so
        // the clip area stays in place on screen and only the content slides; offset 19.2 adds
        // 19.2 to x and subtracts 19.2 from clipOffset.x.
        this.AvailableUnitsScrollview.localPosition = new Vector3(this.AvailableUnitsScrollview.localPosition.x + offset, this.AvailableUnitsScrollview.localPosition.y, this.AvailableUnitsScrollview.localPosition.z);
        this.AvailableUnitsScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(this.AvailableUnitsScrollview.GetComponent<UIPanel>().clipOffset.x - offset, this.AvailableUnitsScrollview.GetComponent<UIPanel>().clipOffset.y);
    }

    /// <summary>
    /// Scrolls forward
    /// </summary>
    /// <param name="offset">The offset.</param>
    public void ScrollForward(float offset)
    {
        // Mirror of ScrollBack: the panel x drops by offset and clipOffset.x rises by the same
        // amount, keeping the two in step.
        this.AvailableUnitsScrollview.localPosition = new Vector3(this.AvailableUnitsScrollview.localPosition.x - offset, this.AvailableUnitsScrollview.localPosition.y, this.AvailableUnitsScrollview.localPosition.z);
        this.AvailableUnitsScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(this.AvailableUnitsScrollview.GetComponent<UIPanel>().clipOffset.x + offset, this.AvailableUnitsScrollview.GetComponent<UIPanel>().clipOffset.y);
    }

    /// <summary>
    /// Sets the production Units
    /// </summary>
    public void SetAvailableUnits()
    {
        // On a rebuild the old buttons and the old grid clone are destroyed and the scroll
        // position and clip offset return to zero, so repeated calls neither stack buttons nor
        // keep a stale scroll offset.
        if (this.unitButtons.Count > 0)
        {
            this.unitButtons.ForEach(obj => Destroy(obj));
            this.unitButtons.Clear();
            Destroy(this.itemGrid);
            this.AvailableUnitsScrollview.localPosition = new Vector3();
            this.AvailableUnitsScrollview.GetComponent<UIPanel>().clipOffset = new Vector2();
        }

        // A fresh grid is cloned from the ItemGrid prefab and placed under the scroll view; scale
        // and local position are reset because assigning transform.parent keeps the world
        // transform of the clone.
        this.itemGrid = Instantiate(this.ItemGrid, Vector3.zero, Quaternion.identity) as GameObject;
        this.itemGrid.transform.parent = this.AvailableUnitsScrollview;
        this.itemGrid.transform.localScale = new Vector3(1, 1, 1);
        this.itemGrid.transform.localPosition = Vector3.zero;
        this.itemGrid.name = "ItemGrid";

        // centerIndex is the button to scroll to after building the strip; it stays -1 when no
        // button qualifies, and then the strip keeps its zeroed position.
        int centerIndex = -1;
        
        Player.PlayerData pd = Player.SP.CurrentPlayerData;
        if (pd.Tutorial.IsTutorial)
        {
            this.AvailableUnitsScrollview.GetComponent<UIScrollView>().enabled = false;
        }
        else
        {
            this.AvailableUnitsScrollview.GetComponent<UIScrollView>().enabled = true;
        }

        // The unit types are copied from the AvailableUnits values into a list so they can be
        // walked by position j, in the dictionary's enumeration order.
        List<int> unitTypeList = new List<int>();
        foreach (KeyValuePair<int, FightingUnits.FightingUnitData> kp in Barracks.SP.AvailableUnits)
        {
            unitTypeList.Add(kp.Value.Type);
        }

        // With fewer than 5 types the buttons are doubled, so 3 types give 6 buttons in the order
        // A B C A B C; with 5 or more there is one button per type, and with no types no button is
        // created.
        int loops = unitTypeList.Count;

        if (unitTypeList.Count < 5)
        {
            loops = unitTypeList.Count * 2;
        }

        int j = 0;
        // lvlMin starts at 1000 as a ceiling, so without a requested unitId the first unit whose
        // Level is below 1000 becomes the first centering candidate.
        int lvlMin = 1000;

        // Just for endless scrolling
        for (int i = 0; i < loops; i++)
        {
            // Each button is cloned from UnitButtonPrefab under the grid clone, with scale and
            // local position reset after parenting, like the grid itself.
            GameObject unit = Instantiate(this.UnitButtonPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            unit.transform.parent = this.itemGrid.transform;
            unit.transform.localScale = new Vector3(1F, 1F, 1F);
            unit.transform.localPosition = Vector3.zero;

            bool available = false;
            // available is true only for the button whose type equals currentUnit; right after
            // Init currentUnit is -1, so no button is marked.
            if (Barracks.SP.AvailableUnits[unitTypeList[j]].Type == this.currentUnit)
            {
                available = true;
            }

            // The owned count from FightingUnitsInformation is passed when the type has an entry
            // there; otherwise 0 is passed as the count.
            if (FightingUnits.SP.FightingUnitsInformation.ContainsKey(unitTypeList[j]))
            {
                unit.GetComponent<UnitsChildren>().SetUnitData(Barracks.SP.AvailableUnits[unitTypeList[j]].Name, FightingUnits.SP.FightingUnitsInformation[Barracks.SP.AvailableUnits[unitTypeList[j]].Type].Number, Barracks.SP.AvailableUnits[unitTypeList[j]].Type, Barracks.SP.AvailableUnits[unitTypeList[j]].BuildingLevel, Building.SP.SectorBuildings[this.actualBuildingID].Level, Building.SP.SectorBuildings[this.actualBuildingID].Name, Barracks.SP.AvailableUnits[unitTypeList[j]].UpgradeStep, available, this.itemGrid.transform.position);
            }
            else
            {
                unit.GetComponent<UnitsChildren>().SetUnitData(Barracks.SP.AvailableUnits[unitTypeList[j]].Name, 0, Barracks.SP.AvailableUnits[unitTypeList[j]].Type, Barracks.SP.AvailableUnits[unitTypeList[j]].BuildingLevel, Building.SP.SectorBuildings[this.actualBuildingID].Level, Building.SP.SectorBuildings[this.actualBuildingID].Name, Barracks.SP.AvailableUnits[unitTypeList[j]].UpgradeStep, available, this.itemGrid.transform.position);
            }

            // lvlPrio is the unit's BuildingLevel, but any level of 10 or more becomes 900; the
            // button name is minus that value, so level 3 gives "-3" and level 12 gives "-900".
            int lvlPrio = Barracks.SP.AvailableUnits[unitTypeList[j]].BuildingLevel;
            if (Barracks.SP.AvailableUnits[unitTypeList[j]].BuildingLevel >= 10)
            {
                lvlPrio = 900;
            }

            // When SetUnitID(int) stored a type, the first button of that type is centered.
            // Otherwise the button with the lowest Level wins and ties keep the earliest, so
            // levels 4, 2, 2 pick the second button, and a doubled copy never replaces its first
            // appearance.
            if (this.unitId > -1)
            {
                if (centerIndex < 0)
                {
                    if (Barracks.SP.AvailableUnits[unitTypeList[j]].Type == this.unitId)
                    {
                        centerIndex = i;
                        lvlMin = Barracks.SP.AvailableUnits[unitTypeList[j]].Level;
                    }
                }
            }
            else
            {
                if (Barracks.SP.AvailableUnits[unitTypeList[j]].Level < lvlMin)
                {
                    centerIndex = i;
                    lvlMin = Barracks.SP.AvailableUnits[unitTypeList[j]].Level;
                }
            }

            // Descending order for wrap sorting
            unit.name = (-lvlPrio).ToString();
            // j runs through the type list and wraps to 0 after the last type, which produces the
            // repetition; with 3 types j takes the values 0, 1, 2, 0, 1, 2 over 6 buttons.
            if (j < unitTypeList.Count - 1)
            {
                j++;
            }
            else
            {
                j = 0;
            }

            this.unitButtons.Add(unit);
        }

        // The wrap content reorders its children only once all buttons exist and carry their
        // names.
        this.itemGrid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();

        // The scroll view is shifted so the chosen button sits at the centre: its x becomes minus
        // the button's local x and clipOffset.x becomes plus it, so a button at x 360 gives -360
        // and 360. Any exception is logged as a warning and the strip stays as built.
        if (centerIndex > -1)
        {
            if (centerIndex < this.unitButtons.Count)
            {
                try
                {
                    this.AvailableUnitsScrollview.localPosition = new Vector3(this.unitButtons[centerIndex].transform.localPosition.x * -1, this.AvailableUnitsScrollview.localPosition.y, this.AvailableUnitsScrollview.localPosition.z);
                    this.AvailableUnitsScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(this.unitButtons[centerIndex].transform.localPosition.x, this.AvailableUnitsScrollview.GetComponent<UIPanel>().clipOffset.y);
                }
                catch (System.Exception ex)
                {
                    Debug.LogWarning(ex);
                }
            }
        }
    }

    /// <summary>
    /// sets the instance
    /// </summary>
    public void SetInstance()
    {
        // The first component calling this becomes SP; later calls from other instances leave SP
        // unchanged.
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// Sets the index of the current Production
    /// </summary>
    /// <param name="i">index</param>
    public void SetProductionIndex(int i)
    {
        // Stores the queue position chosen through a slot and refreshes timers and skip cost;
        // SetProductionUnit puts it back to 0 when it is -1 or past the end of the queue.
        this.currentProduction = i;
        this.SetProductionUnit();
    }

    /// <summary>
    /// Sets the Unit ID
    /// </summary>
    /// <param name="id">Unit ID</param>
    public void SetUnitID(int id)
    {
        // unitId only decides which button SetAvailableUnits centers the next time it runs; it
        // does not change currentUnit or the selected button.
        this.unitId = id;
    }

    /// <summary>
    /// sets the id of the current unit
    /// </summary>
    /// <param name="i">index</param>
    /// <param name="box">selected unit button</param>
    public void SetUnitID(int i, GameObject box)
    {
        // Picking the already selected unit does nothing. Otherwise every button loses its shine
        // and gets a background sprite depending on IsLocked, then the chosen box gets the shine
        // and, only when it is not locked, the selected background.
        if (this.currentUnit != i)
        {
            this.currentUnit = i;

            for (int k = 0; k < this.unitButtons.Count; k++)
            {
                if (this.unitButtons[k].GetComponent<UnitsChildren>().IsLocked())
                {
                    this.unitButtons[k].GetComponent<UnitsChildren>().SlotBG.spriteName = "Karte_i";
                }
                else
                {
                    this.unitButtons[k].GetComponent<UnitsChildren>().SlotBG.spriteName = "Karte_n";
                }

                this.unitButtons[k].GetComponent<UnitsChildren>().Shine.SetActive(false);
            }

            box.GetComponent<UnitsChildren>().Shine.SetActive(true);

            if (!box.GetComponent<UnitsChildren>().IsLocked())
            {
                box.GetComponent<UnitsChildren>().SlotBG.spriteName = "Karte_s";
            }

            // With currentUnit changed, SetCurrentUnit rebuilds the cost icons, the start button
            // sprite, the settler label and the build time for the new unit.
            this.SetCurrentUnit();
        }
    }

    /// <summary>
    /// updates the production visuals
    /// </summary>
    public void UpdateInfo()
    {
        // All slots are destroyed and rebuilt on each call. Their number is
        // Barracks.ProductionSlots: the first comes from FirstSlot under ProductionSlots at local
        // position (-240, 2, 0), the rest from SlotPrefab under AvailableSlotsGrid, which places
        // them.
        if (this.slots.Count > 0)
        {
            this.slots.ForEach(obj => Destroy(obj));
            this.slots.Clear();
        }
        for (int i = 0; i < Barracks.ProductionSlots; i++)
        {
            GameObject slot;
            if (i == 0)
            {
                slot = Instantiate(this.FirstSlot, Vector3.zero, Quaternion.identity) as GameObject;
                slot.transform.parent = this.ProductionSlots.transform;
                slot.transform.localPosition = new Vector3(-240, 2, 0);
            }
            else
            {
                slot = Instantiate(this.SlotPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                slot.transform.parent = this.AvailableSlotsGrid.transform;
                slot.transform.localPosition = Vector3.zero;
            }

            slot.transform.localScale = new Vector3(1F, 1F, 1F);

            // Each slot falls into one of three states: queued unit, free usable slot, or slot
            // beyond MaxProductions. With 5 slots, a maximum of 3 and 1 queued unit, slot 1 shows
            // the unit, slots 2 and 3 show their numbers at alpha 0.75, slots 4 and 5 at alpha
            // 0.3.
            if (i < Barracks.SP.GetBarrackInfo(this.actualBuildingID).MaxProductions)
            {
                if (i < Barracks.SP.GetBarrackInfo(this.actualBuildingID).ProductionUnits.Count)
                {
                    slot.GetComponent<SlotChildren>().Picture.SetActive(true);
                    slot.GetComponent<SlotChildren>().Picture.GetComponent<UISprite>().enabled = true;
                    // The picture sprite name is "Unit_" plus the queued UnitID; the first slot
                    // gets a 143 by 133 picture, all later slots 80 by 61.
                    slot.GetComponent<SlotChildren>().Picture.GetComponent<UISprite>().spriteName = "Unit_" + Barracks.SP.GetBarrackInfo(this.actualBuildingID).ProductionUnits[i].UnitID;
                    slot.GetComponent<SlotChildren>().SlotIndex.GetComponent<UILabel>().enabled = false;
                    if (i == 0)
                    {
                        slot.GetComponent<SlotChildren>().Picture.GetComponent<UISprite>().width = 143;
                        slot.GetComponent<SlotChildren>().Picture.GetComponent<UISprite>().height = 133;
                    }
                    else
                    {
                        slot.GetComponent<SlotChildren>().Picture.GetComponent<UISprite>().width = 80;
                        slot.GetComponent<SlotChildren>().Picture.GetComponent<UISprite>().height = 61;
                    }

                    slot.GetComponent<SlotChildren>().ProdIndex = i;
                    // Only queued slots after the first get an active close button; the first
                    // slot, which carries the progress bar, has its close button disabled.
                    if (i != 0)
                    {
                        slot.GetComponent<SlotChildren>().Close.GetComponent<UIFilledSprite>().enabled = true;
                        slot.GetComponent<SlotChildren>().Close.GetComponent<UIButton>().enabled = true;
                        slot.GetComponent<SlotChildren>().SlotBG.GetComponent<UISprite>().spriteName = "produktionsslot_n";
                    }
                    else
                    {
                        slot.GetComponent<SlotChildren>().Close.GetComponent<UIFilledSprite>().enabled = false;
                        slot.GetComponent<SlotChildren>().Close.GetComponent<UIButton>().enabled = false;
                        slot.GetComponent<SlotChildren>().SlotBG.GetComponent<UISprite>().spriteName = "produktionsslot_a";
                    }
                }
                else
                {
                    slot.GetComponent<SlotChildren>().Picture.GetComponent<UISprite>().enabled = false;
                    slot.GetComponent<SlotChildren>().Close.GetComponent<UIFilledSprite>().enabled = false;
                    slot.GetComponent<SlotChildren>().Close.GetComponent<UIButton>().enabled = false;
                    slot.GetComponent<SlotChildren>().SlotIndex.GetComponent<UILabel>().enabled = true;
                    slot.GetComponent<SlotChildren>().SlotIndex.GetComponent<UILabel>().text = (i + 1).ToString();
                    slot.GetComponent<SlotChildren>().SlotIndex.GetComponent<UILabel>().color = new Color(1, 1, 1, 0.75F);
                    slot.GetComponent<SlotChildren>().SlotBG.GetComponent<UISprite>().spriteName = "produktionsslot_n";
                }
            }
            else
            {
                slot.GetComponent<SlotChildren>().Picture.GetComponent<UISprite>().enabled = false;
                slot.GetComponent<SlotChildren>().Close.GetComponent<UIFilledSprite>().enabled = false;
                slot.GetComponent<SlotChildren>().Close.GetComponent<UIButton>().enabled = false;
                slot.GetComponent<SlotChildren>().SlotIndex.GetComponent<UILabel>().enabled = true;
                slot.GetComponent<SlotChildren>().SlotIndex.GetComponent<UILabel>().text = (i + 1).ToString();
                slot.GetComponent<SlotChildren>().SlotIndex.GetComponent<UILabel>().color = new Color(1, 1, 1, 0.3F);
                slot.GetComponent<SlotChildren>().SlotBG.GetComponent<UISprite>().spriteName = "produktionsslot_i";
            }

            // Slot names use a letter from i + 65 as a character, so the slots are named slots_A,
            // slots_B, slots_C and so on in order.
            slot.name = "slots_" + (char)(i + 65);
            this.slots.Add(slot);
        }

        // repositionNow asks the grid to lay out the newly added slots on its next update.
        this.AvailableSlotsGrid.GetComponent<UIGrid>().repositionNow = true;

        // For buttons whose Level object is inactive, the owned count is refreshed whenever
        // FightingUnitsInformation holds a Number above 0 for its type; counts of 0 leave the
        // button as it was.
        for (int i = 0; i < this.unitButtons.Count; i++)
        {
            if (!this.unitButtons[i].GetComponent<UnitsChildren>().Level.activeSelf)
            {
                if (FightingUnits.SP.FightingUnitsInformation.ContainsKey(this.unitButtons[i].GetComponent<UnitsChildren>().GetUnitType()))
                {
                    if (FightingUnits.SP.FightingUnitsInformation[this.unitButtons[i].GetComponent<UnitsChildren>().GetUnitType()].Number > 0)
                    {
                        this.unitButtons[i].GetComponent<UnitsChildren>().UpdateAmount(FightingUnits.SP.FightingUnitsInformation[this.unitButtons[i].GetComponent<UnitsChildren>().GetUnitType()].Number);
                    }
                }
            }
        }

        // SetProductionUnit writes into slots[0], so it must run after the slot loop above has
        // rebuilt the slots.
        this.SetProductionUnit();
        this.SetCurrentUnit();

        // Only the first call after Init reveals the content and hides the loader; later calls
        // find the content already active and leave both alone.
        if (!this.ContentObject.activeSelf)
        {
            BuildingOverviewWindow.SP.LoaderBG.SetActive(false);
            this.ContentObject.SetActive(true);
        }
    }

    /// <summary>
    /// Sets the current unit
    /// </summary>
    private void SetCurrentUnit()
    {
        // Only a currentUnit above 0 that exists in AvailableUnits is shown, so -1 and 0 both
        // leave the cost panel, start button and labels as they were.
        if (this.currentUnit > 0)
        {
            if (Barracks.SP.AvailableUnits.ContainsKey(this.currentUnit))
            {
                // The resource icons are rebuilt for each selected unit, one per non-zero cost.
                this.resources.ForEach(obj => Destroy(obj));
                // After Clear the list is empty, so the branch below creates one icon for each
                // non-zero cost.
                this.resources.Clear();
                if (this.resources.Count == 0)
                {
                    // Icons are added in a fixed order, coins first and then the resource types;
                    // the icon suffix numbers follow their own order, for example crystal is added
                    // after fuel but uses suffix 3.
                    if (Barracks.SP.AvailableUnits[this.currentUnit].Coins > 0)
                    {
                        this.SetResource(GameResources.RessourceTyp.coins, Barracks.SP.AvailableUnits[this.currentUnit].Coins, "Icon_coin");
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Hydrogen > 0)
                    {
                        this.SetResource(GameResources.RessourceTyp.hydrogen, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Hydrogen, "ressourceIcon_" + 0);
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Oil > 0)
                    {
                        this.SetResource(GameResources.RessourceTyp.oil, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Oil, "ressourceIcon_" + 1);
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Mineral > 0)
                    {
                        this.SetResource(GameResources.RessourceTyp.mineral, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Mineral, "ressourceIcon_" + 2);
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Water > 0)
                    {
                        this.SetResource(GameResources.RessourceTyp.water, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Water, "ressourceIcon_" + 4);
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.IronOre > 0)
                    {
                        this.SetResource(GameResources.RessourceTyp.ironOre, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.IronOre, "ressourceIcon_" + 5);
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Algae > 0)
                    {
                        this.SetResource(GameResources.RessourceTyp.algae, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Algae, "ressourceIcon_" + 6);
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.ProteinPowder > 0)
                    {
                        this.SetResource(GameResources.RessourceTyp.proteinPowder, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.ProteinPowder, "ressourceIcon_" + 7);
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Fuel > 0)
                    {
                        this.SetResource(GameResources.RessourceTyp.fuel, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Fuel, "ressourceIcon_" + 8);
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Crystal > 0)
                    {
                        this.SetResource(GameResources.RessourceTyp.crystal, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Crystal, "ressourceIcon_" + 3);
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.EnergyDrink > 0)
                    {
                        this.SetResource(GameResources.RessourceTyp.energyDrink, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.EnergyDrink, "ressourceIcon_" + 9);
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Ammo > 0)
                    {
                        this.SetResource(GameResources.RessourceTyp.ammo, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Ammo, "ressourceIcon_" + 10);
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Gas > 0)
                    {
                        this.SetResource(GameResources.RessourceTyp.gas, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Gas, "ressourceIcon_" + 11);
                    }
                }
                else
                {
                    int i = 0;
                    if (Barracks.SP.AvailableUnits[this.currentUnit].Coins > 0)
                    {
                        this.resources[i].GetComponent<ResourceChildren>().SetResourceData(GameResources.RessourceTyp.coins, Barracks.SP.AvailableUnits[this.currentUnit].Coins, "Icon_coin");
                        i++;
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Hydrogen > 0)
                    {
                        this.resources[i].GetComponent<ResourceChildren>().SetResourceData(GameResources.RessourceTyp.hydrogen, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Hydrogen, "ressourceIcon_" + 0);
                        i++;
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Oil > 0)
                    {
                        this.resources[i].GetComponent<ResourceChildren>().SetResourceData(GameResources.RessourceTyp.oil, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Oil, "ressourceIcon_" + 1);
                        i++;
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Mineral > 0)
                    {
                        this.resources[i].GetComponent<ResourceChildren>().SetResourceData(GameResources.RessourceTyp.mineral, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Mineral, "ressourceIcon_" + 2);
                        i++;
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Water > 0)
                    {
                        this.resources[i].GetComponent<ResourceChildren>().SetResourceData(GameResources.RessourceTyp.water, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Water, "ressourceIcon_" + 4);
                        i++;
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.IronOre > 0)
                    {
                        this.resources[i].GetComponent<ResourceChildren>().SetResourceData(GameResources.RessourceTyp.ironOre, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.IronOre, "ressourceIcon_" + 5);
                        i++;
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Algae > 0)
                    {
                        this.resources[i].GetComponent<ResourceChildren>().SetResourceData(GameResources.RessourceTyp.algae, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Algae, "ressourceIcon_" + 6);
                        i++;
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.ProteinPowder > 0)
                    {
                        this.resources[i].GetComponent<ResourceChildren>().SetResourceData(GameResources.RessourceTyp.proteinPowder, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.ProteinPowder, "ressourceIcon_" + 7);
                        i++;
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Fuel > 0)
                    {
                        this.resources[i].GetComponent<ResourceChildren>().SetResourceData(GameResources.RessourceTyp.fuel, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Fuel, "ressourceIcon_" + 8);
                        i++;
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Crystal > 0)
                    {
                        this.resources[i].GetComponent<ResourceChildren>().SetResourceData(GameResources.RessourceTyp.crystal, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Crystal, "ressourceIcon_" + 3);
                        i++;
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.EnergyDrink > 0)
                    {
                        this.resources[i].GetComponent<ResourceChildren>().SetResourceData(GameResources.RessourceTyp.energyDrink, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.EnergyDrink, "ressourceIcon_" + 9);
                        i++;
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Ammo > 0)
                    {
                        this.resources[i].GetComponent<ResourceChildren>().SetResourceData(GameResources.RessourceTyp.ammo, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Ammo, "ressourceIcon_" + 10);
                        i++;
                    }

                    if (Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Gas > 0)
                    {
                        this.resources[i].GetComponent<ResourceChildren>().SetResourceData(GameResources.RessourceTyp.gas, Barracks.SP.AvailableUnits[this.currentUnit].Ressources.Gas, "ressourceIcon_" + 11);
                        i++;
                    }
                }

                // The resource grid is told to lay out the new icons on its next update.
                this.RessourceGrid.repositionNow = true;

                // The start button sprite mirrors the first two checks in Produce: one sprite when
                // the building level is too low, another when the level suffices but settlers are
                // short, and the normal one otherwise.
                if (Barracks.SP.AvailableUnits[this.currentUnit].BuildingLevel <= Building.SP.SectorBuildings[this.actualBuildingID].Level)
                {
                    if (Barracks.SP.AvailableUnits[this.currentUnit].SettlerAmount > Player.SP.CurrentPlayerData.SettlerAmount - Player.SP.CurrentPlayerData.RealSettler)
                    {
                        this.StartBTN.spriteName = "b_large_red_n";
                    }
                    else
                    {
                        this.StartBTN.spriteName = "b_normal_n";
                    }
                }
                else
                {
                    this.StartBTN.spriteName = "b_normal_i";
                }

                // With too few free settlers the label turns red and shows free over needed, with
                // free clamped at 0, so 20 settlers with 22 used and a need of 5 shows "0/5";
                // otherwise it turns green and shows only the need.
                if (Barracks.SP.AvailableUnits[this.currentUnit].SettlerAmount > Player.SP.CurrentPlayerData.SettlerAmount - Player.SP.CurrentPlayerData.RealSettler)
                {
                    this.UnitSettlers.color = Color.red;
                    var freeSettler = Player.SP.CurrentPlayerData.SettlerAmount - Player.SP.CurrentPlayerData.RealSettler;
                    if (freeSettler < 0)
                    {
                        freeSettler = 0;
                    }

                    this.UnitSettlers.text = freeSettler.ToString("n0", Player.SP.Culture_Info) + "/" + Barracks.SP.AvailableUnits[this.currentUnit].SettlerAmount.ToString("n0", Player.SP.Culture_Info);
                }
                else
                {
                    this.UnitSettlers.color = Color.green;
                    this.UnitSettlers.text = Barracks.SP.AvailableUnits[this.currentUnit].SettlerAmount.ToString("n0", Player.SP.Culture_Info);
                }

                // The unit's build time is shown in hours, minutes and seconds, while the queue
                // timers use minutes and seconds only.
                this.UnitTime.text = TimeAddon.ConvertSecondsToTimeString(Barracks.SP.AvailableUnits[this.currentUnit].BuildDuration, TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
            }
        }
    }

    /// <summary>
    /// Sets the production Unit
    /// </summary>
    private void SetProductionUnit()
    {
        // The first TimeEvents and TimeAll entries whose ObjectReference is this building give
        // timeIndex and timeAllIndex; if no entry matches, each index keeps its previous value.
        if (Barracks.SP.GetBarrackInfo(this.actualBuildingID).ProductionUnits.Count > 0)
        {
            for (int i = 0; i < Barracks.SP.TimeEvents.Count; i++)
            {
                if (Barracks.SP.TimeEvents[i].ObjectReference == this.actualBuildingID)
                {
                    this.timeIndex = i;
                    break;
                }
            }

            for (int i = 0; i < Barracks.SP.TimeAll.Count; i++)
            {
                if (Barracks.SP.TimeAll[i].ObjectReference == this.actualBuildingID)
                {
                    this.timeAllIndex = i;
                    break;
                }
            }

            // With at least one queued unit the details panel is shown and its disabled
            // counterpart hidden; an empty queue does the opposite in the else branch.
            this.ProductionDetails.SetActive(true);
            this.ProductionDetailsDisabled.SetActive(false);

            // currentProduction falls back to 0 when it is -1 or past the end, so with 2 queued
            // units a stored position of 3 becomes 0.
            if (this.currentProduction == -1 || this.currentProduction >= Barracks.SP.GetBarrackInfo(this.actualBuildingID).ProductionUnits.Count)
            {
                this.currentProduction = 0;
            }

            // Remaining time is EndTime minus the current timestamp, and progress is elapsed over
            // total: start 1000, end 1600 and now 1300 give a bar value of 0.5 and 300 seconds
            // remaining.
            if (this.timeIndex < Barracks.SP.TimeEvents.Count)
            {
                this.time = Barracks.SP.TimeEvents[this.timeIndex].EndTime - TimerController.GetTimestamp();
                this.ProductionUnitTime.text = Translation.SP.GetTranslation("TIME_FIRST_SLOT") + "\n" + TimeAddon.ConvertSecondsToTimeString(Mathf.FloorToInt(this.time), TimeAddon.TimeFormatOptions.MinutesSeconds);
                // slots[0] only exists after UpdateInfo has built the slots, so this method relies
                // on being called from UpdateInfo or after it.
                this.slots[0].GetComponent<SlotChildren>().ProductionBar.gameObject.SetActive(true);
                this.slots[0].GetComponent<SlotChildren>().ProductionBar.value = (float)(((double)TimerController.GetTimestamp() - (double)Barracks.SP.TimeEvents[this.timeIndex].StartTime) / ((double)Barracks.SP.TimeEvents[this.timeIndex].EndTime - (double)Barracks.SP.TimeEvents[this.timeIndex].StartTime));
                this.slots[0].GetComponent<SlotChildren>().ProductionTime.text = TimeAddon.ConvertSecondsToTimeString(Mathf.FloorToInt(this.time), TimeAddon.TimeFormatOptions.MinutesSeconds);
                // The queue total comes from the TimeAll entry at timeAllIndex in the same way,
                // EndTime minus now.
                this.timeAll = Barracks.SP.TimeAll[this.timeAllIndex].EndTime - TimerController.GetTimestamp();
                this.ProductionAllUnitsTime.text = Translation.SP.GetTranslation("TIME_ALL_SLOTS") + "\n" + TimeAddon.ConvertSecondsToTimeString(Mathf.FloorToInt(this.timeAll), TimeAddon.TimeFormatOptions.MinutesSeconds);
                // The cost labels use plain ToString, unlike the popups, which format with "n0" in
                // the player's culture.
                this.ProductionFinishAllCosts.text = Barracks.SP.GetBarrackInfo(this.actualBuildingID).TotalSkipCosts.ToString();
                this.ProductionFinishCosts.text = Barracks.SP.GetBarrackInfo(this.actualBuildingID).ProductionUnits[this.currentProduction].SkipCosts.ToString();
            }
        }
        else
        {
            this.ProductionDetails.SetActive(false);
            this.ProductionDetailsDisabled.SetActive(true);
        }
    }

    /// <summary>
    /// Sets the resource.
    /// </summary>
    /// <param name="id">The resource id.</param>
    /// <param name="amount">The resource amount.</param>
    /// <param name="icon">The resource icon name.</param>
    private void SetResource(GameResources.RessourceTyp id, int amount, string icon)
    {
        // Each cost icon is cloned from RessourcePrefab under RessourceGrid and named by its
        // position in the list, so the first is ressource_0 and the next ressource_1.
        GameObject res = Instantiate(this.RessourcePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        res.transform.parent = this.RessourceGrid.transform;
        res.transform.localScale = new Vector3(1, 1, 1);
        res.transform.localPosition = Vector3.zero;

        res.GetComponent<ResourceChildren>().SetResourceData(id, amount, icon);
        res.name = "ressource_" + this.resources.Count;
        this.resources.Add(res);
    }

    /// <summary>
    /// Update
    /// </summary>
    private void Update()
    {
        // Timers run only once a queue position is set. time and timeAll count down by
        // Time.deltaTime from the values SetProductionUnit computed, while the bar re-reads the
        // timestamp every frame; once a value drops below 0 its text stops updating.
        if (this.currentProduction > -1)
        {
            if (this.time >= 0)
            {
                if (this.timeIndex < Barracks.SP.TimeEvents.Count)
                {
                    this.ProductionUnitTime.text = Translation.SP.GetTranslation("TIME_FIRST_SLOT") + "\n" + TimeAddon.ConvertSecondsToTimeString(Mathf.FloorToInt(this.time), TimeAddon.TimeFormatOptions.MinutesSeconds);
                    this.slots[0].GetComponent<SlotChildren>().ProductionBar.value = (float)(((double)TimerController.GetTimestamp() - (double)Barracks.SP.TimeEvents[this.timeIndex].StartTime) / ((double)Barracks.SP.TimeEvents[this.timeIndex].EndTime - (double)Barracks.SP.TimeEvents[this.timeIndex].StartTime));
                    this.slots[0].GetComponent<SlotChildren>().ProductionTime.text = TimeAddon.ConvertSecondsToTimeString(Mathf.FloorToInt(this.time), TimeAddon.TimeFormatOptions.MinutesSeconds);
                    this.time -= Time.deltaTime;
                }
                else
                {
                    // When timeIndex points past the list, for example after entries were removed
                    // elsewhere, this building's entry is searched again; if none matches the
                    // index stays out of range and the search repeats on the next frame.
                    for (int i = 0; i < Barracks.SP.TimeEvents.Count; i++)
                    {
                        if (Barracks.SP.TimeEvents[i].ObjectReference == this.actualBuildingID)
                        {
                            this.timeIndex = i;
                            break;
                        }
                    }
                }
            }

            if (this.timeAll >= 0)
            {
                if (this.timeAllIndex < Barracks.SP.TimeAll.Count)
                {
                    this.ProductionAllUnitsTime.text = Translation.SP.GetTranslation("TIME_ALL_SLOTS") + "\n" + TimeAddon.ConvertSecondsToTimeString(Mathf.FloorToInt(this.timeAll), TimeAddon.TimeFormatOptions.MinutesSeconds);
                    this.timeAll -= Time.deltaTime;
                }
                else
                {
                    // Same recovery for the queue total: a stale timeAllIndex is replaced by the
                    // position of this building's first TimeAll entry, if there is one.
                    for (int i = 0; i < Barracks.SP.TimeAll.Count; i++)
                    {
                        if (Barracks.SP.TimeAll[i].ObjectReference == this.actualBuildingID)
                        {
                            this.timeAllIndex = i;
                            break;
                        }
                    }
                }
            }
        }

        // Outside the tutorial dragging the strip is switched off while any popup is open and back
        // on when none is; during the tutorial the flag keeps whatever Init or SetAvailableUnits
        // set.
        Player.PlayerData pd = Player.SP.CurrentPlayerData;
        if (!pd.Tutorial.IsTutorial)
        {
            if (PopupManager.Instance.ActivePopups.Count > 0)
            {
                if (this.AvailableUnitsScrollview.GetComponent<UIScrollView>().enabled)
                {
                    this.AvailableUnitsScrollview.GetComponent<UIScrollView>().enabled = false;
                }
            }
            else
            {
                if (!this.AvailableUnitsScrollview.GetComponent<UIScrollView>().enabled)
                {
                    this.AvailableUnitsScrollview.GetComponent<UIScrollView>().enabled = true;
                }
            }
        }

        // Each frame adds Time.deltaTime to scrollTime; once it exceeds 0.01 s the strip moves
        // 19.2 units and jumpWidth grows by 20. After 10 steps jumpWidth reaches 200 and the
        // movement stops, having travelled 10 times 19.2 = 192 units, at most one step per frame.
        if (this.startBack)
        {
            if (this.jumpWidth < 200f)
            {
                this.scrollTime += Time.deltaTime;

                if (this.scrollTime > 0.01f)
                {
                    this.scrollTime = 0;
                    this.jumpWidth += 20f;
                    this.ScrollBack(19.2f);
                }
            }
            else
            {
                this.jumpWidth = 0;
                this.startBack = false;
            }
        }

        // Forward movement uses the same counters as backward movement; the click handlers refuse
        // to start one direction while the other runs, so the shared jumpWidth and scrollTime are
        // never advanced by both.
        if (this.startForward)
        {
            if (this.jumpWidth < 200f)
            {
                this.scrollTime += Time.deltaTime;

                if (this.scrollTime > 0.01f)
                {
                    this.scrollTime = 0;
                    this.jumpWidth += 20f;
                    this.ScrollForward(19.2f);
                }
            }
            else
            {
                this.jumpWidth = 0;
                this.startForward = false;
            }
        }
    }
}
