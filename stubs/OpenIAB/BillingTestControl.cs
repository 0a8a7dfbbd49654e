// Test-only switch of the OpenIAB (OnePF) stand-in: nothing in the game, no setting and no configuration calls it.
// Without it the stand-in store answers every purchase unpaid (cancelled by the player).
using System;

namespace OnePF
{
    public static class BillingTestControl
    {
        /// <summary>
        /// For tests only: the player pays the next purchase of sku (an id of Payment/OpenIabConfiguration); returns the
        /// receipt token the purchase will carry, which the purchase-check stand-in rejects unless the test also sets it valid.
        /// </summary>
        public static string PayNextPurchase(string sku)
        {
            string token = "standin." + Guid.NewGuid().ToString("N");
            GooglePlayStandIn.PayNext(OpenIAB.StoreSku(sku), token);
            return token;
        }

        /// <summary>Whether the player owns sku: paid and not consumed yet.</summary>
        public static bool IsOwned(string sku)
        {
            return GooglePlayStandIn.IsOwned(OpenIAB.StoreSku(sku));
        }

        /// <summary>Forgets the store's purchases, the SKU mapping, the bound service and the game's event handlers, as a new install does.</summary>
        public static void Reset()
        {
            GooglePlayStandIn.Reset();
            OpenIAB.Reset();
            OpenIABEventManager.Reset();
        }
    }
}
