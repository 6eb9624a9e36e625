/*
 * Drives the game's base building through its own input commands and checks the client state that
 * results. Each test registers a fresh player under a unique name, taps, drags and calls UI
 * handlers through TestGame.Run, and waits with TestGame.WaitFor until replies have reached
 * singletons such as Building.SP, Storage.SP and Player.SP. Expected numbers rest on the new
 * player's starting base: five buildings, 400 oil, 400 minerals and two workers. Upgrade taps a
 * building by its tile and clicks upgrade, and Get reads a building's data by id from the live
 * dictionary, so a value read later reflects any reply received since.
 */
using System.Linq;
using Xunit;

/// <summary>Base building, resources and storage (notes/jobs.md §2, §3), played from the program's start.</summary>
public class BuildingTests
{
    [Fact]
    public void BoughtBuildingStandsWherePlacedAndIsReadyWhenItsTimeIsUp()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("bld"));
        // The waits give the shop a frame to build its item list before the scenes are searched
        // for it.
        TestGame.Run("call HUDButtonActions.OnClickOpenShop", "wait 1", "call ShopWindow.SetShopCategory 0 1", "wait 1");
        // Searches every loaded scene root for active ShopItemManager components; Where(r => r)
        // skips roots Unity has already destroyed, since a destroyed object compares as false.
        Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<ShopItemManager>(false)).First(m => m.GetId() == 5).OnClickSelectBuilding();
        TestGame.Run("wait 1", "call ShopWindow.OnClickConfirmBuyItem");
        Assert.Equal(PlaceMode.purchase, BuildingController.SP.GetPlaceMode());
        // The bought building exists only as this selected ghost until
        // BuildMenuHUD.OnClickBuyItem, after which SectorBuildings grows from 5 to 6.
        var ghost = BuildingController.SP.SelectedBuildings[0].Building;
        // Vector4 is a struct, so auto keeps the spot the ghost was given even after the drag
        // moves it.
        var auto = ghost.Data.Position;
        // Coordinates add 0.5 to aim at the middle of a tile; the ghost is dragged from its own
        // centre to tile (30, 30).
        TestGame.Run("drag " + (auto.x + 0.5f) + " " + (auto.z + 0.5f) + " 30.5 30.5");
        var placed = ghost.Data.Position;
        Assert.NotEqual(auto, placed);
        TestGame.Run("call BuildMenuHUD.OnClickBuyItem");
        TestGame.WaitFor(() => Building.SP.SectorBuildings.Count == 6);
        var mine = Building.SP.SectorBuildings.Values.Last();
        // One array of three strings reports all three values at once on failure; state Building
        // means construction is still running.
        Assert.Equal(new[] { "Mineral Mine", placed.ToString(), "Building" }, new[] { mine.Name, mine.Position.ToString(), mine.State.ToString() });
        // The mine's price comes off the starting 400 oil, leaving 350.
        Assert.Equal(350, Storage.SP.StorageResources[GameResources.RessourceTyp.oil].Amount);
        // One of the two workers stays busy while construction runs and is counted free again once
        // the mine is Normal.
        Assert.Contains("Workers=1 / 2", TestGame.Run("show"));
        TestGame.WaitFor(() => Building.SP.SectorBuildings[mine.ID].State == Building.BuildingStates.Normal, 10); // construction takes 5 s
        Assert.Contains("Workers=2 / 2", TestGame.Run("show"));
    }

    [Fact]
    public void DeleteRemovesTheBoughtBuildingsGhostButPutsBackAMovedOne()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("bld"));
        TestGame.Run("call HUDButtonActions.OnClickOpenShop", "wait 1", "call ShopWindow.SetShopCategory 0 1", "wait 1");
        Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<ShopItemManager>(false)).First(m => m.GetId() == 5).OnClickSelectBuilding();
        TestGame.Run("wait 1", "call ShopWindow.OnClickConfirmBuyItem");
        var ghost = BuildingController.SP.SelectedBuildings[0].Building;
        // The short wait lets Unity finish destroying the ghost, after which it compares as false.
        TestGame.Run("call BuildMenuHUD.OnClickDeleteItem", "wait 0.1");
        Assert.False(ghost);
        Assert.Equal(PlaceMode.none, BuildingController.SP.GetPlaceMode());

        // the pump, moved from its window and deleted, goes back to its place
        var pump = Get(Building.SP.SectorBuildings.Values.First(b => b.Name == "Oil Pump").ID).Building;
        // Deleting from the move menu of an owned building only cancels the move: the object
        // stays, its position returns to (10, 26) and the count stays 5.
        TestGame.Run("tap 10.5 26.5", "call BuildingOverviewWindow.MoveObject", "drag 10.5 26.5 5.5 33.5", "call BuildMenuHUD.OnClickDeleteItem", "wait 0.1");
        Assert.True(pump);
        Assert.Equal(new UnityEngine.Vector4(10, 0, 26, 0), pump.GetComponent<AbstractBuilding>().Data.Position);
        Assert.Equal(5, Building.SP.SectorBuildings.Count);
    }

    [Fact]
    public void UpgradeTakesResourcesAndAWorkerAndFinishesForCoins()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("bld"));
        // The barracks at (10, 10) costs 200 oil and 100 minerals, taking both stocks down from
        // 400 to 200 and 300.
        var barracks = Upgrade(10, 10);
        TestGame.WaitFor(() => Get(barracks).State == Building.BuildingStates.Upgrading);
        Assert.Equal(200, Storage.SP.StorageResources[GameResources.RessourceTyp.oil].Amount);
        Assert.Equal(300, Storage.SP.StorageResources[GameResources.RessourceTyp.mineral].Amount);
        // The storage at (26, 10) takes the second worker, so none are free afterwards.
        var storage = Upgrade(26, 10);
        TestGame.WaitFor(() => Get(storage).State == Building.BuildingStates.Upgrading);
        Assert.Contains("Workers=0 / 2", TestGame.Run("show"));

        // no worker left: the popup offers to finish the job that ends first
        Upgrade(14, 26);
        TestGame.Run("press OK");
        TestGame.WaitFor(() => Get(barracks).Level == 2 && Get(barracks).State == Building.BuildingStates.Normal);
        // Coins are read after that finish so the storage's later coin finish can be measured
        // against them.
        int coins = Player.SP.CurrentPlayerData.Coins;
        Assert.True(coins < 485);

        // 100 oil left, the mine asks 120: the window to buy the shortfall opens, nothing is sent
        Upgrade(14, 26);
        Assert.Equal(MenuController.MenuStates.buyResource, MenuController.SP.GetState());
        // The last request is still a getInfo, which is how the test tells that no upgrade request
        // went out.
        Assert.Contains("action=getInfo", NetworkController.SP.LastRequest);

        // tapping the upgrading storage finishes it for coins
        TestGame.Run("call BuyResourcePopUp.OnClickCloseWindow", "call BuildingOverviewWindow.OnClickCloseWindow", "tap 26.5 10.5", "wait 1", "press OK");
        TestGame.WaitFor(() => Get(storage).Level == 2);
        Assert.True(Player.SP.CurrentPlayerData.Coins < coins);
    }

    [Fact]
    public void UpgradePreviewAddsWhatTheNextLevelGains()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("bld"));
        TestGame.Run("tap 12.5 12.5", "call BuildingOverviewWindow.InitTabUpgrade", "wait 1"); // the far corner of the barracks' 3 x 3 tiles
        Assert.Contains("Value=5 ([00FF00]+3[-]); Description=Queue", TestGame.Run("show")); // the barracks' queue grows from 5 to 8
        TestGame.Run("call BuildingOverviewWindow.OnClickCloseWindow", "tap 26.5 10.5", "call BuildingOverviewWindow.InitTabUpgrade", "wait 1");
        Assert.Contains("Value=2,000 ([00FF00]+1,000[-]); Description=Storage", TestGame.Run("show")); // the storage's next level raises the whole storage to 3,000
    }

    [Fact]
    public void CollectingTheResourceBuildingMovesItsStockIntoTheStorage()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("bld"));
        // Three seconds of production give the pump a few oil, so any storage amount above 400
        // proves the collect arrived.
        TestGame.Run("wait 3", "tap 10.5 26.5"); // the pump makes one oil a second
        Assert.Equal(MenuController.MenuStates.buildingOverview, MenuController.SP.GetState());
        TestGame.Run("call ResourceProduction.OnClickClearStorage");
        TestGame.WaitFor(() => Storage.SP.StorageResources[GameResources.RessourceTyp.oil].Amount > 400);
        // The pump's own stock is back to 0 once it has been moved into the storage.
        Assert.Equal(0, Resource.SP.RessourceProductions[Building.SP.SectorBuildings.Values.First(b => b.Name == "Oil Pump").ID].CurrentAmountStorage);
    }

    [Fact]
    public void TappingTheResourcePinCollectsThePumpsOil()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("bld"));
        // the pin shows at 42 % of the pump's storage (84 s of production) or, sooner, when the server's building data at login says it holds oil
        TestGame.Run("wait 3");
        // The restart keeps saved preferences, so the login window can log the same player in
        // again.
        TestGame.Boot(clearPrefs: false);
        TestGame.Run("set LoginWindow.ServerChoice LOCAL", "call LoginWindow.OnClickLogin");
        // BuildingController.SP is checked for null first because the base scene is rebuilt after
        // the restart.
        TestGame.WaitFor(() => BuildingController.SP != null && BuildingController.SP.SectorPins.Count > 0 && MenuController.SP.GetState() == MenuController.MenuStates.inGame);
        var pin = BuildingController.SP.SectorPins[0];
        int oil = Storage.SP.StorageResources[GameResources.RessourceTyp.oil].Amount;
        // The tap uses the pin's world position directly, without the half-tile offset used for
        // buildings.
        TestGame.Run("tap " + pin.transform.position.x + " " + pin.transform.position.z);
        // !pin uses Unity's destroyed-object check, so the wait ends only after the pin has been
        // removed as well.
        TestGame.WaitFor(() => Storage.SP.StorageResources[GameResources.RessourceTyp.oil].Amount > oil && !pin); // the end animation's events collect, then remove the pin
        Assert.Contains("action=clearStorage", NetworkController.SP.LastRequest);
    }

    [Fact]
    public void BuildingMovedInEditModeKeepsItsNewPlace()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("bld"));
        var pump = Building.SP.SectorBuildings.Values.First(b => b.Name == "Oil Pump").ID;
        // The show text confirms the tap in edit mode selected the pump.
        TestGame.Run("call HUDButtonActions.OnClickStartPlaceMode", "wait 1", "tap 10.5 26.5");
        Assert.Contains("BuildingName=Oil Pump", TestGame.Run("show"));
        TestGame.Run("drag 10.5 26.5 5.5 33.5");
        // The component's position right after the drag is the spot the sector's data must hold
        // once the move is saved.
        var dropped = Get(pump).Building.GetComponent<AbstractBuilding>().Data.Position;
        TestGame.Run("call BuildMenuHUD.OnClickPlaceItem", "call HUDButtonActions.OnClickFinishPlaceMode");
        // Waits until the move request is the last one sent and no request is running before the
        // data is compared.
        TestGame.WaitFor(() => !NetworkController.SP.RequestInProgress && NetworkController.SP.LastRequest.Contains("action=move"));
        Assert.NotEqual(new UnityEngine.Vector4(10, 0, 26, 0), dropped);
        Assert.Equal(dropped, Get(pump).Position);
        Assert.Equal(PlaceMode.none, BuildingController.SP.GetPlaceMode());
    }

    [Fact]
    public void WallsBuildInAChainAndUpgradeTogether()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("bld"));
        TestGame.Run("call HUDButtonActions.OnClickOpenShop", "wait 1", "call ShopWindow.SetShopCategory 0 3", "wait 1");
        Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<ShopItemManager>(false)).First(m => m.GetId() == 10).OnClickSelectBuilding();
        // Each OnClickBuyItem buys one wall and puts the next ghost beside it, so two buys leave
        // two walls standing.
        TestGame.Run("wait 1", "call ShopWindow.OnClickConfirmBuyItem", "call BuildMenuHUD.OnClickBuyItem", "wait 1", "call BuildMenuHUD.OnClickBuyItem", "wait 1");
        Assert.Contains("BuildingName=Wall (2/50)", TestGame.Run("show")); // the third wall waits beside the second
        Assert.Equal(7, Shop.SP.NextWallPrice); // what its 10 minerals cost in coins when they run short
        TestGame.Run("call BuildMenuHUD.OnClickCloseMenu", "wait 1");
        // The asserts below expect the second wall one tile further in x on the same z.
        var walls = Building.SP.SectorBuildings.Values.Where(b => b.Type == Building.BuildingTypes.wall).ToList();
        Assert.Equal(new[] { walls[0].Position.x + 1, walls[0].Position.z }, new[] { walls[1].Position.x, walls[1].Position.z });
        TestGame.Run("tap " + (walls[1].Position.x + 0.5f) + " " + (walls[1].Position.z + 0.5f), "wait 1", "call UpgradeBuilding.OnClickUpgradeAllWalls", "wait 1");
        Assert.Contains("Info=Upgrade 2 walls?", TestGame.Run("show"));
        TestGame.Run("call UpdateWallsHUD.OnClickUpgradeWalls");
        TestGame.WaitFor(() => walls.All(w => Get(w.ID).Level == 2));
        // From the starting 400 minerals the two walls took 20 and the upgrade of both took 60.
        Assert.Equal(400 - 20 - 60, Storage.SP.StorageResources[GameResources.RessourceTyp.mineral].Amount);
    }

    [Fact]
    public void AShareOfTheOilIsTradedForExperienceAndTheStorageListsEachResourceOnce()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("trd"));
        // A bar value of 0.25 selects a quarter of the 400 stored oil, the 100 the trade text
        // shows.
        TestGame.Run("tap 26.5 10.5", "wait 1", "call StorageResourceChildren#9.OnClickOpenResourceTrade", "wait 1", "set ResourceTrade.TradeBar.UIProgressBar.value 0.25");
        Assert.Contains("ResourceStorageAmount=In storage: 400; TradeHeadline=Trade Oil; TradeInfo=Trade 100 Oil for 10 XP.", TestGame.Run("show"));
        TestGame.Run("call ResourceTrade.OnClickTrade");
        TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.buildingOverview);
        // The trade takes 100 oil and gives 10 XP.
        Assert.Equal(300, Storage.SP.StorageResources[GameResources.RessourceTyp.oil].Amount);
        Assert.Equal(10, Player.SP.CurrentPlayerData.PlayerLevel.Xp);
        // Twelve ResourceAmount fields after the trade show that the storage rows were not added a
        // second time.
        Assert.Equal(12, System.Text.RegularExpressions.Regex.Matches(TestGame.Run("wait 1", "show"), "ResourceAmount=").Count);
    }

    [Fact]
    public void DeletedRowOfWallsStaysGoneAfterANewLogin()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("bld"));
        TestGame.Run("call HUDButtonActions.OnClickOpenShop", "wait 1", "call ShopWindow.SetShopCategory 0 3", "wait 1");
        Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<ShopItemManager>(false)).First(m => m.GetId() == 10).OnClickSelectBuilding();
        TestGame.Run("wait 1", "call ShopWindow.OnClickConfirmBuyItem", "call BuildMenuHUD.OnClickBuyItem", "wait 1", "call BuildMenuHUD.OnClickBuyItem", "wait 1", "call BuildMenuHUD.OnClickCloseMenu", "wait 1");
        var wall = Building.SP.SectorBuildings.Values.First(b => b.Type == Building.BuildingTypes.wall);
        TestGame.Run("tap " + (wall.Position.x + 0.5f) + " " + (wall.Position.z + 0.5f), "wait 1", "call BuildingOverviewWindow.DeleteWallRowObjects", "call UpdateWallsHUD.OnClickUpgradeWalls");
        // The walls are gone from SectorBuildings straight after the calls, before any reply is
        // awaited.
        Assert.DoesNotContain(Building.SP.SectorBuildings.Values, b => b.Type == Building.BuildingTypes.wall);
        // Waiting for every outstanding request makes sure the deletes reached the server before
        // the restart.
        TestGame.WaitFor(() => !NetworkController.SP.OutstandingRequests());
        TestGame.Boot(clearPrefs: false);
        TestGame.Run("set LoginWindow.ServerChoice LOCAL", "call LoginWindow.OnClickLogin");
        // A disabled loader marks the end of loading, so the buildings checked next come from the
        // server's data.
        TestGame.WaitFor(() => BuildingController.SP != null && Loader.SP != null && !Loader.SP.enabled);
        Assert.DoesNotContain(Building.SP.SectorBuildings.Values, b => b.Type == Building.BuildingTypes.wall);
    }

    [Fact]
    public void BoostedWareProductionEndsSooner()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("bld"));
        // The first item of the chosen category is bought; it turns out to be the Fuel Refinery
        // looked up by name below.
        TestGame.Run("call HUDButtonActions.OnClickOpenShop", "wait 1", "call ShopWindow.SetShopCategory 0 2", "wait 1", "call ShopItemManager.OnClickSelectBuilding", "wait 1",
            "call ShopWindow.OnClickConfirmBuyItem", "call BuildMenuHUD.OnClickBuyItem");
        TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.achievementReward, 10); // built after 5 s: the first building bought earns an achievement
        var refinery = Building.SP.SectorBuildings.Values.First(b => b.Name == "Fuel Refinery");
        TestGame.Run("call AchievementReward.OnClickCloseWindow", "wait 1", "tap " + (refinery.Position.x + 0.5f) + " " + (refinery.Position.z + 0.5f), "call BuildingOverviewWindow.InitTabAction", "wait 1",
            "set ProductionTab.ProductBar.value 0.04", "call ProductionTab.OnDragChanceProductionParameters", "call ProductionTab.OnClickStartProduction", "wait 1");
        Assert.Contains("ProduceAmount=x2", TestGame.Run("show")); // two units of 5 s each
        TestGame.Run("call ProductionTab.OnClickBuyBooster", "press OK", "wait 1");
        // Two units take 10 s without a booster; after it the end time lies at most 5 s ahead.
        Assert.InRange(Production.SP.WareProductions[refinery.ID].EndTime - Assets.TimerController.GetTimestamp(), 0, 5);
        // The 6 s limit would run out before a 10 s job, so reaching 2 in the storage proves the
        // boost.
        TestGame.WaitFor(() => Production.SP.WareProductions[refinery.ID].CurrentAmountStorage == 2, 6);
    }

    /// <summary>Taps the building at that tile and clicks upgrade on the window's upgrade tab; returns the building's id.</summary>
    static string Upgrade(int x, int y)
    {
        // The building is found by its stored tile; First throws if nothing stands at exactly that
        // x and z.
        string id = Building.SP.SectorBuildings.Values.First(b => b.Position.x == x && b.Position.z == y).ID;
        // The tap aims at the tile's centre; the waits give the upgrade tab and the click a frame
        // each.
        TestGame.Run("tap " + (x + 0.5f) + " " + (y + 0.5f), "call BuildingOverviewWindow.InitTabUpgrade", "wait 1", "call UpgradeBuilding.OnClickUpgrade", "wait 1");
        return id;
    }

    static Building.BuildingData Get(string id)
    {
        // The indexer throws for an unknown or removed id, so callers use it only for buildings
        // that still exist.
        return Building.SP.SectorBuildings[id];
    }
}
