/*
 * One entry of the friends_last_levels array: Data.ReadFromJsonObject creates an instance per
 * entry, and this class reads the two flags, the ppid and the level, season, score and stars under
 * fixed lower-case keys.
 */
using UnityEngine;
using JsonObject;

namespace ServerDataModel {
	public class FriendsLastLevel {
		private const string ISLOST_KEY = "isLost";
		private const string ISSTUCK_KEY = "isStuck";
		private const string LEVEL_KEY = "level";
		private const string PPID_KEY = "ppid";
		private const string SCORE_KEY = "score";
		private const string SEASON_KEY = "season";
		private const string STARS_KEY = "stars";

		public bool isLost;
		public bool isStuck;
		public int level;
		public string ppid;
		public int score;
		public int season;
		public int stars;

		public void ReadFromJsonObject(JSON jsonObject) {
			isLost = jsonObject.ToBoolean(ISLOST_KEY);
			isStuck = jsonObject.ToBoolean(ISSTUCK_KEY);
			level = jsonObject.ToInt(LEVEL_KEY);
			ppid = jsonObject.ToString(PPID_KEY);
			score = jsonObject.ToInt(SCORE_KEY);
			season = jsonObject.ToInt(SEASON_KEY);
			stars = jsonObject.ToInt(STARS_KEY);
		}
	}
}
