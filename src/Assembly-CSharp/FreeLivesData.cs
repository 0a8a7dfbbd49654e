/*
 * Holds the free-lives request count and the time it was last checked, and converts both to and
 * from a JSON object under two keys.
 */
using System;
using JsonObject;

public class FreeLivesData
{
    private const string CHECK_TIME_KEY = "CheckTime";
    private const string ATTEMPTS_COUNT_KEY = "AttemptsCount";

    public DateTime CheckTime;
    public int AttemptsCount;

    public FreeLivesData()
    {
        // A fresh record starts at the current time with zero attempts.
        CheckTime = DateTime.Now;
    }

    public FreeLivesData(JSON json)
    {
        CheckTime = DateTime.Parse(json.ToString(CHECK_TIME_KEY));
        AttemptsCount = json.ToInt(ATTEMPTS_COUNT_KEY);
    }

    public JSON ToJsonObject()
    {
        JSON json = new JSON();
        json.fields.Add(CHECK_TIME_KEY, CheckTime);
        json.fields.Add(ATTEMPTS_COUNT_KEY, AttemptsCount);
        return json;
    }
}
