/*
 * Result numbers for one level, read and written under the same four keys, so ToJsonObject output
 * parses back into equal values. Season keeps these in sparse index-keyed arrays for regular and
 * bonus levels.
 */
using UnityEngine;
using JsonObject;

namespace ServerDataModel {
	public class Level {
		private const string MOVES_KEY = "moves";
		private const string SCORE_KEY = "score";
		private const string STARS_KEY = "stars";
		private const string TIME_KEY = "time";

		public int moves;
		public int score;
		public int stars;
		public int time;

		public void ReadFromJsonObject(JSON jsonObject) {
			moves = jsonObject.ToInt(MOVES_KEY);
			score = jsonObject.ToInt(SCORE_KEY);
			stars = jsonObject.ToInt(STARS_KEY);
			time = jsonObject.ToInt(TIME_KEY);
		}

		public JSON ToJsonObject() {
			JSON obj = new JSON();
			obj.fields.Add(MOVES_KEY, moves);
			obj.fields.Add(SCORE_KEY, score);
			obj.fields.Add(STARS_KEY, stars);
			obj.fields.Add(TIME_KEY, time);
			return obj;
		}
	}
}
