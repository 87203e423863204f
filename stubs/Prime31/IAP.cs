// Stand-in for Prime31's cross-platform IAP wrapper; on Android it goes through the GoogleIAB stand-in.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class IAPProduct
    {
        public string productId;
        public string title;
        public string price;
        public string description;
        public string currencyCode;
    }

    public static class IAP
    {
        public static void init(string androidPublicKey)
        {
            GoogleIAB.init(androidPublicKey);
        }

        /// <summary>Queries the Android SKUs; queryInventorySucceededEvent fires, then the completion gets the products.</summary>
        public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
        {
            GoogleIAB.QueryInventory(androidSkus, skus =>
            {
                List<IAPProduct> products = new List<IAPProduct>();
                foreach (GoogleSkuInfo s in skus)
                    products.Add(new IAPProduct { productId = s.productId, title = s.title, price = s.price, description = s.description, currencyCode = s.priceCurrencyCode });
                if (completionHandler != null) completionHandler(products);
            });
        }

        /// <summary>Buys, and on success consumes, the product; the completion gets (didSucceed, error).</summary>
        public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
        {
            GoogleIAB.PurchaseProduct(productId, string.Empty, (ok, error) =>
            {
                if (ok) GoogleIAB.consumeProduct(productId);
                if (completionHandler != null) completionHandler(ok, error);
            });
        }
    }
}
