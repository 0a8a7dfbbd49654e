/*
 * Holds friend results for one season and level; SocialDataSaver stores it at FriendsScore[Season,
 * Level], and SocialDataContainer nests it in its saved grid.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonObject;

public class FriendsLevelScore {
	private const string SEASON_KEY = "Season";
	private const string LEVEL_KEY = "Level";
	private const string FRIENDS_KEY = "Friends";

	public int Season;
	public int Level;
	public List<FriendProgress> Friends;

	public JSON ToJsonObject() {
		JSON obj = new JSON();
		obj.fields.Add(SEASON_KEY, Season);
		obj.fields.Add(LEVEL_KEY, Level);
		// Friends is created only by ReadFromJson, so a newly built instance needs Friends
		// assigned before it is serialized.
		JSON[] array = new JSON[Friends.Count];
		for (int i = 0; i < array.Length; i++) array[i] = Friends[i].ToJsonObject();
		obj.fields.Add(FRIENDS_KEY, array);
		return obj;
	}

	public void ReadFromJson(JSON jsonObject) {
		Season = jsonObject.ToInt(SEASON_KEY);
		Level = jsonObject.ToInt(LEVEL_KEY);
		JSON[] array = jsonObject.ToArray<JSON>(FRIENDS_KEY);
		// A fresh list replaces any previous one on each read.
		Friends = new List<FriendProgress>();
		for (int i = 0; i < array.Length; i++) {
			FriendProgress progress = new FriendProgress();
			progress.ReadFromJson(array[i]);
			Friends.Add(progress);
		}
	}
}
