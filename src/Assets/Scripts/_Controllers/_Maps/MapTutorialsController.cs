/*
 * Decides whether to show the map tutorial hint. CalculateTutoiralSession raises a session counter
 * kept in PlayerPrefs. Init shows the hint only while that counter is at most 1, the opened season
 * is 0 and the opened level is below 3. The hint is hidden once the player selects the opened
 * level.
 */
using UnityEngine;

public class MapTutorialsController : MonoBehaviour
{
    private const string SESSION_KEY = "map_tutorial_session";
    private const int TUTORIAL_SESSIONS = 1;
    private const int TUTORIAL_LEVELS = 3;

    [SerializeField]
    private GameObject _hint;

    private bool _isActive;
    private int _season;
    private int _level;

    public static void CalculateTutoiralSession()
    {
        // A missing key reads as 0, so the first call stores 1.
        PlayerPrefs.SetInt(SESSION_KEY, PlayerPrefs.GetInt(SESSION_KEY) + 1);
        PlayerPrefs.Save();
    }

    // Shows the hint when the tutorial is due; true when it is shown.
    public bool Init()
    {
        OpenedLevelData data = UserDataHolder.GetOpenedLevel();
        _season = data.OpenedSeason;
        _level = data.OpenedLevel;
        // For example, counter 1, season 0 and level 2 gives an active hint. Counter 2, or level
        // 3, does not.
        _isActive = PlayerPrefs.GetInt(SESSION_KEY) <= TUTORIAL_SESSIONS && _season == 0 && _level < TUTORIAL_LEVELS;
        _hint.SetActive(_isActive);
        return _isActive;
    }

    public void OnCheckpointSelected(int level, int season)
    {
        // Only selecting the opened level, in the opened season, hides the hint; any other
        // checkpoint leaves it shown.
        if (_isActive && level == _level && season == _season)
        {
            _isActive = false;
            _hint.SetActive(false);
        }
    }
}
