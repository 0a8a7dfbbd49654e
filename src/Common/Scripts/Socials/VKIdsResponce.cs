using JsonObject;

/// <summary>
/// Ответ VK API со списком id пользователей (friends.get, friends.getAppUsers)
/// </summary>
public class VKIdsResponce
{
    public string[] response;

    public void ReadFormJson(JSON json)
    {
        response = json.ToArray<string>("response");
    }
}
