/// <summary>
/// Holds the Facebook access token and user id that the adapter saves between sessions. GetJson and
/// ReadFromJson use JSON keys that match the field names, so a round trip through them restores
/// both values.
/// </summary>
public class BaseAuthData {
    private const string TOKEN = "access_token";
    private const string ID = "user_id";
    public string access_token;
    public string user_id;

    public BaseAuthData() {
    }

    public void ReadFromJson(JsonObject.JSON json) {
        access_token = json.ToString(TOKEN);
        user_id = json.ToString(ID);
    }

    public JsonObject.JSON GetJson() {
        JsonObject.JSON json = new JsonObject.JSON();
        json.fields.Add(TOKEN, access_token);
        json.fields.Add(ID, user_id);
        return json;
    }
}
