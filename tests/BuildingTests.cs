using System;
using System.Linq;
using Xunit;

/// <summary>Base building, resources and storage (notes/jobs.md §2, §3), played from the program's start.</summary>
public class BuildingTests
{
    [Fact]
    public void Explore()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("bld"));
        TestGame.Run("call HUDButtonActions.OnClickOpenShop", "wait 2");
        Console.Error.WriteLine(TestGame.Run("show"));
        TestGame.Run("call ShopWindow.SetShopCategory 0 1", "wait 2");
        Console.Error.WriteLine(TestGame.Run("show"));
        var mine = Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<ShopItemManager>(false)).First(m => m.GetId() == 5);
        mine.OnClickSelectBuilding();
        TestGame.Run("wait 2", "call ShopWindow.OnClickConfirmBuyItem", "wait 1");
        Console.Error.WriteLine(TestGame.Run("show"));
        var sel = BuildingController.SP.SelectedBuildings;
        Console.Error.WriteLine("selected " + sel.Count + " " + string.Join(",", sel.Select(b => b.Building.Data.Position.ToString())));
        var pos = sel[0].Building.Data.Position;
        TestGame.Run("drag " + (pos.x + 0.5f) + " " + (pos.z + 0.5f) + " 30.5 30.5");
        Console.Error.WriteLine("selected " + sel.Count + " " + string.Join(",", sel.Select(b => b.Building.Data.Position.ToString() + b.Building.transform.position)));
        TestGame.Run("call BuildMenuHUD.OnClickBuyItem", "wait 2");
        Console.Error.WriteLine(TestGame.Run("show"));
        foreach (var b in Building.SP.SectorBuildings.Values) Console.Error.WriteLine("bld " + b.ID + " " + b.Name + " " + b.Position + " " + b.State);
        var nb = Building.SP.SectorBuildings.Values.First(b => b.State == Building.BuildingStates.Building);
        TestGame.Run("tap " + (nb.Position.x + 0.5f) + " " + (nb.Position.z + 0.5f), "wait 1");
        Console.Error.WriteLine("T1 " + TestGame.Run("show"));
        TestGame.Run("press OK", "wait 1");
        Console.Error.WriteLine("T2 " + TestGame.Run("show") + " " + Building.SP.SectorBuildings[nb.ID].State);
        TestGame.Run("tap 18.5 18.5", "wait 1");
        Console.Error.WriteLine("T3 " + TestGame.Run("show"));
        TestGame.Run("call UpgradeBuilding.OnClickUpgrade", "wait 1");
        Console.Error.WriteLine("T4 " + TestGame.Run("show") + " " + Building.SP.SectorBuildings.Values.First(b => b.Type == Building.BuildingTypes.main).State);
        TestGame.Run("tap 10.5 10.5", "wait 1");
        Console.Error.WriteLine("T5 " + TestGame.Run("show"));
        TestGame.Run("call UpgradeBuilding.OnClickUpgrade", "wait 1");
        Console.Error.WriteLine("T6 " + TestGame.Run("show"));
        foreach (var m in Scenes.Roots.Where(r => r).SelectMany(r => r.GetComponentsInChildren<ShopItemManager>(true))) Console.Error.WriteLine("item " + m.GetId() + " " + m.transform.position);
    }
}
