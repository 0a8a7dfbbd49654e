/*
 * Settings for opening the friend selection window. Message is not set by the constructor and
 * stays null unless assigned.
 */
using SelectFriend;

public class SelectFriendData
{
    public WindowMode Mode;
    public SelectFriendSource Source;
    public string Message;
    public object AnalyticsData;

    public SelectFriendData(WindowMode mode, SelectFriendSource source, object data = null)
    {
        this.Mode = mode;
        this.Source = source;
        this.AnalyticsData = data;
    }
}
