using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

/// <summary>Quests, achievements, news, help and the tutorial (notes/jobs.md §8, §9, §14), played from the program's start.</summary>
public class QuestTests
{
    [Fact]
    public void StoryQuestLinkLeadsToTheShopAndTheHouseBuiltCompletesQuestAndAchievement()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("sq"));
        TestGame.Run("call HUDButtonActions.OnClickOpenStoryQuests", "wait 1");
        Assert.Contains("Buy 1 House. ([FF0000]0 / 1[-])", TestGame.Run("show"));
        TestGame.Run("call StoryQuestTask.OnClickOpenQuestLink", "wait 1");
        Assert.Equal(MenuController.MenuStates.shop, MenuController.SP.GetState());
        TestGame.Run("call ShopWindow.OnClickConfirmBuyItem", "call BuildMenuHUD.OnClickBuyItem");
        TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.achievementReward, 15);
        Assert.Contains("AchievementInfo=1 buildings bought; AchievementName=Builder rank I; AchievementRewardAmount=5", TestGame.Run("show"));
        Assert.Equal("House", Building.SP.SectorBuildings.Values.Last().Name);

        // Closing the achievement collects its 5 coins; the story quest's popup follows with its 20.
        TestGame.Run("call AchievementReward.OnClickCloseWindow", "wait 1");
        Assert.Equal(MenuController.MenuStates.questResult, MenuController.SP.GetState());
        Assert.Contains("QuestInfo=Quest solved!; QuestDescription=Your settlers have a roof now.", TestGame.Run("show"));
        Assert.Equal(505, Player.SP.CurrentPlayerData.Coins);
        TestGame.Run("call QuestFinishedPopup.OnClickGetReward", "wait 1");
        Assert.Equal(525, Player.SP.CurrentPlayerData.Coins);
        Assert.Equal(MenuController.MenuStates.inGame, MenuController.SP.GetState());
        TestGame.Run("call HUDButtonActions.OnClickOpenStoryQuests", "wait 1");
        Assert.DoesNotContain("First steps", TestGame.Run("show"));
        TestGame.Run("call StoryQuestWindow.SetCategory 1");
        Assert.Contains("Title=First steps", TestGame.Run("show"));
        TestGame.Run("call StoryQuestWindow.OnClickCloseWindow", "call HUDButtonActions.OnClickOpenRankingList", "wait 1", "call RankingWindow.SetCategory 0", "wait 1");
        Assert.Contains("AchievementDescription=1 / 5 buildings bought; AchievementName=Builder rank II; RewardAmount=10", TestGame.Run("show"));
    }

    [Fact]
    public void ALaterStoryQuestOfTheListShowsItsDetails()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("sq"));
        TestGame.Run("call HUDButtonActions.OnClickOpenStoryQuests", "wait 1", "call StoryQuestItem#2.OnClickSetDetails", "wait 1");
        Assert.Contains("Description=Train 3 Soldier. ([FF0000]0 / 3[-]); Title=Train an army", TestGame.Run("show"));
    }

    [Fact]
    public void MiniAndTimeQuestsSkipForCoinsAndPayTheirRewards()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("mq"));
        TestGame.Run("call HUDButtonActions.OnClickOpenMiniQuests", "wait 1");
        Assert.Contains("ProgressValue=0 / 1; ResourceAmount=10; TaskAmount=x1; TaskDescription=Train Soldier.", TestGame.Run("show"));
        TestGame.Run("call MiniQuestWindow.OnClickSkipQuest", "wait 1");
        Assert.Contains("QuestInfo=Quest solved!", TestGame.Run("show"));
        Assert.Equal(490, Player.SP.CurrentPlayerData.Coins);
        TestGame.Run("call QuestFinishedPopup.OnClickGetReward", "wait 1", "call HUDButtonActions.OnClickOpenMiniQuests", "wait 1");
        Assert.Equal(500, Player.SP.CurrentPlayerData.Coins);
        Assert.Contains("SkipCooldownCost=1", TestGame.Run("show"));
        TestGame.Run("call MiniQuestWindow.OnClickSkipCooldown", "wait 1");
        Assert.Contains("ProgressValue=0 / 30", TestGame.Run("show"));
        Assert.Equal(499, Player.SP.CurrentPlayerData.Coins);

        TestGame.Run("call MiniQuestWindow.OnClickCloseWindow", "call HUDButtonActions.OnClickOpenTimeQuests", "wait 1");
        Assert.Contains("QuestTime=Time left", TestGame.Run("show"));
        TestGame.Run("call TimeQuestWindow.OnClickStartQuest", "wait 1");
        Assert.Matches(@"TaskDescription=Train 3 Soldier in (5m : 0\d|4m : 5\d)s\.", TestGame.Run("show"));
        TestGame.Run("call TimeQuestWindow.OnClickSkipQuest", "call SkipQuestPopup.OnClickSkipQuest", "wait 1");
        Assert.Contains("QuestInfo=Quest solved!", TestGame.Run("show"));
        Assert.Equal(484, Player.SP.CurrentPlayerData.Coins);
        TestGame.Run("call QuestFinishedPopup.OnClickGetReward", "wait 1");
        Assert.Equal(499, Player.SP.CurrentPlayerData.Coins);
        Assert.True(TimeQuests.SP.TimeQuest.Cooldown > 0);
    }

    [Fact]
    public void TimeQuestThatRunsOutIsShownFailedAndItsClaimEndsIt()
    {
        // a second server from a copy of the data whose first time quest lasts 3 s
        TestGame.Boot();
        string data = Path.Combine(Path.GetTempPath(), "timequest-data-" + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(data, File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(GameServerHost).Assembly.Location), "data.json")).Replace("\"amount\": 3, \"duration\": 300", "\"amount\": 3, \"duration\": 3"));
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var server = GameServerHost.Start(port, data);
        string shared = Environment.GetEnvironmentVariable("GAME_SERVER");
        Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
        try
        {
            LoginTests.RegisterAndOpenBase(TestGame.UniqueName("tq"));
            TestGame.Run("call HUDButtonActions.OnClickOpenTimeQuests", "wait 1", "call TimeQuestWindow.OnClickStartQuest");
            TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.questResult, 10);
            Assert.Contains("QuestInfo=Quest failed.", TestGame.Run("show"));
            TestGame.Run("call QuestFinishedPopup.OnClickGetReward", "wait 1");
            Assert.True(TimeQuests.SP.TimeQuest.Cooldown > 0); // ended without a reward: the next quest waits for its cooldown
            Assert.Equal(500, Player.SP.CurrentPlayerData.Coins);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER", shared);
            server.Stop();
        }
    }

    [Fact]
    public void NewsAtStartHelpTipsInSettingsAndLegalLinks()
    {
        TestGame.Boot();
        TestGame.Run("set LoginWindow.ServerChoice LOCAL", "set LoginWindow.NameLabel.text " + TestGame.UniqueName("news"), "set LoginWindow.PasswordLabel pw",
            "call LoginWindow.OnClickRegister");
        TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.news);
        Assert.Contains("Description=Welcome, commander! / Build your base, train an army and conquer the plains.; Title=Welcome; ButtonText=OK", TestGame.Run("show"));
        TestGame.Run("call NewsWindow.OnClickConfirmNews", "wait 1", "call NewsWindow.OnClickCloseNews", "wait 1"); // the next news, the payment one, is closed
        Assert.Equal(MenuController.MenuStates.inGame, MenuController.SP.GetState());
        Assert.Empty(News.SP.GameNews);

        TestGame.Run("call HUDButtonActions.OnClickOpenSettings", "call SettingsWindow.SetCategory 4");
        Assert.Contains("HelpAmount=1 / 3; HelpHeadline=Tip 1; HelpText=Tap a building to open its window.", TestGame.Run("show"));
        TestGame.Run("call SettingsWindow.OnClickSetPreviousHelpEntry");
        Assert.Contains("HelpAmount=3 / 3; HelpHeadline=Tip 3", TestGame.Run("show"));

        TestGame.Run("call SettingsWindow.OnClickCloseWindow", "call HUDButtonActions.OnClickOpenLegalNotice");
        Assert.Equal(MenuController.MenuStates.legalNotice, MenuController.SP.GetState());
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        TestGame.Run("call LegalNotice.OnClickOpenDataProtection", "call LegalNotice.OnClickOpenSupport", "call LegalNotice.OnClickCloseWindow");
        Console.SetOut(console);
        Assert.Contains("[OpenURL] http://www.game.example/privacy", output.ToString());
        Assert.Contains("[OpenURL] http://support.game.example", output.ToString());
        Assert.Equal(MenuController.MenuStates.inGame, MenuController.SP.GetState());
    }

    [Fact]
    public void TickOpensTheFullScreenAdWhoseButtonOpensThePaymentWindow()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("ad"));
        TestGame.Run("call NetworkFunctionsPlayer.TickRequest False");
        TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.advertisment, 5);
        Assert.Contains("window AdvertismentWindow: OpenLink=Buy coins", TestGame.Run("show"));
        TestGame.Run("call AdvertismentWindow.OnButtonClick");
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
        TestGame.Run("call NewsWindow.OnClickConfirmNews", "wait 1");
        Assert.Contains("Description=Every coin package comes with bonus coins.; Title=Coin offer; ButtonText=Shop", TestGame.Run("show"));
        TestGame.Run("call NewsWindow.OnClickConfirmNews", "wait 1");
        Assert.Equal(MenuController.MenuStates.payment, MenuController.SP.GetState());
    }

    [Fact]
    public void TutorialStartsAtItsFirstStep()
    {
        // The stand-in seeds new players with step 100 (done): a second server from a copy of its data seeds step 1,
        // the first step BeginNextStep knows (0 has no case).
        TestGame.Boot();
        string data = Path.Combine(Path.GetTempPath(), "tutorial-data-" + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(data, File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(GameServerHost).Assembly.Location), "data.json")).Replace("\"tutorialStep\": 100", "\"tutorialStep\": 1"));
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var server = GameServerHost.Start(port, data);
        string shared = Environment.GetEnvironmentVariable("GAME_SERVER");
        Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
        try
        {
            string name = TestGame.UniqueName("tut");
            LoginTests.RegisterAndOpenBase(name);
            TestGame.WaitFor(() => Player.SP.CurrentPlayerData.Tutorial.TutorialStep == 2 && Fight.SP.FightInformation.Active);
            Assert.Equal("Welcome, " + name + "! Let us defend the base.", TutorialInfo.SP.TutorialDescription.text);
            Assert.True(TutorialInfo.SP.Button.activeSelf);
            Assert.Equal(Player.SP.CurrentPlayerData.Tutorial.TutorialEnemy1.HomeSector, Sector.SP.CurrentSector.Id);

            // The info button leads into the fight's own sub-steps (-1, then -2 and -3 at once).
            TestGame.Run("call TutorialInfo.OnClickChangeStep");
            Assert.Equal("Place your units to attack.", TutorialInfo.SP.TutorialDescription.text);
            Assert.True(MenuController.SP.TutorialPopUps[0].gameObject.activeSelf);
            TestGame.Run("call TutorialInfo.OnClickChangeStep");
            Assert.Equal(-3, Player.SP.CurrentPlayerData.Tutorial.TutorialStep);
            Assert.False(TutorialInfo.SP.Button.activeSelf);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER", shared);
            server.Stop();
        }
    }
}
