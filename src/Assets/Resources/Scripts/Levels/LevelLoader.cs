/*
 * Keeps the JSON set of levels in use and turns single levels from it into LevelFieldData.
 * LoadLevels picks the set saved from the server in PlayerPrefs, or falls back to the text shipped
 * in Resources. LoadLevelsRemote replaces the set and saves it for later starts. Both go through
 * TrySetLevels, which keeps the old set unless the new text parses and has seasons. GetLevel and
 * GetSpecialSeasonLevel find a level's JSON, ReadLevel fills the fields, and GetHash fingerprints
 * the exact text in use.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using JsonObject;
using UnityEngine;

public class LevelLoader
{
    private const string LEVELS_PATH = "levels";
    private const string REMOTE_LEVELS_KEY = "levels_remote";

    private JSON _levels = new JSON();
    private string _levelsText = string.Empty;

    // Loads the set last received from the server, or the shipped one when there is none or ignoreRemote.
    public void LoadLevels(bool ignoreRemote)
    {
        string remote = PlayerPrefs.GetString(REMOTE_LEVELS_KEY, string.Empty);
        // A saved set that fails to parse falls through to the shipped one, but it stays saved in
        // PlayerPrefs.
        if (!ignoreRemote && !string.IsNullOrEmpty(remote) && TrySetLevels(remote))
        {
            return;
        }

        TextAsset shipped = Resources.Load<TextAsset>(LEVELS_PATH);
        if (shipped == null || !TrySetLevels(shipped.text))
        {
            Debug.LogError("LevelLoader: no levels in Resources/" + LEVELS_PATH);
        }
    }

    // Takes a set of levels sent by the server and keeps it for the next starts; a bad set is refused.
    public void LoadLevelsRemote(string text)
    {
        // Only a set that parses and has seasons is saved, so a bad download never replaces the
        // stored one.
        if (TrySetLevels(text))
        {
            PlayerPrefs.SetString(REMOTE_LEVELS_KEY, text);
            PlayerPrefs.Save();
        }
        else
        {
            Debug.LogError("LevelLoader: the levels from the server are not valid");
        }
    }

    // The MD5 of the set of levels in use, as lower-case hex.
    public string GetHash()
    {
        using (MD5 md5 = MD5.Create())
        {
            // The hash covers the raw text, not the parsed JSON, so the same levels with different
            // spacing give a different hash. Each of the 16 bytes becomes two hex digits (10
            // becomes "0a"), for 32 characters.
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(_levelsText));
            StringBuilder result = new StringBuilder();
            foreach (byte b in hash)
            {
                result.Append(b.ToString("x2"));
            }
            return result.ToString();
        }
    }

    public LevelFieldData GetLevel(int season, int level, LevelType type)
    {
        // season is zero-based here. An out-of-range season is logged and gives null, as ReadLevel
        // does for level.
        JSON[] seasons = _levels.ToArray<JSON>("Seasons");
        if (season < 0 || season >= seasons.Length)
        {
            Debug.LogError("LevelLoader: no season " + season);
            return null;
        }
        return ReadLevel(seasons[season].ToArray<JSON>(type.ToString()), level, "season " + season + " " + type);
    }

    public LevelFieldData GetSpecialSeasonLevel(SpecialSeasonMode mode, int level)
    {
        return ReadLevel(_levels.ToJSON("Special").ToArray<JSON>(mode.ToString()), level, "special season " + mode);
    }

    private bool TrySetLevels(string text)
    {
        try
        {
            JSON levels = new JSON(text);
            // Valid JSON is still refused when it has no nonempty Seasons array.
            if (levels.ToArray<JSON>("Seasons").Length == 0)
            {
                return false;
            }
            // Both fields change only here and together, so GetHash always matches the levels
            // being read.
            _levels = levels;
            _levelsText = text;
            return true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    private LevelFieldData ReadLevel(JSON[] levels, int level, string where)
    {
        if (level < 0 || level >= levels.Length)
        {
            Debug.LogError("LevelLoader: no level " + level + " in " + where);
            return null;
        }

        JSON json = levels[level];
        LevelFieldData data = new LevelFieldData();
        data.Columns = json.ToInt("Columns");
        data.Rows = json.ToInt("Rows");

        float[] chances = json.ToArray<float>("Chances");
        // Extra chances past COLORS are dropped and missing ones stay 0: with 5 chances, slots 5
        // and 6 are 0.
        Array.Copy(chances, data.Chances, Math.Min(chances.Length, LevelFieldData.COLORS));

        // A MainField with no rows becomes all RandomFish, while every other grid with no rows is
        // all zeros.
        int[,] main = ReadGrid(json, "MainField", (int)ItemType.RandomFish);
        int[,] back = ReadGrid(json, "BackField");
        int[,] package = ReadGrid(json, "Package");
        int[,] star = ReadGrid(json, "Star");
        int[,] oil = ReadGrid(json, "Oil");
        int[,] seaweed = ReadGrid(json, "Seaweed");
        int[,] rocks = ReadGrid(json, "Rocks");
        for (int i = 0; i < LevelFieldData.SIZE; i++)
        {
            for (int j = 0; j < LevelFieldData.SIZE; j++)
            {
                data.MainField[i, j] = (ItemType)main[i, j];
                data.BackField[i, j] = (ItemType)back[i, j];
                data.Package[i, j] = package[i, j] != 0;
                data.Star[i, j] = star[i, j] != 0;
                data.Oil[i, j] = oil[i, j] != 0;
                data.Seaweed[i, j] = seaweed[i, j] != 0;
                data.Rocks[i, j] = rocks[i, j] != 0;
            }
        }
        data.Aquarium = ReadGrid(json, "Aquarium");
        data.Conch = ReadGrid(json, "Conch");
        data.Echinus = ReadGrid(json, "Echinus");
        data.EelNest = ReadGrid(json, "EelNest");
        data.Crab = ReadGrid(json, "Crab");
        data.Eel = ReadGrid(json, "Eel");
        data.OctopusHP = ReadGrid(json, "OctopusHP");

        data.MaxTurtles = json.ToInt("MaxTurtles");
        foreach (JSON generator in json.ToArray<JSON>("BombTossGenerators"))
        {
            data.BombTossGenerators.Add(ReadBombTossGenerator(generator));
        }

        data.Task = ReadTask(json);
        return data;
    }

    /// <summary>
    /// Reads a grid given as an array of strings, one per line, with integers split by spaces.
    /// Lines and cells past SIZE are ignored, and short ones leave their other cells 0, not
    /// missing. A cell that is not an integer makes int.Parse throw out of GetLevel. For example,
    /// rows ["1 2", "3"] give grid[0,0]=1, grid[1,0]=2 and grid[0,1]=3.
    /// </summary>
    private static int[,] ReadGrid(JSON json, string key, int missing = 0)
    {
        int[,] grid = new int[LevelFieldData.SIZE, LevelFieldData.SIZE];
        string[] rows = json.ToArray<string>(key);
        if (rows.Length == 0)
        {
            for (int i = 0; i < LevelFieldData.SIZE; i++)
            {
                for (int j = 0; j < LevelFieldData.SIZE; j++)
                {
                    grid[i, j] = missing;
                }
            }
        }
        for (int j = 0; j < rows.Length && j < LevelFieldData.SIZE; j++)
        {
            // RemoveEmptyEntries lets cells be separated by more than one space.
            string[] cells = rows[j].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < cells.Length && i < LevelFieldData.SIZE; i++)
            {
                grid[i, j] = int.Parse(cells[i]);
            }
        }
        return grid;
    }

    private static BombTossGenerator ReadBombTossGenerator(JSON json)
    {
        BombTossGenerator generator = new BombTossGenerator();
        generator.I = json.ToInt("I");
        generator.J = json.ToInt("J");
        generator.Period = json.ToInt("Period");
        generator.MaxBombs = json.ToInt("MaxBombs");
        // Types and Moves are parallel arrays: Moves[k] belongs to Types[k], which
        // BombTossGenerator.getMoves relies on.
        generator.Types = Array.ConvertAll(json.ToArray<int>("Types"), type => (ItemType)type);
        generator.Moves = json.ToArray<int>("Moves");
        return generator;
    }

    private static TaskData ReadTask(JSON json)
    {
        TaskData task = new TaskData();
        JSON goals = json.ToJSON("Task");
        // Each field name under Task must be a TaskType name or Enum.Parse throws; its value is
        // the goal count.
        foreach (KeyValuePair<string, object> goal in goals.fields)
        {
            task.Tasks.Add((TaskType)Enum.Parse(typeof(TaskType), goal.Key), goals.ToInt(goal.Key));
        }

        JSON terms = json.ToJSON("Terms");
        task.Terms.Moves = terms.ToInt("Moves");
        task.Terms.Time = terms.ToInt("Time");
        task.Terms.Bronze = terms.ToInt("Bronze");
        task.Terms.Silver = terms.ToInt("Silver");
        task.Terms.Gold = terms.ToInt("Gold");
        return task;
    }
}
