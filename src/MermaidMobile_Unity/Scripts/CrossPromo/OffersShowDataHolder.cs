/*
 * Loads OffersShowData from PlayerPrefs when the key exists and otherwise starts with defaults.
 * Changes to Data are kept only after WriteData.
 */
using UnityEngine;

public class OffersShowDataHolder
{
    private const string OFFERS_SHOW_DATA_KEY = "OffersShowData";

    public OffersShowData Data;

    public OffersShowDataHolder()
    {
        if (PlayerPrefs.HasKey(OFFERS_SHOW_DATA_KEY))
        {
            Data = new OffersShowData(new JsonObject.JSON(PlayerPrefs.GetString(OFFERS_SHOW_DATA_KEY)));
        }
        else
        {
            Data = new OffersShowData();
        }
    }

    public void WriteData()
    {
        PlayerPrefs.SetString(OFFERS_SHOW_DATA_KEY, Data.ToJsonObject().serialized);
        // Save writes PlayerPrefs to storage immediately.
        PlayerPrefs.Save();
    }
}
