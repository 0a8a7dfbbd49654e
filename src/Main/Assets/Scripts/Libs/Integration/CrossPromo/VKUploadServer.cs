/// <summary>
/// Reads upload_url as a string and aid and mid as integers from a JSON object.
/// </summary>
public class VKUploadServer
{
	public string upload_url;
	public int aid;
	public int mid;

	public void ReadFromJson(JsonObject.JSON jsonObject)
	{
		upload_url = jsonObject.ToString("upload_url");
		aid = jsonObject.ToInt("aid");
		mid = jsonObject.ToInt("mid");
	}
}
