/*
 * Holds the login payload sent inside AuthenticationMessage and turns it into a JSON tree. Scalar
 * fields are copied under fixed keys. The three arrays are reshaped into index-keyed objects
 * rather than JSON arrays, so null or false entries disappear from the output. The constructor
 * seeds empty arrays so serialization works before any caller fills them.
 */
using UnityEngine;
using JsonObject;
using ServerDataModel;

public class AuthenticationMessageParams {
	private const string AGE_KEY = "age";
	private const string ANDROID_ID_KEY = "androidID";
	private const string APP_VERSION_KEY = "app_version";
	private const string AUTH_KEY_KEY = "auth_key";
	private const string AUTH_PARAMS_KEY = "auth_params";
	private const string FIRST_NAME_KEY = "first_name";
	private const string FRIENDS_KEY = "friends";
	private const string LAST_NAME_KEY = "last_name";
	private const string PPID_KEY = "ppid";
	private const string PLATFORM_KEY = "mobile_platform";
	private const string SESSION_KEY = "session";
	private const string SESSION_REFFERER_KEY = "session_refferer";
	private const string SEX_KEY = "sex";
	private const string TYPE_KEY = "type";
	private const string SEASONS_KEY = "seasons";
	private const string TUTORIALS_COMPLETE_KEY = "tutorials_complete";
	private const string UNLOCKED_LEVELS_KEY = "unlocked_levels";

	public int age;
	public int app_version;
	public string androidID;
	public string auth_key;
	public string auth_params;
	public string first_name;
	public string[] friends;
	public string last_name;
	public string ppid;
	public object session;
	public object session_refferer;
	public string mobile_platform;
	public int sex;
	public string type;
	public Season[] seasons;
	public bool[] tutorials_complete;
	public bool[] unlocked_levels;
	private static DeviceIdBridge idBridge;

	public AuthenticationMessageParams() {
		friends = new string[0];
		seasons = new Season[0];
		tutorials_complete = new bool[0];
		unlocked_levels = new bool[0];
		// Reads the device id through AppController at construction, so the controller and its
		// AnalyticsSender must already exist when a message is created.
		androidID = AppController.GetInstance().AnalyticsSender.IdBridge.GetAndroidID();
	}

	public JSON ToJsonObject() {
		JSON obj = new JSON();

		obj.fields.Add(AGE_KEY, age);
		obj.fields.Add(APP_VERSION_KEY, app_version);
		obj.fields.Add(AUTH_KEY_KEY, auth_key);
		obj.fields.Add(AUTH_PARAMS_KEY, auth_params);
		obj.fields.Add(FIRST_NAME_KEY, first_name);
		obj.fields.Add(FRIENDS_KEY, friends);
		obj.fields.Add(LAST_NAME_KEY, last_name);
		obj.fields.Add(PPID_KEY, ppid);
		obj.fields.Add(PLATFORM_KEY, mobile_platform);
		obj.fields.Add(SESSION_KEY, session);
		obj.fields.Add(SESSION_REFFERER_KEY, session_refferer);
		obj.fields.Add(SEX_KEY, sex);
		obj.fields.Add(TYPE_KEY, type);

		obj.fields.Add(ANDROID_ID_KEY, androidID);

		// Seasons become an object keyed by zero-based index, and null slots are skipped; an array
		// of [s0, null, s2] yields keys "0" and "2".
		JSON seasonsObj = new JSON();
		for (int i = 0; i < seasons.Length; i++) {
			if (seasons[i] != null) seasonsObj.fields.Add(i.ToString(), seasons[i].ToJsonObject());
		}

		obj.fields.Add(SEASONS_KEY, seasonsObj);

		// Tutorial keys are one-based: a true at index 0 is written as "1", and false entries are
		// omitted.
		JSON tutorialsObj = new JSON();
		for (int i = 0; i < tutorials_complete.Length; i++) {
			if (tutorials_complete[i]) tutorialsObj.fields.Add((i+1).ToString(), true);
		}
		obj.fields.Add(TUTORIALS_COMPLETE_KEY, tutorialsObj);

		// Each true index becomes a key holding a nested object with "39" set to true, the same
		// shape Player.ReadFromJsonObject parses back.
		JSON unlockedObj = new JSON();
		for (int i = 0; i < unlocked_levels.Length; i++) {
			if (unlocked_levels[i]) {
				JSON levels = new JSON();
				levels.fields.Add("39", true);
				unlockedObj.fields.Add(i.ToString(), levels);
			}
		}
		obj.fields.Add(UNLOCKED_LEVELS_KEY, unlockedObj);

		return obj;
	}
}
