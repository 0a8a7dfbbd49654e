// Stand-in for the browser behind the social networks' sign-in and dialog pages (the in-game WebViewObject, and the
// VK and Facebook SDKs' login and dialog pages): it opens a page as the local player's browser would, signed in as the
// player that the setting UNITY_SOCIAL_USER names (a test may set it), follows the page's redirects and gives back the
// address the page leaves for. A page that answers without a redirect waits for a user to act; nobody does, so the
// page counts as closed (null). The request goes through the same routing as WWW (UNITY_HOSTS), never off this machine.
using System;
using System.Net.Http;
using UnityEngine;

internal static class SignInBrowser
{
    private const int MaxRedirects = 10;

    private static readonly HttpClient _client =
        new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false }) { Timeout = TimeSpan.FromSeconds(30) };

    /// <summary>The player signed in to the social networks' pages, or null when nobody is.</summary>
    public static string LocalUser
    {
        get
        {
            string user = Environment.GetEnvironmentVariable("UNITY_SOCIAL_USER");
            return string.IsNullOrWhiteSpace(user) ? null : user.Trim();
        }
    }

    /// <summary>
    /// Opens url and follows its redirects until one goes to an address starting with waitFor (with waitFor null:
    /// the first redirect) and returns that address; null when a page stays open. Throws HttpRequestException when
    /// the host cannot be reached or answers an error.
    /// </summary>
    public static string Open(string url, string waitFor)
    {
        for (int i = 0; i <= MaxRedirects; i++)
        {
            if (waitFor != null && url.StartsWith(waitFor, StringComparison.OrdinalIgnoreCase))
            {
                return url;
            }
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, WWW.Route(url));
            request.Headers.Host = new Uri(url).Authority;
            if (LocalUser != null)
            {
                request.Headers.Add("Cookie", "user=" + Uri.EscapeDataString(LocalUser));
            }
            using (HttpResponseMessage response = _client.Send(request))
            {
                int status = (int)response.StatusCode;
                if (status >= 400)
                {
                    throw new HttpRequestException(status + " " + response.ReasonPhrase + " from " + url);
                }
                if (status < 300 || response.Headers.Location == null)
                {
                    return null;
                }
                Uri location = response.Headers.Location;
                string next = location.IsAbsoluteUri ? location.OriginalString : new Uri(new Uri(url), location).AbsoluteUri;
                if (waitFor == null)
                {
                    return next;
                }
                url = next;
            }
        }
        return null;
    }

    /// <summary>The value of key in the query or fragment of address ("" when missing).</summary>
    public static string Param(string address, string key)
    {
        if (address == null)
        {
            return "";
        }
        foreach (string pair in address.Split('?', '#', '&'))
        {
            int equals = pair.IndexOf('=');
            if (equals > 0 && pair.Substring(0, equals) == key)
            {
                return Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' '));
            }
        }
        return "";
    }
}
