using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The device's local notifications (Pushwoosh on the phone). Here a plain stand-in for that device service:
/// it keeps the notifications scheduled and not yet cancelled, and counts what was cancelled.
/// </summary>
public static class LocalNotificationManager
{
    private static readonly List<LocalNotification> _scheduled = new List<LocalNotification>();

    public static bool IsInitialized { get; private set; }

    public static bool IsPushwooshStarted { get; private set; }

    public static int CancelledCount { get; private set; }

    /// <summary>The notifications waiting on the device.</summary>
    public static IList<LocalNotification> Scheduled
    {
        get { return _scheduled.AsReadOnly(); }
    }

    public static void Init()
    {
        IsInitialized = true;
        Debug.Log("LocalNotificationManager: initialized");
    }

    /// <summary>Registers the app with the push service; done once.</summary>
    public static void PushwooshStart()
    {
        if (!IsPushwooshStarted)
        {
            IsPushwooshStarted = true;
            Debug.Log("LocalNotificationManager: push service started");
        }
    }

    public static void SendOnShotNotification(int seconds, string title, string message)
    {
        LocalNotification notification = new LocalNotification();
        notification.FireTime = DateTime.Now.AddSeconds(seconds);
        notification.Title = title;
        notification.Message = message;
        _scheduled.Add(notification);
        Debug.Log("LocalNotificationManager: scheduled " + notification);
    }

    public static void CancelAllNotifications()
    {
        CancelledCount += _scheduled.Count;
        Debug.Log("LocalNotificationManager: cancelled " + _scheduled.Count + " notifications");
        _scheduled.Clear();
    }
}
