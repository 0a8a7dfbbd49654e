/*
 * Connects the game's social-network layer to VK, both through the VK SDK (VkApi) and through
 * direct HTTP calls to the VK API. Login first tries to restore a session saved in PlayerPrefs,
 * checking the saved token with users.get. If there is no saved session, it runs an SDK login,
 * pulls the access token out of the returned string, fetches the profile and saves the token with
 * the user id. Requests are built by PrepareRequest and sent either with StartWebRequest, where
 * the HTTP outcome is mapped to BaseResponse codes, or with VkApi.VkApiInstance.Call for
 * apps.sendRequest; there, VK error 17 opens a web view and, once the user confirms, the request
 * is sent again. _accessToken and _userID are set by login and read by later requests. A stored
 * SDK callback and two flags tie SDK events, app resume and a two-second timeout together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using IntegrationData.HttpUtils;

using JsonObject;

using UnityEngine;

using com.playGenesis.VkUnityPlugin;

/// <summary>
/// Адаптер для отправки запросов VK
/// </summary>
public class VKMobileAdapter : BaseSocialAdapter
{
    /// <summary>
    /// Название соцсети
    /// </summary>
    public const string VK_KEY = "VK";

    /// <summary>
    /// Формат полей запроса профиля
    /// </summary>
    private const string PROFILE_FORMAT = "first_name,last_name,photo_medium,sex,bdate,city,country";
    /// <summary>
    /// Метод для получения информации пользователя
    /// </summary>
    private const string USERS_GET = "users.get";
    /// <summary>
    /// Базовый URL для работы с VK API
    /// </summary>
    private const string VKAPI = "https://api.vk.com/method/";

    /// <summary>
    /// Базовый Url для авторизации
    /// </summary>
    private const string LOGIN_URL = "https://oauth.vk.com/authorize?";

    //app request
    private Action<BaseResponse> _requestCallback;
    /// <summary>
    /// The invite batch that AppCicleRequset walks through. Each AppRequset call replaces it, so
    /// two batches running at once would share one list.
    /// </summary>
    private InviteData _requestData;
    /// <summary>
    /// Position in _requestData.UserIds of the friend handled by the current AppCicleRequset call.
    /// It starts at -1 so that the pre-increment in the first call gives 0.
    /// </summary>
    private int _requestIndex;
    /// <summary>
    /// Set when at least one request in the batch got through. When the batch stops early, it
    /// decides between reporting CODE_SUCCESS and CODE_HTTP_ERROR.
    /// </summary>
    private bool _isAnyRequestSuccessful;

    #region Login Zone
    /// <summary>
    /// Pending SDK login continuation. It receives "access_token=&lt;token&gt;" on success, or null
    /// on access denial or when WaitCallback times out.
    /// </summary>
    private Action<string> _sdkLoginCallback;
    /// <summary>
    /// Called from the SDK LoggedOut event. Logout sets it through LogoutWithSDK.
    /// </summary>
    private Action _sdkLogoutCallback;

    /// <summary>
    /// True from LoginWithSDK until one of the SDK events (LoggedIn, LoggedOut, AccessDenied)
    /// resets it. OnApplicationPause and WaitCallback check it to see whether a login is still
    /// pending.
    /// </summary>
    private bool _isLoginWithSDKStarted;
    /// <summary>
    /// Stops OnApplicationPause from starting a second WaitCallback coroutine while one is already
    /// waiting.
    /// </summary>
    private bool _isWaitTimeOutStarted;
    #endregion

    /// <summary>
    /// получить данные авторизованного аккаунта соцсети
    /// </summary>
    /// <returns>данные аккаунта соцсети</returns>
    public override LoginResponse GetAuthData()
    {
        // The base class fills in the common auth data. Only the network type is set here.
        LoginResponse result = base.GetAuthData();
        result.Type = SocialNetworkType.VK;
        return result;
    }

    /// <summary>
    /// Войти в соцсеть. Если есть сохранённые данные авторизации, 
    /// проверяется токен и восстанавливается сессия, иначе 
    /// выполняется авторизация через SDK.
    /// </summary>
    /// <param name="callback">callback, куда будет отправлен ответ сервера</param>
    public override void Login(Action<LoginResponse> callback)
    {
        // Null when nothing is stored under VK_KEY or when the stored value decrypts to an empty
        // string.
        BaseAuthData authData = LoadAuthData();
        if (authData == null)
        {
            // With no saved session, the SDK login path is used, which ends in GetTokenCallback.
            DefaultLogin(callback);
        }
        else
        {
            // The saved token is checked with a users.get request. The reply is mapped to a
            // LoginResponse below instead of being passed on as is.
            CheckToken(authData.access_token, authData.user_id,
                (checkTokenResult) => {
                    LoginResponse response = new LoginResponse();
                    // Marks this reply as coming from a restore attempt, not a fresh login.
                    response.IsTryRefreshSession = true;
                    // Any other code, for example UNKNOWN_ERROR from OnCheckTokenFinished, leaves
                    // Code as the constructor set it and does not mark the adapter as logged in.
                    switch (checkTokenResult.Code)
                    {
                        case BaseResponse.CODE_SUCCESS:
                            response.Code = BaseResponse.CODE_SUCCESS;
                            // Adapter state comes from the saved data only when the check
                            // succeeds. On other outcomes the saved data stays in PlayerPrefs and
                            // is not loaded into fields.
                            IsLogined = true;
                            _accessToken = authData.access_token;
                            _userID = authData.user_id;
                            response.UserId = _userID;
                            response.AccessToken = _accessToken;
                            response.Type = SocialNetworkType.VK;
                            response.Text = "Restored session";
                            break;
                        case BaseResponse.CODE_TIMEOUT:
                            response.Code = BaseResponse.CODE_TIMEOUT;
                            response.Text = "Timeout";
                            break;
                        case LoginResponse.CODE_ILLEGAL_TOKEN:
                            response.Code = LoginResponse.CODE_ILLEGAL_TOKEN;
                            response.Text = "Wrong Token";
                            break;
                        case BaseResponse.CODE_HTTP_ERROR:
                            response.Code = BaseResponse.CODE_HTTP_ERROR;
                            response.Text = checkTokenResult.Text;
                            break;
                    }

                    callback(response);
                });
        }
    }

    /// <summary>
    /// Разлогинится в соцсети. Сессия пользователя в соцсети будет закрыта
    /// </summary>
    /// <param name="callback">callback, куда будет отправлен ответ сервера</param>
    public override void Logout(Action<BaseResponse> callback)
    {
        // Local state is cleared at once, so requests made during the SDK logout no longer carry
        // the old token.
        IsLogined = false;
        _accessToken = string.Empty;
        _userID = string.Empty;
        // With the saved credentials gone, the next Login goes straight to the SDK login.
        ClearLoginData();

        BaseResponse response = new BaseResponse();
        response.Code = BaseResponse.CODE_SUCCESS;
        // The response is always CODE_SUCCESS. It reaches the caller only after the delay and
        // after the SDK raises LoggedOut.
        StartCoroutine(LogoutWithSdkDelay(callback, response));
    }

    private IEnumerator LogoutWithSdkDelay(Action<BaseResponse> callback, BaseResponse response)
    {
        // Waits 0.3 seconds, then asks the SDK to log out. The caller's callback is wrapped so it
        // runs from VkApiInstance_LoggedOut.
        yield return new WaitForSeconds(0.3f);
        LogoutWithSDK(() => callback(response));
    }

    /// <summary>
    /// Опубликовать запись на стене пользователя. Запись содержит 
    /// сообщение, ссылку и фотографию, если есть.
    /// </summary>
    /// <param name="post">данные для создания поста</param>
    /// <param name="callback">callback, куда будет отправлен ответ сервера</param>
    public override void PostWall(PostWallData post, Action<BaseResponse> callback)
    {
        string message = string.Empty;
        string pictureUrl = string.Empty;
        string linkUrl = string.Empty;
        // Gets the VK-specific message, link and picture from the post data.
        post.GetData(SocialNetworkType.VK, out message, out linkUrl, out pictureUrl);
        // The link is also added to the message text after a space. With an empty link, the
        // message just ends in a space.
        message = message + " " + linkUrl;
        if (!string.IsNullOrEmpty(pictureUrl))
        {
            // A picture value containing "photo-" is used as an existing VK attachment and posted
            // directly. Any other non-empty value is treated as an image URL and uploaded first.
            if (pictureUrl.Contains("photo-"))
            {
                PerformWallPost(message, linkUrl, pictureUrl, callback);
            }
            else
            {
                // The upload goes photos.getWallUploadServer, then an external image relay, then
                // photos.saveWallPhoto. On success, uploadResult.Text holds the saved photo id
                // used as the attachment.
                UploadPhoto(pictureUrl, (uploadResult) =>
                {
                    switch (uploadResult.Code)
                    {
                        case BaseResponse.CODE_SUCCESS:
                            PerformWallPost(message, linkUrl, uploadResult.Text, callback);
                            break;
                        default:
                            // If the upload fails, its result is passed on unchanged and no wall
                            // post is made.
                            callback(uploadResult);
                            break;
                    }
                });
            }
        }
        else
        {
            // Without a picture, only the link (if any) becomes an attachment.
            PerformWallPost(message, linkUrl, string.Empty, callback);
        }
    }

    /// <summary>
    /// Отправка приглашения в игру пользователю
    /// </summary>
    /// <param name="invite">данные запроса</param>
    /// <param name="callback">callback, куда будет отправлен ответ сервера</param>
    public override void Invite(InviteData invite, Action<BaseResponse> callback)
    {
        // Returned with its default code when the invite has no user ids.
        BaseResponse response = new BaseResponse();
        string id = string.Empty;

        //если есть ид пользователя, отправляем запрос на приглашение в игру.

        if (invite.UserIds.Length > 0)
        {
            // Only the first id in UserIds gets this invite.
            id = invite.UserIds[0];
            Dictionary<string, string> args = new Dictionary<string, string>();
            args.Add("access_token", _accessToken);
            // PrepareRequest adds values without escaping, so the fixed invite text is URL-escaped
            // here.
            args.Add("text", WWW.EscapeURL("Привет, мне нужна твоя помощь в игре!"));
            args.Add("type", "invite");
            args.Add("user_id", id);
            args.Add("v", "5.37");
            HttpRequest request = new HttpRequest();
            // isAddVkApi=false leaves out the API base URL. The result looks like
            // "apps.sendRequest?access_token=…&text=…&type=invite&user_id=42&v=5.37", and that
            // string is handed to VkApi.Call.
            request.Url = PrepareRequest("apps.sendRequest", args, false);
            // The reply goes through OnInviteCallback, which may show a confirmation web view
            // before calling back.
            VkApi.VkApiInstance.Call(request.Url, (vkResponseRaw, objects) => {
                OnInviteCallback(vkResponseRaw, objects, callback);
            }, null);
        }
        else
        {
            callback(response);
        }
    }

    //Обработка ответа на запрос приглашения
    //Если получили ошибку 17 - открываем webView. Если пользователь подтвердил - повторяем запрос и отправляем коллбэк
    //Если не ошибка 17 - отправляем коллбэк
    private void OnInviteCallback(VkResponseRaw vkResponseRaw, 
        object[] objects, Action<BaseResponse> callback)
    {
        // Starts with its default code. Only the paths that reach CODE_SUCCESS below change it, so
        // a decline or an error reaches the caller with the default code.
        BaseResponse result = new BaseResponse();
        JSON vkResponseRawJson = new JSON(vkResponseRaw.text);
        // The plugin's Error parser. A null result or an empty error_code both count as "no
        // error".
        com.playGenesis.VkUnityPlugin.Error error = com.playGenesis.VkUnityPlugin.Error.Deserialize(vkResponseRaw.text);

        // VK error 17 means the action needs user confirmation. The error object carries a
        // redirect_uri page for that.
        if (error != null && error.error_code == "17")
        {
            var responceUrl = vkResponseRawJson.ToJSON("error").ToString("redirect_uri");
            // The web view ends on the blank.html redirect. The callback gets the final URL
            // string, or null if the view was closed.
            CreateWebView(responceUrl, "https://oauth.vk.com/blank.html", SocialNetworkType.VK, (s) => {
                if (s == null)
                {
                   // A null string means the web view was closed without a result, so the caller
                   // gets the default code.
                   callback(result);
                }
                else
                if (s.Contains("success=1"))
                {
                    // vkResponseRaw.request is the original call. It is sent again unchanged once
                    // the final URL contains "success=1".
                    VkApi.VkApiInstance.Call(vkResponseRaw.request, (secondResponce, secondObjects)=> {
                        var responceError = com.playGenesis.VkUnityPlugin.Error.Deserialize(secondResponce.text);
                        if (responceError != null)
                        {
                            // The retry counts as success when it has no error object, or one with
                            // an empty error_code. Any other error keeps the default code.
                            if (string.IsNullOrEmpty(responceError.error_code))
                                result.Code = BaseResponse.CODE_SUCCESS;
                        }
                        else
                        {
                            result.Code = BaseResponse.CODE_SUCCESS;
                        }
                        callback(result);
                    }, null);
                }
                else
                {
                    // Any final URL without "success=1" is treated as a decline.
                    callback(result);
                }
            });
        }
        else
        if (error == null || string.IsNullOrEmpty(error.error_code))
        {
            // No error object, or an empty error code, means the invite was sent without
            // confirmation.
            result.Code = BaseResponse.CODE_SUCCESS;
            callback(result);
        }
        else
        {
           // Any error code other than 17 ends the call with the default code.
           callback(result);
        }
    }

    /// <summary>
    /// Получить список друзей
    /// </summary>
    /// <param name="options">параметры запроса списка друзей</param>
    /// <param name="callback">callback, куда будет отправлен ответ сервера</param>
    public override void GetFriends(GetFriendsOptions options, Action<FriendsListResponse> callback)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();

        // Only the token is sent. The id list comes back first and profiles are fetched in a
        // second request.
        args.Add("access_token", _accessToken);

        string url = string.Empty;
        // InApp selects friends.getAppUsers, which lists friends who use the app; otherwise
        // friends.get lists all friends.
        if (options.InApp)
        {
            url = PrepareRequest("friends.getAppUsers", args);
        }
        else
        {
            url = PrepareRequest("friends.get", args);
        }


        // Step one of two. OnGetFriendsArrayFinished turns the id list into a users.get call for
        // profiles.
        PerformGetFriends(url, callback, options.InApp);
    }

    /// <summary>
    /// Получить информацию профиля
    /// </summary>
    /// <param name="options">параметры запроса профиля</param>
    /// <param name="callback">callback, куда будет отправлен ответ сервера</param>
    public override void GetUserProfile(GetProfileOptions options, Action<ProfileResponse> callback)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();

        // Same fields and API version as CheckToken. Without user_ids, users.get describes the
        // token's own user.
        args.Add("fields", PROFILE_FORMAT);
        args.Add("access_token", _accessToken);
        args.Add("v", "5.29");
        string url = PrepareRequest(USERS_GET, args);
        HttpRequest request = new HttpRequest();
        request.Url = url;
        // OnGetUserProfileFinished maps the HTTP outcome and the parsed profile into a
        // ProfileResponse.
        StartWebRequest(request, (httpResponse) => {
            OnGetUserProfileFinished(httpResponse, callback);
        });
    }

    /// <summary>
    /// Sends the same users.get request as GetUserProfile, but with the token given here instead of
    /// _accessToken. Login uses it to check a saved session before restoring it.
    /// </summary>
    public override void CheckToken(string token, string id, Action<BaseResponse> callback) 
    {
        Dictionary<string, string> args = new Dictionary<string, string>();

        args.Add("fields", PROFILE_FORMAT);
        args.Add("access_token", token);
        args.Add("v", "5.29");
        string url = PrepareRequest(USERS_GET, args);
        HttpRequest request = new HttpRequest();
        request.Url = url;
        StartWebRequest(request, (httpResponse) => {
            // OnCheckTokenFinished also stores the returned profile in _userProfile when the check
            // succeeds.
            OnCheckTokenFinished(httpResponse, id, callback);
        });
    }

    /// <summary>
    /// Запрос на вступление в игру всех друзей пользователя
    /// </summary>
    /// <param name="requestData">данные запроса</param>
    /// <param name="callback">callback, куда будет отправлен ответ сервера</param>
    public override void AppRequset(InviteData requestData, Action<BaseResponse> callback)
    {
        BaseResponse result = new BaseResponse();
        result.Code = BaseResponse.UNKNOWN_ERROR;
        // Batch state is reset before the first send. AppCicleRequset pre-increments the index, so
        // -1 makes the first friend index 0.
        _requestData = requestData;
        _requestIndex = -1;
        _isAnyRequestSuccessful = false;
        // Each request's reply calls AppCicleRequset again, so friends are handled one at a time,
        // never in parallel.
        AppCicleRequset(callback);
    }

    /// <summary>
    /// Sends one apps.sendRequest for the next friend, or finishes the batch. OnRequestCallback
    /// calls it again after each reply until the index passes the end of the list.
    /// </summary>
    public void AppCicleRequset(Action<BaseResponse> callback) 
    {
        // Kept in a field because OnRequestCallback is passed as a method group and has no closure
        // over the caller's callback.
        _requestCallback = callback;

        _requestIndex++;

        string id = string.Empty;
        string message, link;
        // The message is read again on every step of the batch.
        _requestData.GetData(SocialNetworkType.VK, out message, out link);

        //если есть что отправлять, и индекс не вышел за пределы массива
        if (_requestData.UserIds.Length > 0 && _requestIndex < _requestData.UserIds.Length)
        {
            // Example with three ids: calls with index 0, 1 and 2 send requests, and the fourth
            // call, with index 3, reaches the success branch below.
            id = _requestData.UserIds[_requestIndex];
        }
        else if (_requestData.UserIds.Length > 0 && _requestIndex >= _requestData.UserIds.Length)
        {
            // The loop only gets past the last id when every earlier reply led to a next step, so
            // the batch reports success.
            callback(new BaseResponse() { Code = BaseResponse.CODE_SUCCESS } );
            return;
        }
        else
        {
            // An empty id list ends the batch at once with UNKNOWN_ERROR.
            callback(new BaseResponse() { Code = BaseResponse.UNKNOWN_ERROR });
            return;
        }

        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("access_token", _accessToken);
        // The message is escaped because PrepareRequest does not escape values.
        args.Add("text", WWW.EscapeURL(message));
        args.Add("type", "request");
        args.Add("user_id", id);
        args.Add("v", "5.37");
        HttpRequest request = new HttpRequest();
        request.Url = PrepareRequest("apps.sendRequest", args, false);
        // OnRequestCallback decides whether to move on, ask for confirmation or stop.
        VkApi.VkApiInstance.Call(request.Url, OnRequestCallback, null);
    }

    //пробует отправить приглашения друзьям пользователя
    //если приходит ошибка 17, открывает webview и ждёт ответа пользователя. При подтверждении повторяет запрос и переходит к следующему другу.
    //Без ошибки сразу переходит к следующему другу. Если пользователь не подтвердил или пришла другая ошибка - возвращает коллбек
    private void OnRequestCallback(VkResponseRaw vkResponseRaw, object[] objects)
    {
        JSON vkResponseRawJson = new JSON(vkResponseRaw.text);
        var err = com.playGenesis.VkUnityPlugin.Error.Deserialize(vkResponseRaw.text);

        // Error 17 asks for user confirmation through the redirect_uri page, the same way as in
        // OnInviteCallback.
        if (err != null && err.error_code == "17")
        {
            Debug.Log("Need to approve, open redirect:");
            var responceUrl = vkResponseRawJson.ToJSON("error").ToString("redirect_uri");
            CreateWebView(responceUrl, "https://oauth.vk.com/blank.html", SocialNetworkType.VK, (s) => {
                Debug.Log("CALLBACK RESULT: " + s);
                // Both a null and an empty result count as a decline.
                if (!string.IsNullOrEmpty(s) && s.Contains("success=1"))
                {
                    Debug.Log("User approve with invite. Send!");
                    // The original request is sent again. Whatever that retry returns, the friend
                    // counts as done and the batch moves to the next id.
                    VkApi.VkApiInstance.Call(vkResponseRaw.request, (a, b) => {
                        _isAnyRequestSuccessful = true;
                        AppCicleRequset(_requestCallback);
                    }, null);
                }
                else
                {
                    // A decline stops the batch, and the remaining friends get no request. It is
                    // success if an earlier friend's request went through, otherwise
                    // CODE_HTTP_ERROR.
                    _requestCallback(!_isAnyRequestSuccessful ? new BaseResponse() { Code = BaseResponse.CODE_HTTP_ERROR } : new BaseResponse() { Code = BaseResponse.CODE_SUCCESS });
                }
            });
        }
        else
            if (err == null || string.IsNullOrEmpty(err.error_code))
            {
                // No error: this friend is done, so the next one is processed.
                _isAnyRequestSuccessful = true;
                AppCicleRequset(_requestCallback);
            }
            else if (_requestCallback != null)
            {
                // Any other error code stops the batch, with the same success-or-HTTP-error choice
                // as a declined confirmation.
                _requestCallback(!_isAnyRequestSuccessful ? new BaseResponse() { Code = BaseResponse.CODE_HTTP_ERROR } : new BaseResponse() { Code = BaseResponse.CODE_SUCCESS });
            }
    }

   /// <summary>
   /// Проверить на ошибку.
   /// </summary>
   /// <param name="responceText">responceText</param>
   /// <returns>true, если была ошибка.</returns>
    protected override bool CheckIsIllegalTokenError(string responceText)
    {
        // Only an "error" object with error_code 5, VK's failed-authorization code, counts as an
        // illegal token. Any other code, or no error object, returns false.
        JSON responseRawJson = new JSON(responceText);
        if (responseRawJson["error"] != null)
        {
            int errorCode = responseRawJson.ToJSON("error").ToInt("error_code");
            if (errorCode == 5)
            {
                return true;
            }
        }
        return false;
    }

    #region Process Requests
    //Расшифровывает данные профиля
    private void OnGetUserProfileFinished(HttpResponse httpResponse, Action<ProfileResponse> callback)
    {
        // Only the branch matching httpResponse.Type sets a code. For any other type, the response
        // goes back as constructed.
        ProfileResponse response = new ProfileResponse();
        switch (httpResponse.Type)
        {
            case HttpResponseType.Success:
                //если запрос успешный, пытаемся разобрать 
                response.Code = BaseResponse.CODE_SUCCESS;
                // The raw body is logged and then parsed into a response array of profiles.
                VKPesonResponce profileResponce = new VKPesonResponce();
                JSON json = new JSON(httpResponse.www.text);
                Debug.Log(httpResponse.www.text);
                profileResponce.ReadFromJson(json);
                // An empty response array still reports CODE_SUCCESS, but Profile stays null.
                // OnGetUserProfileTokenFinished checks for that.
                if (profileResponce.response.Length > 0)
                {
                    response.Profile = profileResponce.response[0];
                    response.Text = httpResponse.www.text;
                }
                break;
            case HttpResponseType.Error:
                response.Code = BaseResponse.CODE_HTTP_ERROR;
                response.Text = httpResponse.www.error;
                break;
            case HttpResponseType.Timeout:
                response.Code = BaseResponse.CODE_TIMEOUT;
                // A timeout carries no text.
                break;
        }
        callback(response);
    }

    //Если есть токен - доделываем авторизацию.
    private void GetTokenCallback(string webViewString, Action<LoginResponse> callback)
    {
        LoginResponse result = new LoginResponse();
        // Null or empty input comes from an SDK denial or from the WaitCallback timeout, and is
        // reported as a cancelled login.
        if (string.IsNullOrEmpty(webViewString))
        {
            result.Code = LoginResponse.CODE_CANCEL;
            result.Text = "Cancel";
            callback(result);
            return;
        }

        // Splitting on '#', '&' and '?' handles a full redirect URL with the token in its query or
        // fragment, and also the bare "access_token=abc" string from VkApiInstance_LoggedIn, which
        // yields one pair with token "abc".
        char[] delimiterChars = { '#', '&', '?' };
        char[] delimiterChars1 = { '=' };
        var values = webViewString.Split(delimiterChars);
        foreach (var pair in values)
        {
            var pairArr = pair.Split(delimiterChars1);
            // A piece must split into exactly two parts on '=', so a piece with more than one '='
            // is skipped.
            if (pairArr.Length == 2 && pairArr[0] == "access_token")
            {
                // The token and IsLogined are set before the profile request. The user id is
                // filled in only when that request returns.
                _accessToken = pairArr[1];
                IsLogined = true;
                GetUserProfile(new GetProfileOptions(), (profileResponse) =>
                {
                    OnGetUserProfileTokenFinished(profileResponse, callback);
                });
                // The first access_token pair wins, and the rest of the string is ignored.
                return;
            }
        }
        // No token in the string: the caller gets a LoginResponse with its default code.
        callback(result);
    }

    private void OnGetUserProfileTokenFinished(ProfileResponse profileResponse, Action<LoginResponse> callback)
    {
        LoginResponse result = new LoginResponse();
        switch (profileResponse.Code)
        {
            case BaseResponse.CODE_SUCCESS:
                // Profile is null when users.get returned an empty array. The login then fails
                // with CODE_HTTP_ERROR and nothing is saved.
                if (profileResponse.Profile == null)
                {
                    result.Code = BaseResponse.CODE_HTTP_ERROR;
                }
                else
                {
                    BaseAuthData data = new BaseAuthData();
                    data.access_token = _accessToken;
                    // The user id comes from the profile, not from the login string. Token and id
                    // are saved together so the next Login can restore the session.
                    data.user_id = profileResponse.Profile.Uid;
                    _userID = profileResponse.Profile.Uid;
                    // This is the only place where login data is written to PlayerPrefs.
                    SaveLoginData(data);
                    result.Code = BaseResponse.CODE_SUCCESS;
                    result.AccessToken = _accessToken;
                    result.UserId = _userID;
                    result.Type = SocialNetworkType.VK;
                    result.Text = profileResponse.Text;
                    _userProfile = profileResponse.Profile;
                    // The logged-in user's own profile is marked as a player.
                    _userProfile.IsPlayer = true;
                }
                break;
            case BaseResponse.CODE_HTTP_ERROR:
                result.Code = BaseResponse.CODE_HTTP_ERROR;
                break;
            case BaseResponse.CODE_TIMEOUT:
                result.Code = BaseResponse.CODE_TIMEOUT;
                result.Text = "Timeout";
                break;
        }

        callback(result);
    }

    private void OnCheckTokenFinished(IntegrationData.HttpUtils.HttpResponse httpResponse, string id, Action<BaseResponse> callback)
    {
        BaseResponse result = new BaseResponse();
        // Stays UNKNOWN_ERROR when httpResponse.Type matches none of the cases below.
        result.Code = BaseResponse.UNKNOWN_ERROR;
        // The illegal-token check runs first, on any response type that has a body. An auth error
        // becomes CODE_ILLEGAL_TOKEN even if the HTTP layer reported an error.
        if (httpResponse.www != null && !string.IsNullOrEmpty(httpResponse.www.text) && CheckIsIllegalTokenError(httpResponse.www.text))
        {
            result.Text = httpResponse.www.text;
            result.Code = LoginResponse.CODE_ILLEGAL_TOKEN;
        }
        else
        {
            switch (httpResponse.Type)
            {
                case IntegrationData.HttpUtils.HttpResponseType.Success:
                    try
                    {
                        VKPesonResponce response = new VKPesonResponce();
                        JSON json = new JSON(httpResponse.www.text);
                        // An error object with a positive error_code other than 5 is reported as
                        // CODE_HTTP_ERROR with the raw body.
                        if (json.ToJSON("error").ToInt("error_code") > 0)
                        {
                            result.Code = BaseResponse.CODE_HTTP_ERROR;
                            result.Text = httpResponse.www.text;
                            break;
                        }
                        response.ReadFromJson(json);
                        result.Code = BaseResponse.CODE_SUCCESS;
                        result.Text = httpResponse.www.text;
                        // An empty response array makes this indexer throw
                        // IndexOutOfRangeException. The catch below turns that into
                        // CODE_HTTP_ERROR.
                        _userProfile = response.response[0];
                        _userProfile.IsPlayer = true;
                    }
                    catch (IndexOutOfRangeException)
                    {
                        result.Code = BaseResponse.CODE_HTTP_ERROR;
                        result.Text = httpResponse.www.error;
                    }
                    break;
                case IntegrationData.HttpUtils.HttpResponseType.Timeout:
                    result.Code = BaseResponse.CODE_TIMEOUT;
                    result.Text = "Timeout";
                    break;
                case IntegrationData.HttpUtils.HttpResponseType.Error:
                    result.Code = BaseResponse.CODE_HTTP_ERROR;
                    result.Text = httpResponse.www.text;
                    break;
            }
        }

        callback(result);
    }
    #endregion

    /// <summary>
    /// Первоначальная авторизация
    /// </summary>
    private void DefaultLogin(Action<LoginResponse> callback)
    {
        // The SDK result string, or null, goes through the same token parsing as a web-view
        // redirect.
        LoginWithSDK((result) => {
            GetTokenCallback(result, callback);
        });
    }

    #region Friends
    private void PerformGetFriends(string url, Action<FriendsListResponse> callback, bool inApp)
    {
        HttpRequest request = new HttpRequest();
        request.Url = url;
        // OnGetFriendsArrayFinished handles the id list and may start a second request.
        StartWebRequest(request, (httpResponse) => {
            OnGetFriendsArrayFinished(httpResponse, callback, inApp);
        });
    }

    private void OnGetFriendsArrayFinished(HttpResponse httpResponse, Action<FriendsListResponse> callback, bool inApp)
    {
        FriendsListResponse response = new FriendsListResponse();
        switch (httpResponse.Type)
        {
            case HttpResponseType.Success:
                JSON json = new JSON(httpResponse.www.text);
                VKIdsResponce idsResponce = new VKIdsResponce();
                // Fills idsResponce.response with the friend ids from the reply.
                idsResponce.ReadFormJson(json);
                if (idsResponce.response.Length > 0)
                {
                    string ids = string.Empty;
                    // At most the first 1000 ids are used. Above 250, a random window of 250
                    // consecutive ids is picked. For example, with count 600, Random.Range(250,
                    // 601) gives an end in 250..600; end 400 selects indexes 150..399. With 250 or
                    // fewer, all ids are used.
                    int count = Mathf.Min(idsResponce.response.Length, 1000);
                    int start = 0;
                    int end = count;
                    if (count > 250)
                    {
                        end = UnityEngine.Random.Range(250, count + 1);
                        start = end - 250;
                    }
                    for (int i = start; i < end; i++)
                    {
                        // The ids are joined with a comma after each one; the trailing comma is
                        // removed below.
                        ids += idsResponce.response[i] + ",";
                    }
                    string uids = ids.Trim(',');
                    Dictionary<string, string> args = new Dictionary<string, string>();
                    args.Add("fields", PROFILE_FORMAT);
                    args.Add("v", "5.29");
                    args.Add("access_token", _accessToken);
                    // The comma-separated ids go into a single users.get request as is, without
                    // escaping.
                    args.Add("user_ids", uids);
                    HttpRequest request = new HttpRequest();
                    request.Url = PrepareRequest(USERS_GET, args);

                    // OnGetFriendsProfilesFinished builds the final list and calls the caller's
                    // callback.
                    StartWebRequest(request, (httpResponseProfiles) => {
                        OnGetFriendsProfilesFinished(httpResponseProfiles, callback, inApp);
                    });

                }
                else
                {
                    // An empty id list gives a successful, empty friend list without a second
                    // request.
                    response.Code = BaseResponse.CODE_SUCCESS;
                    response.Text = "no friends";
                    VKPesonResponce profileResponce = new VKPesonResponce();
                    profileResponce.ReadFromJson(json);
                    List<SocialProfile> friends = new List<SocialProfile>();
                    response.FriendsList = friends;
                    callback(response);
                }
                break;
            case HttpResponseType.Timeout:
                response.Code = BaseResponse.CODE_TIMEOUT;
                response.Text = "Timeout";
                // The callback is called inside each branch because the success branch above calls
                // back only later, from the profile request.
                callback(response);
                break;
            case HttpResponseType.Error:
                response.Code = BaseResponse.CODE_HTTP_ERROR;
                response.Text = httpResponse.www.text;
                callback(response);
                break;
        }

    }

    private void OnGetFriendsProfilesFinished(HttpResponse httpResponse, Action<FriendsListResponse> callback, bool inApp)
    {
        FriendsListResponse response = new FriendsListResponse();
        switch (httpResponse.Type)
        {
            case HttpResponseType.Success:
                // Every profile returned by users.get is copied into the list in response order.
                response.Code = BaseResponse.CODE_SUCCESS;
                response.Text = httpResponse.www.text;
                VKPesonResponce profileResponce = new VKPesonResponce();
                JSON json = new JSON(httpResponse.www.text);
                profileResponce.ReadFromJson(json);
                List<SocialProfile> friends = new List<SocialProfile>();
                for (int i = 0; i < profileResponce.response.Length; i++)
                {
                    friends.Add(profileResponce.response[i]);
                }

                response.FriendsList = friends;
                break;
            case HttpResponseType.Error:
                response.Code = BaseResponse.CODE_HTTP_ERROR;
                response.Text = httpResponse.www.text;
                // The analytics event is sent only when this second request fails, not when the id
                // list request fails.
                SendGetFriendsFailEvent(inApp, response.Text);
                break;
            case HttpResponseType.Timeout:
                response.Code = BaseResponse.CODE_TIMEOUT;
                response.Text = "Timeout";
                SendGetFriendsFailEvent(inApp, response.Text);
                break;
        }
        callback(response);
    }

    private void SendGetFriendsFailEvent(bool isApp, string errorText)
    {
        AnalyticsEvent newEvent = new AnalyticsEvent();
        // Fixed event fields. Only the label (app friends or all friends) and the error text
        // change.
        newEvent.event_id = "10.75";
        newEvent.event_name = "get friends fail";
        newEvent.event_category = "system";
        newEvent.event_label = isApp ? "friends in app" : "all friends";
        newEvent.text3 = errorText;
        newEvent.screen = "vk";
        // Sent through the analytics sender of the AppController singleton.
        AppController.GetInstance().AnalyticsSender.SendEvent(newEvent);
    }
    #endregion

    #region Wall
    private void PerformWallPost(string message, string linkUrl, string pictureID, Action<BaseResponse> callback)
    {
        // The token and message go in a form body, not the query, so PrepareRequest is called
        // without arguments.
        WWWForm form = new WWWForm();
        form.AddField("access_token", _accessToken);
        form.AddField("message", message);
        string attachments = string.Empty;
        if (!string.IsNullOrEmpty(pictureID))
        {
            // Attachments are the picture id, then the link, comma-joined. A picture P and link L
            // give "P,L", and the trailing comma is trimmed below.
            attachments += pictureID + ",";
        }
        if (!string.IsNullOrEmpty(linkUrl))
        {
            attachments += linkUrl + ",";
        }
        if (!string.IsNullOrEmpty(attachments))
        {
            form.AddField("attachments", attachments.Trim(','));
        }

        // With no arguments, the URL is the API base plus "wall.post?" with nothing after it.
        string url = PrepareRequest("wall.post");
        HttpRequest request = new HttpRequest();
        request.Url = url;
        request.Form = form;
        StartWebRequest(request, (httpResponse) => {
            OnPerformWallPostFinished(httpResponse, callback);
        });
    }

    private void OnPerformWallPostFinished(HttpResponse httpResponse, Action<BaseResponse> callback)
    {
        // The base helper maps the HTTP outcome to a BaseResponse.
        BaseResponse result = GetBaseResponeFromHttp(httpResponse);
        callback(result);
    }
    #endregion

    #region UploadPhoto
    private void UploadPhoto(string pictureUrl, Action<BaseResponse> callback)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("access_token", _accessToken);

        HttpRequest request = new HttpRequest();
        // photos.getWallUploadServer returns the upload_url that the picture must be sent to.
        request.Url = PrepareRequest("photos.getWallUploadServer", args);
        StartWebRequest(request, (httpResponseUploadServer) => {
            OnGetUploadServerFinised(httpResponseUploadServer, pictureUrl, callback);
        });
    }

    private void OnGetUploadServerFinised(HttpResponse httpResponse, string pictureUrl, Action<BaseResponse> callback)
    {
        BaseResponse result = new BaseResponse();
        switch (httpResponse.Type)
        {
            case HttpResponseType.Success:
                VKUploadServerRoot root = new VKUploadServerRoot();
                root.ReadFromJson(new JSON(httpResponse.www.text));

                // An external relay is called with src set to the picture URL and dst set to VK's
                // upload_url, both escaped. Its JSON reply is then read as VK's upload result.
                StringBuilder sbCut = new StringBuilder("http://wordgame.example/PostImage.ashx?src=");
                sbCut.Append(WWW.EscapeURL(pictureUrl));
                sbCut.Append("&dst=");
                sbCut.Append(WWW.EscapeURL(root.response.upload_url));

                HttpRequest requestCut = new HttpRequest();
                requestCut.Url = sbCut.ToString();
                StartWebRequest(requestCut, (httpResponseCut) => {
                    OnCutImageFinised(httpResponseCut, callback);
                });
                break;
            case HttpResponseType.Timeout:
                result.Code = BaseResponse.CODE_TIMEOUT;
                callback(result);
                break;
            case HttpResponseType.Error:
                result.Code = BaseResponse.CODE_HTTP_ERROR;
                result.Text = httpResponse.www.error;
                callback(result);
                break;
            // Any other response type is passed on with the default code.
            default:
                callback(result);
                break;
        }
    }

    private void OnCutImageFinised(HttpResponse httpResponse, Action<BaseResponse> callback)
    {
        BaseResponse result = new BaseResponse();
        switch (httpResponse.Type)
        {
            case HttpResponseType.Success:
                UploadResult uploadResult = new UploadResult();
                // The server, photo and hash from the upload reply are required by
                // photos.saveWallPhoto.
                uploadResult.ReadFromJson(new JSON(httpResponse.www.text));

                Dictionary<string, string> args = new Dictionary<string, string>();
                args.Add("server", uploadResult.server.ToString());
                args.Add("photo", uploadResult.photo.ToString());
                args.Add("hash", uploadResult.hash.ToString());
                args.Add("access_token", _accessToken);

                string url = PrepareRequest("photos.saveWallPhoto", args);
                // PrepareRequest adds these values raw, so the whole URL is escaped here before
                // sending.
                url = Uri.EscapeUriString(url);
                HttpRequest httpRequestUpload = new HttpRequest();
                httpRequestUpload.Url = url;
                StartWebRequest(httpRequestUpload, (httpResponseUpload) => {
                    OnUploadFinished(httpResponseUpload, callback);
                });
                // Returns without calling back: OnUploadFinished calls the callback when the save
                // request completes.
                return;
            case HttpResponseType.Timeout:
                result.Code = BaseResponse.CODE_TIMEOUT;
                result.Text = "Timeout";
                break;
            case HttpResponseType.Error:
                result.Code = BaseResponse.CODE_HTTP_ERROR;
                result.Text = httpResponse.www.error;
                break;
        }

        callback(result);
    }

    private void OnUploadFinished(HttpResponse httpResponse, Action<BaseResponse> callback)
    {
        BaseResponse result = new BaseResponse();
        switch (httpResponse.Type)
        {
            case HttpResponseType.Success:
                result.Code = BaseResponse.CODE_SUCCESS;
                VKPhotoRoot root = new VKPhotoRoot();
                root.ReadFromJson(new JSON(httpResponse.www.text));
                // The id of the first saved photo becomes Text, and PostWall passes it to
                // PerformWallPost as the picture attachment.
                result.Text = root.response[0].id;
                break;
            case HttpResponseType.Timeout:
                result.Code = BaseResponse.CODE_TIMEOUT;
                result.Text = "Timeout";
                break;
            case HttpResponseType.Error:
                result.Code = BaseResponse.CODE_HTTP_ERROR;
                result.Text = httpResponse.www.error;
                break;
        }
        callback(result);
    }
    #endregion

    /// <summary>
    /// Builds "[API base]method?key=value&amp;key=value" in the dictionary's enumeration order.
    /// Values are added as given, so callers escape them. For example, ("groups.join", {group_id:
    /// 1, access_token: T}) gives the base plus "groups.join?group_id=1&amp;access_token=T".
    /// </summary>
    private string PrepareRequest(string methodName, Dictionary<string, string> args = null, bool isAddVkApi = true)
    {
        StringBuilder sb = new StringBuilder();
        if (isAddVkApi)
        {
            sb.Append(VKAPI);
        }

        sb.AppendFormat("{0}?", methodName);
        if (args != null)
        {
            foreach (KeyValuePair<string, string> pair in args)
            {
                sb.AppendFormat("{0}={1}&", pair.Key, pair.Value);
            }
        }

        // Removes the final '&'. With no arguments, the string ends in "?".
        return sb.ToString().Trim('&');
    }

    #region Other
    public override void PerformIsMember(string groupId, Action<HttpResponse> callback)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();
        // Sent without an access token, using the user id stored at login or restore.
        args.Add("user_id", _userID);
        args.Add("group_id", groupId);
        args.Add("extended", "0");
        HttpRequest request = new HttpRequest();
        string url = PrepareRequest("groups.isMember", args);
        request.Url = url;
        // The raw HTTP response goes to the caller without parsing.
        StartWebRequest(request, callback);
    }

    public override void PerformJoinGroup(string groupId, Action<HttpResponse> callback)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("group_id", groupId);
        args.Add("access_token", _accessToken);

        HttpRequest request = new HttpRequest();
        string url = PrepareRequest("groups.join", args);
        request.Url = url;
        StartWebRequest(request, callback);
    }

    #endregion

    #region Local Data
    private void SaveLoginData(BaseAuthData data)
    {
        // The auth data is serialized to JSON and encrypted before being stored under VK_KEY.
        string jsonString = data.GetJson().serialized;
        PlayerPrefs.SetString(VK_KEY, Encrypt(jsonString));
    }

    public override void ClearLoginData()
    {
        if (PlayerPrefs.HasKey(VK_KEY))
        {
            PlayerPrefs.DeleteKey(VK_KEY);
        }
    }

    private BaseAuthData LoadAuthData()
    {
        if (PlayerPrefs.HasKey(VK_KEY))
        {
            // A value that decrypts to an empty string counts as no saved session, so Login falls
            // back to the SDK login.
            string json = Decrypt(PlayerPrefs.GetString(VK_KEY));
            if (!string.IsNullOrEmpty(json))
            {
                JSON jsonObject = new JSON(json);
                BaseAuthData result = new BaseAuthData();
                result.ReadFromJson(jsonObject);
                return result;
            }
            return null;
        }
        return null;
    }
    #endregion

    #region Wait Login Callback
    /// <summary>
    /// Started from OnApplicationPause when the game resumes while an SDK login is still pending.
    /// It ends that login as cancelled if the SDK stays silent for two seconds.
    /// </summary>
    private IEnumerator WaitCallback()
    {
        _isWaitTimeOutStarted = true;

        yield return new WaitForSeconds(2);

        if (_isLoginWithSDKStarted) //если авторизация еще идет, когда закончилось время ожидания, вызываем callback с null. 
        //Если callback вызвался раньше, флаг _isLoginWithSDKStarted уже сброшен.
        {
            if (_sdkLoginCallback != null)
            {
                // A null result makes GetTokenCallback report CODE_CANCEL.
                _sdkLoginCallback(null);
                // Cleared so a LoggedIn or AccessDenied event arriving later does not continue the
                // same login a second time.
                _sdkLoginCallback = null;
            }

            // Reset only in this branch. When the login ended first, the SDK event handler has
            // already reset both flags.
            _isWaitTimeOutStarted = false;
        }
    }
    #endregion

    #region VkApi SDK
    private void LoginWithSDK(Action<string> callback)
    {
        _isLoginWithSDKStarted = true;
        _sdkLoginCallback = callback;
        // The result arrives through the LoggedIn or AccessDenied event subscribed in OnEnable,
        // not through a return value.
        VkApi.VkApiInstance.Login();
    }

    private void LogoutWithSDK(Action callback)
    {
        _sdkLogoutCallback = callback;
        // VkApiInstance_LoggedOut calls the stored callback when the SDK reports the logout.
        VkApi.VkApiInstance.Logout();
    }

    private void OnEnable()
    {
        // Handlers are attached only while the component is enabled. SDK events raised while it is
        // disabled do not reach this adapter.
        VkApi.VkApiInstance.LoggedIn += VkApiInstance_LoggedIn;
        VkApi.VkApiInstance.LoggedOut += VkApiInstance_LoggedOut;
        VkApi.VkApiInstance.AccessDenied += VkApiInstance_AccessDenied;
    }

    private void OnDisable()
    {
        VkApi.VkApiInstance.LoggedIn -= VkApiInstance_LoggedIn;
        VkApi.VkApiInstance.LoggedOut -= VkApiInstance_LoggedOut;
        VkApi.VkApiInstance.AccessDenied -= VkApiInstance_AccessDenied;
    }

    private void VkApiInstance_LoggedOut()
    {
        if (_sdkLogoutCallback != null)
        {
            // Called on every LoggedOut event, because the field is not reset after use.
            _sdkLogoutCallback();
        }

        // A logout also ends any pending login wait.
        _isLoginWithSDKStarted = false;
        _isWaitTimeOutStarted = false;
        Debug.Log(_isLoginWithSDKStarted);
    }

    private void VkApiInstance_LoggedIn()
    {
        if (_sdkLoginCallback != null)
        {
            // The token is wrapped as "access_token=<token>" so that GetTokenCallback can parse it
            // the same way as a redirect string.
            _sdkLoginCallback(string.Format("access_token={0}", VkApi.currentToken.access_token));
        }

        _isLoginWithSDKStarted = false;
        _isWaitTimeOutStarted = false;
        Debug.Log(_isLoginWithSDKStarted);
    }

    private void VkApiInstance_AccessDenied(object sender, ErrorInfo e)
    {
        if (_sdkLoginCallback != null)
        {
            // Null reports the login as cancelled through GetTokenCallback.
            _sdkLoginCallback(null);
        }

        _isLoginWithSDKStarted = false;
        _isWaitTimeOutStarted = false;
        Debug.Log(_isLoginWithSDKStarted);
        Logout((response) => { }); // Делаем закрытие сессии на случай, если не закрылась по таймауту

    }
    #endregion

    private void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            // Runs when the game resumes (paused is false) while an SDK login has not yet reported
            // back.
            if (_isLoginWithSDKStarted)
            {
                //если вернулись в игру, а авторизация ещё идёт, запускаем ожидание callback sdk
                if (!_isWaitTimeOutStarted)
                {
                    Debug.Log("Wait timeout started");
                    // The two-second wait is started only once, because WaitCallback sets
                    // _isWaitTimeOutStarted as soon as it begins.
                    StartCoroutine(WaitCallback());
                }
                
            }
        }
    }

}
