/// <summary>
/// <para>---Summary begin---</para>
/// <para>Class for the Timequest window with it's information and window switch.</para>
/// <para>The window has three states with the Start- and Skip-Buttons in different places.</para>
/// <para>---Summary end---</para>
/// </summary>
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Assets;

/// <summary>
/// <para>---Summary begin---</para>
/// <para>Class for the Timequest window with it's information and window switch.</para>
/// <para>The window has three states with the Start- and Skip-Buttons in different places.</para>
/// <para>---Summary end---</para>
/// </summary>
public class TimeQuestWindow : MonoBehaviour
{
    /// <summary>
    /// <para>A Reference to itself for direct access of this instance.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static TimeQuestWindow SP;

    /// <summary>
    /// <para>The parent GameObject reference for the hud elements of an active Timequest.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ActiveQuest;

    /// <summary>
    /// <para>A reference of the cooldown time Label.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel CooldownTime;

    /// <summary>
    /// <para>The parent GameObject reference for the inactive hud element of a Timequest.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject InactiveQuest;

    /// <summary>
    /// <para>The parent GameObject reference for the hud elements of an inactive Timequest.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject InactiveQuestContent;

    /// <summary>
    /// <para>The parent GameObject reference for the progres bar in the active hud.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIProgressBar Progress;

    /// <summary>
    /// <para>A reference of the progress value label.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel ProgressValue;

    /// <summary>
    /// <para>The parent GameObject reference for the hud elements of an active Timequest.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject QuestActiveContent;

    /// <summary>
    /// <para>The parent GameObject reference for the inactive hud element of a cooldown Timequest.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject QuestCooldown;

    /// <summary>
    /// <para>The parent GameObject reference for the hud elements of a cooldown Timequest.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject QuestCooldownContent;

    /// <summary>
    /// <para>A reference of the time quest time label.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel QuestTime;

    /// <summary>
    /// <para>A reference of the Reward GameObject with background in the TimeQuestOverview.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject Reward;

    /// <summary>
    /// <para>A prefab reference of a quest reward item for instantiate.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject RewardItem;

    /// <summary>
    /// <para>The transform reference for the reward grid.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform RewardsGrid;

    /// <summary>
    /// <para>A reference of the skip cooldown cost label.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel SkipCooldownCost;

    /// <summary>
    /// <para>A reference to the skip quest button for the TimeQuestWindow.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject SkiptQuestBTN;

    /// <summary>
    /// <para>A reference of the task amount label in the hud.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel TaskAmount;

    /// <summary>
    /// <para>A reference of the task description label in the hud.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UILabel TaskDescription;

    /// <summary>
    /// <para>A reference of the task icon in the hud.</para>
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UISprite TaskIcon;

    /// <summary>
    /// <para>An helper integer variable for the building id for buy materials.</para>
    /// </summary>
    private int buildingId;

    /// <summary>
    /// <para>Parameter to check if the menu state has to change the first time.</para>
    /// </summary>
    private bool openMenu;

    /// <summary>
    /// <para>An helper integer variable for the shop category for buy materials.</para>
    /// </summary>
    private int shopCategory;

    /// <summary>
    /// <para>A list with instantiated reward item gameobjects.</para>
    /// </summary>
    private List<GameObject> rewardItems = new List<GameObject>();

    /// <summary>
    /// <para>Initializes the TimeQuestWindow data.</para>
    /// </summary>
    public void Init()
    {
        // The flag makes the next SetMenuState call switch the menu to the time-quest state once;
        // later calls from data refreshes only replay the state animation.
        this.openMenu = true;
        // The window content is filled later, once the quest data request answers, not here.
        NetworkFunctionsQuest.SP.GetTimeQuests();
    }

    /// <summary>
    /// <para>OnClickEvent button close TimeQuestWindow.</para>
    /// </summary>
    public void OnClickCloseWindow()
    {
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
    }

    /// <summary>
    /// <para>OnClickEvent button go to building. Checks the time quest task type for the required building.</para>
    /// </summary>
    public void OnClickGoToBuilding()
    {
        // Each task type leads to the place where the player can make progress; an existing
        // building opens its overview, and a missing one leads through a warning popup to the
        // shop.
        switch (TimeQuests.SP.TimeQuest.Task.Type)
        {
            case StoryQuests.QuestTaskType.collectResource:
            case StoryQuests.QuestTaskType.collectProduct:
                {
                    // The first resource or production building whose storage resource matches the
                    // task id wins, and the method returns right away.
                    foreach (KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
                    {
                        if (item.Value.Type == Building.BuildingTypes.resource || item.Value.Type == Building.BuildingTypes.production)
                        {
                            if (item.Value.Storage.Resource == (GameResources.RessourceTyp)TimeQuests.SP.TimeQuest.Task.Id)
                            {
                                MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
                                BuildingOverviewWindow.SP.Init(item.Value.Building);
                                return;
                            }
                        }
                    }

                    // The resource building category is used for collectResource, and the
                    // production building category for the other collect type. Both are kept in
                    // fields because the popup calls OpenShop later by name.
                    if (TimeQuests.SP.TimeQuest.Task.Type == StoryQuests.QuestTaskType.collectResource)
                    {
                        this.shopCategory = (int)Shop.ShopBuildingCategory.resources;
                    }
                    else
                    {
                        this.shopCategory = (int)Shop.ShopBuildingCategory.production;
                    }

                    this.buildingId = TimeQuests.SP.TimeQuest.Task.Id;
                    // "OpenShop" is called by name when the popup button is pressed. It reads
                    // buildingId and shopCategory, so both must be set before this popup opens.
                    PopupManager.NewPopup(Translation.SP.GetTranslation("ACTION_FAILED_BY_BUILDING"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenShop"));
                    SoundController.SP.PlaySound(SoundController.Clips.Error);
                    break;
                }

            case StoryQuests.QuestTaskType.produceSpells:
                {
                    // Any laboratory will do, and the first one found is opened with the spell id
                    // preselected.
                    foreach (KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
                    {
                        if (item.Value.Type == Building.BuildingTypes.laboratory)
                        {
                            MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
                            BuildingOverviewWindow.SP.SetUnitID(TimeQuests.SP.TimeQuest.Task.Id);
                            BuildingOverviewWindow.SP.Init(item.Value.Building);
                            return;
                        }
                    }

                    // These fixed values are passed unchanged to the shop when no laboratory
                    // exists.
                    this.shopCategory = (int)Shop.ShopBuildingCategory.special;
                    this.buildingId = 12;
                    PopupManager.NewPopup(Translation.SP.GetTranslation("ACTION_FAILED_BY_BUILDING"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenShop"));
                    SoundController.SP.PlaySound(SoundController.Clips.Error);
                    break;
                }

            case StoryQuests.QuestTaskType.produceUnits:
                {
                    foreach (KeyValuePair<string, Building.BuildingData> item in Building.SP.SectorBuildings)
                    {
                        // The unit config gives the building type that produces the unit, and the
                        // first sector building of that type is opened. The same lookup gives the
                        // building to offer in the shop below.
                        if ((int)item.Value.Type == FightingUnits.SP.UnitsConfig[TimeQuests.SP.TimeQuest.Task.Id].ProductionBuilding)
                        {
                            MenuController.SP.SwitchMenuState(MenuController.MenuStates.buildingOverview);
                            BuildingOverviewWindow.SP.SetUnitID(TimeQuests.SP.TimeQuest.Task.Id);
                            BuildingOverviewWindow.SP.Init(item.Value.Building);
                            return;
                        }
                    }

                    this.shopCategory = (int)Shop.ShopBuildingCategory.unitProduction;
                    this.buildingId = FightingUnits.SP.UnitsConfig[TimeQuests.SP.TimeQuest.Task.Id].ProductionBuilding;
                    PopupManager.NewPopup(Translation.SP.GetTranslation("ACTION_FAILED_BY_BUILDING"), Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenShop"));
                    SoundController.SP.PlaySound(SoundController.Clips.Error);
                    break;
                }

            case StoryQuests.QuestTaskType.visitFriends:
                {
                    // The friend list is flagged to open and requested from the network. The
                    // bottom HUD menus are hidden first so they do not cover it.
                    MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
                    NetworkFunctionsFriends.SP.OpenFriendList = true;
                    PlayerDataHUD.SP.MenuBottomLeft.SetActive(false);
                    PlayerDataHUD.SP.MenuBottomRight.SetActive(false);
                    PlayerDataHUD.SP.MenuBottom.SetActive(false);
                    NetworkFunctionsFriends.SP.FriendOverviewRequest();
                    break;
                }

            case StoryQuests.QuestTaskType.finishBattles:
            case StoryQuests.QuestTaskType.winBattles:
            case StoryQuests.QuestTaskType.winBattleFully:
            case StoryQuests.QuestTaskType.collectLeaguePoints:
                {
                    // All battle-related tasks go to the opponent choice, started with an empty
                    // string argument.
                    EnemyChoiceWindow.SP.InitChoice(string.Empty);
                    MenuController.SP.SwitchMenuState(MenuController.MenuStates.pvpChoice);
                    break;
                }

            default:
                break;
        }

    }

    /// <summary>
    /// <para>OnClickEvent button skip cooldown.</para>
    /// </summary>
    public void OnClickSkipCooldown()
    {
        // A skip the player cannot afford shows the required coin amount and offers the payment
        // window instead of sending the request.
        if (TimeQuests.SP.TimeQuest.SkipCooldownCosts > Player.SP.CurrentPlayerData.Coins)
        {
            string content = Translation.SP.GetTranslation("ERROR_CODE_87");
            // The cost is formatted with the player's culture, so 12500 may read "12,500" or
            // "12.500".
            content = content.Replace("##Currency##", TimeQuests.SP.TimeQuest.SkipCooldownCosts.ToString("n0", Player.SP.Culture_Info) + " " + Translation.SP.GetTranslation("COINS"));
            PopupManager.NewPopup(content, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
            SoundController.SP.PlaySound(SoundController.Clips.Error);
        }
        else
        {
            // The fixed argument 2 is also passed to SkipQuestPopup for time quests.
            NetworkFunctionsQuest.SP.SkipQuestCooldown(2);
        }
    }

    /// <summary>
    /// <para>OnClickEvent button skip quest.</para>
    /// </summary>
    public void OnClickSkipQuest()
    {
        // The skip itself is confirmed in a separate popup that receives the cost, the fixed type
        // 2 and the quest id.
        SkipQuestPopup.SP.SetQuestData(TimeQuests.SP.TimeQuest.SkipCosts, 2, TimeQuests.SP.TimeQuest.Id);
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.skipQuest);
    }

    /// <summary>
    /// <para>OnClickEvent button start quest.</para>
    /// </summary>
    public void OnClickStartQuest()
    {
        NetworkFunctionsQuest.SP.StartTimeQuests(TimeQuests.SP.TimeQuest.Id);
    }

    /// <summary>
    /// <para>OnFinish animation event to disable content for animation delay.</para>
    /// </summary>
    public void OnFinish()
    {
        // The state checks run in the same order everywhere: cooldown first, then an expired or
        // not started quest, then a running quest. Changing the order in one place would show
        // content that does not match the panel that was animated.
        if (TimeQuests.SP.TimeQuest.Cooldown > 0)
        {
            this.QuestCooldownContent.SetActive(true);
        }
        else if (TimeQuests.SP.TimeQuest.RemainingTime <= 0)
        {
            this.InactiveQuestContent.SetActive(true);
        }
        else
        {
            this.QuestActiveContent.SetActive(true);
        }
    }

    /// <summary>
    /// <para>Opens the payment window.</para>
    /// </summary>
    public void OpenPayment()
    {
        PaymentWindow.SP.Init();
    }

    /// <summary>
    /// <para>Opens the shop with buy parameters.</para>
    /// </summary>
    public void OpenShop()
    {
        // The parameters must be set before InitShop so the shop opens on the right building and
        // category.
        ShopWindow.SP.SetOpenShopParameter(this.buildingId, this.shopCategory);
        ShopWindow.SP.InitShop();
        MenuController.SP.SwitchMenuState(MenuController.MenuStates.shop);
    }

    /// <summary>
    /// <para>Sets the TimeQuestWindow menu state.</para>
    /// </summary>
    public void SetMenuState()
    {
        // The menu is switched only on the first call after Init. Later refreshes keep the current
        // menu and only replay the animation.
        if (openMenu)
        {
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.timeQuests);
        }

        if (TimeQuests.SP.TimeQuest.Cooldown > 0)
        {
            // The content stays hidden while the panel animates in, and OnFinish turns it back on
            // when the animation ends.
            this.QuestCooldown.GetComponent<PopUpAnimation>().StartAnimation();
            this.QuestCooldownContent.SetActive(false);
        }
        else if (TimeQuests.SP.TimeQuest.RemainingTime <= 0)
        {
            this.InactiveQuest.GetComponent<PopUpAnimation>().StartAnimation();
            this.InactiveQuestContent.SetActive(false);
        }
        else
        {
            this.ActiveQuest.GetComponent<PopUpAnimation>().StartAnimation();
            this.QuestActiveContent.SetActive(false);
        }

        // The flag is cleared after every call, so only Init can set it again.
        openMenu = false;
    }

    /// <summary>
    /// <para>Shows the time quest details in the time quest window.</para>
    /// </summary>
    public void ShowDetails()
    {
        // All three state panels are hidden first. SetupTimeQuestContent then turns on only the
        // one that matches the state, a few frames later.
        this.QuestCooldown.SetActive(false);
        this.ActiveQuest.SetActive(false);
        this.InactiveQuest.SetActive(false);

        if (TimeQuests.SP.TimeQuest.Cooldown > 0)
        {
            this.CooldownTime.text = TimeAddon.ConvertSecondsToTimeString((int)TimeQuests.SP.TimeQuest.Cooldown, TimeAddon.TimeFormatOptions.MinutesSeconds);
            this.SkipCooldownCost.text = TimeQuests.SP.TimeQuest.SkipCooldownCosts.ToString("n0", Player.SP.Culture_Info);
        }
        else if (TimeQuests.SP.TimeQuest.RemainingTime <= 0)
        {
            // A quest with no remaining time and no cooldown shows only the hold text. Task and
            // rewards are not rebuilt for it.
            this.QuestTime.text = Translation.SP.GetTranslation("TIME_QUEST_HOLD");
        }
        else
        {
            this.SetTaskDescription();

            this.TaskAmount.text = "x" + TimeQuests.SP.TimeQuest.Task.Amount.ToString("n0", Player.SP.Culture_Info);
            // The progress bar expects a fraction, for example 3 of 12 gives 0.25.
            this.Progress.value = (float)TimeQuests.SP.TimeQuest.Task.CurrentAmount / (float)TimeQuests.SP.TimeQuest.Task.Amount;
            this.ProgressValue.text = TimeQuests.SP.TimeQuest.Task.CurrentAmount.ToString("n0", Player.SP.Culture_Info) + " / " + TimeQuests.SP.TimeQuest.Task.Amount.ToString("n0", Player.SP.Culture_Info);

            this.Reward.SetActive(true);
            // Reward items from an earlier call are destroyed first, so repeated refreshes do not
            // stack duplicates in the grid.
            for (int i = 0; i < this.rewardItems.Count; i++)
            {
                Destroy(this.rewardItems[i]);
            }

            this.rewardItems.Clear();

            // The layout array has to be sized to the reward count before SetReward runs, because
            // SetReward writes into it by index.
            this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements = new Transform[TimeQuests.SP.TimeQuest.Rewards.Count];

            for (int i = 0; i < TimeQuests.SP.TimeQuest.Rewards.Count; i++)
            {
                // Reward types without a case here create no item, so their slot in the layout
                // array stays empty.
                switch (TimeQuests.SP.TimeQuest.Rewards[i].Type)
                {
                    case StoryQuests.QuestRewardType.resource:
                    case StoryQuests.QuestRewardType.product:
                        this.SetReward(false, TimeQuests.SP.TimeQuest.Rewards[i].Amount, "ressourceIcon_" + TimeQuests.SP.TimeQuest.Rewards[i].Id);
                        break;
                    case StoryQuests.QuestRewardType.experience:
                        this.SetReward(false, TimeQuests.SP.TimeQuest.Rewards[i].Amount, "icon_star");
                        break;
                    case StoryQuests.QuestRewardType.premium:
                        this.SetReward(false, TimeQuests.SP.TimeQuest.Rewards[i].Amount, "Icon_coin");
                        break;
                    case StoryQuests.QuestRewardType.spells:
                        this.SetReward(true, TimeQuests.SP.TimeQuest.Rewards[i].Amount, "Spell_" + TimeQuests.SP.TimeQuest.Rewards[i].Id);
                        break;
                    case StoryQuests.QuestRewardType.units:
                        this.SetReward(true, TimeQuests.SP.TimeQuest.Rewards[i].Amount, "Unit_" + TimeQuests.SP.TimeQuest.Rewards[i].Id);
                        break;
                }

            }

            // The grid is repositioned once after all items are placed, not after each one.
            this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Reposition();
        }

        // The state panel is turned on only after a short frame delay.
        StartCoroutine(this.SetupTimeQuestContent());
    }

	/// <summary>
    /// <para>Awake is called when the script instance is being loaded.</para>
    /// <para>Sets the SP reference with itself for direct access to this instance.</para>
    /// </summary>
    private void Awake()
    {
        // The first instance to wake up keeps the static reference, and any later instance leaves
        // it unchanged.
        if (SP == null)
        {
            SP = this;
        }
    }

    /// <summary>
    /// <para>Instatiates a reward item and sets the reward values.</para>
    /// </summary>
    /// <param name="isUnit">The reward is a unit.</param>
    /// <param name="costs">The reward costs.</param>
    /// <param name="icon">The reward icon.</param>
    private void SetReward(bool isUnit, int costs, string icon)
    {
        // The item is placed under the grid, then its scale and position are reset so the grid
        // layout decides where it goes.
        var rewardItem = Instantiate(this.RewardItem, Vector3.zero, default(Quaternion)) as GameObject;
        rewardItem.transform.parent = this.RewardsGrid;
        rewardItem.transform.localScale = new Vector3(1, 1, 1);
        rewardItem.transform.localPosition = Vector3.zero;
        rewardItem.GetComponent<QuestRewards>().SetResourceData(isUnit, costs, icon);
        // Items are numbered in the order they are created: reward_0, reward_1 and so on.
        rewardItem.name = "reward_" + this.rewardItems.Count;
        this.rewardItems.Add(rewardItem);
        // The index is count minus one after the add, so the first reward fills slot 0. The array
        // must already have at least this many slots.
        this.RewardsGrid.GetComponent<DynamicLayoutCenter>().Elements[this.rewardItems.Count - 1] = rewardItem.transform;
    }

    /// <summary>
    /// <para>Sets the task description in the hud.</para>
    /// </summary>
    private void SetTaskDescription()
    {
        // The text key is chosen by the numeric task type, and its placeholders are then filled
        // in. A placeholder that does not appear in the text is left untouched.
        string content = Translation.SP.GetTranslation("TIME_QUEST_TASK_" + (int)TimeQuests.SP.TimeQuest.Task.Type);
        // The remaining time goes into the text, which is why Update calls this method every frame
        // while the quest runs.
        content = content.Replace("##Time##", TimeAddon.ConvertSecondsToTimeString((int)TimeQuests.SP.TimeQuest.RemainingTime, TimeAddon.TimeFormatOptions.MinutesSeconds));
        content = content.Replace("##Amount##", TimeQuests.SP.TimeQuest.Task.Amount.ToString("n0", Player.SP.Culture_Info));

        switch (TimeQuests.SP.TimeQuest.Task.Type)
        {
            case StoryQuests.QuestTaskType.collectResource:
            case StoryQuests.QuestTaskType.collectProduct:
                content = content.Replace("##Resource##", Translation.SP.GetTranslation("RESOURCE_" + TimeQuests.SP.TimeQuest.Task.Id));
                this.TaskIcon.spriteName = "ressourceIcon_" + TimeQuests.SP.TimeQuest.Task.Id;
                break;
            case StoryQuests.QuestTaskType.produceSpells:
                this.TaskIcon.spriteName = "Spells";
                break;
            case StoryQuests.QuestTaskType.produceUnits:
                this.TaskIcon.spriteName = "icn_soldat";
                content = content.Replace("##Unit##", Translation.SP.GetTranslation("UNIT_" + TimeQuests.SP.TimeQuest.Task.Id));
                break;
            case StoryQuests.QuestTaskType.visitFriends:
                this.TaskIcon.spriteName = "icn_menu_kontakte";
                break;
            case StoryQuests.QuestTaskType.finishBattles:
                this.TaskIcon.spriteName = "icon_einheiten";
                break;
            case StoryQuests.QuestTaskType.winBattles:
                this.TaskIcon.spriteName = "icn_schaden";
                break;
            case StoryQuests.QuestTaskType.winBattleFully:
                this.TaskIcon.spriteName = "icon_damage_special";
                break;
            case StoryQuests.QuestTaskType.collectLeaguePoints:
                this.TaskIcon.spriteName = "icn_ligapunkte";
                break;
        }

        this.TaskDescription.text = content;
    }

    /// <summary>
    /// <para>IEnumerator to sets the current task in the hud.</para>
    /// </summary>
    /// <returns>An IEnumerator for the spawn event.</returns>
    private IEnumerator SetupTimeQuestContent()
    {
        // Waiting three end-of-frame steps gives the layout and the item changes from ShowDetails
        // time to settle before the panel becomes visible.
        int i = 0;
        while (i < 3)
        {
            yield return new WaitForEndOfFrame();
            i++;
        }

        if (TimeQuests.SP.TimeQuest.Cooldown > 0)
        {
            this.QuestCooldown.SetActive(true);
        }
        else if (TimeQuests.SP.TimeQuest.RemainingTime <= 0)
        {
            this.InactiveQuest.SetActive(true);
        }
        else
        {
            this.ActiveQuest.SetActive(true);
        }
    }

    /// <summary>
    /// <para>Update is called once per frame.</para>
    /// <para>Used for updates the timer views.</para>
    /// </summary>
    private void Update()
    {
        // The timers are refreshed only while the time-quest menu is the active state.
        if (MenuController.SP.GetState() == MenuController.MenuStates.timeQuests)
        {
            if (TimeQuests.SP.TimeQuest.Cooldown > 0)
            {
                // Panels are switched only when the target panel is not yet active, so it is not
                // set active again every frame.
                if (!this.QuestCooldown.activeSelf)
                {
                    this.QuestCooldown.SetActive(true);
                    this.ActiveQuest.SetActive(false);
                    this.InactiveQuest.SetActive(false);
                }

                this.CooldownTime.text = TimeAddon.ConvertSecondsToTimeString((int)TimeQuests.SP.TimeQuest.Cooldown, TimeAddon.TimeFormatOptions.MinutesSeconds);
                this.SkipCooldownCost.text = TimeQuests.SP.TimeQuest.SkipCooldownCosts.ToString("n0", Player.SP.Culture_Info);
            }
            else if (TimeQuests.SP.TimeQuest.RemainingTime > 0)
            {
                if (!this.ActiveQuest.activeSelf)
                {
                    this.QuestCooldown.SetActive(false);
                    this.ActiveQuest.SetActive(true);
                    this.InactiveQuest.SetActive(false);
                }

                this.SetTaskDescription();
            }
        }
    }
}
