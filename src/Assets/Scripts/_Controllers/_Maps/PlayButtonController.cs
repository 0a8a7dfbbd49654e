/*
 * Displays one map node, either a regular level or a bonus chest, and stores its season, level and
 * whether it is playable. SetLevelNumber or SetBonusLevelNumber sets the node's identity and
 * label. The matching Set...Active call must come afterwards, because it reads the stored season
 * and level to pick the sprite and the active state.
 */
using UnityEngine;

public class PlayButtonController : MonoBehaviour
{
    [SerializeField]
    private TextMesh _numberText;

    [SerializeField]
    private tk2dSprite _sprite;

    [SerializeField]
    private GameObject[] _seashells;

    private int _season;
    private int _level;
    private bool _isActive;

    public int LevelNumber
    {
        get { return _level; }
    }

    public void SetLevelNumber(int season, int level)
    {
        _season = season;
        _level = level;
        // The label uses AppController's readable number, not the raw level index.
        _numberText.text = AppController.GetInstance().GetReadableLevelNubmer(season, level).ToString();
        int seashells = UserDataHolder.GetSeashellsForLevel(season, level);
        for (int i = 0; i < _seashells.Length; i++)
        {
            // Shows as many seashells as the level earned. For example, 2 earned with 3 shell
            // objects shows the first two.
            _seashells[i].SetActive(i < seashells);
        }
    }

    // A level can be played up to the opened one; with the paywall ready the next season's first level shows the lock.
    public void SetLevelActive(int openSeason, int openLevel, bool paywallReady)
    {
        // For example, with season 1 level 4 opened: every level in season 0 is active, levels 0
        // through 4 of season 1 are active, and no level of season 2 is.
        _isActive = _season < openSeason || (_season == openSeason && _level <= openLevel);
        // The passed sprite takes precedence over the opened, paywall and locked sprites.
        if (UserDataHolder.IsLevelPassed(_season, _level, LevelType.Normal))
        {
            _sprite.SetSprite("level_passed");
        }
        else if (_isActive)
        {
            _sprite.SetSprite("level_opened");
        }
        else if (paywallReady && _season == openSeason + 1 && _level == 0)
        {
            _sprite.SetSprite("level_paywall");
        }
        else
        {
            _sprite.SetSprite("level_locked");
        }
    }

    public void SetBonusLevelNumber(int season, int index)
    {
        _season = season;
        // For bonus nodes, _level holds the bonus index, and LevelNumber returns that index.
        _level = index;
        _numberText.text = (index + 1).ToString();
        foreach (GameObject seashell in _seashells)
        {
            seashell.SetActive(false);
        }
    }

    // A bonus level opens with the seashells its chest asks for; a played chest shows open.
    public void SetBonusLevelActive(int conches)
    {
        // Active when the player's conches reach the count for this bonus index.
        _isActive = conches >= UserDataHolder.GetConchesForBonusLevel(_level);
        // An opened chest shows as opened whether or not it is active.
        if (UserDataHolder.GetChestState(_season, _level))
        {
            _sprite.SetSprite("chest_opened");
        }
        else
        {
            _sprite.SetSprite(_isActive ? "chest" : "chest_locked");
        }
    }

    public bool GetActiveState()
    {
        return _isActive;
    }

    public int GetLevelNumber()
    {
        return _level;
    }

    public int GetSeasonNumber()
    {
        return _season;
    }
}
