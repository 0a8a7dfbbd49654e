/// <summary>
/// Social networks with fixed int values, which profile JSON stores as ints.
/// </summary>
public enum SocialNetworkType
{
    None = 0,
    VK = 1,
    OK = 2,
    Facebook = 3,
    UNDEFINED = 4
}
