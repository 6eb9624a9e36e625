// Stand-in for Unity IAP (namespace UnityEngine.Purchasing): Product for MobileAppTrackingManager, and the store
// initialisation and purchase calls PaymentController wraps. A billing service: it answers UNPAID, every purchase
// ends in OnPurchaseFailed(PaymentDeclined) unless a test has called StandardPurchasingModule.SetPaymentsAccepted(true).
// Products are the ones the ConfigurationBuilder adds; their metadata comes from the ids (title = id, "EUR", price:
// a coin tier "...t5" costs 4.99, a product without a tier, the starter package, 0.49). Callbacks run inside the
// call that causes them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }

    public enum InitializationFailureReason { NoProductsAvailable }

    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

    public enum PurchaseProcessingResult { Complete }

    public class ProductDefinition
    {
        internal ProductDefinition(string id) { this.id = id; }
        public string id { get; private set; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string title, decimal price, string currency) { this.localizedTitle = title; this.localizedPrice = price; this.isoCurrencyCode = currency; }
        public string localizedTitle { get; private set; }
        public decimal localizedPrice { get; private set; }
        public string isoCurrencyCode { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>Receipt of the last accepted purchase; null while the product was never paid.</summary>
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; private set; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { this.purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class StandardPurchasingModule
    {
        internal static bool PaymentsAccepted;
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() { return instance; }

        /// <summary>For tests only: makes the store accept (true) or decline (false, the default) payments.</summary>
        public static void SetPaymentsAccepted(bool accepted) { PaymentsAccepted = accepted; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            this.Products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Builds the store from the builder's products and reports to the listener.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.Products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var products = new Product[builder.Products.Count];
            for (int i = 0; i < products.Length; i++)
            {
                var tier = System.Text.RegularExpressions.Regex.Match(builder.Products[i].id, @"\.t([0-9]+)$");
                products[i] = new Product(builder.Products[i], new ProductMetadata(builder.Products[i].id, tier.Success ? int.Parse(tier.Groups[1].Value) - 0.01m : 0.49m, "EUR"));
            }
            listener.OnInitialized(new StoreController(listener, products), new ExtensionProvider());
        }

        private class ExtensionProvider : IExtensionProvider { }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener listener;

            public StoreController(IStoreListener listener, Product[] all) { this.listener = listener; this.products = new ProductCollection(all); }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(string productId)
            {
                var product = Array.Find(this.products.all, p => p.definition.id == productId);
                if (product == null)
                {
                    this.listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                }
                else if (!StandardPurchasingModule.PaymentsAccepted)
                {
                    this.listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
                else
                {
                    product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\",\"Payload\":\"\"}";
                    this.listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            }
        }
    }
}
