// Stand-in for the purchasing service's IAPButton: a button that buys its product, and the store manager that
// holds the catalog the host sets. A purchase is never paid unless a test asks for it (TestPaysNext).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    public class IAPButton : MonoBehaviour
    {
        public class OnPurchaseCompletedEvent : UnityEvent<Product> { }

        // The events stand-in has no two-argument UnityEvent, so this one keeps its own listeners, called in order.
        public class OnPurchaseFailedEvent
        {
            private readonly List<System.Action<Product, PurchaseFailureReason>> calls = new List<System.Action<Product, PurchaseFailureReason>>();

            public void AddListener(System.Action<Product, PurchaseFailureReason> call) { calls.Add(call); }

            public void Invoke(Product product, PurchaseFailureReason reason)
            {
                foreach (System.Action<Product, PurchaseFailureReason> call in calls.ToArray())
                    call(product, reason);
            }
        }

        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        private void Start()
        {
            Button button = GetComponent<Button>();
            if (button != null)
                button.onClick.AddListener(PurchaseProduct);
        }

        /// <summary>What a tap on the button does: asks the store for productId and reports the answer.</summary>
        public void PurchaseProduct()
        {
            IAPButtonStoreManager.Instance.InitiatePurchase(this);
        }

        public class IAPButtonStoreManager
        {
            public static IAPButtonStoreManager Instance { get; } = new IAPButtonStoreManager();

            /// <summary>Null until the host sets a catalog, as when the store could not be reached.</summary>
            public IStoreController StoreController { get; private set; }

            /// <summary>
            /// For tests only: the next purchase of a product in the catalog is paid (the switch then clears).
            /// Nothing in the game, the start or any setting or key sets it.
            /// </summary>
            public bool TestPaysNext;

            private IAPButtonStoreManager() { }

            /// <summary>The host sets the store's catalog: product ids with their prices as the store shows them.</summary>
            public static void SetCatalog(string isoCurrencyCode, params (string id, string localizedPrice)[] products)
            {
                Product[] all = new Product[products.Length];
                for (int i = 0; i < products.Length; i++)
                    all[i] = new Product(new ProductDefinition(products[i].id), new ProductMetadata(products[i].localizedPrice, isoCurrencyCode));
                Instance.StoreController = new Controller(new ProductCollection(all));
            }

            internal void InitiatePurchase(IAPButton button)
            {
                if (StoreController == null)
                {
                    button.onPurchaseFailed.Invoke(null, PurchaseFailureReason.PurchasingUnavailable);
                    return;
                }
                Product product = StoreController.products.WithID(button.productId);
                if (product == null)
                {
                    button.onPurchaseFailed.Invoke(null, PurchaseFailureReason.ProductUnavailable);
                }
                else if (TestPaysNext)
                {
                    TestPaysNext = false;
                    button.onPurchaseComplete.Invoke(product);
                }
                else
                {
                    button.onPurchaseFailed.Invoke(product, PurchaseFailureReason.PaymentDeclined);
                }
            }

            private class Controller : IStoreController
            {
                public ProductCollection products { get; }

                public Controller(ProductCollection products)
                {
                    this.products = products;
                }
            }
        }
    }
}
