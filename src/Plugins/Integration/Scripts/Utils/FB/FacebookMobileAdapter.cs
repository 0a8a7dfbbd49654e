/*
 * Connects the app to Facebook on mobile in two ways. Login, logout, feed sharing and app requests
 * go through the Facebook Unity SDK, while token checks, the user profile and friend lists use
 * direct Graph API GET requests. Login first makes sure the SDK is initialized, then either
 * validates a token saved in PlayerPrefs or runs an SDK login; when it succeeds, the user id comes
 * from a profile fetch. The fields from BaseSocialAdapter (_accessToken, _userID, IsLogined,
 * _userProfile) are shared across these paths, and GetUserProfile and GetFriends read
 * _accessToken, so they need a completed login or restored session first. Each HTTP or SDK outcome
 * is mapped onto the BaseResponse codes and handed to the caller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using JsonObject;
using IntegrationData.HttpUtils;
using System.Text;

/// <summary>
/// Used in case adapter can`t use internet browser for facebook authorization.
/// </summary>
public class FacebookMobileAdapter : BaseSocialAdapter {
    /// <summary>
    /// Graph API base that PrepareRequset puts in front of every request path built in this class.
    /// </summary>
    private const string FBAPI = "https://graph.facebook.com/v2.2";
    /// <summary>
    /// Field list sent with the /me and friends requests so each FacebookSocialProfile gets a name,
    /// a 100x100 picture and gender.
    /// </summary>
    private const string PROFILE_FORMAT = "name,picture.width(100).height(100),first_name,last_name,gender";
    private const string INVITABLE_FRIENDS = "me/invitable_friends?fields=name,picture.width(100).height(100),first_name,last_name";
    /// <summary>
    /// PlayerPrefs key under which SaveLoginData stores the encrypted token and user id, and which
    /// LoadLoginData and ClearLoginData read and delete.
    /// </summary>
    public const string FB_KEY = "FB";

    public FacebookMobileAdapter() {
    }

    /// <summary>
    /// Takes the base class result and tags it as Facebook so callers can tell which network
    /// produced it.
    /// </summary>
    public override LoginResponse GetAuthData() {
        LoginResponse result = base.GetAuthData();
        result.Type = SocialNetworkType.Facebook;
        return result;
    }

    /// <summary>
    /// Ensures the SDK is initialized before any login step. If FB.Init completes but the SDK still
    /// reports itself uninitialized, the callback gets UNKNOWN_ERROR and no login is attempted.
    /// </summary>
    public override void Login(Action<LoginResponse> callback) {
        if(!FB.IsInitialized) {
            FB.Init(() => {
                if(FB.IsInitialized) {
                    LoginOrCheckTonken(callback);
                } else {
                    LoginResponse initFailedResult = new LoginResponse();
                    initFailedResult.Code = BaseResponse.UNKNOWN_ERROR;
                    initFailedResult.Text = "failed to init facebook sdk plugin";
                    callback(initFailedResult);
                }
            });
        } else {
            LoginOrCheckTonken(callback);
        }
    }

    /// <summary>
    /// Chooses the login path: a saved token is verified against the Graph API; with no saved data,
    /// an existing SDK session is reused; otherwise the SDK login dialog runs.
    /// </summary>
    private void LoginOrCheckTonken(Action<LoginResponse> callback) {
        BaseAuthData data = LoadLoginData();
        if(data == null) {
            if(!FB.IsLoggedIn) {
                FacebookLogin(callback);
            } else {
                // The SDK already holds a session, so its current token goes straight to the
                // profile fetch without showing a dialog.
                GetTokenCallback(AccessToken.CurrentAccessToken.TokenString, callback);
            }
        } else {
            // The saved user id is passed along so CheckToken can reject a token that now resolves
            // to a different user.
            CheckToken(data.access_token, data.user_id, result => {
                LoginResponse callbackResult = new LoginResponse();
                // Marks this result as coming from the saved-session path rather than a fresh
                // login, whatever the outcome.
                callbackResult.IsTryRefreshSession = true;
                // A code not listed here, such as the 0 left by a user id mismatch, leaves
                // callbackResult.Code at 0 (UNKNOWN_ERROR), and this path does not mark the
                // adapter as logged in.
                switch(result.Code) {
                    case BaseResponse.CODE_SUCCESS:
                        callbackResult.Code = BaseResponse.CODE_SUCCESS;
                        // Adapter state is updated only on success, so a failed check leaves the
                        // previous values untouched.
                        _accessToken = data.access_token;
                        _userID = data.user_id;
                        IsLogined = true;
                        callbackResult.AccessToken = data.access_token;
                        callbackResult.UserId = data.user_id;
                        callbackResult.Type = SocialNetworkType.Facebook;
                        callbackResult.Text = "Restore session";
                        break;
                    case BaseResponse.CODE_TIMEOUT:
                        callbackResult.Code = BaseResponse.CODE_TIMEOUT;
                        callbackResult.Text = "Timeout";
                        break;
                    case LoginResponse.CODE_ILLEGAL_TOKEN:
                        callbackResult.Code = LoginResponse.CODE_ILLEGAL_TOKEN;
                        callbackResult.Text = "Wrong Token";
                        break;
                    case BaseResponse.CODE_HTTP_ERROR:
                        callbackResult.Code = BaseResponse.CODE_HTTP_ERROR;
                        callbackResult.Text = result.Text;

                        break;
                }
                callback(callbackResult);
            });
        }
    }

    /// <summary>
    /// Clears the in-memory token, user id, login flag and saved PlayerPrefs data before calling
    /// the SDK, so the adapter reads as logged out even while FB.Init is still pending.
    /// </summary>
    public override void Logout(Action<BaseResponse> callback) {
        Debug.Log("Facebook mobile adapter: logout called");
        _accessToken = string.Empty;
        _userID = string.Empty;
        IsLogined = false;
        ClearLoginData();
        if(FB.IsInitialized) {
            FB.LogOut();
            // Success is reported through WaitAfterLogout one second after FB.LogOut, not
            // immediately.
            StartCoroutine(WaitAfterLogout(callback));
        } else {
            FB.Init(() => {
                FB.LogOut();
                StartCoroutine(WaitAfterLogout(callback));
            });
        }
    }

    /// <summary>
    /// Verifies a token by requesting /me with it. OnCheckTokenFinished then decides between
    /// illegal token, success, timeout and HTTP error.
    /// </summary>
    public override void CheckToken(string accessToken, string userId, Action<BaseResponse> callback) {
        Dictionary<string, string> args = new Dictionary<string, string>(2);
        args.Add("fields", PROFILE_FORMAT);
        args.Add("access_token", accessToken);
        string requestUrl = PrepareRequset("/me", args);
        HttpRequest request = new HttpRequest();
        request.Url = requestUrl;
        StartWebRequest(request, (response) => OnCheckTokenFinished(response, userId, callback));
    }

    /// <summary>
    /// Opens the SDK feed share for the Facebook variant of the post. A caption from CaptionSet is
    /// used only when a Facebook entry exists; otherwise it is empty.
    /// </summary>
    public override void PostWall(PostWallData post, Action<BaseResponse> postwallCallback) {
        string message = string.Empty;
        string pictureUrl = string.Empty;
        string link = string.Empty;
        post.GetData(SocialNetworkType.Facebook, out message, out link, out pictureUrl);

        string caption = string.Empty;
        if(post.CaptionSet.ContainsKey(SocialNetworkType.Facebook)) {
            caption = post.CaptionSet[SocialNetworkType.Facebook];
        }

        // Empty link or picture strings become null Uri values, because new Uri would throw on an
        // empty string.
        Uri linkUri = string.IsNullOrEmpty(link) ? null : new Uri(link);
        // In the SDK's parameter order, the caption fills both the link name and the link caption,
        // and the message fills the description.
        FB.FeedShare(
            string.Empty,
            linkUri,
            caption,
            caption,
            message,
            string.IsNullOrEmpty(pictureUrl) ? null : new Uri(pictureUrl),
            string.Empty,
            (fbResult) => {
                BaseResponse result = new BaseResponse();
                if(!string.IsNullOrEmpty(fbResult.Error)) {
                    result.Code = BaseResponse.CODE_HTTP_ERROR;
                    result.Text = fbResult.Error;
                } else {
                    JSON resultJson = new JSON(fbResult.RawResult);
                    // A share without an SDK error can still be cancelled by the user. That case
                    // maps to UNKNOWN_ERROR with no Text.
                    if(resultJson.ToBoolean("cancelled")) {
                        result.Code = BaseResponse.UNKNOWN_ERROR;
                    } else {
                        result.Code = BaseResponse.CODE_SUCCESS;
                        result.Text = fbResult.RawResult;
                    }
                }
                postwallCallback(result);
            });
    }

    /// <summary>
    /// Posts to /me/feed through the Graph API with a form body instead of the SDK dialog. The
    /// token goes into the query string via PrepareRequset, and the picture and link are added to
    /// the form only when they are non-empty.
    /// </summary>
    private void PostWallProxy(PostWallData post, Action<BaseResponse> callback) {
        string message = string.Empty;
        string pictureUrl = string.Empty;
        string link = string.Empty;
        post.GetData(SocialNetworkType.Facebook, out message, out link, out pictureUrl);

        WWWForm form = new WWWForm();
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("access_token", _accessToken);
        form.AddField("message", message);
        if(!string.IsNullOrEmpty(pictureUrl)) {
            form.AddField("picture", pictureUrl);
        }

        if(!string.IsNullOrEmpty(link)) {
            form.AddField("link", link);
        }
        HttpRequest request = new HttpRequest();
        request.Form = form;
        request.Url = PrepareRequset("/me/feed", args);
        StartWebRequest(request, (response) => OnWallPostFinished(response, callback));
    }

    /// <summary>
    /// Requests up to 100 friends on a single page, either from /me/friends (InApp) or from
    /// /me/invitable_friends. The paging cursor is parsed but not followed here.
    /// </summary>
    public override void GetFriends(GetFriendsOptions options, Action<FriendsListResponse> callback) {
        Dictionary<string, string> args = new Dictionary<string, string>(2);
        args.Add("access_token", _accessToken);
        args.Add("fields", PROFILE_FORMAT);
        args.Add("limit", "100");
        string request = string.Empty;
        if(!options.InApp) {
            request = PrepareRequset("/me/invitable_friends", args);
        } else {
            request = PrepareRequset("/me/friends", args);
        }
        // options.InApp is passed on so OnGetFriendsFinished can keep only friends who have the
        // app installed.
        PreformGetFriends(request, callback, options.InApp);
    }

    /// <summary>
    /// Uses the adapter's current _accessToken, so the token must be set beforehand, as
    /// GetTokenCallback does.
    /// </summary>
    public override void GetUserProfile(GetProfileOptions options, Action<ProfileResponse> callback) {
        Dictionary<string, string> args = new Dictionary<string, string>(2);
        args.Add("fields", PROFILE_FORMAT);
        args.Add("access_token", _accessToken);

        string profileRequest = PrepareRequset("/me", args);
        HttpRequest request = new HttpRequest();
        request.Url = profileRequest;
        StartWebRequest(request, (httpResponse) => OnGetProfileFinished(httpResponse, callback));
    }

    public override void AppRequset(InviteData requestData, Action<BaseResponse> callback) {
        string message = string.Empty;
        string link = string.Empty;
        requestData.GetData(SocialNetworkType.Facebook, out message, out link);

        FacebookDelegate<IAppRequestResult> callbackDelegate = fbResult => OnAppRequestFinished(fbResult, callback);
        // Only the message, the recipient ids and the callback carry values; the other optional
        // SDK arguments are null or empty.
        FB.AppRequest(message, requestData.UserIds, null, null, null, string.Empty, string.Empty, callbackDelegate);
    }

    /// <summary>
    /// Shared result handler for AppRequset and Invite. An SDK error maps to CODE_HTTP_ERROR.
    /// Otherwise success requires a non-empty request id in the raw JSON, so a result without one
    /// stays UNKNOWN_ERROR; in both non-error cases the raw result is kept in Text.
    /// </summary>
    private void OnAppRequestFinished(IAppRequestResult fbResult, Action<BaseResponse> callback) {
        BaseResponse result = new BaseResponse();
        result.Code = BaseResponse.UNKNOWN_ERROR;
        if(!string.IsNullOrEmpty(fbResult.Error)) {
            result.Code = BaseResponse.CODE_HTTP_ERROR;
            result.Text = fbResult.Error;
        } else {
            FacebookRequestResponse response = new FacebookRequestResponse();
            response.ReadFromJson(fbResult.RawResult);
            if(!string.IsNullOrEmpty(response.request)) {
                result.Code = BaseResponse.CODE_SUCCESS;
            }
            result.Text = fbResult.RawResult;
        }
        callback(result);
    }

    /// <summary>
    /// Returns true only when the body holds an error object whose type is OAuthException. Any
    /// other body, including other error types, returns false.
    /// </summary>
    protected override bool CheckIsIllegalTokenError(string responceText) {
        JSON responceJson = new JSON(responceText);
        if(responceJson["error"] != null) {
            JSON errorJson = responceJson.ToJSON("error");
            string errorType = errorJson.ToString("type");
            if(errorType == "OAuthException") {
                return true;
            }
        }
        return false;
    }

    private void FacebookLogin(Action<LoginResponse> callback) {
        // Turns the comma-separated scope into permission names and drops empty entries, e.g.
        // "email,,public_profile" becomes two permissions.
        string[] scopeArray = _scope.Split(new[] {
            ','
        }, StringSplitOptions.RemoveEmptyEntries);
        FB.LogInWithReadPermissions(scopeArray, fbResult => OnFacebookLoginFinished(fbResult, callback));
    }

    /// <summary>
    /// Distinguishes three outcomes: an SDK error, a granted login that continues to the profile
    /// fetch, and a dismissed dialog reported as CODE_CANCEL.
    /// </summary>
    private void OnFacebookLoginFinished(ILoginResult fbResult, Action<LoginResponse> callback) {
        LoginResponse result = new LoginResponse();
        if(!string.IsNullOrEmpty(fbResult.Error)) {
            result.Code = BaseResponse.CODE_HTTP_ERROR;
            result.Text = fbResult.Error;
            callback(result);
        } else if(FB.IsLoggedIn) {
            GetTokenCallback(fbResult.AccessToken.TokenString, callback);
        } else {
            result.Code = LoginResponse.CODE_CANCEL;
            result.Text = "Cancel";
            callback(result);
        }
    }

    /// <summary>
    /// _accessToken must be assigned before GetUserProfile runs, because that request reads the
    /// field to build its URL.
    /// </summary>
    private void GetTokenCallback(string accessToken, Action<LoginResponse> callback) {
        _accessToken = accessToken;
        GetUserProfile(new GetProfileOptions(), socialProfile => OnTokenGetProfileFinished(socialProfile, callback));
    }

    /// <summary>
    /// Completes a fresh or reused SDK login. Only a successful profile fetch marks the adapter
    /// logged in and saves the token together with the profile's user id.
    /// </summary>
    private void OnTokenGetProfileFinished(ProfileResponse profileResponse, Action<LoginResponse> callback) {
        LoginResponse result = new LoginResponse();
        if(profileResponse.Code == BaseResponse.CODE_SUCCESS) {
            IsLogined = true;
            BaseAuthData authData = new BaseAuthData();
            authData.access_token = _accessToken;
            authData.user_id = profileResponse.Profile.Uid;

            _userID = profileResponse.Profile.Uid;
            SaveLoginData(authData);

            result.Code = BaseResponse.CODE_SUCCESS;;
            result.AccessToken = _accessToken;
            result.UserId = _userID;
            result.Type = SocialNetworkType.Facebook;
            result.Text = profileResponse.Text;
        } else {
            // On failure only the code is copied, so Text stays unset and nothing is saved.
            result.Code = profileResponse.Code;
        }
        callback(result);
    }

    /// <summary>
    /// Coroutine that waits one second of game time after FB.LogOut before reporting CODE_SUCCESS,
    /// whatever the SDK did.
    /// </summary>
    private IEnumerator WaitAfterLogout(Action<BaseResponse> callback) {
        yield return new WaitForSeconds(1);
        BaseResponse result = new BaseResponse();
        result.Code = BaseResponse.CODE_SUCCESS;
        callback(result);
    }

    private void OnCheckTokenFinished(HttpResponse response, string id, Action<BaseResponse> callback) {
        BaseResponse result = new BaseResponse();
        // The OAuthException check runs before the response type is examined, so an invalid-token
        // body is reported as CODE_ILLEGAL_TOKEN even when the request counts as an HTTP error.
        if(response.www != null && !string.IsNullOrEmpty(response.www.text) && CheckIsIllegalTokenError(response.www.text)) {
            result.Text = response.www.text;
            result.Code = LoginResponse.CODE_ILLEGAL_TOKEN;
        } else {
            switch(response.Type) {
                case HttpResponseType.Success:
                    FacebookSocialProfile profile = new FacebookSocialProfile();
                    JSON profileJson = new JSON(response.www.text);
                    profile.ReadFromJson(profileJson);
                    // On an id mismatch, Code stays 0 (UNKNOWN_ERROR) with no Text, and
                    // _userProfile keeps its old value.
                    if(profile.id == id) {
                        result.Code = BaseResponse.CODE_SUCCESS;
                        _userProfile = profile;
                        _userProfile.IsPlayer = true;
                    }
                    break;
                case HttpResponseType.Timeout:
                    result.Text = "Timeout";
                    result.Code = BaseResponse.CODE_TIMEOUT;
                    break;
                case HttpResponseType.Error:
                    result.Text = response.www.error;
                    result.Code = BaseResponse.CODE_HTTP_ERROR;
                    break;
            }
        }
        callback(result);
    }

    /// <summary>
    /// Maps a Graph feed post response to a result code. A successful HTTP response counts as a
    /// posted item only if its body contains "id"; otherwise the result stays UNKNOWN_ERROR.
    /// </summary>
    private void OnWallPostFinished(HttpResponse response, Action<BaseResponse> callback) {
        Debug.Log(response.www.text);
        BaseResponse result = new BaseResponse();
        result.Code = BaseResponse.UNKNOWN_ERROR;
        switch(response.Type) {
            case HttpResponseType.Success:
                if(response.www.text.Contains("id")) {
                    result.Code = BaseResponse.CODE_SUCCESS;
                }
                break;
            case HttpResponseType.Error:
                result.Code = BaseResponse.CODE_HTTP_ERROR;
                break;
            case HttpResponseType.Timeout:
                result.Text = "Timeout";
                result.Code = BaseResponse.CODE_TIMEOUT;
                break;
        }
        callback(result);
    }

    private void PreformGetFriends(string requsetString, Action<FriendsListResponse> callback, bool reqInstalled) {
        HttpRequest request = new HttpRequest();
        request.Url = requsetString;
        StartWebRequest(request, (response) => OnGetFriendsFinished(response, callback, reqInstalled));
    }

    /// <summary>
    /// On success, parses the list into FacebookSocialProfile objects. On timeout or error, it also
    /// sends an analytics event before calling back.
    /// </summary>
    private void OnGetFriendsFinished(HttpResponse response, Action<FriendsListResponse> callback, bool reqInstalled) {
        FriendsListResponse result = new FriendsListResponse();
        switch(response.Type) {
            case HttpResponseType.Success:
                result.Code = BaseResponse.CODE_SUCCESS;
                result.Text = response.www.text;
                FacebookProfileList profileList = new FacebookProfileList();
                JSON profileJson = new JSON(response.www.text);
                profileList.ReadFromJson(profileJson);
                List<SocialProfile> appFriends = new List<SocialProfile>();

                foreach(FacebookSocialProfile profile in profileList.data) {
                    // When reqInstalled is true, only profiles flagged installed are kept; when
                    // false, every profile is kept.
                    if(reqInstalled && profile.installed) {
                        appFriends.Add(profile);
                    } else if(!reqInstalled) {
                        appFriends.Add(profile);
                    }
                }

                result.FriendsList = appFriends;
                break;
            case HttpResponseType.Timeout:
                result.Code = BaseResponse.CODE_TIMEOUT;
                result.Text = "Timeout";
                SendGetFriendsFailEvent(reqInstalled, result.Text);
                break;
            case HttpResponseType.Error:
                result.Code = BaseResponse.CODE_HTTP_ERROR;
                result.Text = response.www.error;
                SendGetFriendsFailEvent(reqInstalled, result.Text);
                break;
        }

        callback(result);
    }

    /// <summary>
    /// Builds a "get friends fail" analytics event whose label says which friend list failed and
    /// which carries the error text, then sends it through the app's analytics sender.
    /// </summary>
    private void SendGetFriendsFailEvent(bool isApp, string errorText) {
        AnalyticsEvent evt = new AnalyticsEvent();
        evt.event_id = "10.75";
        evt.event_name ="get friends fail";
        evt.event_category = "system";
        evt.event_label = isApp ? "friends in app" : "all friends";
        evt.text3 = errorText;
        evt.screen = "fb";
        AppController.GetInstance().AnalyticsSender.SendEvent(evt);
    }

    /// <summary>
    /// Turns the /me response into a ProfileResponse. On success it also caches the profile as the
    /// player's own in _userProfile, which OnTokenGetProfileFinished relies on for the user id.
    /// </summary>
    private void OnGetProfileFinished(HttpResponse httpResponse, Action<ProfileResponse> callback) {
        ProfileResponse profileResponse = new ProfileResponse();
        switch(httpResponse.Type) {
            case HttpResponseType.Success:
                FacebookSocialProfile profile = new FacebookSocialProfile();
                JSON json = new JSON(httpResponse.www.text);
                profile.ReadFromJson(json);
                profileResponse.Text = httpResponse.www.text;
                profileResponse.Code = BaseResponse.CODE_SUCCESS;
                profileResponse.Profile = profile;
                _userProfile = profileResponse.Profile;
                _userProfile.IsPlayer = true;
                break;
            case HttpResponseType.Timeout:
                profileResponse.Code = BaseResponse.CODE_TIMEOUT;
                profileResponse.Text = "Timeout";
                break;
            case HttpResponseType.Error:
                profileResponse.Code = BaseResponse.CODE_HTTP_ERROR;
                profileResponse.Text = httpResponse.www.error;
                break;
        }
        callback(profileResponse);
    }

    /// <summary>
    /// Sends the Facebook variant of an invite through the same SDK app request and result handling
    /// as AppRequset.
    /// </summary>
    public override void Invite(InviteData invite, Action<BaseResponse> callback) {
        string message = string.Empty;
        string link =  string.Empty;
        invite.GetData(SocialNetworkType.Facebook, out message, out link);

        FacebookDelegate<IAppRequestResult> callbackDelegate = fbResult => OnAppRequestFinished(fbResult, callback);
        FB.AppRequest(message, invite.UserIds, null, null, null, string.Empty, string.Empty, callbackDelegate);
    }

    /// <summary>
    /// Builds FBAPI + query + "?" + "key=value&amp;" for each pair, then trims the trailing
    /// "&amp;". For example, "/me" with fields=F and access_token=T gives the base followed by
    /// /me?fields=F&amp;access_token=T, with the pair order following the dictionary's enumeration.
    /// With null args the URL ends in "?".
    /// </summary>
    private string PrepareRequset(string query, Dictionary<string, string> args = null) {
        StringBuilder builder = new StringBuilder();
        builder.Append(FBAPI);
        builder.AppendFormat("{0}?", query);
        if(args != null) {
            foreach(KeyValuePair<string, string> pair in args) {
                builder.AppendFormat("{0}={1}&", pair.Key, pair.Value);
            }
        }
        return builder.ToString().Trim('&');
    }

    /// <summary>
    /// Serializes the auth data to JSON, passes it through Encrypt, and stores it under FB_KEY,
    /// replacing any earlier entry.
    /// </summary>
    private void SaveLoginData(BaseAuthData data) {
        string json = Encrypt(data.GetJson().serialized);
        PlayerPrefs.SetString(FB_KEY, json);
    }

    /// <summary>
    /// Returns null when nothing is saved or when Decrypt yields null or empty text. A null result
    /// sends LoginOrCheckTonken to the SDK login path.
    /// </summary>
    private BaseAuthData LoadLoginData() {
        if(PlayerPrefs.HasKey(FB_KEY)) {
            string json = PlayerPrefs.GetString(FB_KEY);
            string decodedJson = Decrypt(json);
            if(!string.IsNullOrEmpty(decodedJson)) {
                JSON data = new JSON(decodedJson);
                BaseAuthData authData = new BaseAuthData();
                authData.ReadFromJson(data);
                return authData;
            } else {
                return null;
            }
        } else {
            return null;
        }
    }

    /// <summary>
    /// Deleting the key makes the next Login skip the saved-token check.
    /// </summary>
    public override void ClearLoginData() {
        PlayerPrefs.DeleteKey(FB_KEY);
    }
}
