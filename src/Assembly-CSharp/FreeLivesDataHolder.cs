/*
 * Loads the free-lives record from PlayerPrefs, or creates a new one when the key is absent, and
 * writes it back as serialized JSON.
 */
using JsonObject;
using UnityEngine;

public class FreeLivesDataHolder
{
    private const string FREE_LIVES_DATA_KEY = "FreeLivesData";

    public FreeLivesData Data;

    public FreeLivesDataHolder()
    {
        if (PlayerPrefs.HasKey(FREE_LIVES_DATA_KEY))
        {
            Data = new FreeLivesData(new JSON(PlayerPrefs.GetString(FREE_LIVES_DATA_KEY)));
        }
        else
        {
            Data = new FreeLivesData();
        }
    }

    public void WriteData()
    {
        PlayerPrefs.SetString(FREE_LIVES_DATA_KEY, Data.ToJsonObject().serialized);
        // Save flushes PlayerPrefs to storage right away.
        PlayerPrefs.Save();
    }
}
