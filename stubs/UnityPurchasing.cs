// Stand-in for Unity IAP (UnityEngine.Purchasing): billing is not rebuilt. The store knows the
// products it was set up with and their prices (web/billing.example/prices, id:price a line), and
// answers every purchase unpaid (PaymentDeclined), unless a test's own call to PayNext pays one.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.Purchasing {
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }

    public class ProductDefinition {
        public string id;
    }
    public class ProductMetadata {
        public string localizedPriceString = "";
    }
    public class Product {
        public ProductDefinition definition = new ProductDefinition();
        public ProductMetadata metadata = new ProductMetadata();
    }
    public class PurchaseEventArgs {
        public Product purchasedProduct;
    }

    public interface IStoreListener {
        void OnInitialized(IStoreController controller);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }
    public interface IStoreController {
        Product WithID(string id);
        void InitiatePurchase(Product product);
    }

    public class ConfigurationBuilder {
        internal readonly List<string> ids = new List<string>();
        /// <summary>
        /// The type is dropped and only the id kept; Unity IAP stores each product's type in its
        /// definition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type) { ids.Add(id); return this; }
    }

    public static class UnityPurchasing {
        static readonly List<string> paid = new List<string>();
        /// <summary>For a test only: the next purchase of productId is paid.</summary>
        public static void PayNext(string productId) { paid.Add(productId); }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
            string file = WebServer.FileOf("https://billing.example/prices");
            Dictionary<string, string> prices = (file == null ? new string[0] : File.ReadAllLines(file))
                .Select(l => l.Split(':')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            Store store = new Store(listener);
            foreach (string id in builder.ids)
                store.products.Add(new Product { definition = { id = id }, metadata = { localizedPriceString = prices.TryGetValue(id, out string p) ? p : "" } });
            // OnInitialized is called at once, inside Initialize, and OnInitializeFailed never is;
            // Unity IAP answers later and can fail.
            listener.OnInitialized(store);
        }

        class Store : IStoreController {
            readonly IStoreListener listener;
            internal readonly List<Product> products = new List<Product>();
            internal Store(IStoreListener listener) { this.listener = listener; }
            public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
            public void InitiatePurchase(Product product) {
                if (product == null) return;
                // The listener's Pending or Complete answer is ignored here; in Unity IAP, Pending
                // leaves the purchase open until it is confirmed.
                if (paid.Remove(product.definition.id)) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
