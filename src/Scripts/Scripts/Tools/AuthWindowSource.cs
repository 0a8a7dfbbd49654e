/// <summary>
/// Places in the game the auth window was opened from.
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
