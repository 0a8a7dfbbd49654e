/// <summary>
/// What a web view page of a social network is opened for
/// </summary>
public enum SocialNetworkRequset
{
    Login
}
