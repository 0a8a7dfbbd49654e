/// <summary>
/// Result passed to adapter callbacks, with a status Code and Text. An unset Code is 0, which
/// equals UNKNOWN_ERROR.
/// </summary>
public class BaseResponse {
    public const int UNKNOWN_ERROR = 0;
    public const int CODE_SUCCESS = 10;
    public const int CODE_TIMEOUT = -12;
    public const int CODE_HTTP_ERROR = -11;

    public string Text;
    public int Code;

    public BaseResponse() {
    }
}
