/*
 * Parses the friends-progress response. FriendProgressRoot reads the envelope and turns each entry
 * of its data array into a FriendData. FriendData stores the ppid and hands the nested data object
 * to FriendLevelData, which reads the four level numbers. Nested objects are created in
 * constructors and filled in place.
 */
using UnityEngine;
using JsonObject;

namespace ServerDataModel {
	public class FriendLevelData {
		private const string SCORE_KEY = "score";
		private const string STARS_KEY = "stars";
		private const string TIME_KEY = "time";
		private const string MOVES_KEY = "moves";

		public int score;
		public int stars;
		public int time;
		public int moves;

		public void ReadFromJson(JSON jsonObject) {
			score = jsonObject.ToInt(SCORE_KEY);
			stars = jsonObject.ToInt(STARS_KEY);
			time = jsonObject.ToInt(TIME_KEY);
			moves = jsonObject.ToInt(MOVES_KEY);
		}
	}

	public class FriendData {
		private const string DATA_KEY = "data";
		private const string PPID_KEY = "ppid";

		public string ppid;
		public FriendLevelData data;

		/// <summary>
		/// Created up front so ReadFromJsonObject can fill it without a null check.
		/// </summary>
		public FriendData() {
			data = new FriendLevelData();
		}

		public void ReadFromJsonObject(JSON jsonObject) {
			ppid = jsonObject.ToString(PPID_KEY);
			data.ReadFromJson(jsonObject.ToJSON(DATA_KEY));
		}
	}

	public class FriendProgressRoot {
		private const string SUCCESS_KEY = "success";
		private const string FRIENDDATA_KEY = "data";
		private const string REQUESTID_KEY = "requestId";
		private const string SERVERTIMER_KEY = "serverTimer";

		public bool success;
		public FriendData[] friendData;
		public int requestId;
		public int serverTimer;

		public void ReadFromJson(string jsonString) {
			JSON json = new JSON(jsonString);
			success = json.ToBoolean(SUCCESS_KEY);
			requestId = json.ToInt(REQUESTID_KEY);
			serverTimer = json.ToInt(SERVERTIMER_KEY);

			JSON[] arr = json.ToArray<JSON>(FRIENDDATA_KEY);
			// The array is rebuilt to the exact entry count on each read, so an empty data array
			// yields an empty array.
			friendData = new FriendData[arr.Length];
			for (int i = 0; i < friendData.Length; i++) {
				friendData[i] = new FriendData();
				friendData[i].ReadFromJsonObject(arr[i]);
			}
		}
	}
}
