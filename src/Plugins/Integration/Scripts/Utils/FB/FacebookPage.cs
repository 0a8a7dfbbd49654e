/*
 * Reads the paging cursor of a Graph list response, keeping only the next-page URL.
 */
using JsonObject;

public class FacebookPage {
    public string next;

    public FacebookPage() {
    }

    public void ReadFromJson(JSON json) {
        next = json.ToString("next");
    }
}
