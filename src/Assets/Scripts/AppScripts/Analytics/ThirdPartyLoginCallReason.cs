/// <summary>
/// Why a third-party login was called: AppStart, FBFriends or Login.
/// </summary>
public enum ThirdPartyLoginCallReason
{
    AppStart,
    FBFriends,
    Login
}
