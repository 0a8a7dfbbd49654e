/*
 * Loads and saves the update data and the window data in PlayerPrefs as serialized JSON, under one
 * key each. Data stays null until saved data exists or a server reply arrives. WindowData is
 * always created, and on first run a default is written back at once. Each write calls
 * PlayerPrefs.Save immediately.
 */
using System;
using JsonObject;
using SocialArea;
using UnityEngine;

public class ApplicationUpdateDataHolder
{
    private const string APP_UPDATE_DATA_KEY = "AppUpdateData";
    private const string APP_UPDATE_WINDOW_DATA_KEY = "AppUpdateWindowData";

    public AppUpdateData Data;
    public ApplicationUpdateWindowData WindowData;

    public ApplicationUpdateDataHolder()
    {
        if (PlayerPrefs.HasKey(APP_UPDATE_DATA_KEY))
        {
            Data = new AppUpdateData(new JSON(PlayerPrefs.GetString(APP_UPDATE_DATA_KEY)));
        }

        if (PlayerPrefs.HasKey(APP_UPDATE_WINDOW_DATA_KEY))
        {
            WindowData = new ApplicationUpdateWindowData(new JSON(PlayerPrefs.GetString(APP_UPDATE_WINDOW_DATA_KEY)));
        }
        else
        {
            WindowData = new ApplicationUpdateWindowData();
            WriteWindowData();
        }
    }

    public void WriteData()
    {
        PlayerPrefs.SetString(APP_UPDATE_DATA_KEY, Data.ToJsonObject().serialized);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Creates Data on the first reply, then copies the version and the notes dictionary (by
    /// reference), sets CheckTime to now and IsInitialized to true, and saves. The market-visit
    /// fields keep their values.
    /// </summary>
    public void WriteData(AppUpdateServerResponce serverResponce)
    {
        if (Data == null)
        {
            Data = new AppUpdateData();
        }

        Data.NewVersion = serverResponce.UpdateInfo.Version;
        Data.CheckTime = DateTime.Now;
        Data.Changes = serverResponce.UpdateInfo.Changes.Messages;
        Data.IsInitialized = true;

        WriteData();
    }

    public void WriteWindowData()
    {
        PlayerPrefs.SetString(APP_UPDATE_WINDOW_DATA_KEY, WindowData.ToJsonObject().serialized);
        PlayerPrefs.Save();
    }
}
