/*
 * Drives the game from registration through its quest, achievement, news, help, legal notice,
 * advertisement and tutorial windows by giving text commands, then checks the text those windows
 * show, the player's coins and the menu state. Most tests register a player with a unique name
 * through the login helper. Two tests register by hand so they stop at the news window, and two
 * play against a second server whose data copy was edited. The tutorial test relies on private
 * helpers. Tutorial gives commands until the player's step matches, after closing achievement or
 * popup windows. Home leaves the fight's end window, and Pin and Corner turn an active pin or a
 * building into tap coordinates.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>Quests, achievements, news, help and the tutorial (notes/jobs.md §8, §9, §14), played from the program's start.</summary>
public class QuestTests
{
    [Fact]
    public void StoryQuestLinkLeadsToTheShopAndTheHouseBuiltCompletesQuestAndAchievement()
    {
        // A fresh, uniquely named player means no progress from other tests on the shared server
        // can show up in these windows.
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("sq"));
        TestGame.Run("call HUDButtonActions.OnClickOpenStoryQuests", "wait 1");
        // The first story quest asks for one house, and the new player owns none yet, so the
        // progress reads 0 of 1.
        Assert.Contains("Buy 1 House. ([FF0000]0 / 1[-])", TestGame.Run("show"));
        TestGame.Run("call StoryQuestTask.OnClickOpenQuestLink", "wait 1");
        // Following the quest's link switches the menu to the shop, so the purchase below starts
        // from there.
        Assert.Equal(MenuController.MenuStates.shop, MenuController.SP.GetState());
        TestGame.Run("call ShopWindow.OnClickConfirmBuyItem", "call BuildMenuHUD.OnClickBuyItem");
        // The purchase goes through the server, so frames are run for up to 15 s until the
        // achievement window for the first building opens.
        TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.achievementReward, 15);
        Assert.Contains("AchievementInfo=1 buildings bought; AchievementName=Builder rank I; AchievementRewardAmount=5", TestGame.Run("show"));
        // The last value of SectorBuildings is taken as the newest building, so this holds only if
        // the house was added last.
        Assert.Equal("House", Building.SP.SectorBuildings.Values.Last().Name);

        // Closing the achievement collects its 5 coins; the story quest's popup follows with its 20.
        TestGame.Run("call AchievementReward.OnClickCloseWindow", "wait 1");
        Assert.Equal(MenuController.MenuStates.questResult, MenuController.SP.GetState());
        Assert.Contains("QuestInfo=Quest solved!; QuestDescription=Your settlers have a roof now.", TestGame.Run("show"));
        // Closing the achievement adds its 5 coins, giving 505, before the quest's popup is
        // claimed; claiming adds its 20, giving 525.
        Assert.Equal(505, Player.SP.CurrentPlayerData.Coins);
        TestGame.Run("call QuestFinishedPopup.OnClickGetReward", "wait 1");
        Assert.Equal(525, Player.SP.CurrentPlayerData.Coins);
        Assert.Equal(MenuController.MenuStates.inGame, MenuController.SP.GetState());
        TestGame.Run("call HUDButtonActions.OnClickOpenStoryQuests", "wait 1");
        // The solved quest leaves the list that opens by default and shows only under category 1.
        Assert.DoesNotContain("First steps", TestGame.Run("show"));
        TestGame.Run("call StoryQuestWindow.SetCategory 1");
        Assert.Contains("Title=First steps", TestGame.Run("show"));
        TestGame.Run("call StoryQuestWindow.OnClickCloseWindow", "call HUDButtonActions.OnClickOpenRankingList", "wait 1", "call RankingWindow.SetCategory 0", "wait 1");
        // Category 0 of the ranking window shows the builder achievement's next rank, already
        // counting the one house toward its 5.
        Assert.Contains("AchievementDescription=1 / 5 buildings bought; AchievementName=Builder rank II; RewardAmount=10", TestGame.Run("show"));
    }

    [Fact]
    public void ALaterStoryQuestOfTheListShowsItsDetails()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("sq"));
        // Opening the details of the list entry StoryQuestItem#2 replaces the first quest's text
        // with that entry's soldier quest, at 0 of 3.
        TestGame.Run("call HUDButtonActions.OnClickOpenStoryQuests", "wait 1", "call StoryQuestItem#2.OnClickSetDetails", "wait 1");
        Assert.Contains("Description=Train 3 Soldier. ([FF0000]0 / 3[-]); Title=Train an army", TestGame.Run("show"));
    }

    [Fact]
    public void MiniAndTimeQuestsSkipForCoinsAndPayTheirRewards()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("mq"));
        TestGame.Run("call HUDButtonActions.OnClickOpenMiniQuests", "wait 1");
        // The first mini quest asks for one soldier and pays 10 coins.
        Assert.Contains("ProgressValue=0 / 1; ResourceAmount=10; TaskAmount=x1; TaskDescription=Train Soldier.", TestGame.Run("show"));
        TestGame.Run("call MiniQuestWindow.OnClickSkipQuest", "wait 1");
        Assert.Contains("QuestInfo=Quest solved!", TestGame.Run("show"));
        // The skip takes its price before the reward is paid: 490 here, plus the quest's 10 on
        // claiming, gives the 500 checked below.
        Assert.Equal(490, Player.SP.CurrentPlayerData.Coins);
        TestGame.Run("call QuestFinishedPopup.OnClickGetReward", "wait 1", "call HUDButtonActions.OnClickOpenMiniQuests", "wait 1");
        Assert.Equal(500, Player.SP.CurrentPlayerData.Coins);
        // After the claim, the next mini quest waits on a cooldown that can be skipped for 1 coin.
        Assert.Contains("SkipCooldownCost=1", TestGame.Run("show"));
        TestGame.Run("call MiniQuestWindow.OnClickSkipCooldown", "wait 1");
        // Skipping the cooldown opens the next quest at once, with a goal of 30, and takes the 1
        // coin: 500 becomes 499.
        Assert.Contains("ProgressValue=0 / 30", TestGame.Run("show"));
        Assert.Equal(499, Player.SP.CurrentPlayerData.Coins);

        TestGame.Run("call MiniQuestWindow.OnClickCloseWindow", "call HUDButtonActions.OnClickOpenTimeQuests", "wait 1");
        // Before it is started, the time quest's window shows its time-left label.
        Assert.Contains("QuestTime=Time left", TestGame.Run("show"));
        TestGame.Run("call TimeQuestWindow.OnClickStartQuest", "wait 1");
        // The server data gives this quest 300 s; the pattern accepts any display from 4m 50s to
        // 5m 09s, so a few seconds between start and show don't fail it.
        Assert.Matches(@"TaskDescription=Train 3 Soldier in (5m : 0\d|4m : 5\d)s\.", TestGame.Run("show"));
        // The skip needs a second confirmation in its own popup before it takes effect.
        TestGame.Run("call TimeQuestWindow.OnClickSkipQuest", "call SkipQuestPopup.OnClickSkipQuest", "wait 1");
        Assert.Contains("QuestInfo=Quest solved!", TestGame.Run("show"));
        // The skip costs 15: 499 becomes 484. Claiming the quest's 15-coin reward brings it back
        // to 499.
        Assert.Equal(484, Player.SP.CurrentPlayerData.Coins);
        TestGame.Run("call QuestFinishedPopup.OnClickGetReward", "wait 1");
        Assert.Equal(499, Player.SP.CurrentPlayerData.Coins);
        // Even a solved time quest leaves a cooldown before the next one can start.
        Assert.True(TimeQuests.SP.TimeQuest.Cooldown > 0);
    }

    [Fact]
    public void TimeQuestThatRunsOutIsShownFailedAndItsClaimEndsIt()
    {
        // a second server from a copy of the data whose first time quest lasts 3 s
        TestGame.WithServerData(data => data.Replace("\"amount\": 3, \"duration\": 300", "\"amount\": 3, \"duration\": 3"), () =>
        {
            LoginTests.RegisterAndOpenBase(TestGame.UniqueName("tq"));
            TestGame.Run("call HUDButtonActions.OnClickOpenTimeQuests", "wait 1", "call TimeQuestWindow.OnClickStartQuest");
            // With a 3 s duration and no soldiers trained, the quest runs out, and its result
            // opens by itself within 10 s.
            TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.questResult, 10);
            Assert.Contains("QuestInfo=Quest failed.", TestGame.Run("show"));
            TestGame.Run("call QuestFinishedPopup.OnClickGetReward", "wait 1");
            Assert.True(TimeQuests.SP.TimeQuest.Cooldown > 0); // ended without a reward: the next quest waits for its cooldown
            // The coins stay at 500, because claiming a failed quest pays nothing.
            Assert.Equal(500, Player.SP.CurrentPlayerData.Coins);
        });
    }

    [Fact]
    public void TimeQuestsResultOpensAfterTheWaitingMiniQuestsResultIsClaimed()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("tq"));
        // After the time quest starts, its window is closed, and the tap at 10.5, 10.5 opens the
        // window whose UnitProduction is used below.
        TestGame.Run("call HUDButtonActions.OnClickOpenTimeQuests", "wait 1", "call TimeQuestWindow.OnClickStartQuest", "wait 1", "call TimeQuestWindow.OnClickCloseWindow", "tap 10.5 10.5", "wait 2");
        for (int i = 0; i < 3; i++)
        {
            // Each order is confirmed with OK and given a second of frames before the next one.
            TestGame.Run("call UnitProduction.OnClickConfirmProduce", "press OK", "wait 1"); // 3 soldiers, 3 s each
        }

        TestGame.WaitFor(() => TimeQuests.SP.TimeQuest.Solved, 15); // the first soldier solved the mini quest "train 1 soldier", the third the time quest
        // The mini quest's result is claimed first; only then does the waiting time quest's result
        // open, which the show below reads.
        TestGame.Run("wait 1", "call QuestFinishedPopup.OnClickGetReward", "wait 1");
        // The time quest asked for three soldiers and pays 15.
        Assert.Contains("TaskAmount=x3; QuestInfo=Quest solved!; RewardHeadline=Rewards; ResourceAmount=15", TestGame.Run("show"));
    }

    [Fact]
    public void NewsAtStartHelpTipsInSettingsAndLegalLinks()
    {
        // Registering by hand, not through the login helper, stops at the news window that opens
        // after registration.
        TestGame.Boot();
        TestGame.Run("set LoginWindow.ServerChoice LOCAL", "set LoginWindow.NameLabel.text " + TestGame.UniqueName("news"), "set LoginWindow.PasswordLabel pw",
            "call LoginWindow.OnClickRegister");
        TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.news);
        Assert.Contains("Description=Welcome, commander! / Build your base, train an army and conquer the plains.; Title=Welcome; ButtonText=OK", TestGame.Run("show"));
        TestGame.Run("call NewsWindow.OnClickConfirmNews", "wait 1", "call NewsWindow.OnClickCloseNews", "wait 1"); // the next news, the payment one, is closed
        Assert.Equal(MenuController.MenuStates.inGame, MenuController.SP.GetState());
        // Both news items are gone once the first is confirmed and the second closed.
        Assert.Empty(News.SP.GameNews);

        TestGame.Run("call HUDButtonActions.OnClickOpenSettings", "call SettingsWindow.SetCategory 4");
        // Category 4 of the settings is the help list, which starts at tip 1 of 3.
        Assert.Contains("HelpAmount=1 / 3; HelpHeadline=Tip 1; HelpText=Tap a building to open its window.", TestGame.Run("show"));
        TestGame.Run("call SettingsWindow.OnClickSetPreviousHelpEntry");
        // Stepping back from the first tip wraps around to the last one.
        Assert.Contains("HelpAmount=3 / 3; HelpHeadline=Tip 3", TestGame.Run("show"));

        TestGame.Run("call SettingsWindow.OnClickCloseWindow", "call HUDButtonActions.OnClickOpenLegalNotice");
        Assert.Equal(MenuController.MenuStates.legalNotice, MenuController.SP.GetState());
        // Console output is captured so the OpenURL lines the link buttons print can be checked;
        // the old writer is restored before the assertions.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        TestGame.Run("call LegalNotice.OnClickOpenDataProtection", "call LegalNotice.OnClickOpenSupport", "call LegalNotice.OnClickCloseWindow");
        Console.SetOut(console);
        Assert.Contains("[OpenURL] http://www.game.example/privacy", output.ToString());
        Assert.Contains("[OpenURL] http://support.game.example", output.ToString());
        // Closing the legal notice returns to the game.
        Assert.Equal(MenuController.MenuStates.inGame, MenuController.SP.GetState());
    }

    [Fact]
    public void TickOpensTheFullScreenAdWhoseButtonOpensThePaymentWindow()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("ad"));
        // A tick request sent by hand makes the game open the first waiting full-screen ad without
        // waiting for its timer.
        TestGame.Run("call NetworkFunctionsPlayer.TickRequest False");
        TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.advertisment, 5);
        Assert.Contains("window AdvertismentWindow: OpenLink=Buy coins", TestGame.Run("show"));
        TestGame.Run("call AdvertismentWindow.OnButtonClick");
        // The ad's button opens the payment window instead of a link.
        Assert.Equal(MenuController.MenuStates.payment, MenuController.SP.GetState());
        TestGame.Run("call PaymentWindow.OnClickCloseWindow", "call NetworkFunctionsPlayer.TickRequest False", "wait 1");
        Assert.Contains("window AdvertismentWindow: OpenLink=Open", TestGame.Run("show")); // the second ad, at the next tick
        TestGame.Run("call AdvertismentWindow.OnClickCloseAdvertisement", "call NetworkFunctionsPlayer.TickRequest False", "wait 1");
        Assert.Equal(MenuController.MenuStates.inGame, MenuController.SP.GetState()); // each shown once a session
    }

    [Fact]
    public void PaymentNewsShowsTheShopButtonThatOpensThePaymentWindow()
    {
        TestGame.Boot();
        TestGame.Run("set LoginWindow.ServerChoice LOCAL", "set LoginWindow.NameLabel.text " + TestGame.UniqueName("news"), "set LoginWindow.PasswordLabel pw",
            "call LoginWindow.OnClickRegister");
        TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.news);
        // Confirming the first news item moves on to the second, the coin offer with its Shop
        // button.
        TestGame.Run("call NewsWindow.OnClickConfirmNews", "wait 1");
        Assert.Contains("Description=Every coin package comes with bonus coins.; Title=Coin offer; ButtonText=Shop", TestGame.Run("show"));
        TestGame.Run("call NewsWindow.OnClickConfirmNews", "wait 1");
        // The Shop button confirms the news item and opens the payment window.
        Assert.Equal(MenuController.MenuStates.payment, MenuController.SP.GetState());
    }

    [Fact]
    public void TutorialPlaysFromItsFirstStepToTheStoryQuests()
    {
        // The stand-in seeds new players with step 100 (done): a second server from a copy of its data seeds step 1,
        // the first step BeginNextStep knows (0 has no case), with the tutorial's base and army; its fights outlast a
        // fight's time (20 s), as at a player's pace: the tutorial's fights have none.
        TestGame.WithServerData(data => data.Replace("\"tutorialStep\": 100", "\"tutorialStep\": 1").Replace("\"fightSeconds\": 180", "\"fightSeconds\": 20"), () =>
        {
            string name = TestGame.UniqueName("tut");
            LoginTests.RegisterAndOpenBase(name);
            // Logging in at step 1 moves the player to step 2 and starts the first fight by
            // itself.
            TestGame.WaitFor(() => Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 2 && Fight.SP.FightInformation.Active);
            Assert.Contains("tutorial TutorialPopUp: TutorialDescription=Welcome, " + name + "! Raiders have camped next to your base. Let us drive them off.; Button=OK", Commands.Show());
            // The first fight takes place in the home sector of the first tutorial enemy.
            Assert.Equal(Player.SP.CurrentPlayerData.Tutorial.TutorialEnemy1.HomeSector, Sector.SP.CurrentSector.Id);

            // The first fight: the info button leads to the landing strip (-1, then -2 and -3 at once); the catapult breaks the
            // wall, then the rifleman, the machete fighter and the three soldiers land, one a step, and take the headquarters.
            Tutorial(-1, "call TutorialInfo.OnClickChangeStep");
            // Pressing the same button again goes from -1 straight to -3, because -2 passes in the
            // same change.
            Tutorial(-3, "call TutorialInfo.OnClickChangeStep");
            Assert.Contains("TutorialDescription=Tap the landing strip to place your catapult. It breaks through walls.", Commands.Show());
            // Six steps, -4 to -9, each taken after a 4 s pause with a tap on the landing strip
            // tile at 1, 19.
            for (int step = -4; step >= -9; step--) { Tutorial(step, "wait 4", "tap 1 19"); } // at the README's pace
            TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.finishFight, 60);
            Assert.Contains("HeadlineLabel=Victory", Commands.Show());
            // Home(3) leaves the end window, then waits at the base for step 3.
            Home(3);
            Assert.Equal(0, Player.SP.CurrentPlayerData.RealSettler); // the fight's army is spent

            // Home: two pins, the shop's barracks, its training and the free "finish all".
            Tutorial(4, "call TutorialInfo.OnClickChangeStep");
            Tutorial(5, "tap " + Pin());
            Tutorial(6, "tap " + Pin());
            Tutorial(7, "call HUDButtonActions.OnClickOpenShop");
            Tutorial(8, "wait 1", "call ShopItemManager.OnClickSelectBuilding", "call ShopWindow.OnClickConfirmBuyItem");
            // Placing the bought barracks takes the tutorial from step 8 straight to 13.
            Tutorial(13, "call BuildMenuHUD.OnClickBuyItem");
            Assert.Contains("TutorialDescription=Your barracks is ready. Tap it to train soldiers.", Commands.Show());
            // The tap lands on the newest barracks, so its window opens at step 14.
            Tutorial(14, "tap " + Corner(Building.BuildingTypes.barracks));
            for (int i = 0; i < 3; i++)
            {
                // Each order waits for the previous request and then for the production list to
                // empty, so the three soldiers train one after another.
                TestGame.WaitFor(() => !NetworkController.SP.RequestInProgress);
                TestGame.Run("call UnitProduction.OnClickConfirmProduce", "press OK", "wait 4"); // at a player's pace: longer than a soldier's training
                TestGame.WaitFor(() => NetworkFunctionsBarracks.SP.CurrentProductionList.Count == 0);
            }

            // No commands are given here; the helper only closes windows and waits for the step
            // that the third soldier brings.
            Tutorial(15);
            Assert.Equal(3, Player.SP.CurrentPlayerData.RealSettler); // what the free "finish all" asks for
            int coins = Player.SP.CurrentPlayerData.Coins;
            Tutorial(16, "call UnitProduction.OnClickConfirmCompleteAll");
            // Finishing all production during the tutorial leaves the coins unchanged.
            Assert.Equal(coins, Player.SP.CurrentPlayerData.Coins);

            // The second fight, against the other tutorial enemy, with the three soldiers.
            Tutorial(17, "call HUDButtonActions.OnClickOpenPVPEnemyChoice");
            Tutorial(18, "call EnemyChoiceWindow.OnClickStartFight");
            // The second fight takes place in the home sector of the second tutorial enemy.
            Assert.Equal(Player.SP.CurrentPlayerData.Tutorial.TutorialEnemy2.HomeSector, Sector.SP.CurrentSector.Id);
            // The taps must wait until the landing place is visible, or they would land on
            // nothing.
            TestGame.WaitFor(() => Fight.SP.FightInformation.Active && FightingCharacterController.SP.UnitLandingPlace.activeSelf);
            // The three soldiers land on three tiles of the strip, at z 17, 19 and 21.
            TestGame.Run("tap 1 17", "tap 1 19", "tap 1 21");
            TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.finishFight, 60);
            Home(19);

            // A defense from the shop, then the storage's upgrade; the last step's button ends the tutorial.
            Tutorial(20, "call TutorialInfo.OnClickChangeStep");
            Tutorial(21, "call HUDButtonActions.OnClickOpenShop");
            Tutorial(22, "wait 1", "call ShopItemManager.OnClickSelectBuilding", "call ShopWindow.OnClickConfirmBuyItem");
            Tutorial(23, "call BuildMenuHUD.OnClickBuyItem");
            Tutorial(24, "tap " + Corner(Building.BuildingTypes.storage));
            Tutorial(25, "call BuildingOverviewWindow.InitTabUpgrade");
            Tutorial(26, "call UpgradeBuilding.OnClickUpgrade");
            Assert.Contains("TutorialDescription=The upgrade is running. The tutorial is done: the story quests guide you on.; Button=OK", Commands.Show());
            Assert.Empty(Advertisement.SP.GameAdvertisement); // past the first tick (60 s): no ad waits to open over the tutorial
            // The last step's button sets step 100, which ends tutorial mode, as the next
            // assertion checks.
            Tutorial(100, "call TutorialInfo.OnClickChangeStep");
            Assert.False(Player.SP.CurrentPlayerData.Tutorial.IsTutorial);
            TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.questResult); // the story quests: the soldiers trained
            Assert.Contains("QuestDescription=Your army is growing.", Commands.Show());
        });
    }

    /// <summary>
    /// Gives the commands until the tutorial is at the step (again when the game dropped a tap); first closes what a player
    /// closes on the way: an achievement won, a message.
    /// </summary>
    static void Tutorial(int step, params string[] commands)
    {
        // Up to three tries. The step is checked before each try, so nothing is given once it
        // already matches, and a dropped tap gets the same commands again.
        for (int tries = 0; tries < 3 && Player.SP.CurrentPlayerData.Tutorial.TutorialStep != step; tries++)
        {
            // Up to nine interrupting windows are closed per try; the loop stops as soon as
            // neither an achievement nor a popup is open.
            for (int i = 0; i < 9; i++)
            {
                TestGame.WaitFor(() => !NetworkController.SP.RequestInProgress);
                if (MenuController.SP.GetState() == MenuController.MenuStates.achievementReward) { TestGame.Run("call AchievementReward.OnClickCloseWindow", "wait 1"); }
                else if (PopupManager.Instance.ActivePopups.Count > 0) { TestGame.Run("press OK", "wait 1"); }
                else { break; }
            }

            TestGame.Run(commands);
            // The result of RunUntil is not checked; a miss leads to the next try, and after three
            // tries the assertion below fails.
            UnityEngine.EngineHost.RunUntil(() => Player.SP.CurrentPlayerData.Tutorial.TutorialStep == step, 20);
        }

        Assert.Equal(step, Player.SP.CurrentPlayerData.Tutorial.TutorialStep);
    }

    /// <summary>Closes the fight's end window (its result, then home) until the base shows the step.</summary>
    static void Home(int step)
    {
        // The end window can take more than one press (its result, then home), so the button is
        // pressed until the state leaves finishFight.
        while (MenuController.SP.GetState() == MenuController.MenuStates.finishFight) { TestGame.Run("call FightEndWindow.OnClickOpenMap", "wait 1"); }
        // With no commands, Tutorial here only closes windows and waits for the base's step.
        Tutorial(step);
    }

    static string Pin()
    {
        // The first active pin in SectorPins is used; its world x and z become the tap's two
        // numbers, and y is dropped.
        var pin = BuildingController.SP.SectorPins.First(p => p.activeSelf).transform.position;
        return pin.x + " " + pin.z;
    }

    /// <summary>The tap on a building's corner tile.</summary>
    static string Corner(Building.BuildingTypes type)
    {
        // The last building of the type in SectorBuildings is used. For example, position x 4, z 7
        // gives "4.5 7.5", the middle of that tile.
        var building = Building.SP.SectorBuildings.Values.Last(b => b.Type == type);
        return (building.Position.x + 0.5f) + " " + (building.Position.z + 0.5f);
    }
}
