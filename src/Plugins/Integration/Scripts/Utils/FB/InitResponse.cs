/// <summary>
/// Adds init-specific status codes to the BaseResponse code set.
/// </summary>
public class InitResponse : BaseResponse {
    public const int CODE_LOGIN = 77;
    public const int CODE_WRONG_TOKEN = -15;
    public const int CODE_NOT_LOGINED_BEFORE = -88;

    public InitResponse() {
    }
}
