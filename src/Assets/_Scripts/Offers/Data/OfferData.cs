/*
 * Full definition of one offer, read from JSON on top of the base classes' active flag, analytics
 * name and purchase list. It adds a start/end window used only when time-dependent, a repurchase
 * timeout in days, and a checkpoint level and season. It also holds fractional auto-disable and
 * auto-enable day counts and lookups over the purchase list by item id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OfferData : OfferWithPurchaseData
{
    private DateTime _startTime;
    private DateTime _endTime;
    private int _daysTimeout;
    private int _startLevel;
    private int _startSeason;
    private bool _timeDependent;
    private float _autoDisable;
    private bool _makeWordConditions;
    private float _autoEnable;
    private string _specialRewardWindow;

    public OfferData()
    {
    }

    public override void ReadFromJson(JsonObject.JSON jsonObject)
    {
        base.ReadFromJson(jsonObject);
        var startTimeString = jsonObject.ToString("start_time");
        var endTimeString = jsonObject.ToString("end_time");
        // DateTime.Parse throws if either string isn't a parseable date, so every offer entry
        // needs both times even when not time-dependent.
        _startTime = DateTime.Parse(startTimeString);
        _endTime = DateTime.Parse(endTimeString);
        _daysTimeout = jsonObject.ToInt("days_timeout");
        _startLevel = jsonObject.ToInt("start_level");
        _startSeason = jsonObject.ToInt("start_season");
        _timeDependent = jsonObject.ToBoolean("time_dependent");
        _autoDisable = jsonObject.ToFloat("auto_disable");
        _makeWordConditions = jsonObject.ToBoolean("make_word_conditions");
        _autoEnable = jsonObject.ToFloat("auto_enable");
        _specialRewardWindow = jsonObject.ToString("special_reward_window");
    }

    public bool IsOfferAvaliable(DateTime checkTime)
    {
        if (Active) {
            if (_timeDependent) {
                // Both bounds are exclusive: a check at exactly the start or end time is
                // unavailable.
                return (checkTime > _startTime && checkTime < _endTime);
            }
            return true;
        }
        return false;
    }

    public DateTime GetEndTime()
    {
        return _endTime;
    }

    public bool IsHaveItem(string itemName)
    {
        foreach (var purchase in PurchaseInfo) {
            if (purchase.ItemId == itemName) {
                return true;
            }
        }
        return false;
    }

    public int GetStartLevel()
    {
        return _startLevel;
    }

    public int GetStartSeason()
    {
        return _startSeason;
    }

    public int GetDaysTimeout()
    {
        return _daysTimeout;
    }

    public string GetPurchaseName()
    {
        // The first purchase entry serves as the main item and the second, read by
        // GetPurchaseNameShared, as the shared one; each gives an empty string when the list is
        // too short.
        if (PurchaseInfo.Count > 0) {
            return PurchaseInfo[0].ItemId;
        }
        return string.Empty;
    }

    public string GetPurchaseNameShared()
    {
        if (PurchaseInfo.Count > 1) {
            return PurchaseInfo[1].ItemId;
        }
        return string.Empty;
    }

    /// <summary>
    /// Uses the first entry with a matching id; a missing id is logged as an error and yields 0.
    /// </summary>
    public int GetCoinsForItemName(string itemName)
    {
        foreach (var purchase in PurchaseInfo) {
            if (purchase.ItemId == itemName) {
                return purchase.Coins;
            }
        }
        Debug.LogError("cannot find coin value for package : " + itemName);
        return 0;
    }

    public Dictionary<BonusTypes, int> GetBoostersForItemName(string itemName)
    {
        var result = new Dictionary<BonusTypes, int>();

        foreach (var purchase in PurchaseInfo) {
            if (purchase.ItemId == itemName) {
                // Each array index maps to the BonusTypes value with that number, and only
                // positive counts are kept, so boosters [2, 0, 5] give {type 0: 2, type 2: 5}.
                // Dictionary.Add throws if two matching entries give a count for the same type.
                for (int i = 0; i < purchase.Boosters.Length; i++) {
                    var type = (BonusTypes)i;
                    if (purchase.Boosters[i] > 0) {
                        result.Add(type, purchase.Boosters[i]);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// OfferUserDataHolder chooses the user data class from this value and GetAutoEnableDays; zero
    /// or less means no auto-disable timer.
    /// </summary>
    public float GetAutoDisableDays()
    {
        return _autoDisable;
    }

    public float GetAutoEnableDays()
    {
        return _autoEnable;
    }

    public int GetOldCoinsForItemName(string itemName)
    {
        foreach (var purchase in PurchaseInfo) {
            if (purchase.ItemId == itemName) {
                return purchase.OldCoins;
            }
        }
        Debug.LogError("cannot find old coin value for package : " + itemName);
        return 0;
    }

    public bool IsMakeWordConditions()
    {
        return _makeWordConditions;
    }

    public string GetSpecialRewardWindow()
    {
        return _specialRewardWindow;
    }
}
