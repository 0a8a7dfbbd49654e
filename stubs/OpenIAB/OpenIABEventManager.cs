// Stand-in for OpenIAB's (OnePF) event manager: the plugin's answers reach the game through these events, on a later
// frame of the engine stand-in, as the native plugin's messages reach Unity's main thread.
using System;
using UnityEngine;

namespace OnePF
{
    public class OpenIABEventManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;
        // Raised by the plugin on iOS only (App Store restore); the Android stand-in never raises them.
        public static event Action<string> transactionRestoredEvent;
        public static event Action restoreSucceededEvent;
        public static event Action<string> restoreFailedEvent;

        /// <summary>Delivers an answer of the plugin on the next frame.</summary>
        internal static void Post(Action answer)
        {
            Engine.AddUpdater(() =>
            {
                answer();
                return false;
            });
        }

        internal static void Reset()
        {
            billingSupportedEvent = null;
            billingNotSupportedEvent = null;
            queryInventorySucceededEvent = null;
            queryInventoryFailedEvent = null;
            purchaseSucceededEvent = null;
            purchaseFailedEvent = null;
            consumePurchaseSucceededEvent = null;
            consumePurchaseFailedEvent = null;
            transactionRestoredEvent = null;
            restoreSucceededEvent = null;
            restoreFailedEvent = null;
        }

        internal static void FireBillingSupported()
        {
            billingSupportedEvent?.Invoke();
        }

        internal static void FireBillingNotSupported(string error)
        {
            billingNotSupportedEvent?.Invoke(error);
        }

        internal static void FireQueryInventorySucceeded(Inventory inventory)
        {
            queryInventorySucceededEvent?.Invoke(inventory);
        }

        internal static void FireQueryInventoryFailed(string error)
        {
            queryInventoryFailedEvent?.Invoke(error);
        }

        internal static void FirePurchaseSucceeded(Purchase purchase)
        {
            purchaseSucceededEvent?.Invoke(purchase);
        }

        internal static void FirePurchaseFailed(int errorCode, string error)
        {
            purchaseFailedEvent?.Invoke(errorCode, error);
        }

        internal static void FireConsumePurchaseSucceeded(Purchase purchase)
        {
            consumePurchaseSucceededEvent?.Invoke(purchase);
        }

        internal static void FireConsumePurchaseFailed(string error)
        {
            consumePurchaseFailedEvent?.Invoke(error);
        }
    }
}
