// Stand-in for the Unity IAP billing service: purchases answer unpaid unless a test has set it to pay.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined, UserCancelled, Unknown }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IStoreListener {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() { return instance; }
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    // A product's id in each store.
    public class IDs : IEnumerable<KeyValuePair<string, string>> {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores) {
            foreach(string store in stores) byStore[store] = id;
        }

        internal string For(string store, string fallback) {
            string id;
            return byStore.TryGetValue(store, out id) ? id : fallback;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ConfigurationBuilder {
        internal readonly List<Product> products = new List<Product>();

        /// <summary>
        /// Both module arguments are ignored here. In Unity IAP the modules decide which store the
        /// builder configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) {
            return new ConfigurationBuilder();
        }

        // The store of this platform picks the store-specific id.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) {
            bool apple = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer;
            string storeId = storeIDs == null ? id : storeIDs.For(apple ? AppleAppStore.Name : GooglePlay.Name, id);
            products.Add(new Product(new ProductDefinition(id, storeId, type)));
            return this;
        }
    }

    public class ProductDefinition {
        public readonly string id, storeSpecificId;
        public readonly ProductType type;

        public ProductDefinition(string id, string storeSpecificId, ProductType type) {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }

    public class Product {
        public readonly ProductDefinition definition;
        /// <summary>
        /// Every product stays purchasable here. In Unity IAP this flag reflects what the store
        /// reports after initialization.
        /// </summary>
        public bool availableToPurchase = true;

        internal Product(ProductDefinition definition) { this.definition = definition; }
    }

    public class ProductCollection {
        readonly List<Product> all;

        internal ProductCollection(List<Product> all) { this.all = all; }

        public Product WithID(string id) {
            return all.Find(p => p.definition.id == id || p.definition.storeSpecificId == id);
        }
    }

    public class PurchaseEventArgs {
        public readonly Product purchasedProduct;

        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public static class UnityPurchasing {
        // For tests only: set by a test's own call to make purchases paid; no game code sets it.
        public static bool TestPays;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
            Store store = new Store(listener, new ProductCollection(builder.products));
            // Initialization succeeds at once, inside this call. Unity IAP reports it to the
            // listener later, once the store has answered, and may call OnInitializeFailed
            // instead.
            listener.OnInitialized(store, store);
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions {
        readonly IStoreListener listener;

        public ProductCollection products { get; private set; }

        public Store(IStoreListener listener, ProductCollection products) {
            this.listener = listener;
            this.products = products;
        }

        public void InitiatePurchase(Product product) {
            Debug.Log("Billing: purchase of " + product.definition.storeSpecificId + (UnityPurchasing.TestPays ? " paid" : " unpaid"));
            // The listener is answered before this call returns, and the result of ProcessPurchase
            // is dropped, so Pending has no effect. Unity IAP answers later and keeps a Pending
            // purchase open until it is confirmed.
            if(UnityPurchasing.TestPays)
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            else
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        public T GetExtension<T>() where T : IStoreExtension {
            return this is T ? (T)(object)this : default(T);
        }

        // Nothing was ever paid, so nothing is restored.
        public void RestoreTransactions(Action<bool> callback) {
            callback(false);
        }
    }
}
