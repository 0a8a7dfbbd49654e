/*
 * Parses the player-data response into objects. SocialPlayerData.ReadFromJson reads the envelope
 * and hands its data object to Data, which reads the sync flag, passes the player object to Player
 * and builds one FriendsLastLevel per array entry. Player copies scalar fields, fills sparse
 * season slots from index-keyed sub-objects and rebuilds the unlocked-level flags. Its requests,
 * responses, posts, packages and both referrer fields are set to fresh objects instead of being
 * read. Reads reuse arrays allocated in the constructors, so reading the same Player twice can
 * leave seasons from the first text in slots the second text lacks.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonObject;

namespace ServerDataModel {
	/// <summary>
	/// Flat copy of the server player record; ReadFromJsonObject fills it from the object found
	/// under the player key.
	/// </summary>
	public class Player {
		private const string _ID_KEY = "_id";
		private const string PPID_KEY = "ppid";
		private const string FIRST_NAME_KEY = "first_name";
		private const string LAST_NAME_KEY = "last_name";
		private const string COINS_KEY = "coins";
		private const string LIVES_KEY = "lives";
		private const string LAST_VISIT_KEY = "last_visit";
		private const string TUTORIALS_COMPLETE_KEY = "tutorials_complete";
		private const string TYPE_KEY = "type";
		private const string UNLIM_LIVES_KEY = "unlim_lives";
		private const string UNLIM_LIVES_TIME_END_KEY = "unlim_lives_time_end";
		private const string QUEST_COMPLETE_KEY = "quest_complete";
		private const string BOOSTERS_KEY = "boosters";
		private const string SEASONS_KEY = "seasons";
		private const string REGISTRATION_DATE_KEY = "registration_date";
		private const string LIVES_LAST_USE_KEY = "lives_last_use";
		private const string LEVEL_LAST_END_KEY = "level_last_end";
		private const string REQUESTS_KEY = "requests";
		private const string RESPONSES_KEY = "responses";
		private const string POSTS_KEY = "posts";
		private const string STOCK_MOVES_KEY = "stock_moves";
		private const string CURRENT_SEASON_KEY = "current_season";
		private const string CURRENT_LEVEL_KEY = "current_level";
		private const string CURRENT_LEVEL_SECTION_KEY = "current_level_section";
		private const string CURRENT_LEVEL_ISBONUS_KEY = "current_level_isBonus";
		private const string SEX_KEY = "sex";
		private const string AGE_KEY = "age";
		private const string TRANSACTIONS_KEY = "transactions";
		private const string PRIMAL_REFFERER_KEY = "primal_refferer";
		private const string SESSIONS_TODAY_KEY = "sessions_today";
		private const string TOTAL_SESSIONS_KEY = "total_sessions";
		private const string LAST_REFERRAL_KEY = "last_referral";
		private const string FIRST_REFERRAL_KEY = "first_referral";
		private const string SESSION_REFFERER_KEY = "session_refferer";
		private const string PACKAGES_KEY = "packages";
		private const string FRIENDS_KEY = "friends";
		private const string APP_VERSION_KEY = "app_version";
		private const string WEEKLY_KEY = "weekly";
		private const string ENVIROMENT_KEY = "enviroment";
		private const string SYNC_COINS_KEY = "syncCoins";
		private const string UNLOCKED_LEVELS_KEY = "unlocked_levels";

		public string _id;
		public string ppid;
		public string first_name;
		public string last_name;
		public int coins;
		public int lives;
		public int last_visit;
		public string type;
		public bool unlim_lives;
		public int unlim_lives_time_end;
		public bool quest_complete;
		public Boosters boosters;
		public Season[] seasons;
		public int registration_date;
		public int lives_last_use;
		public int level_last_end;
		public Requests requests;
		public Responses responses;
		public Posts posts;
		public int stock_moves;
		public string[] friends;
		public int current_season;
		public int current_level;
		public string current_level_section;
		public bool current_level_isBonus;
		public int sex;
		public int age;
		public int transactions;
		public object primal_refferer;
		public int sessions_today;
		public int total_sessions;
		public string last_referral;
		public string first_referral;
		public object session_refferer;
		public Packages packages;
		public int weekly;
		public int app_version;
		public string enviroment;
		public bool[] unlocked_levels;
		public int syncCoins;

		/// <summary>
		/// Seasons gets a fixed slot count, while unlocked_levels may grow later when the server
		/// sends a higher index.
		/// </summary>
		public Player() {
			boosters = new Boosters();
			seasons = new Season[UserData.SEASONS_COUNT];
			unlocked_levels = new bool[UserData.SEASONS_COUNT];
		}

		public void ReadFromJsonObject(JSON jsonObject) {
			_id = jsonObject.ToString(_ID_KEY);
			ppid = jsonObject.ToString(PPID_KEY);
			first_name = jsonObject.ToString(FIRST_NAME_KEY);
			last_name = jsonObject.ToString(LAST_NAME_KEY);
			coins = jsonObject.ToInt(COINS_KEY);
			lives = jsonObject.ToInt(LIVES_KEY);
			last_visit = jsonObject.ToInt(LAST_VISIT_KEY);
			type = jsonObject.ToString(TYPE_KEY);
			unlim_lives = jsonObject.ToBoolean(UNLIM_LIVES_KEY);
			unlim_lives_time_end = jsonObject.ToInt(UNLIM_LIVES_TIME_END_KEY);
			quest_complete = jsonObject.ToBoolean(QUEST_COMPLETE_KEY);
			// The boosters instance from the constructor is reused and overwritten in place.
			boosters.ReadFromJsonObject(jsonObject.ToJSON(BOOSTERS_KEY));

			// seasons
			JSON seasonsObj = jsonObject.ToJSON(SEASONS_KEY);
			// Only keys "0" to SEASONS_COUNT-1 are looked up, so higher season keys in the text
			// are ignored, and absent keys leave their slot untouched.
			for (int i = 0; i < seasons.Length; i++) {
				string num = i.ToString();
				if (seasonsObj.fields.ContainsKey(num)) {
					seasons[i] = new Season();
					seasons[i].ReadFromJsonObject(seasonsObj.ToJSON(num));
				}
			}

			registration_date = jsonObject.ToInt(REGISTRATION_DATE_KEY);
			lives_last_use = jsonObject.ToInt(LIVES_LAST_USE_KEY);
			level_last_end = jsonObject.ToInt(LEVEL_LAST_END_KEY);
			// These three are replaced with empty objects rather than read from the text.
			requests = new Requests();
			responses = new Responses();
			posts = new Posts();
			stock_moves = jsonObject.ToInt(STOCK_MOVES_KEY);
			friends = jsonObject.ToArray<string>(FRIENDS_KEY);
			current_season = jsonObject.ToInt(CURRENT_SEASON_KEY);
			current_level = jsonObject.ToInt(CURRENT_LEVEL_KEY);
			current_level_section = jsonObject.ToString(CURRENT_LEVEL_SECTION_KEY);
			current_level_isBonus = jsonObject.ToBoolean(CURRENT_LEVEL_ISBONUS_KEY);
			sex = jsonObject.ToInt(SEX_KEY);
			age = jsonObject.ToInt(AGE_KEY);
			transactions = jsonObject.ToInt(TRANSACTIONS_KEY);
			// Both referrer fields get a plain new object on every read; their JSON values are not
			// parsed.
			primal_refferer = new object();
			sessions_today = jsonObject.ToInt(SESSIONS_TODAY_KEY);
			total_sessions = jsonObject.ToInt(TOTAL_SESSIONS_KEY);
			last_referral = jsonObject.ToString(LAST_REFERRAL_KEY);
			first_referral = jsonObject.ToString(FIRST_REFERRAL_KEY);
			session_refferer = new object();
			packages = new Packages();
			weekly = jsonObject.ToInt(WEEKLY_KEY);
			app_version = jsonObject.ToInt(APP_VERSION_KEY);
			enviroment = jsonObject.ToString(ENVIROMENT_KEY);

			// all of the old profiles don't have sync coins, so need a special case
			if (jsonObject[SYNC_COINS_KEY] == null) syncCoins = -1;
			else syncCoins = jsonObject.ToInt(SYNC_COINS_KEY);

			// read unlocked levels
			JSON unlockedObj = jsonObject.ToJSON(UNLOCKED_LEVELS_KEY);
			// Keys are season indexes and each value is an object; a slot counts as unlocked only
			// when that object contains "39" set to true, the shape AuthenticationMessageParams
			// writes.
			foreach (KeyValuePair<string, object> pair in unlockedObj.fields) {
				int idx = 0;
				// Non-numeric keys are skipped; a non-object value under a numeric key makes the
				// cast below throw InvalidCastException.
				if (int.TryParse(pair.Key, out idx)) {
					JSON val = (JSON)pair.Value;
					if (val.fields.ContainsKey("39") && val.ToBoolean("39")) {
						// Grows the array to fit the index: with 5 slots and key "7", a new 8-slot
						// array receives the old 5 values, and slot 7 is then set.
						if (idx >= unlocked_levels.Length) {
							bool[] tmp = unlocked_levels;
							unlocked_levels = new bool[idx + 1];
							System.Array.Copy(tmp, unlocked_levels, tmp.Length);
						}
						unlocked_levels[idx] = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Middle layer of the response: the sync_success flag, the player record and the
	/// FriendsLastLevel entries.
	/// </summary>
	public class Data {
		private const string PLAYER_KEY = "player";
		private const string SYNC_SUCCESS_KEY = "sync_success";
		private const string FRIENDS_LAST_LEVELS_KEY = "friends_last_levels";

		public Player player;
		public FriendsLastLevel[] friends_last_levels;
		public bool sync_success;

		/// <summary>
		/// These defaults keep player and the list non-null before any read.
		/// </summary>
		public Data() {
			player = new Player();
			friends_last_levels = new FriendsLastLevel[0];
		}

		public void ReadFromJsonObject(JSON jsonObject) {
			sync_success = jsonObject.ToBoolean(SYNC_SUCCESS_KEY);
			// The same Player instance is reused, so its constructor-sized arrays carry over
			// between reads.
			player.ReadFromJsonObject(jsonObject.ToJSON(PLAYER_KEY));

			JSON[] arr = jsonObject.ToArray<JSON>(FRIENDS_LAST_LEVELS_KEY);
			// Unlike Player's seasons, this array is reallocated on each read to the exact entry
			// count, so an empty array in the text gives an empty array here.
			friends_last_levels = new FriendsLastLevel[arr.Length];
			for (int i = 0; i < arr.Length; i++) {
				friends_last_levels[i] = new FriendsLastLevel();
				friends_last_levels[i].ReadFromJsonObject(arr[i]);
			}
		}
	}

	/// <summary>
	/// Top-level envelope of the player-data response; data is created in the constructor and
	/// filled in place by ReadFromJson.
	/// </summary>
	public class SocialPlayerData {
		private const string SUCCESS_KEY = "success";
		private const string DATA_KEY = "data";
		private const string REQUESTID_KEY = "requestId";
		private const string SERVERTIMER_KEY = "serverTimer";

		public bool success;
		public Data data;
		public int requestId;
		public int serverTimer;

		public SocialPlayerData() {
			data = new Data();
		}

		public void ReadFromJson(string jsonString) {
			JSON json = new JSON(jsonString);
			success = json.ToBoolean(SUCCESS_KEY);
			data.ReadFromJsonObject(json.ToJSON(DATA_KEY));
			requestId = json.ToInt(REQUESTID_KEY);
			serverTimer = json.ToInt(SERVERTIMER_KEY);
		}

		/// <summary>
		/// Creates a UserData and places a new PlayerData.Season in each of the first
		/// player.seasons.Length slots, so userData.Seasons must be at least that long.
		/// </summary>
		public UserData GetUserData() {
			UserData userData = new UserData();
			int l = data.player.seasons.Length;
			for (int i = 0; i < l; i++) {
				userData.Seasons[i] = new PlayerData.Season();
			}
			return userData;
		}
	}
}
