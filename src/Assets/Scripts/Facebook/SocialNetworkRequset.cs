/// <summary>
/// Requests made to a social network; Login is the only one.
/// </summary>
public enum SocialNetworkRequset
{
    Login
}
