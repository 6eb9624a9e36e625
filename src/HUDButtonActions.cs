/*
 * Handles the HUD's button clicks: most handlers act only when no tutorial is running and the
 * building controller is not in battle place mode, then either prepare a window (Init) and switch
 * the MenuController state or send a request through a network singleton. Many handlers also skip
 * the switch when the menu is already in the target state, so a repeated click does not
 * re-initialise the window. Expanding the right-side menu sets animationstate, and Update then
 * grows the four menu buttons one after another, starting each button's alpha tween as the
 * previous one reaches full size. Friend rewards are collected in two steps:
 * OnClickCollectAllFriendRewards shows a confirmation popup whose OK button names
 * CollectAllFriendRewards, and that method may show a popup whose button names OpenPayment. The
 * friend navigation handlers step through friends whose SlotRelease is 0, wrapping around at
 * either end.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets;

public class HUDButtonActions : MonoBehaviour
{
    /// <summary>
    /// Step of the right-side menu grow animation: 0 means idle, and 1 to 4 select which button
    /// Update is scaling. OnClickActivateRightSideMenu sets it to 1 on expand and to 0 on collapse,
    /// which also stops an animation that is still running.
    /// </summary>
    private int animationstate;

    /// <summary>
    /// Reached through the popup button set up in OnClickCollectAllFriendRewards. It does nothing
    /// while another network request is running. If pins can be collected and the player has enough
    /// coins, it sends the collect request. Otherwise it shows a warning and plays the error sound.
    /// Example: with a cost of 50 and 40 coins, the check fails and the message shows the cost
    /// followed by the translated coin word.
    /// </summary>
    public void CollectAllFriendRewards()
    {
        if (!NetworkController.SP.RequestInProgress)
        {
            if (Friends.SP.CollectablePinsAvailable)
            {
                string message;
                // An equal balance is enough, so a cost of 50 with exactly 50 coins passes.
                if (Player.SP.CurrentPlayerData.PlayerInteraction.CollectAllFriendsRewards <= Player.SP.CurrentPlayerData.Coins)
                {
                    NetworkFunctionsFriends.SP.CollectAllPinsRequest();
                    return;
                }
                message = Translation.SP.GetTranslation("ERROR_CODE_87");
                // Puts the cost and the translated currency word into the ##Currency## placeholder
                // of the error text.
                message = message.Replace("##Currency##", Player.SP.CurrentPlayerData.PlayerInteraction.CollectAllFriendsRewards + " " + Translation.SP.GetTranslation("COINS"));
                // The OK button names OpenPayment, so confirming the warning opens the payment
                // window.
                PopupManager.NewPopup(message, Translation.SP.GetTranslation("WARNING"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "OpenPayment"));
                SoundController.SP.PlaySound(SoundController.Clips.Error);
                return;
            }
            // Reached when no collectable pins are available, whatever the coin balance.
            PopupManager.NewPopup(Translation.SP.GetTranslation("ACTION_FAILED_BY_NO_PINS"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
            SoundController.SP.PlaySound(SoundController.Clips.Error);
        }
    }

    /// <summary>
    /// Toggles the right-side menu. Collapsing hides it at once. Expanding shrinks the four buttons
    /// to zero, shows the menu and hands the grow animation to Update.
    /// </summary>
    public void OnClickActivateRightSideMenu()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle)
        {
            // Menu is open, so this click collapses it and sets the arrow sprite to the collapsed
            // icon.
            if (PlayerDataHUD.SP.RightSideMenu.activeSelf)
            {
                PlayerDataHUD.SP.RightMenuArrow.spriteName = "icn_eingeklappt";
                PlayerDataHUD.SP.RightSideMenu.SetActive(false);
                animationstate = 0;
                return;
            }
            PlayerDataHUD.SP.RightMenuArrow.spriteName = "icn_ausgeklappt";
            // The buttons' UIButtonScale components are turned off during the animation and turned
            // back on only when Update finishes the last button.
            PlayerDataHUD.SP.RankingButton.GetComponent<UIButtonScale>().enabled = false;
            PlayerDataHUD.SP.MessageButton.GetComponent<UIButtonScale>().enabled = false;
            PlayerDataHUD.SP.FriendsButton.GetComponent<UIButtonScale>().enabled = false;
            PlayerDataHUD.SP.SettingsButton.GetComponent<UIButtonScale>().enabled = false;
            // Resets every alpha tween so each fade starts from its beginning; only the first one
            // is started here.
            PlayerDataHUD.SP.RankingButton.GetComponent<TweenAlpha>().ResetToBeginning();
            PlayerDataHUD.SP.MessageButton.GetComponent<TweenAlpha>().ResetToBeginning();
            PlayerDataHUD.SP.FriendsButton.GetComponent<TweenAlpha>().ResetToBeginning();
            PlayerDataHUD.SP.SettingsButton.GetComponent<TweenAlpha>().ResetToBeginning();
            // default(Vector3) is the zero vector, so each button starts invisible in size. Update
            // then adds 0.25 per frame: 0, 0.25, 0.5, 0.75, 1.0, which takes four frames per
            // button.
            PlayerDataHUD.SP.RankingButton.transform.localScale = default(Vector3);
            PlayerDataHUD.SP.MessageButton.transform.localScale = default(Vector3);
            PlayerDataHUD.SP.FriendsButton.transform.localScale = default(Vector3);
            PlayerDataHUD.SP.SettingsButton.transform.localScale = default(Vector3);
            PlayerDataHUD.SP.RightSideMenu.SetActive(true);
            animationstate = 1;
            // Starts the ranking button's fade together with animationstate 1. Update starts the
            // other buttons' fades in turn.
            PlayerDataHUD.SP.RankingButton.GetComponent<TweenAlpha>().PlayForward();
        }
    }

    /// <summary>
    /// With zero fights left it opens the buy-fights window; with any fights left it opens the
    /// fight info window. In both cases it does nothing if that window's menu state is already
    /// active.
    /// </summary>
    public void OnClickBuyFight()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle)
        {
            if (Player.SP.CurrentPlayerData.FightsInfo.CurrentFights == 0)
            {
                if (MenuController.SP.GetState() != MenuController.MenuStates.buyFights)
                {
                    BuyFightWindow.SP.Init(MenuController.MenuStates.inGame, false);
                    MenuController.SP.SwitchMenuState(MenuController.MenuStates.buyFights);
                }
            }
            else if (MenuController.SP.GetState() != MenuController.MenuStates.fightInfo)
            {
                FightInfoWindow.SP.Init();
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.fightInfo);
            }
        }
    }

    /// <summary>
    /// Closes the friend list. In the player's own sector it also clears the friend objects and
    /// friend panels and brings back the three bottom menus that OnClickOpenFriendList hid. In any
    /// other sector it only shows the friend list menu again.
    /// </summary>
    public void OnClickCloseFriendList()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle)
        {
            PlayerDataHUD.SP.FriendListCloseBTN.SetActive(false);
            PlayerDataHUD.SP.FriendList.SetActive(false);
            if (Sector.SP.CurrentSector.IsOwner)
            {
                NetworkFunctionsFriends.SP.OpenFriendList = false;
                FriendHUD.SP.DestroyFriendObjects();
                PlayerDataHUD.SP.FriendActivities.SetActive(false);
                PlayerDataHUD.SP.FriendInfo.SetActive(false);
                PlayerDataHUD.SP.FriendListMenu.SetActive(false);
                PlayerDataHUD.SP.MenuBottomLeft.SetActive(true);
                PlayerDataHUD.SP.MenuBottomRight.SetActive(true);
                PlayerDataHUD.SP.MenuBottom.SetActive(true);
                return;
            }
            PlayerDataHUD.SP.FriendListMenu.SetActive(true);
        }
    }

    /// <summary>
    /// Asks for confirmation before collecting. The popup text gets the cost in place of
    /// ##Amount##, and the cost is also passed to the popup. OK calls CollectAllFriendRewards,
    /// which makes the actual coin check.
    /// </summary>
    public void OnClickCollectAllFriendRewards()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle)
        {
            string message = Translation.SP.GetTranslation("COLLECT_ALL_FRIEND_PINS");
            message = message.Replace("##Amount##", Player.SP.CurrentPlayerData.PlayerInteraction.CollectAllFriendsRewards.ToString());
            PopupManager.NewPopup(message, Translation.SP.GetTranslation("COLLECT_ALL_FRIEND_PINS_HEADLINE"), new PopupManager.PopupButton(Translation.SP.GetTranslation("BUTTON_OK"), this, "CollectAllFriendRewards"), Player.SP.CurrentPlayerData.PlayerInteraction.CollectAllFriendsRewards);
        }
    }

    /// <summary>
    /// Leaves place mode by undoing the grid, pin and landing-place changes made by
    /// OnClickStartPlaceMode, resetting the build menu and returning the building controller to
    /// PlaceMode.none.
    /// </summary>
    public void OnClickFinishPlaceMode()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle)
        {
            MenuController.SP.ActivatePlaceMode(false);
            BuildingController.SP.PlaceGrid.SetActive(false);
            BuildingController.SP.SetPinActive(true);
            FightingCharacterController.SP.UnitLandingPlace.SetActive(false);
            BuildMenuHUD.SP.ResetForNewBuilding();
            BuildingController.SP.SwitchPlaceMode(PlaceMode.none);
        }
    }

    /// <summary>
    /// Returns to the home sector. Pending friend pins are collected first, while the friend data
    /// is still loaded. It then switches to the in-game menu, closes and clears the friend list,
    /// and requests the home sector overview.
    /// </summary>
    public void OnClickGoHome()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle)
        {
            if (NetworkFunctionsFriends.SP.FriendPins.Count > 0)
            {
                NetworkFunctionsFriends.SP.CollectPinsRequest();
            }
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.inGame);
            NetworkFunctionsFriends.SP.OpenFriendList = false;
            FriendHUD.SP.DestroyFriendObjects();
            NetworkFunctionsMap.SP.SectorOverviewRequest(Player.SP.CurrentPlayerData.HomeSector);
        }
    }

    /// <summary>
    /// Visits the eligible friend that follows the current one in the dictionary's enumeration
    /// order, where eligible means SlotRelease is 0. There is no tutorial or battle check here.
    /// Example: eligible A, B, C with B current visits C; with C current there is no next one, so
    /// it wraps to A. If the current friend is not among the eligible ones, it also falls back to
    /// the first.
    /// </summary>
    public void OnClickGoToNextFriend()
    {
        string nextFriendId = string.Empty;
        bool currentFound = false;
        string firstFriendId = string.Empty;
        foreach (KeyValuePair<string, Friends.FriendData> friend in Friends.SP.PlayerFriends)
        {
            if (friend.Value.SlotRelease == 0)
            {
                // Remembers the first eligible friend as the wrap-around target.
                if (firstFriendId.Length == 0)
                {
                    firstFriendId = friend.Key;
                }
                if (friend.Key.Equals(Friends.SP.CurrentVisitedFriend.Id))
                {
                    currentFound = true;
                }
                else
                {
                    // The first eligible friend after the current one is the answer, so the loop
                    // ends here.
                    if (currentFound)
                    {
                        nextFriendId = friend.Key;
                        break;
                    }
                }
            }
        }
        if (nextFriendId.Length == 0 && firstFriendId.Length > 0)
        {
            nextFriendId = firstFriendId;
        }
        // With no eligible friends both ids stay empty and no request is sent.
        if (nextFriendId.Length > 0)
        {
            NetworkFunctionsFriends.SP.VisitFriendRequest(nextFriendId, false);
        }
    }

    /// <summary>
    /// Visits the eligible friend that comes before the current one, tracking the most recent
    /// eligible key until the current friend is reached. Example: eligible A, B, C with B current
    /// visits A. With A current nothing precedes it, so it wraps to the last key in the dictionary.
    /// If the current friend is never found, the last eligible friend seen is used.
    /// </summary>
    public void OnClickGoToPreviousFriend()
    {
        string previousFriendId = string.Empty;
        string lastFriendId = string.Empty;
        foreach (KeyValuePair<string, Friends.FriendData> friend in Friends.SP.PlayerFriends)
        {
            if (friend.Value.SlotRelease == 0)
            {
                if (friend.Key == Friends.SP.CurrentVisitedFriend.Id)
                {
                    // Dictionary keys cannot be indexed, so they are copied into a list to read
                    // the last entry.
                    List<string> list = new List<string>(Friends.SP.PlayerFriends.Keys);
                    lastFriendId = list[list.Count - 1];
                    break;
                }
                else
                {
                    previousFriendId = friend.Key;
                }
            }
        }
        if (previousFriendId.Length == 0 && lastFriendId.Length > 0)
        {
            previousFriendId = lastFriendId;
        }
        if (previousFriendId.Length > 0)
        {
            NetworkFunctionsFriends.SP.VisitFriendRequest(previousFriendId, false);
        }
    }

    public void OnClickOpenArmyOverview()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle)
        {
            BuildingOverviewWindow.SP.OpenHeadQuarterOverviewWindow();
        }
    }

    public void OnClickOpenFirstPaymentWindow()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle && MenuController.SP.GetState() != MenuController.MenuStates.firstPayment)
        {
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.firstPayment);
        }
    }

    public void OnClickOpenFriendActivity()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle)
        {
            NetworkFunctionsFriends.SP.FriendActivityRequest();
        }
    }

    /// <summary>
    /// Opens the friend list. In the player's own sector with pending invites, it requests the
    /// overview for the invite view and leaves the list flag off. Without invites, it sets the list
    /// flag, hides the three bottom menus and requests the overview. In any other sector it only
    /// swaps the visible friend-list controls, mirroring OnClickCloseFriendList.
    /// </summary>
    public void OnClickOpenFriendList()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle)
        {
            if (Sector.SP.CurrentSector.IsOwner)
            {
                if (Player.SP.CurrentPlayerData.PlayerInteraction.CurrentInvites > 0)
                {
                    NetworkFunctionsFriends.SP.ShowInvites = true;
                    NetworkFunctionsFriends.SP.OpenFriendList = false;
                    NetworkFunctionsFriends.SP.FriendOverviewRequest();
                    return;
                }
                NetworkFunctionsFriends.SP.OpenFriendList = true;
                PlayerDataHUD.SP.MenuBottomLeft.SetActive(false);
                PlayerDataHUD.SP.MenuBottomRight.SetActive(false);
                PlayerDataHUD.SP.MenuBottom.SetActive(false);
                NetworkFunctionsFriends.SP.FriendOverviewRequest();
                return;
            }
            else
            {
                PlayerDataHUD.SP.FriendListCloseBTN.SetActive(true);
                PlayerDataHUD.SP.FriendList.SetActive(true);
                PlayerDataHUD.SP.FriendListMenu.SetActive(false);
            }
        }
    }

    public void OnClickOpenInviteList()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle)
        {
            NetworkFunctionsFriends.SP.ShowInvites = true;
            NetworkFunctionsFriends.SP.FriendOverviewRequest();
        }
    }

    /// <summary>
    /// Uses the same Init argument and menu state as OnClickOpenRankingList.
    /// </summary>
    public void OnClickOpenLeagueRanking()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle && MenuController.SP.GetState() != MenuController.MenuStates.ranking)
        {
            RankingWindow.SP.Init(2);
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.ranking);
        }
    }

    public void OnClickOpenLegalNotice()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle && MenuController.SP.GetState() != MenuController.MenuStates.legalNotice)
        {
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.legalNotice);
        }
    }

    public void OnClickOpenLevelUpPreview()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle && MenuController.SP.GetState() != MenuController.MenuStates.levelUpPreview)
        {
            LevelUpPreviewWindow.SP.Init();
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.levelUpPreview);
        }
    }

    public void OnClickOpenMessages()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle)
        {
            // Sets the category before Init so the window opens on category 0.
            MessageWindow.SP.SetCategory(0);
            MessageWindow.SP.Init();
        }
    }

    public void OnClickOpenMiniQuests()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle)
        {
            MiniQuestWindow.SP.Init();
        }
    }

    /// <summary>
    /// Only initialises the payment window and does not switch the menu state itself. The guard
    /// still skips it when the payment state is already active.
    /// </summary>
    public void OnClickOpenPayment()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle && MenuController.SP.GetState() != MenuController.MenuStates.payment)
        {
            PaymentWindow.SP.Init();
        }
    }

    /// <summary>
    /// Also allowed during the tutorial at step 16. It ends any active place mode before opening
    /// the PvP enemy choice with an empty argument.
    /// </summary>
    public void OnClickOpenPVPEnemyChoice()
    {
        if ((!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle) || (Player.SP.CurrentPlayerData.Tutorial.IsTutorial && Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 16))
        {
            OnClickFinishPlaceMode();
            EnemyChoiceWindow.SP.InitChoice(string.Empty);
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.pvpChoice);
        }
    }

    public void OnClickOpenRankingList()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle && MenuController.SP.GetState() != MenuController.MenuStates.ranking)
        {
            RankingWindow.SP.Init(2);
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.ranking);
        }
    }

    public void OnClickOpenSectorOverview()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle)
        {
            NetworkFunctionsMap.SP.MapOverviewRequest(Player.SP.CurrentPlayerData.CurrentMap);
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.sectorOverview);
        }
    }

    public void OnClickOpenSettings()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle)
        {
            SettingsWindow.SP.Init();
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.settings);
        }
    }

    public void OnClickOpenShieldShop()
    {
        // Allowed only in the player's own sector and when the shop state is not already active.
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle && MenuController.SP.GetState() != MenuController.MenuStates.shop && Sector.SP.CurrentSector.IsOwner)
        {
            ShopWindow.SP.SetShopCategory(2, 1);
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.shop);
        }
    }

    /// <summary>
    /// Besides the usual guard, it is allowed during the tutorial at steps 6 and 20. The shop opens
    /// only in the player's own sector. The open parameters are reset to -1, -1 before InitShop
    /// builds the shop.
    /// </summary>
    public void OnClickOpenShop()
    {
        if ((!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle) || (Player.SP.CurrentPlayerData.Tutorial.IsTutorial && (Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 6 || Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 20)))
        {
            if (Sector.SP.CurrentSector.IsOwner)
            {
                ShopWindow.SP.SetOpenShopParameter(-1, -1);
                ShopWindow.SP.InitShop();
                MenuController.SP.SwitchMenuState(MenuController.MenuStates.shop);
            }
        }
    }

    public void OnClickOpenStarterPacket()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle && MenuController.SP.GetState() != MenuController.MenuStates.starterPacket)
        {
            StarterPacketWindow.SP.Init();
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.starterPacket);
        }
    }

    public void OnClickOpenStoryQuests()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle)
        {
            StoryQuestWindow.SP.Init();
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.storyQuests);
        }
    }

    public void OnClickOpenTimeQuests()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle)
        {
            TimeQuestWindow.SP.Init();
        }
    }

    public void OnClickShowWorkerInfo()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle && MenuController.SP.GetState() != MenuController.MenuStates.workerInfo)
        {
            WorkerInfoPopUp.SP.Init();
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.workerInfo);
        }
    }

    public void OnClickShowShieldInfo()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle && MenuController.SP.GetState() != MenuController.MenuStates.shieldInfo)
        {
            ShieldInfoPopUp.SP.Init();
            MenuController.SP.SwitchMenuState(MenuController.MenuStates.shieldInfo);
        }
    }

    /// <summary>
    /// Starts global place mode only when no mode is active and no fight is starting. It shows the
    /// grid, the unit landing place and its font, and hides the building pins.
    /// OnClickFinishPlaceMode undoes these changes.
    /// </summary>
    public void OnClickStartPlaceMode()
    {
        if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial && BuildingController.SP.GetPlaceMode() != PlaceMode.battle && BuildingController.SP.GetPlaceMode() == PlaceMode.none && !Fight.SP.StartFight)
        {
            MenuController.SP.ActivatePlaceMode(true);
            BuildingController.SP.PlaceGrid.SetActive(true);
            BuildingController.SP.SetPinActive(false);
            FightingCharacterController.SP.UnitLandingPlace.SetActive(true);
            FightingCharacterController.SP.UnitLandingPlaceFont.SetActive(true);
            BuildingController.SP.SwitchPlaceMode(PlaceMode.globalPlace);
        }
    }

    /// <summary>
    /// Target named by the warning popup in CollectAllFriendRewards; it has no tutorial or
    /// menu-state guard.
    /// </summary>
    public void OpenPayment()
    {
        PaymentWindow.SP.Init();
    }

    /// <summary>
    /// Runs the right-side menu grow animation one frame at a time. Each case adds 0.25 to every
    /// axis of one button. When x reaches 1 it clamps the scale to exactly 1, moves to the next
    /// case and starts the next button's fade. The speed depends on frame rate, since the step is
    /// fixed per frame and not scaled by time.
    /// </summary>
    private void Update()
    {
        if (this.animationstate > 0)
        {
            switch (this.animationstate)
            {
                case 1:
                    PlayerDataHUD.SP.RankingButton.transform.localScale = new Vector3(PlayerDataHUD.SP.RankingButton.transform.localScale.x + 0.25f, PlayerDataHUD.SP.RankingButton.transform.localScale.y + 0.25f, PlayerDataHUD.SP.RankingButton.transform.localScale.z + 0.25f);

                    // The >= test with a clamp keeps float rounding from leaving the scale just
                    // below or above 1.
                    if (PlayerDataHUD.SP.RankingButton.transform.localScale.x >= 1F)
                    {
                        PlayerDataHUD.SP.RankingButton.transform.localScale = new Vector3(1f, 1f, 1f);
                        this.animationstate = 2;
                        PlayerDataHUD.SP.MessageButton.GetComponent<TweenAlpha>().PlayForward();
                    }
                    break;
                case 2:
                    PlayerDataHUD.SP.MessageButton.transform.localScale = new Vector3(PlayerDataHUD.SP.MessageButton.transform.localScale.x + 0.25f, PlayerDataHUD.SP.MessageButton.transform.localScale.y + 0.25f, PlayerDataHUD.SP.MessageButton.transform.localScale.z + 0.25f);

                    if (PlayerDataHUD.SP.MessageButton.transform.localScale.x >= 1F)
                    {
                        PlayerDataHUD.SP.MessageButton.transform.localScale = new Vector3(1f, 1f, 1f);
                        this.animationstate = 3;
                        PlayerDataHUD.SP.FriendsButton.GetComponent<TweenAlpha>().PlayForward();
                    }
                    break;
                case 3:
                    PlayerDataHUD.SP.FriendsButton.transform.localScale = new Vector3(PlayerDataHUD.SP.FriendsButton.transform.localScale.x + 0.25f, PlayerDataHUD.SP.FriendsButton.transform.localScale.y + 0.25f, PlayerDataHUD.SP.FriendsButton.transform.localScale.z + 0.25f);

                    if (PlayerDataHUD.SP.FriendsButton.transform.localScale.x >= 1F)
                    {
                        PlayerDataHUD.SP.FriendsButton.transform.localScale = new Vector3(1f, 1f, 1f);
                        this.animationstate = 4;
                        PlayerDataHUD.SP.SettingsButton.GetComponent<TweenAlpha>().PlayForward();
                    }
                    break;
                case 4:
                    PlayerDataHUD.SP.SettingsButton.transform.localScale = new Vector3(PlayerDataHUD.SP.SettingsButton.transform.localScale.x + 0.25f, PlayerDataHUD.SP.SettingsButton.transform.localScale.y + 0.25f, PlayerDataHUD.SP.SettingsButton.transform.localScale.z + 0.25f);

                    if (PlayerDataHUD.SP.SettingsButton.transform.localScale.x >= 1F)
                    {
                        PlayerDataHUD.SP.SettingsButton.transform.localScale = new Vector3(1f, 1f, 1f);
                        // Last button done: the animation stops and the hover scaling disabled at
                        // expand time is turned back on for all four buttons.
                        this.animationstate = 0;
                        PlayerDataHUD.SP.RankingButton.GetComponent<UIButtonScale>().enabled = true;
                        PlayerDataHUD.SP.MessageButton.GetComponent<UIButtonScale>().enabled = true;
                        PlayerDataHUD.SP.FriendsButton.GetComponent<UIButtonScale>().enabled = true;
                        PlayerDataHUD.SP.SettingsButton.GetComponent<UIButtonScale>().enabled = true;
                    }
                    break;
            }
        }
    }
}
