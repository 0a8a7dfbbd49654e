/*
 * Holds the cached update state: the time of the last server check, the newest version with
 * per-language change notes, and a record of a market visit (a flag, the app version at that time
 * and the reason). It round-trips through JSON with one key per field, and the reason enum is
 * stored as its integer value.
 */
using System;
using System.Collections.Generic;
using JsonObject;

public class AppUpdateData
{
    private const string CHECK_TIME_KEY = "CheckTime";
    private const string NEW_VERSION_KEY = "NewVersion";
    private const string CHANGES_RU_KEY = "ChangesRu";
    private const string CHANGES_EN_KEY = "ChangesEn";
    private const string IS_INITIALIZED_KEY = "IsInitialized";
    private const string IS_MARKET_OPENED_KEY = "IsMarketOpened";
    private const string APP_VERSION_WHEN_MARKET_OPENED_KEY = "AppVersionWhenMarketOpened";
    private const string UPDATE_CALL_REASON_KEY = "UpdateCallReason";

    public DateTime CheckTime;
    public string NewVersion;
    /// <summary>
    /// Empty after the no-argument constructor. ToJsonObject reads the RU and EN entries directly,
    /// so both must be present before it is called.
    /// </summary>
    public Dictionary<LangType, string> Changes = new Dictionary<LangType, string>();
    /// <summary>
    /// Set only once a server reply has been stored. Readers treat data without it as having no
    /// known new version.
    /// </summary>
    public bool IsInitialized;
    public bool WasMarketOpened;
    public string AppVersionWhenMarketWasOpened;
    public AppUpdateCallReason UpdateCallReason = AppUpdateCallReason.None;

    public AppUpdateData()
    {
    }

    public AppUpdateData(JSON json)
    {
        CheckTime = DateTime.Parse(json.ToString(CHECK_TIME_KEY));
        NewVersion = json.ToString(NEW_VERSION_KEY);
        Changes.Add(LangType.RU, json.ToString(CHANGES_RU_KEY));
        Changes.Add(LangType.EN, json.ToString(CHANGES_EN_KEY));
        WasMarketOpened = json.ToBoolean(IS_MARKET_OPENED_KEY);
        AppVersionWhenMarketWasOpened = json.ToString(APP_VERSION_WHEN_MARKET_OPENED_KEY);
        // Stored as an int, so renumbering AppUpdateCallReason would change the meaning of values
        // already saved.
        UpdateCallReason = (AppUpdateCallReason) json.ToInt(UPDATE_CALL_REASON_KEY);
        IsInitialized = json.ToBoolean(IS_INITIALIZED_KEY);
    }

    public JSON ToJsonObject()
    {
        JSON json = new JSON();
        json.fields.Add(CHECK_TIME_KEY, CheckTime);
        json.fields.Add(NEW_VERSION_KEY, NewVersion);
        json.fields.Add(CHANGES_RU_KEY, Changes[LangType.RU]);
        json.fields.Add(CHANGES_EN_KEY, Changes[LangType.EN]);
        json.fields.Add(IS_MARKET_OPENED_KEY, WasMarketOpened);
        json.fields.Add(APP_VERSION_WHEN_MARKET_OPENED_KEY, AppVersionWhenMarketWasOpened);
        json.fields.Add(UPDATE_CALL_REASON_KEY, (int) UpdateCallReason);
        json.fields.Add(IS_INITIALIZED_KEY, IsInitialized);

        return json;
    }
}
