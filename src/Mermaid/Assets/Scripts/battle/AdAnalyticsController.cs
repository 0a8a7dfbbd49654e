/*
 * Builds analytics events for rewarded video ads and sends them through the app's shared analytics
 * sender, one event type per method. Init subscribes three of these methods to the ad service's
 * loading callbacks, so those events go out without any caller. SendStartVideoEvent stores why the
 * ad was requested in the static CallReason field, and GetScreen later reads it, so the finish
 * event reports the same screen only if the start event was sent first. The reward event also
 * clears a flag on AnalyticsSender and reports the current session count from AdHelper.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public static class AdAnalyticsController  
{

    /// <summary>
    /// Shared by the start and finish events: SendStartVideoEvent sets it and GetScreen reads it,
    /// and it keeps its last value until the next ad starts.
    /// </summary>
    public static AdShowCallReason CallReason;

    public static void Init()
    {
        // Each call to Init adds another subscription, so after two calls each loading event would
        // be sent twice.
        UnityAds.OnVideoLoadingCompleted += SendLoadingCompletedEvent;
        UnityAds.OnVideoLoadingFailed += SendLoadingFailedEvent;
        UnityAds.OnLocalhostRedirect += SendLocalhostRedirectEvent;
    }

    public static void SendGiveRewardEvent()
    {
        // Clears the static flag on AnalyticsSender each time a reward event is built.
        AnalyticsSender.AdSesstionReported = false;
        var ev = new AnalyticsEvent();
        ev.event_id = "10.51";
        ev.event_name = "paid ad";
        ev.event_category = "app gift";
        ev.event_label = "get coins";
        // This is the count at call time; AdHelper.GiveCoinReward zeroes the count before calling
        // here, so on that path it is 0.
        ev.event_count = AdHelper.GetAdSessions();
        // A fixed value written into the event, not read from the reward actually granted.
        ev.coin_operations = 50;
        ev.screen = AdHelper.GetPluginName();
        AppController.GetAnalyticsSender().SendEvent(ev);
    }

    public static void SendStartVideoEvent( AdShowCallReason callReason )
    {
        AdAnalyticsController.CallReason = callReason;
        var ev = new AnalyticsEvent();
        ev.event_id = "10.69";
        ev.event_name = "unityads";
        ev.event_category = "system";
        ev.event_label = "start video";
        ev.screen = GetScreen();
        AppController.GetAnalyticsSender().SendEvent(ev);
    }

    public static void SendVideoFinishedEvent(ShowResult result)
    {

        var ev = new AnalyticsEvent();
        ev.event_id = "10.70";
        ev.event_name = "unityads";
        ev.event_category = "system";
        // Maps the ad result to a label; any other result is only logged, and the event is still
        // sent without a label.
        switch (result)
        {
            case ShowResult.Failed:
                ev.event_label = "failed";
                break;
            case ShowResult.Skipped:
                ev.event_label = "video skipped";
                break;
            case ShowResult.Finished:
                ev.event_label = "fully viewed";
                break;
            default:
                Debug.Log("No implementation for " + result);
                break;
        }
        ev.screen = GetScreen();
        AppController.GetAnalyticsSender().SendEvent(ev);
    }

    public static void SendLoadingCompletedEvent()
    {
        var ev = new AnalyticsEvent();
        ev.event_id = "10.71";
        ev.event_name = "unityads";
        ev.event_category = "system";
        ev.event_label = "loading completed";
        // Loading events use a fixed screen rather than GetScreen, so they do not depend on
        // CallReason.
        ev.screen = "unityads";
        AppController.GetAnalyticsSender().SendEvent(ev);
    }

    public static void SendLoadingFailedEvent()
    {
        var ev = new AnalyticsEvent();
        ev.event_id = "10.72";
        ev.event_name = "unityads";
        ev.event_category = "system";
        ev.event_label = "loading failed";
        ev.screen = "unityads";
        AppController.GetAnalyticsSender().SendEvent(ev);
    }

    public static void SendLocalhostRedirectEvent()
    {
        var ev = new AnalyticsEvent();
        ev.event_id = "10.73";
        ev.event_name = "unityads";
        ev.event_category = "system";
        ev.event_label = "localhost redirect";
        ev.screen = "unityads";
        AppController.GetAnalyticsSender().SendEvent(ev);
    }

    private static string GetScreen()
    {
        // Example: after SendStartVideoEvent(AdShowCallReason.Moves), both the start and the
        // finish event carry the screen "moves". A reason with no case here is logged and gives an
        // empty string.
        switch (CallReason)
        {
            case AdShowCallReason.Coins:
                return "coins";
            case AdShowCallReason.Moves:
                return "moves";
            case AdShowCallReason.AfterDailyBonus:
                return "daily bonus coins";
            default:
                Debug.Log("No implementation for " + CallReason);
                return string.Empty;
        }
    }
}
