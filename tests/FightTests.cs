using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class FightTests
{
    [Fact]
    public void Diag()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("fight"));
        TestGame.Run("call HUDButtonActions.OnClickOpenSectorOverview", "wait 2", "call SectorOverviewWindow.OnClickStartFight", "wait 3");
        var fcc = FightingCharacterController.SP;
        Console.WriteLine("Type=" + fcc.Type + " landing active=" + fcc.UnitLandingPlace.activeInHierarchy
            + " setunits=" + Fight.SP.SetUnits + " countdown=" + Fight.SP.FightInformation.IsContdown + " state=" + MenuController.SP.GetState() + " hovered=" + UICamera.hoveredObject.name);
        foreach (var s in fcc.UnitLandingPlace.GetComponent<LightForce.SwitchShader>().Sides) { Console.WriteLine("side " + s.transform.position + " " + s.transform.localScale + " " + s.gameObject.layer + " " + s.gameObject.activeInHierarchy); }
        foreach (var b in Building.SP.SectorBuildings.Values) { Console.WriteLine("b " + b.ID + " " + b.Type + " " + b.Position + " " + b.Size); }
        Console.WriteLine("units: " + string.Join(",", FightingUnits.SP.FightingUnitsInformation.Select(u => u.Key + ":" + u.Value.Number)));
        foreach (var u in UnitHUD.SP.UnitItems) { var m = u.Value.GetComponent<UnitItemManager>(); Console.WriteLine("card " + u.Key + " amt=" + m.Amount + " pos=" + u.Value.transform.position + " lp=" + u.Value.transform.localPosition + " par=" + u.Value.transform.parent.name + "/" + (u.Value.transform.parent.GetComponent<UIWrapContent>() != null) + " sv=" + UnitHUD.SP.UnitScrollview.localPosition + " grid=" + typeof(UnitItemManager).GetField("gridPos", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(m)); }
        for (var t = UnitHUD.SP.UnitItems.Values.First().transform; t != null; t = t.parent) { Console.WriteLine("chain " + t.name + " ls=" + t.localScale + " lp=" + t.localPosition); }
        TestGame.Run("tap 1 10", "wait 1");
        Console.WriteLine("army=" + fcc.Army.Count + " Type=" + fcc.Type);
        TestGame.Run("tap 1 12", "tap 1 14", "tap 1 16");
        for (int i = 0; i < 12; i++)
        {
            TestGame.Run("wait 5");
            Console.WriteLine("t=" + Time.time + " active=" + Fight.SP.FightInformation.Active + " fin=" + Fight.SP.FightInformation.Finished + " state=" + MenuController.SP.GetState() + " units=" + string.Join(" ", fcc.Army.Values.Select(u => u.transform.position + ":" + u.GetComponent<AbstractCharacter>().GetCurrentHitpoints() + ">" + u.GetComponent<AbstractCharacter>().GetTargetBuilding()))
                + " bs=" + string.Join(" ", Building.SP.SectorBuildings.Values.Select(b => b.ID + ":" + (b.Building == null ? "-" : b.Building.GetComponent<AbstractBuilding>().Data.Health.ToString()))));
        }
        Console.WriteLine(Commands.Show());
    }
}
