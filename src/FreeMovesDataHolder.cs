/*
 * Loads the free-moves record from PlayerPrefs, or creates a new one when the key is missing, and
 * saves it back as serialized JSON.
 */
using JsonObject;
using UnityEngine;

public class FreeMovesDataHolder
{
    private const string FREE_MOVES_DATA_KEY = "FreeMovesData";

	public FreeMovesData Data;

	public FreeMovesDataHolder()
    {
        if (PlayerPrefs.HasKey(FREE_MOVES_DATA_KEY))
        {
			Data = new FreeMovesData(new JSON(PlayerPrefs.GetString(FREE_MOVES_DATA_KEY)));
        }
		else
		{
			Data = new FreeMovesData();
		}
    }

	public void WriteData()
	{
		PlayerPrefs.SetString(FREE_MOVES_DATA_KEY, Data.ToJsonObject().serialized);
        PlayerPrefs.Save();
    }
}
