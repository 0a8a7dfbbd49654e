/*
 * Holds the player's viral data in a static ViralData loaded by Init, and writes the whole object
 * back through PlayerPrefsSaver after each change. It covers three areas: the viral quest check,
 * per-season friend helpers, and whether the app-rate prompt may still appear. Most members read
 * _data, which stays null until Init runs. The quest's friends flag lives only in memory and is
 * never saved.
 */
using System.Collections.Generic;
using ViralDataModel;

public class ViralController
{
    public static void Init()
    {
        _data = PlayerPrefsSaver.ReadViralData();
    }

    public static void RefreshDataAfterUnpause()
    {

    }

    public static void Report3FriendsInGame()
    {
        _questFriends = true;
    }

    public static void ReportClearFriends()
    {
        _questFriends = false;
    }

    public static void ReportQuestRewardToken()
    {
        _data.QuestCompleted = true;
        PlayerPrefsSaver.WriteViralData(_data);
    }

    public static ViralQuestData CheckViralQuest()
    {
        // Builds a new snapshot on each call. Levels is true when UserDataHolder returns a
        // positive score for (0, QUEST_OPENED_LEVEL).
        return new ViralQuestData()
        {
            Friends = _questFriends,
            SocialNet = AppController.GetInstance().SocialWorker.WasLoginedBefore(),
            Levels = UserDataHolder.GetScoreForLevel(0, QUEST_OPENED_LEVEL) > 0,
            AlreadyCompleted = _data.QuestCompleted,
        };
    }

	#region Friend helper
	public static string GetFirendHelper(int season)
	{
		if (season < _data.FriendHelperData.Length) {
			return _data.FriendHelperData[season];
		}
		return string.Empty;
	}
	public static void SetFriendHelper(int season, string id)
	{
		if (season < _data.FriendHelperData.Length) {
			_data.FriendHelperData[season] = id;
		}
		// The data is saved even when season is out of range and nothing changed.
		PlayerPrefsSaver.WriteViralData(_data);
	}
	public static void SelectHelperFriends(List<SocialProfile> friendsList)
	{
		// Each friend not already in slot 1 or above gets the first empty slot; once all slots are
		// full, further friends are skipped. For example, with slots [mermaid, "a", null], friend
		// "a" is kept, "b" fills slot 2 and "c" finds no room.
		foreach (SocialProfile profile in friendsList) {
			bool setIcon = false;
			for (int i = 1; i < _data.FriendHelperData.Length; i++) { //юзаем с 1-го т.к. 0-by default - Русалка
				if (_data.FriendHelperData[i] == profile.Uid) {
					setIcon = true;
					break;
				}
			}
			if (!setIcon) {
				for (int i = 1; i < _data.FriendHelperData.Length; i++) {
					if (string.IsNullOrEmpty(_data.FriendHelperData[i])) {
						_data.FriendHelperData[i] = profile.Uid;
						break;
					}
				}
			}
		}
		PlayerPrefsSaver.WriteViralData(_data);
	}

    #region Rate App logic
    public static bool AppRateAvaliable()
    {
        // The prompt stays available until rate is pressed or close has been pressed
        // APP_RATE_CLOSE_MAX times. With a count of 2 it still shows; after the third close the
        // count is 3 and it does not.
        return !_data.IsAppRatePressed 
               && _data.AppRateCloseCounter < APP_RATE_CLOSE_MAX;
    }

    public static void ReportAppRatePressed()
    {
        _data.IsAppRatePressed = true;
        PlayerPrefsSaver.WriteViralData(_data);
    }

    public static void ReportAppRateClosePressed()
    {
        _data.AppRateCloseCounter++;
        PlayerPrefsSaver.WriteViralData(_data);
    }
	#endregion

	public static void ClearFriendHelper()
	{
		_data.FriendHelperData = new string[UserData.SEASONS_COUNT];
		_data.FriendHelperData[0] = MERMAID_HELPER;
		PlayerPrefsSaver.WriteViralData(_data);
	}
	#endregion

	#region private fields
	public const string MERMAID_HELPER = "mermaid";
	public const int APP_RATE_CLOSE_MAX = 3;
    public const int QUEST_OPENED_LEVEL = 9;
	private static ViralData _data;
    private static bool _questFriends = false;
	#endregion
}
