// Stand-in for OpenIAB (OnePF), the in-app billing plugin, on Android with Google Play as its store: the calls the game
// makes (mapSku, init, queryInventory, purchaseProduct, consumeProduct, unbindService), answered on the next frame
// through OpenIABEventManager as the plugin answers. The store is GooglePlayStandIn: it answers unpaid (a purchase is
// cancelled) unless a test's own call to BillingTestControl made the next purchase of that SKU succeed.
using System.Collections.Generic;

namespace OnePF
{
    public enum OptionsVerifyMode
    {
        VERIFY_EVERYTHING
    }

    public class Options
    {
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
        public OptionsVerifyMode verifyMode;
    }

    public class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
        public const string STORE_AMAZON = "com.amazon.apps";
    }

    public class OpenIAB_iOS
    {
        public const string STORE = "appstore";
    }

    public class OpenIAB
    {
        // IabHelper's codes for the answers the stand-in gives.
        private const int RESULT_ITEM_UNAVAILABLE = 4;
        private const int RESULT_ITEM_ALREADY_OWNED = 7;
        private const int IABHELPER_REMOTE_EXCEPTION = -1001;
        private const int IABHELPER_USER_CANCELLED = -1005;

        // The game's SKU -> the SKU in Google Play (the device is Android, so only that store is used).
        private static readonly Dictionary<string, string> _googleSkus = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> _appSkus = new Dictionary<string, string>();
        private static bool _bound;

        public static void mapSku(string sku, string storeName, string storeSku)
        {
            if (storeName == OpenIAB_Android.STORE_GOOGLE)
            {
                _googleSkus[sku] = storeSku;
                _appSkus[storeSku] = sku;
            }
        }

        /// <summary>Binds the billing service; Google Play is usable only with its public key when every purchase is verified.</summary>
        public static void init(Options options)
        {
            string key;
            bool hasKey = options.storeKeys.TryGetValue(OpenIAB_Android.STORE_GOOGLE, out key) && !string.IsNullOrEmpty(key);
            if (options.verifyMode == OptionsVerifyMode.VERIFY_EVERYTHING && !hasKey)
            {
                OpenIABEventManager.Post(() => OpenIABEventManager.FireBillingNotSupported("No public key for " + OpenIAB_Android.STORE_GOOGLE));
                return;
            }
            _bound = true;
            OpenIABEventManager.Post(OpenIABEventManager.FireBillingSupported);
        }

        public static void unbindService()
        {
            _bound = false;
        }

        /// <summary>Answers the details of the asked SKUs the store sells and every purchase the player owns and has not consumed.</summary>
        public static void queryInventory(string[] skus)
        {
            if (!_bound)
            {
                OpenIABEventManager.Post(() => OpenIABEventManager.FireQueryInventoryFailed("Billing service is not bound"));
                return;
            }
            Inventory inventory = new Inventory();
            foreach (string sku in skus)
            {
                SkuDetails details = GooglePlayStandIn.GetDetails(StoreSku(sku));
                if (details != null)
                {
                    inventory.AddSkuDetails(sku, details);
                }
            }
            foreach (Purchase purchase in GooglePlayStandIn.OwnedPurchases())
            {
                string sku = AppSku(purchase.Sku);
                inventory.AddPurchase(sku, new Purchase(sku, purchase.Token, purchase.OrderId));
            }
            OpenIABEventManager.Post(() => OpenIABEventManager.FireQueryInventorySucceeded(inventory));
        }

        /// <summary>Opens the store's payment: the player does not pay (cancelled) unless a test set this SKU's next purchase to succeed.</summary>
        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            string storeSku = StoreSku(sku);
            if (!_bound)
            {
                OpenIABEventManager.Post(() => OpenIABEventManager.FirePurchaseFailed(IABHELPER_REMOTE_EXCEPTION, "Billing service is not bound"));
            }
            else if (GooglePlayStandIn.GetDetails(storeSku) == null)
            {
                OpenIABEventManager.Post(() => OpenIABEventManager.FirePurchaseFailed(RESULT_ITEM_UNAVAILABLE, "Item Unavailable"));
            }
            else if (GooglePlayStandIn.IsOwned(storeSku))
            {
                OpenIABEventManager.Post(() => OpenIABEventManager.FirePurchaseFailed(RESULT_ITEM_ALREADY_OWNED, "Item Already Owned"));
            }
            else
            {
                Purchase purchase = GooglePlayStandIn.Pay(storeSku);
                if (purchase == null)
                {
                    OpenIABEventManager.Post(() => OpenIABEventManager.FirePurchaseFailed(IABHELPER_USER_CANCELLED, "User canceled"));
                }
                else
                {
                    Purchase answer = new Purchase(sku, purchase.Token, purchase.OrderId);
                    OpenIABEventManager.Post(() => OpenIABEventManager.FirePurchaseSucceeded(answer));
                }
            }
        }

        public static void consumeProduct(Purchase purchase)
        {
            if (_bound && purchase != null && GooglePlayStandIn.Consume(StoreSku(purchase.Sku), purchase.Token))
            {
                OpenIABEventManager.Post(() => OpenIABEventManager.FireConsumePurchaseSucceeded(purchase));
            }
            else
            {
                OpenIABEventManager.Post(() => OpenIABEventManager.FireConsumePurchaseFailed("Item not owned"));
            }
        }

        internal static string StoreSku(string sku)
        {
            string storeSku;
            return _googleSkus.TryGetValue(sku, out storeSku) ? storeSku : sku;
        }

        private static string AppSku(string storeSku)
        {
            string sku;
            return _appSkus.TryGetValue(storeSku, out sku) ? sku : storeSku;
        }

        internal static void Reset()
        {
            _googleSkus.Clear();
            _appSkus.Clear();
            _bound = false;
        }
    }
}
