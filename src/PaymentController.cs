using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Buys coin packages and the starter package through the app store (Unity IAP). The packages
/// come from the server (Payment/getMobilePackages); the store is initialised with their ids
/// during loading, and the loading goes on to the base whether the store is available or not.
/// </summary>
public class PaymentController : MonoBehaviour, IStoreListener
{
    #region singelton

    /// <summary>
    /// The payment controller Singleton.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static PaymentController SP;

    #endregion

    /// <summary>
    /// The player's payment id; it keys the pending purchase per player.
    /// </summary>
    private long paymentId;

    /// <summary>
    /// Gets the store with its products; null while the store is not initialised.
    /// </summary>
    public IStoreController StoreController { get; private set; }

    /// <summary>
    /// Sets the player the payments are made for. Only the payment id is needed by the store.
    /// </summary>
    /// <param name="appId">The app id.</param>
    /// <param name="language">The language.</param>
    /// <param name="mode">The mode.</param>
    /// <param name="paymentId">The player's payment id.</param>
    /// <param name="sandbox">Whether test payments are made.</param>
    public void Setup(int appId, string language, int mode, long paymentId, bool sandbox)
    {
        this.paymentId = paymentId;
    }

    /// <summary>
    /// Opens the payment at loading: requests the packages, which GetPaymentConfigOnComplete then
    /// hands to the store.
    /// </summary>
    public void Open()
    {
        NetworkFunctionsPayment.SP.GetPaymentPackages();
    }

    /// <summary>
    /// Called when the payment window closes: the player data is fetched again, so coins the
    /// server credited for a purchase are shown.
    /// </summary>
    public void Close()
    {
        NetworkFunctionsPayment.SP.PaymentPlayerUpdate();
    }

    /// <summary>
    /// Called when PaymentPackages.SP.Packages is built: initialises the store with the package ids.
    /// A store that is already initialised (a reload of the loading scene) is kept.
    /// </summary>
    public void GetPaymentConfigOnComplete()
    {
        if (this.StoreController != null)
        {
            Loader.SP.LoadPhase = 13;
            return;
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string productId in PaymentPackages.SP.Packages.Keys)
        {
            builder.AddProduct(productId, ProductType.Consumable);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Starts the purchase of a package. The product id is kept as pending purchase until the store
    /// answers; a failed purchase removes it again.
    /// </summary>
    /// <param name="productId">The product id.</param>
    public void Purchase(string productId)
    {
        if (this.StoreController == null)
        {
            this.ShowPaymentFailed();
            return;
        }

        PlayerPrefs.SetString(this.GetPendingPaymentIdKey(), productId);
        this.StoreController.InitiatePurchase(productId);
    }

    /// <summary>
    /// Gets the PlayerPrefs key whose value is the product id of the pending purchase.
    /// </summary>
    /// <returns>The key.</returns>
    public string GetPendingPaymentIdKey()
    {
        return "PendingPaymentId_" + this.paymentId;
    }

    /// <summary>
    /// Gets the price of one coin in the store currency, taken from the package with the fewest
    /// coins (the base rate without bonus).
    /// </summary>
    /// <returns>The exchange factor, 0 without store.</returns>
    public float GetBaseExchangeFactor()
    {
        float factor = 0f;
        int coins = int.MaxValue;
        for (int i = 0; this.StoreController != null && i < this.StoreController.products.all.Length; i++)
        {
            Product product = this.StoreController.products.all[i];
            if (PaymentPackages.SP.Packages.ContainsKey(product.definition.id)
                && PaymentPackages.SP.Packages[product.definition.id].Coins > 0
                && PaymentPackages.SP.Packages[product.definition.id].Coins < coins)
            {
                coins = PaymentPackages.SP.Packages[product.definition.id].Coins;
                factor = (float)product.metadata.localizedPrice / coins;
            }
        }

        return factor;
    }

    /// <summary>
    /// Gets the currency of the store prices.
    /// </summary>
    /// <returns>The ISO currency code, empty without store.</returns>
    public string GetCurrency()
    {
        if (this.StoreController == null || this.StoreController.products.all.Length == 0)
        {
            return string.Empty;
        }

        return this.StoreController.products.all[0].metadata.isoCurrencyCode;
    }

    /// <summary>
    /// The store is ready; the loading goes on to the base.
    /// </summary>
    /// <param name="controller">The store.</param>
    /// <param name="extensions">The store extensions.</param>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.StoreController = controller;
        Loader.SP.LoadPhase = 13;
    }

    /// <summary>
    /// The store is not available; the loading goes on to the base without payment.
    /// </summary>
    /// <param name="error">The reason.</param>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Store not initialised: " + error);
        Loader.SP.LoadPhase = 13;
    }

    /// <summary>
    /// The store has taken the payment: it is tracked and the player data is fetched again.
    /// </summary>
    /// <param name="e">The purchase.</param>
    /// <returns>Complete, the purchase is consumed.</returns>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        MobileAppTrackingManager.TrackEvent(MobileAppTrackingManager.Events.Payment, e.purchasedProduct);
        NetworkFunctionsPayment.SP.PaymentPlayerUpdate();
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// The store has not taken the payment.
    /// </summary>
    /// <param name="product">The product.</param>
    /// <param name="reason">The reason.</param>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase failed: " + reason);
        PlayerPrefs.DeleteKey(this.GetPendingPaymentIdKey());
        this.ShowPaymentFailed();
    }

    /// <summary>
    /// Shows the general error popup when a payment has not been made.
    /// </summary>
    private void ShowPaymentFailed()
    {
        PopupManager.NewPopup(Translation.SP.GetTranslation("ERROR_CODE_0"), Translation.SP.GetTranslation("WARNING"), Translation.SP.GetTranslation("BUTTON_OK"));
    }

    /// <summary>
    /// Sets the instance of the Singleton.
    /// </summary>
    private void Awake()
    {
        if (SP == null)
        {
            SP = this;
        }
    }
}
