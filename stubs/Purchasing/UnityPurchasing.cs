// Stand-in for Unity IAP (UnityEngine.Purchasing.UnityPurchasing): a billing stand-in acting as the
// Google Play store. EVERY PURCHASE ANSWERS UNPAID: InitiatePurchase ends in
// listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined) and no receipt is made.
// The one exception: a test's own call to UnityPurchasing.MarkNextPurchasePaidForTest() makes the next
// purchase (only that one) paid. Only a test calls it; no key, setting, start option or environment
// variable can set it. A paid purchase runs listener.ProcessPurchase with a Google-style receipt:
//   {"Store":"GooglePlay","TransactionID":"<token>","Payload":"{\"json\":\"{\\\"orderId\\\":\\\"GPA.…\\\",
//    \\\"productId\\\":…,\\\"purchaseTime\\\":…,\\\"purchaseState\\\":0,\\\"purchaseToken\\\":…}\",
//    \"signature\":\"<base64 SHA-256 of json: a checksum, there is no Google key here>\"}"}
// Initialize hands the listener a controller holding the products the game configured (store id from
// the GooglePlay entry of IDs, each at its price in UnityPurchasing.Prices, else not available to purchase), or
// OnInitializeFailed(NoProductsAvailable) when none were added. Answers come on the next
// frame, as the real store answers. Every purchase is kept in UnityPurchasing.Purchases (a test can
// read it): declined, pending (ProcessPurchase said Pending), completed, or confirmed by
// ConfirmPendingPurchase. RestoreTransactions has nothing to restore and answers true.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        public enum PurchaseState
        {
            Started,
            Declined,
            Pending,
            Completed,
            Confirmed
        }

        public class PurchaseRecord
        {
            public string ProductId;
            public bool Paid;
            public PurchaseState State;
            public string TransactionID;
        }

        internal const string StoreName = GooglePlay.Name;

        public static readonly List<PurchaseRecord> Purchases = new List<PurchaseRecord>();

        // The store's price list, store id → USD: Initialize lists the project's product data (Resources/StoreProductsData);
        // a test lists the products of the offers it serves.
        public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();

        static bool s_nextPurchasePaid;
        static int s_lastOrder;

        // Test hook: the next purchase is paid. Only a test's own call sets this.
        public static void MarkNextPurchasePaidForTest()
        {
            s_nextPurchasePaid = true;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            foreach (var data in JObject.Parse(Resources.Load<TextAsset>("StoreProductsData").text)["ProductsData"])
            {
                Prices[(string)data["gpProductId"]] = (decimal)data["price"];
            }
            decimal price;
            var products = builder.Products.Select(d => new Product(d, Prices.TryGetValue(d.storeSpecificId, out price) ? new ProductMetadata(price, "USD") : null)).ToArray();

            NextFrame.Post(() =>
            {
                if (products.Length == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var store = new Store(listener, new ProductCollection(products));
                listener.OnInitialized(store, store);
            });
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener _listener;

            public Store(IStoreListener listener, ProductCollection products)
            {
                _listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                var record = new PurchaseRecord
                {
                    ProductId = product.definition.id,
                    Paid = s_nextPurchasePaid,
                    State = PurchaseState.Started
                };
                s_nextPurchasePaid = false;
                Purchases.Add(record);

                NextFrame.Post(() =>
                {
                    if (!record.Paid)
                    {
                        record.State = PurchaseState.Declined;
                        _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }

                    record.TransactionID = Guid.NewGuid().ToString("N");
                    product.transactionID = record.TransactionID;
                    product.receipt = MakeReceipt(product, record.TransactionID);
                    var result = _listener.ProcessPurchase(new PurchaseEventArgs(product));
                    record.State = result == PurchaseProcessingResult.Pending ? PurchaseState.Pending : PurchaseState.Completed;
                });
            }

            public void ConfirmPendingPurchase(Product product)
            {
                var record = Purchases.FirstOrDefault(r => r.State == PurchaseState.Pending && r.TransactionID == product.transactionID);
                if (record != null)
                {
                    record.State = PurchaseState.Confirmed;
                }
            }

            public T GetExtension<T>()
            {
                return this is T ? (T)(object)this : default(T);
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                NextFrame.Post(() => callback(true));
            }
        }

        static string MakeReceipt(Product product, string token)
        {
            string json = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "orderId", "GPA.0000-0000-0000-" + (++s_lastOrder).ToString("D5") },
                { "productId", product.definition.storeSpecificId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "purchaseToken", token }
            });
            string signature;
            using (var sha = SHA256.Create())
            {
                signature = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(json)));
            }
            string payload = JsonConvert.SerializeObject(new Dictionary<string, object> { { "json", json }, { "signature", signature } });
            return JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "Store", StoreName },
                { "TransactionID", token },
                { "Payload", payload }
            });
        }
    }
}
