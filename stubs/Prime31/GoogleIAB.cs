// Stand-in for Prime31 Google Play In-App Billing (GoogleIAB, GoogleIABManager and their data types).
// Unpaid unless a test's own call (MakeNextPurchasePaid) makes the next purchase paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Prime31
{
    public class GoogleSkuInfo
    {
        public string title;
        public string price;
        public string type;
        public string description;
        public string productId;
        public string priceCurrencyCode;
        public long priceAmountMicros;
    }

    public class GooglePurchase
    {
        public string packageName;
        public string orderId;
        public string productId;
        public string developerPayload;
        public string type;
        public long purchaseTime;
        public string purchaseToken;
        public string signature;
        public string originalJson;

        public override string ToString()
        {
            return "<GooglePurchase> productId: " + productId + ", orderId: " + orderId + ", purchaseToken: " + purchaseToken;
        }
    }

    public static class GoogleIAB
    {
        public const int UserCancelledResponse = -1005;

        /// <summary>What the game asked of billing, one line per call (tests read it).</summary>
        public static List<string> Recorded = new List<string>();

        static bool s_nextPaid;
        static int s_orders;
        static readonly HashSet<string> s_receipts = new HashSet<string>();

        static void Record(string line)
        {
            Recorded.Add(line);
            Debug.Log("[GoogleIAB] " + line);
        }

        public static void Reset()
        {
            Recorded.Clear();
            s_nextPaid = false;
            s_orders = 0;
            s_receipts.Clear();
        }

        /// <summary>Test-only: the next purchase is paid by the player (one purchase only).</summary>
        public static void MakeNextPurchasePaid()
        {
            s_nextPaid = true;
        }

        /// <summary>Whether this receipt JSON came from a paid purchase of this stand-in.</summary>
        public static bool IsIssuedReceipt(string receiptJson)
        {
            return receiptJson != null && s_receipts.Contains(receiptJson);
        }

        /// <summary>
        /// The publicKey is ignored and billingSupportedEvent is always raised on a later frame,
        /// while the Prime31 plugin on a device can raise billingNotSupportedEvent instead.
        /// </summary>
        public static void init(string publicKey)
        {
            Record("init");
            EngineLoop.Defer(GoogleIABManager.RaiseBillingSupported);
        }

        /// <summary>SKU details from the catalogue's real-money items (Assets/Server/Catalog/StoreItems.json).</summary>
        internal static void QueryInventory(string[] skus, Action<List<GoogleSkuInfo>> then)
        {
            Record("queryInventory " + (skus == null ? "" : string.Join(",", skus)));
            EngineLoop.Defer(() =>
            {
                List<GoogleSkuInfo> found = new List<GoogleSkuInfo>();
                foreach (GoogleSkuInfo info in Catalogue())
                    if (skus == null || skus.Length == 0 || Array.IndexOf(skus, info.productId) >= 0)
                        found.Add(info);
                // The list of owned purchases is always empty here, while on Google Play
                // queryInventorySucceededEvent also lists purchases the player already holds.
                GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), found);
                if (then != null) then(found);
            });
        }

        /// <summary>Fails as cancelled by the player unless MakeNextPurchasePaid was called; then raises
        /// purchaseCompleteAwaitingVerificationEvent with a receipt it remembers, and purchaseSucceededEvent.</summary>
        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            PurchaseProduct(sku, developerPayload, null);
        }

        internal static void PurchaseProduct(string sku, string developerPayload, Action<bool, string> then)
        {
            bool paid = s_nextPaid;
            s_nextPaid = false;
            Record("purchaseProduct " + sku + (paid ? " paid" : " not paid"));
            EngineLoop.Defer(() =>
            {
                if (!paid)
                {
                    string error = "User cancelled. (response: " + UserCancelledResponse + ")";
                    GoogleIABManager.RaisePurchaseFailed(error, UserCancelledResponse);
                    if (then != null) then(false, error);
                    return;
                }
                int n = ++s_orders;
                GooglePurchase p = new GooglePurchase
                {
                    packageName = "com.example.fishgame",
                    orderId = "GPA.LOCAL-" + n,
                    productId = sku,
                    developerPayload = developerPayload,
                    type = "inapp",
                    purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    purchaseToken = "local-purchase-token-" + n,
                    signature = "local-signature-" + n,
                };
                // originalJson is built locally and signature is only a numbered label, whereas a
                // Google Play purchase carries a signature over originalJson that the public key
                // passed to init can verify.
                p.originalJson = JsonConvert.SerializeObject(new Dictionary<string, object>
                {
                    { "orderId", p.orderId }, { "packageName", p.packageName }, { "productId", p.productId },
                    { "purchaseTime", p.purchaseTime }, { "purchaseState", 0 }, { "developerPayload", p.developerPayload },
                    { "purchaseToken", p.purchaseToken },
                });
                s_receipts.Add(p.originalJson);
                Record("purchased " + sku + " " + p.orderId);
                GoogleIABManager.RaisePurchaseCompleteAwaitingVerification(p.originalJson, p.signature);
                GoogleIABManager.RaisePurchaseSucceeded(p);
                if (then != null) then(true, null);
            });
        }

        /// <summary>
        /// This always succeeds on a later frame, even for a product never bought, while Google
        /// Play reports consumePurchaseFailedEvent for a product the player does not own.
        /// </summary>
        public static void consumeProduct(string sku)
        {
            Record("consumeProduct " + sku);
            EngineLoop.Defer(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(new GooglePurchase { productId = sku }));
        }

        internal static List<GoogleSkuInfo> Catalogue()
        {
            List<GoogleSkuInfo> list = new List<GoogleSkuInfo>();
            string path = Path.Combine(EngineLoop.AssetsPath, "Server", "Catalog", "StoreItems.json");
            if (!File.Exists(path))
            {
                Debug.LogWarning("[GoogleIAB] no catalogue at " + path);
                return list;
            }
            JToken root = JToken.Parse(File.ReadAllText(path));
            JArray items = root as JArray ?? (root["Catalog"] as JArray) ?? new JArray();
            foreach (JToken item in items)
            {
                JToken rm = item["VirtualCurrencyPrices"] == null ? null : item["VirtualCurrencyPrices"]["RM"];
                if (rm == null) continue;
                long cents = rm.Value<long>();
                // Currency is fixed at USD and the price comes from the RM cents, for example 199
                // gives "1.99" and 1990000 micros, while Google Play reports the price and
                // currency of the player's own store.
                list.Add(new GoogleSkuInfo
                {
                    productId = (string)item["ItemId"],
                    title = (string)item["DisplayName"] ?? (string)item["ItemId"],
                    description = (string)item["Description"] ?? string.Empty,
                    type = "inapp",
                    price = (cents / 100m).ToString("0.00", CultureInfo.InvariantCulture),
                    priceAmountMicros = cents * 10000L,
                    priceCurrencyCode = "USD",
                });
            }
            return list;
        }
    }

    public class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void RaiseBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
        internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> p, List<GoogleSkuInfo> s) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(p, s); }
        internal static void RaisePurchaseCompleteAwaitingVerification(string data, string sig) { if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(data, sig); }
        internal static void RaisePurchaseSucceeded(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
        internal static void RaisePurchaseFailed(string error, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }
        internal static void RaiseConsumePurchaseSucceeded(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
    }
}
