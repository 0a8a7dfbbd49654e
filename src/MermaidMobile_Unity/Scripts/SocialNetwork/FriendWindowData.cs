/// <summary>
/// Post-wall data carrying friend-selection data, a post-wall flag and a count. GetDummy fills it
/// with the localized invite message, a fixed link and picture, and the given selection data.
/// </summary>
public class FriendWindowData : PostWallData
{
    public SelectFriendData Data;
    public bool IsPostWall;
    public int Count;

    public FriendWindowData(string message, string link, string picture) : base(message, link, picture){}

    public static FriendWindowData GetDummy(SelectFriendData data)
    {
        string message = LangManager.GetText(LangElement.MiniTopInviteMessage1);
        string link = "http://ok.ru/game/mermaid";
        return new FriendWindowData(message, link, "https://static.example/post/offer_share.png")
        {
            Data = data
        };
    }
}
