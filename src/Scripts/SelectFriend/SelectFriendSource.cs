/// <summary>
/// Places a friend selection window was opened from; Unknown is zero.
/// </summary>
public enum SelectFriendSource
{
    Unknown = 0,
    FriendPanel,
    MapButton,
    StartLevelWindowBig,
    StartLevelWindowSmall,
    WinLevelWindowBig,
    WinLevelWindowSmall,
    Quest,
    Offer,
}
