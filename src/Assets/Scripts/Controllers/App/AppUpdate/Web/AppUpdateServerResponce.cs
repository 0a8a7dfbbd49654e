/*
 * Unwraps the server reply by parsing the object under its data key into an AppUpdateInfo.
 */
using JsonObject;

public class AppUpdateServerResponce
{
    private const string DATA_KEY = "data";

    public AppUpdateInfo UpdateInfo;

    public AppUpdateServerResponce(JSON json)
    {
        UpdateInfo = new AppUpdateInfo(json.ToJSON(DATA_KEY));
    }
}
