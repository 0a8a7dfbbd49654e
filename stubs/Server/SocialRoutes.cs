// Routes of the local stand-in server for the social networks the game signs in with: VK (oauth.vk.com, api.vk.com,
// and the game's relay wordgame.example that uploads a picture to VK's upload address for a wall post),
// OK (www.odnoklassniki.ru, api.odnoklassniki.ru, connect.ok.ru) and Facebook (www.facebook.com dialogs,
// graph.facebook.com), plus the avatar pictures (pp.userapi.com, i.mycdn.me, graph.facebook.com/<id>/picture).
// The players, their ids on each network, their friends and who plays the game come from social/players.json in the
// data folder, the avatars from social/avatars/<name>.png. Sign-in and dialog pages answer the player the browser is
// signed in as (the cookie "user" the stand-in browser sends): a redirect to where the caller waits, carrying a token,
// a code or the result; with nobody signed in, the login page, which the browser takes as closed. Sessions (with the
// lifetimes of players.json), OK codes and refresh tokens, VK request confirmations, uploaded wall photos and group
// members are kept from what was sent while the server runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

public static partial class StandInServer
{
    private const string VkBlankPage = "https://oauth.vk.com/blank.html";

    private static readonly object _socialLock = new object();
    private static readonly Dictionary<string, SocialSession> _socialSessions = new Dictionary<string, SocialSession>();
    private static readonly Dictionary<string, SocialSession> _okGrants = new Dictionary<string, SocialSession>();
    private static readonly Dictionary<string, string> _vkPendingConfirmations = new Dictionary<string, string>();
    private static readonly HashSet<string> _vkConfirmedRequests = new HashSet<string>();
    private static readonly HashSet<string> _vkGroupMembers = new HashSet<string>();
    private static readonly Dictionary<string, string> _vkUploadedPhotos = new Dictionary<string, string>();
    private static List<SocialPlayer> _socialPlayers;
    private static JsonObject _tokenLifetimes;
    private static int _socialCounter;

    private static void MapSocialRoutes()
    {
        Map("oauth.vk.com", "/", VkPage);
        Map("api.vk.com", "/method/", VkMethod);
        Map("pp.userapi.com", "/photo/", c => AvatarAnswer(c, SocialPlayerById("vk", Path.GetFileNameWithoutExtension(c.Request.Path.Value))));
        Map("wordgame.example", "/PostImage.ashx", VkUploadPicture);
        Map("www.odnoklassniki.ru", "/oauth/authorize", OkAuthorize);
        Map("api.odnoklassniki.ru", "/oauth/token.do", OkToken);
        Map("api.odnoklassniki.ru", "/fb.do", OkMethod);
        Map("connect.ok.ru", "/dk", OkWidget);
        Map("i.mycdn.me", "/image", c => AvatarAnswer(c, SocialPlayerById("ok", c.Request.Query["id"])));
        Map("www.facebook.com", "/dialog/", FbDialog);
        Map("graph.facebook.com", "/", FbGraph);
    }

    #region VK

    private static async Task VkPage(HttpContext c)
    {
        string path = c.Request.Path.Value;
        SocialPlayer player = CookiePlayer(c);
        if (path == "/blank.html")
        {
            await c.Response.WriteAsync("");
        }
        else if (path == "/authorize" && player != null)
        {
            string token = NewSocialSession("vk", player);
            string redirect = SocialQuery(c, "redirect_uri", VkBlankPage);
            c.Response.Redirect(redirect + "#access_token=" + token + "&expires_in=" + TokenLifetime("vk") + "&user_id=" + player.Id("vk"));
        }
        else if (path == "/confirm" && player != null)
        {
            lock (_socialLock)
            {
                string request;
                if (_vkPendingConfirmations.Remove(SocialQuery(c, "id", ""), out request))
                {
                    _vkConfirmedRequests.Add(request);
                }
            }
            c.Response.Redirect(VkBlankPage + "#success=1");
        }
        else if (path == "/authorize" || path == "/confirm")
        {
            await SignInPage(c, "VK");
        }
        else
        {
            c.Response.StatusCode = 404;
        }
    }

    private static async Task VkMethod(HttpContext c)
    {
        string method = c.Request.Path.Value.Substring("/method/".Length);
        Dictionary<string, string> p = await SocialFields(c);
        string groupId = SocialField(p, "group_id");
        if (method == "groups.isMember")
        {
            bool member;
            lock (_socialLock)
            {
                SocialPlayers();
                member = _vkGroupMembers.Contains(groupId + " " + SocialField(p, "user_id"));
            }
            await AnswerSocialJson(c, new JsonObject { ["response"] = member ? 1 : 0 });
            return;
        }

        bool expired;
        SocialSession session = FindSocialSession("vk", SocialField(p, "access_token"), out expired);
        if (session == null)
        {
            await AnswerSocialJson(c, VkError(5, "User authorization failed: invalid access_token."));
            return;
        }
        SocialPlayer player = session.Player;
        switch (method)
        {
            case "users.get":
                string ids = SocialField(p, "user_ids");
                IEnumerable<SocialPlayer> users = ids.Length == 0
                    ? new[] { player }
                    : ids.Split(',').Select(id => SocialPlayerById("vk", id.Trim())).Where(u => u != null);
                await AnswerSocialJson(c, new JsonObject { ["response"] = new JsonArray(users.Select(VkProfile).ToArray()) });
                break;
            case "friends.getAppUsers":
            case "friends.get":
                bool appOnly = method == "friends.getAppUsers";
                JsonNode[] friendIds = SocialFriends(player).Where(f => f.AppUser || !appOnly).Select(f => VkId(f)).ToArray();
                await AnswerSocialJson(c, new JsonObject { ["response"] = new JsonArray(friendIds) });
                break;
            case "apps.sendRequest":
                await VkSendRequest(c, p, session);
                break;
            case "wall.post":
                int postId = NextSocialId();
                // The post is only printed to the console and is not kept, unlike VK, where
                // wall.post publishes a post that later calls can read back; OK's topic widget and
                // Facebook's feed dialog below behave the same way.
                Console.WriteLine("[vk] wall post " + postId + " by " + player.Name + ": " + SocialField(p, "message") + " [" + SocialField(p, "attachments") + "]");
                await AnswerSocialJson(c, new JsonObject { ["response"] = new JsonObject { ["post_id"] = postId } });
                break;
            case "photos.getWallUploadServer":
                await AnswerSocialJson(c, new JsonObject { ["response"] = new JsonObject { ["upload_url"] = "https://pu.vk.com/upload.php?act=do_add&mid=" + player.Id("vk"), ["aid"] = -14, ["mid"] = VkId(player) } });
                break;
            case "photos.saveWallPhoto":
                string picture;
                lock (_socialLock)
                {
                    _vkUploadedPhotos.TryGetValue(SocialField(p, "photo"), out picture);
                }
                if (picture == null)
                {
                    await AnswerSocialJson(c, VkError(100, "One of the parameters specified was missing or invalid: photo is undefined"));
                    break;
                }
                int photoId = NextSocialId();
                Console.WriteLine("[vk] wall photo " + photoId + " by " + player.Name + ": " + picture);
                await AnswerSocialJson(c, new JsonObject { ["response"] = new JsonArray(new JsonObject { ["pid"] = photoId, ["id"] = "photo" + player.Id("vk") + "_" + photoId, ["owner_id"] = VkId(player) }) });
                break;
            case "groups.join":
                lock (_socialLock)
                {
                    _vkGroupMembers.Add(groupId + " " + player.Id("vk"));
                }
                await AnswerSocialJson(c, new JsonObject { ["response"] = 1 });
                break;
            default:
                await AnswerSocialJson(c, VkError(3, "Unknown method passed"));
                break;
        }
    }

    /// <summary>
    /// A session's first request to a friend needs the player's confirmation in the VK page (error 17); the same call then
    /// succeeds, and so do the session's later requests.
    /// </summary>
    private static async Task VkSendRequest(HttpContext c, Dictionary<string, string> p, SocialSession session)
    {
        SocialPlayer target = SocialPlayerById("vk", SocialField(p, "user_id"));
        if (target == null)
        {
            await AnswerSocialJson(c, VkError(100, "One of the parameters specified was missing or invalid: user_id is undefined"));
            return;
        }
        string request = session.Token + " " + target.Name + " " + SocialField(p, "type") + " " + SocialField(p, "text");
        bool confirmed;
        string confirmation = Guid.NewGuid().ToString("N");
        lock (_socialLock)
        {
            confirmed = session.Validated || _vkConfirmedRequests.Remove(request);
            session.Validated = confirmed;
            if (!confirmed)
            {
                _vkPendingConfirmations[confirmation] = request;
            }
        }
        if (!confirmed)
        {
            JsonObject error = VkError(17, "Validation required: please open redirect_uri in browser");
            error["error"]["redirect_uri"] = "https://oauth.vk.com/confirm?id=" + confirmation;
            await AnswerSocialJson(c, error);
            return;
        }
        int requestId = NextSocialId();
        Console.WriteLine("[vk] " + SocialField(p, "type") + " " + requestId + " from " + session.Player.Name + " to " + target.Name + ": " + SocialField(p, "text"));
        await AnswerSocialJson(c, new JsonObject { ["response"] = requestId });
    }

    /// <summary>The game's relay: uploads the picture src to VK's upload address dst and answers what VK's upload server answers.</summary>
    private static async Task VkUploadPicture(HttpContext c)
    {
        if (SocialQuery(c, "src", "").Length == 0 || !SocialQuery(c, "dst", "").StartsWith("https://pu.vk.com/"))
        {
            c.Response.StatusCode = 400;
            return;
        }
        // Nothing is downloaded from src or sent to dst, unlike a real upload to VK's upload
        // server. The src address itself is kept under a made-up photo name, and
        // photos.saveWallPhoto later looks it up by that name.
        string photo = "upload" + NextSocialId();
        lock (_socialLock)
        {
            _vkUploadedPhotos[photo] = SocialQuery(c, "src", "");
        }
        await AnswerSocialJson(c, new JsonObject { ["server"] = 1, ["photo"] = photo, ["hash"] = "h" + photo });
    }

    /// <summary>
    /// VK's own error object also lists the call's parameters under request_params; this stub
    /// leaves them out.
    /// </summary>
    private static JsonObject VkError(int code, string message)
    {
        return new JsonObject { ["error"] = new JsonObject { ["error_code"] = code, ["error_msg"] = message } };
    }

    private static JsonNode VkId(SocialPlayer player)
    {
        long id;
        return long.TryParse(player.Id("vk"), out id) ? JsonValue.Create(id) : JsonValue.Create(player.Id("vk"));
    }

    private static JsonNode VkProfile(SocialPlayer player)
    {
        JsonObject profile = new JsonObject
        {
            ["id"] = VkId(player),
            ["first_name"] = player.FirstName,
            ["last_name"] = player.LastName,
            ["photo_medium"] = "https://pp.userapi.com/photo/" + player.Id("vk") + ".png",
            ["sex"] = player.Sex == "female" ? 1 : player.Sex == "male" ? 2 : 0,
            ["city"] = new JsonObject { ["title"] = player.City },
            ["country"] = new JsonObject { ["title"] = player.Country }
        };
        DateTime birthday;
        if (DateTime.TryParse(player.Birthday, out birthday))
        {
            profile["bdate"] = birthday.Day + "." + birthday.Month + "." + birthday.Year;
        }
        return profile;
    }

    #endregion

    #region OK

    private static async Task OkAuthorize(HttpContext c)
    {
        SocialPlayer player = CookiePlayer(c);
        if (player == null)
        {
            await SignInPage(c, "OK");
            return;
        }
        string code = Guid.NewGuid().ToString("N");
        lock (_socialLock)
        {
            _okGrants["code " + code] = new SocialSession { Network = "ok", Player = player };
        }
        string redirect = SocialQuery(c, "redirect_uri", "");
        c.Response.Redirect(redirect + (redirect.Contains('?') ? "&" : "?") + "code=" + code);
    }

    /// <summary>Gives an access token for a login page's code, or a new one for a refresh token.</summary>
    private static async Task OkToken(HttpContext c)
    {
        Dictionary<string, string> p = await SocialFields(c);
        bool refresh = SocialField(p, "grant_type") == "refresh_token";
        string grantKey = refresh ? "refresh " + SocialField(p, "refresh_token") : "code " + SocialField(p, "code");
        SocialSession grant;
        lock (_socialLock)
        {
            if (_okGrants.TryGetValue(grantKey, out grant) && !refresh)
            {
                _okGrants.Remove(grantKey);
            }
        }
        if (grant == null)
        {
            c.Response.StatusCode = 400;
            await AnswerSocialJson(c, refresh
                ? new JsonObject { ["error"] = "access_denied", ["error_description"] = "Logout all" }
                : new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "Expired code" });
            return;
        }
        JsonObject answer = new JsonObject
        {
            ["access_token"] = NewSocialSession("ok", grant.Player),
            ["token_type"] = "session",
            ["expires_in"] = TokenLifetime("ok").ToString()
        };
        if (!refresh)
        {
            // The refresh token is kept for as long as the server runs and can be used any number
            // of times, unlike OK, whose refresh tokens run out after 30 days.
            string refreshToken = Guid.NewGuid().ToString("N");
            lock (_socialLock)
            {
                _okGrants["refresh " + refreshToken] = grant;
            }
            answer["refresh_token"] = refreshToken;
        }
        await AnswerSocialJson(c, answer);
    }

    private static async Task OkMethod(HttpContext c)
    {
        Dictionary<string, string> p = await SocialFields(c);
        bool expired;
        // Only access_token is read here. The application_key and sig that OK's REST API requires
        // with each call are not checked, so a call with a wrong or missing signature still gets
        // an answer.
        SocialSession session = FindSocialSession("ok", SocialField(p, "access_token"), out expired);
        if (session == null)
        {
            await AnswerSocialJson(c, expired
                ? OkError(102, "PARAM_SESSION_EXPIRED : Session expired")
                : OkError(103, "PARAM_SESSION_KEY : Invalid session key"));
            return;
        }
        switch (SocialField(p, "method"))
        {
            case "users.getCurrentUser":
                await AnswerSocialJson(c, OkProfile(session.Player));
                break;
            case "friends.getAppUsers":
                JsonNode[] appUsers = SocialFriends(session.Player).Where(f => f.AppUser).Select(f => (JsonNode)f.Id("ok")).ToArray();
                await AnswerSocialJson(c, new JsonObject { ["uids"] = new JsonArray(appUsers) });
                break;
            case "friends.get":
                await AnswerSocialJson(c, new JsonArray(SocialFriends(session.Player).Select(f => (JsonNode)f.Id("ok")).ToArray()));
                break;
            case "users.getInfo":
                IEnumerable<SocialPlayer> users = SocialField(p, "uids").Split(',').Select(id => SocialPlayerById("ok", id.Trim())).Where(u => u != null);
                await AnswerSocialJson(c, new JsonArray(users.Select(OkProfile).ToArray()));
                break;
            default:
                await AnswerSocialJson(c, OkError(3, "METHOD : Method not found"));
                break;
        }
    }

    /// <summary>The media topic widget: posts as the signed-in player and goes back to st.return with the result.</summary>
    private static async Task OkWidget(HttpContext c)
    {
        SocialPlayer player = CookiePlayer(c);
        if (player == null || SocialQuery(c, "st.cmd", "") != "WidgetMediatopicPost")
        {
            await SignInPage(c, "OK");
            return;
        }
        Console.WriteLine("[ok] topic " + NextSocialId() + " by " + player.Name + " (app " + SocialQuery(c, "st.app", "") + "): " + SocialQuery(c, "st.attachment", ""));
        c.Response.Redirect(SocialQuery(c, "st.return", "") + "?result=" + Uri.EscapeDataString("{\"type\":\"success\"}"));
    }

    private static JsonObject OkError(int code, string message)
    {
        return new JsonObject { ["error_code"] = code, ["error_msg"] = message, ["error_data"] = null };
    }

    private static JsonNode OkProfile(SocialPlayer player)
    {
        return new JsonObject
        {
            ["uid"] = player.Id("ok"),
            ["first_name"] = player.FirstName,
            ["last_name"] = player.LastName,
            ["name"] = player.FirstName + " " + player.LastName,
            ["gender"] = player.Sex,
            ["birthday"] = player.Birthday,
            ["pic_1"] = "https://i.mycdn.me/image?id=" + player.Id("ok")
        };
    }

    #endregion

    #region Facebook

    private static async Task FbDialog(HttpContext c)
    {
        string dialog = c.Request.Path.Value.Substring("/dialog/".Length);
        SocialPlayer player = CookiePlayer(c);
        string redirect = SocialQuery(c, "redirect_uri", "");
        if (player == null)
        {
            await SignInPage(c, "Facebook");
            return;
        }
        if (dialog == "oauth")
        {
            c.Response.Redirect(redirect + "#access_token=" + NewSocialSession("fb", player) + "&expires_in=" + TokenLifetime("fb") + "&user_id=" + player.Id("fb"));
            return;
        }
        bool expired;
        SocialSession session = FindSocialSession("fb", SocialQuery(c, "access_token", ""), out expired);
        if (session == null)
        {
            c.Response.StatusCode = 400;
            await AnswerSocialJson(c, FbError("Invalid OAuth access token.", 190));
            return;
        }
        int id = NextSocialId();
        switch (dialog)
        {
            case "apprequests":
                if (SocialQuery(c, "to", "").Length == 0)
                {
                    // Nobody ticked: the dialog sends nothing and closes as cancelled.
                    c.Response.Redirect(redirect + "?error_code=4201&error_message=" + Uri.EscapeDataString("User canceled the Dialog flow"));
                    break;
                }
                Console.WriteLine("[fb] app request " + id + " from " + session.Player.Name + " to " + SocialQuery(c, "to", "") + ": " + SocialQuery(c, "message", ""));
                c.Response.Redirect(redirect + "?request=" + id + "&to=" + Uri.EscapeDataString(SocialQuery(c, "to", "")));
                break;
            case "feed":
                Console.WriteLine("[fb] post " + id + " by " + session.Player.Name + ": " + SocialQuery(c, "description", "") + " " + SocialQuery(c, "link", ""));
                c.Response.Redirect(redirect + "?post_id=" + session.Player.Id("fb") + "_" + id);
                break;
            default:
                c.Response.StatusCode = 404;
                break;
        }
    }

    private static async Task FbGraph(HttpContext c)
    {
        List<string> parts = c.Request.Path.Value.Trim('/').Split('/').ToList();
        if (parts.Count > 0 && Regex.IsMatch(parts[0], @"^v\d+\.\d+$"))
        {
            parts.RemoveAt(0);
        }
        if (parts.Count == 2 && parts[1] == "picture")
        {
            await AvatarAnswer(c, SocialPlayerById("fb", parts[0]));
            return;
        }
        bool expired;
        SocialSession session = FindSocialSession("fb", SocialQuery(c, "access_token", ""), out expired);
        if (session == null)
        {
            c.Response.StatusCode = 400;
            await AnswerSocialJson(c, FbError(expired ? "Error validating access token: Session has expired." : "Invalid OAuth access token.", 190));
            return;
        }
        string query = string.Join("/", parts);
        if (query == "me")
        {
            // The whole profile is sent whatever the fields parameter asks for. The Graph API
            // instead gives only id and name when no fields are asked for, and otherwise only the
            // fields asked for; the friend lists below differ in the same way.
            await AnswerSocialJson(c, FbProfile(session.Player));
        }
        else if (query == "me/friends" || query == "me/invitable_friends")
        {
            bool installed = query == "me/friends";
            JsonNode[] friends = SocialFriends(session.Player).Where(f => f.AppUser == installed).Select(f =>
            {
                JsonObject profile = FbProfile(f);
                if (installed)
                {
                    profile["installed"] = true;
                }
                return (JsonNode)profile;
            }).ToArray();
            // Paging is always empty and every friend comes in one answer, unlike the Graph API,
            // which splits long lists into pages with cursors.
            await AnswerSocialJson(c, new JsonObject { ["data"] = new JsonArray(friends), ["paging"] = new JsonObject() });
        }
        else
        {
            c.Response.StatusCode = 404;
            await AnswerSocialJson(c, FbError("Unknown path components: /" + query, 2500));
        }
    }

    private static JsonObject FbError(string message, int code)
    {
        return new JsonObject { ["error"] = new JsonObject { ["message"] = message, ["type"] = "OAuthException", ["code"] = code } };
    }

    private static JsonObject FbProfile(SocialPlayer player)
    {
        return new JsonObject
        {
            ["id"] = player.Id("fb"),
            ["name"] = player.FirstName + " " + player.LastName,
            ["first_name"] = player.FirstName,
            ["last_name"] = player.LastName,
            ["gender"] = player.Sex,
            ["picture"] = new JsonObject
            {
                ["data"] = new JsonObject { ["url"] = "https://graph.facebook.com/" + player.Id("fb") + "/picture", ["is_silhouette"] = false }
            }
        };
    }

    #endregion

    #region Players and sessions

    private static List<SocialPlayer> SocialPlayers()
    {
        lock (_socialLock)
        {
            if (_socialPlayers == null)
            {
                JsonObject data = JsonNode.Parse(File.ReadAllText(Path.Combine(DataFolder, "social", "players.json"))).AsObject();
                _tokenLifetimes = data["token_lifetime_seconds"].AsObject();
                _socialPlayers = data["players"].AsArray().Select(node => new SocialPlayer(node.AsObject())).ToList();
                foreach (SocialPlayer player in _socialPlayers)
                {
                    foreach (string group in player.VkGroups)
                    {
                        _vkGroupMembers.Add(group + " " + player.Id("vk"));
                    }
                }
            }
            return _socialPlayers;
        }
    }

    private static SocialPlayer SocialPlayerById(string network, string id)
    {
        return SocialPlayers().FirstOrDefault(p => !string.IsNullOrEmpty(id) && p.Id(network) == id);
    }

    /// <summary>The player's friends: those the player names and those who name the player.</summary>
    private static List<SocialPlayer> SocialFriends(SocialPlayer player)
    {
        return SocialPlayers().Where(p => p != player && (player.Friends.Contains(p.Name) || p.Friends.Contains(player.Name))).ToList();
    }

    private static SocialPlayer CookiePlayer(HttpContext c)
    {
        string name = c.Request.Cookies["user"];
        return SocialPlayers().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    private static int TokenLifetime(string network)
    {
        SocialPlayers();
        return (int)_tokenLifetimes[network];
    }

    private static string NewSocialSession(string network, SocialPlayer player)
    {
        SocialSession session = new SocialSession
        {
            Network = network,
            Player = player,
            Token = Guid.NewGuid().ToString("N"),
            Expires = DateTime.UtcNow.AddSeconds(TokenLifetime(network))
        };
        lock (_socialLock)
        {
            _socialSessions[session.Token] = session;
        }
        return session.Token;
    }

    /// <summary>The live session of token on network; null (expired tells whether it was one that ran out) otherwise.</summary>
    private static SocialSession FindSocialSession(string network, string token, out bool expired)
    {
        SocialSession session;
        lock (_socialLock)
        {
            _socialSessions.TryGetValue(token ?? "", out session);
        }
        if (session == null || session.Network != network)
        {
            expired = false;
            return null;
        }
        expired = session.Expires <= DateTime.UtcNow;
        return expired ? null : session;
    }

    private static int NextSocialId()
    {
        lock (_socialLock)
        {
            return ++_socialCounter;
        }
    }

    private static async Task AvatarAnswer(HttpContext c, SocialPlayer player)
    {
        string file = player == null ? null : Path.Combine(DataFolder, "social", "avatars", player.Name + ".png");
        if (file == null || !File.Exists(file))
        {
            c.Response.StatusCode = 404;
            return;
        }
        c.Response.ContentType = "image/png";
        await c.Response.Body.WriteAsync(await File.ReadAllBytesAsync(file));
    }

    /// <summary>
    /// The page carries no input fields, so nobody can sign in through it, unlike the networks' own
    /// login forms; in this stub a player counts as signed in only through the browser's user
    /// cookie.
    /// </summary>
    private static async Task SignInPage(HttpContext c, string network)
    {
        c.Response.ContentType = "text/html; charset=utf-8";
        await c.Response.WriteAsync("<html><body><form method=\"post\">Sign in to " + network + ": login, password</form></body></html>");
    }

    #endregion

    #region Requests and answers

    private static string SocialQuery(HttpContext c, string key, string fallback)
    {
        string value = c.Request.Query[key];
        return string.IsNullOrEmpty(value) ? fallback : value;
    }

    /// <summary>The query and form fields of the request.</summary>
    private static async Task<Dictionary<string, string>> SocialFields(HttpContext c)
    {
        Dictionary<string, string> result = c.Request.Query.ToDictionary(q => q.Key, q => q.Value.ToString());
        if (c.Request.HasFormContentType)
        {
            foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> field in await c.Request.ReadFormAsync())
            {
                result[field.Key] = field.Value.ToString();
            }
        }
        return result;
    }

    private static string SocialField(Dictionary<string, string> p, string key)
    {
        string value;
        return p.TryGetValue(key, out value) ? value : "";
    }

    private static async Task AnswerSocialJson(HttpContext c, JsonNode answer)
    {
        c.Response.ContentType = "application/json; charset=utf-8";
        await c.Response.WriteAsync(answer.ToJsonString());
    }

    #endregion

    private class SocialPlayer
    {
        private readonly JsonObject _data;

        public SocialPlayer(JsonObject data)
        {
            _data = data;
            Friends = data["friends"].AsArray().Select(f => (string)f).ToList();
            VkGroups = (data["vk_groups"] ?? new JsonArray()).AsArray().Select(g => (string)g).ToList();
        }

        public string Name => Text("name");
        public string FirstName => Text("first_name");
        public string LastName => Text("last_name");
        public string Sex => Text("sex");
        public string Birthday => Text("birthday");
        public string City => Text("city");
        public string Country => Text("country");
        public bool AppUser => (bool?)_data["app_user"] ?? false;
        public List<string> Friends { get; }
        public List<string> VkGroups { get; }

        /// <summary>The player's id on network ("vk", "ok" or "fb").</summary>
        public string Id(string network) => Text(network);

        private string Text(string key) => _data[key]?.ToString() ?? "";
    }

    private class SocialSession
    {
        public string Network;
        public SocialPlayer Player;
        public string Token;
        public DateTime Expires;
        public bool Validated;
    }
}
