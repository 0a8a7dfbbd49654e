/*
 * Loads a map from purchase type names to coin amounts out of a Resources text asset. It answers
 * coin lookups from that map and records in PlayerPrefs which mapped purchases were made. Init
 * must run first; until then, or if the asset is missing, lookups give 0 and no purchase is
 * recorded.
 */
using System;
using System.Collections.Generic;
using JsonObject;
using UnityEngine;

public static class SpecialSeasonOfferDataHolder
{
    private const string DATA_PATH = "special_season_offers";
    private const string PURCHASED_KEY = "special_season_offer_purchased_";

    private static readonly Dictionary<PurchaseType, int> _coins = new Dictionary<PurchaseType, int>();

    public static void Init()
    {
        _coins.Clear();
        TextAsset text = Resources.Load<TextAsset>(DATA_PATH);
        if (text == null)
        {
            Debug.LogError("SpecialSeasonOfferDataHolder: no Resources/" + DATA_PATH);
            return;
        }

        JSON data = new JSON(text.text);
        foreach (string name in data.fields.Keys)
        {
            // Each key must be an exact PurchaseType name. Enum.Parse throws on any other name,
            // which stops the load part way.
            _coins[(PurchaseType)Enum.Parse(typeof(PurchaseType), name)] = data.ToInt(name);
        }
    }

    // The coins a special-season purchase gives, 0 for any other purchase.
    public static int GetCoinsForPurchaseType(PurchaseType type)
    {
        int coins;
        return _coins.TryGetValue(type, out coins) ? coins : 0;
    }

    public static void ReportOfferPurchased(PurchaseType type)
    {
        if (_coins.ContainsKey(type))
        {
            PlayerPrefs.SetInt(PURCHASED_KEY + type, 1);
            PlayerPrefs.Save();
        }
    }
}
