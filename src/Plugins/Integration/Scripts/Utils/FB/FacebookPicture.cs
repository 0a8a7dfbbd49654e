/*
 * Wraps a Graph picture object. ReadFromJson always creates data and fills it from the nested data
 * object.
 */
using JsonObject;

public class FacebookPicture {
	public FacebookPictureData data;
    public FacebookPicture() {
    }

    public void ReadFromJson(JSON json) {
        data = new FacebookPictureData();
        data.ReadFromJson(json.ToJSON("data"));
    }
}
