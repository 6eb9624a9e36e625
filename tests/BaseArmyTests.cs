using System.Linq;
using System.Threading;
using Xunit;

/// <summary>The base's obstacles and the unit production of the barracks (notes/jobs.md §2, §4), played from the program's start.</summary>
public class BaseArmyTests
{
    [Fact]
    public void TappedObstacleIsRemovedAfterItsTimer()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("army"));
        var rock = Obstacle.SP.SectorObstacles.Values.First(o => o.Name == "Rock");
        Assert.All(Obstacle.SP.SectorObstacles.Values, o => Assert.True(o.Obstacle)); // the base shows its obstacles
        TestGame.Run("tap " + (rock.Position.x + 0.5f) + " " + (rock.Position.z + 0.5f));
        Assert.Equal(MenuController.MenuStates.removeObstacle, MenuController.SP.GetState());
        Assert.Equal("Remove Rock?", ObstacleRemove.SP.Headline.text);
        TestGame.Run("call ObstacleRemove.OnClickRemoveObstacle");
        TestGame.WaitFor(() => Obstacle.SP.SectorObstacles[rock.Id].State == Obstacle.ObstacleStates.removing);
        var removing = Obstacle.SP.SectorObstacles[rock.Id].Obstacle;
        Assert.True(removing);
        TestGame.WaitFor(() => !removing, 10);
    }

    [Fact]
    public void TrainedUnitJoinsTheArmyWhenItsTimeIsUp()
    {
        string barracks = OpenBarracks();
        Train(1);
        Assert.Equal(390, Storage.SP.StorageResources[GameResources.RessourceTyp.oil].Amount);
        Assert.Equal(497, Player.SP.CurrentPlayerData.Coins); // the soldier's 3 coins
        Assert.Equal(11, Player.SP.CurrentPlayerData.RealSettler);
        Thread.Sleep(3500); // the server's clock: the soldier takes 3 s
        TestGame.WaitFor(() => Soldiers() == 6);
        Assert.Empty(Barracks.SP.GetBarrackInfo(barracks).ProductionUnits);
    }

    [Fact]
    public void SoldierThatFinishedWhileTheBarracksWasClosedCountsForTheQuests()
    {
        string barracks = OpenBarracks();
        Train(1);
        TestGame.Run("call BuildingOverviewWindow.OnClickCloseWindow");
        Thread.Sleep(3500); // no frames: the soldier is done on the server's clock before the client's timer asks
        TestGame.Run("tap 10.5 10.5"); // the barracks again: the soldier has left the queue in the reply to getProductions
        TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.questResult, 5);
        Assert.Contains("TaskAmount=x1; QuestInfo=Quest solved!", TestGame.Run("show")); // the mini quest "train 1 soldier"
        Assert.Empty(Barracks.SP.GetBarrackInfo(barracks).ProductionUnits);
    }

    [Fact]
    public void SoldierThatFinishedInTheBackgroundCountsForTheQuestsAndJoinsTheBarracksCount()
    {
        OpenBarracks();
        Train(1);
        TestGame.Run("call BuildingOverviewWindow.OnClickCloseWindow", "pause 5"); // the soldier leaves the queue in the tick's buildings
        TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.questResult, 5);
        Assert.Contains("TaskAmount=x1; QuestInfo=Quest solved!", TestGame.Run("show"));
        Assert.Equal(5, Soldiers()); // the tick brings no army
        TestGame.Run("call QuestFinishedPopup.OnClickGetReward", "wait 1", "call AdvertismentWindow.OnClickCloseAdvertisement", "tap 10.5 10.5");
        TestGame.WaitFor(() => Soldiers() == 6); // getProductions brings it
        Assert.Contains("UnitCount=x6; UnitName=Soldier", TestGame.Run("wait 1", "show"));
    }

    [Fact]
    public void FinishNowPaysCoinsForTheCurrentUnitOrTheWholeQueue()
    {
        string barracks = OpenBarracks();
        Train(3);
        int coins = Player.SP.CurrentPlayerData.Coins;
        Idle();
        TestGame.Run("call UnitProduction.OnClickConfirmCompleteCurrent", "press OK");
        TestGame.WaitFor(() => Soldiers() == 6);
        Assert.Equal(2, Barracks.SP.GetBarrackInfo(barracks).ProductionUnits.Count);
        Assert.True(Player.SP.CurrentPlayerData.Coins < coins);
        Idle();
        TestGame.Run("call UnitProduction.OnClickConfirmCompleteAll", "press OK");
        TestGame.WaitFor(() => Soldiers() == 8);
        Assert.Empty(Barracks.SP.GetBarrackInfo(barracks).ProductionUnits);
    }

    [Fact]
    public void AbortedUnitLeavesTheQueueAndItsCostsComeBack()
    {
        string barracks = OpenBarracks();
        Train(2);
        Assert.Equal(380, Storage.SP.StorageResources[GameResources.RessourceTyp.oil].Amount);
        Idle();
        TestGame.Run("call UnitProduction.OnClickAbortProduction 1");
        TestGame.WaitFor(() => Barracks.SP.GetBarrackInfo(barracks).ProductionUnits.Count == 1);
        Assert.Equal(390, Storage.SP.StorageResources[GameResources.RessourceTyp.oil].Amount);
        Assert.Equal(497, Player.SP.CurrentPlayerData.Coins);
        Assert.Equal(11, Player.SP.CurrentPlayerData.RealSettler);
        Assert.Equal(5, Soldiers());
    }

    [Fact]
    public void UnitPaidWithCoinsTakesThePriceTheWindowShows()
    {
        OpenBarracks();
        TestGame.Run("call NetworkFunctionsShop.ExchangeResourcesRequest 1 395"); // 5 oil left, a soldier needs 10
        TestGame.WaitFor(() => Storage.SP.StorageResources[GameResources.RessourceTyp.oil].Amount == 5);
        TestGame.Run("call UnitProduction.OnClickConfirmProduce", "press OK");
        Assert.Equal(MenuController.MenuStates.buyResource, MenuController.SP.GetState());
        Assert.Equal("7", BuyResourcePopUp.SP.BuyNow.text);
        TestGame.Run("call BuyResourcePopUp.OnClickOpenResourceShop");
        TestGame.WaitFor(() => Barracks.SP.UnitProductions.Values.Sum(b => b.ProductionUnits.Count(p => p.Ident.Length > 0)) == 1);
        Assert.Equal(490, Player.SP.CurrentPlayerData.Coins); // the soldier's 3 coins and the 7 shown for the oil
        Assert.Equal(5, Storage.SP.StorageResources[GameResources.RessourceTyp.oil].Amount);
    }

    [Fact]
    public void UnitOfTheUpgradedBarracksTrainsBelowItsProductionLevel()
    {
        // the machete fighter needs barracks level 2 (and player level 2, which the window does not check)
        string barracks = OpenBarracks();
        TestGame.Run("call BuildingOverviewWindow.InitTabUpgrade", "wait 1", "call UpgradeBuilding.OnClickUpgrade", "wait 1", "call BuildingOverviewWindow.OnClickCloseWindow", "tap 10.5 10.5", "wait 1", "press OK");
        TestGame.WaitFor(() => Building.SP.SectorBuildings[barracks].Level == 2 && Building.SP.SectorBuildings[barracks].State == Building.BuildingStates.Normal);
        TestGame.Run("call BuildingOverviewWindow.OnClickCloseWindow", "tap 10.5 10.5", "wait 1");
        Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<UnitsChildren>(false)).First(u => u.GetUnitType() == 12).OnClickSelectUnit();
        TestGame.Run("wait 2", "call UnitProduction.OnClickConfirmProduce", "press OK");
        TestGame.WaitFor(() => Barracks.SP.GetBarrackInfo(barracks).ProductionUnits.Any(p => p.UnitID == 12 && p.Ident.Length > 0));
        Assert.Equal(1, Player.SP.CurrentPlayerData.PlayerLevel.Level);
    }

    [Fact]
    public void SwitchingUnitsShowsTheChosenUnitsCosts()
    {
        OpenBarracks();
        Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<UnitsChildren>(false)).First(u => u.GetUnitType() == 2).OnClickSelectUnit();
        TestGame.WaitFor(() => UnitProduction.SP.UnitTime.text.Contains("05s"), 5); // the rifleman takes 5 s
        Assert.Contains("ResourceAmount=4; ResourceAmount=15; ResourceAmount=5", TestGame.Run("show")); // coins, oil and minerals
        Assert.Equal(MenuController.MenuStates.buildingOverview, MenuController.SP.GetState());
    }

    [Fact]
    public void SwitchingToAUnitWithOneCostMoreShowsItAndSwitchingBackHidesIt()
    {
        // a second server whose rifleman also costs 2 fuel: one cost more than the soldier the window shows first
        TestGame.WithServerData(data => data.Replace("\"coins\": 4, \"res\": {\"1\": 15, \"2\": 5}", "\"coins\": 4, \"res\": {\"1\": 15, \"2\": 5, \"8\": 2}"), () =>
        {
            OpenBarracks();
            Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<UnitsChildren>(false)).First(u => u.GetUnitType() == 2).OnClickSelectUnit();
            TestGame.WaitFor(() => UnitProduction.SP.UnitTime.text.Contains("05s"), 5);
            Assert.Contains("ResourceAmount=4; ResourceAmount=15; ResourceAmount=5; ResourceAmount=2", TestGame.Run("show"));
            Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<UnitsChildren>(false)).First(u => u.GetUnitType() == 1).OnClickSelectUnit();
            TestGame.WaitFor(() => UnitProduction.SP.UnitTime.text.Contains("03s"), 5);
            Assert.Matches("ResourceAmount=3; ResourceAmount=10; ResourceAmount=5(?!; ResourceAmount)", TestGame.Run("wait 1", "show")); // no fuel row left
        });
    }

    /// <summary>Registers, taps the barracks and waits until the window has chosen a unit; returns the barracks' id.</summary>
    static string OpenBarracks()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("army"));
        var barracks = Building.SP.SectorBuildings.Values.First(b => b.Type == Building.BuildingTypes.barracks);
        TestGame.Run("tap " + (barracks.Position.x + 0.5f) + " " + (barracks.Position.z + 0.5f));
        Assert.Equal(MenuController.MenuStates.buildingOverview, MenuController.SP.GetState());
        TestGame.WaitFor(() => !string.IsNullOrEmpty(UnitProduction.SP.UnitTime.text)); // a unit is chosen
        return barracks.ID;
    }

    /// <summary>Trains soldiers (the unit the window selects first) in the open barracks until the server has queued them.</summary>
    static void Train(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Idle();
            TestGame.Run("call UnitProduction.OnClickConfirmProduce", "press OK");
            TestGame.WaitFor(() => NetworkFunctionsBarracks.SP.CurrentProductionList.Count == 0);
        }

        TestGame.WaitFor(() => Barracks.SP.UnitProductions.Values.Sum(b => b.ProductionUnits.Count(p => p.Ident.Length > 0)) == count);
    }

    /// <summary>
    /// Waits for a moment without a request: the window drops a click while one runs, and the engine's frames run ahead of the
    /// server's clock, so a unit's timer may end early and check with the server again and again until it is done there.
    /// </summary>
    static void Idle()
    {
        TestGame.WaitFor(() => !NetworkController.SP.RequestInProgress);
    }

    static int Soldiers()
    {
        return FightingUnits.SP.FightingUnitsInformation[1].Number;
    }
}
