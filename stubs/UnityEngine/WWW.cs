// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through HttpClient, in the background.
// The setting UNITY_HOSTS (host=127.0.0.1:port,...) sends those host names to this machine; any other
// host that is not this machine fails at once, so nothing leaves the machine. The Host header keeps the
// name the game asked for, so the local stand-in server knows which service is meant.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Each constructor starts Send at once as a background task and puts the request on a shared
    /// pending list. WaitForPending, run between frames, blocks on each listed task for up to 35
    /// seconds, marks it arrived and lists again any that is still running. Until then error reads
    /// null, bytes empty and texture null. Send catches every exception, so a failure shows up only
    /// as error. LoadFromCacheOrDownload chains Caching.Add onto a successful download, and a cache
    /// hit is marked arrived at once.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private static readonly List<WWW> _pending = new List<WWW>();
        private Task _task;
        private byte[] _bytes = new byte[0];
        private string _error;
        private Texture2D _texture;
        private volatile bool _arrived;

        public WWW(string url) : this(url, (byte[])null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            _task = Send(url, postData, headers);
            lock (_pending)
            {
                _pending.Add(this);
            }
        }

        public string url { get; private set; }

        /// <summary>True from the frame after the answer came, as in Unity (never within the frame that asked).</summary>
        public bool isDone
        {
            get { return _arrived; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public string error
        {
            get { return isDone ? _error : null; }
        }

        public byte[] bytes
        {
            get { return isDone ? _bytes : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public Texture2D texture
        {
            get
            {
                if (_texture == null && isDone)
                {
                    _texture = new Texture2D(2, 2);
                    _texture.LoadImage(_bytes);
                }
                return _texture;
            }
        }

        public AssetBundle assetBundle
        {
            get { return isDone && _error == null ? AssetBundle.LoadFromMemory(_bytes) : null; }
        }

        /// <summary>Answers from the cache when that version was downloaded before (offline too), else downloads and keeps it.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            byte[] cached = Caching.Get(url, version);
            if (cached != null)
            {
                return new WWW(cached, url);
            }
            WWW www = new WWW(url);
            www._task = www._task.ContinueWith(t =>
            {
                if (www._error == null)
                {
                    Caching.Add(url, version, www._bytes);
                }
            });
            return www;
        }

        private WWW(byte[] cached, string url)
        {
            this.url = url;
            _bytes = cached;
            _task = Task.CompletedTask;
            _arrived = true;
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }

        public static string UnEscapeURL(string s)
        {
            return Uri.UnescapeDataString(s.Replace("+", " "));
        }

        /// <summary>
        /// Does nothing in this stub; Unity's Dispose stops a request that is still running and
        /// frees its data.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>Waits (in real time) for the requests sent before this frame, so that each answer arrives in this frame.</summary>
        internal static void WaitForPending()
        {
            WWW[] pending;
            lock (_pending)
            {
                pending = _pending.ToArray();
                _pending.Clear();
            }
            foreach (WWW www in pending)
            {
                www._task.Wait(TimeSpan.FromSeconds(35));
                www._arrived = www._task.IsCompleted;
                if (!www._arrived)
                {
                    lock (_pending)
                    {
                        _pending.Add(www);
                    }
                }
            }
        }

        internal static Uri Route(string url)
        {
            UriBuilder builder = new UriBuilder(url);
            string hosts = Environment.GetEnvironmentVariable("UNITY_HOSTS") ?? "";
            foreach (string pair in hosts.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                string[] parts = pair.Split('=');
                if (parts.Length == 2 && string.Equals(parts[0], builder.Host, StringComparison.OrdinalIgnoreCase))
                {
                    string[] target = parts[1].Split(':');
                    builder.Scheme = "http";
                    builder.Host = target[0];
                    builder.Port = target.Length > 1 ? int.Parse(target[1]) : 80;
                    return builder.Uri;
                }
            }
            if (builder.Host == "localhost" || builder.Host == "127.0.0.1")
            {
                return builder.Uri;
            }
            throw new HttpRequestException("Could not resolve host: " + builder.Host + " (not named in UNITY_HOSTS)");
        }

        private async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    _bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                    return;
                }
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Route(url));
                request.Headers.Host = new Uri(url).Authority;
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    string contentType = "application/x-www-form-urlencoded";
                    if (headers != null && headers.TryGetValue("Content-Type", out string given))
                    {
                        contentType = given;
                    }
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                _error = e.InnerException?.Message ?? e.Message;
            }
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int value)
        {
            AddField(fieldName, value.ToString());
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); }
        }
    }

    /// <summary>
    /// Keeps what LoadFromCacheOrDownload downloaded on disk, as Unity does: one file per address and version in the folder
    /// UnityCache of Application.persistentDataPath, so it stays across starts of the player.
    /// </summary>
    public static class Caching
    {
        private static readonly object _lock = new object();

        private static string Folder
        {
            get { return Path.Combine(Application.persistentDataPath, "UnityCache"); }
        }

        public static bool IsVersionCached(string url, int version)
        {
            lock (_lock)
            {
                return File.Exists(FilePath(url, version));
            }
        }

        public static bool ClearCache()
        {
            lock (_lock)
            {
                if (Directory.Exists(Folder))
                {
                    Directory.Delete(Folder, true);
                }
            }
            return true;
        }

        internal static byte[] Get(string url, int version)
        {
            lock (_lock)
            {
                string file = FilePath(url, version);
                return File.Exists(file) ? File.ReadAllBytes(file) : null;
            }
        }

        internal static void Add(string url, int version, byte[] bytes)
        {
            lock (_lock)
            {
                Directory.CreateDirectory(Folder);
                File.WriteAllBytes(FilePath(url, version), bytes);
            }
        }

        /// <summary>The file of that address and version: the version, then the address escaped (so "/" and ":" are kept apart from "_").</summary>
        private static string FilePath(string url, int version)
        {
            return Path.Combine(Folder, version + "_" + Uri.EscapeDataString(url));
        }
    }
}
