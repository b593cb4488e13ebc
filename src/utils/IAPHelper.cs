/*
 * Reads the coin catalogue from a Resources text file and hands it to Unity Purchasing. It keeps
 * the store controller once initialization reports back. Purchase outcomes go out to listeners as
 * a single succeeded or failed event.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;

namespace utils {
    /// <summary>
    /// The coin store. The catalogue (Resources/products: id, coins, price per line) is the game's;
    /// "coin_ads" comes first and stands for the rewarded ad, not a purchase.
    /// </summary>
    internal class IAPHelper : IStoreListener {
        internal enum IAP_STATUS { Succeeded, Failed }

        internal static IAPHelper me { get; } = new IAPHelper();

        internal event Action<IAP_STATUS> OnCallbackEvent = (status) => { };

        IStoreController _store;

        /// <summary>
        /// Call Buy only after this is true, because _store is null until OnInitialized runs.
        /// </summary>
        internal bool isInitialized { get { return _store != null; } }
        internal ProductCollection products { get { return _store?.products; } }

        internal void Init() {
            List<Product> catalogue = new List<Product>();
            foreach (string line in Resources.Load<TextAsset>("products").text.Split('\n')) {
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                // Splits into at most three fields, so the price keeps its spaces: "id 100 1.99
                // USD" gives "id", "100" and "1.99 USD".
                string[] fields = line.Trim().Split(new[] { ' ' }, 3);
                // The invariant culture makes a dot decimal parse the same way under any device
                // locale. A line with fewer than two fields cannot be read.
                catalogue.Add(new Product(
                    new ProductDefinition(fields[0], new PayoutDefinition(double.Parse(fields[1], CultureInfo.InvariantCulture))),
                    new ProductMetadata(fields.Length > 2 ? fields[2] : null)));
            }
            UnityPurchasing.Initialize(this, catalogue);
        }

        internal void Buy(string productId) {
            _store.InitiatePurchase(productId);
        }

        public void OnInitialized(IStoreController controller) {
            _store = controller;
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
            // Every processed purchase is completed at once, and listeners are told only that it
            // succeeded, not which product was bought.
            OnCallbackEvent(IAP_STATUS.Succeeded);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
            // The failure reason and product are not passed on to listeners.
            OnCallbackEvent(IAP_STATUS.Failed);
        }
    }
}
