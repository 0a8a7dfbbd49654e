// Stand-in for the Google Play store behind OpenIAB (OnePF): its catalogue of the game's products with their prices,
// and the purchases the player owns until they are consumed. Nothing is ever paid unless a test's own call to
// BillingTestControl.PayNextPurchase said so.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OnePF
{
    internal static class GooglePlayStandIn
    {
        private const string SKU_PREFIX = "com.brileren.mermaid.";

        // The products set up for the game in the store, with their prices in the store's currency.
        private static readonly Dictionary<string, decimal> _prices = new Dictionary<string, decimal>
        {
            { "coins1", 0.99m }, { "coins2", 1.99m }, { "coins3", 9.99m }, { "coins4", 29.99m },
            { "coins5", 0.99m }, { "coins6", 4.99m }, { "coins7", 14.99m }, { "coins8", 34.99m },
            { "coins9", 4.99m }, { "unlimited", 2.99m }, { "action_first", 0.99m }, { "action_second", 1.99m },
            { "action_vip", 49.99m }, { "action39", 4.99m }, { "action3", 0.99m }, { "action4", 1.99m },
            { "action_vip2", 9.99m }, { "cristmas_sale", 2.99m }, { "cristmas_sale_bonus", 2.99m },
            { "patric_offer", 2.99m }, { "patric_offer_shared", 2.99m }, { "special_lily1", 1.99m },
            { "special_lily2", 3.99m }
        };

        private static readonly Dictionary<string, Purchase> _owned = new Dictionary<string, Purchase>();
        // SKU -> the receipt token of its next purchase, which a test set to be paid.
        private static readonly Dictionary<string, string> _paidNext = new Dictionary<string, string>();
        private static int _orders;

        public static SkuDetails GetDetails(string storeSku)
        {
            decimal price;
            if (storeSku == null || !storeSku.StartsWith(SKU_PREFIX) || !_prices.TryGetValue(storeSku.Substring(SKU_PREFIX.Length), out price))
            {
                return null;
            }
            string value = price.ToString("0.00", CultureInfo.InvariantCulture);
            return new SkuDetails("€" + value, value, "EUR");
        }

        public static bool IsOwned(string storeSku)
        {
            return _owned.ContainsKey(storeSku);
        }

        public static List<Purchase> OwnedPurchases()
        {
            return _owned.Values.ToList();
        }

        /// <summary>The player's payment: a purchase (then owned) only if a test set this SKU's next purchase to be paid, else null.</summary>
        public static Purchase Pay(string storeSku)
        {
            string token;
            if (!_paidNext.Remove(storeSku, out token))
            {
                return null;
            }
            _orders++;
            Purchase purchase = new Purchase(storeSku, token, "GPA.3371-2264-1390-" + _orders.ToString("D5"));
            _owned[storeSku] = purchase;
            return purchase;
        }

        public static bool Consume(string storeSku, string token)
        {
            Purchase owned;
            if (!_owned.TryGetValue(storeSku, out owned) || owned.Token != token)
            {
                return false;
            }
            _owned.Remove(storeSku);
            return true;
        }

        internal static void PayNext(string storeSku, string token)
        {
            _paidNext[storeSku] = token;
        }

        internal static void Reset()
        {
            _owned.Clear();
            _paidNext.Clear();
            _orders = 0;
        }
    }
}
