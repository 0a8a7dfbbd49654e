/*
 * Bundles the player's social profile, friend lists and per-level friend scores, and converts the
 * bundle to and from a JSON string. ToJsonString writes the profile, three profile arrays and a
 * seasons array whose entries each hold a levels array. ReadFromJson rebuilds the same shape and
 * stamps the given network type on every profile it creates. The score grid keeps the fixed
 * dimensions set in the constructor, so reading only fills cells inside them.
 */
using UnityEngine;
using JsonObject;

public class SocialDataContainer {
	private const string FRIENDSPROGRESS_KEY = "FriendsProgress";
	private const string APPFRIENDS_KEY = "AppFriends";
	private const string INVITABLEFRIENDS_KEY = "InvitableFriends";
	private const string FRIENDS_SCORE_KEY = "FriendsScore";
	private const string LEVELS_KEY = "levels";
	private const string USER_PROFILE_KEY = "UserProfile";

	public FriendProgress[] FriendsProgress;
	public SocialProfile[] AppFriends;
	public SocialProfile[] InvitableFriends;
	public FriendsLevelScore[,] FriendsScore;
	public SocialProfile UserProfile;

	public SocialDataContainer() {
		FriendsProgress = new FriendProgress[0];
		AppFriends = new SocialProfile[0];
		InvitableFriends = new SocialProfile[0];
		// The grid is indexed [season, level]; cells start null and are filled only for scores
		// that are present.
		FriendsScore = new FriendsLevelScore[UserData.SEASONS_COUNT, PlayerData.LEVELS_COUNT];
	}

	public string ToJsonString() {
		JSON obj = new JSON();
		// UserProfile must be set before serializing, since it is dereferenced without a check.
		JSON profile = UserProfile.ToJsonObject();
		obj.fields.Add(USER_PROFILE_KEY, profile);

		JSON[] friendsProgress = new JSON[FriendsProgress.Length];
		for (int i = 0; i < friendsProgress.Length; i++) friendsProgress[i] = FriendsProgress[i].ToJsonObject();
		JSON[] appFriends = new JSON[AppFriends.Length];
		for (int i = 0; i < appFriends.Length; i++) appFriends[i] = AppFriends[i].ToJsonObject();
		JSON[] invFriends = new JSON[InvitableFriends.Length];
		for (int i = 0; i < invFriends.Length; i++) invFriends[i] = InvitableFriends[i].ToJsonObject();
		obj.fields.Add(FRIENDSPROGRESS_KEY, friendsProgress);
		obj.fields.Add(APPFRIENDS_KEY, appFriends);
		obj.fields.Add(INVITABLEFRIENDS_KEY, invFriends);

		// Every grid cell is written, with null cells as null array slots, so each levels array is
		// as long as the grid's second dimension.
		JSON[] seasonsArray = new JSON[FriendsScore.GetLength(0)];
		for (int i = 0; i < FriendsScore.GetLength(0); i++) {
			seasonsArray[i] = new JSON();
			JSON[] levelsArray = new JSON[FriendsScore.GetLength(1)];
			for (int j = 0; j < FriendsScore.GetLength(1); j++) {
				if (FriendsScore[i, j] != null) levelsArray[j] = FriendsScore[i, j].ToJsonObject();
			}
			seasonsArray[i].fields.Add(LEVELS_KEY, levelsArray);
		}
		obj.fields.Add(FRIENDS_SCORE_KEY, seasonsArray);

		return obj.serialized;
	}

	public void ReadFromJson(string text, SocialNetworkType type) {
		JSON node = new JSON(text);
		UserProfile = new SocialProfile();
		UserProfile.ReadFromJson(node.ToJSON(USER_PROFILE_KEY));
		UserProfile.NetworkType = type;

		JSON[] friendsProgress = node.ToArray<JSON>(FRIENDSPROGRESS_KEY);
		FriendsProgress = new FriendProgress[friendsProgress.Length];
		for (int i = 0; i < FriendsProgress.Length; i++) {
			FriendsProgress[i] = new FriendProgress();
			FriendsProgress[i].ReadFromJson(friendsProgress[i]);
			// FriendProgress.ReadFromJson always creates a profile, so the type can be stamped
			// without a null check.
			FriendsProgress[i].profile.NetworkType = type;
		}

		JSON[] appFriends = node.ToArray<JSON>(APPFRIENDS_KEY);
		AppFriends = new SocialProfile[appFriends.Length];
		for (int i = 0; i < AppFriends.Length; i++) {
			AppFriends[i] = new SocialProfile();
			AppFriends[i].ReadFromJson(appFriends[i]);
			AppFriends[i].NetworkType = type;
		}

		JSON[] invFriends = node.ToArray<JSON>(INVITABLEFRIENDS_KEY);
		InvitableFriends = new SocialProfile[invFriends.Length];
		for (int i = 0; i < InvitableFriends.Length; i++) {
			InvitableFriends[i] = new SocialProfile();
			InvitableFriends[i].ReadFromJson(invFriends[i]);
			InvitableFriends[i].NetworkType = type;
		}

		// The grid is not reallocated here, so cells missing from the text keep whatever they held
		// before this call.
		JSON[] friendsScore = node.ToArray<JSON>(FRIENDS_SCORE_KEY);
		for (int i = 0; i < friendsScore.Length; i++) {
			JSON[] levelsArray = friendsScore[i].ToArray<JSON>(LEVELS_KEY);
			for (int j = 0; j < levelsArray.Length; j++) {
				// Entries beyond the grid's dimensions are skipped instead of indexing out of
				// range, and so are null slots written by ToJsonString.
				if (i < FriendsScore.GetLength(0) && j < FriendsScore.GetLength(1) && levelsArray[j] != null) {
					FriendsScore[i, j] = new FriendsLevelScore();
					FriendsScore[i, j].ReadFromJson(levelsArray[j]);
				}
			}
		}
	}
}
