/*
 * Drives social-network login, friend lists and server progress sync for a Unity game, and wraps
 * wall posts, invites, app requests and a friend picker behind a login check. A login runs as a
 * chain of callbacks: the SDK login, then a coroutine that fetches in-app friends, then invitable
 * friends, then stores the profile and friend lists, and finally a server sync through httpWorker.
 * Each step writes its stage into the shared LoginResponse and sends failures to OnQueryFailed.
 * The friend lists, cached scores, saved SocialData and the sync flag are shared between these
 * paths and are only set up by Init, which must run first. Results reach callers through the
 * passed callbacks and through the public events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ServerDataModel;
using UnityEngine;

public class SocialWorker : MonoBehaviour
{
    /// <summary>
    /// Code put into responses when the device has no network; StartSyncroinzation also uses it for
    /// its not-logged-in and already-running failures.
    /// </summary>
    public const int CODE_NO_INTERNET = -99;
    /// <summary>
    /// Code that OperationLoginFinished reports when the login window returns
    /// LoginResponse.CODE_CANCEL.
    /// </summary>
    public const int CODE_USER_CANCEL = -101;

    /// <summary>
    /// Raised by OnGetFriendsScoreFinished for every score request that reaches it, including
    /// failed ones, which carry an unfilled FriendsLevelScore.
    /// </summary>
    public event Action<FriendsLevelScore> OnFriendScoreRecieved;
    public event Action<bool, PostWallData> OnPostFinished;
    public event Action<bool> OnSyncFinished;
    public event Action<bool, InviteData> OnFriendsRequestFinished;
    public event Action<bool, InviteData> OnInviteFinished;
    /// <summary>
    /// Raised when the login chain has stored the profile and before the server sync runs, and
    /// again from OnQueryFailed with the failing response.
    /// </summary>
    public event Action<LoginResponse> OnLoginFinishedEvent;
    public event Action<LoginResponse> AuthWindowFinishedEvent;
    public event Action<FriendWindowData, bool> FriendWindowFinished;

    /// <summary>
    /// Public and not assigned anywhere in this class.
    /// </summary>
    public SocialNetworkType LastNetwork;
    /// <summary>
    /// Saved login: user id, current network (None after Logout), previous network and token;
    /// loaded in Init and rewritten on login and logout.
    /// </summary>
    private SocialData _socialData;
    private List<SocialProfile> _appFriends;
    private List<FriendProgress> _friendsProgress;
    private List<SocialProfile> _invitableFriends;
    /// <summary>
    /// Cached friend scores indexed [season, level]; writes and reads are bounds-checked against
    /// the array's dimensions.
    /// </summary>
    private FriendsLevelScore[,] _friendsScores;
    private SocialProfile _userProfile;
    private SyncHelper _syncHelper;
    /// <summary>
    /// Set when StartSyncroinzation begins a sync and cleared in SyncroinizationFinishedCallback;
    /// while set, a second sync is refused and GetFriendsScore does nothing.
    /// </summary>
    private bool _isSyncronizationStarted;
    private SocialDataSaver _socialDataSaver;

    public HttpWorker httpWorker;

    public void Init()
    {
        Integration.Init();
        httpWorker.Init();

        _socialData = PlayerPrefsSaver.ReadSocialData();
        _appFriends = new List<SocialProfile>();
        _friendsProgress = new List<FriendProgress>();
        _invitableFriends = new List<SocialProfile>();
        WebViewObject.ExitButtonLabel = LangManager.GetText(LangElement.ButtonLabelClose);

        _syncHelper = new SyncHelper();
        _socialDataSaver = new SocialDataSaver();
        _socialDataSaver.ReadData(_socialData.Type);
        // The out parameters replace the three lists with the saver's cached copies.
        _socialDataSaver.GetSocialData(out _friendsProgress, out _appFriends, out _invitableFriends);
        _friendsScores = _socialDataSaver.GetFriendsScore();
        _userProfile = _socialDataSaver.GetUserProfile();
    }

    public int GetAppFriendsCount()
    {
        return _appFriends.Count;
    }

    public int GetInvitableFriendsCount()
    {
        return _invitableFriends.Count;
    }

    public int GetTotalFriendsCount()
    {
        return GetAppFriendsCount() + GetInvitableFriendsCount();
    }

    #region Analytics

    #region Events

    /// <summary>
    /// Analytics for opening the auth form; a None network is skipped and any other value gets its
    /// short label ("fb", "ok", "vk").
    /// </summary>
    private void SendStartLoginEvent(SocialNetworkType type)
    {
        if (type == SocialNetworkType.None)
            return;

        var e = new AnalyticsEvent();
        e.event_name = "auth-openform";
        e.event_category = "system";

        e.screen = AuthWindowAnalyticsController.GetSourceSceen();
        e.text3 = AuthWindowAnalyticsController.GetSourceText3();
        e.event_id = "10.19";

        switch (type)
        {
            case SocialNetworkType.Facebook:
                e.event_label = "fb";
                break;
            case SocialNetworkType.OK:
                e.event_label = "ok";
                break;
            case SocialNetworkType.VK:
                e.event_label = "vk";
                break;
        }

        AppController.GetInstance().AnalyticsSender.SendEvent(e);
    }

    /// <summary>
    /// Sends the failure analytics event, with text1 naming the stage that failed and value2
    /// holding the response code.
    /// </summary>
    private void SendLoginFailEvent(string text, int code, OnQueryFailedCallReason callReason)
    {
        var e = new AnalyticsEvent();
        e.event_name = "auth-fail";
        e.event_category = "system";
        e.event_label = text;

        e.screen = AuthWindowAnalyticsController.GetSourceSceen();
        e.text3 = AuthWindowAnalyticsController.GetSourceText3();
        e.event_id = "10.20";

        e.value2 = code;

        switch (callReason)
        {
            case OnQueryFailedCallReason.SocialLoginFail:
                e.text1 = "SocialLoginFail";
                break;
            case OnQueryFailedCallReason.GetAppFriends:
                e.text1 = "GetAppFriends";
                break;
            case OnQueryFailedCallReason.GetInvFriends:
                e.text1 = "GetInvFriends";
                break;
            case OnQueryFailedCallReason.RefreshData:
                e.text1 = "RefreshData";
                break;
            case OnQueryFailedCallReason.NoInternet:
                e.text1 = "NoInternet";
                break;
            case OnQueryFailedCallReason.SyncAlreadyStarted:
                e.text1 = "SyncAlreadyStarted";
                break;
        }

        AppController.GetInstance().AnalyticsSender.SendEvent(e);
    }

    /// <summary>
    /// Reports a finished login stage with the current friend counts; when server is true it also
    /// switches the analytics social prefix to the current network.
    /// </summary>
    private void SendLoginStateFinished(string state, bool server, string eventId)
    {
        var e = new AnalyticsEvent();
        e.event_name = state;
        e.event_category = "system";
        e.event_id = eventId;

        e.event_label = GetCurrentSocialPrefix();
        e.screen = AuthWindowAnalyticsController.GetSourceSceen();
        e.text3 = AuthWindowAnalyticsController.GetSourceText3();

        e.user_friends_app = _appFriends.Count;
        e.user_friends_invitable = _invitableFriends.Count;
        e.user_friends_total = _appFriends.Count + _invitableFriends.Count;

        // The uid is attached only when a profile with a non-empty id is loaded.
        if (_userProfile != null && !string.IsNullOrEmpty(_userProfile.Uid))
        {
            e.uid = _userProfile.Uid;
        }

        if (server)
        {
            AppController.GetInstance().AnalyticsSender.ChangeSocialPrefix(GetCurrentSocialPrefix());
        }

        AppController.GetInstance().AnalyticsSender.SendEvent(e);
    }

    #endregion

    private void CleanAnalyticsAfterLogout()
    {
        AppController.GetInstance().AnalyticsSender.ChangeSocialPrefix(string.Empty);
    }

    #endregion

    #region Login

    /// <summary>
    /// Starts an SDK login for the given network. The callback gets the final LoginResponse only
    /// after the whole friends-and-sync chain ends or fails.
    /// </summary>
    public void Login(SocialNetworkType type, Action<LoginResponse> callback)
    {
        WebViewObject.ExitButtonLabel = LangManager.GetText(LangElement.ButtonLabelClose);
        if (IsInternet())
        {
            // The open-form event is sent only when no earlier login is saved (saved type is
            // None).
            if (!WasLoginedBefore())
            {
                SendStartLoginEvent(type);
            }
            var callbackMethod = new Action<LoginResponse>((LoginResponse response) =>
            {
                OnLoginFinished(response, callback, false);
            });

            LoginOptions options = new LoginOptions();
            options.SocialNetwork = type;

            Integration.Login(options, callbackMethod);
        }
        else
        {
            LoginResponse response = new LoginResponse();
            response.Text = "No internet";
            response.Code = CODE_NO_INTERNET;
            OnQueryFailed(callback, response, false, OnQueryFailedCallReason.NoInternet);
        }
    }

    /// <summary>
    /// Re-syncs with the server using the saved credentials instead of a new SDK login. No friends
    /// are fetched, so RefreshData sends the cached app friends. The result arrives through
    /// OnSyncFinished.
    /// </summary>
    public void StartSyncroinzation()
    {
        WebViewObject.ExitButtonLabel = LangManager.GetText(LangElement.ButtonLabelClose);

        // No saved user id or no current network: OnSyncFinished(false) is raised through
        // SyncroinizationFinishedCallback.
        if (string.IsNullOrEmpty(_socialData.UserId) || _socialData.Type == SocialNetworkType.None)
        {
            LoginResponse response = new LoginResponse();
            response.Text = "user not logined";
            response.Code = CODE_NO_INTERNET;
            OnQueryFailed(SyncroinizationFinishedCallback, response, true, OnQueryFailedCallReason.SocialLoginFail);
        }
        else if (IsInternet())
        {
            if (!_isSyncronizationStarted)
            {
                _isSyncronizationStarted = true;
                LoginResponse loginResponse = new LoginResponse();
                loginResponse.UserId = _socialData.UserId;
                loginResponse.Type = _socialData.Type;
                loginResponse.AccessToken = _socialData.AccessToken;
                loginResponse.Code = BaseResponse.CODE_SUCCESS;
                // The chain starts at the RefreshData stage because the login and friend steps are
                // skipped.
                loginResponse.currentStep = LoginResponseStep.RefreshData;

                RefreshData(loginResponse,
                    (bool dataRefreshed) =>
                    {
                        // The callback passed on is a no-op; OnRefreshDataFinihed ends by calling
                        // SyncroinizationFinishedCallback, which clears the flag and raises
                        // OnSyncFinished.
                        OnRefreshDataFinihed(dataRefreshed, loginResponse, (LoginResponse x) => { }, true);
                    });
            }
            else
            {
                LoginResponse response = new LoginResponse();
                response.Text = "syncronization already started";
                response.Code = CODE_NO_INTERNET;
                // A second request while a sync runs goes to the empty callback, so the flag stays
                // set and OnSyncFinished is not raised for it.
                OnQueryFailed(EmptyLoginCallback, response, true,
                    OnQueryFailedCallReason.SyncAlreadyStarted);
            }
        }
        else
        {
            LoginResponse response = new LoginResponse();
            response.Text = "No internet";
            response.Code = CODE_NO_INTERNET;
            OnQueryFailed(SyncroinizationFinishedCallback, response, true, OnQueryFailedCallReason.NoInternet);
        }
    }

    /// <summary>
    /// Clears the sync guard and reports success only when the response code is CODE_SUCCESS.
    /// </summary>
    private void SyncroinizationFinishedCallback(BaseResponse response)
    {
        _isSyncronizationStarted = false;
        if (OnSyncFinished != null)
        {
            OnSyncFinished(response.Code == BaseResponse.CODE_SUCCESS);
        }
    }

    private void EmptyLoginCallback(LoginResponse response)
    {
    }

    /// <summary>
    /// Marks the Login stage and moves the rest of the chain into a coroutine.
    /// </summary>
    private void OnLoginFinished(LoginResponse loginResponse, Action<LoginResponse> callback, bool sync)
    {
        loginResponse.currentStep = LoginResponseStep.Login;
        StartCoroutine(LoginIenumerator(loginResponse, callback, sync));
    }

    private IEnumerator LoginIenumerator(LoginResponse loginResponse, Action<LoginResponse> callback, bool sync)
    {
        // Unloads unused assets and waits one more frame before the friend requests start.
        yield return Resources.UnloadUnusedAssets();
        yield return null;

        if (IsInternet())
        {
            SendAuthDebugEvent("OnLoginFinished", loginResponse.UserId,
                "Social login " + (loginResponse.Code == BaseResponse.CODE_SUCCESS ? "success. Get friends" : "failed"));
            // On success the chain continues with in-app friends (InApp = true); any other code
            // fails at the SocialLoginFail stage.
            if (loginResponse.Code == BaseResponse.CODE_SUCCESS)
            {
                GetFriendsOptions optons = new GetFriendsOptions();
                optons.InApp = true;

                GetFriends(optons,
                    (FriendsListResponse inAppFriends) =>
                    {
                        OnGetAppFriendsFinished(inAppFriends, callback, loginResponse, sync);
                    });
            }
            else
            {
                OnQueryFailed(callback, loginResponse, sync, OnQueryFailedCallReason.SocialLoginFail);
            }
        }
        else
        {
            loginResponse.Code = CODE_NO_INTERNET;
            OnQueryFailed(callback, loginResponse, sync, OnQueryFailedCallReason.NoInternet);
        }
    }

    /// <summary>
    /// Second stage: stores the in-app friends, then requests the invitable ones.
    /// </summary>
    private void OnGetAppFriendsFinished(FriendsListResponse friendsListResponse, Action<LoginResponse> callback,
        LoginResponse loginResponse, bool sync)
    {
        loginResponse.currentStep = LoginResponseStep.GetInAppFriends;
        if (IsInternet())
        {
            if (friendsListResponse.Code == BaseResponse.CODE_SUCCESS)
            {
                if (!sync)
                {
                    SendLoginStateFinished("get-friends-in-app", false, "10.21");
                }

                // Facebook results replace the list. For other networks each new Uid is appended
                // to the list already held, so cached entries remain. Example: cached {a, b} and
                // received {b, c} give {a, b, c}.
                if (loginResponse.Type == SocialNetworkType.Facebook)
                {
                    _appFriends = friendsListResponse.FriendsList;
                }
                else
                {
                    foreach (var friend in friendsListResponse.FriendsList)
                    {
                        bool isContain = false;
                        foreach (var _friend in _appFriends)
                        {
                            if (friend.Uid == _friend.Uid)
                            {
                                isContain = true;
                                break;
                            }
                        }
                        if (!isContain)
                        {
                            _appFriends.Add(friend);
                        }
                    }
                }

                GetFriendsOptions options = new GetFriendsOptions();
                options.InApp = false;

                SendAuthDebugEvent("OnGetAppFriendsFinished", loginResponse.UserId, "Start get invitable friends");
                GetFriends(options,
                    (FriendsListResponse invFriends) =>
                    {
                        OnGetInvFriendsFinished(invFriends, callback, loginResponse, sync);
                    });
            }
            else
            {
                // The friends response code is copied onto the login response so the failure
                // reports it.
                loginResponse.Code = friendsListResponse.Code;
                OnQueryFailed(callback, loginResponse, sync, OnQueryFailedCallReason.GetAppFriends);
            }
        }
        else
        {
            loginResponse.Code = CODE_NO_INTERNET;
            OnQueryFailed(callback, loginResponse, sync, OnQueryFailedCallReason.NoInternet);
        }
    }

    /// <summary>
    /// Third stage: filters and stores invitable friends, saves the login and starts the server
    /// sync.
    /// </summary>
    private void OnGetInvFriendsFinished(FriendsListResponse invFriends, Action<LoginResponse> callback,
        LoginResponse loginResponse, bool sync)
    {
        loginResponse.currentStep = LoginResponseStep.GetInvitableFriends;
        if (IsInternet())
        {
            if (invFriends.Code == BaseResponse.CODE_SUCCESS)
            {
                if (!sync)
                {
                    SendLoginStateFinished("get-all-friends", false, "10.22");
                }

                //one fb cant send invites to app friends, so we must delete them
                foreach (var _friend in _appFriends)
                {
                    for (int i = 0; i < invFriends.FriendsList.Count; i++)
                    {
                        if (_friend.Uid == invFriends.FriendsList[i].Uid)
                        {
                            invFriends.FriendsList.Remove(invFriends.FriendsList[i]);
                        }
                    }
                }

                // Same replace-versus-merge rule as for app friends, keyed on Uid.
                if (loginResponse.Type == SocialNetworkType.Facebook)
                {
                    _invitableFriends = invFriends.FriendsList;
                }
                else
                {
                    foreach (var friend in invFriends.FriendsList)
                    {
                        bool isContain = false;
                        foreach (var _friend in _invitableFriends)
                        {
                            if (_friend.Uid == friend.Uid)
                            {
                                isContain = true;
                                break;
                            }
                        }
                        if (!isContain)
                        {
                            _invitableFriends.Add(friend);
                        }
                    }
                }

                // The profile and the friend lists are saved before the server sync, so they
                // persist even if the sync then fails.
                RefreshSocialData(loginResponse, sync);

                SendAuthDebugEvent("OnGetInvFriendsFinished", loginResponse.UserId,
                    "All friends ok. Refresh data");
                RefreshData(loginResponse,
                    (bool dataRefreshed) => { OnRefreshDataFinihed(dataRefreshed, loginResponse, callback, sync); });
            }
            else
            {
                loginResponse.Code = invFriends.Code;
                OnQueryFailed(callback, loginResponse, sync, OnQueryFailedCallReason.GetInvFriends);
            }
        }
        else
        {
            loginResponse.Code = CODE_NO_INTERNET;
            OnQueryFailed(callback, loginResponse, sync, OnQueryFailedCallReason.NoInternet);
        }
    }

    /// <summary>
    /// Takes the profile from the SDK, marks a first-ever login, writes the new SocialData and
    /// friend lists to storage, and raises OnLoginFinishedEvent.
    /// </summary>
    private void RefreshSocialData(LoginResponse loginResponse, bool sync)
    {
        _userProfile = Integration.GetUserProfile();
        // Checked while _socialData still holds the previous login, so it is true only when no
        // user id was ever saved.
        if (NeverLoginedBefore())
        {
            UserDataHolder.OnSucessLoginedFirstTime();
            loginResponse.IsFirstAuth = true;
        }
        if (!sync)
        {
            SendLoginStateFinished("get-user-data", true, "10.23");
        }
        // PrevType is set to the same network as Type; Logout later clears Type but leaves UserId
        // and PrevType for DetectUserChangeType.
        _socialData = new SocialData();
        _socialData.UserId = loginResponse.UserId;
        _socialData.Type = loginResponse.Type;
        _socialData.PrevType = loginResponse.Type;
        _socialData.AccessToken = loginResponse.AccessToken;
        _socialDataSaver.SaveUserProfile(_userProfile);
        _socialDataSaver.SaveSocialData(_friendsProgress, _appFriends, _invitableFriends);

        // Reports the three-friends milestone each time a login finishes with at least three app
        // friends.
        if (_appFriends.Count >= 3)
        {
            ViralController.Report3FriendsInGame();
        }

        AppController.GetInstance().AnalyticsSender.AddSocialData(_userProfile, _appFriends.Count,
            _invitableFriends.Count);

        PlayerPrefsSaver.WriteSocialData(_socialData);

        FireOnLoginFinishedEvent(loginResponse);
    }

    /// <summary>
    /// Final stage. On success the friend lists are saved again, now with progress merged from the
    /// server, and the caller's callback runs. On failure the callback runs through OnQueryFailed.
    /// </summary>
    private void OnRefreshDataFinihed(bool dataRefreshed, LoginResponse loginResponse, Action<LoginResponse> callback,
        bool sync)
    {
        loginResponse.currentStep = LoginResponseStep.RefreshData;
        SendAuthDebugEvent("OnRefreshDataFinihed", loginResponse.UserId,
            "Refresh " + (dataRefreshed ? "OK" : "Failed"));
        if (dataRefreshed)
        {
            _socialDataSaver.SaveSocialData(_friendsProgress, _appFriends, _invitableFriends);
            callback(loginResponse);
        }
        else
        {
            loginResponse.Code = BaseResponse.CODE_HTTP_ERROR;
            loginResponse.Code = 666;
            OnQueryFailed(callback, loginResponse, sync, OnQueryFailedCallReason.RefreshData);
        }
        // Runs on both paths and for plain logins too: the sync flag is cleared and OnSyncFinished
        // is raised with the login response's result.
        SyncroinizationFinishedCallback(loginResponse);
    }

    /// <summary>
    /// Reports a failed stage to analytics, raises OnLoginFinishedEvent and invokes the callback.
    /// </summary>
    private void OnQueryFailed(Action<LoginResponse> callback, LoginResponse response, bool syncroinization,
        OnQueryFailedCallReason callReason)
    {
        SendLoginFailEvent(response.Text, response.Code, callReason);

        //fb sdk 7 does not give a user id, if he has not authorise your application, 
        //but vk sdk gives 
        //that is why we logout the user from our application if sdk7 has hit an error and has not sent a user id

        if (Integration.IsLogined())
        {
            // If the SDK holds a session but no login was ever saved, the SDK is logged out first
            // and the event and callback run in the logout completion, which happens after the
            // local data is cleared.
            if (!WasLoginedBefore())
            {
                Logout(() =>
                {
                    FireOnLoginFinishedEvent(response);
                    callback.Invoke(response);
                });
            }
            else
            {
                FireOnLoginFinishedEvent(response);
                callback.Invoke(response);
            }
        }
        else
        {
            FireOnLoginFinishedEvent(response);
            callback.Invoke(response);
        }

        // During a sync the method returns here; other callers go on to the call below.
        if (syncroinization)
        {
            return;
        }

        SendLoginFailEvent(response.Text, response.Code, callReason);
    }

    #endregion

    #region Socket

    /// <summary>
    /// Builds the authentication message for the server sync and passes it to httpWorker. The
    /// callback gets true only when the reply parses and reports success.
    /// </summary>
    public void RefreshData(LoginResponse response, Action<bool> callback, bool testUser = false)
    {
        AuthenticationMessage message = new AuthenticationMessage();
        message.@params.first_name = string.Empty;
        message.@params.last_name = string.Empty;

        // The test path sends a fixed Facebook type and id and no friend list.
        if (testUser)
        {
            Debug.LogError("test user");
            message.@params.type = "fb_mobile";
            message.@params.ppid = "000000000000000";
        }
        else
        {
            message.@params.type = GetSocialTypeString(response.Type);
            message.@params.ppid = response.UserId;
            // The request carries the Uid of every current app friend, in list order.
            message.@params.friends = new string[_appFriends.Count];
            for (int i = 0; i < message.@params.friends.Length; i++)
            {
                message.@params.friends[i] = _appFriends[i].Uid;
            }
        }

        // Any platform other than Android, iOS or WP8 is reported as "unknown".
        string platform;
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                platform = "android";
                break;
            case RuntimePlatform.IPhonePlayer:
                platform = "ios";
                break;
            case RuntimePlatform.WP8Player:
                platform = "wp8";
                break;
            default:
                platform = "unknown";
                break;
        }
        message.@params.mobile_platform = platform;

        // The change type is worked out from the saved SocialData and passed to UserDataHolder,
        // which prepares the message, and to the reply handler.
        var changeType = DetectUserChangeType(response);
        UserDataHolder.PrepareMessage(_syncHelper, changeType, message);

        SendAuthDebugEvent("RefreshData", response.UserId, "Socket work. ChangeType: " + changeType.ToString());
        httpWorker.Sync(message,
            (string result, string methodName, string authMessage) =>
            {
                OnSocketAuthMessageSended(result, changeType, callback, methodName, authMessage);
            });
    }

    /// <summary>
    /// Compares the incoming login with the saved one. Example: no saved id gives FirstConnect. A
    /// saved id equal to the new one while a network is active gives SameRefresh. The same id after
    /// Logout (Type None) gives SameLogout when PrevType is None or matches the new network, and
    /// Another otherwise. A different id always gives Another.
    /// </summary>
    private UserChangeType DetectUserChangeType(LoginResponse response)
    {
        UserChangeType type = UserChangeType.Another;
        if (string.IsNullOrEmpty(_socialData.UserId))
        {
            type = UserChangeType.FirstConnect;
        }
        else if (response.UserId == _socialData.UserId)
        {
            if (_socialData.Type != SocialNetworkType.None)
            {
                type = UserChangeType.SameRefresh;
            }
            else if (_socialData.PrevType == response.Type)
            {
                type = UserChangeType.SameLogout;
            }
            else if (_socialData.PrevType == SocialNetworkType.None)
            {
                type = UserChangeType.SameLogout;
            }
            else
            {
                type = UserChangeType.Another;
            }
        }
        else
        {
            type = UserChangeType.Another;
        }

        return type;
    }

    /// <summary>
    /// Reads the httpWorker reply: the literal strings "no connection" and "timeout" mean transport
    /// failures; anything else is treated as JSON.
    /// </summary>
    private void OnSocketAuthMessageSended(string message, UserChangeType changeType, Action<bool> callback,
        string methodName, string authMessage)
    {
        bool isSuccess = false;
        switch (message)
        {
            case "no connection":
                SendSyncFailedEvent(OnSyncFailedReason.NoConnection, methodName);
                break;
            case "timeout":
                SendSyncFailedEvent(OnSyncFailedReason.Timeout, methodName);
                AppMetrica.Instance.ReportError("login_fail_timeout", authMessage + "\r\n" + message);
                break;
            default:
            {
                if (!string.IsNullOrEmpty(message))
                {
                    SocialPlayerData roots = new SocialPlayerData();
                    try
                    {
                        // A parse exception reports InvalidJson, invokes the callback with false
                        // and returns, so the callback is not invoked a second time at the end.
                        roots.ReadFromJson(message);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        SendSyncFailedEvent(OnSyncFailedReason.InvalidJson, methodName);
                        callback(isSuccess);
                        AppMetrica.Instance.ReportError("login_json_parsing_error_with_client_message",
                            authMessage + "\r\n" + message);
                        return;
                    }

                    // Success needs both a non-negative requestId and the success flag; only then
                    // are friend progress and user progress taken from the reply.
                    if (roots.requestId >= 0 && roots.success)
                    {
                        MergeFriendsProgress(roots.data.friends_last_levels);
                        UserDataHolder.RefreshUserProgress(_syncHelper, roots);
                        isSuccess = true;
                    }
                    else
                    {
                        SendSyncFailedEvent(OnSyncFailedReason.FailInResponse, methodName, roots.success,
                            roots.requestId);
                        AppMetrica.Instance.ReportError("login_fail_in_response_with_client_message",
                            authMessage + "\r\n" + message);
                    }
                }
                else
                {
                    // An empty reply body is reported as EmptyResponse and the callback gets
                    // false.
                    SendSyncFailedEvent(OnSyncFailedReason.EmptyResponse, methodName);
                }
            }
                break;
        }
        callback(isSuccess);
    }

    /// <summary>
    /// Sync failure analytics; the success flag and requestId are attached only for FailInResponse.
    /// </summary>
    private void SendSyncFailedEvent(OnSyncFailedReason reason, string methodName, bool isSuccess = false,
        int requestId = 0)
    {
        var e = new AnalyticsEvent();
        e.event_id = "10.76";
        e.event_name = "sync fail";
        e.event_category = "system";
        // value4 is 1 when the failing call was "authentication/start" and 0 for any other method.
        e.value4 = methodName == "authentication/start" ? 1 : 0; //login

        switch (reason)
        {
            case OnSyncFailedReason.NoConnection:
                e.event_label = "NoConnection";
                break;
            case OnSyncFailedReason.Timeout:
                e.event_label = "Timeout";
                break;
            case OnSyncFailedReason.EmptyResponse:
                e.event_label = "EmptyResponse";
                break;
            case OnSyncFailedReason.FailInResponse:
                e.event_label = "FailInResponse";
                break;
            case OnSyncFailedReason.InvalidJson:
                e.event_label = "InvalidJson";
                break;
        }

        if (reason == OnSyncFailedReason.FailInResponse)
        {
            e.value5 = isSuccess ? 1 : 0;
            e.value6 = requestId;
        }

        AppController.GetInstance().AnalyticsSender.SendEvent(e);
    }

    #endregion

    #region Post wall

    /// <summary>
    /// Posts to the wall, logging in first if needed. Offline, the finish handlers run with
    /// CODE_NO_INTERNET and then the no-internet window opens.
    /// </summary>
    public void PostWall(PostWallData post, Action<BaseResponse> callback = null)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            BaseResponse response = new BaseResponse();
            response.Code = CODE_NO_INTERNET;
            response.Text = "No internet";
            FinishPostWall(response, post, callback);
            ShowNoInternetMessage();
            return;
        }
        
        if (Integration.IsLogined())
        {
            PostWallImpl(post, callback);
        }
        else
        {
            ShowLoginWindow(
                (LoginResponse response) =>
                {
                    // After the login window, OperationLoginFinished either runs the post or
                    // reports the login failure through FinishPostWall.
                    OperationLoginFinished(response, post, callback, PostWallImpl, FinishPostWall);
                });
        }
    }

    private void PostWallImpl(PostWallData post, Action<BaseResponse> callback)
    {
        Integration.WallPost(post,
            (BaseResponse postResult) => { FinishPostWall(postResult, post, callback); });
    }

    /// <summary>
    /// Raises OnPostFinished with a success flag and then invokes the optional callback with the
    /// raw response.
    /// </summary>
    private void FinishPostWall(BaseResponse response, PostWallData data, Action<BaseResponse> callback)
    {
        if (OnPostFinished != null)
        {
            if (response.Code == BaseResponse.CODE_SUCCESS)
            {
                OnPostFinished(true, data);
            }
            else
            {
                OnPostFinished(false, data);
            }
        }

        if (callback != null)
        {
            callback(response);
        }
    }

    #endregion

    #region Invite

    /// <summary>
    /// Same offline and login-first flow as PostWall, for invites through the SDK.
    /// </summary>
    public void Invite(InviteData data, Action<BaseResponse> callback = null)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            BaseResponse response = new BaseResponse();
            response.Code = CODE_NO_INTERNET;
            response.Text = "No internet";
            FinishInvite(response, data, callback);
            ShowNoInternetMessage();
            return;
        }
        
        if (Integration.IsLogined())
        {
            InviteImpl(data, callback);
        }
        else
        {
            ShowLoginWindow(
                (LoginResponse login) => { OperationLoginFinished(login, data, callback, InviteImpl, FinishInvite); });
        }
    }

    private void InviteImpl(InviteData data, Action<BaseResponse> callback)
    {
        Integration.InviteFriends(data, (BaseResponse inviteResult) => { FinishInvite(inviteResult, data, callback); });
    }

    private void FinishInvite(BaseResponse response, InviteData data, Action<BaseResponse> callback)
    {
        if (OnInviteFinished != null)
        {
            OnInviteFinished(response.Code == BaseResponse.CODE_SUCCESS, data);
        }

        if (callback != null)
        {
            callback(response);
        }
    }

    #endregion

    #region Request

    /// <summary>
    /// Same offline and login-first flow as PostWall, for app requests through the SDK.
    /// </summary>
    public void Request(InviteData data, Action<BaseResponse> callback = null)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            BaseResponse response = new BaseResponse();
            response.Code = CODE_NO_INTERNET;
            response.Text = "No internet";
            FinishRequest(response, data, callback);
            ShowNoInternetMessage();
            return;
        }
        
        if (Integration.IsLogined())
        {
            RequestImpl(data, callback);
        }
        else
        {
            ShowLoginWindow(
                (LoginResponse login) => { OperationLoginFinished(login, data, callback, RequestImpl, FinishRequest); });
        }
    }

    private void RequestImpl(InviteData data, Action<BaseResponse> callback)
    {
        Integration.AppRequest(data, (BaseResponse requestReponse) => { FinishRequest(requestReponse, data, callback); });
    }

    private void FinishRequest(BaseResponse response, InviteData data, Action<BaseResponse> callback)
    {
        Debug.Log("FinishRequest");
        if (OnFriendsRequestFinished != null)
        {
            OnFriendsRequestFinished(response.Code == BaseResponse.CODE_SUCCESS, data);
        }

        if (callback != null)
        {
            callback(response);
        }
    }

    #endregion

    /// <summary>
    /// Offline, the callback gets CODE_NO_INTERNET at once and the no-internet window opens;
    /// otherwise the request goes to the SDK.
    /// </summary>
    private void GetFriends(GetFriendsOptions options, Action<FriendsListResponse> callback)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Integration.GetFriends(options, callback);
        }
        else
        {
            FriendsListResponse response = new FriendsListResponse();
            response.Code = CODE_NO_INTERNET;
            response.Text = "No internet";
            callback(response);
            ShowNoInternetMessage();
        }
    }

    /// <summary>
    /// When a login is saved, it silently logs in again with the saved network, and the type and
    /// IsPaywall arguments are not used. Otherwise the auth window opens, and its result raises
    /// AuthWindowFinishedEvent before the callback.
    /// </summary>
    private void ShowLoginWindow(Action<LoginResponse> callback, SocialNetworkType type = SocialNetworkType.None, bool IsPaywall = false)
    {
        if (WasLoginedBefore())
        {
            Debug.Log("this");
            Login(GetPrevNetworkType(), callback);
        }
        else
        {
            var authWindow = AppController.GetInstance().WindowsController.ShowWindow<AuthWindow>(WindowType.Auth);
            authWindow.Init(type, (LoginResponse response) =>
            {
                if (AuthWindowFinishedEvent != null)
                {
                    AuthWindowFinishedEvent(response);
                }

                callback(response);
            }, IsPaywall);
        }
    }

    public void ShowNoInternetMessage()
    {
        InfoWindow window =
            AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
        window.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
    }

    /// <summary>
    /// True while a network is saved as current; Logout resets this but keeps the user id.
    /// </summary>
    public bool WasLoginedBefore()
    {
        return !(_socialData.Type == SocialNetworkType.None);
    }

    /// <summary>
    /// True only if no user id was ever saved; Logout does not reset this.
    /// </summary>
    public bool NeverLoginedBefore()
    {
        return string.IsNullOrEmpty(_socialData.UserId);
    }
    
    public SocialNetworkType GetPrevNetworkType()
    {
        return _socialData.Type;
    }

    /// <summary>
    /// Returns null when no score array is loaded or when the season or level index is beyond its
    /// dimensions.
    /// </summary>
    public FriendsLevelScore GetCachedFriendsScore(int season, int level)
    {
        if (_friendsScores == null)
        {
            return null;
        }

        if (season < _friendsScores.GetLength(0) && level < _friendsScores.GetLength(1))
        {
            return _friendsScores[season, level];
        }

        return null;
    }

    /// <summary>
    /// Maps a network to the type string the server expects; None and any other value give "none".
    /// </summary>
    private string GetSocialTypeString(SocialNetworkType networkType)
    {
        switch (networkType)
        {
            case SocialNetworkType.Facebook:
                return "fb_mobile";
            case SocialNetworkType.OK:
                return "ok_mobile";
            case SocialNetworkType.VK:
                return "vk_mobile";
            default:
                return "none";
        }
    }

    /// <summary>
    /// Requests friend scores for one level. Nothing is sent and no event fires unless the SDK is
    /// logged in, the device is online and no sync is running.
    /// </summary>
    public void GetFriendsScore(int season, int level)
    {
        if (IsLogined() && Application.internetReachability != NetworkReachability.NotReachable &&
            !_isSyncronizationStarted)
        {
            FriendsServerMessage message = new FriendsServerMessage();
            message.@params.level = level;
            message.@params.season = season;
            message.@params.ppid = _userProfile.Uid;
            message.@params.type = GetSocialTypeString(_userProfile.NetworkType);

            string messageString = message.ToJsonString();

            httpWorker.GetFriendScore(messageString, (string result) => { OnGetFriendsScoreFinished(result, message); }
            );
        }
    }

    /// <summary>
    /// Transport error strings leave scoreData unfilled, and it is still delivered. A good reply is
    /// cached in memory and in the saver only if the indices fit the array.
    /// </summary>
    private void OnGetFriendsScoreFinished(string message, FriendsServerMessage serverMessage)
    {
        FriendsLevelScore scoreData = new FriendsLevelScore();

        switch (message)
        {
            case "no connection":
            case "timeout":
            case "another request":
            case "error request":
                break;
            default:
            {
                try
                {
                    FriendProgressRoot roots = new FriendProgressRoot();
                    roots.ReadFromJson(message);
                    scoreData.Friends = PrepareFriendScoreData(roots);
                    scoreData.Season = serverMessage.@params.season;
                    scoreData.Level = serverMessage.@params.level;

                    if (scoreData.Season < _friendsScores.GetLength(0) &&
                        scoreData.Level < _friendsScores.GetLength(1))
                    {
                        _friendsScores[scoreData.Season, scoreData.Level] = scoreData;
                        _socialDataSaver.SaveFriendsScore(scoreData);
                    }
                }
                catch (Exception e)
                {
                    // A parse failure is logged and whatever scoreData holds is still raised
                    // below.
                    Debug.LogException(e);
                }
            }
                break;
        }

        FireOnFriendScoreFinished(scoreData);
    }

    /// <summary>
    /// Joins server entries to app friends by ppid equal to Uid. Entries with no matching app
    /// friend are dropped; a Uid listed twice in _appFriends yields two results.
    /// </summary>
    private List<FriendProgress> PrepareFriendScoreData(FriendProgressRoot serverData)
    {
        List<FriendProgress> friendsList = new List<FriendProgress>();
        for (int i = 0; i < serverData.friendData.Length; i++)
        {
            for (int j = 0; j < _appFriends.Count; j++)
            {
                if (serverData.friendData[i].ppid == _appFriends[j].Uid)
                {
                    FriendProgress progress = new FriendProgress();
                    progress.profile = _appFriends[j];
                    progress.Score = serverData.friendData[i].data.score;
                    friendsList.Add(progress);
                }
            }
        }

        return friendsList;
    }

    private void FireOnFriendScoreFinished(FriendsLevelScore data)
    {
        if (OnFriendScoreRecieved != null)
        {
            OnFriendScoreRecieved(data);
        }
    }

    /// <summary>
    /// Replaces the friend progress with the server's data joined to app friends; an empty array
    /// keeps the current list.
    /// </summary>
    private void MergeFriendsProgress(FriendsLastLevel[] remoteProgress)
    {
        if (remoteProgress.Length > 0)
        {
            _friendsProgress = new List<FriendProgress>();
        }

        for (int i = 0; i < remoteProgress.Length; i++)
        {
            for (int j = 0; j < _appFriends.Count; j++)
            {
                if (_appFriends[j].Uid == remoteProgress[i].ppid)
                {
                    FriendProgress progress = new FriendProgress();
                    progress.profile = _appFriends[j];
                    // Flattens season and level into one number: season 2, level 4 gives 2 *
                    // LEVELS_COUNT + 5, and season 0, level 0 gives 1.
                    progress.Level = (remoteProgress[i].season) * PlayerData.LEVELS_COUNT + (remoteProgress[i].level + 1);
                    _friendsProgress.Add(progress);
                }
            }
        }
    }

    public List<FriendProgress> GetFriendsProgress()
    {
        return _friendsProgress;
    }

    /// <summary>
    /// Returns the list itself when it has 50 or fewer entries. Otherwise it returns a new list of
    /// 50 consecutive entries. Example: 60 friends give count 10 and a start index from 0 to 9.
    /// </summary>
    public List<SocialProfile> Get50InvitableFriends()
    {
        if(_invitableFriends.Count <= 50) return _invitableFriends;
        
        List<SocialProfile> friends = new List<SocialProfile>();
        int count = _invitableFriends.Count - 50;
        int randomIndex = UnityEngine.Random.Range(0, count);
        friends = _invitableFriends.GetRange(randomIndex, 50);
        
        return friends;
    }

    public List<SocialProfile> GetInvitableFriends()
    {
        return _invitableFriends;
    }

    /// <summary>
    /// Same windowing as Get50InvitableFriends, applied to app friends.
    /// </summary>
    public List<SocialProfile> Get50AppFriends()
    {
        if(_appFriends.Count <= 50) return _appFriends;
        
        List<SocialProfile> friends = new List<SocialProfile>();
        int count = _appFriends.Count - 50;
        int randomIndex = UnityEngine.Random.Range(0, count);
        friends = _appFriends.GetRange(randomIndex, 50);
        
        return friends;
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so the index is always a valid
    /// position in the list.
    /// </summary>
    public SocialProfile GetRandomizedFriend()
    {
        if (_invitableFriends != null && _invitableFriends.Count > 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, _invitableFriends.Count);
            return _invitableFriends[randomIndex];
        }
        return null;
    }

    public bool IsLogined()
    {
        return Integration.IsLogined();
    }

    public SocialNetworkType GetCurrentType()
    {
        if (_socialData == null)
        {
            return SocialNetworkType.None;
        }

        return _socialData.Type;
    }

    public SocialProfile GetCurrentSocialProfile()
    {
        return _userProfile;
    }

    /// <summary>
    /// The reset runs in the SDK logout completion. It clears the network type but keeps the user
    /// id and PrevType, empties the friend data and profile, reloads scores from the cleared saver
    /// and clears the analytics prefix before invoking the callback.
    /// </summary>
    public void Logout(Action callback)
    {
        Integration.Logout(result =>
        {
            _socialData.Type = SocialNetworkType.None;
            PlayerPrefsSaver.WriteSocialData(_socialData);

            ViralController.ClearFriendHelper();

            _invitableFriends?.Clear();
            _appFriends?.Clear();
            _friendsProgress?.Clear();
            _userProfile = null;

            ViralController.ReportClearFriends();

            _socialDataSaver.Clear();
            _friendsScores = _socialDataSaver.GetFriendsScore();

            CleanAnalyticsAfterLogout();

            callback();
        }, _socialData.Type);
    }

    public bool IsInternet()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public bool IsSyncStarted()
    {
        return _isSyncronizationStarted;
    }

    /// <summary>
    /// Requests need an SDK session, Facebook or VK as the saved network, at least one app friend
    /// and a network connection.
    /// </summary>
    public bool IsCanSendRequest()
    {
        return IsLogined() &&
               (_socialData.Type == SocialNetworkType.Facebook || _socialData.Type == SocialNetworkType.VK) &&
               _appFriends.Count > 0 &&
               Application.internetReachability != NetworkReachability.NotReachable;
    }
    
    /// <summary>
    /// Short analytics label for the saved network; empty when none is active.
    /// </summary>
    public string GetCurrentSocialPrefix()
    {
        switch (GetCurrentType())
        {
            case SocialNetworkType.Facebook:
                return "fb";
            case SocialNetworkType.OK:
                return "ok";
            case SocialNetworkType.VK:
                return "vk";
        }

        return string.Empty;
    }

    private void FireOnLoginFinishedEvent(LoginResponse result)
    {
        if (OnLoginFinishedEvent != null)
        {
            OnLoginFinishedEvent.Invoke(result);
        }
    }

    public void Login(SocialNetworkType network)
    {
        Login(network, EmptyLoginCallback);
    }

    /// <summary>
    /// Shared finish step for the login-first operations. On success it runs impl, which calls its
    /// own finish handler. A cancel becomes CODE_USER_CANCEL, and any other login code and text are
    /// passed to finish unchanged.
    /// </summary>
    private void OperationLoginFinished<T>(LoginResponse login, T data, Action<BaseResponse> callback, Action<T, Action<BaseResponse>> impl, Action<BaseResponse, T, Action<BaseResponse>> finish) where T : class
    {
        BaseResponse response = new BaseResponse();
        switch (login.Code)
        {
            //if user authorise:
            case BaseResponse.CODE_SUCCESS:
                impl.Invoke(data, callback);
                return;
            case LoginResponse.CODE_CANCEL:
                response.Text = "Cancel";
                response.Code = CODE_USER_CANCEL;
                break;
            default:
                response.Text = login.Text;
                response.Code = login.Code;
                break;
        }
        finish.Invoke(response, data, callback);
    }

    public void SimpleLogin(SocialNetworkType type = SocialNetworkType.None, bool IsPaywall = false)
    {
        ShowLoginWindow((LoginResponse r) => { }, type, IsPaywall);
    }

    /// <summary>
    /// Offline, only the no-internet window is shown and the callback is not invoked.
    /// </summary>
    public void ShowFriendWindow(FriendWindowData data, Action<BaseResponse> callback = null)
    {
        if (IsInternet())
        {
            if (!Integration.IsLogined())
            {
                ShowLoginWindow((LoginResponse loginResult) =>
                {
                    OperationLoginFinished(loginResult, data, callback, ShowFriendWindowImpl, FinishFriendWindow);
                });
            }
            else
            {
                ShowFriendWindowImpl(data, callback);
            }
        }
        else
        {
            InfoWindow window =
                AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
            window.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
        }
    }

    /// <summary>
    /// On OK the data is posted to the wall. Otherwise the friend picker opens and, when it reports
    /// success, the response gets CODE_SUCCESS and data.Count gets the number of friends selected.
    /// </summary>
    private void ShowFriendWindowImpl(FriendWindowData data, Action<BaseResponse> callback)
    {
        if (GetCurrentType() == SocialNetworkType.OK)
        {
            data.IsPostWall = true;
            Integration.WallPost(data, delegate(BaseResponse postResult) { FinishFriendWindow(postResult, data, callback); });
        }
        else
        {
            data.IsPostWall = false;
            SelectFriendWindow window =
                AppController.GetInstance().WindowsController.ShowWindow<SelectFriendWindow>(WindowType.SelectFriend);
            window.Init(data.Data);
            window.OnSelectWindowFinished += delegate(SelectFriendWindowResult windowResult)
            {
                BaseResponse response = new BaseResponse();
                if (windowResult.Success)
                {
                    response.Code = BaseResponse.CODE_SUCCESS;
                    response.Text = "success";
                    data.Count = windowResult.Selected.Count;
                }

                // A picker that does not report success passes on the response unchanged from
                // construction.
                FinishFriendWindow(response, data, callback);
            };
        }
    }

    private void FinishFriendWindow(BaseResponse response, FriendWindowData data, Action<BaseResponse> callback)
    {
        if (FriendWindowFinished != null)
        {
            FriendWindowFinished(data, response.Code == BaseResponse.CODE_SUCCESS);
        }

        if (callback != null)
        {
            callback(response);
        }
    }

    /// <summary>
    /// for test send events
    /// </summary>
    private void SendAuthDebugEvent(string method_name, string userID, string helpfulText)
    {
        // Called at each step of the login chain, so the chain's progress for a user id can be
        // followed in analytics.
        AnalyticsEvent e = new AnalyticsEvent();
        e.event_name = "DEBUG";
        e.event_label = method_name;
        e.screen = AuthWindowAnalyticsController.GetSourceSceen();
        e.text3 = AuthWindowAnalyticsController.GetSourceText3();
        e.event_id = "666";
        e.text2 = userID;
        e.text1 = helpfulText;

        AppController.GetInstance().AnalyticsSender.SendEvent(e);
    }
}
