/*
 * Stores each kind of player data as one JSON string under its own PlayerPrefs key and rebuilds it
 * on read. Readers create a fresh object and let it fill itself from the stored JSON, which is
 * empty when the key was never written. Every write calls PlayerPrefs.Save at once. Offer data
 * gets one key per offer id, and the ad session count is wrapped in a one-field object.
 */
using JsonObject;
using UnityEngine;
using ViralDataModel;

public static class PlayerPrefsSaver
{
    private const string USER_DATA_KEY = "UserData";
    private const string USER_OPTIONS_KEY = "UserOptions";
    private const string VIRAL_DATA_KEY = "ViralData";
    private const string SOCIAL_DATA_KEY = "SocialData";
    private const string SOCIAL_DATA_CONTAINER_KEY = "SocialDataContainer";
    private const string GAME_ACHIEVEMENTS_DATA_KEY = "GameAchievementsData";
    private const string GAME_CENTER_DATA_KEY = "GameCenterData";
    private const string OFFER_WALL_CACHE_DATA_KEY = "OfferWallCacheData";
    private const string AD_DATA_KEY = "AdData";
    private const string AD_SESSIONS_KEY = "sessions";
    /// <summary>
    /// The offer id is appended to this prefix, so offer "a" is kept under UserOfferData_a.
    /// </summary>
    private const string USER_OFFER_DATA_KEY = "UserOfferData_";

    #region User

    public static UserData ReadUserData()
    {
        var data = new UserData();
        data.ReadFromJson(Read(USER_DATA_KEY));
        return data;
    }

    public static void WriteUserData(UserData data)
    {
        Write(USER_DATA_KEY, data.ToJsonObject().serialized);
    }

    public static UserOptions ReadUserOptions()
    {
        var options = new UserOptions();
        options.ReadFromJson(Read(USER_OPTIONS_KEY));
        return options;
    }

    public static void WriteUserOptions(UserOptions options)
    {
        Write(USER_OPTIONS_KEY, options.ToJsonObject().serialized);
    }

    #endregion

    #region Social

    public static SocialData ReadSocialData()
    {
        var data = new SocialData();
        data.ReadFromJson(Read(SOCIAL_DATA_KEY));
        return data;
    }

    public static void WriteSocialData(SocialData data)
    {
        // Social and viral data serialize themselves to a string. The other types hand back a JSON
        // object, and its serialized text is what gets stored.
        Write(SOCIAL_DATA_KEY, data.ToJsonString());
    }

    public static SocialDataContainer ReadSocialDataContainer(SocialNetworkType type)
    {
        var container = new SocialDataContainer();
        // Unlike Read, this passes the raw string to the container together with the network type,
        // and a missing key yields "{}" rather than an empty string.
        container.ReadFromJson(PlayerPrefs.GetString(SOCIAL_DATA_CONTAINER_KEY, "{}"), type);
        return container;
    }

    public static void WriteSocialDataContainer(SocialDataContainer container)
    {
        Write(SOCIAL_DATA_CONTAINER_KEY, container.ToJsonString());
    }

    public static void ClearSocialDataContainer()
    {
        // Removes the key outright, so the next ReadSocialDataContainer gets the "{}" default.
        PlayerPrefs.DeleteKey(SOCIAL_DATA_CONTAINER_KEY);
        PlayerPrefs.Save();
    }

    public static ViralData ReadViralData()
    {
        var data = new ViralData();
        // Without a saved value, ReadFromJson is not called, so the data keeps the defaults of a
        // new ViralData.
        if (PlayerPrefs.HasKey(VIRAL_DATA_KEY))
        {
            data.ReadFromJson(PlayerPrefs.GetString(VIRAL_DATA_KEY));
        }

        return data;
    }

    public static void WriteViralData(ViralData data)
    {
        Write(VIRAL_DATA_KEY, data.ToJsonString());
    }

    #endregion

    #region Achievements

    public static GameAchievementsData ReadGameAchievementsData()
    {
        var data = new GameAchievementsData();
        data.ReadFromJson(Read(GAME_ACHIEVEMENTS_DATA_KEY));
        return data;
    }

    public static void WriteGameAchievementsData(GameAchievementsData data)
    {
        Write(GAME_ACHIEVEMENTS_DATA_KEY, data.ToJsonObject().serialized);
    }

    public static GameCenterData ReadGameCenterData()
    {
        var data = new GameCenterData();
        data.ReadFromJson(Read(GAME_CENTER_DATA_KEY));
        return data;
    }

    public static void WriteGameCenterData(GameCenterData data)
    {
        Write(GAME_CENTER_DATA_KEY, data.ToJsonObject().serialized);
    }

    #endregion

    #region Offers and ads

    public static T GetUserOfferData<T>(string offerId) where T : BaseUserOfferData, new()
    {
        // The new() constraint lets each offer type be built and then filled from its own key.
        // Offers that were never written read from an empty string.
        var data = new T();
        data.ReadFromJson(Read(USER_OFFER_DATA_KEY + offerId));
        return data;
    }

    public static void WriteUserOfferData(string offerId, BaseUserOfferData data)
    {
        Write(USER_OFFER_DATA_KEY + offerId, data.ToJsonObject().serialized);
    }

    public static OfferWallCacheData ReadOfferWallCacheData()
    {
        var data = new OfferWallCacheData();
        data.ReadFromJson(Read(OFFER_WALL_CACHE_DATA_KEY));
        return data;
    }

    public static void WriteOfferWallCacheData(OfferWallCacheData data)
    {
        Write(OFFER_WALL_CACHE_DATA_KEY, data.ToJsonObject().serialized);
    }

    public static int ReadAdData()
    {
        return Read(AD_DATA_KEY).ToInt(AD_SESSIONS_KEY);
    }

    public static void WriteAdData(int adSessions)
    {
        // Wraps the count as {"sessions": n} so it reads back through the same path as the other
        // JSON data.
        JSON json = new JSON();
        json.fields.Add(AD_SESSIONS_KEY, adSessions);
        Write(AD_DATA_KEY, json.serialized);
    }

    #endregion

    private static JSON Read(string key)
    {
        // A missing key is passed on as an empty string rather than null.
        return new JSON(PlayerPrefs.GetString(key, string.Empty));
    }

    private static void Write(string key, string json)
    {
        // Each write is saved to disk immediately, so many writes in a row each pay for a save.
        PlayerPrefs.SetString(key, json);
        PlayerPrefs.Save();
    }
}
