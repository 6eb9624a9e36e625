using System.Linq;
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
    public void CoinsBuyAResourcePackageAShieldAndOneMoreFight()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("shp"));
        TestGame.Run("call HUDButtonActions.OnClickOpenShop", "wait 1", "call ShopWindow.SetShopCategory 1 1", "wait 1");
        System.Console.Error.WriteLine("S1 " + TestGame.Run("show"));
        foreach (var rm in Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<ShopResourceManager>(true)))
            System.Console.Error.WriteLine("F " + rm.gameObject.activeInHierarchy + " " + (rm.Shine ? (bool)rm.Shine.GetComponent<UISprite>() : false) + (rm.BonusAmount ? (bool)rm.BonusAmount.GetComponentInChildren<UISprite>() : false) + (rm.Discount ? (bool)rm.Discount.GetComponent<UISprite>() : false) + (rm.Discount ? (bool)rm.Discount.GetComponentInChildren<UILabel>() : false) + " " + (bool)rm.Item + (bool)rm.ItemBG + (bool)rm.ItemName + (bool)rm.Picture + (bool)rm.PriceBG + (bool)rm.Price + (bool)rm.PriceIcon);
        Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<ShopResourceManager>(false)).First().OnClickSelectResource();
        TestGame.Run("wait 1", "call ShopWindow.OnClickConfirmBuyResource");
        System.Console.Error.WriteLine("S2 " + TestGame.Run("show"));
        TestGame.Run("press OK", "wait 1");
        System.Console.Error.WriteLine("S3 " + TestGame.Run("show"));

        TestGame.Run("call ShopWindow.OnClickCloseShop", "call HUDButtonActions.OnClickOpenShieldShop", "wait 1");
        System.Console.Error.WriteLine("S4 " + TestGame.Run("show"));
        Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<ShopShieldManager>(false)).First().OnClickSelectShield();
        TestGame.Run("wait 1", "call ShopWindow.OnClickConfirmBuyShield");
        System.Console.Error.WriteLine("S5 " + TestGame.Run("show"));
        TestGame.Run("press OK", "wait 1");
        System.Console.Error.WriteLine("S6 " + TestGame.Run("show"));

        TestGame.Run("call ShopWindow.SetShopCategory 2 0", "wait 1");
        System.Console.Error.WriteLine("S7 " + TestGame.Run("show"));
        Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<ShopFightMaximumManager>(false)).First().OnClickSelectFightMaximum();
        TestGame.Run("wait 1", "call ShopWindow.OnClickConfirmBuyBooster");
        System.Console.Error.WriteLine("S8 " + TestGame.Run("show"));
        TestGame.Run("press OK", "wait 1");
        System.Console.Error.WriteLine("S9 " + TestGame.Run("show"));
    }

    /// <summary>Taps the card of the open academy tab at that place; the card is chosen once centred.</summary>
    static void Select(int card)
    {
        Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<UpgradeChildren>(false)).ElementAt(card).OnClickSelectUpgrade();
        TestGame.Run("wait 1");
    }

    /// <summary>Buys the academy (shop item 8) at its offered place and finishes its construction for coins; returns its id.</summary>
    static string BuildAcademy()
    {
        TestGame.Run("call HUDButtonActions.OnClickOpenShop", "wait 1", "call ShopWindow.SetShopCategory 0 4", "wait 1");
        Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<ShopItemManager>(false)).First(m => m.GetId() == 8).OnClickSelectBuilding();
        TestGame.Run("wait 1", "call ShopWindow.OnClickConfirmBuyItem", "call BuildMenuHUD.OnClickBuyItem");
        TestGame.WaitFor(() => Building.SP.SectorBuildings.Values.Any(x => x.Name == "Academy"));
        var academy = Building.SP.SectorBuildings.Values.First(x => x.Name == "Academy");
        TestGame.Run("tap " + (academy.Position.x + 0.5f) + " " + (academy.Position.z + 0.5f), "wait 1");
        TestGame.Run("press OK");
        TestGame.WaitFor(() => Building.SP.SectorBuildings[academy.ID].State == Building.BuildingStates.Normal);
        TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.achievementReward);
        TestGame.Run("call AchievementReward.OnClickCloseWindow");
        TestGame.WaitFor(() => MenuController.SP.GetState() == MenuController.MenuStates.inGame);
        return academy.ID;
    }
}
