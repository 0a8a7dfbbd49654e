/// <summary>
/// Turns a JSON object's "response" array into VKPhoto objects, one per element, in the same order.
/// Each VKPhoto copies same-named keys, reading pid, aid, owner_id, width, height and created as
/// integers and the rest, including id, as strings. Results replace any earlier response array.
/// </summary>
public class VKPhotoRoot
{
	public VKPhoto[] response;

	public void ReadFromJson(JsonObject.JSON jsonOject)
	{
		JsonObject.JSON[] photos = jsonOject.ToArray<JsonObject.JSON>("response");
		response = new VKPhoto[photos.Length];
		for (int i = 0; i < response.Length; i++)
		{
			response[i] = new VKPhoto();
			response[i].ReadFromJson(photos[i]);
		}
	}
}
public class VKPhoto
{
	public int pid;
	public string id;

	public int aid;

	public int owner_id;

	public string src;

	public string src_big;

	public string src_small;

	public int width;

	public int height;

	public string text;

	public int created;

	public void ReadFromJson(JsonObject.JSON jsonObject)
	{
		pid = jsonObject.ToInt("pid");
		id = jsonObject.ToString("id");
		aid = jsonObject.ToInt("aid");
		owner_id = jsonObject.ToInt("owner_id");
		src = jsonObject.ToString("src");
		src_big = jsonObject.ToString("src_big");
		src_small = jsonObject.ToString("src_small");
		width = jsonObject.ToInt("width");
		height = jsonObject.ToInt("height");
		text = jsonObject.ToString("text");
		created = jsonObject.ToInt("created");
	}
}
