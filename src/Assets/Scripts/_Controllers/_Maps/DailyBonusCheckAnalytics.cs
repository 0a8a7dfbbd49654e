/// <summary>
/// Reports a daily bonus availability check to analytics. The label says whether the check was
/// local or remote, and the value is 1 when the bonus is available and 0 when it is not.
/// </summary>
public static class DailyBonusCheckAnalytics
{
    public static void SendLocalCheck(bool available)
    {
        SendCheck("local", available);
    }

    public static void SendRemoteCheck(bool available)
    {
        SendCheck("remote", available);
    }

    private static void SendCheck(string label, bool available)
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_id = "10.77";
        analyticsEvent.event_name = "daily bonus";
        analyticsEvent.event_category = "check";
        analyticsEvent.event_label = label;
        // true is sent as 1, false as 0.
        analyticsEvent.event_value = available ? 1 : 0;
        analyticsEvent.screen = "map";
        AppController.GetAnalyticsSender().SendEvent(analyticsEvent);
    }
}
