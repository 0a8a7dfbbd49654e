/*
 * A singleton component that checks a server for a newer app version, caches the answer and tells
 * listeners when one is available. Start sets the instance, loads ServerConfig and the persisted
 * data holder, and reports a completed update if the version changed after a market visit. It then
 * starts the check coroutine. That coroutine waits for a network, skips the request if the last
 * check was under a day ago, fetches, stores the reply through the data holder and raises
 * OnUpdateAvailable. OpenMarket records the current version and the call reason before leaving, so
 * a later launch can detect the update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonObject;
using UnityEngine;
using System.Text;

public class AppUpdateController : MonoBehaviour 
{
    /// <summary>
    /// Set in Start, so Instance stays null until this component's Start has run.
    /// </summary>
    private static AppUpdateController _instance;
    /// <summary>
    /// Created in Start. Every property below reads it, so none of them can be used before Start.
    /// </summary>
    private ApplicationUpdateDataHolder _dataHolder;
    /// <summary>
    /// Stops repeated TryToGetDataFromServer calls from running overlapping checks. Once set, it is
    /// cleared on each exit path of the coroutine.
    /// </summary>
    private bool _isExecuting;
    private ServerConfig _serverConfig;

    public static AppUpdateController Instance
    {
        get 
        {
            return _instance;
        }
    }

    public bool IsUpdateAvailable
    {
        get
        {
            // Data is absent until something has been saved, and IsInitialized is only true once a
            // server reply has been stored, so until then no update is reported.
            if (_dataHolder.Data == null || !_dataHolder.Data.IsInitialized || string.IsNullOrEmpty(_dataHolder.Data.NewVersion))
            {
                return false;
            }

            // System.Version compares part by part as numbers, so 1.10.0 counts as newer than
            // 1.9.2, which a plain string comparison would not give.
            return new Version(_dataHolder.Data.NewVersion) > new Version(CurrentVersion);
        }
    }

    /// <summary>
    /// Taken from the analytics sender's bundle version. The same value is sent with the request
    /// and saved when the market is opened.
    /// </summary>
    public string CurrentVersion
    {
        get
        {
            return AppController.GetInstance().AnalyticsSender.bundle_version;
        }
    }

    public string NewVersion
    {
        get
        {
            if (_dataHolder.Data == null || !_dataHolder.Data.IsInitialized || string.IsNullOrEmpty(_dataHolder.Data.NewVersion))
            {
                return string.Empty;
            }

            return _dataHolder.Data.NewVersion;
        }
    }

    public string ChangesMessage
    {
        get
        {
            if (_dataHolder.Data == null || !_dataHolder.Data.IsInitialized || string.IsNullOrEmpty(_dataHolder.Data.NewVersion))
            {
                return string.Empty;
            }

            // Falls back to English when the current language has no entry. Both the saved data
            // and the server reply fill the EN and RU entries.
            if (_dataHolder.Data.Changes.ContainsKey(LangManager.GetCurrentLanguage()))
            {
                return _dataHolder.Data.Changes[LangManager.GetCurrentLanguage()];
            }

            return _dataHolder.Data.Changes[LangType.EN];
        }
    }

    public bool IsUpdateWindowAvailable
    {
        get
        {
            // True once at least a full day has passed since the last recorded show. For example,
            // a window shown at 10:00 yesterday becomes available again at 10:00 today.
            return (DateTime.Now - _dataHolder.WindowData.LastShowTime).TotalDays >= 1;
        }
    }

    /// <summary>
    /// Call this when the window is shown. The time is persisted at once, so the one-day gap
    /// survives restarts.
    /// </summary>
    public void WriteLastShowTimeForUpdateWindow()
    {
        _dataHolder.WindowData.LastShowTime = DateTime.Now;
        _dataHolder.WriteWindowData();
    }

    /// <summary>
    /// Calls made while a check is still running end at once because of _isExecuting.
    /// </summary>
    public void TryToGetDataFromServer()
    {
        StartCoroutine(WaitForInternetAndRequest());
    }

    /// <summary>
    /// Raised at most once per completed server check, and only when the fetched version is newer
    /// than the current one.
    /// </summary>
    public Action OnUpdateAvailable;

    /// <summary>
    /// The order matters: the data holder must exist before SendEventIfUpdatedFromApplication and
    /// the request, and _serverConfig must be loaded before GetServerUrl runs inside the coroutine.
    /// </summary>
    private void Start()
    {
        _instance = this;
        _serverConfig = Resources.Load("ServerConfig", typeof(ServerConfig)) as ServerConfig;
        _dataHolder = new ApplicationUpdateDataHolder();
        SendEventIfUpdatedFromApplication();
        TryToGetDataFromServer();
    }

    /// <summary>
    /// Expects Data to exist, which holds once a server check or an earlier save has filled it. The
    /// version and reason are saved before the store page opens so the next launch can compare
    /// versions.
    /// </summary>
    public void OpenMarket(AppUpdateCallReason callReason)
    {
        _dataHolder.Data.WasMarketOpened = true;
        _dataHolder.Data.AppVersionWhenMarketWasOpened = CurrentVersion;
        _dataHolder.Data.UpdateCallReason = callReason;
        _dataHolder.WriteData();

        Application.OpenURL("https://play.google.com/store/apps/details?id=com.brileren.Mermaid&referrer=utm_source%3Dcp_gp%26utm_campaign%3Dupdate-new-version%26utm_medium%3Dcrosspromo");
    }

    /// <summary>
    /// Acts only when a market visit was recorded and the app now reports a different version than
    /// it did then. It then clears the record, so the event is sent once.
    /// </summary>
    public void SendEventIfUpdatedFromApplication()
    {
        if (_dataHolder.Data == null || !_dataHolder.Data.WasMarketOpened || _dataHolder.Data.AppVersionWhenMarketWasOpened == CurrentVersion)
        {
            return;
        }

        SendUpdateCompletedSystemEvent();
        ResetSavedMarketData();
    }

    /// <summary>
    /// Does nothing when no visit is recorded. Otherwise it clears the flag, the saved version and
    /// the reason, and persists them.
    /// </summary>
    public void ResetSavedMarketData()
    {
        if (_dataHolder.Data == null || !_dataHolder.Data.WasMarketOpened)
        {
            return;
        }

        _dataHolder.Data.WasMarketOpened = false;
        _dataHolder.Data.AppVersionWhenMarketWasOpened = string.Empty;
        _dataHolder.Data.UpdateCallReason = AppUpdateCallReason.None;
        _dataHolder.WriteData();
    }

    private void SendUpdateCompletedSystemEvent()
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_id = "10.68";
        analyticsEvent.event_name = "update completed";
        analyticsEvent.event_category = "system";
        // The version at the moment the market was opened, reduced to digits; for example, 1.2.3
        // becomes 123.
        analyticsEvent.value6 = ParseVersion(_dataHolder.Data.AppVersionWhenMarketWasOpened);
        
        // The screen and label depend on where the update was started. Any other reason leaves
        // them unset, only logs, and still sends the event.
        switch (_dataHolder.Data.UpdateCallReason)
        {
            case AppUpdateCallReason.FromSwitchToMap:
                analyticsEvent.screen = "exit to map";
                analyticsEvent.event_label = "update window";
                break;
            case AppUpdateCallReason.FromMenuButton:
                analyticsEvent.screen = "appstart";
                analyticsEvent.event_label = "update label";
                break;
            case AppUpdateCallReason.FromUnpauseApp:
                analyticsEvent.screen = "appstart";
                analyticsEvent.event_label = "update window";
                break;
            default:
                Debug.Log("No implementation for " + _dataHolder.Data.UpdateCallReason);
                break;
        }

        AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
    }

    /// <summary>
    /// Strips the dots and parses what is left as one integer; for example, 2.10.1 gives 2101.
    /// </summary>
    private int ParseVersion(string version)
    {
        return int.Parse(version.Replace(".", string.Empty));
    }

    private IEnumerator WaitForInternetAndRequest()
    {
        if (_isExecuting)
        {
            yield break;
        }

        _isExecuting = true;

        // Polls once a second until some network is reachable. The coroutine keeps running and
        // holds the guard the whole time.
        while (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield return new WaitForSeconds(1f);
        }

        // Skips the request when the stored check is under a day old; for example, a check 20
        // hours ago gives TotalDays of about 0.83.
        if (_dataHolder.Data != null)
        {
            if ((DateTime.Now - _dataHolder.Data.CheckTime).TotalDays < 1)
            {
                _isExecuting = false;
                yield break;
            }
        }

        string requestUrl = GetRequestUrl();

        WWW www = new WWW(requestUrl);

        yield return www;
        // Errors are only logged. The saved data stays as it was, and a later call can try again.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("[ApplicationUpdate] " + www.error);
            _isExecuting = false;
            yield break;
        }
            
        var serverResponce = new AppUpdateServerResponce(new JSON(www.text));
        // Storing the reply sets CheckTime to now, which restarts the one-day throttle above.
        _dataHolder.WriteData(serverResponce);

        if (IsUpdateAvailable && OnUpdateAvailable != null)
        {
            OnUpdateAvailable.Invoke();
        }

        _isExecuting = false;
    }

    /// <summary>
    /// Produces the base address followed by platform=Android&amp;version= and the current version;
    /// the base address already ends with the query separator.
    /// </summary>
    private string GetRequestUrl()
    {
        StringBuilder requestUrlBuilder = new StringBuilder();
        requestUrlBuilder.Append(GetServerUrl());
        requestUrlBuilder.AppendFormat("platform={0}&", RuntimePlatform.Android);
        requestUrlBuilder.AppendFormat("version={0}", CurrentVersion);
        return requestUrlBuilder.ToString();
    }

    /// <summary>
    /// Chooses the base address by the configured server type. Unknown types log a message and fall
    /// back to the release address.
    /// </summary>
    private string GetServerUrl()
    {
        switch (_serverConfig.ApplicationUpdateServerType)
        {
            case ServerType.Release:
                return "http://updates.example:3071?";
            case ServerType.Test:
                return "http://203.0.113.10:3071?";
            default:
                Debug.Log("No app update url for this server type");
                return "http://updates.example:3071?";
        }
    }
}
