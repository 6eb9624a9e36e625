/*
 * Drives the enemy choice screen. InitChoice clears the old list and asks the server for enemies
 * or for one named player. SetEnemyItems builds one list item per entry of Fight.SP.EnemyChoice
 * and selects one, and SetEnemyDetail fills the detail panel and reward icons for the selected id.
 * Starting a fight runs a small state machine in CheckFightState, whose steps either continue
 * directly or wait for a popup button that calls back by method name. The arrow buttons set flags
 * that Update turns into a stepped scroll of the list, and almost every player action is ignored
 * during the tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// The EnemyChoiceWindow is set for set all enemys in enemy choice.
/// </summary>
public class EnemyChoiceWindow : MonoBehaviour
{
    #region Fields
    // The global static var for use this window as singelton
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static EnemyChoiceWindow SP;

    /// <summary>
    /// InitChoice hides this and shows Loader; SetEnemyItems swaps them back once the list is
    /// built.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Content;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject DetailInfo;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject EmptyListInfo;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel EnemyFame;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject EnemyGrid;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject EnemyItem;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite EnemyLeague;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel EnemyLevel;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject EnemyNoRewardInfo;

    /// <summary>
    /// Parent of the generated item grid; scrolling moves both its transform and its UIPanel
    /// clipOffset, and ClearChoiceItems resets them.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform EnemyScrollview;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject EnemyToLowInfo;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel FameLoose;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel FameWin;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject FightButton;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject HeaderAnimation;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ItemGrid;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Loader;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ResourcePrefab;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ResourceRewardData;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform RewardGrid;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject RewardHeadline;

    /// <summary>
    /// Given the selected enemy id so it can refresh the shield popup while the list is disabled.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public DisableEnemyChoiceScrollview ScrollViewController;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ShieldButton;

    /// <summary>
    /// List entries, one per enemy, destroyed and cleared in ClearChoiceItems; an empty list makes
    /// SetEnemyDetail show the empty-list info.
    /// </summary>
    private List<GameObject> enemyItems;
    /// <summary>
    /// Key into Fight.SP.EnemyChoice for the enemy shown in the detail panel and used by the fight
    /// methods; empty means none selected.
    /// </summary>
    private string enemyId = string.Empty;
    /// <summary>
    /// Grid clone created by SetEnemyItems and destroyed by ClearChoiceItems.
    /// </summary>
    private GameObject itemGrid;
    /// <summary>
    /// Distance scrolled so far in the current arrow step; both directions share it, and the click
    /// guards keep them from running together.
    /// </summary>
    private float jumpWidth;
    /// <summary>
    /// Reward icon objects under RewardGrid for the selected enemy.
    /// </summary>
    private List<GameObject> lootItems;
    private bool startBack;
    private bool startForward;
    /// <summary>
    /// Step of the fight-start checks in CheckFightState: 1 units, 2 own shield, 3 fame and
    /// storage, 4 start.
    /// </summary>
    private int state;
    /// <summary>
    /// Seconds accumulated since the last scroll step.
    /// </summary>
    private float time;

    #endregion Fields

    #region Properties

    /// <summary>
    /// True only while the shield warning from OnClickStartFight is the popup that
    /// DisableEnemyChoiceScrollview should keep updated.
    /// </summary>
    public bool IsShieldPopUp { get; set; }
    #endregion Properties

    #region Public Methods

    /// <summary>
    /// Clear the enemy choice.
    /// </summary>
    public void ClearChoiceItems()
    {
        // Clearing the id first means the next SetEnemyItems selects the first enemy, and
        // SetEnemyDetail's same-id check does not skip the fresh list.
        this.enemyId = string.Empty;

        for (int i = 0; i < this.enemyItems.Count; i++)
        {
            Destroy(this.enemyItems[i]);
        }

        this.enemyItems.Clear();
        
        for (int i = 0; i < this.lootItems.Count; i++)
        {
            Destroy(this.lootItems[i]);
        }

        this.lootItems.Clear();

        Destroy(this.itemGrid);

        // Zeroing both the position and the clip offset returns the list to its start and undoes
        // any arrow scrolling.
        this.EnemyScrollview.localPosition = new Vector3();
        this.EnemyScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(0f, 0f);
    }

    /// <summary>
    /// Init enemy choice server request.
    /// </summary>
    public void InitChoice(string searchPlayer)
    {
        // Loader stays visible and Content hidden until SetEnemyItems runs.
        this.Loader.SetActive(true);
        this.Content.SetActive(false);
        this.HeaderAnimation.GetComponent<WindowHeader>().Start();

        Player.PlayerData playerData = Player.SP.CurrentPlayerData;

        // In the tutorial the list cannot be dragged; DisableEnemyChoiceScrollview also leaves the
        // scroll view alone then.
        if (playerData.Tutorial.IsTutorial)
        {
            this.EnemyScrollview.GetComponent<UIScrollView>().enabled = false;
        }
        else
        {
            this.EnemyScrollview.GetComponent<UIScrollView>().enabled = true;
        }

        this.ClearChoiceItems();

        // An empty search string requests the normal enemy list; any other string requests that
        // one player.
        if (searchPlayer.Length == 0)
        {
            NetworkFunctionsFightingUnits.SP.GetEnemiesRequest();
        }
        else
        {
            NetworkFunctionsFightingUnits.SP.GetEnemyRequest(searchPlayer);
        }
    }

    /// <summary>
    /// Called when [click close shop].
    /// </summary>
    public void OnClickCloseShop()
    {
        Player.PlayerData playerData = Player.SP.CurrentPlayerData;
        
        if (!playerData.Tutorial.IsTutorial)
        {
            // Items are destroyed before leaving, so a later InitChoice starts from an empty list.
            this.ClearChoiceItems();
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);            
        }
    }

    /// <summary>
    /// Called when [click open player search].
    /// </summary>
    public void OnClickOpenPlayerSearch()
    {
        Player.PlayerData playerData = Player.SP.CurrentPlayerData;
        
        if (!playerData.Tutorial.IsTutorial)
        {
            SearchWindow.SP.SetSearchParameters(2);
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.searchPlayer);
        }
    }

    /// <summary>
    /// Called when [click resett enemy choice].
    /// </summary>
    public void OnClickResettEnemyChoice()
    {
        Player.PlayerData playerData = Player.SP.CurrentPlayerData;
        
        if (!playerData.Tutorial.IsTutorial)
        {
            // Works like opening the window without a search name: the list is fetched again and
            // the first enemy is selected.
            this.InitChoice(string.Empty);
        }
    }

    /// <summary>
    /// Called when [click scroll back].
    /// </summary>
    public void OnClickScrollBack()
    {
        Player.PlayerData playerData = Player.SP.CurrentPlayerData;
        
        // A click is dropped while either scroll is running, so one 200-unit step always finishes
        // before the next starts.
        if (!playerData.Tutorial.IsTutorial && !this.startBack && !this.startForward)
        {
            this.startBack = true;
        }
    }

    /// <summary>
    /// Called when [click scroll forward].
    /// </summary>
    public void OnClickScrollForward()
    {
        Player.PlayerData playerData = Player.SP.CurrentPlayerData;
        
        if (!playerData.Tutorial.IsTutorial && !this.startBack && !this.startForward)
        {
            this.startForward = true;
        }
    }

    /// <summary>
    /// Called when [click start fight].
    /// </summary>
    public void OnClickStartFight()
    {
        // Ignored while a request is running or any popup is open, which also blocks clicks on the
        // fight button behind a popup.
        if (!NetworkController.SP.RequestInProgress && PopupManager.Instance.ActivePopups.Count == 0)
        {
            // A shielded enemy cannot be attacked; the warning is shown, and IsShieldPopUp lets
            // the scroll controller keep its time current.
            if (Fight.SP.EnemyChoice[this.enemyId].Shield > 0)
            {
                this.IsShieldPopUp = true;
                
                string message = Translation.SP.GetTranslation("ENEMY_SHIELD_IS_ACTIVE");
                message = message.Replace("##Name##", Fight.SP.EnemyChoice[this.enemyId].Name);
                message = message.Replace("##Time##", TimeAddon.ConvertSecondsToTimeString((int)Fight.SP.EnemyChoice[this.enemyId].Shield, TimeAddon.TimeFormatOptions.HoursMinutes));

                PopupManager.NewPopup(message, Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK")); 
            }
            else
            {
                this.IsShieldPopUp = false;

                // Fighting is refused while global place mode is active.
                if (BuildingController.SP.GetPlaceMode() == PlaceMode.globalPlace)
                {
                    PopupManager.NewPopup(Translation.SP.GetTranslation("PLACE_MODE_ACTIVE"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK")); 
                }
                else
                {
                    Player.PlayerData playerData = Player.SP.CurrentPlayerData;
                    
                    // Tutorial fights skip the fight count and all CheckFightState warnings.
                    if (playerData.Tutorial.IsTutorial)
                    {
                        this.StartFight();
                    }
                    else
                    {
                        // With fights left, the checks start at step 1; without any, the
                        // buy-fights window opens with false here, whereas StartTestFight passes
                        // true.
                        if (Player.SP.CurrentPlayerData.FightsInfo.CurrentFights > 0)
                        {
                            this.state = 1;
                            this.CheckFightState();
                        }
                        else
                        {
                            BuyFightWindow.SP.Init(MenuController.MenuStates.pvpChoice, false);
                            MenuController.SP.SwitchMenuState(MenuController.MenuStates.buyFights);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called when [click start test fight].
    /// </summary>
    public void OnClickStartTestFight()
    {
        if (!NetworkController.SP.RequestInProgress)
        {
            Player.PlayerData playerData = Player.SP.CurrentPlayerData;
            
            if (!playerData.Tutorial.IsTutorial)
            {
                // Clearing the flag stops the scroll controller from overwriting this popup's text
                // with the shield message.
                this.IsShieldPopUp = false;

                if (BuildingController.SP.GetPlaceMode() == PlaceMode.globalPlace)
                {
                    PopupManager.NewPopup(Translation.SP.GetTranslation("PLACE_MODE_ACTIVE"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK")); 
                }
                else
                {
                    // Confirming the popup calls StartTestFight by name, which only then checks
                    // the fight count.
                    PopupManager.NewPopup(Translation.SP.GetTranslation("START_TEST_FIGHT"), Translation.SP.GetTranslation("START_TEST_FIGHT_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "StartTestFight"));
                }
            }
        }
    }

    /// <summary>
    /// Opens the headquarter.
    /// </summary>
    public void OpenHeadquarter()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
        BuildingOverviewWindow.SP.OpenHeadQuarterOverviewWindow();
    }

    /// <summary>
    /// Scrolls the back.
    /// </summary>
    /// <param name="offset">The offset.</param>
    public void ScrollBack(float offset)
    {
        // Moving the panel by +offset while shifting clipOffset by -offset keeps the visible
        // window fixed on screen and slides the content under it; ScrollForward does the reverse.
        // Example: offset 10 from position 0 and clip 0 gives position 10 and clip -10.
        this.EnemyScrollview.localPosition = new Vector3(this.EnemyScrollview.localPosition.x + offset, this.EnemyScrollview.localPosition.y, this.EnemyScrollview.localPosition.z);
        this.EnemyScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(this.EnemyScrollview.GetComponent<UIPanel>().clipOffset.x - offset, this.EnemyScrollview.GetComponent<UIPanel>().clipOffset.y);
    }

    /// <summary>
    /// Sets the enemy detail.
    /// </summary>
    /// <param name="id">The id.</param>
    public void SetEnemyDetail(string id)
    {
        if (this.enemyItems.Count > 0)
        {
            // Selecting the enemy already shown does nothing, so its labels and reward icons are
            // not rebuilt.
            if (!this.enemyId.Equals(id))
            {
                this.ItemGrid.SetActive(true);
                this.EmptyListInfo.SetActive(false);
                this.DetailInfo.SetActive(true);
                this.RewardHeadline.SetActive(true);

                this.enemyId = id; 

                // Kept in sync so DisableEnemyChoiceScrollview reads the same enemy for its shield
                // popup.
                this.ScrollViewController.SetEnemyId(this.enemyId);

                this.EnemyLevel.text = Fight.SP.EnemyChoice[this.enemyId].Level.ToString();
                this.EnemyFame.text = Fight.SP.EnemyChoice[this.enemyId].Fame.ToString();
                // Sprite name is built from the league value, e.g. league 3 gives League_Icon_3;
                // FameWin 12 below shows as +12.
                this.EnemyLeague.spriteName = "League_Icon_" + Fight.SP.EnemyChoice[this.enemyId].League;
                this.FameWin.text = "+" + Fight.SP.EnemyChoice[this.enemyId].FameWin.ToString();
                this.FameLoose.text = "-" + Fight.SP.EnemyChoice[this.enemyId].FameLoose.ToString();

                // A shielded enemy shows the shield button instead of the fight button.
                if (Fight.SP.EnemyChoice[this.enemyId].Shield > 0)
                {
                    this.FightButton.SetActive(false);
                    this.ShieldButton.SetActive(true);
                }
                else
                {
                    this.FightButton.SetActive(true);
                    this.ShieldButton.SetActive(false);
                }

                // Old reward icons are destroyed before the new ones are added.
                for (int i = 0; i < this.lootItems.Count; i++)
                {
                    Destroy(this.lootItems[i]);
                }

                this.lootItems.Clear();

                this.EnemyNoRewardInfo.SetActive(false);
                this.EnemyToLowInfo.SetActive(false);

                // A FameWin of zero shows the too-low info and lists no rewards, even if the enemy
                // has some; otherwise the rewards are listed, or the no-reward info shows if there
                // are none.
                if (Fight.SP.EnemyChoice[this.enemyId].FameWin == 0)
                {
                    this.EnemyToLowInfo.SetActive(true);
                }
                else if (Fight.SP.EnemyChoice[this.enemyId].FightRewards.Count > 0)
                {
                    for (int i = 0; i < Fight.SP.EnemyChoice[this.enemyId].FightRewards.Count; i++)
                    {
                        // Icon names come from the resource enum's numeric value, e.g. a value of
                        // 2 gives ressourceIcon_2.
                        this.SetResourceReward(Fight.SP.EnemyChoice[this.enemyId].FightRewards[i].Resource, Fight.SP.EnemyChoice[this.enemyId].FightRewards[i].Amount, "ressourceIcon_" + (int)Fight.SP.EnemyChoice[this.enemyId].FightRewards[i].Resource);
                    }
                }
                else
                {
                    this.EnemyNoRewardInfo.SetActive(true);
                }

                // Shifts the reward row right by 77 for each reward below five: 5 rewards give x
                // -315, 3 give -315 + 2*77 = -161, and none gives 70.
                this.ResourceRewardData.transform.localPosition = new Vector3(-315 + ((5 - Fight.SP.EnemyChoice[this.enemyId].FightRewards.Count) * 77), 218f, 0);

                // Grid repositioning is delayed by a few frames; see SetupEnemyContent.
                StartCoroutine(this.SetupEnemyContent());
                
                // Only the item whose id matches the selection gets the highlighted background.
                for (int i = 0; i < this.enemyItems.Count; i++)
                {
                    if (this.enemyItems[i].GetComponent<EnemyObjectManager>().GetId().Equals(this.enemyId))
                    {
                        this.enemyItems[i].GetComponent<EnemyObjectManager>().SetItemBG(true);
                    }
                    else
                    {
                        this.enemyItems[i].GetComponent<EnemyObjectManager>().SetItemBG(false);
                    }
                }
            }
        }
        else
        {
            // With no enemies the id is emptied, and of the detail parts only the empty-list info
            // stays visible.
            this.enemyId = string.Empty;

            this.ItemGrid.SetActive(false);
            this.FightButton.SetActive(false);
            this.ShieldButton.SetActive(false);
            this.DetailInfo.SetActive(false);
            this.EnemyNoRewardInfo.SetActive(false);
            this.RewardHeadline.SetActive(false);
            this.EmptyListInfo.SetActive(true);
        }
    }

    /// <summary>
    /// Sets the enemy items.
    /// </summary>
    public void SetEnemyItems()
    {
        // The grid is cloned fresh on each build because ClearChoiceItems destroys the previous
        // one.
        this.itemGrid = Instantiate(this.EnemyGrid, new Vector3(), Quaternion.identity) as GameObject;
        this.itemGrid.transform.parent = this.EnemyScrollview;
        this.itemGrid.transform.localScale = new Vector3(1, 1, 1);
        this.itemGrid.transform.localPosition = new Vector3();
        this.itemGrid.name = "ItemGrid";

        // Keeps the current selection if one is set; after InitChoice it is empty, so the first
        // enemy in the dictionary's enumeration order becomes selected.
        string selectedId = this.enemyId;

        foreach (KeyValuePair<string, Fight.EnemyData> data in Fight.SP.EnemyChoice)
        {
            GameObject enemyItem = Instantiate(this.EnemyItem, new Vector3(), Quaternion.identity) as GameObject;
            enemyItem.transform.parent = this.itemGrid.transform;
            enemyItem.transform.localScale = new Vector3(1, 1, 1);
            enemyItem.transform.localPosition = new Vector3();

            EnemyObjectManager.ItemData itemData = new EnemyObjectManager.ItemData();
            
            itemData.ItemId = data.Value.Id;
            itemData.Name = data.Value.Name;
            itemData.League = data.Value.League;
            itemData.Level = data.Value.Level;
            itemData.Avatar = "Avatar_" + data.Value.AvatarId;
            itemData.Shield = (int)data.Value.Shield;

            enemyItem.name = data.Value.Id;

            this.enemyItems.Add(enemyItem);

            enemyItem.GetComponent<EnemyObjectManager>().SetItemData(itemData, this.itemGrid.transform.position);

            if (selectedId.Length == 0)
            {
                selectedId = data.Value.Id;
            }
        }

        this.SetEnemyDetail(selectedId);

        // Sorting runs once, after all items are parented to the grid.
        this.itemGrid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();

        // Only the first build after InitChoice swaps Loader for Content; later calls leave both
        // as they are.
        if (!this.Content.activeSelf)
        {
            this.Loader.SetActive(false);
            this.Content.SetActive(true);
        }
    }

    /// <summary>
    /// Starts the real fight.
    /// </summary>
    public void StartFight()
    {
        Fight.SP.SetUnits = false;
        Fight.SP.StartFight = true;
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
        // The flags on Fight.SP are set before the menu switch and before the sector request for
        // the selected enemy's HomeSector.
        NetworkFunctionsFightingUnits.SP.GetPVPSectorRequest(Fight.SP.EnemyChoice[this.enemyId].HomeSector);
    }

    /// <summary>
    /// Starts the test fight.
    /// </summary>
    public void StartTestFight()
    {
        // The fight count is checked here, after the popup is confirmed, not when the test button
        // is clicked.
        if (Player.SP.CurrentPlayerData.FightsInfo.CurrentFights > 0)
        {
            Fight.SP.SetUnits = false;
            Fight.SP.StartFight = true;
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
            NetworkFunctionsFightingUnits.SP.TestDefenseRequest();
        }
        else
        {
            BuyFightWindow.SP.Init(MenuController.MenuStates.pvpChoice, true);
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.buyFights);
        }
    }
    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Setup the wind on  the first start.
    /// </summary>
    private void Awake()
    {
        // Only the first instance becomes SP; a later one still runs but cannot be reached through
        // SP.
        if (SP == null)
        {
            SP = this;
        }

        // The lists exist only after Awake, so ClearChoiceItems and SetEnemyDetail must not run
        // before it.
        this.enemyItems = new List<GameObject>();
        this.lootItems = new List<GameObject>();

        this.IsShieldPopUp = false;
    }

    /// <summary>
    /// Search for the next step to do.
    /// </summary>
    private void CheckFightState()
    {
        // Each case advances state before it may open a popup, so a popup button that calls
        // CheckFightState resumes at the next step; a step with nothing to warn about recurses
        // straight on, and case 4 starts the fight.
        switch (this.state)
        {
            case 1:
                this.state = 2;

                bool hasSoldiers = false;

                // Copies the unit values into a list and looks for any unit type with a positive
                // Number.
                List<FightingUnits.FightingUnitData> data = new List<FightingUnits.FightingUnitData>(FightingUnits.SP.FightingUnitsInformation.Values);
                
                for (int i = 0; i < data.Count; i++)
                {
                    if (data[i].Number > 0)
                    {
                        hasSoldiers = true; 
                    }
                }

                if (!hasSoldiers)
                {
                    // OK leads to the headquarter and abandons the start; FIGHT continues with
                    // step 2 despite having no units.
                    PopupManager.NewPopup(Translation.SP.GetTranslation("NO_FIGHTING_UNITS"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenHeadquarter"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_FIGHT"), this, "CheckFightState")); 
                }
                else
                {
                    this.CheckFightState();
                }

                break;
            case 2:
                this.state = 3;

                // The player's own shield only triggers a notice; its OK continues to step 3.
                if (Player.SP.CurrentPlayerData.ShieldDuration > 0)
                {
                    PopupManager.NewPopup(Translation.SP.GetTranslation("SHIELD_ACTIVE"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "CheckFightState")); 
                }
                else
                {
                    this.CheckFightState();
                }

                break;
            case 3:
                this.state = 4;

                int resourceAmount = 0;

                // Sums all reward amounts, e.g. rewards of 50 and 80 give 130.
                for (int i = 0; i < Fight.SP.EnemyChoice[this.enemyId].FightRewards.Count; i++)
                {
                    resourceAmount += Fight.SP.EnemyChoice[this.enemyId].FightRewards[i].Amount;
                }

                // A zero FameWin is warned about first and skips the storage check; OK goes on to
                // the fight.
                if (Fight.SP.EnemyChoice[this.enemyId].FameWin == 0)
                {
                    PopupManager.NewPopup(Translation.SP.GetTranslation("ENEMY_TO_LOW"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "CheckFightState"));
                }
                else if (resourceAmount <= Storage.SP.MaxAmount - Storage.SP.CurrentAmount)
                {
                    this.CheckFightState();
                }
                else
                {
                    PopupManager.NewPopup(Translation.SP.GetTranslation("FIGHT_MAXIMUM_STORAGE_LIMIT"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "CheckFightState"));
                }

                break;
            case 4:
                this.StartFight();
                break;
        }
    }

    /// <summary>
    /// Scrolls the forward.
    /// </summary>
    /// <param name="offset">The offset.</param>
    private void ScrollForward(float offset)
    {
        // Mirror of ScrollBack: the position decreases and clipOffset increases by offset.
        this.EnemyScrollview.localPosition = new Vector3(this.EnemyScrollview.localPosition.x - offset, this.EnemyScrollview.localPosition.y, this.EnemyScrollview.localPosition.z);
        this.EnemyScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(this.EnemyScrollview.GetComponent<UIPanel>().clipOffset.x + offset, this.EnemyScrollview.GetComponent<UIPanel>().clipOffset.y);
    }

    /// <summary>
    /// Set the resource reward on the detail.
    /// </summary>
    /// <param name="id">The resource id.</param>
    /// <param name="amount">The amount.</param>
    /// <param name="icon">The icon.</param>
    private void SetResourceReward(GameResources.RessourceTyp id, int amount, string icon)
    {
        GameObject resource = Instantiate(this.ResourcePrefab, new Vector3(), Quaternion.identity) as GameObject;
        resource.transform.parent = this.RewardGrid.transform;
        resource.transform.localScale = new Vector3(1, 1, 1);
        resource.GetComponent<ResourceChildren>().SetResourceData(id, amount, icon);
        // Formats the amount with group separators and no decimals in the player's culture, e.g.
        // 12345 becomes 12,345 in an English culture.
        resource.GetComponent<ResourceChildren>().SetResourceAmountAsString(Color.white, amount.ToString("n0", Player.SP.Culture_Info));
        // Names are numbered by the count before adding, so they run resource_0, resource_1 and so
        // on.
        resource.name = "resource_" + this.lootItems.Count;

        this.lootItems.Add(resource);
    }
    
    /// <summary>
    /// Setup the table
    /// </summary>
    /// <returns>Nothing</returns>
    private IEnumerator SetupEnemyContent()
    {
        // wait 3 frames
        for (int i = 0; i < 3; i++)
        {
            // Waiting three frame ends lets the destroyed old icons leave the grid before it lays
            // out the new ones, since Destroy takes effect at frame end.
            yield return new WaitForEndOfFrame();
        }

        // reposition the table
        this.RewardGrid.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Updates every frame
    /// </summary>
    private void Update()
    {
        // Scrolling only advances while the enemy choice menu is active; flags left set while
        // another menu is shown resume when it returns.
        if (MenuController.SP.GetState() == MenuController.MenuStates.pvpChoice)
        {
            if (this.startBack)
            {
                // Each tick adds 10 until 200, so one click moves the list in 20 steps of 10
                // units.
                if (this.jumpWidth < 200)
                {
                    this.time += Time.deltaTime;

                    // time is reset to zero rather than reduced, so at most one step happens per
                    // frame; at 60 frames per second a click takes about 20 frames.
                    if (this.time > 0.01f)
                    {
                        this.time = 0;
                        this.jumpWidth += 10;

                        this.ScrollBack(10);
                    }
                }
                else
                {
                    // Resetting jumpWidth lets the next click run a full 200 units again.
                    this.jumpWidth = 0;
                    this.startBack = false;
                }
            }

            if (this.startForward)
            {
                if (this.jumpWidth < 200)
                {
                    this.time += Time.deltaTime;

                    if (this.time > 0.01f)
                    {
                        this.time = 0;
                        this.jumpWidth += 10;

                        this.ScrollForward(10);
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
    #endregion Private Methods
}
