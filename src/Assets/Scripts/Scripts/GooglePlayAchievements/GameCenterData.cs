/// <summary>
/// Holds two persisted sign-in flags, whether the user ever signed in to the game services and
/// whether the first sign-in prompt was shown, and converts them to and from JSON under fixed keys.
/// </summary>
public class GameCenterData
{
	private const string WAS_LOGINED_BEFORE_KEY = "was_logined_before";
	private const string FIRST_AUTH_SHOWED = "first_auth_showed";
	public bool WasLoginedBefore;
	public bool FirstAuthShowed;

	public void ReadFromJson(JsonObject.JSON jsonObject)
	{
		WasLoginedBefore = jsonObject.ToBoolean (WAS_LOGINED_BEFORE_KEY);
		FirstAuthShowed = jsonObject.ToBoolean (FIRST_AUTH_SHOWED);
	}

	public JsonObject.JSON ToJsonObject()
	{
		var json = new JsonObject.JSON ();
		json.fields.Add(WAS_LOGINED_BEFORE_KEY, WasLoginedBefore);
		json.fields.Add(FIRST_AUTH_SHOWED, FirstAuthShowed);
		return json;
	}
}
