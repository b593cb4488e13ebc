// Stand-in for Unity IAP (not the real SDK): a store that sells the game's catalogue and answers
// every purchase unpaid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing {
    public class PayoutDefinition {
        public double quantity { get; }
        public PayoutDefinition(double quantity) { this.quantity = quantity; }
    }

    public class ProductDefinition {
        public string id { get; }
        public PayoutDefinition payout { get; }
        public ProductDefinition(string id, PayoutDefinition payout) { this.id = id; this.payout = payout; }
    }

    public class ProductMetadata {
        public string localizedPriceString { get; }
        public ProductMetadata(string localizedPriceString) { this.localizedPriceString = localizedPriceString; }
    }

    public class Product {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
    }

    public class ProductCollection {
        public Product[] all { get; }
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public enum PurchaseFailureReason { PaymentDeclined, ProductUnavailable }
    public enum PurchaseProcessingResult { Complete }

    public class PurchaseEventArgs { }

    public interface IStoreController {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    // Answers on the frame thread, at the next frame.
    public interface IStoreListener {
        void OnInitialized(IStoreController controller);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public static class UnityPurchasing {
        // Test record: the product ids of every purchase asked for.
        internal static readonly List<string> purchases = new List<string>();

        static UnityPurchasing() {
            Host.Resetting += () => purchases.Clear();
        }

        public static void Initialize(IStoreListener listener, IEnumerable<Product> catalogue) {
            Store store = new Store(listener, new ProductCollection(catalogue.ToArray()));
            // Initialization here always succeeds; Unity IAP can instead call OnInitializeFailed,
            // which this listener interface does not have.
            Host.Post(() => listener.OnInitialized(store));
        }

        class Store : IStoreController {
            readonly IStoreListener _listener;
            public ProductCollection products { get; }

            internal Store(IStoreListener listener, ProductCollection products) {
                _listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(string productId) {
                purchases.Add(productId);
                Product product = products.WithID(productId);
                Host.Post(() => {
                    if (product == null)
                        _listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                    else
                        _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }
        }
    }
}
