/*
 * Stores when the update window was last shown, and converts that time to and from a JSON object
 * under the LastShowTime key.
 */
using System;
using JsonObject;

public class ApplicationUpdateWindowData
{
    private const string LAST_SHOW_TIME = "LastShowTime";

    public DateTime LastShowTime;

    public ApplicationUpdateWindowData(JSON json)
    {
        LastShowTime = DateTime.Parse(json.ToString(LAST_SHOW_TIME));
    }

    public ApplicationUpdateWindowData()
    {
        // Starting 24 hours in the past means a fresh install already counts as a full day since
        // the last show, so the window can appear at once.
        LastShowTime = DateTime.Now - new TimeSpan(24, 0, 0);
    }

    public JSON ToJsonObject()
    {
        JSON json = new JSON();
        json.fields.Add(LAST_SHOW_TIME, LastShowTime);
        return json;
    }
}
