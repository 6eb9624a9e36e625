using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Fights against a map sector (notes/jobs.md §6–§7): the attack from the map, units placed on the landing place, a spell,
/// the end of the fight. The server stand-in's first sector is the camp layout: main building b1, tower b2 at (14, 14),
/// resource building b3 at (24, 18) and two walls; the new player owns 5 soldiers, 3 riflemen and 2 bombard spells.
/// </summary>
public class FightTests
{
    [Fact]
    public void AttackFromTheMapOpensTheEnemySectorWithTheFightHud()
    {
        StartSectorFight();
        Assert.Equal(MenuController.MenuStates.inGame, MenuController.SP.GetState());
        Assert.True(MenuController.SP.Hud[(int)MenuController.HUDElelements.unitMenu].gameObject.activeInHierarchy);
        Assert.False(Sector.SP.CurrentSector.IsOwner);
        Assert.Equal(new[] { "b1", "b2", "b3", "b4", "b5" }, Building.SP.SectorBuildings.Keys.OrderBy(k => k));
        Assert.Contains("UnitAmount=5; UnitName=Soldier", Commands.Show());
        Assert.False(Fight.SP.FightInformation.Active); // a sector fight starts with the first unit
    }

    [Fact]
    public void UnitsPlacedOnTheLandingPlaceWalkToABuildingAndDestroyIt()
    {
        StartSectorFight();
        TestGame.Run("tap 39 15", "tap 39 17", "tap 39 19", "tap 39 21", "tap 39 23", "tap 20 20");
        Assert.Equal(5, FightingCharacterController.SP.Army.Count); // the tap inside the sector places none
        Assert.True(Fight.SP.FightInformation.Active);
        Assert.Contains("UnitAmount=0; UnitName=Soldier", Commands.Show());
        TestGame.WaitFor(() => !Building.SP.SectorBuildings.ContainsKey("b3"), 60);
        Assert.Contains("b3", NetworkFunctionsFightingUnits.SP.DestroyedBuilding.Concat(NetworkFunctionsFightingUnits.SP.SendedDestroyedBuilding));
        Assert.Contains("PVEProgressPercent=34%", Commands.Show());
    }

    [Fact]
    public void ASoldierLeaderWhoseIdFollowsAMortarsTypeDigitsFoundsASwarmOfItsOwn()
    {
        // the mortar (type 11) is unit 0 and the soldier at (1, 30) unit 10: their type and id digits join to the same text
        TestGame.WithServerData(data => data.Replace("\"units\": {\"1\": 5, \"2\": 3}", "\"units\": {\"11\": 1, \"1\": 11}"), () =>
        {
            StartSectorFight();
            TestGame.Run(new[] { "call UnitItemManager#12.OnClickSelectUnit", "wait 1", "tap 39 15", "call UnitItemManager#1.OnClickSelectUnit", "wait 1" }
                .Concat(Enumerable.Repeat("tap 39 23", 9)).Concat(new[] { "tap 1 30", "tap 1 34" }).ToArray());
            Assert.Equal(12, FightingCharacterController.SP.Army.Count);
            Assert.DoesNotContain("Warning", Commands.Show());
        });
    }

    [Fact]
    public void SpellCastOnTheGroundHitsTheBuildingsItCovers()
    {
        StartSectorFight();
        TestGame.Run("tap 39 19", "call FightHUD.OnClickSetSpells", "wait 1", "tap 25 19", "wait 1");
        Assert.Equal(350, Building.SP.SectorBuildings["b3"].Building.GetComponent<AbstractBuilding>().Data.Health); // bombard: 50
        Assert.Equal(1500, Building.SP.SectorBuildings["b1"].Building.GetComponent<AbstractBuilding>().Data.Health); // out of its reach
        Assert.Contains("SpellAmount=1; SpellName=Bombard", Commands.Show());
        Assert.Equal(1, NetworkFunctionsFightingSpells.SP.CurrentPlacedSpells[17]);
    }

    [Fact]
    public void TowerShootsTheUnitsThatEnterItsRange()
    {
        StartSectorFight();
        TestGame.Run("tap 1 14"); // the left side: the soldier heads for the tower b2 at (14, 14), range 6
        Assert.Single(FightingCharacterController.SP.Army);
        TestGame.WaitFor(() => FightingCharacterController.SP.Army.Count == 0, 30);
        Assert.Equal(0, Fight.SP.CurrentActiveUnits);
        Assert.Contains("MaximumFightUnits=0 /20", Commands.Show());
        Assert.True(Fight.SP.FightInformation.Active); // 4 soldiers and 3 riflemen are left
    }

    [Fact]
    public void EndingTheFightSendsTheResultAndShowsTheEndWindow()
    {
        StartSectorFight();
        TestGame.Run("tap 39 19", "wait 1", "call FightHUD.OnClickEventStartFightAction", "press OK");
        TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.finishFight, 10);
        Assert.Contains("DamagePerecent=0%; HeadlineLabel=Defeat", Commands.Show());
        TestGame.Run("call FightEndWindow.OnClickOpenMap", "wait 1", "call HelpWindow.OnClickCloseWindow");
        TestGame.WaitFor(() => Sector.SP.CurrentSector.IsOwner && MenuController.SP.GetState() == MenuController.MenuStates.inGame, 10);
        Assert.Contains("FightCounter=4 / 5", Commands.Show());
        Assert.Equal(0, Player.SP.CurrentPlayerData.PlayerLevel.Xp); // the end window shows no XP for a lost fight and the server credits none
        Assert.False(Fight.SP.FightInformation.Active);
    }

    [Fact]
    public void BoughtUnitPackageShowsTheTotalOnTheCard()
    {
        StartSectorFight();
        TestGame.Run("call UnitItemManager.OnClickBuyUnit");
        Assert.Contains("window BuyUnitWindow: BuyInfo=Buy 5 Soldier?; Price=10", TestGame.Run("show"));
        TestGame.Run("call BuyUnitPackage.OnClickBuyUnit"); // 5 soldiers for 10 coins
        TestGame.WaitFor(() => Player.SP.CurrentPlayerData.Coins == 490);
        Assert.Contains("UnitAmount=10; UnitName=Soldier", Commands.Show());
    }

    [Fact]
    public void SpellCardBuysASpellPackageAndShowsTheTotal()
    {
        StartSectorFight();
        TestGame.Run("call FightHUD.OnClickSetSpells", "wait 1", "call SpellItemManager.OnClickBuySpell");
        Assert.True(SpellHUD.SP.SpellItems[18].GetComponent<SpellItemManager>().BuySpellBTN.activeSelf); // shown on the empty Medkit card
        Assert.Contains("window BuyUnitWindow: BuyInfo=Buy 3 Bombard?; Price=10", TestGame.Run("show"));
        TestGame.Run("call BuyUnitPackage.OnClickBuyUnit");
        TestGame.WaitFor(() => Player.SP.CurrentPlayerData.Coins == 490);
        Assert.Contains("SpellAmount=5; SpellName=Bombard", Commands.Show());
    }

    [Fact]
    public void MapShowsItsTerritoriesAndVisitsTheOneTapped()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("fight"));
        TestGame.Run("call HUDButtonActions.OnClickOpenSectorOverview", "wait 1", "call SectorOverviewWindow.OnClickClose", "call HUDButtonActions.OnClickOpenSectorOverview", "wait 1");
        var items = SectorOverviewWindow.SP.MapBG.GetComponentsInChildren<TerritoryItemManager>(false);
        Assert.Equal(new[] { "0", "1", "2" }, items.Select(i => i.GetId())); // opened again: the old items are gone
        Assert.Equal(new Vector3(0.5f, 0.4f, 0), items[1].transform.localPosition); // the step Crossing
        Assert.Contains("MapName=Dust Plains; ResourceAmount=150; ResourceAmount=150", TestGame.Run("show")); // the next sector, Outpost, with its loot
        items[2].OnClickSelectTerritory();
        Assert.True(SectorOverviewWindow.SP.NotAvailible.activeSelf); // Fort Ash comes later
        TestGame.Run("call TerritoryItemManager.OnClickSelectTerritory", "call SectorOverviewWindow.OnClickVisitSector");
        TestGame.WaitFor(() => Sector.SP.CurrentSector.Id == "m1s1");
    }

    [Fact]
    public void UnitsDestroyAPlayersStorageAndTheFinishedFightSendsItsLoot()
    {
        string storage = AttackAPlayerUntilTheStorageIsHit();
        Assert.Null(PopupManager.Instance.ActivePopups.FirstOrDefault(p => p)); // no error popup: the fight goes on
        FinishFight();
        Assert.Contains("action=finish", NetworkController.SP.LastRequest);
        Assert.Contains("destroyedStorage%5B" + storage + "%5D=", NetworkController.SP.LastRequest);
        var shown = TestGame.Run("call FightEndWindow.OnClickOpenMap", "wait 1", "show").Split('\n'); // lost, the loot page keeps what the HUD counted
        System.Func<string, string> loot = line => string.Join(" ", Regex.Matches(shown.First(l => l.StartsWith(line)), "ResourceAmount=(\\d+)").Cast<Match>().Select(m => m.Groups[1].Value));
        Assert.Equal(loot("hud unitMenu"), loot("window FightEndWindow"));

        // a base test after it: the own base is the opponent, with no fame to win or lose
        TestGame.Run("call FightEndWindow.OnClickOpenMap", "wait 1", "call HelpWindow.OnClickCloseWindow", "wait 1", "call HUDButtonActions.OnClickOpenPVPEnemyChoice", "wait 1", "call EnemyChoiceWindow.StartTestFight", "wait 1");
        TestGame.WaitFor(() => Fight.SP.IsBaseTest && Fight.SP.FightInformation.Active, 5);
        Assert.Contains("FightFameWin=+0; FightFameLoose=-0", Commands.Show());
        TestGame.Run("tap 39 10", "wait 1");
        FinishFight();
        Assert.False(FightEndWindow.SP.LeagueObject.activeSelf); // lost: the fame lost is shown only when there is some
    }

    [Fact]
    public void AFightsLevelUpToAnOddLevelOpensTheAppRatingAfterTheLevelUpPopup()
    {
        // a second server whose levels 2 and 3 need 1 and 2 XP and whose bases hold only the headquarters and the storage:
        // the storage's fall wins the fight, its XP reach level 3
        TestGame.WithServerData(data => data.Replace("\"xp\": 100,", "\"xp\": 1,").Replace("\"xp\": 300,", "\"xp\": 2,").Replace("[2, 1, 10, 10], [3, 1, 26, 10], [4, 1, 10, 26], [5, 1, 14, 26]", "[3, 1, 26, 10]"), () =>
        {
            string storage = AttackAPlayerUntilTheStorageIsHit();
            TestGame.WaitFor(() => !Building.SP.SectorBuildings.ContainsKey(storage), 60);
            FinishFight();
            TestGame.Run("wait 1", "call FightEndWindow.OnClickOpenMap", "call FightEndWindow.OnClickOpenMap", "call FightEndWindow.OnClickOpenMap", "wait 1");
            Assert.Contains("You reached level 3.", Commands.Show()); // the level-up popup, applied with the end window's last click
            TestGame.Run("press OK", "wait 1");
            Assert.Equal(MenuController.MenuStates.appRating, MenuController.SP.GetState());
        });
    }

    [Fact]
    public void APveWinAfterAPvpWinShowsNoLeaguePoints()
    {
        // a second server whose bases hold only the headquarters and the storage and whose camp has no tower: the storage's
        // fall wins the player fight, the resource building's the sector fight
        TestGame.WithServerData(data => data.Replace("[2, 1, 10, 10], [3, 1, 26, 10], [4, 1, 10, 26], [5, 1, 14, 26]", "[3, 1, 26, 10]").Replace("[24, 1, 14, 14], [4, 1, 24, 18]", "[4, 1, 24, 18]"), () =>
        {
            string storage = AttackAPlayerUntilTheStorageIsHit();
            TestGame.WaitFor(() => !Building.SP.SectorBuildings.ContainsKey(storage), 60);
            FinishFight();
            TestGame.Run("wait 1", "call FightEndWindow.OnClickOpenMap", "call FightEndWindow.OnClickOpenMap", "call FightEndWindow.OnClickOpenMap", "wait 1", "call HelpWindow.OnClickCloseWindow");
            TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.achievementReward, 10);
            TestGame.Run("call AchievementReward.OnClickCloseWindow", "wait 1", "call HUDButtonActions.OnClickOpenSectorOverview", "wait 1", "call SectorOverviewWindow.OnClickStartFight", "wait 2");
            TestGame.Run("call UnitItemManager#2.OnClickSelectUnit", "tap 39 17", "tap 39 18", "tap 39 19"); // the 3 riflemen
            TestGame.WaitFor(() => Commands.Show().Contains("PVEProgressPercent=50%"), 60);
            FinishFight();
            Assert.Contains("HeadlineLabel=Victory", Commands.Show());
            Assert.False(FightEndWindow.SP.LeagueObject.activeSelf); // no rival: no league points, which the server does not credit
        });
    }

    [Fact]
    public void ScrollingTheEnemyChoiceForwardSelectsTheNextEnemy()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("ec"));
        TestGame.Run("call HUDButtonActions.OnClickOpenPVPEnemyChoice", "wait 1");
        var rows = EnemyChoiceWindow.SP.EnemyScrollview.GetComponentsInChildren<EnemyObjectManager>(false).OrderBy(r => r.transform.localPosition.x).ToList();
        Assert.True(rows.Count >= 3);
        Assert.True(rows[0].Shine.gameObject.activeSelf);
        TestGame.Run("call EnemyChoiceWindow.OnClickScrollForward", "wait 1");
        Assert.Equal(new[] { rows[1] }, rows.Where(r => r.Shine.gameObject.activeSelf));
        TestGame.Run("call EnemyChoiceWindow.OnClickOpenPlayerSearch", "set SearchWindow.PlayerName.text Vex", "call SearchWindow.OnClickFindPlayer", "wait 1");
        Assert.True(EnemyChoiceWindow.SP.EnemyNoRewardInfo.activeSelf); // Captain Vex's base has no storage: no loot to offer
    }

    /// <summary>A second new player attacks the first one's base; returns the id of the storage the soldiers hit.</summary>
    static string AttackAPlayerUntilTheStorageIsHit()
    {
        string a = TestGame.UniqueName("sa"), b = TestGame.UniqueName("sb");
        LoginTests.RegisterAndOpenBase(a);
        LoginTests.RegisterAndOpenBase(b);
        TestGame.Run("call HUDButtonActions.OnClickOpenPVPEnemyChoice", "wait 1", "call EnemyChoiceWindow.OnClickOpenPlayerSearch",
            "set SearchWindow.PlayerName.text " + a, "call SearchWindow.OnClickFindPlayer", "wait 1", "call EnemyChoiceWindow.OnClickStartFight", "wait 1");
        TestGame.WaitFor(() => Fight.SP.FightInformation.IsContdown, 5);
        TestGame.Run("call FightHUD.OnClickEventStartPVPFight", "wait 1", "tap 39 10", "tap 39 11", "tap 39 9", "tap 39 12", "tap 39 10");
        string storage = Building.SP.SectorBuildings.First(x => x.Value.Type == Building.BuildingTypes.storage).Key; // at (26, 10)
        TestGame.WaitFor(() => NetworkFunctionsFightingUnits.SP.StorageBuildings.ContainsKey(storage), 30);
        return storage;
    }

    static void FinishFight()
    {
        TestGame.Run("call FightHUD.OnClickEventStartFightAction", "wait 1", "press OK");
        TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.finishFight, 10);
    }

    /// <summary>A new player attacks the next sector of the map.</summary>
    static void StartSectorFight()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("fight"));
        TestGame.Run("call HUDButtonActions.OnClickOpenSectorOverview", "wait 1", "call SectorOverviewWindow.OnClickStartFight");
        TestGame.WaitFor(() => Building.SP.SectorBuildings.ContainsKey("b2") && FightingCharacterController.SP.UnitLandingPlace.activeSelf, 10);
        TestGame.Run("wait 1");
    }
}
