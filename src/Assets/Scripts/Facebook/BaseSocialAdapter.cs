/*
 * Base Unity component for social network adapters. Init stores the app id, key, login scope and a
 * request timeout. The login, sharing, friends and group methods are virtual no-ops for subclasses
 * to override. The shared helpers follow one path: StartWebRequest runs a coroutine that sends a
 * WWW request, polls it until it is done or the timeout runs out, and passes a Success, Error or
 * Timeout response to the callback. GetBaseResponeFromHttp turns that response into a
 * BaseResponse. The web view helpers create a WebViewObject only when the adapter does not already
 * hold one.
 */
using UnityEngine;
using System.Collections;
using System;
using HttpUtils = IntegrationData.HttpUtils;

public class BaseSocialAdapter: MonoBehaviour
{
    /// <summary>
    /// Maximum wait in seconds for StartWebRequest, set only by Init. Before Init it is zero, so
    /// the polling loop never runs and an unfinished request is reported as Timeout at once.
    /// </summary>
    private float _timeout;
    protected string _accessToken;
    protected string _userID;
    protected string _scope;
    protected string _appId;
    protected string _appKey;
    protected WebViewObject _webviewobject;
    protected SocialProfile _userProfile;

    /// <summary>
    /// The setter is protected, so only subclasses can change the login state.
    /// </summary>
    public bool IsLogined
    {
        get;
        protected set;
    }

    public virtual void Init(SocialNetworkAppData data, float timeout)
    {
        _appId = data.AppId;
        _appKey = data.AppKey;
        _scope = data.LoginPermissions;
        _timeout = timeout;
    }

    public virtual void Login(Action<LoginResponse> callback)
    {
    }

    public virtual void Logout(Action<BaseResponse> callback)
    {
    }

    public virtual void CheckToken(string accessToken, string userId, Action<BaseResponse> callback)
    {
    }

    public virtual void PostWall(PostWallData post, Action<BaseResponse> callback)
    {
    }

    public virtual void Invite(InviteData invite, Action<BaseResponse> callback)
    {
    }

    public virtual void AppRequset(InviteData requestData, Action<BaseResponse> callback)
    {
    }

    public virtual void GetFriends(GetFriendsOptions options, Action<FriendsListResponse> callback)
    {
    }

    public virtual void GetUserProfile(GetProfileOptions options, Action<ProfileResponse> callback)
    {
    }

    /// <summary>
    /// Built from the stored token and user id, which stay null until a subclass assigns them.
    /// </summary>
    public virtual LoginResponse GetAuthData()
    {
        return new LoginResponse()
        {
            AccessToken = _accessToken,
            UserId = _userID
        };
    }


    public void StartWebRequest(HttpUtils.HttpRequest data, Action<HttpUtils.HttpResponse> callback)
    {
        StartCoroutine(HttpRequest(data, callback));
    }

    /// <summary>
    /// The request body is chosen in this order: Form wins over PostData, and with neither the URL
    /// is requested with no body.
    /// </summary>
    private IEnumerator HttpRequest(HttpUtils.HttpRequest data, Action<HttpUtils.HttpResponse> callback)
    {
        float timer = 0;
        WWW www = null;
        if(data.Form != null)
        {
            www = new WWW(data.Url, data.Form);
        }
        else if(data.PostData != null)
        {
            www = new WWW(data.Url, data.PostData);
        }
        else
        {
            www = new WWW(data.Url);
        }
        // The timer adds a fixed 0.3 per wait instead of measuring real time. With a timeout of
        // 1.0 the loop waits four times (timer 0.3, 0.6, 0.9, 1.2), so about 1.2 s pass before a
        // Timeout result.
        while (timer < _timeout && !www.isDone)
        {
            timer += 0.3f;
            yield return new WaitForSeconds(0.3f);
        }
        
        HttpUtils.HttpResponse response = new HttpUtils.HttpResponse();

        // Only a finished request gets www set, so a Timeout response carries a null www and
        // callers must not read its text or error.
        if (www.isDone)
        {
            response.www = www;
            if(string.IsNullOrEmpty(www.error))
            {
                response.Type = HttpUtils.HttpResponseType.Success;
            }
            else
            {
                response.Type = HttpUtils.HttpResponseType.Error;
            }
        }
        else
        {
            response.Type = HttpUtils.HttpResponseType.Timeout;
        }

        // The callback is invoked exactly once per request, from the coroutine, after the outcome
        // is decided.
        callback(response);
    }

    protected string Encrypt(string input)
    {
        return input;
    }

    protected string Decrypt(string input)
    {
        return input;
    }

    /// <summary>
    /// Does nothing while a view is held. Otherwise it creates the view, binds the callback, tags
    /// the request as a Login for the given network and loads the URL.
    /// </summary>
    protected void CreateWebView(string loadUrl, SocialNetworkType type, Action<string> callback)
    {
        if (_webviewobject == null)
        {
            Debug.Log(loadUrl);
            GameObject go = new GameObject("WebView");
            _webviewobject = go.AddComponent<WebViewObject>();
            _webviewobject.Init(callback);
            _webviewobject.SetRequestType(type, SocialNetworkRequset.Login);
            _webviewobject.LoadURL(loadUrl);
        }
    }

    /// <summary>
    /// Same guard and setup as the other overload, but loads through LoadURLRedirect with the
    /// redirect URL passed first.
    /// </summary>
    protected void CreateWebView(string loadUrl,string redirectUrl, SocialNetworkType type, 
        Action<string> callback)
    {
        if (_webviewobject == null)
        {
            GameObject go = new GameObject("WebView");
            _webviewobject = go.AddComponent<WebViewObject>();
            _webviewobject.Init(callback);
            _webviewobject.SetRequestType(type, SocialNetworkRequset.Login);
            _webviewobject.LoadURLRedirect(redirectUrl, loadUrl);
            Debug.Log(loadUrl);
        }
    }

    /// <summary>
    /// If a view already exists nothing happens, so the callback passed here is not forwarded to
    /// ResetCookies.
    /// </summary>
    protected void ResetCookes(Action callback)
    {
        if (_webviewobject == null)
        {
            GameObject go = new GameObject("WebView");
            _webviewobject = go.AddComponent<WebViewObject>();
            _webviewobject.Init();
            _webviewobject.ResetCookies(callback);
        }
    }

    /// <summary>
    /// Success copies the body text, Timeout uses the fixed text "Timeout", and Error copies the
    /// WWW error. Any other response type leaves the BaseResponse defaults.
    /// </summary>
    protected BaseResponse GetBaseResponeFromHttp(HttpUtils.HttpResponse httpResponse)
    {
        BaseResponse baseResponse = new BaseResponse();
        switch(httpResponse.Type)
        {
            case HttpUtils.HttpResponseType.Success:
                baseResponse.Code = BaseResponse.CODE_SUCCESS;
                baseResponse.Text = httpResponse.www.text;
                break;
            case HttpUtils.HttpResponseType.Timeout:
                baseResponse.Code = BaseResponse.CODE_TIMEOUT;
                baseResponse.Text = "Timeout";
                break;
            case HttpUtils.HttpResponseType.Error:
                baseResponse.Code = BaseResponse.CODE_HTTP_ERROR;
                baseResponse.Text = httpResponse.www.error;
                break;
        }
        return baseResponse;
    }


    public SocialProfile GetUserProfile()
    {
        return _userProfile;
    }
    public virtual void ClearLoginData()
    {
    }

    public virtual void PerformIsMember(string groupId, Action<HttpUtils.HttpResponse> callback)
    {

    }

    public virtual void PerformJoinGroup(string groupId, Action<HttpUtils.HttpResponse> callback)
    {

    }

    /// <summary>
    /// The base version treats every response text as an illegal-token error; subclasses override
    /// it.
    /// </summary>
    protected virtual bool CheckIsIllegalTokenError(string responceText)
    {
        return true;
    }
}
