// Stand-in for the Facebook SDK for Unity (Facebook.Unity, 7.x API). Login opens the Facebook OAuth dialog
// (https://www.facebook.com/dialog/oauth) through SignInBrowser, as the browser of the player UNITY_SOCIAL_USER names
// (a test may set it); nobody named: the dialog is closed and the login cancelled. App requests and feed posts go
// through the dialogs https://www.facebook.com/dialog/apprequests and /dialog/feed in the same way. All of it is
// sent over HTTP to the hosts the real SDK uses, which UNITY_HOSTS sends to the local stand-in server. App events
// (ActivateApp, LogAppEvent, LogPurchase) are recorded in AppEvents and printed. The login's token is kept in
// PlayerPrefs and Init takes it back, as the real SDK keeps the login on the device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public static class FB
    {
        private const string DialogUrl = "https://www.facebook.com/dialog/";
        private const string RedirectUrl = "fbconnect://success";
        private const string TokenKey = "FacebookStandInToken";

        /// <summary>What the game logged as app events, in order.</summary>
        public static readonly List<AppEvent> AppEvents = new List<AppEvent>();

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (UnityEngine.PlayerPrefs.HasKey(TokenKey))
            {
                AccessToken.CurrentAccessToken = new AccessToken(UnityEngine.PlayerPrefs.GetString(TokenKey));
            }
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string scope = permissions == null ? "" : string.Join(",", permissions);
            Result result = OpenDialog("oauth", "response_type=token&scope=" + Uri.EscapeDataString(scope));
            string token = SignInBrowser.Param(result.Redirect, "access_token");
            if (token.Length > 0)
            {
                AccessToken.CurrentAccessToken = new AccessToken(token);
                UnityEngine.PlayerPrefs.SetString(TokenKey, token);
                result.AccessToken = AccessToken.CurrentAccessToken;
                result.RawResult = JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    { "access_token", token }, { "user_id", SignInBrowser.Param(result.Redirect, "user_id") }
                });
            }
            Answer(() => callback?.Invoke(result));
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            UnityEngine.PlayerPrefs.DeleteKey(TokenKey);
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            string[] recipients = to == null ? new string[0] : to.ToArray();
            Result result = OpenDialog("apprequests", "message=" + Uri.EscapeDataString(message ?? "")
                + "&to=" + Uri.EscapeDataString(string.Join(",", recipients))
                + "&data=" + Uri.EscapeDataString(data ?? "") + "&title=" + Uri.EscapeDataString(title ?? ""));
            string request = SignInBrowser.Param(result.Redirect, "request");
            if (request.Length > 0)
            {
                result.RawResult = JsonSerializer.Serialize(new Dictionary<string, object> { { "request", request }, { "to", recipients } });
            }
            else if (result.Redirect != null)
            {
                result.RawResult = "{\"cancelled\":true}";
            }
            Answer(() => callback?.Invoke(result));
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "",
            string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            Result result = OpenDialog("feed", "to=" + Uri.EscapeDataString(toId ?? "")
                + "&link=" + Uri.EscapeDataString(link == null ? "" : link.AbsoluteUri)
                + "&name=" + Uri.EscapeDataString(linkName ?? "") + "&caption=" + Uri.EscapeDataString(linkCaption ?? "")
                + "&description=" + Uri.EscapeDataString(linkDescription ?? "")
                + "&picture=" + Uri.EscapeDataString(picture == null ? "" : picture.AbsoluteUri)
                + "&source=" + Uri.EscapeDataString(mediaSource ?? ""));
            string postId = SignInBrowser.Param(result.Redirect, "post_id");
            if (postId.Length > 0)
            {
                result.RawResult = JsonSerializer.Serialize(new Dictionary<string, string> { { "post_id", postId } });
            }
            Answer(() => callback?.Invoke(result));
        }

        /// <summary>The dialog answers on the next frame, after the player acted, as the real SDK's dialogs do.</summary>
        private static void Answer(Action answer)
        {
            UnityEngine.Engine.AddUpdater(() =>
            {
                answer();
                return false;
            });
        }

        public static void ActivateApp()
        {
            Record(new AppEvent { Name = "fb_mobile_activate_app" });
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Record(new AppEvent { Name = logEvent, ValueToSum = valueToSum, Parameters = parameters });
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Record(new AppEvent { Name = "fb_mobile_purchase", ValueToSum = logPurchase, Currency = currency, Parameters = parameters });
        }

        /// <summary>Records the app event and prints it, as "[FB] app event fb_mobile_purchase 0.99 USD (key=value, ...)".</summary>
        private static void Record(AppEvent appEvent)
        {
            AppEvents.Add(appEvent);
            UnityEngine.Debug.Log("[FB] app event " + appEvent.Name
                + (appEvent.ValueToSum != null ? " " + appEvent.ValueToSum.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "")
                + (appEvent.Currency != null ? " " + appEvent.Currency : "")
                + (appEvent.Parameters != null && appEvent.Parameters.Count > 0 ? " (" + string.Join(", ", appEvent.Parameters.Select(p => p.Key + "=" + p.Value)) + ")" : ""));
        }

        /// <summary>
        /// Opens a dialog page as the signed-in player (with the access token when logged in) and reads where it leaves for:
        /// an error when the page failed, cancelled when it was closed without an answer.
        /// </summary>
        private static Result OpenDialog(string dialog, string query)
        {
            Result result = new Result();
            if (!IsInitialized)
            {
                result.Error = "The Facebook SDK is not initialized (call FB.Init first)";
                return result;
            }
            string url = DialogUrl + dialog + "?" + query + "&redirect_uri=" + Uri.EscapeDataString(RedirectUrl);
            if (IsLoggedIn)
            {
                url += "&access_token=" + Uri.EscapeDataString(AccessToken.CurrentAccessToken.TokenString);
            }
            try
            {
                result.Redirect = SignInBrowser.Open(url, RedirectUrl);
            }
            catch (Exception e)
            {
                result.Error = e.Message;
                return result;
            }
            if (result.Redirect == null)
            {
                result.RawResult = "{\"cancelled\":true}";
            }
            return result;
        }

        private class Result : ILoginResult, IAppRequestResult, IShareResult
        {
            public string Redirect;

            public string Error { get; set; }

            public string RawResult { get; set; }

            public AccessToken AccessToken { get; set; }
        }
    }

    /// <summary>An app event the game logged: its name, value to sum, currency and parameters.</summary>
    public class AppEvent
    {
        public string Name;
        public float? ValueToSum;
        public string Currency;
        public Dictionary<string, object> Parameters;
    }

    public class AccessToken
    {
        internal AccessToken(string tokenString)
        {
            TokenString = tokenString;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
    }

    public interface IResult
    {
        string Error { get; }

        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }
}
