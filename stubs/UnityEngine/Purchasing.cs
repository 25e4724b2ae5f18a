// Plugin stand-in: a plain replacement for Unity IAP (UnityEngine.Purchasing). There is no store: every purchase answers unpaid. No part of the game.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum FakeStoreUIMode { Default, StandardUser, DeveloperUser }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class StandardPurchasingModule
    {
        private static StandardPurchasingModule instance;
        public bool useFakeStoreAlways;
        public FakeStoreUIMode useFakeStoreUIMode;

        public static StandardPurchasingModule Instance() => instance ??= new StandardPurchasingModule();
    }

    public class PayoutDefinition
    {
        public string type { get; }
        public string subtype { get; }
        public double quantity { get; }
        public string data { get; }

        public PayoutDefinition(string type, string subtype, double quantity, string data)
        {
            this.type = type; this.subtype = subtype; this.quantity = quantity; this.data = data;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }
        public IEnumerable<PayoutDefinition> payouts { get; }

        public ProductDefinition(string id, ProductType type, IEnumerable<PayoutDefinition> payouts)
        {
            this.id = id; this.type = type; this.payouts = payouts;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public string localizedTitle { get; }

        public ProductMetadata(string priceString, string title)
        {
            localizedPriceString = priceString; localizedTitle = title;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public string transactionID { get; internal set; }
        public string appleOriginalTransactionID { get; }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition; this.metadata = metadata;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; }

        internal ProductCollection(Product[] products) { all = products; }

        public Product WithID(string id) => Array.Find(all, p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        void OnInitializeFailed(InitializationFailureReason error, string message);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IDetailedStoreListener : IStoreListener
    {
        void OnPurchaseFailed(Product product, PurchaseFailureDescription failureDescription);
    }

    /// <summary>The catalog data file: Data/IAPProductCatalog.json next to the running assembly.</summary>
    public class ProductCatalog
    {
        public List<ProductCatalogItem> products = new List<ProductCatalogItem>();

        public static ProductCatalog LoadDefaultCatalog()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Data", "IAPProductCatalog.json");
            if (!File.Exists(path)) return new ProductCatalog();
            return JsonConvert.DeserializeObject<ProductCatalog>(File.ReadAllText(path)) ?? new ProductCatalog();
        }
    }

    public class ProductCatalogItem
    {
        public string id;
        public string title;
        public string price;
        public ProductType type;
        public List<ProductCatalogPayout> payouts = new List<ProductCatalogPayout>();
    }

    public class ProductCatalogPayout
    {
        public string type;
        public string subtype;
        public double quantity;
        public string data;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        private ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
    }

    public static class IAPConfigurationHelper
    {
        public static void PopulateConfigurationBuilder(ref ConfigurationBuilder builder, ProductCatalog catalog)
        {
            foreach (ProductCatalogItem item in catalog.products)
            {
                var payouts = new List<PayoutDefinition>();
                foreach (ProductCatalogPayout p in item.payouts)
                    payouts.Add(new PayoutDefinition(p.type, p.subtype, p.quantity, p.data));
                // Unity fills a product's metadata from the store during initialization, whereas
                // this stub copies the catalog item's price and title into it.
                builder.products.Add(new Product(new ProductDefinition(item.id, item.type, payouts), new ProductMetadata(item.price, item.title)));
            }
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Hands the listener a controller at once; with no products, initialization fails as in Unity.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable, "No products are available");
                return;
            }
            listener.OnInitialized(new StoreController(listener, builder.products.ToArray()), new ExtensionProvider());
        }
    }

    internal class ExtensionProvider : IExtensionProvider { }

    /// <summary>The stand-in's controller: there is no store, so every purchase fails unpaid.</summary>
    public class StoreController : IStoreController
    {
        private readonly IStoreListener listener;
        public ProductCollection products { get; }
        /// <summary>Purchases that ProcessPurchase left Pending and that are not yet confirmed.</summary>
        public readonly List<Product> PendingPurchases = new List<Product>();

        internal StoreController(IStoreListener listener, Product[] products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public void InitiatePurchase(Product product)
        {
            PurchaseFailureReason reason = product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined;
            if (listener is IDetailedStoreListener detailed)
                detailed.OnPurchaseFailed(product, new PurchaseFailureDescription(product?.definition.id, reason, "There is no store: no payment was made"));
            else
                listener.OnPurchaseFailed(product, reason);
        }

        public void ConfirmPendingPurchase(Product product) => PendingPurchases.Remove(product);

        /// <summary>Test hook: completes a purchase of the product as a paid store would, calling ProcessPurchase.</summary>
        public PurchaseProcessingResult CompleteTestPurchase(string productId)
        {
            Product product = products.WithID(productId);
            product.transactionID = Guid.NewGuid().ToString("N");
            PurchaseProcessingResult result = listener.ProcessPurchase(new PurchaseEventArgs(product));
            if (result == PurchaseProcessingResult.Pending) PendingPurchases.Add(product);
            return result;
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public class PurchaseFailureDescription
    {
        public string productId { get; }
        public PurchaseFailureReason reason { get; }
        public string message { get; }

        public PurchaseFailureDescription(string productId, PurchaseFailureReason reason, string message)
        {
            this.productId = productId; this.reason = reason; this.message = message;
        }
    }
}
