using UnityEngine;

/// <summary>
/// The map's tutorial: in the player's first session, while one of the first levels is the opened one, a hint
/// points at the opened level and the map shows no other windows; choosing that level ends the hint.
/// The sessions are counted in PlayerPrefs (CalculateTutoiralSession, at each start and return to the app).
/// </summary>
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
        PlayerPrefs.SetInt(SESSION_KEY, PlayerPrefs.GetInt(SESSION_KEY) + 1);
        PlayerPrefs.Save();
    }

    /// <summary>Shows the hint when the tutorial is due; true when it is shown.</summary>
    public bool Init()
    {
        OpenedLevelData data = UserDataHolder.GetOpenedLevel();
        _season = data.OpenedSeason;
        _level = data.OpenedLevel;
        _isActive = PlayerPrefs.GetInt(SESSION_KEY) <= TUTORIAL_SESSIONS && _season == 0 && _level < TUTORIAL_LEVELS;
        _hint.SetActive(_isActive);
        return _isActive;
    }

    public void OnCheckpointSelected(int level, int season)
    {
        if (_isActive && level == _level && season == _season)
        {
            _isActive = false;
            _hint.SetActive(false);
        }
    }
}
