// Stand-in for the VK SDK plugin (com.playGenesis.VkUnityPlugin): VkApi signs the local player in through the VK
// OAuth page (https://oauth.vk.com/authorize, opened by SignInBrowser as the browser of the player UNITY_SOCIAL_USER
// names; nobody named: access denied, as when the player closes the page) and calls VK API methods over HTTP
// (https://api.vk.com/method/, through WWW and UNITY_HOSTS), answering on later frames as the real plugin does.
using System;
using System.Collections;
using UnityEngine;

namespace com.playGenesis.VkUnityPlugin
{
    public class VkApi : MonoBehaviour
    {
        private const string ApiUrl = "https://api.vk.com/method/";
        private const string BlankPage = "https://oauth.vk.com/blank.html";
        private const string AuthorizeUrl = "https://oauth.vk.com/authorize?display=mobile&response_type=token&redirect_uri=";

        private static VkApi _instance;

        /// <summary>The token of the signed-in player (empty when nobody is).</summary>
        public static VKToken currentToken = new VKToken();

        public event Action LoggedIn;
        public event Action LoggedOut;
        public event Action<object, ErrorInfo> AccessDenied;

        public static VkApi VkApiInstance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject("VkApi");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<VkApi>();
                }
                return _instance;
            }
        }

        public void Login()
        {
            StartCoroutine(LoginPage());
        }

        public void Logout()
        {
            currentToken = new VKToken();
            StartCoroutine(AfterLogout());
        }

        /// <summary>Calls the API method request ("method?arg=value&..." or a full address) and hands back its answer.</summary>
        public void Call(string request, Action<VkResponseRaw, object[]> callback, object[] args)
        {
            StartCoroutine(CallMethod(request, callback, args));
        }

        private IEnumerator LoginPage()
        {
            string redirect = null;
            try
            {
                redirect = SignInBrowser.Open(AuthorizeUrl + Uri.EscapeDataString(BlankPage), BlankPage);
            }
            catch (Exception e)
            {
                Debug.Log("VK login page failed: " + e.Message);
            }
            yield return null;
            string token = SignInBrowser.Param(redirect, "access_token");
            if (token.Length == 0)
            {
                if (AccessDenied != null)
                {
                    AccessDenied(this, new ErrorInfo());
                }
                yield break;
            }
            currentToken = new VKToken { access_token = token };
            if (LoggedIn != null)
            {
                LoggedIn();
            }
        }

        private IEnumerator AfterLogout()
        {
            yield return null;
            if (LoggedOut != null)
            {
                LoggedOut();
            }
        }

        private IEnumerator CallMethod(string request, Action<VkResponseRaw, object[]> callback, object[] args)
        {
            WWW www = new WWW(request.StartsWith("http") ? request : ApiUrl + request);
            yield return www;
            string text = www.text;
            if (!string.IsNullOrEmpty(www.error) && !text.TrimStart().StartsWith("{"))
            {
                // the request did not reach VK: the plugin reports it in VK's error form ("Unknown error occurred")
                text = "{\"error\":{\"error_code\":1,\"error_msg\":" + System.Text.Json.JsonSerializer.Serialize(www.error) + "}}";
            }
            if (callback != null)
            {
                callback(new VkResponseRaw { text = text, request = request }, args);
            }
        }
    }

    public class VKToken
    {
        public string access_token = "";
    }

    /// <summary>The raw answer of an API call and the call it answers.</summary>
    public class VkResponseRaw
    {
        public string text;
        public string request;
    }

    /// <summary>What the page reports when the player denies the access.</summary>
    public class ErrorInfo
    {
    }
}
