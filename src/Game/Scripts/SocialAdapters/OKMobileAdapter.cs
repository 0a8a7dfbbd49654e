/*
 * Connects the game to the OK social network on mobile. It logs in through an OAuth
 * authorization-code flow shown in a web view, saves the tokens encrypted in PlayerPrefs, and on
 * later launches restores the session by checking the stored token, refreshing it when the API
 * rejects it. Profile, friend and token-check calls all build a signed GET URL through
 * PrepareRequset and return asynchronously through StartWebRequest callbacks, which turn
 * HttpResponse types into BaseResponse codes. Wall posts open a signed widget URL in a web view
 * and read the outcome from the redirect. _accessToken, _refreshToken, _userID and _userProfile
 * are shared state written by the login, refresh and profile handlers, and Init must run before
 * any request because it sets _publicKey.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using IntegrationData.HttpUtils;
using JsonObject;
using UnityEngine;

public class OKMobileAdapter : BaseSocialAdapter
{
    /// <summary>
    /// PlayerPrefs key for the encrypted login data. SaveLoginData, LoadLoginData and
    /// ClearLoginData all use it, so changing it orphans previously saved sessions.
    /// </summary>
    public const string OK_KEY = "OK";
    private const string OK_LOGIN = "https://www.odnoklassniki.ru/oauth/authorize";
    private const string OK_TOKEN_URL = "https://api.odnoklassniki.ru/oauth/token.do";
    private const string OK_API = "https://api.odnoklassniki.ru/fb.do?";
    /// <summary>
    /// Used in three places that must agree: as redirect_uri in the authorize URL and in the code
    /// exchange, as st.return for wall posts, and as the prefix stripped from the wall-post web
    /// view result.
    /// </summary>
    private const string REDIRECT = "http://testdev.static.studio.example/OK/index.html";

    /// <summary>
    /// Profile fields requested from users.getInfo when loading friend profiles.
    /// </summary>
    private const string PROFILE_FORMAT = "uid,name,pic_1,first_name,last_name,gender,birthday";
    private const string PATTERN_TO_ARRAY = "{ \"{0}\": {1}}";

    /// <summary>
    /// Refresh token from the last code exchange or from stored login data. RefreshToken sends it,
    /// and a successful refresh saves it again unchanged next to the new access token.
    /// </summary>
    private string _refreshToken;
    /// <summary>
    /// Application public key, sent as application_key on every signed API call.
    /// </summary>
    private string _publicKey;
    
    public override LoginResponse GetAuthData()
    {
        LoginResponse loginResponse = base.GetAuthData();
        loginResponse.Type = SocialNetworkType.OK;
        return loginResponse;
    }

    public override void Init(SocialNetworkAppData data, float timeout)
    {
        base.Init(data, timeout);
        // Must run before any API call, because PrepareRequset callers read _publicKey for
        // application_key.
        _publicKey = data.PublicKey;
    }

    /// <summary>
    /// If saved login data exists, the stored token is validated through CheckToken, which may
    /// refresh it. The outcome is mapped into a LoginResponse flagged IsTryRefreshSession. Without
    /// saved data, the web view login starts instead.
    /// </summary>
    public override void Login(Action<LoginResponse> callback)
    {
        OKLoginData data = LoadLoginData();
        if (data == null)
        {
            DefaultLogin(callback);
        }
        else
        {
            // Set before CheckToken because RefreshToken reads _refreshToken and saves _userID if
            // the stored access token is rejected.
            _refreshToken = data.refresh_token;
            _userID = data.user_id;
            CheckToken(data.access_token, data.user_id, delegate(BaseResponse result)
            {
                LoginResponse loginResult = new LoginResponse();
                loginResult.IsTryRefreshSession = true;
                switch (result.Code)
                {
                    case BaseResponse.CODE_SUCCESS:
                        _accessToken = data.access_token;
				        // A refreshed session arrives as OKRefreshTokenResponse, and its new token
				        // replaces the stored one. A plain successful check keeps the stored
				        // token.
				        if (result is OKRefreshTokenResponse)
				        {
					        _accessToken = (result as OKRefreshTokenResponse).AccessToken;
				        }

				        _refreshToken = data.refresh_token;
                        _userID = data.user_id;

                        loginResult.Text = "RestoreSession";
				        IsLogined = true;
				        loginResult.Code = BaseResponse.CODE_SUCCESS;
				        loginResult.AccessToken = _accessToken;
				        loginResult.UserId = _userID;
                        loginResult.Type = SocialNetworkType.OK;
                    break;
                    case BaseResponse.CODE_TIMEOUT:
                        loginResult.Code = result.Code;
                        loginResult.Text = result.Text;
                    break;
					// This code comes only from RefreshToken, when the token endpoint answers
					// access_denied with the "Logout all" description.
					case LoginResponse.CODE_ILLEGAL_TOKEN:
						loginResult.Code = LoginResponse.CODE_ILLEGAL_TOKEN;
						loginResult.Text = "Wrong Token";
					break;
                    case BaseResponse.CODE_HTTP_ERROR:
                        loginResult.Code = BaseResponse.CODE_HTTP_ERROR;
                        loginResult.Text = result.Text;
                    break;
                }
                // Codes not listed, for example UNKNOWN_ERROR from a body containing "error", are
                // not copied, so loginResult keeps the values it was constructed with.
                callback(loginResult);
            });
        }
    }

    /// <summary>
    /// Clears the in-memory session and the stored login data first, then resets the web view
    /// cookies. The callback gets a success code only after the cookie reset completes.
    /// </summary>
    public override void Logout(Action<BaseResponse> callback)
    {
        _accessToken = string.Empty;
        IsLogined = false;
        _userID = string.Empty;
        _refreshToken = string.Empty;
        ClearLoginData();
        BaseResponse result = new BaseResponse();
        result.Code = BaseResponse.CODE_SUCCESS;

        ResetCookes(() => callback(result));
    }

    /// <summary>
    /// Validates a token by calling users.getCurrentUser with it. OnCheckTokenRequestFinished then
    /// compares the returned uid with userId and may switch to RefreshToken.
    /// </summary>
    public override void CheckToken(string accessToken, string userId, Action<BaseResponse> callback)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("application_key", _publicKey);
        args.Add("access_token", accessToken);
        args.Add("format", "json");
        
        string point = PrepareRequset("users.getCurrentUser", args);
        HttpRequest request = new HttpRequest();
        request.Url = point;
        StartWebRequest(request, (HttpResponse httpResponse) => OnCheckTokenRequestFinished(httpResponse, userId, callback));
    }

    public override void PostWall(PostWallData post, Action<BaseResponse> callback)
    {
        string text, title, picUrl, appTitle;
        // The post supplies text, title and picture URL for OK. The title output is not placed
        // into the attachment.
        post.GetData(SocialNetworkType.OK, out text, out title, out picUrl);
        if (post.AdditionalData.ContainsKey(AdditionalPostDataType.AppTitle))
        {
            appTitle = post.AdditionalData[AdditionalPostDataType.AppTitle];
        }
        else
        {
            appTitle = "";
        }

        MediaPostAttachment attachment = new MediaPostAttachment();
        // The MediapostAttachmentApp constructor creates exactly one image, so index 0 always
        // exists here.
        attachment.app.images[0].url = picUrl;
        attachment.app.images[0].title = appTitle;
        attachment.app.images[0].mark = "mark";
        // Replaces the constructor's default "text" value for the app block with an empty string.
        attachment.app.text = string.Empty;
        attachment.text.text = text;

        string attach = attachment.ToJsonString();
        string returnUrl = REDIRECT;
        // The signature is MD5 over the raw, unescaped attachment JSON and return URL, followed by
        // _appKey. The URL below carries the escaped forms, so escaping must stay out of the
        // hashed string.
        string sig = CalcMD5("st.attachment=" + attach +
                             "st.return=" + returnUrl + _appKey);

        StringBuilder sb = new StringBuilder();
        sb.Append("http://connect.ok.ru/dk?st.cmd=WidgetMediatopicPost");
        sb.AppendFormat("&st.app={0}", _appId);
        sb.AppendFormat("&st.attachment={0}", WWW.EscapeURL(attach));
        sb.AppendFormat("&st.return={0}", WWW.EscapeURL(returnUrl));
        sb.AppendFormat("&st.popup={0}", "on");
		sb.AppendFormat("&st.silent={0}", "on");
        sb.AppendFormat("&st.signature={0}", sig);

        Debug.Log(sb.ToString());

        string url = sb.ToString();

        // The web view watches for REDIRECT and passes its result string to
        // OnPostWallWebViewFinished.
        CreateWebView(url, REDIRECT, SocialNetworkType.OK, (string result) => OnPostWallWebViewFinished(result, callback));
    }

    /// <summary>
    /// No request is made. The response carries only the text, and its code stays as constructed.
    /// </summary>
    public override void Invite(InviteData invite, Action<BaseResponse> callback)
    {
        callback(new BaseResponse() { Text = "Not supported" });
    }

    /// <summary>
    /// First of two requests: this one fetches friend ids, and OnGetFriendsFinished then fetches
    /// their profiles. It signs with _accessToken, so a login or restore must have finished first.
    /// </summary>
    public override void GetFriends(GetFriendsOptions options, Action<FriendsListResponse> callback)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("access_token", _accessToken);
        args.Add("application_key", _publicKey);
        args.Add("format", "json");

        string point = string.Empty;
        // Captured for the handler because friends.getAppUsers and friends.get answer in different
        // JSON shapes.
        bool isApp = options.InApp;
        if (isApp)
        {
            point = PrepareRequset("friends.getAppUsers", args);
        }
        else
        {
            point = PrepareRequset("friends.get", args);
        }
        
        
        HttpRequest request = new HttpRequest();
        request.Url = point;
        StartWebRequest(request,
                        (HttpResponse httpReponse) => OnGetFriendsFinished(httpReponse, isApp, callback));
    }

    /// <summary>
    /// options is not read. The call always loads the current user, and the handler also stores the
    /// result in _userProfile.
    /// </summary>
    public override void GetUserProfile(GetProfileOptions options, Action<ProfileResponse> callback)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("application_key", _publicKey);
        args.Add("access_token", _accessToken);
        args.Add("format", "json");

        string point = PrepareRequset("users.getCurrentUser", args);

        HttpRequest request = new HttpRequest();
        request.Url = point;

        StartWebRequest(request, (HttpResponse httpResponse) => OnGetUserProfileFinished(httpResponse, callback));
    }

    #region Request handlers

    /// <summary>
    /// Turns the web view's final URL into a post result. An empty result returns a freshly
    /// constructed response. For example, the unescaped string REDIRECT + "?result=" +
    /// {"type":"success"} is reduced to {"type":"success"}, which yields CODE_SUCCESS.
    /// </summary>
    private void OnPostWallWebViewFinished(string data, Action<BaseResponse> callback)
    {
        BaseResponse response = new BaseResponse();

        if (string.IsNullOrEmpty(data))
        {
            callback(response);

            return;
        }

        // Both parts are constants, so the prefix matches only if REDIRECT is unchanged between
        // PostWall and this handler.
        const string replacement = REDIRECT + "?result=";
        string json = WWW.UnEscapeURL(data).Replace(replacement, string.Empty);

        MediapostWebViewResponse resp = new MediapostWebViewResponse();
        resp.ReadFromJsonString(json);

        // Any other type, or none at all, leaves the code as constructed.
        if (resp.type == "success")
        {
            response.Code = BaseResponse.CODE_SUCCESS;
        }
        callback(response);
    }

    /// <summary>
    /// Maps the HTTP outcome to a code. On success the raw body becomes the text.
    /// </summary>
    private void OnPostWallRequestFinished(HttpResponse httpResponse, Action<BaseResponse> callback)
    {
        BaseResponse response = new BaseResponse();

        switch (httpResponse.Type)
        {
            case HttpResponseType.Success:
                {
                    response.Code = BaseResponse.CODE_SUCCESS;
                    response.Text = httpResponse.www.text;
                    break;
                }
            case HttpResponseType.Timeout:
                {
                    response.Code = BaseResponse.CODE_TIMEOUT;
                    response.Text = "Timeout";
                    break;
                }
            case HttpResponseType.Error:
                {
                    response.Code = BaseResponse.CODE_HTTP_ERROR;
                    response.Text = httpResponse.www.error;
                    break;
                }
        }
        callback(response);
    }
    
    /// <summary>
    /// Stage one of GetFriends: parses friend ids, then either requests their profiles or finishes
    /// at once with an empty list.
    /// </summary>
    private void OnGetFriendsFinished(HttpResponse httpResponse, bool inApp, Action<FriendsListResponse> callback)
    {
        FriendsListResponse response = new FriendsListResponse();
        switch (httpResponse.Type)
        {
            case HttpResponseType.Success:
            {
                string json = string.Empty;
                // The friends.getAppUsers body is parsed as is, while friends.get returns a bare
                // array that is wrapped so one parser reads both. For example, ["1","2"] becomes
                // {"uids":["1","2"]}.
                if (inApp)
                {
                    json = httpResponse.www.text;
                }
                else
                {
                    StringBuilder jsonBuilder = new StringBuilder();
                    jsonBuilder.Append("{");
                    jsonBuilder.AppendFormat("\"uids\":{0}", httpResponse.www.text);
                    jsonBuilder.Append("}");

                    json = jsonBuilder.ToString();
                }

                OKAppFriendsList friendsIds = new OKAppFriendsList();
                friendsIds.ReadFromJson(new JSON(json));
                if (friendsIds.uids.Length > 0)
                {
                    string[] friends = friendsIds.uids;
                    string uids = string.Empty;
                    int start = 0, end = friends.Length;
                    // Random.Range with int arguments excludes its maximum, so end falls in
                    // 100..Length and start = end - 100, always giving 100 consecutive ids. For
                    // example, with 250 friends and end = 180, ids 80 through 179 are sent.
                    if (friends.Length > 100)//api limitation to 100 uids
                    {
                        end = UnityEngine.Random.Range(100, friends.Length + 1);
                        start = end - 100;
                    }
                        

                    for (int i = start; i < end; i++)
                    {
                        // Each id gets a trailing comma. The last one is removed by Trim(',') when
                        // the argument is added.
                        uids += friends[i] + ",";
                    }
                    

                    Dictionary<string, string> args = new Dictionary<string, string>();
                    args.Add("access_token", _accessToken);
                    args.Add("application_key", _publicKey);
                    args.Add("fields", PROFILE_FORMAT);
                    args.Add("uids", uids.Trim(','));
                    // The format value is "JSON" here but "json" in the other calls. It goes into
                    // both the signature and the URL as written.
                    args.Add("format", "JSON");

                    string point = PrepareRequset("users.getInfo", args);

                    HttpRequest request = new HttpRequest();
                    request.Url = point;

                    // inApp is forwarded only to label failure analytics events.
                    StartWebRequest(request, (HttpResponse httpResponseGetProfiles) => OnGetFriendsProfilesFinished(httpResponseGetProfiles, callback, inApp));
                }
                else
                {
                    // An empty id list completes as success with an empty FriendsList, and no
                    // profile request is made.
                    response.Code = BaseResponse.CODE_SUCCESS;
                    response.Text = "no friends";
                    response.FriendsList = new List<SocialProfile>();
                    callback(response);


                }
                // Returns so the shared callback below does not fire. In this branch the callback
                // comes from the profile request or from the empty-list path above.
                return;
            }
            case HttpResponseType.Error:
            {
                response.Code = BaseResponse.CODE_HTTP_ERROR;
                response.Text = httpResponse.www.error;
                break;
            }
            case HttpResponseType.Timeout:
            {
                response.Code = BaseResponse.CODE_TIMEOUT;
                response.Text = "Timeout";
                break;
            }
        }
        callback(response);
    }



    /// <summary>
    /// Stage two of GetFriends: turns the users.getInfo body into SocialProfile objects.
    /// </summary>
    private void OnGetFriendsProfilesFinished(HttpResponse httpResponse, Action<FriendsListResponse> callback, bool inApp)
    {
        FriendsListResponse response = new FriendsListResponse();
        switch (httpResponse.Type)
        {
            case HttpResponseType.Success:
            {
                JSON json = new JSON(httpResponse.www.text);
                // API errors can arrive with HTTP success and an error_code field in the body.
                // They are reported as an HTTP error carrying the raw body, and unlike transport
                // failures they send no analytics event.
                if (json.fields.ContainsKey("error_code"))
                {
                    response.Code = BaseResponse.CODE_HTTP_ERROR;
                    response.Text = httpResponse.www.text;
                    break;
                    
                }
                response.Code = BaseResponse.CODE_SUCCESS;

                // users.getInfo returns a bare array, so it is wrapped as {"profiles": [...]} for
                // OKUserInfoRoot.
                StringBuilder jsonBuilder = new StringBuilder();
                jsonBuilder.Append("{");
                jsonBuilder.AppendFormat("\"profiles\":{0}", httpResponse.www.text);
                jsonBuilder.Append("}");

                string jsonStr = jsonBuilder.ToString();

                OKUserInfoRoot root = new OKUserInfoRoot();
                root.ReadFromJson(new JSON(jsonStr));

                List<SocialProfile> friends = new List<SocialProfile>();
                foreach (OKSocialProfle profile in root.profiles)
                {
                    friends.Add(profile);
                }

                response.FriendsList = friends;
                break;
            }
            case HttpResponseType.Timeout:
            {
                response.Code = BaseResponse.CODE_TIMEOUT;
                response.Text = "Timeout";
                SendGetFriendsFailEvent(inApp, response.Text);
                break;
            }
            case HttpResponseType.Error:
            {
                response.Code = BaseResponse.CODE_HTTP_ERROR;
                response.Text = httpResponse.www.error;
                SendGetFriendsFailEvent(inApp, response.Text);
                break;
            }
        }
        callback(response);
    }

    /// <summary>
    /// Reports a failed friend-profile load to analytics. The label records whether in-app or all
    /// friends were requested, and the error text goes in text3.
    /// </summary>
    private void SendGetFriendsFailEvent(bool isApp, string errorText)
    {
        var evnt = new AnalyticsEvent();
        evnt.event_id = "10.75";
        evnt.event_name = "get friends fail";
        evnt.event_category = "system";
        evnt.event_label = isApp ? "friends in app" : "all friends";
        evnt.text3 = errorText;
        evnt.screen = "ok";
        AppController.GetInstance().AnalyticsSender.SendEvent(evnt);
    }

    /// <summary>
    /// The illegal-token check runs before the switch, so an error body triggers a refresh whatever
    /// the HTTP outcome. RefreshToken then owns the callback.
    /// </summary>
    private void OnCheckTokenRequestFinished(HttpResponse httpResponse, string id, Action<BaseResponse> callback)
    {
        BaseResponse response = new BaseResponse();
        if (httpResponse.www != null && !string.IsNullOrEmpty(httpResponse.www.text) && CheckIsIllegalTokenError(httpResponse.www.text))
        {
            RefreshToken(callback);
            return;
        }
        switch (httpResponse.Type)
        {
            case HttpResponseType.Success:
                {
                    // Any body containing the substring "error" becomes UNKNOWN_ERROR with the raw
                    // body as text.
                    if (httpResponse.www.text.Contains("error"))
                    {
                        response.Code = BaseResponse.UNKNOWN_ERROR;
                        response.Text = httpResponse.www.text;
                        callback(response);
                    }
                    else
                    {
                        OKSocialProfle profile = new OKSocialProfle();
                        profile.ReadFromJson(new JSON(httpResponse.www.text));
                        // On a uid mismatch the code stays as constructed and _userProfile is left
                        // unchanged.
                        if (profile.uid == id)
                        {
                            response.Code = BaseResponse.CODE_SUCCESS;
                            response.Text = httpResponse.www.text;

                            _userProfile = profile;
                            _userProfile.IsPlayer = true;
                        }
                        callback(response);
                    }
                    break;
                }
            case HttpResponseType.Error:
                {
                    response.Code = BaseResponse.CODE_HTTP_ERROR;
                    response.Text = httpResponse.www.error;
                    callback(response);
                    break;
                }
            case HttpResponseType.Timeout:
                {
                    response.Code = BaseResponse.CODE_TIMEOUT;
                    response.Text = "Timeout";
                    callback(response);
                    break;
                }
        }
    }

    /// <summary>
    /// Reads error_code from the body: 102 and 103 count as an illegal token, and any other value
    /// returned by ToInt does not.
    /// </summary>
    protected override bool CheckIsIllegalTokenError(string responceText)
    {
        JSON json = new JSON(responceText);
        int errorCode = json.ToInt("error_code");
        if (errorCode == 103 || errorCode == 102)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Exchanges _refreshToken for a new access token through a form POST to the token endpoint. On
    /// success it saves the new token and reloads the profile before calling back.
    /// </summary>
    private void RefreshToken(Action<BaseResponse> callback)
    {
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("refresh_token", _refreshToken);
        wwwForm.AddField("grant_type", "refresh_token");
        wwwForm.AddField("client_id", _appId);
        wwwForm.AddField("client_secret", _appKey);
        wwwForm.AddField("format", "json");

        HttpRequest request = new HttpRequest();
        request.Url = OK_TOKEN_URL;
        request.Form = wwwForm;

        StartWebRequest(request, (HttpResponse httpResponse) =>
        {
            BaseResponse result = new BaseResponse();
            if (httpResponse.Type == HttpResponseType.Success)
            {
                // A body with a non-empty "error" field turns Success into Error, so it takes the
                // error branch below.
                JSON json = new JSON(httpResponse.www.text);
                string errorStr = json.ToString("error");
                if (!String.IsNullOrEmpty(errorStr))
                {
                        httpResponse.Type = HttpResponseType.Error;
                }
            }
        	switch (httpResponse.Type)
            {
		        case HttpResponseType.Success:
                    {
			            // result is replaced with OKRefreshTokenResponse so Login can read the new
			            // AccessToken from it.
			            result = new OKRefreshTokenResponse();
			            result.Code = BaseResponse.CODE_SUCCESS;
			            result.Text = httpResponse.www.text;

			            OKTokenResponce OKtokenResponce = new OKTokenResponce();
			            OKtokenResponce.ReadFromJson(new JSON(httpResponse.www.text));
			            _accessToken = OKtokenResponce.access_token;

			            // Saves the new access token together with the existing refresh token and
			            // user id, so the next restore starts from the refreshed token.
			            OKLoginData loginData = new OKLoginData();
			            loginData.access_token = _accessToken;
			            loginData.refresh_token = _refreshToken;
			            loginData.user_id = _userID;
			            SaveLoginData(loginData);

			            (result as OKRefreshTokenResponse).AccessToken = OKtokenResponce.access_token;
			            // The callback waits for a profile load made with the new _accessToken. If
			            // that load fails, its code replaces success, but the response still
			            // carries AccessToken.
			            GetUserProfile(new GetProfileOptions(), delegate(ProfileResponse profileResponse)
			                                                {
			                                                    if (profileResponse.Code == BaseResponse.CODE_SUCCESS)
			                                                    {
			                                                        callback(result);
			                                                    }
			                                                    else
			                                                    {
			                                                        result.Code = profileResponse.Code;
			                                                        callback(result);
			                                                    }
			                                                });
		            }
				break;
			        case HttpResponseType.Error:
			            JSON js = null;
			            if (!String.IsNullOrEmpty(httpResponse.www.text))
			            {
			                 js = new JSON(httpResponse.www.text);
			            }
			            // Only the access_denied error with the "Logout all" description becomes
			            // CODE_ILLEGAL_TOKEN, which Login reports as "Wrong Token". Every other
			            // error is an HTTP error.
			            if (js != null && js.ToString("error").Equals("access_denied") && js.ToString("error_description").Equals("Logout all"))
			            {
				            result.Code = LoginResponse.CODE_ILLEGAL_TOKEN;
			            }
			            else
			            {
				            result.Code = BaseResponse.CODE_HTTP_ERROR;
			            }
				        // The transport error text is preferred. The body is used when there is
				        // none.
				        result.Text = String.IsNullOrEmpty(httpResponse.www.error) ? httpResponse.www.text : httpResponse.www.error;
				        callback(result);
			            
                    break;
			        case HttpResponseType.Timeout:
				        result.Code = BaseResponse.CODE_TIMEOUT;
				        result.Text = "Timeout";
				        callback(result);
				        break;
			        // Type values not listed still call back, with the result as constructed.
			        default:
			            callback(result);
			            break;
		        }
        });
    }

    /// <summary>
    /// On success the body is parsed as the player's profile and kept as _userProfile marked
    /// IsPlayer. Other outcomes only set a code and text.
    /// </summary>
    private void OnGetUserProfileFinished(HttpResponse httpResponse, Action<ProfileResponse> callback)
    {
        ProfileResponse response = new ProfileResponse();
        switch (httpResponse.Type)
        {
            case HttpResponseType.Success:
                {
                    response.Code = BaseResponse.CODE_SUCCESS;
                    response.Text = httpResponse.www.text;

                    OKSocialProfle profile = new OKSocialProfle();
                    profile.ReadFromJson(new JSON(httpResponse.www.text));

                    response.Profile = profile;

                    _userProfile = response.Profile;
                    _userProfile.IsPlayer = true;

                    break;
                }
            case HttpResponseType.Timeout:
                {
                    response.Code = BaseResponse.CODE_TIMEOUT;
                    response.Text = "Timeout";
                    break;
                }
            case HttpResponseType.Error:
                {
                    response.Code = BaseResponse.CODE_HTTP_ERROR;
                    response.Text = httpResponse.www.error;
                    break;
                }
        }
        callback(response);
    }

    #endregion

    #region Login

    /// <summary>
    /// Opens the OAuth authorize page in the mobile layout asking for a code. The web view's final
    /// URL goes to GetTokenCallback.
    /// </summary>
    private void DefaultLogin(Action<LoginResponse> callback)
    {
        StringBuilder sb = new StringBuilder(OK_LOGIN);
        sb.AppendFormat("?client_id={0}", _appId);
        sb.AppendFormat("&redirect_uri={0}", REDIRECT);
        sb.AppendFormat("&scope={0}", _scope);
        sb.Append("&response_type=code&layout=m");

        CreateWebView(sb.ToString(), SocialNetworkType.OK, (string webViewResult) => GetTokenCallback(webViewResult, callback));
    }

    /// <summary>
    /// Extracts the authorization code from the web view's final URL and exchanges it for tokens.
    /// For example, "…?code=abc&amp;x=1" splits into pieces, and "code=abc" yields "abc".
    /// </summary>
    private void GetTokenCallback(string webViewResult, Action<LoginResponse> callback)
    {
        string code = String.Empty;
        char[] separator = new char[] { '#', '&', '?' };
        char[] separator1 = new char[] { '=' };
        // An empty result is treated as the user cancelling the login.
        if (string.IsNullOrEmpty(webViewResult))
        {
            LoginResponse response = new LoginResponse();
            response.Code = LoginResponse.CODE_CANCEL;
            callback(response);
            return;
        }
        string[] parts = webViewResult.Split(separator);

        foreach (string pair in parts)
        {
            string[] keyValue = pair.Split(separator1);
            // A piece whose value contains '=' splits into more than two parts and is skipped. The
            // first matching "code" wins.
            if (keyValue.Length == 2 && keyValue[0] == "code")
            {
                code = keyValue[1];
                break;
            }
        }

        if (string.IsNullOrEmpty(code))
        {
            // Without a code, only Text is set, and the code stays as constructed.
            LoginResponse response = new LoginResponse();
            response.Text = "Cannot find code";
            callback(response);
            return;
        }

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("code", code);
        // redirect_uri must repeat the value sent in the authorize request for the exchange to
        // match.
        wwwForm.AddField("redirect_uri", REDIRECT);
        wwwForm.AddField("grant_type", "authorization_code");
        wwwForm.AddField("client_id", _appId);
        wwwForm.AddField("client_secret", _appKey);
        wwwForm.AddField("format", "json");

        HttpRequest request = new HttpRequest();
        request.Url = OK_TOKEN_URL;
        request.Form = wwwForm;

        StartWebRequest(request, (HttpResponse httpResponse) => OnTokenRequestFinished(httpResponse, callback));
    }

    /// <summary>
    /// On success it stores both tokens and chains into GetUserProfile. The login completes only
    /// when the profile load finishes.
    /// </summary>
    private void OnTokenRequestFinished(HttpResponse httpResponse, Action<LoginResponse> callback)
    {
        LoginResponse response = new LoginResponse();
        switch (httpResponse.Type)
        {
            case HttpResponseType.Success:
                {
                    OKTokenResponce OKtokenResponce = new OKTokenResponce();
                    OKtokenResponce.ReadFromJson(new JSON(httpResponse.www.text));
                    _accessToken = OKtokenResponce.access_token;
                    _refreshToken = OKtokenResponce.refresh_token;

                    GetUserProfile(new GetProfileOptions(), (ProfileResponse profileResponse) => OnGetTokenProfileFinished(profileResponse, callback));

                    // Returning here prevents the shared callback from firing before the profile
                    // arrives.
                    return;
                }
            case HttpResponseType.Timeout:
                {
                    response.Code = BaseResponse.CODE_TIMEOUT;
                    response.Text = "Timeout";
                    break;
                }
            case HttpResponseType.Error:
                {
                    response.Code = BaseResponse.CODE_HTTP_ERROR;
                    response.Text = httpResponse.www.error;
                    break;
                }
        }
        callback(response);
    }

    /// <summary>
    /// The user id comes from the loaded profile, not the token response. Login data is saved and
    /// IsLogined set only when the profile load succeeded, and the code and text are copied either
    /// way.
    /// </summary>
    private void OnGetTokenProfileFinished(ProfileResponse profileResponse, Action<LoginResponse> callback)
    {
        LoginResponse response = new LoginResponse();
        response.Code = profileResponse.Code;
        response.Text = profileResponse.Text;

        if (profileResponse.Code == BaseResponse.CODE_SUCCESS)
        {
            OKLoginData loginData = new OKLoginData();
            loginData.access_token = _accessToken;
            loginData.refresh_token = _refreshToken;
            loginData.user_id = profileResponse.Profile.Uid;
            _userID = profileResponse.Profile.Uid;
            response.UserId = _userID;
            response.AccessToken = _accessToken;
            response.Type = SocialNetworkType.OK;
            SaveLoginData(loginData);
            IsLogined = true;
        }
        callback(response);
    }

    private void SaveLoginData(OKLoginData data)
    {
        string push = data.ToJsonString();
        // Overwrites any earlier session. Only the encrypted JSON is kept in PlayerPrefs.
        PlayerPrefs.SetString(OK_KEY, Encrypt(push));
    }

    /// <summary>
    /// Returns null when the key is missing or decryption yields an empty string, which makes Login
    /// fall back to DefaultLogin.
    /// </summary>
    private OKLoginData LoadLoginData()
    {
        if (PlayerPrefs.HasKey(OK_KEY))
        {
            string str = Decrypt(PlayerPrefs.GetString(OK_KEY));
            if (!string.IsNullOrEmpty(str))
            {
                OKLoginData result = new OKLoginData();
                result.ReadFromJson(new JSON(str));
                return result;
            }
            return null;
        }
        return null;
    }

    public override void ClearLoginData()
    {
        PlayerPrefs.DeleteKey(OK_KEY);
    }

    #endregion Login

    /// <summary>
    /// Builds a signed API GET URL. The signature is MD5 of the sorted key=value pairs, excluding
    /// access_token, concatenated with MD5(access_token + _appKey). For users.getCurrentUser, that
    /// is MD5("application_key=Kformat=jsonmethod=users.getCurrentUser" + MD5(T + _appKey)).
    /// </summary>
    private string PrepareRequset(string methodName, Dictionary<string, string> args)
    {
        // Copies args so the caller's dictionary is not changed. args must contain access_token
        // and must not contain method, because Add throws on a duplicate key.
        Dictionary<string, string> allArgs = new Dictionary<string, string>(args.Count + 1);
        foreach (KeyValuePair<string, string> pair in args)
        {
            allArgs.Add(pair.Key, pair.Value);
        }
        allArgs.Add("method", methodName);

        Dictionary<string, string> signArgs = new Dictionary<string, string>(allArgs);
        // access_token is left out of the signed pairs, but it still appears in the URL built from
        // allArgs.
        signArgs.Remove("access_token");

        string[] signPairs = new string[signArgs.Count];
        List<string> keys = new List<string>(signArgs.Keys);
        for (int i = 0; i < signPairs.Length; i++)
        {
            signPairs[i] = string.Format("{0}={1}", keys[i], signArgs[keys[i]]);
        }
        // The pairs are sorted as whole "key=value" strings with the default string order before
        // concatenation.
        Array.Sort(signPairs);

        StringBuilder signBuilder = new StringBuilder();
        foreach (string signPair in signPairs)
        {
            signBuilder.Append(signPair);
        }

        StringBuilder urlBuilder = new StringBuilder();
        urlBuilder.Append(OK_API);
        // Parameters are written in dictionary enumeration order with unescaped values, each
        // followed by '&', so sig comes last.
        foreach (KeyValuePair<string, string> pair in allArgs)
        {
            urlBuilder.AppendFormat("{0}={1}&", pair.Key, pair.Value);
        }

        string sig = CalcMD5(signBuilder.ToString() + CalcMD5(args["access_token"] + _appKey));
        urlBuilder.AppendFormat("sig={0}", sig);

        return urlBuilder.ToString();
    }

    /// <summary>
    /// Returns the MD5 of the UTF-8 bytes as 32 lowercase hex characters, the form both signatures
    /// use.
    /// </summary>
    private string CalcMD5(string input)
    {
        MD5 md5 = MD5.Create();
        byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("x2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Holds the token endpoint response. ReadFromJson and ToJsonString use the same three key
    /// constants, so the object round-trips.
    /// </summary>
    public class OKTokenResponce
    {
        public string access_token;
        public string token_type;
        public string refresh_token;

        private const string ACCESS_TOKEN_KEY = "access_token";
        private const string REFRESH_TOKEN_KEY = "refresh_token";
        private const string TOKEN_TYPE_KEY = "user_id";

        public OKTokenResponce() { }

        public void ReadFromJson(JSON jsonObject)
        {
            access_token = jsonObject.ToString(ACCESS_TOKEN_KEY);
            refresh_token = jsonObject.ToString(REFRESH_TOKEN_KEY);
            token_type = jsonObject.ToString(TOKEN_TYPE_KEY);
        }

        public string ToJsonString()
        {
            JSON json = new JSON();
            json.fields.Add(ACCESS_TOKEN_KEY, access_token);
            json.fields.Add(REFRESH_TOKEN_KEY, refresh_token);
            json.fields.Add(TOKEN_TYPE_KEY, token_type);

            return json.serialized;
        }
    }

    /// <summary>
    /// Holds the friend ids read from the "uids" array. OnGetFriendsFinished wraps bare arrays so
    /// this key is always present.
    /// </summary>
    private class OKAppFriendsList
    {
        public const string UIDS_KEY = "uids";

        public string[] uids;

        public OKAppFriendsList() { }

        public void ReadFromJson(JSON jsonObject)
        {
            uids = jsonObject.ToArray<string>(UIDS_KEY);
        }
    }

    /// <summary>
    /// The login data persisted in PlayerPrefs. ReadFromJson and ToJsonString use the same three
    /// keys, so saved data loads back unchanged.
    /// </summary>
    private class OKLoginData
    {
        private const string ACCESS_TOKEN_KEY = "access_token";
        private const string REFRESH_TOKEN_KEY = "refresh_token";
        private const string USER_ID_KEY = "user_id";

        public string access_token;
        public string refresh_token;
        public string user_id;

        public OKLoginData() { }

        public void ReadFromJson(JSON jsonObject)
        {
            access_token = jsonObject.ToString(ACCESS_TOKEN_KEY);
            refresh_token = jsonObject.ToString(REFRESH_TOKEN_KEY);
            user_id = jsonObject.ToString(USER_ID_KEY);
        }

        public string ToJsonString()
        {
            JSON json = new JSON();
            json.fields.Add(ACCESS_TOKEN_KEY, access_token);
            json.fields.Add(REFRESH_TOKEN_KEY, refresh_token);
            json.fields.Add(USER_ID_KEY, user_id);

            return json.serialized;
        }
    }

    private class OKInviteResponce
    {
        public int count;
        public OKInviteResponce() { }
    }

    /// <summary>
    /// Parses the wrapped users.getInfo array into one OKSocialProfle per element, keeping the
    /// array order.
    /// </summary>
    private class OKUserInfoRoot
    {
        public const string PROFILES_KEY = "profiles";
        public OKSocialProfle[] profiles;

        public OKUserInfoRoot() { }

        public void ReadFromJson(JSON jsonObject)
        {
            JSON[] objects = jsonObject.ToArray<JSON>(PROFILES_KEY);
            profiles = new OKSocialProfle[objects.Length];
            for (int i = 0; i < profiles.Length; i++)
            {
                profiles[i] = new OKSocialProfle();
                profiles[i].ReadFromJson(objects[i]);
            }

        }
    }

    /// <summary>
    /// Success result of RefreshToken. AccessToken carries the new token to Login.
    /// </summary>
    private class OKRefreshTokenResponse : BaseResponse
    {
        public string AccessToken;
        public OKRefreshTokenResponse()
        {
        }
    }

    #region post

    /// <summary>
    /// Serializes as {"media":[text block, app block]}, with the text block first. This JSON is
    /// both signed and sent by PostWall.
    /// </summary>
    public class MediaPostAttachment
    {
        public MediapostAttachmentApp app;
        public MediapostAttachmentText text;

        public MediaPostAttachment()
        {
            app = new MediapostAttachmentApp();
            text = new MediapostAttachmentText();
        }

        public string ToJsonString()
        {
            JSON json = new JSON();
            JSON[] array = new JSON[2];
            array[0] = text.ToJsonObject();
            array[1] = app.ToJsonObject();
            json.fields.Add("media", array);

            return json.serialized;
        }
    }

    /// <summary>
    /// App block of a media post. Its constructor creates one image and one action, and
    /// ToJsonObject writes type, text and the images array.
    /// </summary>
    public class MediapostAttachmentApp
    {
        public string type;
        public string text;
        public MediapostAttachmentImage[] images;
        public MediapostAttachmentAction[] actions;

        public MediapostAttachmentApp()
        {
            type = "app";
            text = "text";
            images = new MediapostAttachmentImage[1];
            images[0] = new MediapostAttachmentImage();

            actions = new MediapostAttachmentAction[1];
            actions[0] = new MediapostAttachmentAction();
        }

        public JSON ToJsonObject()
        {
            JSON json = new JSON();
            json.fields.Add("type", type);
            json.fields.Add("text", text);

            JSON[] imagesArray = new JSON[images.Length];
            for (int i = 0; i < imagesArray.Length; i++)
            {
                imagesArray[i] = images[i].ToJsonObject();
            }
            json.fields.Add("images", imagesArray);


            return json;
        }
    }

    public class MediapostAttachmentAction
    {
        public string text;
        public string mark;

        public MediapostAttachmentAction()
        {
        }

        public JSON ToJsonObject()
        {
            JSON json = new JSON();
            json.fields.Add("text", text);
            json.fields.Add("mark", mark);

            return json;
        }
    }

    /// <summary>
    /// One image entry, serialized with url, mark and title.
    /// </summary>
    public class MediapostAttachmentImage
    {
        public string url;
        public string mark;
        public string title;

        public MediapostAttachmentImage()
        {
        }

        public JSON ToJsonObject()
        {
            JSON json = new JSON();
            json.fields.Add("url", url);
            json.fields.Add("mark", mark);
            json.fields.Add("title", title);

            return json;
        }
    }

    /// <summary>
    /// Text block of a media post. The type is fixed to "text" by the constructor.
    /// </summary>
    public class MediapostAttachmentText
    {
        public string type;
        public string text;

        public MediapostAttachmentText()
        {
            type = "text";
        }

        public JSON ToJsonObject()
        {
            JSON json = new JSON();
            json.fields.Add("type", type);
            json.fields.Add("text", text);

            return json;
        }
    }

    /// <summary>
    /// Parsed from the JSON left after the redirect prefix is stripped. Only type is read, and
    /// "success" marks a completed post.
    /// </summary>
    public class MediapostWebViewResponse
    {
        public string type;

        public MediapostWebViewResponse() { }
        

        public void ReadFromJsonString(string json)
        {
            JSON jsonObj = new JSON(json);
            type = jsonObj.ToString("type");
        }
    }
    
    #endregion
}
