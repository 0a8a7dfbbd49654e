/*
 * Holds the saved win streak and the pending-reset flag for achievements, and reads and writes
 * them as JSON fields under fixed keys.
 */
using UnityEngine;

public class GameAchievementsData {
	private const string WIN_IN_ROW_KEY = "win_in_row";
	private const string NEED_RESET_KEY = "need_reset";

	public int WinInRow;
	public bool NeedReset;

	public void ReadFromJson(JsonObject.JSON json)
	{
		WinInRow = json.ToInt (WIN_IN_ROW_KEY);
		NeedReset = json.ToBoolean (NEED_RESET_KEY);
	}

	public JsonObject.JSON ToJsonObject()
	{
		var json = new JsonObject.JSON ();
		json.fields.Add (WIN_IN_ROW_KEY, WinInRow);
		json.fields.Add (NEED_RESET_KEY, NeedReset);
		return json;
	}
}
