/*
 * Each test registers a fresh account with LoginTests.RegisterAndOpenBase, drives the game through
 * TestGame.Run command strings and then checks the menu state, popup text, shown labels or saved
 * prefs. Both purchase paths are expected to end in a popup and to leave no pending payment id in
 * PlayerPrefs. The preview test opens the unit preview from the main building's overview and
 * checks that closing the window destroys the preview model.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The payment jobs played from the program's start: the store at loading, buying coins, the unit preview.</summary>
public class PaymentTests
{
    [Fact]
    public void BuyingInThePaymentWindowIsRefusedOffTheLiveServer()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("pay"));
        // The store's product list must hold one product per package before the buy is tried, so a
        // short list fails here and not inside the purchase.
        Assert.Equal(PaymentPackages.SP.Packages.Count, PaymentController.SP.StoreController.products.all.Length);
        TestGame.Run("call HUDButtonActions.OnClickOpenPayment", "call PaymentItem.BuyPackage");
        Assert.Equal(MenuController.MenuStates.payment, MenuController.SP.GetState());
        Assert.Equal("Kein Payment auf dem DEV Server", PopupManager.Instance.ActivePopups.Last().Label.text);
        // With no pending payment key saved, the refused buy leaves no purchase behind to resume
        // on a later start.
        Assert.False(PlayerPrefs.HasKey(PaymentController.SP.GetPendingPaymentIdKey()));
    }

    [Fact]
    public void LargerPackagesShowThePaymentItemBonus()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("pay"));
        string shown = TestGame.Run("call HUDButtonActions.OnClickOpenPayment", "wait 1", "show");
        Assert.Contains("Amount=10,500 coins; BonusItemAmount=+8x Shock;", shown);
        Assert.Contains("Amount=600 coins; DiscountAmount=", shown); // the small packages have no bonus row
    }

    [Fact]
    public void DeclinedStorePaymentShowsTheErrorAndDropsThePendingPurchase()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("pay"));
        // Calls Purchase directly with the starter package's ident, skipping the window, and
        // expects the store to decline it.
        TestGame.Run("call PaymentController.Purchase " + PaymentPackages.SP.StarterPackageIdent);
        Assert.Equal("An error has occurred.", PopupManager.Instance.ActivePopups.Last().Label.text);
        Assert.False(PlayerPrefs.HasKey(PaymentController.SP.GetPendingPaymentIdKey()));
    }

    [Fact]
    public void UnitPreviewShowsTheModelUntilClosed()
    {
        LoginTests.RegisterAndOpenBase(TestGame.UniqueName("pay"));
        // Takes the position of the sector's main building; the x and z of that position are then
        // tapped to open its overview.
        var main = Building.SP.SectorBuildings.Values.First(b => b.Type == Building.BuildingTypes.main).Building.position;
        TestGame.Run("tap " + main.x + " " + main.z, "call BuildingOverviewWindow.InitTabAction", "call ArmyItem.OnClickOpenPreviewWindow");
        Assert.Equal(MenuController.MenuStates.paymentPreview, MenuController.SP.GetState());
        // Single requires exactly one active child of the preview spot whose name starts with
        // Preview_, so a missing or duplicated model fails here.
        var model = PaymentPreviewController.SP.PreviewSpot.GetComponentsInChildren<Transform>(false).Single(t => t.name.StartsWith("Preview_")).gameObject;
        TestGame.Run("call PaymentPreviewWindow.OnClickCloseWindow", "wait 0.1");
        Assert.Equal(MenuController.MenuStates.buildingOverview, MenuController.SP.GetState());
        // A destroyed Unity object converts to false, so this proves the model was destroyed and
        // not just hidden; the short wait gives the destroy a frame to take effect.
        Assert.False(model);
    }
}
