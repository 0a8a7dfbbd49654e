/*
 * Reads one update record from JSON: the id, platform and version strings, plus a nested changes
 * object that AppUpdateChangesInfo splits into per-language notes.
 */
using JsonObject;

public class AppUpdateInfo
{
    private const string ID_KEY = "_id";
    private const string PLATFORM_KEY = "platform";
    private const string VERSION_KEY = "version";
    private const string CHANGES_KEY = "changes";

    public string Id;
    public string Platform;
    public string Version;
    public AppUpdateChangesInfo Changes;

    public AppUpdateInfo(JSON json)
    {
        Id = json.ToString(ID_KEY);
        Platform = json.ToString(PLATFORM_KEY);
        Version = json.ToString(VERSION_KEY);
        Changes = new AppUpdateChangesInfo(json.ToJSON(CHANGES_KEY));
    }
}
