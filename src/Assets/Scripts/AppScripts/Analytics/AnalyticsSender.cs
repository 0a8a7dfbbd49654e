/*
 * Logs analytics events with the player's social and progress context. It keeps the counters that
 * number transactions, viral actions, games and tries in PlayerPrefs, so they survive restarts.
 * Static fields carry context set by windows before a purchase, such as Reason, which
 * EchinusWindow sets before opening the bank. SendEvent keeps each event in SentEvents and writes
 * one log line. ApplyTaskValues adds the level state to an event before it is sent, and the two
 * static label methods map enum values to event text.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsSender : MonoBehaviour
{
    private const string INNER_TRANSACTION_ID_KEY = "AnalyticsInnerTransactionId";
    private const string OUT_TRANSACTION_ID_KEY = "AnalyticsOutTransactionId";
    private const string VIRAL_ID_KEY = "AnalyticsViralId";
    private const string GAMES_COUNT_KEY = "AnalyticsGamesCount";
    private const string NORMAL_MODE_TRIES_KEY = "AnalyticsNormalModeTries";

    /// <summary>
    /// Static and shared by every caller; it holds whatever value was set last.
    /// </summary>
    public static TransactionReason Reason;
    public static string TransactionPrevScreen = string.Empty;
    public static string LevelStartQuestLabel = string.Empty;
    public static OpenedLevelData OLevelData;
    public static bool AdSesstionReported;

    public string bundle_version = "1.0.0";
    public FieldReplayReason FReplayReason;
    public DeviceIdBridge IdBridge = new DeviceIdBridge();

    /// <summary>
    /// Grows with every SendEvent; nothing in this class removes entries.
    /// </summary>
    public readonly List<AnalyticsEvent> SentEvents = new List<AnalyticsEvent>();

    private string _socialPrefix = string.Empty;
    private string _uid = string.Empty;
    private int _appFriends;
    private int _invitableFriends;
    private bool _isSuperUser;

    public void Init()
    {
        Debug.Log("AnalyticsSender: device " + IdBridge.GetAndroidID() + ", version " + bundle_version);
    }

    public void SetSuperUser(bool isSuperUser)
    {
        _isSuperUser = isSuperUser;
    }

    public void ChangeSocialPrefix(string prefix)
    {
        // A null prefix is stored as empty, so the log line prints nothing for it.
        _socialPrefix = prefix ?? string.Empty;
    }

    public void AddSocialData(SocialProfile profile, int appFriends, int invitableFriends)
    {
        // Without a profile the uid is empty, but the friend counts are still taken as given.
        _uid = profile != null ? profile.Uid : string.Empty;
        _appFriends = appFriends;
        _invitableFriends = invitableFriends;
    }

    public void SendEvent(AnalyticsEvent ev)
    {
        SentEvents.Add(ev);

        // Readable level number at 40 levels per season, counted from 1: season 1, level 4 gives
        // 1*40+4+1 = 45. With no OLevelData it prints "-".
        string level = OLevelData != null ? (OLevelData.OpenedSeason * 40 + OLevelData.OpenedLevel + 1).ToString() : "-";
        // Counters never increased read as 0 from PlayerPrefs.
        Debug.Log(string.Format("Analytics: {0} | user {1}{2} friends {3}/{4} super {5} games {6} tries {7} level {8}",
            ev, _socialPrefix, _uid, _appFriends, _invitableFriends, _isSuperUser,
            PlayerPrefs.GetInt(GAMES_COUNT_KEY), PlayerPrefs.GetInt(NORMAL_MODE_TRIES_KEY), level));
    }

    // Adds the state of the level being played (moves or seconds left of the terms, season, level) to a purchase event.
    public void ApplyTaskValues(AnalyticsEvent ev)
    {
        // Outside a level, with no TaskController in the scene or no current task, the event is
        // left unchanged.
        var taskController = FindObjectOfType<TaskController>();
        if (taskController == null || taskController.GetCurrentTask() == null)
        {
            return;
        }

        AppController app = AppController.GetInstance();
        TaskData task = taskController.GetCurrentTask();
        // value2 is what is left and value4 the total: with 30 moves and 12 used, value2 = 18 and
        // value4 = 30.
        if (app.currentLevelVersion == LevelType.Time)
        {
            ev.value2 = task.Terms.Time - taskController.GetCurrentTime();
            ev.value4 = task.Terms.Time;
        }
        else
        {
            ev.value2 = task.Terms.Moves - taskController.GetCurrentMoves();
            ev.value4 = task.Terms.Moves;
        }

        // Seasons are counted from 1 in the event, so currentSeason 0 becomes 1.
        ev.value5 = app.currentSeason + 1;
        ev.level = app.GetCurrentReadableLevelNubmer();
    }

    public int GetInnerTransactionId()
    {
        return PlayerPrefs.GetInt(INNER_TRANSACTION_ID_KEY);
    }

    public void IncreaseInnerTransactionId()
    {
        Increase(INNER_TRANSACTION_ID_KEY);
    }

    // The number of the next purchase for coins.
    public int GetConsumeId()
    {
        // Shares the inner transaction counter, so it moves only when IncreaseInnerTransactionId
        // is called.
        return GetInnerTransactionId();
    }

    public int GetOutTransactionId()
    {
        return PlayerPrefs.GetInt(OUT_TRANSACTION_ID_KEY);
    }

    public void IncreaseOutTransactionId()
    {
        Increase(OUT_TRANSACTION_ID_KEY);
    }

    public int GetViralId()
    {
        return PlayerPrefs.GetInt(VIRAL_ID_KEY);
    }

    public void IncreaseViralId()
    {
        Increase(VIRAL_ID_KEY);
    }

    public void IncreaseGamesCount()
    {
        Increase(GAMES_COUNT_KEY);
    }

    public void IncreaseNormalModeTriesCount()
    {
        Increase(NORMAL_MODE_TRIES_KEY);
    }

    public static string GetTransactionReasonLabel(TransactionReason reason)
    {
        switch (reason)
        {
            // All three booster reasons share one label. Reasons with no case, such as Simple, get
            // the plain "get coins".
            case TransactionReason.Hoop:
            case TransactionReason.Dolphin:
            case TransactionReason.Tornado:
                return "get coins for item";
            case TransactionReason.Lives:
                return "get coins for attempts";
            case TransactionReason.Moves:
                return "get coins for moves";
            case TransactionReason.Season:
                return "get coins for season unlock";
            case TransactionReason.Action:
                return "get coins by offer";
            case TransactionReason.OfferItems:
                return "get coins for items offer";
            case TransactionReason.MakeWord:
                return "get coins for word";
            case TransactionReason.UnlimitedMap:
                return "unlimited lives from map";
            case TransactionReason.UnlimitedRetry:
                return "unlimited lives for retry";
            case TransactionReason.UnlimitedStore:
                return "unlimited lives from store";
            case TransactionReason.ScratchTicket:
                return "get coins for scratch ticket";
            default:
                return "get coins";
        }
    }

    // Where a purchase of the type starts: the coin store, the unlimited lives button or an offer.
    public static string GetTransactionStart(PurchaseType type)
    {
        switch (type)
        {
            case PurchaseType.CoinsPackage1:
            case PurchaseType.CoinsPackage2:
            case PurchaseType.CoinsPackage3:
            case PurchaseType.CoinsPackage4:
            case PurchaseType.CoinsPackage5:
            case PurchaseType.CoinsPackage6:
            case PurchaseType.CoinsPackage7:
            case PurchaseType.CoinsPackage8:
            case PurchaseType.CoinsPackage9:
                return "coin store";
            case PurchaseType.Unlimited:
                return "unlimited lives";
            // Every other type, including any added later to PurchaseType, counts as an offer.
            default:
                return "offer";
        }
    }

    private static void Increase(string key)
    {
        // The counter is read, increased by one and saved at once, so the new count is written
        // before the method returns.
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + 1);
        PlayerPrefs.Save();
    }
}
