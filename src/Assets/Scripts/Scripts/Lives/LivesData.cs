/*
 * Holds the persisted lives state: the life count, when the refill timer started, when unlimited
 * lives began and for how long, and TimeToCheckRewind. One constructor gives defaults for a new
 * player, and the other rebuilds the state from JSON. ToJsonObject writes the state back under the
 * same keys, with the time strings formatted in the invariant culture.
 */
using System;
using System.Globalization;

public class LivesData
{
	private const string LIVES_COUNT_KEY = "LivesCount";
	private const string LIVES_TIMER_START_TIME_KEY = "LivesTimerStartTime";
	private const string UNLIMITED_LIVES_START_TIMER_TIME_KEY = "UnlimitedLivesStartTimerTime";
	private const string UNLIMITED_LIVES_DURATION_KEY = "UnlimitedLivesDuration";
	private const string TIME_TO_CHECK_REWIND_KEY = "TimeToCheckRewind";
	public int LivesCount;
	public DateTime LivesTimerStartTime;
	public DateTime UnlimitedLivesStartTimerTime;
	public int UnlimitedLivesDuration;
	public DateTime TimeToCheckRewind;
	
	public LivesData()
	{
		// A new player starts with 5 lives and a refill timer starting now.
		LivesTimerStartTime = DateTime.UtcNow; 
		LivesCount = 5;
		// Unlimited-lives start is set a year back and the duration is left at zero.
		UnlimitedLivesStartTimerTime = DateTime.UtcNow.AddYears (-1);
		TimeToCheckRewind = DateTime.UtcNow;
	}

	public LivesData(JsonObject.JSON json)
	{
		LivesCount = json.ToInt(LIVES_COUNT_KEY);
		// Parsed with the invariant culture to match how ToJsonObject formats these times, so the
		// device locale does not change how a saved value reads back; a malformed string throws.
		LivesTimerStartTime = DateTime.Parse(json.ToString(LIVES_TIMER_START_TIME_KEY), CultureInfo.InvariantCulture);
		UnlimitedLivesStartTimerTime = DateTime.Parse(json.ToString(UNLIMITED_LIVES_START_TIMER_TIME_KEY), CultureInfo.InvariantCulture);
		UnlimitedLivesDuration = json.ToInt(UNLIMITED_LIVES_DURATION_KEY);
		TimeToCheckRewind = DateTime.Parse(json.ToString(TIME_TO_CHECK_REWIND_KEY), CultureInfo.InvariantCulture);
	}

	public JsonObject.JSON ToJsonObject()
	{
		var jsonObject = new JsonObject.JSON();
		jsonObject.fields.Add(LIVES_COUNT_KEY, LivesCount);
		jsonObject.fields.Add(LIVES_TIMER_START_TIME_KEY, LivesTimerStartTime.ToString(CultureInfo.InvariantCulture));
		jsonObject.fields.Add(UNLIMITED_LIVES_START_TIMER_TIME_KEY,
		                      UnlimitedLivesStartTimerTime.ToString(CultureInfo.InvariantCulture));
		jsonObject.fields.Add (UNLIMITED_LIVES_DURATION_KEY, UnlimitedLivesDuration);
		jsonObject.fields.Add(TIME_TO_CHECK_REWIND_KEY, TimeToCheckRewind);
		return jsonObject;
	}
}
