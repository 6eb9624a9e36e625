using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The payment jobs played from the program's start: the store at loading, buying coins, the unit preview.</summary>
public class PaymentTests
{
    [Fact]
    public void BuyingInThePaymentWindowIsRefusedOffTheLiveServer()
    {
        OpenBase();
        Assert.Equal(PaymentPackages.SP.Packages.Count, PaymentController.SP.StoreController.products.all.Length);
        TestGame.Run("call HUDButtonActions.OnClickOpenPayment", "call PaymentItem.BuyPackage");
        Assert.Equal(MenuController.MenuStates.payment, MenuController.SP.GetState());
        Assert.Equal("Kein Payment auf dem DEV Server", PopupManager.Instance.ActivePopups.Last().Label.text);
        Assert.False(PlayerPrefs.HasKey(PaymentController.SP.GetPendingPaymentIdKey()));
    }

    [Fact]
    public void DeclinedStorePaymentShowsTheErrorAndDropsThePendingPurchase()
    {
        OpenBase();
        TestGame.Run("call PaymentController.Purchase " + PaymentPackages.SP.StarterPackageIdent);
        Assert.Equal("An error has occurred.", PopupManager.Instance.ActivePopups.Last().Label.text);
        Assert.False(PlayerPrefs.HasKey(PaymentController.SP.GetPendingPaymentIdKey()));
    }

    [Fact]
    public void UnitPreviewShowsTheModelUntilClosed()
    {
        OpenBase();
        var main = Building.SP.SectorBuildings.Values.First(b => b.Type == Building.BuildingTypes.main).Building.position;
        TestGame.Run("tap " + main.x + " " + main.z, "call BuildingOverviewWindow.InitTabAction", "call ArmyItem.OnClickOpenPreviewWindow");
        Assert.Equal(MenuController.MenuStates.paymentPreview, MenuController.SP.GetState());
        var model = PaymentPreviewController.SP.PreviewSpot.GetComponentsInChildren<Transform>(false).Single(t => t.name.StartsWith("Preview_")).gameObject;
        TestGame.Run("call PaymentPreviewWindow.OnClickCloseWindow", "wait 0.1");
        Assert.Equal(MenuController.MenuStates.buildingOverview, MenuController.SP.GetState());
        Assert.False(model);
    }

    static void OpenBase()
    {
        TestGame.Boot();
        TestGame.Run("set LoginWindow.ServerChoice LOCAL", "set LoginWindow.NameLabel.text " + TestGame.UniqueName("pay"),
            "set LoginWindow.PasswordLabel pw123", "call LoginWindow.OnClickRegister");
        TestGame.WaitFor(() => SceneManager.GetActiveScene().buildIndex == 1 && MenuController.SP.GetState() != MenuController.MenuStates.login);
        TestGame.Run("wait 1", "call NewsWindow.OnClickClose");
    }
}
