// Stand-in for unity-webview's WebViewObject as the game customised it: the in-game browser page for the OK login
// and post widget and for the VK request confirmation. The page is opened by SignInBrowser as the local player's
// browser (signed in as the player UNITY_SOCIAL_USER names); the address the page leaves for is handed to the
// callback on a later frame, or null when the page is closed without an answer. The page then closes itself.
using System;
using System.Collections;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    /// <summary>The label of the page's close button.</summary>
    public static string ExitButtonLabel;

    private Action<string> _callback;
    private Enum _network;
    private Enum _request;

    public void Init(Action<string> callback = null)
    {
        _callback = callback;
    }

    /// <summary>Which network's page this is and what for (the game's SocialNetworkType and SocialNetworkRequset).</summary>
    public void SetRequestType(Enum network, Enum request)
    {
        _network = network;
        _request = request;
    }

    /// <summary>Opens url; its first redirect ends the page.</summary>
    public void LoadURL(string url)
    {
        StartCoroutine(Show(url, null));
    }

    /// <summary>Opens url; the page ends when it goes to an address starting with redirect.</summary>
    public void LoadURLRedirect(string redirect, string url)
    {
        StartCoroutine(Show(url, redirect));
    }

    /// <summary>Clears the pages' cookies (the stand-in keeps none: each page is signed in from the setting), then calls back and closes.</summary>
    public void ResetCookies(Action callback)
    {
        StartCoroutine(Close(callback));
    }

    private IEnumerator Show(string url, string redirect)
    {
        Debug.Log("WebView (" + _network + " " + _request + ", " + ExitButtonLabel + "): " + url);
        string result = null;
        try
        {
            result = SignInBrowser.Open(url, redirect);
        }
        catch (Exception e)
        {
            Debug.Log("WebView page failed: " + e.Message);
        }
        yield return null;
        Destroy(gameObject);
        if (_callback != null)
        {
            _callback(result);
        }
    }

    private IEnumerator Close(Action callback)
    {
        yield return null;
        Destroy(gameObject);
        if (callback != null)
        {
            callback();
        }
    }
}
