/*
 * Converts a social login record (network type, user id, access token and previous network type)
 * to and from JSON, storing both enums as their integer values.
 */
using JsonObject;

public class SocialData
{
	private const string KEY_TYPE = "Type";
	private const string KEY_USER_ID = "UserId";
	private const string KEY_ACCESS_TOKEN = "AccessToken";
	private const string KEY_PREV_TYPE = "PrevType";

	public SocialNetworkType Type;
	public string UserId;
	public string AccessToken;
	public SocialNetworkType PrevType;

	public void ReadFromJson(JSON json)
	{
		// Reads the same four keys that ToJsonString writes and casts the stored ints back to
		// SocialNetworkType.
		Type = (SocialNetworkType)json.ToInt(KEY_TYPE);
		UserId = json.ToString(KEY_USER_ID);
		AccessToken = json.ToString(KEY_ACCESS_TOKEN);
		PrevType = (SocialNetworkType)json.ToInt(KEY_PREV_TYPE);
	}

	public string ToJsonString()
	{
		JSON json = new JSON();
		json.fields.Add(KEY_TYPE, (int)Type);
		json.fields.Add(KEY_USER_ID, UserId);
		json.fields.Add(KEY_ACCESS_TOKEN, AccessToken);
		json.fields.Add(KEY_PREV_TYPE, (int)PrevType);

		return json.serialized;
	}
}
