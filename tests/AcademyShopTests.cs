using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Academy research, spells and the shop's coin purchases (notes/jobs.md §5, §6, §10), played from the program's start.</summary>
public class AcademyShopTests
{
    [Fact]
    public void ResearchFinishesForCoinsOrWhenItsTimeIsUpAndUpgradesTheUnitOrSpell()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("acd"));
        string academy = BuildAcademy();
        var at = Building.SP.SectorBuildings[academy].Position;
        TestGame.Run("tap " + (at.x + 0.5f) + " " + (at.z + 0.5f), "wait 1");
        Assert.Equal(MenuController.MenuStates.buildingOverview, MenuController.SP.GetState());

        // Soldier (tab 0, first card): 50 oil; finished at once for coins
        Select(0);
        Assert.Contains("UpgradeBTNText=Research: 1. Step", TestGame.Run("call AcademyWindow.OnClickStartUpgrade", "wait 1", "show"));
        Assert.Equal(150, Storage.SP.StorageResources[GameResources.RessourceTyp.oil].Amount); // 400 - 200 for the academy - 50
        Assert.Equal("u1-1", Academy.SP.GetAcedemyInfo(academy).ProductionUpgrades[0].UpgradeID);
        int coins = Player.SP.CurrentPlayerData.Coins;
        TestGame.Run("call AcademyWindow.OnClickConfirmSkipUpgrade", "press OK");
        TestGame.WaitFor(() => FightingUnits.SP.UnitsConfig[1].UpgradeStep == 1);
        Assert.Empty(Academy.SP.GetAcedemyInfo(academy).ProductionUpgrades);
        Assert.True(Player.SP.CurrentPlayerData.Coins < coins);
        Assert.Equal(1, Academy.SP.AcademyUpgrades["u1-2"].CurrentValues.Step);

        // the next Soldier step needs player level 2: a warning, nothing is sent
        Select(0);
        string sent = NetworkController.SP.LastRequest;
        Assert.Contains("popup Popup(Clone): Label=" + Translation.SP.GetTranslation("ERROR_CODE_88").Replace("##Level##", "2"), TestGame.Run("call AcademyWindow.OnClickStartUpgrade", "show"));
        Assert.Equal(sent, NetworkController.SP.LastRequest);
        TestGame.Run("press OK");

        // Bombard (spell tab): 20 of resource 8, 15 s; the academy's timer asks the server when it runs out
        TestGame.Run("call AcademyWindow.SetTab 4", "wait 1");
        Select(0);
        TestGame.Run("call AcademyWindow.OnClickStartUpgrade", "wait 1");
        Assert.Equal(30, Storage.SP.StorageResources[(GameResources.RessourceTyp)8].Amount);
        Assert.Equal(0, FightingSpells.SP.SpellsConfig[17].UpgradeStep);
        TestGame.WaitFor(() => FightingSpells.SP.SpellsConfig[17].UpgradeStep == 1, 20);
        Assert.Empty(Academy.SP.GetAcedemyInfo(academy).ProductionUpgrades);
    }

    [Fact]
    public void CoinsBuyAShieldMoreFightsAResourcePackageAndAFriendSlot()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("shp"));
        TestGame.Run("call HUDButtonActions.OnClickOpenShieldShop", "wait 1");
        Pick<ShopShieldManager>().OnClickSelectShield();
        TestGame.Run("wait 1", "call ShopWindow.OnClickConfirmBuyShield", "press OK");
        TestGame.WaitFor(() => Player.SP.CurrentPlayerData.Coins == 480);
        Assert.Matches("Shield=(1h : 0m|0h : 59m)", TestGame.Run("wait 1", "show")); // was "inactive"

        TestGame.Run("call ShopWindow.OnClickCloseShop", "call HUDButtonActions.OnClickBuyFight", "wait 1");
        Assert.Equal(MenuController.MenuStates.fightInfo, MenuController.SP.GetState());
        TestGame.Run("call FightInfoWindow.OnClickBuyMaximum", "press OK");
        TestGame.WaitFor(() => Player.SP.CurrentPlayerData.Coins == 430);
        Assert.Contains("FightCounter=6 / 6", TestGame.Run("wait 1", "show"));
        TestGame.Run("press OK", "call HUDButtonActions.OnClickOpenShop", "wait 1", "call ShopWindow.SetShopCategory 2 0", "wait 1"); // the highest maximum: no price, no buy button
        Assert.True(ShopWindow.SP.MaximumFightsReached.activeSelf && !ShopWindow.SP.BuyBoosterButton.activeSelf && !ShopWindow.SP.BoosterCosts.gameObject.activeInHierarchy);

        // the storage window's oil row opens the shop on the oil packages
        TestGame.Run("call ShopWindow.OnClickCloseShop", "tap 26.5 10.5", "wait 1");
        var id = typeof(StorageResourceChildren).GetField("id", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        Pick<StorageResourceChildren>(row => (GameResources.RessourceTyp)id.GetValue(row) == GameResources.RessourceTyp.oil).OnClickOpenResourceShop();
        TestGame.Run("wait 1");
        Pick<ShopResourceManager>().OnClickSelectResource();
        TestGame.Run("wait 1", "call ShopWindow.OnClickConfirmBuyResource", "press OK");
        TestGame.WaitFor(() => Storage.SP.StorageResources[GameResources.RessourceTyp.oil].Amount == 410); // the first package: 10 oil for a coin
        Assert.Equal(429, Player.SP.CurrentPlayerData.Coins);
        Assert.Contains("ResourceStorage=In storage: 410", TestGame.Run("wait 1", "show"));

        // the friend list's last card buys one more friend slot
        TestGame.Run("call ShopWindow.OnClickCloseShop", "call HUDButtonActions.OnClickOpenFriendList", "wait 1");
        var price = typeof(FriendItemManager).GetField("slotPrice", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        Pick<FriendItemManager>(card => (int)price.GetValue(card) > 0).OnClickAddFriend();
        Assert.Contains("Coins=20", TestGame.Run("show").Split('\n')[1]);
        TestGame.Run("call BuySlotWindow.OnClickBuySlot");
        TestGame.WaitFor(() => Player.SP.CurrentPlayerData.PlayerInteraction.MaximumFriends == 6);
        Assert.Equal(409, Player.SP.CurrentPlayerData.Coins);
        Assert.Equal(6, Regex.Matches(TestGame.Run("wait 1", "show"), "FriendName=Add friend").Count);
    }

    [Fact]
    public void APackageWithoutDiscountIsCentredAndBought()
    {
        // the minerals package has discount 0: its card hides the bonus and the badge, and still sends its details once centred
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("pkg"));
        int minerals = Storage.SP.StorageResources[GameResources.RessourceTyp.mineral].Amount;
        TestGame.Run("tap 26.5 10.5", "wait 1", "call StorageResourceChildren#10.OnClickOpenResourceShop", "wait 1"); // the storage's minerals row
        Assert.Matches("ItemName=10x / Minerals; Price=1; .*ResourceCosts=1;", TestGame.Run("show"));
        TestGame.Run("call ShopWindow.OnClickConfirmBuyResource", "press OK");
        TestGame.WaitFor(() => Storage.SP.StorageResources[GameResources.RessourceTyp.mineral].Amount == minerals + 10);
        Assert.Equal(499, Player.SP.CurrentPlayerData.Coins);
    }

    [Fact]
    public void ShopSubTabsShowTheirBuildings()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("tab"));
        TestGame.Run("call HUDButtonActions.OnClickOpenShop", "wait 1", "call ShopWindow.SetShopCategory 1 1", "wait 1", "call ShopWindow.SetShopCategory 0 1", "wait 1", "call ShopWindow.SetShopCategory 0 2", "wait 1"); // from the oil packages
        Assert.Contains("ItemName=Fuel Refinery;", TestGame.Run("show"));
        string shown = TestGame.Run("call ShopTabs.OnClickSetCategory", "wait 1", "show"); // the first tab: unit production
        Assert.Contains("ItemName=Barracks;", shown);
        Assert.DoesNotContain("popup", shown);
        shown = TestGame.Run("call ShopWindow.SetShopCategory 2 0", "wait 1", "call ShopWindow.SetShopCategory 2 1", "wait 1", "show"); // boosters, then shields
        Assert.Contains("ItemName=Shield (1 hour);", shown);
        Assert.DoesNotContain("Maximum fights", shown);
        Assert.DoesNotMatch("BuildingAmount=|BoosterContent=", shown); // each tab shows its own details
        Assert.DoesNotContain("popup", shown);
        shown = TestGame.Run("call ShopWindow.SetShopCategory 1 1", "wait 1", "show"); // from shields to resources
        Assert.Contains("ResourceCosts=", shown);
        Assert.DoesNotMatch("ShieldCosts=|popup", shown);
        shown = TestGame.Run("call ShopWindow.SetShopCategory 2 0", "wait 1", "call ShopWindow.SetShopCategory 0 1", "wait 1", "show"); // from fight maximum to buildings
        Assert.Contains("ItemName=Oil Pump;", shown);
        Assert.DoesNotMatch("Maximum fights|BoosterContent=|popup", shown);
    }

    /// <summary>The first shown component of that kind (that matches).</summary>
    static T Pick<T>(System.Func<T, bool> match = null) where T : Component
    {
        return Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<T>(false)).First(match ?? (x => true));
    }

    [Fact]
    public void ShopCardsTellTheLevelOfTheNextBuildingOrThatTheMaximumIsReached()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("shop"));
        TestGame.Run("call HUDButtonActions.OnClickOpenShop", "wait 1", "call ShopWindow.SetShopCategory 0 0", "wait 1");
        Assert.Equal("Unlocked at level 3.", Pick<ShopItemManager>(m => m.GetId() == 2).Level.text); // the base's barracks is all level 1 allows
        TestGame.Run("call ShopWindow.SetShopCategory 0 4", "wait 1");
        Assert.Equal("Maximum reached.", Pick<ShopItemManager>(m => m.GetId() == 1).Level.text);
    }

    /// <summary>Taps that card of the open academy tab; the card is chosen once centred.</summary>
    static void Select(int card)
    {
        Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<UpgradeChildren>(false)).ElementAt(card).OnClickSelectUpgrade();
        TestGame.Run("wait 2"); // the spring brings a card two steps away to the centre
    }

    /// <summary>Buys the academy (shop item 8) at its offered place and finishes its construction for coins; returns its id.</summary>
    static string BuildAcademy()
    {
        TestGame.Run("call HUDButtonActions.OnClickOpenShop", "wait 1", "call ShopWindow.SetShopCategory 0 4", "wait 1");
        Pick<ShopItemManager>(m => m.GetId() == 8).OnClickSelectBuilding();
        TestGame.Run("wait 1", "call ShopWindow.OnClickConfirmBuyItem", "call BuildMenuHUD.OnClickBuyItem");
        TestGame.WaitFor(() => Building.SP.SectorBuildings.Values.Any(x => x.Name == "Academy"));
        var academy = Building.SP.SectorBuildings.Values.First(x => x.Name == "Academy");
        TestGame.Run("tap " + (academy.Position.x + 0.5f) + " " + (academy.Position.z + 0.5f), "wait 1", "press OK");
        TestGame.WaitFor(() => Building.SP.SectorBuildings[academy.ID].State == Building.BuildingStates.Normal);
        TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.achievementReward);
        TestGame.Run("call AchievementReward.OnClickCloseWindow");
        TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.inGame);
        return academy.ID;
    }
}
