/*
 * Adds an offer's purchasable items, read from the purchase_info array. The list is rebuilt on
 * every ReadFromJson and stays null until the first read, so lookups need a read first.
 */
using UnityEngine;
using JsonObject;
using System.Collections.Generic;

public class OfferWithPurchaseData : BaseOfferData
{
    public List<OfferDataPurchaseInfo> PurchaseInfo {
        get;
        private set;
    }

    public OfferWithPurchaseData()
    {
    }

    public override void ReadFromJson(JsonObject.JSON jsonObject)
    {
        base.ReadFromJson(jsonObject);
        var purchaseObjects = jsonObject.ToArray<JsonObject.JSON>("purchase_info");
        PurchaseInfo = new List<OfferDataPurchaseInfo>();
        foreach (var purchaseObject in purchaseObjects) {
            var purchase = new OfferDataPurchaseInfo();
            purchase.ReadFromJson(purchaseObject);
            PurchaseInfo.Add(purchase);
        }
    }

    public bool HasPurchaseName(string itemName)
    {
        foreach (var purchase in PurchaseInfo) {
            // Exact, case-sensitive match on the item id, the same test OfferData.IsHaveItem uses.
            if (purchase.ItemId == itemName) {
                return true;
            }
        }
        return false;
    }
}
