/*
 * Posts JSON messages to the game server and reports one string result per request. Init picks the
 * test or release URL from a ServerConfig resource. Send checks reachability, then polls the
 * request every 0.3 s until it finishes or the timeout runs out. It then passes back a fixed
 * result string or the response body. Sync forwards the result together with the request's method
 * and JSON. GetFriendScore allows only one request at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class HttpWorker : MonoBehaviour
{
    /// <summary>
    /// These fixed strings are passed to callbacks in place of a response body when a request does
    /// not succeed.
    /// </summary>
    private const string NO_CONNECTION = "no connection";
    private const string TIMEOUT = "timeout";
    private const string ANOTHER_REQUEST = "another request";
    private const string ERROR_REQUEST = "error request";

    private const string RELEASE_SERVER_URL = "https://game-server.example/api";
    private const string TEST_SERVER_URL = "https://game-server-test.example/api";

    [SerializeField]
    private float _timeout = 30f;

    /// <summary>
    /// The release URL is used until Init runs.
    /// </summary>
    private string _serverUrl = RELEASE_SERVER_URL;
    private bool _isFriendScoreRequestStarted;

    public void Init()
    {
        ServerConfig config = Resources.Load("ServerConfig", typeof(ServerConfig)) as ServerConfig;
        // A missing config, or any type other than Test, selects the release server.
        if (config != null && config.GameServerType == ServerType.Test)
        {
            _serverUrl = TEST_SERVER_URL;
        }
        else
        {
            _serverUrl = RELEASE_SERVER_URL;
        }
    }

    public void Sync(AuthenticationMessage message, Action<string, string, string> callback)
    {
        string authMessage = message.ToJsonString();
        // Sync passes NO_CONNECTION as its error result, so a failed request reads the same as
        // having no connection.
        StartCoroutine(Send(authMessage, NO_CONNECTION,
            (string result) => { callback(result, message.method, authMessage); }));
    }

    public void GetFriendScore(string message, Action<string> callback)
    {
        if (_isFriendScoreRequestStarted)
        {
            // A call made while a request is running gets ANOTHER_REQUEST immediately, in the same
            // call; no request is sent.
            callback(ANOTHER_REQUEST);
            return;
        }

        _isFriendScoreRequestStarted = true;
        StartCoroutine(Send(message, ERROR_REQUEST, (string result) =>
        {
            // The flag is cleared before the callback on every outcome, including no connection,
            // timeout and errors, so a new request can start.
            _isFriendScoreRequestStarted = false;
            callback(result);
        }));
    }

    private IEnumerator Send(string message, string errorResult, Action<string> callback)
    {
        // Without network access the callback runs at once, and no request is made.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            callback(NO_CONNECTION);
            yield break;
        }

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        WWW www = new WWW(_serverUrl, Encoding.UTF8.GetBytes(message), headers);

        float timer = 0;
        // The timer adds 0.3 per poll, so with the default 30 s the wait ends after about 100
        // polls.
        while (timer < _timeout && !www.isDone)
        {
            timer += 0.3f;
            yield return new WaitForSeconds(0.3f);
        }

        if (!www.isDone)
        {
            // A request that is still unfinished is reported as a timeout, whatever errorResult
            // is.
            callback(TIMEOUT);
        }
        else if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("HttpWorker: " + www.error);
            callback(errorResult);
        }
        else
        {
            callback(www.text);
        }
    }
}
