/*
 * Drives a tabbed shop window where the player browses and buys buildings, resource packages,
 * shields and a fight-maximum booster. InitShop hides the content and requests the shop overview
 * over the network. SetShopCategory then clears the old tiles, highlights the tabs and builds a
 * fresh grid of tiles for the chosen category, and a coroutine reveals the content panel a few
 * frames later. Selecting a tile fills the detail panel and stores its key in itemId, which the
 * building, resource and shield buy and confirm methods read, so a detail setter must run before
 * its buy path. Purchases are checked locally against coins, levels, storage and building limits,
 * then either sent as network requests, passed to building placement, or answered with a warning
 * popup. The origins fields and the linked menu state let the window return to a remembered tab
 * after a detour, and Update animates the arrow-button scrolling while the shop menu is showing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

/// <summary>
/// The class that handles the functionality of the shop window. Items can be bought here.
/// </summary>
public class ShopWindow : MonoBehaviour
{
    /// <summary>
    /// The singleton instance of the class <see cref="ShopWindow"/>.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static ShopWindow SP;

    /// <summary>
    /// The label of the content object <see cref="ContentBooster"/>.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BoosterContent;

    /// <summary>
    /// The costs label of the content object <see cref="ContentBooster"/>.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BoosterCosts;

    /// <summary>
    /// The button to open the booster info popup.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject BoosterInfoBTN;

    /// <summary>
    /// The item's background of a fight maximum item.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject BoosterItemBG;

    /// <summary>
    /// The panel scrollview of the booster tab.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform BoosterScrollview;

    /// <summary>
    /// The buy button of the content object <see cref="ContentBuilding"/>.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject BuildButton;

    /// <summary>
    /// The amount label of the content object <see cref="ContentBuilding"/>.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BuildingAmount;

    /// <summary>
    /// The duration label of the content object <see cref="ContentBuilding"/>.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BuildingDuration;

    /// <summary>
    /// The panel scrollview of the building tab.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform BuildingScrollview;

    /// <summary>
    /// The size label of the content object <see cref="ContentBuilding"/>.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel BuildingSize;

    /// <summary>
    /// The button to by a fight maximum booster.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject BuyBoosterButton;

    /// <summary>
    /// The background of the buyBooster button.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject BuyBoosterCosts;

    /// <summary>
    /// The booster content game object.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ContentBooster;

    /// <summary>
    /// The building content game object.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ContentBuilding;
    
    /// <summary>
    /// The defense of the player.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ContentDefense;

    /// <summary>
    /// The fight maximum content game object.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ContentFightMaximum;

    /// <summary>
    /// The premium content game object.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ContentPremium;

    /// <summary>
    /// The resource content game object.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ContentResources;

    /// <summary>
    /// The object of the grid costs.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject CostsItem;

    /// <summary>
    /// The grid with property <see cref="UIGrid"/>.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform DetailCostsGrid;

    /// <summary>
    /// This object contains the script WindowHeader.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject HeaderAnimation;

    /// <summary>
    /// The game object of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ItemGrid;

    /// <summary>
    /// This object triggers the open animation.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Loader;

    /// <summary>
    /// The label/icon of the fight maximum item.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject MaximumFightsReached;

    /// <summary>
    /// This object contains the script MenuTabs.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject MenuTabs;

    /// <summary>
    /// This marker show that a new defense buildings are available.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject NewDefenseBuildings;

    /// <summary>
    /// This marker show that a new production buildings are available.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject NewProductionBuildings;

    /// <summary>
    /// This marker show that a new resource buildings are available.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject NewResourceBuildings;

    /// <summary>
    /// This marker show that a new special buildings are available.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject NewSpecialBuildings;

    /// <summary>
    /// This marker show that a new unit production buildings are available.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject NewUnitProduction;

    /// <summary>
    /// The costs of the resource.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ResourceCosts;

    /// <summary>
    /// The resource icon of the detail.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite ResourceIcon;

    /// <summary>
    /// The panel scrollview of the resource tab.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform ResourceScrollview;

    /// <summary>
    /// The amount of the resource in the detail window.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ResourceStorage;

    /// <summary>
    /// The capacity of the resource storage in the detail window.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ResourceStorageCapacity;

    /// <summary>
    /// The costs of the shield.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ShieldCosts;

    /// <summary>
    /// The duration of the shield.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ShieldDuration;

    /// <summary>
    /// The panel scrollview of the shield tab.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform ShieldScrollview;
  
    /// <summary>
    /// The prefab of the building shop item of type <see cref="GameObject"/>.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ShopBuildingItem;

    /// <summary>
    /// The prefab of the fight maximum shop item of type <see cref="GameObject"/>.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ShopFightMaximumItem;

    /// <summary>
    /// The prefab of the resourec shop item of type <see cref="GameObject"/>.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ShopResourceItem;

    /// <summary>
    /// The prefab of the shield shop item of type <see cref="GameObject"/>.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ShopShieldItem;

    /// <summary>
    /// The algae tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabAlgae;

    /// <summary>
    /// The algae powder tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabAlgaePowder;

    /// <summary>
    /// The ammo tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabAmmo;

    /// <summary>
    /// The booster tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabBooster;

    /// <summary>
    /// The building tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabBuilding;

    /// <summary>
    /// The defense tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabDefense;

    /// <summary>
    /// The defense buildings tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabDefenseBuildings;

    /// <summary>
    /// The energy bar tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabEnergyBar;

    /// <summary>
    /// The fight maximum tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabFightMaximum;

    /// <summary>
    /// The fuel tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabFuel;

    /// <summary>
    /// The gas tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabGas;

    /// <summary>
    /// The hydrogen tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabHydrogen;

    /// <summary>
    /// The iron ore tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabIronOre;

    /// <summary>
    /// The lignite tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabLignite;

    /// <summary>
    /// The lignite briquette tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabLigniteBriquette;

    /// <summary>
    /// The oil tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabOil;

    /// <summary>
    /// The premium tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabPremium;

    /// <summary>
    /// The production buildings tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabProductionBuildings;

    /// <summary>
    /// The resources tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabResources;

    /// <summary>
    /// The resources buildings tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabResourcesBuildings;

    /// <summary>
    /// The special buildings tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabSpecialBuildings;

    /// <summary>
    /// The unt production buildings tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabUnitProductionBuildings;

    /// <summary>
    /// The water tab of the item grid.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabWater;

    #region Fields (1) 
    
    // Local:
    private int questBuildingId;
    /// <summary>
    /// The pending open request, written by SetOpenShopParameter and read once by
    /// CheckOpenParamters, which sets both back to -1; -1 in either field means no request.
    /// </summary>
    private int questShopCategory;

    /// <summary>
    /// Current top tab, as dispatched in SetShopCategory, ScrollBack, OnClickShowDetail and
    /// SetupShopContent: 0 buildings, 1 resources, 2 boosters, 3 premium. InitShop sets it to -1,
    /// which matches no case until a tab is chosen.
    /// </summary>
    private int category;
    /// <summary>
    /// Cost rows created under DetailCostsGrid by SetCosts for the selected building;
    /// SetBuildingDetail and ClearShopItems destroy them and empty the list.
    /// </summary>
    private List<GameObject> costsItems;
    /// <summary>
    /// True from SetLinkedMenustate until the next SetLinkState, which clears it before it switches
    /// back to linkedMenuState.
    /// </summary>
    private bool isLinked;
    /// <summary>
    /// The live copy of the ItemGrid prefab for the current tab, parented under that tab's scroll
    /// view. CenterItem uses its UICenterOnChild, and ClearShopItems destroys it.
    /// </summary>
    private GameObject itemGrid;
    /// <summary>
    /// Key into whichever Shop dictionary the current tab shows (building, resource or shield
    /// entries). ClearShopItems resets it to 0, and the buy and confirm methods index with it
    /// without a range or key check.
    /// </summary>
    private int itemId;
    /// <summary>
    /// Distance scrolled so far in the current arrow animation; Update ends the animation once it
    /// reaches 200.
    /// </summary>
    private float jumpWidth;
    /// <summary>
    /// Menu state that SetLinkState switches to when a pending link is resolved.
    /// </summary>
    private MenuController.MenuStates linkedMenuState;
    /// <summary>
    /// Remembered category, subcategory and item for a return to the shop. SetNeededBuilding and
    /// the resource-shortage path of BuyBuilding write them, and SetLinkState reads them.
    /// </summary>
    private int originsCategory;
    private int originsItem;
    private int originsSubcategory;
    /// <summary>
    /// Every tile created for the current tab. The detail setters walk it to highlight the selected
    /// tile, and ClearShopItems destroys its contents.
    /// </summary>
    private List<GameObject> shopItems;
    /// <summary>
    /// Set by the arrow click handlers and cleared by Update when the step animation ends. Each
    /// handler refuses while either flag is set, so at most one runs at a time.
    /// </summary>
    private bool startBack;
    private bool startForward;
    /// <summary>
    /// Current sub tab. For buildings it is compared with the entry's Category, for resources with
    /// the resource type value, and for boosters 0 means fight maximum and 1 means shields. It also
    /// keys Shop.SP.UnlockedItems for the New markers.
    /// </summary>
    private int subCategory;
    /// <summary>
    /// Seconds accumulated since the last scroll step in Update.
    /// </summary>
    private float time;
    /// <summary>
    /// Building to center on the next time the building grid is built, set through
    /// SetShopBuildingId; -1 means no request. SetBuildingItems sets it back to -1 after use.
    /// </summary>
    private int buildingId = -1;

    /// <summary>
    /// <para>Used to buffer strings (translations with replacements).</para>
    /// </summary>
    private string tmp = string.Empty;
    #endregion Fields 
    
    #region Methods (39) 
    /// <summary>
    /// The method to buy a fight maximum.
    /// </summary>
    public void BuyBooster()
    {
        // Named as the OK action of the popup from OnClickConfirmBuyBooster, so the coin check
        // runs only after the player confirms. Enough coins sends the purchase request; too few
        // shows the shortfall popup instead.
        this.BuildingScrollview.gameObject.SetActive(true);

        // Each buy method returns without a message while NetworkController reports a request in
        // progress, so a second tap sends nothing until the first request has finished.
        if (!NetworkController.SP.RequestInProgress)
        {
            Player.PlayerData playerData = Player.SP.CurrentPlayerData;
            // A price equal to the balance is enough, so 100 coins buys a 100-coin maximum.
            if (playerData.FightsInfo.PriceMaximum <= Player.SP.CurrentPlayerData.Coins)
            {
                NetworkFunctionsPlayer.SP.BuyMaxFightRequest();
            }
            else
            {
                // ERROR_CODE_87 has a ##Currency## slot, filled with the price in the player's
                // culture format followed by the translated COINS word; for example, 2500 becomes
                // 2,500 in an English culture. The popup's OK button names OpenPayment on this
                // window.
                this.tmp = Translation.SP.GetTranslation("ERROR_CODE_87");
                this.tmp = this.tmp.Replace(
                    "##Currency##", Player.SP.CurrentPlayerData.FightsInfo.PriceMaximum.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));

                PopupManager.NewPopup(this.tmp, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
                SoundController.SP.PlaySound(SoundController.Clips.Error);
            }
        }
    }

    /// <summary>
    /// New logic for buying a building.
    /// </summary>
    public void BuyBuilding()
    {
        // The purchase passes five gates, each read from the entry at itemId: no request in
        // progress, player level at least RequiredLevel, building allowed in the sector, sector
        // maximum not reached, and overall maximum not reached. After the gates, the costs go to
        // ResourceCheck, whose result leads to placing the building, a coin-shortfall popup or the
        // buy-resource popup.
        if (!NetworkController.SP.RequestInProgress)
        {
            int levelDiff = Shop.SP.ShopBuildingEntries[this.itemId].RequiredLevel;
            // A player whose level equals the required level passes this gate.
            if (levelDiff <= Player.SP.CurrentPlayerData.PlayerLevel.Level)
            {
                if (!Shop.SP.ShopBuildingEntries[this.itemId].IsNotAllowedInSector)
                {
                    if (!Shop.SP.ShopBuildingEntries[this.itemId].MaximumInSectorIsReached)
                    {
                        if (!Shop.SP.ShopBuildingEntries[this.itemId].MaximumOverAllIsReached)
                        {
                            // Set unlocked items new to normal.
                            UnlockedItemsController.SP.SetShopUnlockItemsData();
                            // The unlocked-item data is reset and the New markers are recomputed
                            // before the resource check. This happens whether the purchase then
                            // goes ahead or stops for missing coins or resources.
                            this.ChangeNewMarkerStates();

                            // CheckResources takes the coin price and the resource bundle. A
                            // failed result carries PopUpInfo, which is keyed by resource type and
                            // holds the amounts shown to the player.
                            ResourceCheck.ResourceCheckData resourceCheckResult = ResourceCheck.SP.CheckResources(
                            Shop.SP.ShopBuildingEntries[this.itemId].PriceCoins, Shop.SP.ShopBuildingEntries[this.itemId].Resources);

                            if (!resourceCheckResult.ResourceCheckFailed)
                            {
                                // && binds tighter than ||, so the condition reads as three
                                // alternatives. Outside the tutorial any building passes. In
                                // tutorial step 7 only Type 1 passes, and in step 21 only Type 2.
                                // Any other tutorial case falls through with no popup and no
                                // sound, and the shop stays open.
                                if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial && Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 7 && Shop.SP.ShopBuildingEntries[this.itemId].Type == 1
                                    || Player.SP.CurrentPlayerData.Tutorial.IsTutorial && Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 21 && Shop.SP.ShopBuildingEntries[this.itemId].Type == 2
                                    || !Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
                                {
                                    SoundController.SP.PlaySound(0);
                                    // The menu switches to inGame before PlaceBuildingFromShop is
                                    // called with the second argument false; BuyBuildingByCoins
                                    // makes the same call with true. The shop tiles are cleared
                                    // after placement.
                                    MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);

                                    // New logic for buying a building.
                                    BuildingController.SP.PlaceBuildingFromShop(Shop.SP.ShopBuildingEntries[this.itemId], false, new Vector2(0.0f, 0.0f));

                                    // Clear the shop items.
                                    this.ClearShopItems();
                                }
                            }
                            else if (resourceCheckResult.PopUpInfo.ContainsKey((GameResources.RessourceTyp)(-1)))
                            {
                                // An entry under key -1, cast to the resource enum, is treated as
                                // a coin amount. Its value fills ##Currency## with the COINS word,
                                // and OK names OpenPayment. Any other shortfall goes to the
                                // buy-resource popup in the next branch.
                                this.tmp = Translation.SP.GetTranslation("ERROR_CODE_87");
                                this.tmp = this.tmp.Replace("##Currency##", resourceCheckResult.PopUpInfo[(GameResources.RessourceTyp)(-1)].ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));

                                PopupManager.NewPopup(this.tmp, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
                                SoundController.SP.PlaySound(SoundController.Clips.Error);
                            }
                            else
                            {
                                // Save the current shop status as default
                                this.originsItem = this.itemId;
                                // The current item, category and subcategory are saved before the
                                // menu leaves the shop, so SetLinkState can rebuild this tab when
                                // the player comes back through a shop link.
                                this.originsCategory = this.category;
                                this.originsSubcategory = this.subCategory;

                                // Not enough resources
                                BuyResourcePopUp.SP.Init(resourceCheckResult.PopUpInfo, Shop.SP.ShopBuildingEntries[this.itemId].PriceResourcesLocked, BuyResourcePopUp.ActionStates.buyBuilding);
                                // BuyResourcePopUp gets the shortfall map, the entry's
                                // PriceResourcesLocked and the buyBuilding action before the menu
                                // switches to buyResource.
                                MenuController.SP.SwitchMenuState(MenuController.MenuStates.buyResource);
                            }
                        }
                        else
                        {
                            // All three limit failures (overall maximum, sector maximum, not
                            // allowed in sector) share ERROR_CODE_18 and the error sound. Only a
                            // level failure gets its own message.
                            PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_18"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
                            SoundController.SP.PlaySound(SoundController.Clips.Error);
                        }
                    }
                    else
                    {
                        PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_18"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
                        SoundController.SP.PlaySound(SoundController.Clips.Error);
                    }
                }
                else
                {
                    PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_18"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
                    SoundController.SP.PlaySound(SoundController.Clips.Error);
                }
            }
            else
            {
                // The level is too low here, but a limit flag still takes precedence. A building
                // that is both above the player's level and not allowed in the sector shows
                // ERROR_CODE_18, not the level message.
                if (Shop.SP.ShopBuildingEntries[this.itemId].IsNotAllowedInSector || Shop.SP.ShopBuildingEntries[this.itemId].MaximumInSectorIsReached || Shop.SP.ShopBuildingEntries[this.itemId].MaximumOverAllIsReached)
                {
                    PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_18"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
                    SoundController.SP.PlaySound(SoundController.Clips.Error);
                }
                else if (Player.SP.CurrentPlayerData.PlayerLevel.Level < Shop.SP.ShopBuildingEntries[this.itemId].RequiredLevel)
                {
                    // ERROR_CODE_88's ##Level## slot gets the required level as plain digits, such
                    // as 12, with no culture grouping.
                    this.tmp = Translation.SP.GetTranslation("ERROR_CODE_88");
                    this.tmp = this.tmp.Replace("##Level##", Shop.SP.ShopBuildingEntries[this.itemId].RequiredLevel.ToString());

                    PopupManager.NewPopup(this.tmp, Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
                    SoundController.SP.PlaySound(SoundController.Clips.Error);
                }
            }
        }
    }

    /// <summary>
    /// The buy by coins logic.
    /// </summary>
    public void BuyBuildingByCoins()
    {
        // Runs none of the network, level, limit or resource checks that BuyBuilding runs, and
        // places the entry at itemId with the second argument true. itemId must still hold the
        // chosen building at this point; ClearShopItems, called afterwards, resets it to 0.
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);

        // New logic for buying a building.
        BuildingController.SP.PlaceBuildingFromShop(Shop.SP.ShopBuildingEntries[this.itemId], true, new Vector2(0.0f, 0.0f));

        // Clear the shop items.
        this.ClearShopItems();
    }

    /// <summary>
    /// The method to buy a resource.
    /// </summary>
    public void BuyResource()
    {
        // Sends a purchase for the resource package at itemId after two local checks: the coin
        // price against the balance, then storage capacity. The request carries the entry's Id
        // field, not the dictionary key held in itemId.
        if (!NetworkController.SP.RequestInProgress)
        {
            if (Shop.SP.ShopResourceEntries[this.itemId].PriceCoins <= Player.SP.CurrentPlayerData.Coins)
            {
                // Storage is checked as one total across resources: CurrentAmount plus the package
                // amount must stay within MaxAmount. With 900 of 1000 stored, a 100 package passes
                // and fills storage exactly, while a 200 package shows ERROR_CODE_95.
                if (Shop.SP.ShopResourceEntries[this.itemId].Amount + Storage.SP.CurrentAmount <= Storage.SP.MaxAmount)
                {
                    NetworkFunctionsShop.SP.BuyResourcesRequest(Shop.SP.ShopResourceEntries[this.itemId].Id);
                }
                else
                {
                    PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_95"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
                    SoundController.SP.PlaySound(SoundController.Clips.Error);
                }
            }
            else
            {
                // Same coin-shortfall popup as BuyBooster, filled with the package's coin price.
                this.tmp = Translation.SP.GetTranslation("ERROR_CODE_87");
                this.tmp = this.tmp.Replace(
                    "##Currency##", Shop.SP.ShopResourceEntries[this.itemId].PriceCoins.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));

                PopupManager.NewPopup(this.tmp, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
                SoundController.SP.PlaySound(SoundController.Clips.Error);
            }
        }
    }

    /// <summary>
    /// The method to buy a defense booster.
    /// </summary>
    public void BuyShield()
    {
        // Shields need only the coin check; there is no storage or level test. The request carries
        // the entry's Id.
        if (!NetworkController.SP.RequestInProgress)
        {
            if (Shop.SP.ShopShieldEntries[this.itemId].PriceCoins <= Player.SP.CurrentPlayerData.Coins)
            {
                NetworkFunctionsShop.SP.BuyShieldRequest(Shop.SP.ShopShieldEntries[this.itemId].Id);
            }
            else
            {
                this.tmp = Translation.SP.GetTranslation("ERROR_CODE_87");
                this.tmp = this.tmp.Replace(
                    "##Currency##", Shop.SP.ShopShieldEntries[this.itemId].PriceCoins.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));

                PopupManager.NewPopup(this.tmp, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
                SoundController.SP.PlaySound(SoundController.Clips.Error);
            }
        }
    }

    /// <summary>
    /// Little helper to center the grid on a property <see cref="UICenterOnChild"/>. 
    /// </summary>
    /// <param name="item">The item <see cref="Transform"/> to center.</param>
    public void CenterItem(Transform item)
    {
        // Centers the grid on the given tile through the current grid's UICenterOnChild. This
        // needs a grid built by SetShopCategory, because ClearShopItems destroys the grid
        // instance.
        this.itemGrid.GetComponent<UICenterOnChild>().CenterOn(item);
    }

    /// <summary>
    /// The method to clear the shop and reset the data.
    /// </summary>
    public void ClearShopItems()
    {
        // Sets the selection back to key 0 and destroys every tile, every cost row and the grid
        // instance. It then returns each of the four scroll views to the origin. Unity's Destroy
        // takes effect at the end of the frame, but the lists are emptied right away, so no later
        // code here reaches the old objects through them.
        this.itemId = 0;

        for (int i = 0; i < this.shopItems.Count; i++)
        {
            Destroy(this.shopItems[i]);
        }

        this.shopItems.Clear();

        for (int i = 0; i < this.costsItems.Count; i++)
        {
            Destroy(this.costsItems[i]);
        }

        this.costsItems.Clear();
        Destroy(this.itemGrid);

        // The panel position and its clipOffset are reset together. NGUI scrolls a panel by moving
        // both in opposite directions, so zeroing both gives the unscrolled view.
        this.BuildingScrollview.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        this.BuildingScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(0.0f, 0.0f);
        // A scroll view may have no SpringPanel, hence the null check. When one is present, its
        // target is zeroed too, so it does not pull the panel back toward an earlier scroll
        // target.
        if (this.BuildingScrollview.GetComponent<SpringPanel>() != null)
        {
            this.BuildingScrollview.GetComponent<SpringPanel>().target = new Vector3(0.0f, 0.0f, 0.0f);
        }

        this.ResourceScrollview.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        this.ResourceScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(0.0f, 0.0f);
        if (this.ResourceScrollview.GetComponent<SpringPanel>() != null)
        {
            this.ResourceScrollview.GetComponent<SpringPanel>().target = new Vector3(0.0f, 0.0f, 0.0f);
        }

        this.ShieldScrollview.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        this.ShieldScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(0.0f, 0.0f);
        if (this.ShieldScrollview.GetComponent<SpringPanel>() != null)
        {
            this.ShieldScrollview.GetComponent<SpringPanel>().target = new Vector3(0.0f, 0.0f, 0.0f);
        }

        this.BoosterScrollview.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        this.BoosterScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(0.0f, 0.0f);
        if (this.BoosterScrollview.GetComponent<SpringPanel>() != null)
        {
            this.BoosterScrollview.GetComponent<SpringPanel>().target = new Vector3(0.0f, 0.0f, 0.0f);
        }
    }

    /// <summary>
    /// The method to return the current category.
    /// </summary>
    /// <returns>Returns the current building/resource category.</returns>
    public int GetShopCategory()
    {
        return this.category;
    }

    /// <summary>
    /// The method to return the current subcategory.
    /// </summary>
    /// <returns>Returns the current building/resource subcategory.</returns>
    public int GetShopSubCategory()
    {
        return this.subCategory;
    }

    /// <summary>
    /// The method the query open shop parameters.
    /// </summary>
    /// <param name="buildingId">The building identifier of the building to open in the building tab.</param>
    /// <param name="categoryId">The category id of <see cref="Shop.ShopBuildingCategories"/></param>.
    public void SetOpenShopParameter(int buildingId, int categoryId)
    {
        // Only records the request to open at a building and a building subcategory; nothing
        // changes until CheckOpenParamters runs.
        this.questBuildingId = buildingId;
        this.questShopCategory = categoryId;
    }

    /// <summary>
    /// Checks the open shop parameters.
    /// </summary>
    public void CheckOpenParamters()
    {
        // Both values must be set for the request to apply. A request opens the building category
        // at the given subcategory and passes the building id to SetBuildingItems for centering.
        // Otherwise the shop opens on buildings, subcategory 0. Both fields then return to -1, so
        // a request applies to one opening only.
        if (this.questBuildingId != -1 && this.questShopCategory != -1)
        {
            this.SetShopBuildingId(this.questBuildingId);
            this.SetShopCategory(0, this.questShopCategory);
        }
        else
        {
            this.SetShopCategory(0, 0);
        }

        this.questBuildingId = -1;
        this.questShopCategory = -1;
    }

    /// <summary>
    /// The method to open and init the shop.
    /// </summary>
    public void InitShop()
    {
        // Opens the shop in a loading state: the loader shows, all four content panels hide, and
        // category and subcategory become -1. Tiles appear only once SetShopCategory runs, and
        // that call also hides the loader.
        this.Loader.SetActive(true);

        this.ContentBuilding.SetActive(false);
        this.ContentResources.SetActive(false);
        this.ContentBooster.SetActive(false);
        this.ContentPremium.SetActive(false);

        this.category = -1;
        this.subCategory = -1;

        // Start on both components is called by hand at every opening, in addition to Unity's own
        // first call.
        this.HeaderAnimation.GetComponent<WindowHeader>().Start();
        this.MenuTabs.GetComponent<MenuTabs>().Start();

        // In the tutorial, every top tab and building sub tab loses its BoxCollider, so NGUI sends
        // it no clicks, and the building scroll view stops reacting to drags. Outside the
        // tutorial, all of them are switched back on, which undoes an earlier tutorial opening.
        if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            this.TabBuilding.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = false;
            this.TabResources.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = false;
            this.TabBooster.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = false;
            this.TabPremium.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = false;

            this.TabUnitProductionBuildings.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = false;
            this.TabResourcesBuildings.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = false;
            this.TabProductionBuildings.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = false;
            this.TabDefenseBuildings.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = false;
            this.TabSpecialBuildings.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = false;

            this.BuildingScrollview.GetComponent<UIScrollView>().enabled = false;
        }
        else
        {
            this.TabBuilding.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = true;
            this.TabResources.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = true;
            this.TabBooster.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = true;
            this.TabPremium.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = true;

            this.TabUnitProductionBuildings.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = true;
            this.TabResourcesBuildings.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = true;
            this.TabProductionBuildings.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = true;
            this.TabDefenseBuildings.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = true;
            this.TabSpecialBuildings.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = true;

            this.BuildingScrollview.GetComponent<UIScrollView>().enabled = true;
        }

        // Markers are refreshed and old tiles cleared before ShopOverviewRequest is sent as the
        // last step.
        this.ChangeNewMarkerStates();
        this.ClearShopItems();

        // The shop data is persitent
        NetworkFunctionsShop.SP.ShopOverviewRequest();
    }

    /// <summary>
    /// The method on click event to close the shop.
    /// </summary>
    public void OnClickCloseShop()
    {
        // Ignored during the tutorial, so the close click does nothing there. Otherwise the tabs
        // return to the building and unit-production highlight, all content hides, the tiles are
        // cleared and the menu goes back to inGame.
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            this.TabBuilding.spriteName = "tab_s";
            this.TabResources.spriteName = "tab_n";
            this.TabBooster.spriteName = "tab_n";
            this.TabPremium.spriteName = "tab_n";

            this.TabUnitProductionBuildings.spriteName = "tab_s";
            this.TabResourcesBuildings.spriteName = "tab_n";
            this.TabProductionBuildings.spriteName = "tab_n";
            this.TabDefenseBuildings.spriteName = "tab_n";
            this.TabSpecialBuildings.spriteName = "tab_n";

            this.ContentBuilding.SetActive(false);
            this.ContentResources.SetActive(false);
            this.ContentBooster.SetActive(false);
            this.ContentPremium.SetActive(false);

            this.ClearShopItems();
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);

            // New normal shop markers.
            PlayerDataHUD.SP.SetNewShopItemsMarker(false);
            // The HUD marker is switched off, then switched on again only if Shop.SP.UnlockedItems
            // still holds any subcategory. SetShopUnlockItemsData runs after the marker has been
            // decided.
            if (Shop.SP.UnlockedItems.Count > 0)
            {
                PlayerDataHUD.SP.SetNewShopItemsMarker(true);
            }
            UnlockedItemsController.SP.SetShopUnlockItemsData();
        }
    }

    /// <summary>
    /// The method on click event to confirm buy a fight maximum.
    /// </summary>
    public void OnClickConfirmBuyBooster()
    {
        // The confirmation shows the maximum the player would have after buying: with
        // MaximumFights 5, the ##Max## slot shows 6. The popup also gets PriceMaximum and names
        // BuyBooster as its OK action.
        int fightsCount = Player.SP.CurrentPlayerData.FightsInfo.MaximumFights + 1;

        this.tmp = Translation.SP.GetTranslation("BOOSTER_BUY_CONFIRM");
        this.tmp = this.tmp.Replace("##Max##", fightsCount.ToString());

        PopupManager.NewPopup(
            this.tmp, Translation.SP.GetTranslation("BOOSTER_BUY_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "BuyBooster"), Player.SP.CurrentPlayerData.FightsInfo.PriceMaximum);
    }

    /// <summary>
    /// The method on click event to confirm buy a building.
    /// </summary>
    public void OnClickConfirmBuyItem()
    {
        // Free buildings (PriceCoins 0 or less) skip the confirmation and go straight to
        // BuyBuilding. Priced buildings confirm first, with the popup showing the coin price and
        // naming BuyBuilding as the OK action.
        if (Shop.SP.ShopBuildingEntries[this.itemId].PriceCoins > 0)
        {
            this.tmp = Translation.SP.GetTranslation("BUILDING_BUY_CONFIRM");
            this.tmp = this.tmp.Replace("##Name##", Shop.SP.ShopBuildingEntries[this.itemId].Name);

            PopupManager.NewPopup(
                this.tmp, Translation.SP.GetTranslation("BUILDING_BUY_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "BuyBuilding"), Shop.SP.ShopBuildingEntries[this.itemId].PriceCoins);
        }
        else
        {
            this.BuyBuilding();
        }
    }

    /// <summary>
    /// The method on click event to confirm buy a resource.
    /// </summary>
    public void OnClickConfirmBuyResource()
    {
        // The resource name is looked up under RESOURCE_ plus the integer value of the package's
        // resource type and is used in both body and headline. ##Amount## uses the player's
        // culture grouping, for example 5,000.
        this.tmp = Translation.SP.GetTranslation("RESOURCE_BUY_CONFIRM");
        this.tmp = this.tmp.Replace("##Amount##", Shop.SP.ShopResourceEntries[this.itemId].Amount.ToString("n0", Player.SP.Culture_Info));
        this.tmp = this.tmp.Replace("##Resource##", Translation.SP.GetTranslation("RESOURCE_" + (int)Shop.SP.ShopResourceEntries[this.itemId].Resources));

        string headline = Translation.SP.GetTranslation("RESOURCE_BUY_HEADLINE");
        headline = headline.Replace("##Resource##", Translation.SP.GetTranslation("RESOURCE_" + (int)Shop.SP.ShopResourceEntries[this.itemId].Resources));

        PopupManager.NewPopup(
            this.tmp, headline, new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "BuyResource"), Shop.SP.ShopResourceEntries[this.itemId].PriceCoins);
    }

    /// <summary>
    /// The method on click event to confirm buy a defense booster.
    /// </summary>
    public void OnClickConfirmBuyShield()
    {
        // The shield name goes into both body and headline. OK runs BuyShield, which checks the
        // network state and the coin price when it runs.
        this.tmp = Translation.SP.GetTranslation("SHIELD_BUY_CONFIRM");
        this.tmp = this.tmp.Replace("##Name##", Shop.SP.ShopShieldEntries[this.itemId].Name);

        string headline = Translation.SP.GetTranslation("SHIELD_BUY_HEADLINE");
        headline = headline.Replace("##Name##", Shop.SP.ShopShieldEntries[this.itemId].Name);

        PopupManager.NewPopup(this.tmp, headline, new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "BuyShield"), Shop.SP.ShopShieldEntries[this.itemId].PriceCoins);
    }

    /// <summary>
    /// The on click event to scroll to the previous entry.
    /// </summary>
    public void OnClickScrollBack()
    {
        // Ignored in the tutorial and while either scroll animation is running; Update carries out
        // the actual steps.
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            if (!this.startBack && !this.startForward)
            {
                this.startBack = true;
            }
        }
    }

    /// <summary>
    /// The on click event to scroll to the next entry.
    /// </summary>
    public void OnClickScrollForward()
    {
        // Same guard as OnClickScrollBack, for the opposite direction.
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            if (!this.startBack && !this.startForward)
            {
                this.startForward = true;
            }
        }
    }

    /// <summary>
    /// The method on click event to show details.
    /// </summary>
    public void OnClickShowDetail()
    {
        // Outside the tutorial, this resets the unlocked-item state and markers, fills
        // ShopDetailWindow for the current tab and switches to shopDetail. The fight-maximum
        // detail takes no id. Category 3, and values that match no case, switch the menu without
        // filling any detail data.
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            //// Set unlocked items new to normal.
            UnlockedItemsController.SP.SetShopUnlockItemsData();
            this.ChangeNewMarkerStates();

            switch (this.category)
            {
                case 0:
                    ShopDetailWindow.SP.SetBuildingData(this.itemId);
                    break;
                case 1:
                    ShopDetailWindow.SP.SetResourceData(this.itemId);
                    break;
                case 2:
                    switch (this.subCategory)
                    {
                        case 0:
                            ShopDetailWindow.SP.SetFightMaximumData();
                            break;
                        case 1:
                            ShopDetailWindow.SP.SetDefenseBoosterData(this.itemId);
                            break;
                    }

                    break;
            }

            MenuController.SP.SwitchMenuState(MenuController.MenuStates.shopDetail);
        }
    }

    /// <summary>
    /// Opens the payment.
    /// </summary>
    public void OpenPayment()
    {
        // Named as the OK action of the coin-shortfall popups in the buy methods.
        PaymentWindow.SP.Init();
    }

    /// <summary>
    /// The method to scroll back.
    /// </summary>
    /// <param name="offset">The offset for scrolling.</param>
    public void ScrollBack(float offset)
    {
        // Moves the current tab's scroll view right by offset and its clipOffset left by the same
        // amount, so the content slides while the clipped window stays in place. For example, with
        // offset 20, position x -100 becomes -80 and clipOffset x 100 becomes 80. In category 2,
        // subcategory 1 moves the shield view and subcategory 2 the booster view; other values
        // move nothing.
        switch (this.category)
        {
            case 0:
                this.BuildingScrollview.localPosition = new Vector3(
                    this.BuildingScrollview.localPosition.x + offset, this.BuildingScrollview.localPosition.y, this.BuildingScrollview.localPosition.z);
                this.BuildingScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(
                    this.BuildingScrollview.GetComponent<UIPanel>().clipOffset.x - offset, this.BuildingScrollview.GetComponent<UIPanel>().clipOffset.y);

                break;
            case 1:
                this.ResourceScrollview.localPosition = new Vector3(
                    this.ResourceScrollview.localPosition.x + offset, this.ResourceScrollview.localPosition.y, this.ResourceScrollview.localPosition.z);
                this.ResourceScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(
                    this.ResourceScrollview.GetComponent<UIPanel>().clipOffset.x - offset, this.ResourceScrollview.GetComponent<UIPanel>().clipOffset.y);

                break;
            case 2:
                switch (this.subCategory)
                {
                    case 1:
                        this.ShieldScrollview.localPosition = new Vector3(
                            this.ShieldScrollview.localPosition.x + offset, this.ShieldScrollview.localPosition.y, this.ShieldScrollview.localPosition.z);
                        this.ShieldScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(
                            this.ShieldScrollview.GetComponent<UIPanel>().clipOffset.x - offset, this.ShieldScrollview.GetComponent<UIPanel>().clipOffset.y);

                        break;
                    case 2:
                        this.BoosterScrollview.localPosition = new Vector3(
                            this.BoosterScrollview.localPosition.x + offset, this.BoosterScrollview.localPosition.y, this.BoosterScrollview.localPosition.z);
                        this.BoosterScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(
                            this.BoosterScrollview.GetComponent<UIPanel>().clipOffset.x - offset, this.BoosterScrollview.GetComponent<UIPanel>().clipOffset.y);
                        break;
                }

                break;
        }
    }

    /// <summary>
    /// The method to set the building detail.
    /// </summary>
    /// <param name="id">The id of the building in the <see cref="Shop.ShopBuildingEntries"/>.</param>
    public void SetBuildingDetail(int id)
    {
        // Fills the building detail panel for the entry with key id and marks its tiles as
        // selected. A call with the id already selected returns at once and refreshes nothing.
        if (this.itemId != id)
        {
            this.itemId = id;
            this.BuildingDuration.text = TimeAddon.ConvertSecondsToTimeString(Shop.SP.ShopBuildingEntries[this.itemId].Duration, TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
            // The size label shows a level. While the player is below the required level, or more
            // of the building can still be built, it shows the required level. Once the count is
            // full it shows NextLevelUnlock, or "-" when that is 0 or less. Red means the shown
            // level is above the player's. Example: player level 8, required 5, 3 of 3 built and
            // NextLevelUnlock 10 show "10" in red.
            if (Player.SP.CurrentPlayerData.PlayerLevel.Level < Shop.SP.ShopBuildingEntries[this.itemId].RequiredLevel)
            {
                this.BuildingSize.text = Shop.SP.ShopBuildingEntries[this.itemId].RequiredLevel.ToString();
                this.BuildingSize.color = Shop.SP.ShopBuildingEntries[this.itemId].RequiredLevel > Player.SP.CurrentPlayerData.PlayerLevel.Level ? Color.red : Color.green;
            }
            else if (Shop.SP.ShopBuildingEntries[this.itemId].CurrentAmount < Shop.SP.ShopBuildingEntries[this.itemId].MaxAmount)
            {
                this.BuildingSize.text = Shop.SP.ShopBuildingEntries[this.itemId].RequiredLevel.ToString();
                this.BuildingSize.color = Shop.SP.ShopBuildingEntries[this.itemId].RequiredLevel > Player.SP.CurrentPlayerData.PlayerLevel.Level ? Color.red : Color.green;
            }
            else
            {
                this.BuildingSize.text = Shop.SP.ShopBuildingEntries[this.itemId].NextLevelUnlock > 0 ? Shop.SP.ShopBuildingEntries[this.itemId].NextLevelUnlock.ToString() : "-";
                this.BuildingSize.color = Shop.SP.ShopBuildingEntries[this.itemId].NextLevelUnlock > Player.SP.CurrentPlayerData.PlayerLevel.Level ? Color.red : Color.green;
            }

            // When the overall limit is reached, the count shows as full, current over current
            // (such as 3 / 3), instead of against MaxAmount.
            if (Shop.SP.ShopBuildingEntries[this.itemId].MaximumOverAllIsReached)
            {
                this.BuildingAmount.text = Shop.SP.ShopBuildingEntries[this.itemId].CurrentAmount + " / " + Shop.SP.ShopBuildingEntries[this.itemId].CurrentAmount;
            }
            else
            {
                this.BuildingAmount.text = Shop.SP.ShopBuildingEntries[this.itemId].CurrentAmount + " / " + Shop.SP.ShopBuildingEntries[this.itemId].MaxAmount;
            }

            // Red marks any of three cases: the overall limit is reached, the current count is at
            // or above MaxAmount, or MaxAmount is 0. For example, 2 of 5 shows "2 / 5" in green.
            if (Shop.SP.ShopBuildingEntries[this.itemId].MaximumOverAllIsReached || Shop.SP.ShopBuildingEntries[this.itemId].CurrentAmount >= Shop.SP.ShopBuildingEntries[this.itemId].MaxAmount ||
                Shop.SP.ShopBuildingEntries[this.itemId].MaxAmount == 0)
            {
                this.BuildingAmount.color = Color.red;
            }
            else
            {
                this.BuildingAmount.color = Color.green;
            }

            // The button looks normal only when the level and the three limit flags pass, the same
            // gates BuyBuilding checks before resources. Both the sprite and UIButton.normalSprite
            // are set, because an NGUI button falls back to normalSprite after hover or press.
            if (Shop.SP.ShopBuildingEntries[this.itemId].RequiredLevel <= Player.SP.CurrentPlayerData.PlayerLevel.Level &&
                !Shop.SP.ShopBuildingEntries[this.itemId].IsNotAllowedInSector &&
                !Shop.SP.ShopBuildingEntries[this.itemId].MaximumInSectorIsReached &&
                !Shop.SP.ShopBuildingEntries[this.itemId].MaximumOverAllIsReached)
            {
                this.BuildButton.GetComponent<UISprite>().spriteName = "b_normal_n";
                this.BuildButton.GetComponent<UIButton>().normalSprite = "b_normal_n";
            }
            else
            {
                this.BuildButton.GetComponent<UISprite>().spriteName = "b_normal_i";
                this.BuildButton.GetComponent<UIButton>().normalSprite = "b_normal_i";
            }

            // Cost rows are rebuilt for each selected building, because buildings differ in the
            // number of non-zero costs.
            for (int i = 0; i < this.costsItems.Count; i++)
            {
                Destroy(this.costsItems[i]);
            }

            this.costsItems.Clear();
            if (this.costsItems.Count == 0)
            {
                // Rows are created in a fixed order and only for non-zero costs: coins, hydrogen,
                // oil, mineral, water, iron ore, algae, protein powder, fuel, crystal, energy
                // drink, ammo, gas. A building costing 100 coins and 50 water gets two rows,
                // costs_0 and costs_1. Each row pairs the cost with the player's amount, from the
                // player data for coins and from Storage.SP.StorageResources for resources.
                if (Shop.SP.ShopBuildingEntries[this.itemId].PriceCoins > 0)
                {
                    // The coins type is paired with the coin icon and the player's coin balance.
                    this.SetCosts(GameResources.RessourceTyp.coins, Shop.SP.ShopBuildingEntries[this.itemId].PriceCoins, Player.SP.CurrentPlayerData.Coins, "Icon_coin");
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.Hydrogen > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.hydrogen, Shop.SP.ShopBuildingEntries[this.itemId].Resources.Hydrogen, Storage.SP.StorageResources[GameResources.RessourceTyp.hydrogen].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.hydrogen);
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.Oil > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.oil, Shop.SP.ShopBuildingEntries[this.itemId].Resources.Oil, Storage.SP.StorageResources[GameResources.RessourceTyp.oil].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.oil);
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.Mineral > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.mineral, Shop.SP.ShopBuildingEntries[this.itemId].Resources.Mineral, Storage.SP.StorageResources[GameResources.RessourceTyp.mineral].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.mineral);
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.Water > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.water, Shop.SP.ShopBuildingEntries[this.itemId].Resources.Water, Storage.SP.StorageResources[GameResources.RessourceTyp.water].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.water);
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.IronOre > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.ironOre, Shop.SP.ShopBuildingEntries[this.itemId].Resources.IronOre, Storage.SP.StorageResources[GameResources.RessourceTyp.ironOre].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.ironOre);
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.Algae > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.algae, Shop.SP.ShopBuildingEntries[this.itemId].Resources.Algae, Storage.SP.StorageResources[GameResources.RessourceTyp.algae].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.algae);
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.ProteinPowder > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.proteinPowder, Shop.SP.ShopBuildingEntries[this.itemId].Resources.ProteinPowder, Storage.SP.StorageResources[GameResources.RessourceTyp.proteinPowder].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.proteinPowder);
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.Fuel > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.fuel, Shop.SP.ShopBuildingEntries[this.itemId].Resources.Fuel, Storage.SP.StorageResources[GameResources.RessourceTyp.fuel].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.fuel);
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.Crystal > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.crystal, Shop.SP.ShopBuildingEntries[this.itemId].Resources.Crystal, Storage.SP.StorageResources[GameResources.RessourceTyp.crystal].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.crystal);
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.EnergyDrink > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.energyDrink, Shop.SP.ShopBuildingEntries[this.itemId].Resources.EnergyDrink, Storage.SP.StorageResources[GameResources.RessourceTyp.energyDrink].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.energyDrink);
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.Ammo > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.ammo, Shop.SP.ShopBuildingEntries[this.itemId].Resources.Ammo, Storage.SP.StorageResources[GameResources.RessourceTyp.ammo].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.ammo);
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.Gas > 0)
                {
                    this.SetCosts(GameResources.RessourceTyp.gas, Shop.SP.ShopBuildingEntries[this.itemId].Resources.Gas, Storage.SP.StorageResources[GameResources.RessourceTyp.gas].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.gas);
                }
            }
            else
            {
                int i = 0;

                if (Shop.SP.ShopBuildingEntries[this.itemId].PriceCoins > 0)
                {
                    this.costsItems[i].GetComponent<ShopCosts>().SetPriceData(GameResources.RessourceTyp.coins, Shop.SP.ShopBuildingEntries[this.itemId].PriceCoins, Player.SP.CurrentPlayerData.Coins, "Icon_coin");
                    i++;
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.Hydrogen > 0)
                {
                    this.costsItems[i].GetComponent<ShopCosts>().SetPriceData(GameResources.RessourceTyp.hydrogen, Shop.SP.ShopBuildingEntries[this.itemId].Resources.Hydrogen, Storage.SP.StorageResources[GameResources.RessourceTyp.hydrogen].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.hydrogen);
                    i++;
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.Oil > 0)
                {
                    this.costsItems[i].GetComponent<ShopCosts>().SetPriceData(GameResources.RessourceTyp.oil, Shop.SP.ShopBuildingEntries[this.itemId].Resources.Oil, Storage.SP.StorageResources[GameResources.RessourceTyp.oil].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.oil);
                    i++;
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.Mineral > 0)
                {
                    this.costsItems[i].GetComponent<ShopCosts>().SetPriceData(GameResources.RessourceTyp.mineral, Shop.SP.ShopBuildingEntries[this.itemId].Resources.Mineral, Storage.SP.StorageResources[GameResources.RessourceTyp.mineral].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.mineral);
                    i++;
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.Water > 0)
                {
                    this.costsItems[i].GetComponent<ShopCosts>().SetPriceData(GameResources.RessourceTyp.water, Shop.SP.ShopBuildingEntries[this.itemId].Resources.Water, Storage.SP.StorageResources[GameResources.RessourceTyp.water].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.water);
                    i++;
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.IronOre > 0)
                {
                    this.costsItems[i].GetComponent<ShopCosts>().SetPriceData(GameResources.RessourceTyp.ironOre, Shop.SP.ShopBuildingEntries[this.itemId].Resources.IronOre, Storage.SP.StorageResources[GameResources.RessourceTyp.ironOre].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.ironOre);
                    i++;
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.Algae > 0)
                {
                    this.costsItems[i].GetComponent<ShopCosts>().SetPriceData(GameResources.RessourceTyp.algae, Shop.SP.ShopBuildingEntries[this.itemId].Resources.Algae, Storage.SP.StorageResources[GameResources.RessourceTyp.algae].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.algae);
                    i++;
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.ProteinPowder > 0)
                {
                    this.costsItems[i].GetComponent<ShopCosts>().SetPriceData(GameResources.RessourceTyp.proteinPowder, Shop.SP.ShopBuildingEntries[this.itemId].Resources.ProteinPowder, Storage.SP.StorageResources[GameResources.RessourceTyp.proteinPowder].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.proteinPowder);
                    i++;
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.Fuel > 0)
                {
                    this.costsItems[i].GetComponent<ShopCosts>().SetPriceData(GameResources.RessourceTyp.fuel, Shop.SP.ShopBuildingEntries[this.itemId].Resources.Fuel, Storage.SP.StorageResources[GameResources.RessourceTyp.fuel].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.fuel);
                    i++;
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.Crystal > 0)
                {
                    this.costsItems[i].GetComponent<ShopCosts>().SetPriceData(GameResources.RessourceTyp.crystal, Shop.SP.ShopBuildingEntries[this.itemId].Resources.Crystal, Storage.SP.StorageResources[GameResources.RessourceTyp.crystal].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.crystal);
                    i++;
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.EnergyDrink > 0)
                {
                    this.costsItems[i].GetComponent<ShopCosts>().SetPriceData(GameResources.RessourceTyp.energyDrink, Shop.SP.ShopBuildingEntries[this.itemId].Resources.EnergyDrink, Storage.SP.StorageResources[GameResources.RessourceTyp.energyDrink].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.energyDrink);
                    i++;
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.Ammo > 0)
                {
                    this.costsItems[i].GetComponent<ShopCosts>().SetPriceData(GameResources.RessourceTyp.ammo, Shop.SP.ShopBuildingEntries[this.itemId].Resources.Ammo, Storage.SP.StorageResources[GameResources.RessourceTyp.ammo].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.ammo);
                    i++;
                }

                if (Shop.SP.ShopBuildingEntries[this.itemId].Resources.Gas > 0)
                {
                    this.costsItems[i].GetComponent<ShopCosts>().SetPriceData(GameResources.RessourceTyp.gas, Shop.SP.ShopBuildingEntries[this.itemId].Resources.Gas, Storage.SP.StorageResources[GameResources.RessourceTyp.gas].Amount, "ressourceIcon_" + (int)GameResources.RessourceTyp.gas);
                    i++;
                }
            }

            // Only tiles whose ShopItemManager id equals the new itemId are highlighted. With
            // fewer than five entries, each entry has two tiles, and both are highlighted.
            for (int i = 0; i < this.shopItems.Count; i++)
            {
                if (this.shopItems[i].GetComponent<ShopItemManager>().GetId() == this.itemId)
                {
                    this.shopItems[i].GetComponent<ShopItemManager>().SetItemBG(true);
                }
                else
                {
                    this.shopItems[i].GetComponent<ShopItemManager>().SetItemBG(false);
                }
            }

            // Set the new marker.
            if (Shop.SP.UnlockedItems.ContainsKey(this.subCategory))
            {
                // Viewing a building removes its unlock note: the first matching id is taken out
                // of the subcategory's list. An emptied list removes the key, so that sub tab's
                // New marker goes off the next time ChangeNewMarkerStates runs.
                for (int i = 0; i < Shop.SP.UnlockedItems[this.subCategory].Count; i++)
                {
                    if (Shop.SP.UnlockedItems[this.subCategory][i] == this.itemId)
                    {
                        Shop.SP.UnlockedItems[this.subCategory].RemoveAt(i);
                        break;
                    }
                }

                if (Shop.SP.UnlockedItems[this.subCategory].Count == 0)
                {
                    Shop.SP.UnlockedItems.Remove(this.subCategory);
                }
            }
        }
    }

    /// <summary>
    /// The method to set the fight maximum detail.
    /// </summary>
    /// <param name="id">The index of the booster.</param>
    public void SetFightMaximumDetail(int id)
    {
        // The cost label is written in every case. A positive PriceMaximum shows the buy controls
        // with the next maximum (MaximumFights 5 shows 6) and stores id as the selection. A price
        // of 0 or less hides them, shows the maximum-reached element and leaves itemId unchanged.
        this.BoosterCosts.text = Player.SP.CurrentPlayerData.FightsInfo.PriceMaximum.ToString();
        if (Player.SP.CurrentPlayerData.FightsInfo.PriceMaximum > 0)
        {
            this.itemId = id;
            int maxFights = Player.SP.CurrentPlayerData.FightsInfo.MaximumFights + 1;
            this.tmp = Translation.SP.GetTranslation("SHOP_BOOSTER_INFO");
            this.tmp = this.tmp.Replace("##Max##", maxFights.ToString());
            this.BoosterContent.text = this.tmp;

            // Same tile highlight as the other tabs, read through ShopFightMaximumManager.
            for (int i = 0; i < this.shopItems.Count; i++)
            {
                if (this.shopItems[i].GetComponent<ShopFightMaximumManager>().GetId() == this.itemId)
                {
                    this.shopItems[i].GetComponent<ShopFightMaximumManager>().SetItemBG(true);
                }
                else
                {
                    this.shopItems[i].GetComponent<ShopFightMaximumManager>().SetItemBG(false);
                }
            }

            // Update the detail information
            this.MaximumFightsReached.SetActive(false);

            this.BoosterItemBG.SetActive(true);
            this.BoosterInfoBTN.SetActive(true);
            this.BoosterContent.transform.parent.gameObject.SetActive(true);
            this.BuyBoosterButton.SetActive(true);
            this.BuyBoosterCosts.SetActive(true);
        }
        else
        {
            this.MaximumFightsReached.SetActive(true);

            this.BoosterItemBG.SetActive(false);
            this.BoosterInfoBTN.SetActive(false);
            this.BoosterContent.transform.parent.gameObject.SetActive(false);
            this.BuyBoosterButton.SetActive(false);
            this.BuyBoosterCosts.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the linked menustate.
    /// </summary>
    /// <param name="state">The state which should browsed backwards.</param>
    public void SetLinkedMenustate(MenuController.MenuStates state)
    {
        // Records the state the next SetLinkState returns to; a later call before that replaces
        // it.
        this.isLinked = true;
        this.linkedMenuState = state;
    }

    /// <summary>
    /// Sets the link state.
    /// </summary>
    public void SetLinkState()
    {
        // Does nothing unless a link is pending. It clears the link first, so a second call does
        // nothing. For buildingOverview it refreshes whichever of the action or upgrade tabs is
        // open. For shop it rebuilds the remembered category and subcategory. Either way, the menu
        // then switches to the linked state.
        if (this.isLinked)
        {
            this.isLinked = false;

            if (this.linkedMenuState == MenuController.MenuStates.buildingOverview)
            {
                if (BuildingOverviewWindow.SP.GetBuildingTab() == BuildingOverviewWindow.BuildingTab.action)
                {
                    // Update the action tab
                    BuildingOverviewWindow.SP.InitTabAction();
                }
                else if (BuildingOverviewWindow.SP.GetBuildingTab() == BuildingOverviewWindow.BuildingTab.upgrade)
                {
                    // Update the upgrade tab
                    BuildingOverviewWindow.SP.InitTabUpgrade();
                }
            }
            else if (this.linkedMenuState == MenuController.MenuStates.shop)
            {
                this.itemId = this.originsItem;
                this.SetShopCategory(this.originsCategory, this.originsSubcategory);
            }

            MenuController.SP.SwitchMenuState(this.linkedMenuState);
        }
    }

    /// <summary>
    /// The method to set the needed building to build/upgrade.
    /// </summary>
    /// <param name="id">The id building to build (here the id is the index in the <see cref="Shop.ShopBuildingEntries"/>.</param>
    /// <param name="category">The category of the building. In this case the value is BuildingTapActions.build.</param>
    /// <param name="subCategory">The subcategory of the building.</param>
    public void SetNeededBuilding(int id, int category, int subCategory)
    {
        // Only stores the return target; SetLinkState applies it later.
        this.originsItem = id;
        this.originsCategory = category;
        this.originsSubcategory = subCategory;
    }

    /// <summary>
    /// The method to set the needed resources.
    /// </summary>
    /// <param name="amount">The amount of the resource needed.</param>
    /// <param name="resource">The resource needed.</param>
    public void SetNeededResourcePackage(int amount, int resource)
    {
        // Picks the first package of the given resource, in the dictionary's enumeration order,
        // whose Amount is strictly greater than the need. For a need of 500 with packages of 100,
        // 1000 and 5000 listed in that order, the 1000 package is chosen; a need of exactly 1000
        // skips it for 5000. If no package is large enough, itemId keeps its previous value.
        foreach (KeyValuePair<int, Shop.ShopResourcesData> item in Shop.SP.ShopResourceEntries)
        {
            if (resource == (int)item.Value.Resources)
            {
                if (amount < item.Value.Amount)
                {
                    this.itemId = item.Value.Id;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The method to set the resource detail.
    /// </summary>
    /// <param name="id">The id of the resource.</param>
    public void SetResourceDetail(int id)
    {
        // itemId is set before UpdateStorageData, which reads it. The price uses the player's
        // culture grouping, and every tile whose ShopResourceManager id matches is highlighted.
        this.itemId = id;
        this.ResourceCosts.text = Shop.SP.ShopResourceEntries[this.itemId].PriceCoins.ToString("n0", Player.SP.Culture_Info);

        this.UpdateStorageData();

        for (int i = 0; i < this.shopItems.Count; i++)
        {
            if (this.shopItems[i].GetComponent<ShopResourceManager>().GetId() == this.itemId)
            {
                this.shopItems[i].GetComponent<ShopResourceManager>().SetItemBG(true);
            }
            else
            {
                this.shopItems[i].GetComponent<ShopResourceManager>().SetItemBG(false);
            }
        }
    }

    /// <summary>
    /// The method to set the shield detail.
    /// </summary>
    /// <param name="id">The id of the shield.</param>
    public void SetShieldDetail(int id)
    {
        // The shield price is shown as plain digits without culture grouping, unlike resource
        // prices; the duration is shown as hours, minutes and seconds.
        this.itemId = id;
        this.ShieldCosts.text = Shop.SP.ShopShieldEntries[this.itemId].PriceCoins.ToString();
        this.tmp = TimeAddon.ConvertSecondsToTimeString(Shop.SP.ShopShieldEntries[this.itemId].Duration, TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
        this.ShieldDuration.text = this.tmp;

        for (int i = 0; i < this.shopItems.Count; i++)
        {
            if (this.shopItems[i].GetComponent<ShopShieldManager>().GetId() == this.itemId)
            {
                this.shopItems[i].GetComponent<ShopShieldManager>().SetItemBG(true);
            }
            else
            {
                this.shopItems[i].GetComponent<ShopShieldManager>().SetItemBG(false);
            }
        }
    }

    /// <summary>
    /// The method to set the id of the building to open in the buildin tab.
    /// </summary>
    /// <param name="buildingId">The building identifier.</param>
    public void SetShopBuildingId(int buildingId)
    {
        // Consumed by the next SetBuildingItems, which centers on this building and then resets
        // the field to -1.
        this.buildingId = buildingId;
    }

    /// <summary>
    /// The method to set the current shop category.
    /// </summary>
    /// <param name="categoryId">The building/resource category id.</param>
    /// <param name="subCategoryId">The building/resource subcategory id.</param>
    public void SetShopCategory(int categoryId, int subCategoryId)
    {
        // Switches the window to a tab. It hides the loader, clears the previous tiles, stores the
        // new category and subcategory, hides all content and rebuilds the tiles. SetupShopContent
        // reveals the content panel afterwards.
        this.Loader.SetActive(false);
        this.ClearShopItems();

        // First opening of shop with category 0 is important, afterwards state is saved
        if (categoryId > -1)
        {
            // A negative argument keeps the stored value, so a caller can change just one of the
            // two. The sub tab highlight switches below read the subCategoryId argument, while the
            // item builders read the stored field. With -1, the item list follows the stored
            // subcategory and the sub tab sprites stay as they were.
            this.category = categoryId;
        }

        if (subCategoryId > -1)
        {
            this.subCategory = subCategoryId;
        }

        this.ContentBuilding.SetActive(false);
        this.ContentResources.SetActive(false);
        this.ContentBooster.SetActive(false);
        this.ContentPremium.SetActive(false);

        // Each case gives the chosen tabs the tab_s sprite and their siblings tab_n, then builds
        // that tab's items. Category 3 only highlights the premium tab and builds no tiles.
        switch (this.category)
        {
            case 0:
                this.TabBuilding.spriteName = "tab_s";
                this.TabResources.spriteName = "tab_n";
                this.TabBooster.spriteName = "tab_n";
                this.TabPremium.spriteName = "tab_n";

                switch (subCategoryId)
                {
                    case 0:
                        this.TabUnitProductionBuildings.spriteName = "tab_s";
                        this.TabResourcesBuildings.spriteName = "tab_n";
                        this.TabProductionBuildings.spriteName = "tab_n";
                        this.TabDefenseBuildings.spriteName = "tab_n";
                        this.TabSpecialBuildings.spriteName = "tab_n";
                        break;
                    case 1:
                        this.TabUnitProductionBuildings.spriteName = "tab_n";
                        this.TabResourcesBuildings.spriteName = "tab_s";
                        this.TabProductionBuildings.spriteName = "tab_n";
                        this.TabDefenseBuildings.spriteName = "tab_n";
                        this.TabSpecialBuildings.spriteName = "tab_n";
                        break;
                    case 2:
                        this.TabUnitProductionBuildings.spriteName = "tab_n";
                        this.TabResourcesBuildings.spriteName = "tab_n";
                        this.TabProductionBuildings.spriteName = "tab_s";
                        this.TabDefenseBuildings.spriteName = "tab_n";
                        this.TabSpecialBuildings.spriteName = "tab_n";
                        break;
                    case 3:
                        this.TabUnitProductionBuildings.spriteName = "tab_n";
                        this.TabResourcesBuildings.spriteName = "tab_n";
                        this.TabProductionBuildings.spriteName = "tab_n";
                        this.TabDefenseBuildings.spriteName = "tab_s";
                        this.TabSpecialBuildings.spriteName = "tab_n";
                        break;
                    case 4:
                        this.TabUnitProductionBuildings.spriteName = "tab_n";
                        this.TabResourcesBuildings.spriteName = "tab_n";
                        this.TabProductionBuildings.spriteName = "tab_n";
                        this.TabDefenseBuildings.spriteName = "tab_n";
                        this.TabSpecialBuildings.spriteName = "tab_s";
                        break;
                }

                this.SetBuildingItems();
                break;

            case 1:
                this.TabBuilding.spriteName = "tab_n";
                this.TabResources.spriteName = "tab_s";
                this.TabBooster.spriteName = "tab_n";
                this.TabDefense.spriteName = "tab_n";
                this.TabPremium.spriteName = "tab_n";
                // The resource subcategory is also the resource type value that SetResourceItems
                // filters on, from tab 0 (hydrogen) through tab 11 (gas).
                switch (subCategoryId)
                {
                    case 0:
                        this.TabHydrogen.spriteName = "tab_s";
                        this.TabOil.spriteName = "tab_n";
                        this.TabLignite.spriteName = "tab_n";
                        this.TabLigniteBriquette.spriteName = "tab_n";
                        this.TabWater.spriteName = "tab_n";
                        this.TabIronOre.spriteName = "tab_n";
                        this.TabAlgae.spriteName = "tab_n";
                        this.TabAlgaePowder.spriteName = "tab_n";
                        this.TabFuel.spriteName = "tab_n";
                        this.TabEnergyBar.spriteName = "tab_n";
                        this.TabAmmo.spriteName = "tab_n";
                        this.TabGas.spriteName = "tab_n";
                        break;
                    case 1:
                        this.TabHydrogen.spriteName = "tab_n";
                        this.TabOil.spriteName = "tab_s";
                        this.TabLignite.spriteName = "tab_n";
                        this.TabLigniteBriquette.spriteName = "tab_n";
                        this.TabWater.spriteName = "tab_n";
                        this.TabIronOre.spriteName = "tab_n";
                        this.TabAlgae.spriteName = "tab_n";
                        this.TabAlgaePowder.spriteName = "tab_n";
                        this.TabFuel.spriteName = "tab_n";
                        this.TabEnergyBar.spriteName = "tab_n";
                        this.TabAmmo.spriteName = "tab_n";
                        this.TabGas.spriteName = "tab_n";
                        break;
                    case 2:
                        this.TabHydrogen.spriteName = "tab_n";
                        this.TabOil.spriteName = "tab_n";
                        this.TabLignite.spriteName = "tab_s";
                        this.TabLigniteBriquette.spriteName = "tab_n";
                        this.TabWater.spriteName = "tab_n";
                        this.TabIronOre.spriteName = "tab_n";
                        this.TabAlgae.spriteName = "tab_n";
                        this.TabAlgaePowder.spriteName = "tab_n";
                        this.TabFuel.spriteName = "tab_n";
                        this.TabEnergyBar.spriteName = "tab_n";
                        this.TabAmmo.spriteName = "tab_n";
                        this.TabGas.spriteName = "tab_n";
                        break;
                    case 3:
                        this.TabHydrogen.spriteName = "tab_n";
                        this.TabOil.spriteName = "tab_n";
                        this.TabLignite.spriteName = "tab_n";
                        this.TabLigniteBriquette.spriteName = "tab_s";
                        this.TabWater.spriteName = "tab_n";
                        this.TabIronOre.spriteName = "tab_n";
                        this.TabAlgae.spriteName = "tab_n";
                        this.TabAlgaePowder.spriteName = "tab_n";
                        this.TabFuel.spriteName = "tab_n";
                        this.TabEnergyBar.spriteName = "tab_n";
                        this.TabAmmo.spriteName = "tab_n";
                        this.TabGas.spriteName = "tab_n";
                        break;
                    case 4:
                        this.TabHydrogen.spriteName = "tab_n";
                        this.TabOil.spriteName = "tab_n";
                        this.TabLignite.spriteName = "tab_n";
                        this.TabLigniteBriquette.spriteName = "tab_n";
                        this.TabWater.spriteName = "tab_s";
                        this.TabIronOre.spriteName = "tab_n";
                        this.TabAlgae.spriteName = "tab_n";
                        this.TabAlgaePowder.spriteName = "tab_n";
                        this.TabFuel.spriteName = "tab_n";
                        this.TabEnergyBar.spriteName = "tab_n";
                        this.TabAmmo.spriteName = "tab_n";
                        this.TabGas.spriteName = "tab_n";
                        break;
                    case 5:
                        this.TabHydrogen.spriteName = "tab_n";
                        this.TabOil.spriteName = "tab_n";
                        this.TabLignite.spriteName = "tab_n";
                        this.TabLigniteBriquette.spriteName = "tab_n";
                        this.TabWater.spriteName = "tab_n";
                        this.TabIronOre.spriteName = "tab_s";
                        this.TabAlgae.spriteName = "tab_n";
                        this.TabAlgaePowder.spriteName = "tab_n";
                        this.TabFuel.spriteName = "tab_n";
                        this.TabEnergyBar.spriteName = "tab_n";
                        this.TabAmmo.spriteName = "tab_n";
                        this.TabGas.spriteName = "tab_n";
                        break;
                    case 6:
                        this.TabHydrogen.spriteName = "tab_n";
                        this.TabOil.spriteName = "tab_n";
                        this.TabLignite.spriteName = "tab_n";
                        this.TabLigniteBriquette.spriteName = "tab_n";
                        this.TabWater.spriteName = "tab_n";
                        this.TabIronOre.spriteName = "tab_n";
                        this.TabAlgae.spriteName = "tab_s";
                        this.TabAlgaePowder.spriteName = "tab_n";
                        this.TabFuel.spriteName = "tab_n";
                        this.TabEnergyBar.spriteName = "tab_n";
                        this.TabAmmo.spriteName = "tab_n";
                        this.TabGas.spriteName = "tab_n";
                        break;
                    case 7:
                        this.TabHydrogen.spriteName = "tab_n";
                        this.TabOil.spriteName = "tab_n";
                        this.TabLignite.spriteName = "tab_n";
                        this.TabLigniteBriquette.spriteName = "tab_n";
                        this.TabWater.spriteName = "tab_n";
                        this.TabIronOre.spriteName = "tab_n";
                        this.TabAlgae.spriteName = "tab_n";
                        this.TabAlgaePowder.spriteName = "tab_s";
                        this.TabFuel.spriteName = "tab_n";
                        this.TabEnergyBar.spriteName = "tab_n";
                        this.TabAmmo.spriteName = "tab_n";
                        this.TabGas.spriteName = "tab_n";
                        break;
                    case 8:
                        this.TabHydrogen.spriteName = "tab_n";
                        this.TabOil.spriteName = "tab_n";
                        this.TabLignite.spriteName = "tab_n";
                        this.TabLigniteBriquette.spriteName = "tab_n";
                        this.TabWater.spriteName = "tab_n";
                        this.TabIronOre.spriteName = "tab_n";
                        this.TabAlgae.spriteName = "tab_n";
                        this.TabAlgaePowder.spriteName = "tab_n";
                        this.TabFuel.spriteName = "tab_s";
                        this.TabEnergyBar.spriteName = "tab_n";
                        this.TabAmmo.spriteName = "tab_n";
                        this.TabGas.spriteName = "tab_n";
                        break;
                    case 9:
                        this.TabHydrogen.spriteName = "tab_n";
                        this.TabOil.spriteName = "tab_n";
                        this.TabLignite.spriteName = "tab_n";
                        this.TabLigniteBriquette.spriteName = "tab_n";
                        this.TabWater.spriteName = "tab_n";
                        this.TabIronOre.spriteName = "tab_n";
                        this.TabAlgae.spriteName = "tab_n";
                        this.TabAlgaePowder.spriteName = "tab_n";
                        this.TabFuel.spriteName = "tab_n";
                        this.TabEnergyBar.spriteName = "tab_s";
                        this.TabAmmo.spriteName = "tab_n";
                        this.TabGas.spriteName = "tab_n";
                        break;
                    case 10:
                        this.TabHydrogen.spriteName = "tab_n";
                        this.TabOil.spriteName = "tab_n";
                        this.TabLignite.spriteName = "tab_n";
                        this.TabLigniteBriquette.spriteName = "tab_n";
                        this.TabWater.spriteName = "tab_n";
                        this.TabIronOre.spriteName = "tab_n";
                        this.TabAlgae.spriteName = "tab_n";
                        this.TabAlgaePowder.spriteName = "tab_n";
                        this.TabFuel.spriteName = "tab_n";
                        this.TabEnergyBar.spriteName = "tab_n";
                        this.TabAmmo.spriteName = "tab_s";
                        this.TabGas.spriteName = "tab_n";
                        break;
                    case 11:
                        this.TabHydrogen.spriteName = "tab_n";
                        this.TabOil.spriteName = "tab_n";
                        this.TabLignite.spriteName = "tab_n";
                        this.TabLigniteBriquette.spriteName = "tab_n";
                        this.TabWater.spriteName = "tab_n";
                        this.TabIronOre.spriteName = "tab_n";
                        this.TabAlgae.spriteName = "tab_n";
                        this.TabAlgaePowder.spriteName = "tab_n";
                        this.TabFuel.spriteName = "tab_n";
                        this.TabEnergyBar.spriteName = "tab_n";
                        this.TabAmmo.spriteName = "tab_n";
                        this.TabGas.spriteName = "tab_s";
                        break;
                }

                this.SetResourceItems();
                break;
            case 2:
                this.TabBuilding.spriteName = "tab_n";
                this.TabResources.spriteName = "tab_n";
                this.TabBooster.spriteName = "tab_s";
                this.TabDefense.spriteName = "tab_n";
                this.TabPremium.spriteName = "tab_n";
                // Booster sub tab 0 shows the fight-maximum content and builds its tile; sub tab 1
                // shows the defense content with shield tiles. These two objects are switched
                // here, while SetupShopContent later shows the booster panel that holds them.
                switch (subCategoryId)
                {
                    case 0:
                        this.TabFightMaximum.spriteName = "tab_s";
                        this.TabDefense.spriteName = "tab_n";
                        this.ContentFightMaximum.SetActive(true);
                        this.ContentDefense.SetActive(false);

                        this.SetFighMaximumItems();
                        break;
                    case 1:
                        this.TabFightMaximum.spriteName = "tab_n";
                        this.TabDefense.spriteName = "tab_s";
                        this.ContentFightMaximum.SetActive(false);
                        this.ContentDefense.SetActive(true);

                        this.SetShieldItems();
                        break;
                }

                break;
            case 3:
                this.TabBuilding.spriteName = "tab_n";
                this.TabResources.spriteName = "tab_n";
                this.TabBooster.spriteName = "tab_n";
                this.TabDefense.spriteName = "tab_n";
                this.TabPremium.spriteName = "tab_s";
                break;
        }
    }

    /// <summary>
    /// The method to update the storage data.
    /// </summary>
    public void UpdateStorageData()
    {
        // Reads the resource type of the package at itemId, so a resource key must be selected.
        // Shows that resource's stored amount, its icon, and the storage total as current / max,
        // for example 1,250 / 5,000 in an English culture.
        this.tmp = Translation.SP.GetTranslation("SHOP_STORAGE_RESOURCE_AMOUNT");
        this.tmp = this.tmp.Replace("##Amount##", Storage.SP.StorageResources[Shop.SP.ShopResourceEntries[this.itemId].Resources].Amount.ToString("n0", Player.SP.Culture_Info));
        this.ResourceStorage.text = this.tmp;

        this.ResourceIcon.spriteName = "ressourceIcon_" + (int)Shop.SP.ShopResourceEntries[this.itemId].Resources;
        this.ResourceStorageCapacity.text = Storage.SP.CurrentAmount.ToString("n0", Player.SP.Culture_Info) + " / " + Storage.SP.MaxAmount.ToString("n0", Player.SP.Culture_Info);
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // The first instance claims SP; later instances leave it unchanged. The lists are created
        // here, so ClearShopItems and the item builders, which loop over them, need Awake to have
        // run first.
        if (SP == null)
        {
            SP = this;
        }

        this.shopItems = new List<GameObject>();
        this.costsItems = new List<GameObject>();
    }

    /// <summary>
    /// Changes the states of the "New" markers.
    /// </summary>
    private void ChangeNewMarkerStates()
    {
        // Each building sub tab's New marker is on exactly when Shop.SP.UnlockedItems has a key
        // for that building category. Each marker is switched off first, then on again if the key
        // exists.
        this.NewUnitProduction.SetActive(false);
        if (Shop.SP.UnlockedItems.ContainsKey((int)Shop.ShopBuildingCategory.unitProduction))
        {
            this.NewUnitProduction.SetActive(true);
        }

        this.NewResourceBuildings.SetActive(false);
        if (Shop.SP.UnlockedItems.ContainsKey((int)Shop.ShopBuildingCategory.resources))
        {
            this.NewResourceBuildings.SetActive(true);
        }

        this.NewProductionBuildings.SetActive(false);
        if (Shop.SP.UnlockedItems.ContainsKey((int)Shop.ShopBuildingCategory.production))
        {
            this.NewProductionBuildings.SetActive(true);
        }

        this.NewDefenseBuildings.SetActive(false);
        if (Shop.SP.UnlockedItems.ContainsKey((int)Shop.ShopBuildingCategory.defense))
        {
            this.NewDefenseBuildings.SetActive(true);
        }

        this.NewSpecialBuildings.SetActive(false);
        if (Shop.SP.UnlockedItems.ContainsKey((int)Shop.ShopBuildingCategory.special))
        {
            this.NewSpecialBuildings.SetActive(true);
        }

        // Find and remove new marker for item.
        if (this.shopItems.Count > 0)
        {
            // Then the New marker is removed from the first tile whose id equals itemId. The null
            // checks skip tiles already destroyed and tiles that carry no ShopItemManager, since
            // this also runs while other tabs are showing.
            for (int i = 0; i < this.shopItems.Count; i++)
            {
                if (this.shopItems[i] != null && this.shopItems[i].GetComponent<ShopItemManager>() != null && this.shopItems[i].GetComponent<ShopItemManager>().GetId() == this.itemId)
                {
                    this.shopItems[i].GetComponent<ShopItemManager>().DisableNewMarker();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The method to scroll forward.
    /// </summary>
    /// <param name="offset">The offset for scrolling.</param>
    private void ScrollForward(float offset)
    {
        // Mirror of ScrollBack: position x decreases by offset and clipOffset x increases by it,
        // with the same category and subcategory cases.
        switch (this.category)
        {
            case 0:
                this.BuildingScrollview.localPosition = new Vector3(
                    this.BuildingScrollview.localPosition.x - offset, this.BuildingScrollview.localPosition.y, this.BuildingScrollview.localPosition.z);
                this.BuildingScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(
                    this.BuildingScrollview.GetComponent<UIPanel>().clipOffset.x + offset, this.BuildingScrollview.GetComponent<UIPanel>().clipOffset.y);

                break;
            case 1:
                this.ResourceScrollview.localPosition = new Vector3(
                    this.ResourceScrollview.localPosition.x - offset, this.ResourceScrollview.localPosition.y, this.ResourceScrollview.localPosition.z);
                this.ResourceScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(
                    this.ResourceScrollview.GetComponent<UIPanel>().clipOffset.x + offset, this.ResourceScrollview.GetComponent<UIPanel>().clipOffset.y);

                break;
            case 2:
                switch (this.subCategory)
                {
                    case 1:
                        this.ShieldScrollview.localPosition = new Vector3(
                            this.ShieldScrollview.localPosition.x - offset, this.ShieldScrollview.localPosition.y, this.ShieldScrollview.localPosition.z);
                        this.ShieldScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(
                            this.ShieldScrollview.GetComponent<UIPanel>().clipOffset.x + offset, this.ShieldScrollview.GetComponent<UIPanel>().clipOffset.y);

                        break;
                    case 2:
                        this.BoosterScrollview.localPosition = new Vector3(
                            this.BoosterScrollview.localPosition.x - offset, this.BoosterScrollview.localPosition.y, this.BoosterScrollview.localPosition.z);
                        this.BoosterScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(
                            this.BoosterScrollview.GetComponent<UIPanel>().clipOffset.x + offset, this.BoosterScrollview.GetComponent<UIPanel>().clipOffset.y);

                        break;
                }

                break;
        }
    }

    /// <summary>
    /// The method to set the shop items.
    /// </summary>
    private void SetBuildingItems()
    {
        // Instantiate itemgrid
        this.itemGrid = Instantiate(this.ItemGrid, new Vector3(), new Quaternion()) as GameObject;
        // Builds the building tab: a new grid under the building scroll view, one record for each
        // entry whose Category equals the current subcategory (Type 12 excluded), the tiles, the
        // centering, and finally the delayed reveal. The centering request in buildingId is used
        // here and then cleared.
        this.itemGrid.transform.parent = this.BuildingScrollview;

        this.itemGrid.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        this.itemGrid.transform.localPosition = new Vector3();
        this.itemGrid.name = "ItemGrid";

        // Update new marker state.
        this.ChangeNewMarkerStates();

        // minLevel starts at 1000, so only levels below 1000 are tracked. minLevelId records the
        // entry with the lowest positive level seen before the first unlocked entry, and isFirst
        // turns true at that first unlocked entry.
        int minLevel = 1000;
        int minLevelId = -1;
        bool isFirst = false;

        List<ShopItemManager.ItemData> itemData = new List<ShopItemManager.ItemData>();
        foreach (KeyValuePair<int, Shop.ShopBuildingData> item in Shop.SP.ShopBuildingEntries)
        {
            if (this.subCategory == (int)item.Value.Category)
            {
                if (item.Value.Type != 12)
                {
                    ShopItemManager.ItemData data = new ShopItemManager.ItemData();
                    data.ItemId = item.Value.Id;
                    data.Name = item.Value.Name;
                    data.Count = item.Value.MaxAmount;
                    data.Type = item.Value.Type;

                    // The tile's level is the required level while the player is below it, and
                    // NextLevelUnlock otherwise.
                    if (Player.SP.CurrentPlayerData.PlayerLevel.Level < item.Value.RequiredLevel)
                    {
                        data.Level = item.Value.RequiredLevel;
                    }
                    else
                    {
                        data.Level = item.Value.NextLevelUnlock;
                    }

                    // The lowest level is tracked only until an unlocked entry appears. Example:
                    // locked entries at levels 7 and then 4, followed by an unlocked one, leave
                    // minLevelId on the level-4 entry, but centering then uses the unlocked entry
                    // because isFirst is true.
                    if (data.Level > 0 && !isFirst && data.Level < minLevel)
                    {
                        minLevel = data.Level;
                        minLevelId = data.ItemId;
                    }

                    data.ResourceId = item.Value.ResourceID;
                    data.ItemPicture = "Building_" + item.Value.Model;
                    data.IsNotAllowedInSector = item.Value.IsNotAllowedInSector;
                    data.MaximumInSectorIsReached = item.Value.MaximumInSectorIsReached;

                    // Unlocked uses the same level and limit conditions as the build button and
                    // BuyBuilding's gates.
                    if (Player.SP.CurrentPlayerData.PlayerLevel.Level >= item.Value.RequiredLevel &&
                        !item.Value.IsNotAllowedInSector &&
                        !item.Value.MaximumInSectorIsReached &&
                        !item.Value.MaximumOverAllIsReached)
                    {
                        data.IsLocked = false;
                        isFirst = true;
                    }
                    else
                    {
                        data.IsLocked = true;
                    }

                    // IsNew is true only if the id is listed under this subcategory in
                    // Shop.SP.UnlockedItems.
                    data.IsNew = false;
                    if (Shop.SP.UnlockedItems.ContainsKey(this.subCategory))
                    {
                        for (int i = 0; i < Shop.SP.UnlockedItems[this.subCategory].Count; i++)
                        {
                            if (Shop.SP.UnlockedItems[this.subCategory][i] == data.ItemId)
                            {
                                data.IsNew = true;
                                break;
                            }
                        }
                    }

                    itemData.Add(data);
                }
            }
        }

        // Check if center entry needs to be changed.
        int itemIdCenter = -1;
        int itemListCount = itemData.Count;
        // With fewer than five entries, the list is walked twice, so each entry gets two tiles:
        // three entries make six tiles in the order 0, 1, 2, 0, 1, 2. An empty list makes no
        // tiles, and five or more entries get one tile each.
        if (itemData.Count < 5)
        {
            itemListCount = itemData.Count * 2;
        }

        int listPosition = 0;

        // Instantiate preview items.
        for (int i = 0; i < itemListCount; i++)
        {
            GameObject shopItem;
            shopItem = Instantiate(this.ShopBuildingItem, new Vector3(), new Quaternion()) as GameObject;

            shopItem.transform.parent = this.itemGrid.transform;
            shopItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            shopItem.transform.localPosition = new Vector3();

            shopItem.GetComponent<ShopItemManager>().SetItemData(itemData[listPosition], this.itemGrid.transform.position);
            shopItem.name = "-" + i;

            // With no requested building, the center is the first tile of an unlocked entry, or,
            // if nothing is unlocked, the first tile of the lowest-level entry. With a request, it
            // is the first tile that matches. itemIdCenter stops changing once it is non-negative,
            // so the first match wins.
            if (this.buildingId == -1)
            {
                if (isFirst)
                {
                    if (itemIdCenter < 0)
                    {
                        if (!itemData[listPosition].IsLocked)
                        {
                            itemIdCenter = i;
                        }
                    }
                }
                else
                {
                    if (itemIdCenter < 0)
                    {
                        if (itemData[listPosition].ItemId == minLevelId)
                        {
                            itemIdCenter = i;
                        }
                    }
                }
            }
            else
            {
                // For resource and production sub tabs, the request is matched against the tile's
                // ResourceId; elsewhere against its ItemId.
                if (itemIdCenter < 0)
                {
                    // For resource and production buildings the requested id is compared with
                    // the building's ResourceId. In every other subcategory it is compared with
                    // the shop entry id.
                    if (this.subCategory == (int)Shop.ShopBuildingCategory.resources || this.subCategory == (int)Shop.ShopBuildingCategory.production)
                    {
                        if (itemData[listPosition].ResourceId == this.buildingId)
                        {
                            itemIdCenter = i;
                        }
                    }
                    else
                    {
                        if (itemData[listPosition].ItemId == this.buildingId)
                        {
                            itemIdCenter = i;
                        }
                    }
                }
            }

            this.shopItems.Add(shopItem);

            // listPosition goes back to 0 after the last entry, which gives the repeated order
            // when tiles are doubled.
            if (listPosition < itemData.Count - 1)
            {
                listPosition++;
            }
            else
            {
                listPosition = 0;
            }
        }

        // In the tutorial the first tile is always centered, whatever the rules above chose.
        if (Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
        {
            itemIdCenter = 0;
        }

        // UIWrapContent sorts and places the tiles first, so the chosen tile has its final
        // localPosition before the panel is moved onto it.
        this.itemGrid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();

        // Scroll to center piece
        if (itemIdCenter > -1 && itemIdCenter < this.shopItems.Count)
        {
            // The panel moves by minus the tile's x and the clip offset by plus it, which brings
            // that tile to the center: a tile at x 480 puts the panel at -480 and clipOffset.x at
            // 480. Any exception is logged as a warning, and the grid stays where it was.
            try
            {
                this.BuildingScrollview.localPosition = new Vector3(
                    this.shopItems[itemIdCenter].transform.localPosition.x * -1, this.BuildingScrollview.localPosition.y, this.BuildingScrollview.localPosition.z);
                this.BuildingScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(
                    this.shopItems[itemIdCenter].transform.localPosition.x, this.BuildingScrollview.GetComponent<UIPanel>().clipOffset.y);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning(e);
            }
        }

        // Cleared so the next rebuild without a request uses the default centering.
        this.buildingId = -1;

        // The content panel is revealed a few frames later by SetupShopContent.
        this.StartCoroutine(this.SetupShopContent());
    }

    /// <summary>
    /// The method to set costs in resource detail grid.
    /// </summary>
    /// <returns>The costs.</returns>
    /// <param name="id">The id of the resource type.</param>
    /// <param name="costs">The resource costs of the building.</param>
    /// <param name="playerAmount">The player amount of the resource.</param>
    /// <param name="icon">The icon of the resource.</param>
    private void SetCosts(GameResources.RessourceTyp id, int costs, int playerAmount, string icon)
    {
        // Adds one cost row under DetailCostsGrid, named by its index in costsItems (costs_0,
        // costs_1 and so on). It also sets the UIGrid to reposition, so the rows line up on NGUI's
        // next update.
        GameObject itemObject = Instantiate(this.CostsItem, new Vector3(), new Quaternion()) as GameObject;

        itemObject.transform.parent = this.DetailCostsGrid;

        itemObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        itemObject.transform.localPosition = new Vector3();

        itemObject.GetComponent<ShopCosts>().SetPriceData(id, costs, playerAmount, icon);
        itemObject.name = "costs_" + this.costsItems.Count;

        this.costsItems.Add(itemObject);

        this.DetailCostsGrid.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// The method to set the fight/fightCount maximum.
    /// </summary>
    private void SetFighMaximumItems()
    {
        // Builds the booster tab. At most one record exists, with ItemId 1, and only while
        // PriceMaximum is positive. Unlike the other builders, doubling needs more than one entry,
        // so one record gives one tile and zero records give none. SetFightMaximumDetail then
        // fills or hides the buy controls according to the current price.
        this.itemGrid = Instantiate(this.ItemGrid, new Vector3(), new Quaternion()) as GameObject;
        this.itemGrid.transform.parent = this.BoosterScrollview;

        this.itemGrid.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        this.itemGrid.transform.localPosition = new Vector3();
        this.itemGrid.name = "ItemGrid";

        List<ShopFightMaximumManager.FightMaximumItemData> itemData = new List<ShopFightMaximumManager.FightMaximumItemData>();
        if (Player.SP.CurrentPlayerData.FightsInfo.PriceMaximum > 0)
        {
            ShopFightMaximumManager.FightMaximumItemData data = new ShopFightMaximumManager.FightMaximumItemData();
            data.ItemId = 1;
            data.Name = Translation.SP.GetTranslation("FIGHTING_MAXIMUM");
            data.ItemPicture = "icn_fight";
            data.ItemPrice = Player.SP.CurrentPlayerData.FightsInfo.PriceMaximum.ToString();

            itemData.Add(data);
        }

        // Check if center entry needs to be changed.
        int itemListCount = itemData.Count;
        if (itemData.Count > 1 && itemData.Count < 5)
        {
            itemListCount = itemData.Count * 2;
        }

        int listPosition = 0;

        // Instantiate preview items.
        for (int i = 0; i < itemListCount; i++)
        {
            GameObject shopItem;
            shopItem = Instantiate(this.ShopFightMaximumItem, new Vector3(), new Quaternion()) as GameObject;

            shopItem.transform.parent = this.itemGrid.transform;
            shopItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            shopItem.transform.localPosition = new Vector3();

            shopItem.GetComponent<ShopFightMaximumManager>().SetItemData(itemData[listPosition], this.itemGrid.transform.position);
            shopItem.name = "-" + i;

            this.shopItems.Add(shopItem);

            if (listPosition < itemData.Count - 1)
            {
                listPosition++;
            }
            else
            {
                listPosition = 0;
            }
        }

        this.itemGrid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();
        this.SetFightMaximumDetail(0);
        this.StartCoroutine(this.SetupShopContent());
    }

    /// <summary>
    /// The method to set the resource items.
    /// </summary>
    private void SetResourceItems()
    {
        // Builds a tile for each resource package whose resource type equals the current
        // subcategory. A tile's name reads like "1,000x" followed by the translated resource name
        // on a new line.
        this.itemGrid = Instantiate(this.ItemGrid, new Vector3(), new Quaternion()) as GameObject;
        this.itemGrid.transform.parent = this.ResourceScrollview;

        this.itemGrid.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        this.itemGrid.transform.localPosition = new Vector3();
        this.itemGrid.name = "ItemGrid";

        List<ShopResourceManager.ResourceItemData> itemData = new List<ShopResourceManager.ResourceItemData>();
        foreach (KeyValuePair<int, Shop.ShopResourcesData> item in Shop.SP.ShopResourceEntries)
        {
            if (this.subCategory == (int)item.Value.Resources)
            {
                ShopResourceManager.ResourceItemData data = new ShopResourceManager.ResourceItemData();
                data.ItemId = item.Value.Id;
                data.Name = item.Value.Amount.ToString("n0", Player.SP.Culture_Info) + "x\n" + Translation.SP.GetTranslation("RESOURCE_" + (int)item.Value.Resources);
                data.Amount = item.Value.Amount;
                data.ItemPicture = "ressourceIcon_" + (int)item.Value.Resources;
                data.Discount = item.Value.Discount;
                data.ItemPrice = item.Value.PriceCoins;

                itemData.Add(data);
            }
        }

        // Check if center entry needs to be changed.
        int itemListCount = itemData.Count;
        // Same doubling below five entries as the building grid; zero packages make no tiles.
        if (itemData.Count < 5)
        {
            itemListCount = itemData.Count * 2;
        }

        int listPosition = 0;

        // Instantiate preview items.
        for (int i = 0; i < itemListCount; i++)
        {
            GameObject shopItem;
            shopItem = Instantiate(this.ShopResourceItem, new Vector3(), new Quaternion()) as GameObject;

            shopItem.transform.parent = this.itemGrid.transform;
            shopItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            shopItem.transform.localPosition = new Vector3();

            // Every tile also gets the first package's Amount as a third argument. itemData[0] is
            // read only inside the loop, so an empty list never reaches it.
            shopItem.GetComponent<ShopResourceManager>().SetItemData(itemData[listPosition], this.itemGrid.transform.position, itemData[0].Amount);
            shopItem.name = "-" + i;

            this.shopItems.Add(shopItem);

            if (listPosition < itemData.Count - 1)
            {
                listPosition++;
            }
            else
            {
                listPosition = 0;
            }

            this.shopItems.Add(shopItem);
        }

        this.itemGrid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();
        this.StartCoroutine(this.SetupShopContent());
    }

    /// <summary>
    /// The method to set the shield items.
    /// </summary>
    private void SetShieldItems()
    {
        // Every shield entry becomes a tile, with no filtering, a fixed shield icon and the price
        // as plain digits. Fewer than five entries are doubled, as in the building grid.
        this.itemGrid = Instantiate(this.ItemGrid, new Vector3(), new Quaternion()) as GameObject;
        this.itemGrid.transform.parent = this.ShieldScrollview;

        this.itemGrid.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        this.itemGrid.transform.localPosition = new Vector3();
        this.itemGrid.name = "ItemGrid";

        List<ShopShieldManager.ShieldItemData> itemData = new List<ShopShieldManager.ShieldItemData>();
        foreach (KeyValuePair<int, Shop.ShopShieldData> item in Shop.SP.ShopShieldEntries)
        {
            ShopShieldManager.ShieldItemData data = new ShopShieldManager.ShieldItemData();
            data.ItemId = item.Value.Id;
            data.Name = item.Value.Name;
            data.ItemPicture = "Icon_shield_activ";
            data.Discount = item.Value.Discount;
            data.ItemPrice = item.Value.PriceCoins.ToString();

            itemData.Add(data);
        }

        // Check if center entry needs to be changed.
        int itemListCount = itemData.Count;
        if (itemData.Count < 5)
        {
            itemListCount = itemData.Count * 2;
        }

        int listPosition = 0;

        // Instantiate preview items.
        for (int i = 0; i < itemListCount; i++)
        {
            GameObject shopItem;
            shopItem = Instantiate(this.ShopShieldItem, new Vector3(), new Quaternion()) as GameObject;

            shopItem.transform.parent = this.itemGrid.transform;
            shopItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            shopItem.transform.localPosition = new Vector3();

            shopItem.GetComponent<ShopShieldManager>().SetItemData(itemData[listPosition], this.itemGrid.transform.position);
            shopItem.name = "-" + i;

            this.shopItems.Add(shopItem);

            if (listPosition < itemData.Count - 1)
            {
                listPosition++;
            }
            else
            {
                listPosition = 0;
            }
        }

        this.itemGrid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();

        this.StartCoroutine(this.SetupShopContent());
    }

    /// <summary>
    /// The method to update the shop content.
    /// </summary>
    /// <returns>The shop content.</returns>
    private IEnumerator SetupShopContent()
    {
        // Waits for five end-of-frame points, then shows the content panel for the category
        // current at that moment, not the one when the coroutine started. InitShop and
        // SetShopCategory hide all four panels beforehand, so the grid is built and sorted while
        // its panel is hidden. Category -1 and other values show nothing.
        for (int i = 0; i < 5; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        switch (this.category)
        {
            case 0:
                this.ContentBuilding.SetActive(true);
                break;
            case 1:
                this.ContentResources.SetActive(true);
                break;
            case 2:
                this.ContentBooster.SetActive(true);
                break;
            case 3:
                this.ContentPremium.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Called every frame.
    /// </summary>
    private void Update()
    {
        // Arrow scrolling runs only while the menu is in the shop state. In any other state the
        // flags stay set, and the motion continues once the shop is showing again.
        if (MenuController.SP.GetState() == MenuController.MenuStates.shop)
        {
            if (this.startBack)
            {
                // Each step waits until more than 0.01 seconds have built up, then moves 20 units
                // and resets the timer, so there is at most one step per frame. After ten steps
                // jumpWidth reaches 200 and the next frame ends the animation. One click therefore
                // scrolls 200 units, over about ten frames at 60 frames per second.
                if (this.jumpWidth < 200.0f)
                {
                    this.time += Time.deltaTime;

                    if (this.time > 0.01f)
                    {
                        this.time = 0.0f;

                        this.jumpWidth += 20.0f;
                        this.ScrollBack(20.0f);
                    }
                }
                else
                {
                    this.jumpWidth = 0.0f;
                    this.startBack = false;
                }
            }

            // Forward scrolling uses the same distance counter and timer as backward scrolling;
            // the click handlers keep the two from running at the same time.
            if (this.startForward)
            {
                if (this.jumpWidth < 200.0f)
                {
                    this.time += Time.deltaTime;

                    if (this.time > 0.01f)
                    {
                        this.time = 0.0f;

                        this.jumpWidth += 20.0f;
                        this.ScrollForward(20.0f);
                    }
                }
                else
                {
                    this.jumpWidth = 0.0f;
                    this.startForward = false;
                }
            }
        }
    }
    #endregion Methods 
}
