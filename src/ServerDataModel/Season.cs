/*
 * One season's saved progress: points, friend strings and two sparse Level arrays whose sizes come
 * from PlayerData constants. Reading and writing both use objects keyed by zero-based index, so
 * ReadFromJsonObject and ToJsonObject round-trip the sparse layout.
 */
using UnityEngine;
using JsonObject;

namespace ServerDataModel {
	public class Season {
		private const string LEVELS_KEY = "levels";
		private const string FRIENDS_KEY = "friends";
		private const string POINTS_KEY = "points";
		private const string BONUS_LEVELS_KEY = "bonus_levels";

		public Level[] levels;
		public string[] friends;
		public int points;
		public Level[] bonus_levels;

		public Season() {
			friends = new string[0];
			levels = new Level[PlayerData.LEVELS_COUNT];
			bonus_levels = new Level[PlayerData.BONUS_LEVELS_COUNT];
		}

		public void ReadFromJsonObject(JSON jsonObject) {
			points = jsonObject.ToInt(POINTS_KEY);
			friends = jsonObject.ToArray<string>(FRIENDS_KEY);

			// Only indexes below the fixed array length are looked up; higher keys are ignored,
			// and missing keys leave their slot unchanged.
			JSON levelsObj = jsonObject.ToJSON(LEVELS_KEY);
			for (int i = 0; i < levels.Length; i++) {
				string num = i.ToString();
				if (levelsObj.fields.ContainsKey(num)) {
					levels[i] = new Level();
					levels[i].ReadFromJsonObject(levelsObj.ToJSON(num));
				}
			}

			JSON bonusLevelsObj = jsonObject.ToJSON(BONUS_LEVELS_KEY);
			for (int i = 0; i < bonus_levels.Length; i++) {
				string num = i.ToString();
				if (bonusLevelsObj.fields.ContainsKey(num)) {
					bonus_levels[i] = new Level();
					bonus_levels[i].ReadFromJsonObject(bonusLevelsObj.ToJSON(num));
				}
			}
		}

		public JSON ToJsonObject() {
			JSON obj = new JSON();
			obj.fields.Add(FRIENDS_KEY, friends);
			obj.fields.Add(POINTS_KEY, points);

			JSON levelsObj = new JSON();
			// Null slots are omitted: with levels 0 and 2 set and level 1 null, the output has
			// keys "0" and "2", and reading it back leaves slot 1 null.
			for (int i = 0; i < levels.Length; i++) {
				if (levels[i] != null) levelsObj.fields.Add(i.ToString(), levels[i].ToJsonObject());
			}

			JSON bonusLevelsObj = new JSON();
			for (int i = 0; i < bonus_levels.Length; i++) {
				if (bonus_levels[i] != null) bonusLevelsObj.fields.Add(i.ToString(), bonus_levels[i].ToJsonObject());
			}

			obj.fields.Add(LEVELS_KEY, levelsObj);
			obj.fields.Add(BONUS_LEVELS_KEY, bonusLevelsObj);
			return obj;
		}
	}
}
