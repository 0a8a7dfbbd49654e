/// <summary>
/// InApp selects friends who have the app installed instead of invitable friends.
/// </summary>
public class GetFriendsOptions {
    public bool InApp;

    public GetFriendsOptions() {
    }
}
