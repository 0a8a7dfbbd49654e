/// <summary>
/// The social network the player is logged in with. The numbers are kept in the saved social data
/// and follow the order of the login buttons (VK, OK, Facebook).
/// </summary>
public enum SocialNetworkType
{
    None = 0,
    VK = 1,
    OK = 2,
    Facebook = 3,
    UNDEFINED = 4
}
