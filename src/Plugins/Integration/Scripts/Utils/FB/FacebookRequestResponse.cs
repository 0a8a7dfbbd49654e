/*
 * Parses an app request result: the request id, whose presence the adapter treats as success, and
 * the recipient ids in "to".
 */
using JsonObject;

public class FacebookRequestResponse {
    public string request;
    public string[] to;
    public FacebookRequestResponse() {
    }

    public void ReadFromJson(string json) {
        JSON data = new JSON(json);
        request = data.ToString("request");
        to = data.ToArray<string>("to");
    }
}
