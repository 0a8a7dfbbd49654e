/*
 * Records the season, level, sublevel and mode that a field tutorial belongs to. It reports
 * whether a given position matches exactly, or lies at or after the tutorial's level.
 */
using UnityEngine;

public class TutorialLevelData
{
    private int _season;
    private int _level;
    private LevelType _sublevel;
    private FieldTutorialType _type;
    private SpecialSeasonMode _mode;

    public TutorialLevelData(int readableLevelNumber, FieldTutorialType type, LevelType typeLevel = LevelType.Normal, 
                             SpecialSeasonMode mode = SpecialSeasonMode.None)
    {
        // Turns a 1-based readable number into a 0-based season and level. With LEVELS_COUNT 20,
        // level 45 gives season 2 and level 4.
        _season = (readableLevelNumber - 1) / PlayerData.LEVELS_COUNT;
        _level = (readableLevelNumber - 1) % PlayerData.LEVELS_COUNT;
        _sublevel = typeLevel;
        _type = type;
        _mode = mode;
    }

    /// <summary>
    /// All four values must be equal for a match.
    /// </summary>
    public bool IsHaveTutorial(int season, int level, LevelType sublevel, SpecialSeasonMode mode)
    {
        if (_season == season && _level == level && _sublevel == sublevel && _mode == mode)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Compares season first, then level. Sublevel and mode are ignored, and an equal level counts
    /// as below.
    /// </summary>
    public bool IsBelowLevel(int season, int level)
    {
        if (_season < season)
        {
            return true;
        }
        else if (_season > season)
        {
            return false;
        }
        else if (_level <= level)
        {
            return true;
        }
        return false;
    }

    public FieldTutorialType GetTutorialType()
    {
        return _type;
    }
}
