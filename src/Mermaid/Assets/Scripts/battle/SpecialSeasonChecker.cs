/*
 * Loads special season periods from a JSON text asset in Resources; each key is an enum name and
 * each value holds a Start and End time. It caches whether each season is open at the moment it is
 * loaded or refreshed. IsSpecialSeasonAvaliableNow reads only that cache, while
 * IsSpecialSeasonAvaliableAtTime checks the stored period directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JsonObject;
using UnityEngine;

public class SpecialSeasonChecker : MonoBehaviour
{
    private const string DATA_PATH = "special_seasons";
    private const string TIME_FORMAT = "yyyy.MM.dd HH:mm:ss";

    private readonly Dictionary<SpecialSeasonMode, KeyValuePair<DateTime, DateTime>> _periods =
        new Dictionary<SpecialSeasonMode, KeyValuePair<DateTime, DateTime>>();
    private readonly Dictionary<SpecialSeasonMode, bool> _availableNow = new Dictionary<SpecialSeasonMode, bool>();

    public void Init()
    {
        // Clearing first lets Init run again without stale seasons. A missing asset leaves both
        // maps empty, so every season reads as closed.
        _periods.Clear();
        _availableNow.Clear();
        TextAsset text = Resources.Load<TextAsset>(DATA_PATH);
        if (text == null)
        {
            Debug.LogError("SpecialSeasonChecker: no Resources/" + DATA_PATH);
            return;
        }

        JSON data = new JSON(text.text);
        foreach (string name in data.fields.Keys)
        {
            // Enum.Parse throws on a key that is not a SpecialSeasonMode name, and ParseExact
            // throws on a time not in TIME_FORMAT.
            SpecialSeasonMode mode = (SpecialSeasonMode)Enum.Parse(typeof(SpecialSeasonMode), name);
            JSON period = data.ToJSON(name);
            _periods[mode] = new KeyValuePair<DateTime, DateTime>(ParseTime(period.ToString("Start")), ParseTime(period.ToString("End")));
            RefreshSpecialSeason(mode);
        }
    }

    // Works out again whether the season is open now.
    public void RefreshSpecialSeason(SpecialSeasonMode mode)
    {
        _availableNow[mode] = IsSpecialSeasonAvaliableAtTime(mode, DateTime.Now);
        Debug.Log("SpecialSeasonChecker: " + mode + (_availableNow[mode] ? " is open" : " is closed"));
    }

    public bool IsSpecialSeasonAvaliableNow(SpecialSeasonMode mode)
    {
        bool available;
        return _availableNow.TryGetValue(mode, out available) && available;
    }

    public bool IsSpecialSeasonAvaliableAtTime(SpecialSeasonMode mode, DateTime time)
    {
        KeyValuePair<DateTime, DateTime> period;
        // Start is included and End is excluded, so a time equal to End already counts as closed.
        return _periods.TryGetValue(mode, out period) && time >= period.Key && time < period.Value;
    }

    private static DateTime ParseTime(string text)
    {
        return DateTime.ParseExact(text, TIME_FORMAT, CultureInfo.InvariantCulture);
    }
}
