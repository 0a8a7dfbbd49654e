/*
 * Schedules local notifications: one for when lives will be full again, a general reminder about a
 * day later, and a series tied to a special-season visit. SendNotifications records in PlayerPrefs
 * when the lives notification was scheduled and its delay, and uses that to limit it within 24
 * hours. Its reminder delay is handed to SendSpecialSeasonNotifications, which moves season
 * notifications that would land within an hour of it. All times use local DateTime.Now, and each
 * notification is dropped unless its hour falls in a daytime window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class NotificationSender
{
    public static void SendNotifications()
    {
        string lastNotificationStatus = PlayerPrefs.GetString("LastNotification");
        int prevSpan = PlayerPrefs.GetInt("prevSpan");

        bool doNoHaveNotifications = true;

        // The lives notification is skipped only when the last one was scheduled under 24 hours
        // ago and its delay has passed. Example: scheduled 5 hours ago with a 3-hour delay it is
        // skipped; scheduled 1 hour ago with the same delay a new one is scheduled.
        if (!string.IsNullOrEmpty(lastNotificationStatus) && prevSpan > 0)
        {
            // Parsed with the same format and invariant culture used when the value is written
            // below.
            var lastNotificationTime = DateTime.ParseExact(lastNotificationStatus, "yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);

            var changeTime = DateTime.Now - lastNotificationTime;
            if (changeTime.TotalHours < 24)
            {
                if (changeTime.TotalSeconds > prevSpan)
                {
                    doNoHaveNotifications = false;
                }
                else
                {
                    Debug.Log("time for push not passed");
                }
            }
        }

        int livesNotificationSpan = -1;

        if (doNoHaveNotifications)
        {
            Debug.Log("dont have push in 24 h");
            // Sent only below 5 lives, with a positive wait, and when it would fire from 9:00 up
            // to before 21:00; only a sent one is recorded in PlayerPrefs.
            if (LivesController.Instance.GetLivesCount() < 5)
            {
                livesNotificationSpan = LivesController.Instance.GetSecondsUntilFullLives();
                if (livesNotificationSpan > 0)
                {
                    var notificationTime = DateTime.Now.AddSeconds(livesNotificationSpan);

                    if (notificationTime.Hour >= 9 && notificationTime.Hour < 21)
                    {
                        var botName = LangManager.GetText(LangElement.FriendHelperDefaultName);
                        var message = LangManager.GetText(LangElement.NotificationLives);
                        LocalNotificationManager.SendOnShotNotification(livesNotificationSpan, botName, message);
                        PlayerPrefs.SetString("LastNotification", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture));
                        PlayerPrefs.SetInt("prevSpan", livesNotificationSpan);
                    }
                    else
                    {
                        Debug.Log("notifiaction  lives late time");
                    }
                }
            }

        }
        else
        {
            Debug.Log("have lives notification in 24 h");
        }

        // The reminder goes a day later, plus the lives wait whenever that was computed as
        // positive, even if the lives notification itself was not sent. Example: a 3000-second
        // wait gives 86400 + 3000 = 89400 seconds.
        int infoNotificationSpan = 24 * 3600;

        if (livesNotificationSpan > 0)
        {
            infoNotificationSpan += livesNotificationSpan;
        }

        var infoNotificationTime = DateTime.Now.AddSeconds(infoNotificationSpan);

        if (infoNotificationTime.Hour >= 9 && infoNotificationTime.Hour < 21)
        {
            var botName = LangManager.GetText(LangElement.FriendHelperDefaultName);

            // The integer Random.Range excludes its upper bound, so the index is 0, 1 or 2.
            int messageIndex = UnityEngine.Random.Range(0, 3);
            LangElement descriptionId;
            switch (messageIndex)
            {
                case 0:
                    {
                        descriptionId = LangElement.Notification1;
                        break;
                    }
                case 1:
                    {
                        descriptionId = LangElement.Notification2;
                        break;
                    }
                case 2:
                    {
                        descriptionId = LangElement.Notification3;
                        break;
                    }
                default:
                    {
                        descriptionId = LangElement.Notification1;
                        break;
                    }
            }

            LocalNotificationManager.SendOnShotNotification(infoNotificationSpan, botName,
                LangManager.GetText(descriptionId));
        }
        else
        {
            Debug.Log("notifiaction info late time");
        }

        SendSpecialSeasonNotifications(infoNotificationSpan, SpecialSeasonUserDataHolder.GetVisitTime());
    }

    /// <summary>
    /// For days 1, 3, 5, 7 and 9 after the parsed visit time, schedules each future date whose hour
    /// is from 10 to 20 and on which the season is available. A date within an hour of infoSpan is
    /// pushed an hour later. Example: infoSpan 89400 and a date 88400 seconds away differ by 1000,
    /// so it moves to 92000 seconds.
    /// </summary>
    public static void SendSpecialSeasonNotifications(int infoSpan, string specialVisitTime)
    {
        if (!string.IsNullOrEmpty(specialVisitTime))
        {
            DateTime specialVisitDate;

            if (DateTime.TryParse(specialVisitTime, out specialVisitDate))
            {
                List<int> notificationDays = new List<int>() { 1, 3, 5, 7, 9 };

                string message = LangManager.GetText(LangElement.LilyNotificationMessage);
                string botName = LangManager.GetText(LangElement.FriendHelperDefaultName);

                foreach (var day in notificationDays)
                {
                    // визит + кол-во суток
                    var daysAfterVisit = new TimeSpan(day, 0, 0, 0);
                    var notificationDate = specialVisitDate + daysAfterVisit;

                    // расчитываем сколько осталось до появления нотификации
                    var notificationTimeSpan = notificationDate - DateTime.Now;
                    if (notificationTimeSpan.TotalSeconds > 0)
                    {
                        if (Mathf.Abs(infoSpan - (int)notificationTimeSpan.TotalSeconds) < 3600)
                        {
                            notificationTimeSpan = notificationTimeSpan.Add(TimeSpan.FromHours(1));
                            Debug.Log("add hour");
                        }

                        var realNotificationTime = DateTime.Now + notificationTimeSpan;
                        if (realNotificationTime.Hour > 9 && realNotificationTime.Hour < 21)
                        {
                            if (AppController.GetInstance().SpecialSeasonChecker.IsSpecialSeasonAvaliableAtTime(
                                SpecialSeasonMode.Lily2016, realNotificationTime))
                            {
                                LocalNotificationManager.SendOnShotNotification((int)notificationTimeSpan.TotalSeconds,
                                    botName, message);
                            }
                            else
                            {
                                Debug.Log("special season not avaliable at this time");
                            }
                        }
                        else
                        {
                            Debug.Log("too late for notification");
                        }
                    }
                    else
                    {
                        Debug.Log("span < 0");
                    }
                }
            }
            else
            {
                Debug.Log("cannot parse visit time");
            }

        }
        else
        {
            Debug.Log("speclial season not visited!");
        }
    }
}
