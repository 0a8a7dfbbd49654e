/*
 * Holds the last time the offer window was shown under the start/unpause rule and under the
 * after-game rule, and converts both to and from a JSON object under two fixed keys.
 */
using System;
using JsonObject;

public class OffersShowData
{
    private const string LAST_SHOW_TIME_FOR_COMMON_CONDITION_KEY = "LastShowTimeForCommonCondition";
    private const string LAST_SHOW_TIME_AFTER_GAME = "LastShowTimeAfterGame";

    public DateTime LastShowTimeForCommonCondition;
    public DateTime LastShowTimeAfterGame;

    /// <summary>
    /// A new record backdates both times by one day, so neither cooldown blocks the first show.
    /// </summary>
    public OffersShowData()
    {
        LastShowTimeForCommonCondition = DateTime.Now.AddDays(-1);
        LastShowTimeAfterGame = DateTime.Now.AddDays(-1);
    }

    /// <summary>
    /// Both keys must be present and hold text that DateTime.Parse accepts, or construction throws.
    /// </summary>
    public OffersShowData(JSON json)
    {
        LastShowTimeForCommonCondition = DateTime.Parse(json.ToString(LAST_SHOW_TIME_FOR_COMMON_CONDITION_KEY));
        LastShowTimeAfterGame = DateTime.Parse(json.ToString(LAST_SHOW_TIME_AFTER_GAME));
    }

    public JSON ToJsonObject()
    {
        JSON json = new JSON();
        json.fields.Add(LAST_SHOW_TIME_FOR_COMMON_CONDITION_KEY, LastShowTimeForCommonCondition);
        json.fields.Add(LAST_SHOW_TIME_AFTER_GAME, LastShowTimeAfterGame);

        return json;
    }

}
