using System;

/// <summary>A local notification handed to the device: when it fires, and its title and text.</summary>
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
