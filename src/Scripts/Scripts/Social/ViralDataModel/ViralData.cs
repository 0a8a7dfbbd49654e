/*
 * Models the saved viral state and converts it to and from a JSON string; ViralController loads
 * and saves it through PlayerPrefsSaver. Writing and reading share the private key constants, so
 * renaming a key changes the saved format for both directions. ViralQuestData is a plain result
 * holder that ViralController.CheckViralQuest fills.
 */
using System;
using System.Collections.Generic;
using JsonObject;

namespace ViralDataModel
{
    public class ViralData
    {
        public bool QuestCompleted;
        public List<FriendRequestData> FriendsRequests;
        public string FriendRequestTime;
        public string[] FriendHelperData;
        public bool IsAppRatePressed;
        public int AppRateCloseCounter;

        public ViralData()
        {
            FriendsRequests = new List<FriendRequestData>();
            // There is one helper slot per season, with slot 0 preset to the mermaid helper;
            // ClearFriendHelper restores the same shape.
            FriendHelperData = new string[UserData.SEASONS_COUNT];
            FriendHelperData[0] = ViralController.MERMAID_HELPER;
        }

        #region Private
        #region CONSTS
        private const string QUEST_COMPLETED_KEY = "quest_completed";
        private const string FRIEND_REQUESTS_KEY = "friend_requests";
        private const string FRIEND_REQUEST_TIME_KEY = "request_time";
        private const string FRIEND_HELPER = "friend_helper";
        private const string APP_RATE_PRESSED = "app_rate_pressed";
        private const string APP_RATE_CLOSE_COUNTER = "app_rate_close_counter";
        #endregion
        public string ToJsonString()
        {
            JsonObject.JSON rootObject = new JsonObject.JSON();
            rootObject.fields.Add(QUEST_COMPLETED_KEY, QuestCompleted);
            JSON[] jsonArray = new JSON[FriendsRequests.Count];
            for (int i = 0; i < jsonArray.Length; i++)
                jsonArray[i] = new JSON(FriendsRequests[i].ToJsonString());
            rootObject.fields.Add(FRIEND_REQUESTS_KEY, jsonArray);
            rootObject.fields.Add(FRIEND_REQUEST_TIME_KEY, FriendRequestTime);
            rootObject.fields.Add(FRIEND_HELPER, FriendHelperData);
            rootObject.fields.Add(APP_RATE_PRESSED, IsAppRatePressed);
            rootObject.fields.Add(APP_RATE_CLOSE_COUNTER, AppRateCloseCounter);
            return rootObject.serialized;
        }

        public void ReadFromJson(string json)
        {
            JSON rootObject = new JSON(json);
            QuestCompleted = rootObject.ToBoolean(QUEST_COMPLETED_KEY);
            JSON[] jsonArray = rootObject.ToArray<JsonObject.JSON>(FRIEND_REQUESTS_KEY);
            // The request list is replaced, not appended to, so reading twice does not duplicate
            // entries.
            FriendsRequests = new List<FriendRequestData>();
            for (int i = 0; i < jsonArray.Length; i++)
            {
                FriendRequestData data = new FriendRequestData();
                data.ReadFromJsonObject(jsonArray[i]);
                FriendsRequests.Add(data);
            }
            FriendRequestTime = rootObject.ToString(FRIEND_REQUEST_TIME_KEY);
            // Without the friend_helper key, the constructor's helper array stays as it is. A
            // shorter saved array overwrites only the leading slots: with two saved entries, slots
            // 0 and 1 change and the rest keep their defaults. A saved array of SEASONS_COUNT or
            // more entries replaces the field, so its length can exceed the season count.
            if (rootObject.fields.ContainsKey(FRIEND_HELPER))
            {
                var helpers = rootObject.ToArray<string>(FRIEND_HELPER);
                if (helpers.Length < UserData.SEASONS_COUNT)
                {
                    Array.Copy(helpers, FriendHelperData, helpers.Length);
                }
                else FriendHelperData = helpers;
            }
            IsAppRatePressed = rootObject.ToBoolean(APP_RATE_PRESSED);
            AppRateCloseCounter = rootObject.ToInt(APP_RATE_CLOSE_COUNTER);
        }
        #endregion
    }
   
    public class ViralQuestData
    {
        /// <summary>
        /// авторизация в соц.сети
        /// </summary>
        public bool SocialNet;
        /// <summary>
        /// запрос друзей
        /// </summary>
        public bool Friends;
        /// <summary>
        /// достигнут уровень квеста
        /// </summary>
        public bool Levels;
        /// <summary>
        /// надо выключить просмотр квеста
        /// </summary>
        public bool AlreadyCompleted;
    }
}
