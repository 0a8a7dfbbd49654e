/// <summary>
/// Holds the server, photo and hash values read from an upload response's JSON object.
/// </summary>
public class UploadResult
{
	public int server;

	public string photo;

	public string hash;

	public void ReadFromJson(JsonObject.JSON jsonObject)
	{
		server = jsonObject.ToInt("server");
		photo = jsonObject.ToString("photo");
		hash = jsonObject.ToString("hash");
	}
}
