/*
 * Keeps scheduled notifications in an in-memory list and logs every action. SendOnShotNotification
 * appends an entry that fires a given number of seconds from now. CancelAllNotifications adds the
 * list's size to a running total and then empties the list. Init and PushwooshStart only set their
 * flags and log; nothing else here reads those flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotificationManager
{
    private static readonly List<LocalNotification> _scheduled = new List<LocalNotification>();

    public static bool IsInitialized { get; private set; }

    public static bool IsPushwooshStarted { get; private set; }

    public static int CancelledCount { get; private set; }

    // The notifications waiting on the device.
    public static IList<LocalNotification> Scheduled
    {
        // AsReadOnly returns a read-only wrapper over the live list. Callers cannot add to it, but
        // they see later schedules and cancels through it.
        get { return _scheduled.AsReadOnly(); }
    }

    public static void Init()
    {
        IsInitialized = true;
        Debug.Log("LocalNotificationManager: initialized");
    }

    // Registers the app with the push service; done once.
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
        // Uses local time and does not check seconds, so zero or a negative value gives a fire
        // time that is now or already past.
        notification.FireTime = DateTime.Now.AddSeconds(seconds);
        notification.Title = title;
        notification.Message = message;
        _scheduled.Add(notification);
        Debug.Log("LocalNotificationManager: scheduled " + notification);
    }

    public static void CancelAllNotifications()
    {
        // The count grows across calls and is never reset. For example, cancelling 3 and then 2
        // notifications gives 5.
        CancelledCount += _scheduled.Count;
        Debug.Log("LocalNotificationManager: cancelled " + _scheduled.Count + " notifications");
        _scheduled.Clear();
    }
}
