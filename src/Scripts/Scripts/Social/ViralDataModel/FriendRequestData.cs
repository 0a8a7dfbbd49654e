/*
 * Holds one friend request as an Id and a LastTime string, written to and read from a JSON object
 * under the "Id" and "LastTime" keys. ViralData nests these in its friend_requests array.
 */
namespace ViralDataModel
{
    public class FriendRequestData
    {
        public const string TIME_PATTERN = "yyyy.MM.dd HH:mm:ss";
        private const string ID_KEY = "Id";
        private const string LASTTIME_KEY = "LastTime";

        public string Id;
        public string LastTime;

        public void ReadFromJsonObject(JsonObject.JSON jsonObject)
        {
            Id = jsonObject.ToString(ID_KEY);
            LastTime = jsonObject.ToString(LASTTIME_KEY);
        }

        public string ToJsonString()
        {
            JsonObject.JSON jsonObject = new JsonObject.JSON();
            jsonObject.fields.Add(ID_KEY, Id);
            jsonObject.fields.Add(LASTTIME_KEY, LastTime);
            return jsonObject.serialized;
        }
    }
}
