/*
 * Reads the English and Russian change notes from a JSON object into a dictionary keyed by
 * language, with one entry for each.
 */
using System.Collections.Generic;
using JsonObject;

public class AppUpdateChangesInfo
{
    private const string EN_KEY = "en";
    private const string RU_KEY = "ru";

    public Dictionary<LangType, string> Messages = new Dictionary<LangType, string>();

    public AppUpdateChangesInfo(JSON json)
    {
        Messages.Add(LangType.EN, json.ToString(EN_KEY));
        Messages.Add(LangType.RU, json.ToString(RU_KEY));
    }
}
