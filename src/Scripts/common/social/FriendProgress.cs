/*
 * Holds one friend's level, score and profile, serialized under capitalized keys.
 */
using UnityEngine;
using JsonObject;

public class FriendProgress {
	private const string PROFILE_KEY = "profile";
	private const string LEVEL_KEY = "Level";
	private const string SCORE_KEY = "Score";

	public SocialProfile profile;
	public int Level;
	public int Score;

	public JSON ToJsonObject() {
		JSON obj = new JSON();
		obj.fields.Add(LEVEL_KEY, Level);
		obj.fields.Add(SCORE_KEY, Score);
		// A missing profile is left out of the output, while ReadFromJson always creates a fresh
		// one.
		if (profile != null) obj.fields.Add(PROFILE_KEY, profile.ToJsonObject());
		return obj;
	}

	public void ReadFromJson(JSON jsonObject) {
		Level = jsonObject.ToInt(LEVEL_KEY);
		Score = jsonObject.ToInt(SCORE_KEY);
		profile = new SocialProfile();
		profile.ReadFromJson(jsonObject.ToJSON(PROFILE_KEY));
	}
}
