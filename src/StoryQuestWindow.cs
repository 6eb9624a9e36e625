/*
 * Runs a story quest window that lists quests six per page, shows one quest's text, rewards and
 * tasks, and sends the player to the screen where a task can be worked on. Init shows the loader
 * and requests the quests. SetCategory then builds a level-sorted key list filtered for the open
 * (0) or solved (1) tab and calls SetQuests, which builds the page and opens its first quest
 * through ShowDetails. The paging handlers move the site field in steps of six and rebuild the
 * page from that same key list. ShowDetails, SetReward and SetTask instantiate prefabs into grids
 * and keep them in lists so the next rebuild can destroy them, while currentIdent stops a repeated
 * selection of the same quest from rebuilding. OpenQuestLink either opens the matching building or
 * stores a shop category and building id, which OpenShop reads when the warning popup's button is
 * pressed.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using UnityEngine;
using Assets;

/// <summary>
/// The window of the story quest.
/// </summary>
public class StoryQuestWindow : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// The singleton of the storyQuestWindow.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static StoryQuestWindow SP;

    /// <summary>
    /// The description label of the component.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Description;

    /// <summary>
    /// The header animation of the component.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject HeaderAnimation;

    /// <summary>
    /// The headline of the component.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Headline;

    /// <summary>
    /// The menu tabs of this component.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject MenuTabs;

    /// <summary>
    /// The NPC avatar sprite of this component.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite NPC;

    /// <summary>
    /// The prefab of a quest item.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject QuestItem;

    /// <summary>
    /// The grid with all quest items.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform QuestItemsGrid;

    /// <summary>
    /// The prefab of a reward item.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject RewardItem;

    /// <summary>
    /// The grid with all reward items.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform RewardsGrid;

    /// <summary>
    /// The site counter label.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel SiteCounter;

    /// <summary>
    /// The tab with closed story quests.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabClosedQuests;

    /// <summary>
    /// The tab with open story quests.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TabOpenQuests;

    /// <summary>
    /// The grid with all story quest tasks.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform TaskGrid;

    /// <summary>
    /// The prefab of a quest task.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject TaskItem;

    /// <summary>
    /// The title label of the component.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel Title;

    /// <summary>
    /// The loader for loading story quests.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Loader;

    /// <summary>
    /// The game object of the content.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Content;

    /// <summary>
    /// The tasks parent.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Tasks;

    /// <summary>
    /// The task rewards parent.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Rewards;

    /// <summary>
    /// The building which needs to get build.
    /// </summary>
    private int buildingId;

    /// <summary>
    /// The current quest category.
    /// </summary>
    /// <remarks>
    /// 0 = Open Quests,
    /// 1 = Closed Quests.
    /// </remarks>
    private int category;

    /// <summary>
    /// Current story quest identification.
    /// </summary>
    private string currentIdent;

    /// <summary>
    /// List of all keys.
    /// </summary>
    private List<StoryQuests.StoryQuestConfigData> keys = new List<StoryQuests.StoryQuestConfigData>();

    /// <summary>
    /// List of all shown quest items.
    /// </summary>
    private List<GameObject> questItems = new List<GameObject>();

    /// <summary>
    /// List of all shown quest rewards.
    /// </summary>
    private List<GameObject> rewardItems = new List<GameObject>();

    /// <summary>
    /// The selected shop category.
    /// </summary>
    private int shopCategory;
    
    /// <summary>
    /// List of all shown quest tasks.
    /// </summary>
    private List<GameObject> taskItems = new List<GameObject>();

    /// <summary>
    /// The current site.
    /// </summary>
    private int site;

    #endregion

    #region Functions

    /// <summary>
    /// Gets the quest category.
    /// </summary>
    /// <returns>The quest category.</returns>
    public int GetQuestCategory()
    {
        // Returns 0 while the open-quests tab is shown and 1 for the solved tab, as stored by
        // SetCategory. Other classes can read the tab state through this method without reaching
        // the private field.
        return this.category;
    }

    /// <summary>
    /// Initialization for this instance.
    /// </summary>
    public void Init()
    {
        // The loader stays visible and the content hidden until SetCategory runs and finds Content
        // inactive, and that call swaps the two.
        this.Loader.SetActive(true);
        this.Content.SetActive(false);
        // Clearing the shown identifier makes the next ShowDetails call rebuild the detail panel
        // even when the same quest is opened first again.
        this.currentIdent = string.Empty;
        // Start is called by hand, so the tab strip is reset each time the window is opened and
        // not only once by Unity.
        this.MenuTabs.GetComponent<MenuTabs>().Start();
        // The quest data that SetCategory later reads comes from StoryQuests.SP, and this request
        // is the last step of opening the window.
        NetworkFunctionsQuest.SP.GetStoryQuests(true);
    }

    /// <summary>
    /// Used when the player clicks on the close window button.
    /// </summary>
    public void OnClickCloseWindow()
    {
        // Reset on close so that reopening the window always rebuilds the details of whichever
        // quest is opened first.
        this.currentIdent = string.Empty;
        // The header animation is restarted by calling its Start directly, before the menu state
        // changes.
        this.HeaderAnimation.GetComponent<WindowHeader>().Start();
        // Leaving through the in-game state hides this window; the key list, page and tab remain
        // as they were until SetCategory runs again.
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }

    /// <summary>
    /// Sets the next site.
    /// </summary>
    public void OnClickSetNextSite()
    {
        // A next page exists when site + 6 is below the key count rounded up to a multiple of six,
        // written here as site + 12 <= that padded count. With 13 keys the padded count is 18:
        // site 0 moves to 6 (12 <= 18), site 6 moves to 12 (18 <= 18), and site 12 stays put (24 >
        // 18), so pages 1 to 3 can be reached.
        if (this.site + 12 <= Mathf.CeilToInt(this.keys.Count / 6f) * 6)
        {
            this.site += 6;
            // The label is site / 6 + 1 over the page count. The site field only ever takes 0 or
            // moves by six, so the ceiling on the left leaves the value unchanged; site 12 with 13
            // keys reads 3 / 3.
            this.SiteCounter.text = (Mathf.CeilToInt(this.site / 6f) + 1) + " / " + Mathf.CeilToInt(this.keys.Count / 6f);
            // SetQuests builds from the site field, so the field has to be moved before this call.
            this.SetQuests(this.site);
        }
    }

    /// <summary>
    /// Sets the previous site.
    /// </summary>
    public void OnClickSetPrevoiusSite()
    {
        // Same as site >= 6, so page 1 (site 0) never steps below zero and a click there does
        // nothing.
        if (this.site - 6 > -1)
        {
            this.site -= 6;
            this.SiteCounter.text = (Mathf.CeilToInt(this.site / 6f) + 1) + " / " + Mathf.CeilToInt(this.keys.Count / 6f);
            // Rebuilding the earlier page also reopens its first quest in the detail panel,
            // because SetQuests calls ShowDetails for it.
            this.SetQuests(this.site);
        }
    }

    /// <summary>
    /// Opens the quest link.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="taskId">The task identifier.</param>
    public void OpenQuestLink(StoryQuests.QuestTaskType type, int taskId)
    {
        // Each branch either jumps straight to a screen, or, when the needed building is missing,
        // stores shopCategory and buildingId and shows a warning whose OK button opens the shop
        // with them. The buyBuilding branch opens the shop without a warning, and changeName goes
        // to the settings.
        switch (type)
        {
            case StoryQuests.QuestTaskType.collectResource:
            // Resource and product collection share one search, told apart only when the shop
            // category is chosen after the loop.
            case StoryQuests.QuestTaskType.collectProduct:
                // Returns at the first sector building whose resource or production storage holds
                // the resource equal to the task id; with several such buildings only the first
                // one in enumeration order is used.
                foreach (var data in Building.SP.SectorBuildings)
                {
                    if (data.Value.Type == Building.BuildingTypes.resource || data.Value.Type == Building.BuildingTypes.production)
                    {
                        if ((int)data.Value.Storage.Resource == taskId)
                        {
                            // A building in Normal state opens its overview; any other state opens
                            // FinishBuildingWindow with the building's ID instead.
                            if (data.Value.State == Building.BuildingStates.Normal)
                            {
                                // The menu state is switched before BuildingOverviewWindow.Init,
                                // and every branch that opens an overview keeps this order.
                                MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
                                BuildingOverviewWindow.SP.Init(data.Value.Building);
                            }
                            else
                            {
                                FinishBuildingWindow.SP.Init(data.Value.ID);
                            }

                            // Returning here skips the warning and shop fallback that follow the
                            // loop.
                            return;
                        }
                    }
                }

                // No matching building exists, so the shop is preset to the resource or the
                // production building category, with the task id as the building to show.
                if (type == StoryQuests.QuestTaskType.collectResource)
                {
                    this.shopCategory = (int)Shop.ShopBuildingCategory.resources;
                }
                else
                {
                    this.shopCategory = (int)Shop.ShopBuildingCategory.production;
                }

                // For both collect types the task id itself becomes the shop target.
                this.buildingId = taskId;
                // The OK button names OpenShop as a string, so that method's name must stay in
                // step with it. OpenShop only reads shopCategory and buildingId when the button is
                // pressed, which is why both are stored first; another OpenQuestLink call before
                // the click replaces them.
                PopupManager.NewPopup(Translation.SP.GetTranslation("ACTION_FAILED_BY_BUILDING"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenShop"));
                // Every missing-building fallback plays the error sound right after showing the
                // warning.
                SoundController.SP.PlaySound(SoundController.Clips.Error);

                break;
            case StoryQuests.QuestTaskType.buyBuilding:
                // For resource and production buildings, the shop is pointed at the entry's
                // ResourceID rather than the task id.
                this.shopCategory = (int)Shop.SP.ShopBuildingEntries[taskId].Category;
                // The category just read requires the task id to be a key of ShopBuildingEntries;
                // the indexer throws otherwise, before anything is stored.
                if (this.shopCategory == (int)Shop.ShopBuildingCategory.resources || this.shopCategory == (int)Shop.ShopBuildingCategory.production)
                {
                    this.buildingId = Shop.SP.ShopBuildingEntries[taskId].ResourceID;
                }
                else
                {
                    this.buildingId = taskId;
                }

                // No ownership check is made for this type: the shop opens at once, without the
                // warning popup used by the other fallbacks.
                this.OpenShop();

                break;
            case StoryQuests.QuestTaskType.upgradeBuilding:
                // Matches by ConfigId against the task id, unlike the collect branch, which
                // matches on the stored resource.
                foreach (var data in Building.SP.SectorBuildings)
                {
                    if (data.Value.ConfigId == taskId)
                    {
                        if (data.Value.State == Building.BuildingStates.Normal)
                        {
                            MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
                            BuildingOverviewWindow.SP.Init(data.Value.Building);
                            // Called after Init so that it acts on the building Init has just
                            // loaded into the overview.
                            BuildingOverviewWindow.SP.InitTabUpgrade();
                        }
                        else
                        {
                            FinishBuildingWindow.SP.Init(data.Value.ID);
                        }

                        // The first building with this config id decides the route; any others
                        // with the same id are ignored.
                        return;
                    }
                }

                // Without the building, the shop target is derived exactly as in buyBuilding: the
                // entry's ResourceID for the resource and production categories, the task id for
                // every other category.
                this.shopCategory = (int)Shop.SP.ShopBuildingEntries[taskId].Category;
                if (this.shopCategory == (int)Shop.ShopBuildingCategory.resources || this.shopCategory == (int)Shop.ShopBuildingCategory.production)
                {
                    this.buildingId = Shop.SP.ShopBuildingEntries[taskId].ResourceID;
                }
                else
                {
                    this.buildingId = taskId;
                }

                PopupManager.NewPopup(Translation.SP.GetTranslation("ACTION_FAILED_BY_BUILDING"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenShop"));
                SoundController.SP.PlaySound(SoundController.Clips.Error);

                break;
            // All four battle-related task types take the same route and ignore the task id.
            case StoryQuests.QuestTaskType.winBattleFully:
            case StoryQuests.QuestTaskType.collectLeaguePoints:
            case StoryQuests.QuestTaskType.spellOnDuty:
            case StoryQuests.QuestTaskType.unitOnDuty:
                // Switches to the in-game state first, prepares the enemy choice with an empty
                // string, then moves to the PvP choice state.
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
                EnemyChoiceWindow.SP.InitChoice(string.Empty);
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.pvpChoice);

                break;
            case StoryQuests.QuestTaskType.collectSettlers:
                // Any house counts and the first one found is used; the task id plays no part in
                // this branch.
                foreach (var data in Building.SP.SectorBuildings)
                {
                    if (data.Value.Type == Building.BuildingTypes.house)
                    {
                        if (data.Value.State == Building.BuildingStates.Normal)
                        {
                            MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
                            BuildingOverviewWindow.SP.Init(data.Value.Building);
                        }
                        else
                        {
                            FinishBuildingWindow.SP.Init(data.Value.ID);
                        }

                        return;
                    }
                }

                // Without a house, the shop target is the special category with the fixed building
                // id assigned next.
                this.shopCategory = (int)Shop.ShopBuildingCategory.special;
                this.buildingId = 14;
                PopupManager.NewPopup(Translation.SP.GetTranslation("ACTION_FAILED_BY_BUILDING"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenShop"));
                SoundController.SP.PlaySound(SoundController.Clips.Error);

                break;
            case StoryQuests.QuestTaskType.friendInvites:
                // Order of steps: back to the in-game state, set OpenFriendList, hide the three
                // bottom HUD menus, then send the friend overview request.
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
                NetworkFunctionsFriends.SP.OpenFriendList = true;
                PlayerDataHUD.SP.MenuBottomLeft.SetActive(false);
                PlayerDataHUD.SP.MenuBottomRight.SetActive(false);
                PlayerDataHUD.SP.MenuBottom.SetActive(false);
                NetworkFunctionsFriends.SP.FriendOverviewRequest();

                break;
            case StoryQuests.QuestTaskType.produceSpells:
                // Uses the first laboratory found; the task id is not a building here but is
                // handed to SetUnitID.
                foreach (var data in Building.SP.SectorBuildings)
                {
                    if (data.Value.Type == Building.BuildingTypes.laboratory)
                    {
                        if (data.Value.State == Building.BuildingStates.Normal)
                        {
                            MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
                            // SetUnitID runs before Init, so the id is already set when Init
                            // prepares the overview.
                            BuildingOverviewWindow.SP.SetUnitID(taskId);
                            BuildingOverviewWindow.SP.Init(data.Value.Building);
                        }
                        else
                        {
                            FinishBuildingWindow.SP.Init(data.Value.ID);
                        }

                        return;
                    }
                }

                // With no laboratory, the special category and fixed id 12 are stored for the
                // shop.
                this.shopCategory = (int)Shop.ShopBuildingCategory.special;
                this.buildingId = 12;
                PopupManager.NewPopup(Translation.SP.GetTranslation("ACTION_FAILED_BY_BUILDING"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenShop"));
                SoundController.SP.PlaySound(SoundController.Clips.Error);

                break;
            case StoryQuests.QuestTaskType.upgradeUnit:
            case StoryQuests.QuestTaskType.upgradeSpell:
                // Spell and unit upgrades both go to the first research building found; the unit
                // or spell id is not passed on to the overview.
                foreach (var data in Building.SP.SectorBuildings)
                {
                    if (data.Value.Type == Building.BuildingTypes.research)
                    {
                        if (data.Value.State == Building.BuildingStates.Normal)
                        {
                            MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
                            BuildingOverviewWindow.SP.Init(data.Value.Building);
                        }
                        else
                        {
                            FinishBuildingWindow.SP.Init(data.Value.ID);
                        }

                        return;
                    }
                }

                // With no research building, the special category and fixed id 11 are stored for
                // the shop.
                this.shopCategory = (int)Shop.ShopBuildingCategory.special;
                this.buildingId = 11;
                PopupManager.NewPopup(Translation.SP.GetTranslation("ACTION_FAILED_BY_BUILDING"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenShop"));
                SoundController.SP.PlaySound(SoundController.Clips.Error);

                break;
            case StoryQuests.QuestTaskType.produceUnits:
                foreach (var data in Building.SP.SectorBuildings)
                {
                    // The building type, cast to int, is compared with the unit config's
                    // ProductionBuilding, so UnitsConfig must hold the task id. If that config
                    // holds 4, the first building whose type value is 4 opens, with
                    // SetUnitID(taskId) called before Init.
                    if ((int)data.Value.Type == FightingUnits.SP.UnitsConfig[taskId].ProductionBuilding)
                    {
                        if (data.Value.State == Building.BuildingStates.Normal)
                        {
                            MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
                            BuildingOverviewWindow.SP.SetUnitID(taskId);
                            BuildingOverviewWindow.SP.Init(data.Value.Building);
                        }
                        else
                        {
                            FinishBuildingWindow.SP.Init(data.Value.ID);
                        }

                        return;
                    }
                }

                // The unit production category is used with the unit's production building as the
                // shop target.
                this.shopCategory = (int)Shop.ShopBuildingCategory.unitProduction;
                this.buildingId = FightingUnits.SP.UnitsConfig[taskId].ProductionBuilding;
                PopupManager.NewPopup(Translation.SP.GetTranslation("ACTION_FAILED_BY_BUILDING"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenShop"));
                SoundController.SP.PlaySound(SoundController.Clips.Error);

                break;
            // Name change tasks do not depend on any building.
            case StoryQuests.QuestTaskType.changeName:
                // The settings category is set before the state switch, so it is already in place
                // when the settings menu becomes active.
                SettingsWindow.SP.SetCategory(2);
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.settings);

                break;
        }
    }

    /// <summary>
    /// Opens the shop.
    /// </summary>
    public void OpenShop()
    {
        // Reads whatever shopCategory and buildingId the latest OpenQuestLink call stored; the
        // parameters are handed over before InitShop and the menu state switches last.
        ShopWindow.SP.SetOpenShopParameter(this.buildingId, this.shopCategory);
        ShopWindow.SP.InitShop();
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.shop);
    }

    /// <summary>
    /// Sets the category.
    /// </summary>
    /// <param name="tabId">The tab identifier.</param>
    public void SetCategory(int tabId)
    {
        int i;
        // A tabId other than 0 or 1 is stored but matches no case below, leaving keys as the full
        // sorted list at site 0 with the tabs, label and page untouched.
        this.category = tabId;
        this.site = 0;
        // The key list is rebuilt from every configured quest on each call, so switching tabs
        // never filters an already filtered list.
        this.keys = new List<StoryQuests.StoryQuestConfigData>(StoryQuests.SP.StoryQuestConfig.Values);
        // Sorted by ascending Level through QuestLevelComparer; List.Sort is not stable, so quests
        // of equal level may come out in any order.
        this.keys.Sort(new QuestLevelComparer());
        List<StoryQuests.StoryQuestConfigData> filteredKeys = new List<StoryQuests.StoryQuestConfigData>();

        // The first SetCategory after Init swaps the loader for the content; later calls find
        // Content active and skip this.
        if (!this.Content.activeSelf)
        {
            this.Content.SetActive(true);
            this.Loader.SetActive(false);
        }

        switch (this.category)
        {
            case 0:
                // The open tab gets sprite "tab_s" and the closed tab "tab_n"; case 1 swaps the
                // two.
                this.TabOpenQuests.spriteName = "tab_s";
                this.TabClosedQuests.spriteName = "tab_n";
                for (i = 0; i < this.keys.Count; i++)
                {
                    // An open quest is listed only if its level is at most the player's level, it
                    // has an entry in StoryQuestEntries, and that entry is not solved. With player
                    // level 5, a level 6 quest is left out even if its entry exists.
                    if (this.keys[i].Level <= Player.SP.CurrentPlayerData.PlayerLevel.Level)
                    {
                        if (StoryQuests.SP.StoryQuestEntries.ContainsKey(this.keys[i].Id))
                        {
                            if (!StoryQuests.SP.StoryQuestEntries[this.keys[i].Id].Solved)
                            {
                                filteredKeys.Add(this.keys[i]);
                            }
                        }
                    }
                }

                // Cleared so that the ShowDetails call inside SetQuests rebuilds the panel for the
                // first quest of the new list.
                this.currentIdent = string.Empty;
                // From here on keys holds only this tab's quests, still in level order, and paging
                // reads just this list.
                this.keys = new List<StoryQuests.StoryQuestConfigData>(filteredKeys);
                // With site 0 the label reads 1 over the page count: 13 quests give 1 / 3, and an
                // empty list gives 1 / 0.
                this.SiteCounter.text = (Mathf.CeilToInt(this.site / 6f) + 1) + " / " + Mathf.CeilToInt(this.keys.Count / 6f);
                this.SetQuests(this.site);
                // The headline is set after the page is built and is the only text that differs
                // between the two tabs here.
                this.Headline.text = Translation.SP.GetTranslation("HEADLINE_STORYQUEST");

                break;
            case 1:
                this.TabOpenQuests.spriteName = "tab_n";
                this.TabClosedQuests.spriteName = "tab_s";
                for (i = 0; i < this.keys.Count; i++)
                {
                    // Solved quests are listed without any level check, but still need an entry in
                    // StoryQuestEntries.
                    if (StoryQuests.SP.StoryQuestEntries.ContainsKey(this.keys[i].Id))
                    {
                        if (StoryQuests.SP.StoryQuestEntries[this.keys[i].Id].Solved)
                        {
                            filteredKeys.Add(this.keys[i]);
                        }
                    }
                }

                this.currentIdent = string.Empty;
                this.keys = new List<StoryQuests.StoryQuestConfigData>(filteredKeys);
                this.SiteCounter.text = (Mathf.CeilToInt(this.site / 6f) + 1) + " / " + Mathf.CeilToInt(this.keys.Count / 6f);
                this.SetQuests(this.site);
                this.Headline.text = Translation.SP.GetTranslation("HEADLINE_CLOSED_STORYQUEST");

                break;
        }
    }

    /// <summary>
    /// Sets the quests.
    /// </summary>
    /// <param name="site">The site.</param>
    public void SetQuests(int site)
    {
        int i;

        // Every quest button from the previous page is destroyed before the new page is built.
        for (i = 0; i < this.questItems.Count; i++)
        {
            Destroy(this.questItems[i]);
        }

        this.questItems.Clear();

        bool first = true;
        // Builds up to six buttons starting at the site field; indices past keys.Count are
        // skipped, so with 13 keys and site 12 only index 12 is built.
        for (i = this.site; i < this.site + 6; i++)
        {
            if (i < this.keys.Count)
            {
                GameObject questItem = (GameObject)Instantiate(this.QuestItem, new Vector3(), new Quaternion());
                // Assigning transform.parent keeps the world transform, so the local scale and
                // position are reset afterwards to place the button inside the grid.
                questItem.transform.parent = this.QuestItemsGrid;
                questItem.transform.localScale = new Vector3(1f, 1f, 1f);
                questItem.transform.localPosition = new Vector3();
                // The suffix is the count before adding, so the buttons are named QuestItem_0 to
                // QuestItem_5 on every page.
                questItem.name = "QuestItem_" + this.questItems.Count;

                bool showSolved = false;
                // Buttons on the solved tab are marked as solved.
                if (this.category == 1)
                {
                    showSolved = true;
                }

                // The title is looked up in StoryQuestConfig by id, so every key in the list must
                // still be present there.
                questItem.GetComponent<StoryQuestItem>().SetItem(StoryQuests.SP.StoryQuestConfig[this.keys[i].Id].Title, showSolved, this.keys[i].Id);

                // The first button of the page is opened at once. ShowDetails runs its highlight
                // loop before this button is added to questItems, which was just cleared, so the
                // highlight is set on this button directly.
                if (first)
                {
                    this.ShowDetails(this.keys[i].Id);
                    first = false;
                    questItem.GetComponent<StoryQuestItem>().SetBackground("b_normal_n");
                }

                this.questItems.Add(questItem);
            }
        }

        // The grid lays out the new buttons again on its next update.
        this.QuestItemsGrid.GetComponent<UIGrid>().repositionNow = true;

        // Both sections are shown by default and hidden again below only when the list is empty.
        this.Tasks.SetActive(true);
        this.Rewards.SetActive(true);
        // With nothing to show, the title, rewards and tasks of the last quest are removed and a
        // tab-specific message fills the description.
        if (this.keys.Count == 0)
        {
            this.Tasks.SetActive(false);
            this.Rewards.SetActive(false);
            this.Title.text = string.Empty;
            if (this.category == 0)
            {
                this.Description.text = Translation.SP.GetTranslation("NO_QUESTS_AVAILABLE");
            }
            else
            {
                this.Description.text = Translation.SP.GetTranslation("NO_SOLVED_QUESTS_AVAILABLE");
            }

            // Old rewards and tasks are destroyed here because ShowDetails, which normally does
            // this, is not called when there are no keys.
            for (i = 0; i < this.rewardItems.Count; i++)
            {
                Destroy(this.rewardItems[i]);
            }

            this.rewardItems.Clear();

            for (i = 0; i < this.taskItems.Count; i++)
            {
                Destroy(this.taskItems[i]);
            }

            this.taskItems.Clear();
        }
    }

    /// <summary>
    /// Shows the details.
    /// </summary>
    /// <param name="ident">The story quest identifier.</param>
    public void ShowDetails(string ident)
    {
        string descriptionText;
        int i;

        // Opening the quest already shown does nothing; the panel is rebuilt only for a different
        // identifier.
        if (!ident.Equals(this.currentIdent))
        {
            this.currentIdent = ident;

            // The matching button gets "b_normal_n" and all others "b_large_blue_n".
            for (i = 0; i < this.questItems.Count; i++)
            {
                if (this.questItems[i].GetComponent<StoryQuestItem>().GetQuestId() == ident)
                {
                    this.questItems[i].GetComponent<StoryQuestItem>().SetBackground("b_normal_n");
                }
                else
                {
                    this.questItems[i].GetComponent<StoryQuestItem>().SetBackground("b_large_blue_n");
                }
            }

            // The identifier must be a key of StoryQuestConfig, or this lookup throws.
            this.Title.text = StoryQuests.SP.StoryQuestConfig[ident].Title;

            descriptionText = StoryQuests.SP.StoryQuestConfig[ident].Description;

            // Every "##Player##" token in the description is replaced with the current player's
            // name.
            descriptionText = descriptionText.Replace("##Player##", Player.SP.CurrentPlayerData.Name);

            this.Description.text = descriptionText;

            // Old reward items are destroyed before the new quest's rewards are built.
            for (i = 0; i < this.rewardItems.Count; i++)
            {
                Destroy(this.rewardItems[i]);
            }

            this.rewardItems.Clear();

            // The layout gets an empty element array and is reset, so it holds no transforms of
            // destroyed rewards.
            this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements = new Transform[0];
            this.RewardsGrid.GetComponent<DynamicLayoutCenter>().ResettPosition();

            // Old task items are destroyed the same way before new tasks are built.
            for (i = 0; i < this.taskItems.Count; i++)
            {
                Destroy(this.taskItems[i]);
            }

            this.taskItems.Clear();

            // Both tabs build the rewards in the same way; they differ in the NPC sprite and in
            // where the tasks' current amounts come from.
            switch (this.category)
            {
                case 0:
                    this.NPC.spriteName = "avatar_1";
                    // Elements is sized to the quest's reward count, and SetReward fills it from
                    // index 0 in creation order. A reward type missing from the switch creates no
                    // item, so a trailing slot stays null.
                    this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements = new Transform[StoryQuests.SP.StoryQuestConfig[ident].Rewards.Count];
                    for (i = 0; i < StoryQuests.SP.StoryQuestConfig[ident].Rewards.Count; i++)
                    {
                        // Resource and product rewards share the "ressourceIcon_" prefix plus the
                        // reward id; only spell and unit rewards pass true as SetReward's first
                        // argument.
                        switch (StoryQuests.SP.StoryQuestConfig[ident].Rewards[i].Type)
                        {
                            case StoryQuests.QuestRewardType.resource:
                            case StoryQuests.QuestRewardType.product:
                                this.SetReward(false, StoryQuests.SP.StoryQuestConfig[ident].Rewards[i].Amount, "ressourceIcon_" + StoryQuests.SP.StoryQuestConfig[ident].Rewards[i].Id);
                                break;
                            case StoryQuests.QuestRewardType.experience:
                                this.SetReward(false, StoryQuests.SP.StoryQuestConfig[ident].Rewards[i].Amount, "icon_star");
                                break;
                            case StoryQuests.QuestRewardType.premium:
                                this.SetReward(false, StoryQuests.SP.StoryQuestConfig[ident].Rewards[i].Amount, "Icon_coin");
                                break;
                            case StoryQuests.QuestRewardType.spells:
                                this.SetReward(true, StoryQuests.SP.StoryQuestConfig[ident].Rewards[i].Amount, "Spell_" + StoryQuests.SP.StoryQuestConfig[ident].Rewards[i].Id);
                                break;
                            case StoryQuests.QuestRewardType.units:
                                this.SetReward(true, StoryQuests.SP.StoryQuestConfig[ident].Rewards[i].Amount, "Unit_" + StoryQuests.SP.StoryQuestConfig[ident].Rewards[i].Id);
                                break;
                        }
                    }

                    // Repositioned once after every reward has been placed in Elements.
                    this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Reposition();

                    for (i = 0; i < StoryQuests.SP.StoryQuestConfig[ident].Tasks.Count; i++)
                    {
                        // Tasks of an open quest are drawn only if StoryQuestEntries holds this
                        // quest. The entry's Tasks list is read at the same index i as the
                        // config's Tasks, so the two lists must line up and the entry must have at
                        // least as many tasks.
                        if (StoryQuests.SP.StoryQuestEntries.ContainsKey(ident))
                        {
                            int rendering = 0;
                            // The translation key ends in the task type's integer value; a type
                            // with value 3 reads "STORY_QUEST_TASKDESC_3".
                            string description = Translation.SP.GetTranslation("STORY_QUEST_TASKDESC_" + (int)StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type);
                            switch (StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type)
                            {
                                case StoryQuests.QuestTaskType.collectResource:
                                    description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());
                                    description = description.Replace("##Name##", Translation.SP.GetTranslation("RESOURCE_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id));
                                    // The current amount comes from the player's entry and the
                                    // target from the config; an entry amount of 40 against a
                                    // config amount of 100 is passed on as 40 and 100.
                                    this.SetTask("ressourceIcon_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id, description, StoryQuests.SP.StoryQuestEntries[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, false, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                    break;
                                case StoryQuests.QuestTaskType.buyBuilding:
                                    description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());
                                    description = description.Replace("##Name##", Translation.SP.GetTranslation("BUILDING_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id));

                                    // The building icon number is Model + 2 by default and Model +
                                    // 9 for defense and wall buildings. For example, Model 1 gives
                                    // "Building_3", or "Building_10" for those types.
                                    rendering = Shop.SP.ShopBuildingEntries[StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id].Model + 2;
                                    if (Shop.SP.ShopBuildingEntries[StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id].Type == (int)Building.BuildingTypes.defense ||
                                        Shop.SP.ShopBuildingEntries[StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id].Type == (int)Building.BuildingTypes.wall)
                                    {
                                        rendering = Shop.SP.ShopBuildingEntries[StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id].Model + 9;
                                    }

                                    this.SetTask("Building_" + rendering, description, StoryQuests.SP.StoryQuestEntries[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, true, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                    break;
                                case StoryQuests.QuestTaskType.upgradeBuilding:
                                    // For building upgrades, the "##Level##" token takes the
                                    // task's Level field.
                                    description = description.Replace("##Level##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Level.ToString());
                                    description = description.Replace("##Name##", Translation.SP.GetTranslation("BUILDING_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id));

                                    rendering = Shop.SP.ShopBuildingEntries[StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id].Model + 2;
                                    if (Shop.SP.ShopBuildingEntries[StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id].Type == (int)Building.BuildingTypes.defense ||
                                        Shop.SP.ShopBuildingEntries[StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id].Type == (int)Building.BuildingTypes.wall)
                                    {
                                        rendering = Shop.SP.ShopBuildingEntries[StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id].Model + 9;
                                    }

                                    // Upgrade tasks pass true as the progress-icon flag, while buy
                                    // tasks pass false.
                                    this.SetTask("Building_" + rendering, description, StoryQuests.SP.StoryQuestEntries[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, true, true, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                    break;
                                case StoryQuests.QuestTaskType.collectLeaguePoints:
                                    // League points, settlers, friend invites and full wins fill
                                    // only the "##Amount##" token and use a fixed icon.
                                    description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());

                                    this.SetTask("icn_ligapunkte", description, StoryQuests.SP.StoryQuestEntries[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, false, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                    break;
                                case StoryQuests.QuestTaskType.collectSettlers:
                                    description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());

                                    this.SetTask("Icon_Soldier", description, StoryQuests.SP.StoryQuestEntries[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, false, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                    break;
                                case StoryQuests.QuestTaskType.friendInvites:
                                    description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());

                                    this.SetTask("icn_hinzufügen", description, StoryQuests.SP.StoryQuestEntries[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, false, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                    break;
                                case StoryQuests.QuestTaskType.winBattleFully:
                                    description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());

                                    this.SetTask("icon_damage_special", description, StoryQuests.SP.StoryQuestEntries[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, false, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                    break;
                                case StoryQuests.QuestTaskType.produceSpells:
                                    description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());
                                    // Spell tasks take their name from the "SPELL_" key and their
                                    // icon from the "Spell_" prefix, both followed by the task id.
                                    description = description.Replace("##Name##", Translation.SP.GetTranslation("SPELL_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id));

                                    this.SetTask("Spell_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id, description, StoryQuests.SP.StoryQuestEntries[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, true, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                    break;
                                case StoryQuests.QuestTaskType.upgradeSpell:
                                    // For spell and unit upgrades, the "##Level##" token is filled
                                    // from the task's Amount field.
                                    description = description.Replace("##Level##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());
                                    description = description.Replace("##Name##", Translation.SP.GetTranslation("SPELL_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id));

                                    this.SetTask("Spell_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id, description, StoryQuests.SP.StoryQuestEntries[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, true, true, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                    break;
                                case StoryQuests.QuestTaskType.spellOnDuty:
                                    description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());
                                    description = description.Replace("##Name##", Translation.SP.GetTranslation("SPELL_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id));

                                    this.SetTask("Spell_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id, description, StoryQuests.SP.StoryQuestEntries[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, true, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                    break;
                                case StoryQuests.QuestTaskType.produceUnits:
                                    description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());
                                    // Unit tasks take their name from the "UNIT_" key and their
                                    // icon from the "Unit_" prefix, both followed by the task id.
                                    description = description.Replace("##Name##", Translation.SP.GetTranslation("UNIT_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id));

                                    this.SetTask("Unit_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id, description, StoryQuests.SP.StoryQuestEntries[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, true, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                    break;
                                case StoryQuests.QuestTaskType.upgradeUnit:
                                    description = description.Replace("##Level##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());
                                    description = description.Replace("##Name##", Translation.SP.GetTranslation("UNIT_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id));

                                    this.SetTask("Unit_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id, description, StoryQuests.SP.StoryQuestEntries[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, true, true, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                    break;
                                case StoryQuests.QuestTaskType.unitOnDuty:
                                    description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());
                                    description = description.Replace("##Name##", Translation.SP.GetTranslation("UNIT_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id));

                                    this.SetTask("Unit_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id, description, StoryQuests.SP.StoryQuestEntries[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, true, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                    break;
                                case StoryQuests.QuestTaskType.changeName:
                                    // Name change tasks use the translated text as it is, with no
                                    // token replaced, and pass true as the progress-icon flag.
                                    this.SetTask("icn_menu_schreiben", description, StoryQuests.SP.StoryQuestEntries[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, false, true, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                    break;
                            }
                        }
                    }

                    // The task grid lays out all new task items on its next update.
                    this.TaskGrid.GetComponent<UIGrid>().repositionNow = true;

                    break;

                case 1:
                    // The solved tab uses a different NPC sprite but builds its rewards exactly as
                    // case 0 does.
                    this.NPC.spriteName = "avatar_2";
                    this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements = new Transform[StoryQuests.SP.StoryQuestConfig[ident].Rewards.Count];

                    for (i = 0; i < StoryQuests.SP.StoryQuestConfig[ident].Rewards.Count; i++)
                    {
                        switch (StoryQuests.SP.StoryQuestConfig[ident].Rewards[i].Type)
                        {
                            case StoryQuests.QuestRewardType.resource:
                            case StoryQuests.QuestRewardType.product:
                                this.SetReward(false, StoryQuests.SP.StoryQuestConfig[ident].Rewards[i].Amount, "ressourceIcon_" + StoryQuests.SP.StoryQuestConfig[ident].Rewards[i].Id);
                                break;
                            case StoryQuests.QuestRewardType.experience:
                                this.SetReward(false, StoryQuests.SP.StoryQuestConfig[ident].Rewards[i].Amount, "icon_star");
                                break;
                            case StoryQuests.QuestRewardType.premium:
                                this.SetReward(false, StoryQuests.SP.StoryQuestConfig[ident].Rewards[i].Amount, "Icon_coin");
                                break;
                            case StoryQuests.QuestRewardType.spells:
                                this.SetReward(true, StoryQuests.SP.StoryQuestConfig[ident].Rewards[i].Amount, "Spell_" + StoryQuests.SP.StoryQuestConfig[ident].Rewards[i].Id);
                                break;
                            case StoryQuests.QuestRewardType.units:
                                this.SetReward(true, StoryQuests.SP.StoryQuestConfig[ident].Rewards[i].Amount, "Unit_" + StoryQuests.SP.StoryQuestConfig[ident].Rewards[i].Id);
                                break;
                        }
                    }

                    this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Reposition();

                    // Solved quests ignore StoryQuestEntries: each task passes its config Amount
                    // as both the current and the maximum value, so a target of 100 shows as 100
                    // of 100.
                    for (i = 0; i < StoryQuests.SP.StoryQuestConfig[ident].Tasks.Count; i++)
                    {
                        int rendering = 0;
                        string description = Translation.SP.GetTranslation("STORY_QUEST_TASKDESC_" + (int)StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type);

                        switch (StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type)
                        {
                            case StoryQuests.QuestTaskType.collectResource:
                                description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());
                                description = description.Replace("##Name##", Translation.SP.GetTranslation("RESOURCE_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id));
                                this.SetTask("ressourceIcon_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id, description, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, false, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                break;
                            case StoryQuests.QuestTaskType.buyBuilding:
                                description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());
                                description = description.Replace("##Name##", Translation.SP.GetTranslation("BUILDING_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id));

                                rendering = Shop.SP.ShopBuildingEntries[StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id].Model + 2;
                                if (Shop.SP.ShopBuildingEntries[StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id].Type == (int)Building.BuildingTypes.defense ||
                                    Shop.SP.ShopBuildingEntries[StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id].Type == (int)Building.BuildingTypes.wall)
                                {
                                    rendering = Shop.SP.ShopBuildingEntries[StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id].Model + 9;
                                }

                                this.SetTask("Building_" + rendering, description, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, true, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                break;
                            case StoryQuests.QuestTaskType.upgradeBuilding:
                                // The icon and token rules match case 0, including the Level field
                                // for building upgrades and Amount for spell and unit upgrades.
                                description = description.Replace("##Level##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Level.ToString());
                                description = description.Replace("##Name##", Translation.SP.GetTranslation("BUILDING_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id));

                                rendering = Shop.SP.ShopBuildingEntries[StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id].Model + 2;
                                if (Shop.SP.ShopBuildingEntries[StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id].Type == (int)Building.BuildingTypes.defense ||
                                    Shop.SP.ShopBuildingEntries[StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id].Type == (int)Building.BuildingTypes.wall)
                                {
                                    rendering = Shop.SP.ShopBuildingEntries[StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id].Model + 9;
                                }

                                this.SetTask("Building_" + rendering, description, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, true, true, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                break;
                            case StoryQuests.QuestTaskType.collectLeaguePoints:
                                description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());

                                this.SetTask("icn_ligapunkte", description, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, false, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                break;
                            case StoryQuests.QuestTaskType.collectSettlers:
                                description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());

                                this.SetTask("Icon_Soldier", description, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, false, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                break;
                            case StoryQuests.QuestTaskType.friendInvites:
                                description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());

                                this.SetTask("icn_hinzufügen", description, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, false, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                break;
                            case StoryQuests.QuestTaskType.winBattleFully:
                                description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());

                                this.SetTask("icon_damage_special", description, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, false, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                break;
                            case StoryQuests.QuestTaskType.produceSpells:
                                description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());
                                description = description.Replace("##Name##", Translation.SP.GetTranslation("SPELL_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id));

                                this.SetTask("Spell_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id, description, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, true, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                break;
                            case StoryQuests.QuestTaskType.upgradeSpell:
                                description = description.Replace("##Level##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());
                                description = description.Replace("##Name##", Translation.SP.GetTranslation("SPELL_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id));

                                this.SetTask("Spell_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id, description, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, true, true, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                break;
                            case StoryQuests.QuestTaskType.spellOnDuty:
                                description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());
                                description = description.Replace("##Name##", Translation.SP.GetTranslation("SPELL_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id));

                                this.SetTask("Spell_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id, description, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, true, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                break;
                            case StoryQuests.QuestTaskType.produceUnits:
                                description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());
                                description = description.Replace("##Name##", Translation.SP.GetTranslation("UNIT_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id));

                                this.SetTask("Unit_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id, description, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, true, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                break;
                            case StoryQuests.QuestTaskType.upgradeUnit:
                                description = description.Replace("##Level##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());
                                description = description.Replace("##Name##", Translation.SP.GetTranslation("UNIT_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id));

                                this.SetTask("Unit_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id, description, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, true, true, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                break;
                            case StoryQuests.QuestTaskType.unitOnDuty:
                                description = description.Replace("##Amount##", StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount.ToString());
                                description = description.Replace("##Name##", Translation.SP.GetTranslation("UNIT_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id));

                                this.SetTask("Unit_" + StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id, description, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, true, false, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                break;
                            case StoryQuests.QuestTaskType.changeName:
                                this.SetTask("icn_menu_schreiben", description, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Amount, false, true, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Type, StoryQuests.SP.StoryQuestConfig[ident].Tasks[i].Id);
                                break;
                        }
                    }

                    // Relays the task grid after the last solved task is added.
                    this.TaskGrid.GetComponent<UIGrid>().repositionNow = true;

                    break;
            }
        }
    }

    /// <summary>
    /// Called when an instance is getting created.
    /// </summary>
    private void Awake()
    {
        // Only the first instance becomes SP; a later instance leaves SP unchanged.
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// Sets the reward.
    /// </summary>
    /// <param name="isUnit">Is this a unit?</param>
    /// <param name="costs">The costs.</param>
    /// <param name="icon">The icon.</param>
    private void SetReward(bool isUnit, int costs, string icon)
    {
        // Created at the origin and then parented to the rewards grid; the local scale and
        // position are reset after parenting because assigning transform.parent keeps the world
        // transform.
        GameObject rewardItem = (GameObject)Instantiate(this.RewardItem, new Vector3(), new Quaternion());
        rewardItem.transform.parent = this.RewardsGrid;
        rewardItem.transform.localScale = new Vector3(1f, 1f, 1f);
        rewardItem.transform.localPosition = new Vector3();
        // The costs value is passed on as the reward amount; ShowDetails supplies each reward's
        // Amount, with the icon name built there.
        rewardItem.GetComponent<QuestRewards>().SetResourceData(isUnit, costs, icon);
        // Named reward_0, reward_1 and so on from the count before adding.
        rewardItem.name = "reward_" + this.rewardItems.Count;

        this.rewardItems.Add(rewardItem);
        // Stores the transform at the new item's index, so the third reward goes to Elements[2];
        // ShowDetails must size Elements first or this index is out of range.
        this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements[this.rewardItems.Count - 1] = rewardItem.transform;
    }

    /// <summary>
    /// Sets the task.
    /// </summary>
    /// <param name="iconName">Name of the icon.</param>
    /// <param name="description">The description.</param>
    /// <param name="currentAmount">The current amount.</param>
    /// <param name="maxAmount">The maximum amount.</param>
    /// <param name="useRendering">if set to <c>true</c> [use rendering].</param>
    /// <param name="useProgressIcon">if set to <c>true</c> [use progress icon].</param>
    /// <param name="taskType">Type of the task.</param>
    /// <param name="taskId">The task identifier.</param>
    private void SetTask(string iconName, string description, int currentAmount, int maxAmount, bool useRendering, bool useProgressIcon, StoryQuests.QuestTaskType taskType, int taskId)
    {
        // Same create-and-parent steps as SetReward, but into the task grid.
        GameObject taskItem = (GameObject)Instantiate(this.TaskItem, new Vector3(), new Quaternion());
        taskItem.transform.parent = this.TaskGrid;
        taskItem.transform.localScale = new Vector3(1f, 1f, 1f);
        taskItem.transform.localPosition = new Vector3();
        // All eight values are passed to SetTaskData unchanged.
        taskItem.GetComponent<StoryQuestTask>().SetTaskData(iconName, description, currentAmount, maxAmount, useRendering, useProgressIcon, taskType, taskId);
        // Named task_0, task_1 and so on in creation order.
        taskItem.name = "task_" + this.taskItems.Count;
        // Unlike rewards, tasks are not entered into a layout array; ShowDetails sets the grid's
        // repositionNow once all tasks exist.
        this.taskItems.Add(taskItem);
    }

    /// <summary>
    /// The quest level comparer.
    /// </summary>
    private class QuestLevelComparer : IComparer<StoryQuests.StoryQuestConfigData>
    {
        /// <summary>
        /// Compares the specified object.
        /// </summary>
        /// <param name="a">An object to compare.</param>
        /// <param name="b">An object to compare the first one with.</param>
        /// <returns>0 if a == b, 1 if a > b, -1 if a < b.</returns>
        public int Compare(StoryQuests.StoryQuestConfigData a, StoryQuests.StoryQuestConfigData b)
        {
            // Orders by ascending Level only: levels 3 and 5 give -1, which puts the level 3 quest
            // first; equal levels give 0 and no other field is compared.
            if (a.Level == b.Level)
            {
                return 0;
            }

            return a.Level > b.Level ? 1 : -1;
        }
    }

    #endregion
}
