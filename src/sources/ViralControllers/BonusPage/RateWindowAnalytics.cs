/*
 * Sends the rating window's three analytics events: view, rate click and close. Each event is
 * built fresh and passed to the sender from AppController.
 */
using UnityEngine;

public class RateWindowAnalytics 
{
    public void SendView()
    {
        var evt = new AnalyticsEvent();
        evt.event_id = "10.44";
        evt.event_name = "rating window";
        evt.event_category = "screen view";
        evt.event_label = "open";
        evt.screen = "rating window";
        AppController.GetAnalyticsSender().SendEvent(evt);
    }

    public void SendRateClick(int stars)
    {
        var evt = new AnalyticsEvent();
        evt.event_id = "10.45";
        evt.event_name = "rating window";
        evt.event_category = "click";
        evt.event_label = "rate";
        // Carries the star count that RateWindow last recorded.
        evt.event_value = stars;
        evt.screen = "rating window";
        AppController.GetAnalyticsSender().SendEvent(evt);
    }

    public void SendClose(bool later)
    {
        var evt = new AnalyticsEvent();
        evt.event_id = "10.46";
        evt.event_name = "rating window";
        evt.event_category = "click";

        // The later button passes true and is labelled rate, and the close button passes false and
        // is labelled close.
        if (later)
        {
            evt.event_label = "rate";
        }
        else
        {
            evt.event_label = "close";
        }

        evt.screen = "rating window";
        AppController.GetAnalyticsSender().SendEvent(evt);
    }
}
