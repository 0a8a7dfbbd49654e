/// <summary>
/// The third-party login services a player can use, or None.
/// </summary>
public enum ThirdPartyLoginType
{
    None,
    FB,
    OK,
    VK,
    GooglePlayGameService
}
