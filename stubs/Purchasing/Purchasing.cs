// Stand-in for Unity IAP (UnityEngine.Purchasing): the store initializes at once with the products
// that the listener's builder registers, none of them holding a receipt, and every purchase answers
// unpaid through OnPurchaseFailed. Only a test may set UnityPurchasing.ApprovePurchasesInTests; then a
// purchase gives the product a receipt and is passed to ProcessPurchase.
using System;
using System.Collections.Generic;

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
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    // The stand-in never fails to initialize.
    public enum InitializationFailureReason
    {
    }

    public enum Result
    {
        True,
        False
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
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

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = id;
            this.type = type;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string receipt { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; private set; }

        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product WithID(string id)
        {
            return Array.Find(all, p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>For tests only: when true, a purchase is paid. Nothing in the game sets it.</summary>
        public static bool ApprovePurchasesInTests = false;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // As the real store, initialization waits for a network; here it waits for good.
            if (Application.internetReachability == NetworkReachability.NotReachable) return;
            Store store = new Store(listener, builder.products.ConvertAll(d => new Product(d)).ToArray());
            listener.OnInitialized(store, store);
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;

        public ProductCollection products { get; private set; }

        public Store(IStoreListener listener, Product[] all)
        {
            this.listener = listener;
            products = new ProductCollection(all);
        }

        public void InitiatePurchase(Product product)
        {
            if (!UnityPurchasing.ApprovePurchasesInTests)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.receipt = "{\"Store\":\"StandIn\",\"Payload\":\"" + product.definition.id + "\"}";
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        // Nothing was bought before, so there is nothing to restore; the restore itself succeeds.
        public void RestoreTransactions(Action<bool> callback)
        {
            callback(true);
        }
    }

    public class SubscriptionInfo
    {
        readonly bool subscribed;

        internal SubscriptionInfo(bool subscribed)
        {
            this.subscribed = subscribed;
        }

        public Result isSubscribed()
        {
            return subscribed ? Result.True : Result.False;
        }

        public Result isExpired()
        {
            return subscribed ? Result.False : Result.True;
        }
    }

    public class SubscriptionManager
    {
        readonly Product product;

        // The second argument is the intro-price JSON in Unity IAP; the stand-in has no prices.
        public SubscriptionManager(Product product, string introJson)
        {
            this.product = product;
        }

        public SubscriptionInfo getSubscriptionInfo()
        {
            return new SubscriptionInfo(product.hasReceipt);
        }
    }
}

namespace UnityEngine.Purchasing.MiniJSON
{
    // UIMain imports this namespace and uses nothing from it; a namespace exists only through a type.
    public static class Json
    {
    }
}
