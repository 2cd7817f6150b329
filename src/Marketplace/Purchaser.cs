using UnityEngine;
using UnityEngine.Purchasing;

namespace Marketplace {
    public enum PurchaseSuccessType { succeed, failed }

    /// <summary>
    /// The store listener, made in the menu: it sets up the store with the IAP buttons' product
    /// ids and reports each purchase through shopManager.PurchaseDone / PurchaseFailed.
    /// </summary>
    public class Purchaser : MonoBehaviour, IStoreListener
    {
        public static Purchaser Instance { get; private set; }
        public string[] productIDs;
        private IStoreController controller;

        private void Awake()
        {
            Instance = this;
            ConfigurationBuilder builder = new ConfigurationBuilder();
            foreach (string id in productIDs)
                builder.AddProduct(id, ProductType.Consumable);
            UnityPurchasing.Initialize(this, builder);
        }

        public Product GetProductInfo(string id)
        {
            return controller.WithID(id);
        }

        public void BuyProductID(string id)
        {
            controller.InitiatePurchase(controller.WithID(id));
        }

        public void OnInitialized(IStoreController storeController)
        {
            controller = storeController;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            print("purchasing not initialized: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            shopManager.PurchaseDone(e.purchasedProduct, PurchaseSuccessType.succeed);
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>A duplicate transaction counts as bought; any other failure is declined.</summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            if (reason == PurchaseFailureReason.DuplicateTransaction)
                shopManager.PurchaseFailed(product, reason);
            else
                shopManager.PurchaseDone(product, PurchaseSuccessType.failed);
        }
    }
}
