/*
 * Parses a Graph list response into one FacebookSocialProfile per element of data, plus its paging
 * cursor. The constructor creates paging so that ReadFromJson can fill it in place.
 */
using JsonObject;

public class FacebookProfileList {
    public FacebookSocialProfile[] data;
    public FacebookPage paging;

    public FacebookProfileList() {
        paging = new FacebookPage();
    }

    public void ReadFromJson(JSON json) {
        paging.ReadFromJson(json.ToJSON("paging"));
        JSON[] dataJson = json.ToArray<JSON>("data");
        data = new FacebookSocialProfile[dataJson.Length];
        for(int i = 0; i < data.Length; i++) {
            data[i] = new FacebookSocialProfile();
            data[i].ReadFromJson(dataJson[i]);
        }
    }
}
