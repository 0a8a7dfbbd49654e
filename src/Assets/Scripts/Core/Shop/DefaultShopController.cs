/*
 * Shop with no backing store: every purchase succeeds at once with a PurchaseData holding only the
 * item type. Every item is priced "Free", 0, USD. Restore reports true, yet IsRestoreAvaliable
 * says it is unavailable.
 */
using System;
using UnityEngine;

public class DefaultShopController : BaseShopController
{
    public override void TryInit()
    {
        
    }

    /// <summary>
    /// The success event fires synchronously, so handlers run before PurchaseItem returns; Sku,
    /// Token and TransactionID stay at their defaults.
    /// </summary>
    public override void PurchaseItem(ShopTypes item)
    {
        FireOnItemPurchaseSucceded(new PurchaseData()
        {
            Type = item
        });
    }

    public override void QueryInventory()
    {
    }

    /// <summary>
    /// Does no work and reports success.
    /// </summary>
    public override bool RestorePurchases()
    {
        return true;
    }

    public override string GetIdForItem(ShopTypes item)
    {
        return string.Empty;
    }

    public override string GetPriceForItem(ShopTypes item)
    {
		return "Free";
    }

	public override double GetPriceValueForItem(ShopTypes item)
    {
		return 0;
    }

    public override string GetCurrencyCodeForItem(ShopTypes type)
    {
        return "USD";
    }

    public override string GetDefaultPriceForItem(ShopTypes type)
    {
        return "Free";
    }

    public override double GetDefaultPriceValueForItem(ShopTypes type)
    {
        return 0.0;
    }

    public override string GetDefaultCurrencyCodeForItem(ShopTypes type)
    {
        return "USD";
    }

    public override bool IsRestoreAvaliable()
    {
        return false;
    }
}
