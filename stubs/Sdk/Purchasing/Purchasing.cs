// Stand-in for UnityEngine.Purchasing (Unity IAP): a store that lists the products it is given, declines every payment and restores only what a test marked owned.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Stubs;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return _instance;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string currencyCode, decimal price)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            isoCurrencyCode = currencyCode;
            localizedPrice = price;
        }

        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// This is always true here, whereas in Unity IAP it is false for products the store did
        /// not return.
        /// </summary>
        public bool availableToPurchase => true;

        // Only a test's FakeStore.MarkOwned gives a product a receipt.
        public bool hasReceipt => FakeStore.IsOwned(definition.id);
        public string transactionID => hasReceipt ? "fake-transaction-" + definition.id : null;
        public string receipt => hasReceipt
            ? "{\"Store\":\"FakeStore\",\"TransactionID\":\"" + transactionID + "\",\"Payload\":\"owned:" + definition.id + "\"}"
            : null;
    }

    public class ProductCollection
    {
        private readonly Product[] _products;

        internal ProductCollection(Product[] products)
        {
            _products = products;
        }

        public Product[] all => _products;

        public Product WithID(string id)
        {
            return _products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public Product purchasedProduct { get; }
    }

    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> _products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        internal List<ProductDefinition> Definitions => _products;

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // Both module arguments are ignored, and every call gives a new empty builder.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            _products.RemoveAll(p => p.id == id);
            _products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var definitions = builder.Definitions.ToList();
            StubLog.Record("Billing", "initialize with " + definitions.Count + " products: "
                + string.Join(", ", definitions.Select(d => d.id + " (" + d.type + ")")));
            SdkFrames.After(1, () =>
            {
                if (definitions.Count == 0)
                {
                    StubLog.Record("Billing", "initialize failed: " + InitializationFailureReason.NoProductsAvailable);
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var store = new FakeStore.Store(listener, definitions.Select(FakeStore.MakeProduct).ToArray());
                StubLog.Record("Billing", "initialized: " + string.Join(", ",
                    store.products.all.Select(p => p.definition.id + " " + p.metadata.localizedPriceString + (p.hasReceipt ? " owned" : ""))));
                listener.OnInitialized(store, store);
            });
        }
    }

    // Stand-in only. The store's state; MarkOwned is a test hook: only a test's own call may use it. Engine.Reset() forgets the marks.
    public static class FakeStore
    {
        private static readonly HashSet<string> _owned = new HashSet<string>();

        static FakeStore()
        {
            Engine.OnReset += () =>
            {
                lock (_owned)
                {
                    _owned.Clear();
                }
            };
        }

        // Test hook: the product (by id) reports a receipt from now on, and a restore reports it.
        public static void MarkOwned(string productId)
        {
            lock (_owned)
            {
                _owned.Add(productId);
            }
            StubLog.Record("Billing", "test marked owned: " + productId);
        }

        internal static bool IsOwned(string productId)
        {
            lock (_owned)
            {
                return _owned.Contains(productId);
            }
        }

        // A plausible store listing: price by period or kind, title from the id with the app's name, as Google Play shows it.
        internal static Product MakeProduct(ProductDefinition definition)
        {
            string id = definition.id.ToLowerInvariant();
            // The price is invented, not fetched from a store, and is always in USD. For example,
            // the id premium_month contains "month", so it gives 7.99, the string "$7.99" and the
            // title "Premium Month (" followed by the product name and ")". An id with no period
            // word gives 0.99 for a Consumable and 4.99 for any other type.
            decimal price = id.Contains("week") ? 2.99m
                : id.Contains("month") ? 7.99m
                : id.Contains("year") || id.Contains("annual") ? 29.99m
                : definition.type == ProductType.Consumable ? 0.99m : 4.99m;
            var words = definition.id.Split(new[] { '_', '.', '-', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(w => char.ToUpperInvariant(w[0]) + w.Substring(1));
            string name = string.Join(" ", words);
            string title = name + " (" + Application.productName + ")";
            string priceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
            return new Product(definition, new ProductMetadata(priceString, title, "USD", price));
        }

        internal class Store : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
        {
            private readonly IStoreListener _listener;

            public Store(IStoreListener listener, Product[] products)
            {
                _listener = listener;
                this.products = new ProductCollection(products);
            }

            public ProductCollection products { get; }

            // Every payment is declined: nothing here is paid for.
            public void InitiatePurchase(Product product)
            {
                StubLog.Record("Billing", "purchase requested: " + product.definition.id + " " + product.metadata.localizedPriceString);
                SdkFrames.After(1, () =>
                {
                    StubLog.Record("Billing", "purchase failed: " + product.definition.id + " " + PurchaseFailureReason.PaymentDeclined + " (unpaid)");
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T extension ? extension : default(T);
            }

            // Restore reports only the products a test marked owned; otherwise it finds nothing.
            public void RestoreTransactions(Action<bool> callback)
            {
                StubLog.Record("Billing", "restore requested");
                SdkFrames.After(1, () =>
                {
                    var owned = products.all.Where(p => p.hasReceipt).ToList();
                    StubLog.Record("Billing", "restore found " + owned.Count + (owned.Count > 0 ? ": " + string.Join(", ", owned.Select(p => p.definition.id)) : ""));
                    foreach (var product in owned)
                    {
                        // The result that ProcessPurchase returns is ignored here, so a Pending
                        // answer is not kept and delivered again, as Unity IAP would do.
                        _listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                    callback?.Invoke(true);
                });
            }
        }
    }
}
