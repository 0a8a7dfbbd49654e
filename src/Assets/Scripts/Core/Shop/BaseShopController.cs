/*
 * Declares the shop contract for a Unity component. Subclasses set up the store, buy items, query
 * inventory, restore purchases, and give each item's store price and its configured default price.
 * They report outcomes only through the protected Fire helpers. Each helper raises its public
 * event only when at least one handler is attached, so a shop with no listeners runs without null
 * errors.
 */
using System;
using UnityEngine;

public abstract class BaseShopController : MonoBehaviour
{
    public event Action<PurchaseData> OnItemPurchaseSucceded;

    public event Action<ShopTypes> OnItemPurchaseFailed;

    /// <summary>
    /// Carries the error text, the purchase whose consume failed and the item type, so a listener
    /// can retry or report the consume.
    /// </summary>
    public event Action<string, OnePF.Purchase, ShopTypes> OnItemConsumePurchaseFailed;

    public event Action<PurchaseData> OnItemCheckFailed;

    /// <summary>
    /// True when an inventory query succeeded and false when it failed; the OpenIAB subclass raises
    /// it once per query callback.
    /// </summary>
    public event Action<bool> OnQueryInventoryFinished;

    public abstract void TryInit();

    public abstract void PurchaseItem(ShopTypes item);

    public abstract void QueryInventory();

    public abstract bool RestorePurchases();

    public abstract string GetIdForItem(ShopTypes item);

    public abstract string GetPriceForItem(ShopTypes item);

    public abstract double GetPriceValueForItem(ShopTypes item);

    public abstract string GetCurrencyCodeForItem(ShopTypes type);

    public abstract string GetDefaultPriceForItem(ShopTypes type);

    public abstract double GetDefaultPriceValueForItem(ShopTypes type);

    public abstract string GetDefaultCurrencyCodeForItem(ShopTypes type);

    public abstract bool IsRestoreAvaliable();

    protected void FireOnItemPurchaseSucceded(PurchaseData data)
    {
        if (this.OnItemPurchaseSucceded != null)
        {
            this.OnItemPurchaseSucceded(data);
        }
    }

    protected void FireOnItemPurchaseFailed(ShopTypes type)
    {
        if (this.OnItemPurchaseFailed != null)
        {
            this.OnItemPurchaseFailed(type);
        }
    }

    protected void FireOnItemConsumePurchaseFailed(string serverResponce, OnePF.Purchase purchase, ShopTypes type)
    {
        if (this.OnItemConsumePurchaseFailed != null)
        {
            this.OnItemConsumePurchaseFailed(serverResponce, purchase, type);
        }
    }

    protected void FireOnItemCheckFailed(PurchaseData data)
    {
        if (this.OnItemCheckFailed != null)
        {
            this.OnItemCheckFailed(data);
        }
    }

    /// <summary>
    /// Raises OnQueryInventoryFinished; subclasses call it after each inventory query callback.
    /// </summary>
    protected void FireOnQureyInventoryFinished(bool result)
    {
        if (this.OnQueryInventoryFinished != null)
        {
            this.OnQueryInventoryFinished(result);
        }
    }
}
