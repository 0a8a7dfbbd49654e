// Route of the local stand-in server for the game's own server behind HttpWorker: POST https://game-server.example/api
// (and game-server-test.example, the Test choice of Resources/ServerConfig) with {"method","requestId","params"}.
// "authentication/start" keeps the progress the player sends (each level keeps the best result, opened seasons stay
// open) and answers the player's merged progress with the friends' last levels; "friends/get_best_friends_mobile"
// answers the scores of the player's friends (as sent in the last sync) on one level. It starts from
// social/game/progress.json in the data folder (progress of players of social/players.json, by name) and keeps what
// it is sent while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

public static partial class StandInServer
{
    private static readonly string[] LevelFields = { "score", "stars", "moves", "time" };

    private static readonly object _gameLock = new object();
    private static readonly Dictionary<string, JsonObject> _gamePlayers = new Dictionary<string, JsonObject>();
    private static JsonObject _gameSeeds;

    private static void MapGameServerRoutes()
    {
        Map("game-server.example", "/api", GameServerApi);
        Map("game-server-test.example", "/api", GameServerApi);
    }

    private static async Task GameServerApi(HttpContext c)
    {
        JsonObject message;
        try
        {
            message = JsonNode.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync()) as JsonObject;
        }
        catch (JsonException)
        {
            message = null;
        }
        if (message == null)
        {
            c.Response.StatusCode = 400;
            await AnswerSocialJson(c, new JsonObject { ["success"] = false, ["error"] = "the body is not a JSON object" });
            return;
        }
        string method = message["method"]?.ToString();
        JsonObject p = message["params"] as JsonObject ?? new JsonObject();
        JsonObject answer = new JsonObject
        {
            ["success"] = true,
            ["requestId"] = message["requestId"]?.DeepClone(),
            ["serverTimer"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
        };
        lock (_gameLock)
        {
            switch (method)
            {
                case "authentication/start":
                    answer["data"] = GameAuthentication(p);
                    break;
                case "friends/get_best_friends_mobile":
                    answer["data"] = GameBestFriends(p);
                    break;
                default:
                    answer["success"] = false;
                    answer["error"] = "unknown method " + method;
                    break;
            }
        }
        await AnswerSocialJson(c, answer);
    }

    private static JsonObject GameAuthentication(JsonObject p)
    {
        string type = p["type"]?.ToString() ?? "";
        string ppid = p["ppid"]?.ToString() ?? "";
        JsonObject player = GamePlayer(type, ppid, true);

        JsonObject seasons = player["seasons"].AsObject();
        foreach (KeyValuePair<string, JsonNode> sent in p["seasons"] as JsonObject ?? new JsonObject())
        {
            if (seasons[sent.Key] == null)
            {
                seasons[sent.Key] = new JsonObject { ["levels"] = new JsonObject(), ["bonus_levels"] = new JsonObject() };
            }
            MergeLevels(seasons[sent.Key].AsObject(), sent.Value as JsonObject, "levels");
            MergeLevels(seasons[sent.Key].AsObject(), sent.Value as JsonObject, "bonus_levels");
        }
        foreach (KeyValuePair<string, JsonNode> unlocked in p["unlocked_levels"] as JsonObject ?? new JsonObject())
        {
            player["unlocked_levels"][unlocked.Key] = new JsonObject { ["39"] = true };
        }
        player["friends"] = (p["friends"] as JsonArray ?? new JsonArray()).DeepClone();

        JsonArray friendsLastLevels = new JsonArray();
        foreach (JsonNode friend in player["friends"].AsArray())
        {
            JsonObject last = LastLevel(GamePlayer(type, friend?.ToString(), false));
            if (last != null)
            {
                last["ppid"] = friend.ToString();
                friendsLastLevels.Add(last);
            }
        }
        return new JsonObject
        {
            ["sync_success"] = true,
            ["player"] = new JsonObject
            {
                ["_id"] = type + ":" + ppid,
                ["ppid"] = ppid,
                ["type"] = type,
                ["first_name"] = p["first_name"]?.DeepClone(),
                ["last_name"] = p["last_name"]?.DeepClone(),
                ["seasons"] = seasons.DeepClone(),
                ["unlocked_levels"] = player["unlocked_levels"].DeepClone(),
                ["friends"] = player["friends"].DeepClone()
            },
            ["friends_last_levels"] = friendsLastLevels
        };
    }

    /// <summary>The scores on one level of the friends the player sent in the last sync.</summary>
    private static JsonArray GameBestFriends(JsonObject p)
    {
        string type = p["type"]?.ToString() ?? "";
        JsonObject player = GamePlayer(type, p["ppid"]?.ToString(), false);
        JsonArray scores = new JsonArray();
        if (player == null)
        {
            return scores;
        }
        foreach (JsonNode friend in player["friends"].AsArray())
        {
            JsonObject friendPlayer = GamePlayer(type, friend?.ToString(), false);
            JsonNode level = friendPlayer?["seasons"][p["season"]?.ToString() ?? ""]?["levels"]?[p["level"]?.ToString() ?? ""];
            if (level != null && LevelValue(level, "score") > 0)
            {
                scores.Add(new JsonObject { ["ppid"] = friend.ToString(), ["data"] = level.DeepClone() });
            }
        }
        return scores;
    }

    /// <summary>Each sent level keeps the best of what is held and what was sent, field by field.</summary>
    private static void MergeLevels(JsonObject heldSeason, JsonObject sentSeason, string kind)
    {
        if (heldSeason[kind] == null)
        {
            heldSeason[kind] = new JsonObject();
        }
        JsonObject held = heldSeason[kind].AsObject();
        foreach (KeyValuePair<string, JsonNode> sent in sentSeason?[kind] as JsonObject ?? new JsonObject())
        {
            JsonObject level = new JsonObject();
            foreach (string field in LevelFields)
            {
                level[field] = Math.Max(LevelValue(sent.Value, field), held[sent.Key] == null ? 0 : LevelValue(held[sent.Key], field));
            }
            held[sent.Key] = level;
        }
    }

    /// <summary>The furthest level the player has a score on, as {"season","level","score","stars",...}; null when none.</summary>
    private static JsonObject LastLevel(JsonObject player)
    {
        JsonObject last = null;
        int lastSeason = -1, lastLevel = -1;
        foreach (KeyValuePair<string, JsonNode> season in player?["seasons"]?.AsObject() ?? new JsonObject())
        {
            foreach (KeyValuePair<string, JsonNode> level in season.Value?["levels"] as JsonObject ?? new JsonObject())
            {
                int seasonNumber, levelNumber;
                if (!int.TryParse(season.Key, out seasonNumber) || !int.TryParse(level.Key, out levelNumber)
                    || LevelValue(level.Value, "score") <= 0
                    || seasonNumber < lastSeason || (seasonNumber == lastSeason && levelNumber < lastLevel))
                {
                    continue;
                }
                lastSeason = seasonNumber;
                lastLevel = levelNumber;
                last = new JsonObject
                {
                    ["season"] = seasonNumber,
                    ["level"] = levelNumber,
                    ["score"] = LevelValue(level.Value, "score"),
                    ["stars"] = LevelValue(level.Value, "stars"),
                    ["isLost"] = false,
                    ["isStuck"] = false
                };
            }
        }
        return last;
    }

    private static int LevelValue(JsonNode level, string field)
    {
        int value;
        return int.TryParse(level?[field]?.ToString(), out value) ? value : 0;
    }

    /// <summary>
    /// The progress held for the player of type ("vk_mobile", "ok_mobile", "fb_mobile") and ppid: what was sent, else the
    /// data folder's progress of that network id's player; a new empty one when create, else null.
    /// </summary>
    private static JsonObject GamePlayer(string type, string ppid, bool create)
    {
        string key = type + ":" + ppid;
        JsonObject player;
        if (_gamePlayers.TryGetValue(key, out player))
        {
            return player;
        }
        if (_gameSeeds == null)
        {
            string file = Path.Combine(DataFolder, "social", "game", "progress.json");
            _gameSeeds = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file))["players"].AsObject() : new JsonObject();
        }
        string network = type.Replace("_mobile", "");
        SocialPlayer socialPlayer = SocialPlayerById(network, ppid);
        JsonNode seed = socialPlayer == null ? null : _gameSeeds[socialPlayer.Name];
        if (seed == null && !create)
        {
            return null;
        }
        player = seed == null ? new JsonObject() : seed.DeepClone().AsObject();
        foreach (string part in new[] { "seasons", "unlocked_levels" })
        {
            if (player[part] == null)
            {
                player[part] = new JsonObject();
            }
        }
        if (player["friends"] == null)
        {
            player["friends"] = new JsonArray();
        }
        _gamePlayers[key] = player;
        return player;
    }
}
