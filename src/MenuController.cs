/*
 * Central menu-state machine: SwitchMenuState hides every menu panel, shows the one for the new
 * state and toggles camera input, the screen darkener and the bottom HUD, while a list of earlier
 * states lets callers step back. Other screens reach it through the static SP. It also queues
 * start-up pop-ups, which OpenStartPopUp shows one per call, and creates info display objects
 * under a shared parent built on first use. The pop-up list only exists after Awake.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuController : MonoBehaviour
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static MenuController SP;
    /// <summary>
    /// Indexed by HUDElelements values, so the array order in the scene has to follow that enum.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform[] Hud;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject InfoDisplayParentObject;
    /// <summary>
    /// One panel per MenuStates value except inGame, stored at index value minus one.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform[] Menus;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject ScreenDarkener;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject SectorLoadingScreen;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public Transform[] TutorialPopUps;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject TutorialScreenDarkener;
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public GameObject UIParent;
    private MenuController.MenuStates menuState;
    /// <summary>
    /// History of earlier states, newest last; SwitchMenuState pushes and MenustateStepBack pops.
    /// </summary>
    private List<MenuController.MenuStates> menuStatesList = new List<MenuController.MenuStates>();

    /// <summary>
    /// Each value is an index into Hud, as ActivatePlaceMode uses it.
    /// </summary>
    public enum HUDElelements
    {
        buildingMenu = 0,
        unitMenu = 1,
        generalHUD = 2,
        placeModeHUD = 3,
        upgradeWallsHUD = 4
    }

    /// <summary>
    /// The numeric values are part of the layout: a state's value minus one is its slot in Menus,
    /// so inserting or reordering values shifts which panel opens; for example, messages (19) shows
    /// Menus[18].
    /// </summary>
    public enum MenuStates
    {
        inGame = 0,
        login = 1,
        shop = 2,
        buildingOverview = 3,
        sectorOverview = 4,
        finishFight = 5,
        unitDetail = 6,
        spellDetail = 7,
        resourceTrade = 8,
        removeObstacle = 9,
        sectorList = 10,
        buyResource = 11,
        buyFights = 12,
        fightInfo = 13,
        inviteInfo = 14,
        searchPlayer = 15,
        searchResult = 16,
        unlockSlot = 17,
        collectAllPins = 18,
        messages = 19,
        messageDetail = 20,
        settings = 21,
        pvpChoice = 22,
        fightReward = 23,
        friendActivity = 24,
        ranking = 25,
        achievementReward = 26,
        editContact = 27,
        shopDetail = 28,
        buyUnit = 29,
        storyQuests = 30,
        miniQuests = 31,
        timeQuests = 32,
        questResult = 33,
        academyDetails = 34,
        news = 35,
        skipQuest = 36,
        gameUpdate = 37,
        friendInfo = 38,
        upgradePopup = 39,
        levelUpPreview = 40,
        workerInfo = 41,
        contactMessageSender = 42,
        rankingFight = 43,
        friendSuggestion = 44,
        payment = 45,
        legalNotice = 46,
        appRating = 47,
        loginFailure = 48,
        advertisment = 49,
        help = 50,
        starterPacket = 51,
        firstPayment = 52,
        shieldInfo = 53,
        paymentPreview = 54,
        additionalTutorial = 55
    }

    /// <summary>
    /// Quest types as the server numbers them ("questType").
    /// </summary>
    public enum QuestCategories
    {
        Mini = 0,
        Story = 1,
        Time = 2
    }

    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public List<MenuController.MenuStates> GameStartPopUps { get; set; }

    public GameObject InfoDisplays { get; set; }

    /// <summary>
    /// Always ends in inGame first, then shows either the place-mode HUD or the general HUD, never
    /// both.
    /// </summary>
    public void ActivatePlaceMode(bool activate)
    {
        SP.SwitchMenuState(MenuController.MenuStates.inGame);
        SP.Hud[(int)HUDElelements.generalHUD].gameObject.SetActive(!activate);
        SP.Hud[(int)HUDElelements.placeModeHUD].gameObject.SetActive(activate);
    }

    public bool CheckState(MenuController.MenuStates stateToCheck)
    {
        if (stateToCheck == menuState)
        {
            return true;
        }

        return false;
    }

    public MenuController.MenuStates GetState()
    {
        return menuState;
    }

    /// <summary>
    /// Peeks at the newest history entry without removing it; an empty history reports inGame.
    /// </summary>
    public MenuController.MenuStates GetPreviousState()
    {
        if (menuStatesList.Count > 0)
        {
            return menuStatesList[menuStatesList.Count - 1];
        }

        return MenuStates.inGame;
    }

    /// <summary>
    /// Goes back one step. SwitchMenuState skips the push when the target equals the newest entry,
    /// so that entry is not duplicated and is then removed here. Example: with history [shop] and
    /// state messages, the switch goes to shop, nothing is pushed, and the removal leaves the
    /// history empty. With an empty history it falls back to inGame.
    /// </summary>
    public void MenustateStepBack()
    {
        if (menuStatesList.Count > 0)
        {
            SwitchMenuState(menuStatesList[menuStatesList.Count - 1]);
            menuStatesList.RemoveAt(menuStatesList.Count - 1);
        }
        else
        {
            SwitchMenuState(MenuStates.inGame);
        }
    }

    /// <summary>
    /// Handles only the first queued pop-up and removes it, so each call shows at most one. news
    /// and fightReward are initialised and switched to; advertisment is only initialised, with no
    /// state change; any other queued state is dropped without effect.
    /// </summary>
    public void OpenStartPopUp()
    {
        if (GameStartPopUps.Count > 0)
        {
            switch (GameStartPopUps[0])
            {
                case MenuController.MenuStates.news:
                    NewsWindow.SP.Init();
                    SwitchMenuState(GameStartPopUps[0]);

                    break;
                case MenuController.MenuStates.fightReward:
                    FightRewardWindow.SP.Init();
                    SwitchMenuState(GameStartPopUps[0]);

                    break;
                case MenuController.MenuStates.advertisment:
                    AdvertismentWindow.SP.Init();

                    break;
            }

            GameStartPopUps.RemoveAt(0);
        }
    }

    /// <summary>
    /// A switch to the current state is ignored, so nothing is pushed or toggled.
    /// </summary>
    public void SwitchMenuState(MenuController.MenuStates newState)
    {
        if (newState == menuState)
        {
            return;
        }

        // The current state is pushed unless the target is already the newest history entry, which
        // is the case when stepping back; an empty history always takes the push.
        if (menuStatesList.Count > 0)
        {
            if (menuStatesList[menuStatesList.Count - 1] != newState)
            {
                menuStatesList.Add(menuState);
            }
        }
        else
        {
            menuStatesList.Add(menuState);
        }

        menuState = newState;
        // All panels are hidden first, so at most one panel is active after the switch.
        for (int i = 0; i < Menus.Length; i++)
        {
            Menus[i].gameObject.SetActive(false);
        }

        if (newState != MenuStates.inGame)
        {
            Menus[(int)newState - 1].gameObject.SetActive(true);
            // Opening the shop or sector overview while an item is being placed cancels that
            // placement through the build menu.
            if (newState == MenuController.MenuStates.shop || newState == MenuController.MenuStates.sectorOverview)
            {
                if (BuildingController.SP.GetPlaceMode() != PlaceMode.none)
                {
                    BuildMenuHUD.SP.OnClickDeleteItem();
                }
            }

            // Camera control and the darkener are only touched when a CameraController exists in
            // the scene.
            if (CameraController.Instance != null)
            {
                CameraController.Instance.SetActive(false);
                this.ScreenDarkener.SetActive(true);
            }

            // In build index 1, every bottom and friend HUD element is hidden while a menu is
            // open.
            if (SceneManager.GetActiveScene().buildIndex == 1)
            {
                PlayerDataHUD.SP.MenuBottomLeft.SetActive(false);
                PlayerDataHUD.SP.MenuBottomRight.SetActive(false);
                PlayerDataHUD.SP.FriendList.SetActive(false);
                PlayerDataHUD.SP.FriendListCloseBTN.SetActive(false);
                PlayerDataHUD.SP.FriendListMenu.SetActive(false);
                PlayerDataHUD.SP.MenuBottom.SetActive(false);
                PlayerDataHUD.SP.FriendActivities.SetActive(false);
                PlayerDataHUD.SP.FriendInfo.SetActive(false);
            }
        }
        else
        {
            if (CameraController.Instance != null)
            {
                CameraController.Instance.SetActive(true);
                this.ScreenDarkener.SetActive(false);
            }

            // Back in game in build index 1, the bottom HUD depends on the tutorial flag, the
            // friend-list flag and sector ownership. The tutorial shows only MenuBottom. An open
            // friend list hides the bottom menus and shows the list with its close button when the
            // player owns the sector, or the friend menu and info otherwise. Otherwise the normal
            // bottom menus return.
            if (SceneManager.GetActiveScene().buildIndex == 1)
            {
                Player.PlayerData playerData = Player.SP.CurrentPlayerData;
                if (!playerData.Tutorial.IsTutorial)
                {
                    if (NetworkFunctionsFriends.SP.OpenFriendList)
                    {
                        PlayerDataHUD.SP.MenuBottomLeft.SetActive(false);
                        PlayerDataHUD.SP.MenuBottomRight.SetActive(false);
                        PlayerDataHUD.SP.MenuBottom.SetActive(false);
                        if (Sector.SP.CurrentSector.IsOwner)
                        {
                            PlayerDataHUD.SP.FriendList.SetActive(true);
                            PlayerDataHUD.SP.FriendListCloseBTN.SetActive(true);
                            PlayerDataHUD.SP.FriendListMenu.SetActive(false);
                            PlayerDataHUD.SP.FriendActivities.SetActive(true);
                            PlayerDataHUD.SP.FriendInfo.SetActive(false);
                        }
                        else
                        {
                            PlayerDataHUD.SP.FriendList.SetActive(false);
                            PlayerDataHUD.SP.FriendListCloseBTN.SetActive(false);
                            PlayerDataHUD.SP.FriendListMenu.SetActive(true);
                            PlayerDataHUD.SP.FriendActivities.SetActive(true);
                            PlayerDataHUD.SP.FriendInfo.SetActive(true);
                        }
                    }
                    else
                    {
                        PlayerDataHUD.SP.MenuBottomLeft.SetActive(true);
                        PlayerDataHUD.SP.MenuBottomRight.SetActive(true);
                        PlayerDataHUD.SP.MenuBottom.SetActive(true);
                        PlayerDataHUD.SP.FriendList.SetActive(false);
                        PlayerDataHUD.SP.FriendActivities.SetActive(false);
                        PlayerDataHUD.SP.FriendListMenu.SetActive(false);
                        PlayerDataHUD.SP.FriendInfo.SetActive(false);
                        PlayerDataHUD.SP.FriendListCloseBTN.SetActive(false);
                    }
                }
                else
                {
                    PlayerDataHUD.SP.MenuBottomLeft.SetActive(false);
                    PlayerDataHUD.SP.MenuBottomRight.SetActive(false);
                    PlayerDataHUD.SP.MenuBottom.SetActive(true);
                    PlayerDataHUD.SP.FriendList.SetActive(false);
                    PlayerDataHUD.SP.FriendListMenu.SetActive(false);
                    PlayerDataHUD.SP.FriendActivities.SetActive(false);
                    PlayerDataHUD.SP.FriendInfo.SetActive(false);
                    PlayerDataHUD.SP.FriendListCloseBTN.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Creates the new info display.
    /// </summary>
    public ObjectInfoDisplay CreateNewInfoDisplay(ObjectInfoDisplay infoDisplayPrefab, Transform transformObject, Vector3 animationPos = default(Vector3), Vector2 positionChange = default(Vector2))
    {
        // Create Parent object if it does not exist yet.
        if (this.InfoDisplays == null)
        {
            // The parent is built once, kept in InfoDisplays and reused for every later display;
            // it sits under UIParent on layer 31 with zero local position and unit scale.
            this.InfoDisplays = Instantiate(this.InfoDisplayParentObject, Vector3.zero, new Quaternion()) as GameObject;
            this.InfoDisplays.name = "InfoDisplays";
            this.InfoDisplays.transform.parent = this.UIParent.transform;
            this.InfoDisplays.layer = 31;
            this.InfoDisplays.transform.localPosition = Vector3.zero;
            this.InfoDisplays.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        // The copy is spawned at a far-off position, then reparented and reset to local zero, so
        // it ends at the parent's origin whatever the spawn point. Timer is set to -1, and the
        // name becomes the target's name plus "_Info", e.g. "Tower_Info".
        ObjectInfoDisplay NewInfoDisplay = ((GameObject)Instantiate(infoDisplayPrefab.gameObject, new Vector3(-1000f, 0f, -1000f), Quaternion.identity)).GetComponent<ObjectInfoDisplay>();
        NewInfoDisplay.TransformObject = transformObject;
        NewInfoDisplay.PositionChange = positionChange;
        NewInfoDisplay.name = transformObject.name + "_Info";
        NewInfoDisplay.Timer = -1f;
        NewInfoDisplay.transform.parent = this.InfoDisplays.transform;
        NewInfoDisplay.transform.localPosition = Vector3.zero;
        NewInfoDisplay.transform.localScale = new Vector3(1f, 1f, 1f);
        NewInfoDisplay.gameObject.layer = 31;
        return NewInfoDisplay;
    }

    /// <summary>
    /// The first instance keeps SP. The pop-up list is created here, so queuing pop-ups or calling
    /// OpenStartPopUp before Awake would hit a null list.
    /// </summary>
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }

        GameStartPopUps = new List<MenuStates>();
        TutorialScreenDarkener.SetActive(false);
    }

    /// <summary>
    /// Starts in inGame with every panel and the darkener hidden; the history list stays empty.
    /// </summary>
    private void Start()
    {
        menuState = MenuStates.inGame;
        for (int i = 0; i < Menus.Length; i++)
        {
            Menus[i].gameObject.SetActive(false);
        }

        ScreenDarkener.SetActive(false);
    }
}
