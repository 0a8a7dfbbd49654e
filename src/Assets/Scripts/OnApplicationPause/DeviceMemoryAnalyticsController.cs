/*
 * Sends one system analytics event describing device memory, labeled by the reason it was sent.
 * The figures come from DeviceMemoryController's native calls. Any exception while building or
 * sending is logged rather than thrown, so the caller carries on.
 */
using System;
using UnityEngine;

public class DeviceMemoryAnalyticsController
{
    private readonly DeviceMemoryController _deviceMemoryController;

    public DeviceMemoryAnalyticsController()
    {
        _deviceMemoryController = new DeviceMemoryController();
    }

    public void SendMemoryEvent(MemoryAnalyticsSendReason reason)
    {
        try
        {
            AnalyticsEvent analyticsEvent = new AnalyticsEvent();
            analyticsEvent.event_id = "10.74";
            analyticsEvent.event_name = "free memory";
            analyticsEvent.event_category = "system";

            switch (reason)
            {
                case MemoryAnalyticsSendReason.Appstart:
                    analyticsEvent.event_label = "appstart";
                    break;
                case MemoryAnalyticsSendReason.SceneLoaded:
                    analyticsEvent.event_label = "scene loaded";
                    break;
                // An unknown reason leaves the label unset and still sends the event.
                default:
                    Debug.Log("No implementation for reason");
                    break;
            }

            // This double is cast straight to int, so its fraction is dropped and it is not
            // scaled.
            analyticsEvent.event_value = (int) _deviceMemoryController.GetFreeMemoryFromMemoryInfo();
            // Each long is divided by 1048576 (2^20) and then truncated to int; for example,
            // 3221225472 becomes 3072.
            analyticsEvent.value2 = (int) (_deviceMemoryController.GetFreeMemory() / 1048576);
            analyticsEvent.value3 = (int) (_deviceMemoryController.GetTotalMemory() / 1048576);
            analyticsEvent.value4 = (int) (_deviceMemoryController.GetUsedMemory() / 1048576);
            analyticsEvent.value5 = (int) (_deviceMemoryController.GetMaxMemory() / 1048576);
            analyticsEvent.value6 = (int) (_deviceMemoryController.GetTotalFreeMemory() / 1048576);
            analyticsEvent.text1 = SystemInfo.systemMemorySize.ToString();

            AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
}
