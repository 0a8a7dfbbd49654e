/*
 * Static registry of all offers keyed by offer id, built once by Init from the offers JSON
 * resource. Each entry pairs parsed OfferData with user state loaded through PlayerPrefsSaver,
 * whose class depends on the offer's auto-disable and auto-enable days. Visits and purchases
 * update that state and write it back. Init must run before any other member, since the dictionary
 * is null until then.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonObject;

public class OfferUserDataHolder
{
    private const string OFFER_DATA_PATH = "offers";
    private static Dictionary<string, CompleteOfferData> _data;

    public OfferUserDataHolder()
    {
    }

    public static void Init()
    {
        _data = new Dictionary<string, CompleteOfferData>();
        var input = Resources.Load<TextAsset>(OFFER_DATA_PATH).text;
        var json = new JSON(input);

        // The resource name doubles as the key of the top-level array.
        var userData = json.ToArray<JSON>(OFFER_DATA_PATH);

        foreach (var fieldJson in userData) {
            var offerId = fieldJson.ToString("offer_id");
            var offerData = new CompleteOfferData();

            offerData.OfferData = new OfferData();
            offerData.OfferData.ReadFromJson(fieldJson.ToJSON("data"));
            offerData.UserData = ReadData(offerId, offerData.OfferData);
            // Loading an offer counts as a visit; the state is saved only when it reports a
            // change, such as a first visit time just recorded.
            if (offerData.UserData.ReportOfferVisited(offerData.OfferData)) {
                PlayerPrefsSaver.WriteUserOfferData(offerId, offerData.UserData);
            }
            // Dictionary.Add throws if two entries share an offer_id.
            _data.Add(offerId, offerData);
        }
    }

    private static BaseUserOfferData ReadData(string offerId, OfferData offerData)
    {        
        // Both day counts positive gives repeating PeriodUserOfferData; only auto-disable positive
        // gives AutoDisableUserOfferData; otherwise BaseUserOfferData with no timer.
        if (offerData.GetAutoDisableDays() > 0f) {
            if (offerData.GetAutoEnableDays() > 0f) {
                return PlayerPrefsSaver.GetUserOfferData<PeriodUserOfferData>(offerId);
            }
            return PlayerPrefsSaver.GetUserOfferData<AutoDisableUserOfferData>(offerId);
        }
        return PlayerPrefsSaver.GetUserOfferData<BaseUserOfferData>(offerId);
    }

    public static string GetActiveOffer()
    {
        // Returns the first available offer in dictionary enumeration order, or an empty string.
        // Visits are recorded, and saved when changed, only for offers checked up to that point.
        foreach (var offerPair in _data) {
            if (offerPair.Value.UserData.ReportOfferVisited(offerPair.Value.OfferData)) {
                PlayerPrefsSaver.WriteUserOfferData(offerPair.Key, offerPair.Value.UserData);
            }
            if (offerPair.Value.IsOfferAvaliable(DateTime.Now)) {
                return offerPair.Key;
            }
        }
        return string.Empty;
    }

    public static void ReportOfferPurchased(PurchaseType type)
    {
        // Only the first offer containing the item, matched by the enum value's name, is marked
        // purchased; user data for every offer is then written.
        foreach (var offerPair in _data) {
            if (offerPair.Value.OfferData.IsHaveItem(type.ToString())) {
                offerPair.Value.UserData.ReportOfferPurchased(offerPair.Value.OfferData);
                break;
            }
        }
        WriteUserData();
    }

    public static void ReportOfferPurchased(string purchaseName)
    {
        foreach (var offerPair in _data) {
            if (offerPair.Value.OfferData.IsHaveItem(purchaseName)) {
                offerPair.Value.UserData.ReportOfferPurchased(offerPair.Value.OfferData);
                break;
            }
        }
        WriteUserData();
    }

    public static void GetCheckpointLevel(string offerId, out int level, out int season)
    {
        if (_data.ContainsKey(offerId)) {
            _data[offerId].GetCheckpointLevel(out level, out season);
        } else {
            level = -1;
            season = -1;
        }
    }

    private static void WriteUserData()
    {
        foreach (var offerPair in _data) {
            PlayerPrefsSaver.WriteUserOfferData(offerPair.Key, offerPair.Value.UserData);
        }
    }

    /// <summary>
    /// True when the player has passed the offer's start level and season in normal mode; unknown
    /// ids give false.
    /// </summary>
    public static bool CanShowInCheckpoint(string offerId)
    {
        if (_data.ContainsKey(offerId)) {
            var level = 0;
            var season = 0;
            GetCheckpointLevel(offerId, out level, out season);
            return UserDataHolder.IsLevelPassed(season, level, LevelType.Normal);
        }
        return false;
    }

    public static bool IsOfferShared(string offerId)
    {
        if (_data.ContainsKey(offerId)) {
            return _data[offerId].UserData.IsOfferShared;
        }
        return false;
    }

    public static void ReportOfferShared(string offerId)
    {
        if (_data.ContainsKey(offerId)) {
            // Changes memory only; nothing is written here.
            _data[offerId].UserData.IsOfferShared = true;
        }
    }

    public static bool IsOfferPurchased(string offerId)
    {
        if (_data.ContainsKey(offerId)) {
            return _data[offerId].UserData.IsOfferPurchased;
        }
        return false;
    }

    public static OfferData GetOfferData(string offerId)
    {
        if (_data.ContainsKey(offerId)) {
            return _data[offerId].OfferData;
        }
        return null;
    }

    public static CompleteOfferData GetCompleteOfferData(string offerId)
    {
        if (_data.ContainsKey(offerId)) {
            return _data[offerId];
        }
        return null;
    }

    public static OfferData GetOfferDataForPurchaseType(PurchaseType type)
    {
        foreach(var offerPair in _data) {
            if (offerPair.Value.OfferData.PurchaseInfo.Exists(x => x.ItemId.Equals(type.ToString()))) {
                return offerPair.Value.OfferData;
            }
        }
        return null;
    }

    public static OfferData GetOfferDataForPurchaseName(string purchaseName)
    {
        foreach (var offerPair in _data) {
            if (offerPair.Value.OfferData.HasPurchaseName(purchaseName)) {
                return offerPair.Value.OfferData;
            }
        }
        return null;
    }

    public static TimeSpan GetAutoDisableTimerToEnd(string offerId)
    {
        // Unlike the other lookups this indexes directly, so an unknown id throws
        // KeyNotFoundException.
        return _data[offerId].UserData.GetAutoDisableTimerToEnd(DateTime.Now, 
            _data[offerId].OfferData.GetAutoDisableDays(), _data[offerId].OfferData.GetAutoEnableDays());
    }
}
