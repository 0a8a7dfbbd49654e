/*
 * Holds one social network profile and converts it to and from a flat JSON object under fixed key
 * names. ReadFromJson and ToJsonObject use the same keys, and the network type is stored as its
 * int value.
 */
using JsonObject;

public class SocialProfile
{
    private const string UID_KEY = "uid";
    private const string FIRST_NAME_KEY = "first_name";
    private const string LAST_NAME_KEY = "last_name";
    private const string PICTURE_URL_KEY = "picture_url";
    private const string SEX_KEY = "sex";
    private const string AGE_KEY = "age";
    private const string CITY_KEY = "city";
    private const string COUNTRY_KEY = "country";
    private const string NETWORK_TYPE_KEY = "network_type";
    private const string IS_PLAYER_KEY = "is_player";

    public string Uid;
    public string FirstName;
    public string LastName;
    public string PictureUrl;
    public int Sex;
    public int Age;
    public string City;
    public string Country;
    public SocialNetworkType NetworkType;
    public bool IsPlayer;

    public void ReadFromJson(JSON json)
    {
        Uid = json.ToString(UID_KEY);
        FirstName = json.ToString(FIRST_NAME_KEY);
        LastName = json.ToString(LAST_NAME_KEY);
        PictureUrl = json.ToString(PICTURE_URL_KEY);
        Sex = json.ToInt(SEX_KEY);
        // Age is read as stored here, whereas the VK and OK readers compute it from a birthday.
        Age = json.ToInt(AGE_KEY);
        City = json.ToString(CITY_KEY);
        Country = json.ToString(COUNTRY_KEY);
        // Stored as an int, so 2 reads back as OK; an int outside the enum is still cast without
        // error.
        NetworkType = (SocialNetworkType)json.ToInt(NETWORK_TYPE_KEY);
        IsPlayer = json.ToBoolean(IS_PLAYER_KEY);
    }

    public JSON ToJsonObject()
    {
        JSON json = new JSON();
        json.fields.Add(UID_KEY, Uid);
        json.fields.Add(FIRST_NAME_KEY, FirstName);
        json.fields.Add(LAST_NAME_KEY, LastName);
        json.fields.Add(PICTURE_URL_KEY, PictureUrl);
        json.fields.Add(SEX_KEY, Sex);
        json.fields.Add(AGE_KEY, Age);
        json.fields.Add(CITY_KEY, City);
        json.fields.Add(COUNTRY_KEY, Country);
        json.fields.Add(NETWORK_TYPE_KEY, (int)NetworkType);
        json.fields.Add(IS_PLAYER_KEY, IsPlayer);
        return json;
    }
}
