/*
 * Login result with the token, user id and network. IsTryRefreshSession is set when a saved
 * session was checked instead of running a new login.
 */
using System;

public class LoginResponse : BaseResponse {
    public const int CODE_CANCEL = -13;
    public const int CODE_ILLEGAL_TOKEN = -14;

    public string UserId;
    public string AccessToken;
    public SocialNetworkType Type;
    public bool IsTryRefreshSession;
    public bool IsFirstAuth;
    public LoginResponseStep currentStep;

    public LoginResponse() {
    }
}
