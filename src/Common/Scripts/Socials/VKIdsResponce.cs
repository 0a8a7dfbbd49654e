/*
 * Holds the string array read from the JSON field "response".
 */
using JsonObject;

public class VKIdsResponce
{
    public string[] response;

    public void ReadFormJson(JSON json)
    {
        response = json.ToArray<string>("response");
    }
}
