/*
 * Keeps special season progress in static fields: best score and stars for each of five levels, a
 * first visit time and two flags. These are saved as one JSON string in PlayerPrefs, under a key
 * built from the current special season's key. ReadUserData loads them, and StartBattle, EndBattle
 * and the Report methods save right after each change. The motivation window flag is never saved.
 */
using System;
using JsonObject;
using UnityEngine;

public static class SpecialSeasonUserDataHolder
{
    public const int LEVELS_COUNT = 5;

    private const string DATA_KEY = "special_season_";
    private const string TIME_FORMAT = "yyyy.MM.dd HH:mm:ss";

    private static int[] _scores = new int[LEVELS_COUNT];
    private static int[] _stars = new int[LEVELS_COUNT];
    private static string _visitTime = string.Empty;
    private static bool _completeWindowShown;
    private static bool _rewardToken;
    private static bool _motivationWindowShown;

    public static void ReadUserData()
    {
        JSON data = new JSON(PlayerPrefs.GetString(GetKey(), string.Empty));
        _scores = ReadLevels(data.ToArray<int>("Scores"));
        _stars = ReadLevels(data.ToArray<int>("Stars"));
        _visitTime = data.ToString("VisitTime");
        _completeWindowShown = data.ToBoolean("CompleteWindowShown");
        _rewardToken = data.ToBoolean("RewardToken");
    }

    public static void OnMotivationWindowNewSession()
    {
        _motivationWindowShown = false;
    }

    public static bool IsCanShowMotivationWindow()
    {
        // Allowed until OnMotivationWindowShow, allowed again after OnMotivationWindowNewSession,
        // and never once the reward token is set.
        return !_motivationWindowShown && !_rewardToken;
    }

    public static void OnMotivationWindowShow()
    {
        _motivationWindowShown = true;
    }

    // When the player first played the special season ("yyyy.MM.dd HH:mm:ss"), empty if never.
    public static string GetVisitTime()
    {
        return _visitTime;
    }

    public static void StartBattle()
    {
        // Only the first battle stamps the local time, so later battles keep the original visit
        // time.
        if (string.IsNullOrEmpty(_visitTime))
        {
            _visitTime = DateTime.Now.ToString(TIME_FORMAT);
            WriteUserData();
        }
    }

    public static EndBattleResult EndBattle(LevelEndData data)
    {
        EndBattleResult result = new EndBattleResult();
        result.IsSpecialSeason = true;
        int level = data.LevelNumber;
        // A loss, or a level number outside 0 to 4, gives a result with only IsSpecialSeason set
        // and changes nothing.
        if (data.IsWin && level >= 0 && level < LEVELS_COUNT)
        {
            result.levelWinData = data;
            // A zero best score marks the first win. IsNewLevel is true for every level except
            // level 4, the last one.
            if (_scores[level] == 0)
            {
                result.IsFirstWin = true;
                result.IsNewLevel = level + 1 < LEVELS_COUNT;
            }
            // Score and stars keep separate maxima, so a later win with more stars but fewer
            // points raises only the stars.
            _scores[level] = Math.Max(_scores[level], data.Points);
            _stars[level] = Math.Max(_stars[level], data.Stars);
            WriteUserData();
        }
        return result;
    }

    public static void ReportCompleteWindowShow()
    {
        _completeWindowShown = true;
        WriteUserData();
    }

    public static void ReportRewardToken()
    {
        _rewardToken = true;
        WriteUserData();
    }

    private static void WriteUserData()
    {
        JSON data = new JSON();
        data.fields.Add("Scores", _scores);
        data.fields.Add("Stars", _stars);
        data.fields.Add("VisitTime", _visitTime);
        data.fields.Add("CompleteWindowShown", _completeWindowShown);
        data.fields.Add("RewardToken", _rewardToken);
        PlayerPrefs.SetString(GetKey(), data.ToString());
        PlayerPrefs.Save();
    }

    private static int[] ReadLevels(int[] saved)
    {
        int[] levels = new int[LEVELS_COUNT];
        // Copies at most five saved values. A shorter saved array leaves the rest at zero, and a
        // longer one is cut; for example, 7 saved scores keep only the first 5.
        Array.Copy(saved, levels, Math.Min(saved.Length, LEVELS_COUNT));
        return levels;
    }

    private static string GetKey()
    {
        return DATA_KEY + Constants.SPECIAL_SEASON_MODE.Key;
    }
}
