/*
 * Holds the picture URL and the is_silhouette flag read from a Graph picture data object.
 */
using JsonObject;

public class FacebookPictureData {
    public string url;
    public bool is_silhouette;
    public FacebookPictureData() {
    }

    public void ReadFromJson(JSON json) {
        url = json.ToString("url");
        is_silhouette = json.ToBoolean("is_silhouette");
    }
}
