/// <summary>
/// Where the auth window was opened from (for the auth analytics)
/// </summary>
public enum AuthWindowSource
{
    Start,
    StartWindowMiniTop,
    WinWindowMiniTop,
    WinWindowShare,
    MapInviteButton,
    FriendPanel,
    Quest,
    SpecialOffer,
    RequestLives,
    RequestMoves,
    RequestTime,
    Paywall
}
