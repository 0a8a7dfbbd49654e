/// <summary>
/// Reads the nested "response" object of a reply into a new VKUploadServer.
/// </summary>
public class VKUploadServerRoot
{
	public VKUploadServer response;

	public void ReadFromJson(JsonObject.JSON jsonObject)
	{
		response = new VKUploadServer();
		response.ReadFromJson(jsonObject.ToJSON("response"));
	}
}
