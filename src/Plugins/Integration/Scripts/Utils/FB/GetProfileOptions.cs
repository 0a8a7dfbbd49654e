/// <summary>
/// Options for GetUserProfile; it carries no settings, so every instance produces the same request.
/// </summary>
public class GetProfileOptions {
    public GetProfileOptions() {
    }
}
