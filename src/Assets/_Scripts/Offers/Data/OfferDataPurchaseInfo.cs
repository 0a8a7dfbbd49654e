/*
 * One purchasable item of an offer, read from JSON: item id, coins, old coins and booster counts,
 * where the array index selects the booster type.
 */
using UnityEngine;

public class OfferDataPurchaseInfo
{
    public string ItemId;
    public int Coins;
    public int[] Boosters;
    public int OldCoins;

    public OfferDataPurchaseInfo()
    {
        // Three zeroed slots by default; ReadFromJson replaces the array with whatever length the
        // JSON gives.
        Boosters = new int[3];
    }

    public void ReadFromJson(JsonObject.JSON jsonObject)
    {
        ItemId = jsonObject.ToString("item_id");
        Coins = jsonObject.ToInt("coins");
        Boosters = jsonObject.ToArray<int>("boosters");
        OldCoins = jsonObject.ToInt("old_coins");
    }
}
