/*
 * Flat parameter set for the friends request: level, season, ppid and type are written under fixed
 * keys, and FriendsServerMessage nests the result under its params key.
 */
using UnityEngine;
using JsonObject;
public class FriendMessageParams {
	private const string LEVEL_KEY = "level";
	private const string SEASON_KEY = "season";
	private const string PPID_KEY = "ppid";
	private const string TYPE_KEY = "type";

	public int level;
	public int season;
	public string ppid;
	public string type;

	public JSON ToJsonObject() {
		JSON obj = new JSON();
		obj.fields.Add(LEVEL_KEY, level);
		obj.fields.Add(SEASON_KEY, season);
		obj.fields.Add(PPID_KEY, ppid);
		obj.fields.Add(TYPE_KEY, type);
		return obj;
	}
}
