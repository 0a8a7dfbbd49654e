/*
 * Holds one notification's fire time, title and message, and formats them as a single log line.
 */
using System;

public class LocalNotification
{
    public DateTime FireTime;
    public string Title;
    public string Message;

    public override string ToString()
    {
        return FireTime.ToString("yyyy.MM.dd HH:mm:ss") + " \"" + Title + "\": " + Message;
    }
}
