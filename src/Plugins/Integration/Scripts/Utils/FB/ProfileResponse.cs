/// <summary>
/// Profile result; Profile is set only when the request succeeds.
/// </summary>
public class ProfileResponse : BaseResponse {
    public SocialProfile Profile;

    public ProfileResponse() {
    }
}
