/*
 * Runs the field tutorials, tied together by the _isActive flag. Init picks the tutorial for the
 * level and mode being played that the player has not yet completed. OnTaskPanelFinished shows its
 * text in the balloon, a swap hides the balloon, and the finished step ends the tutorial. While a
 * tutorial is active, GetTutorialState is false.
 */
using UnityEngine;

public class FieldTutorialsContoller : MonoBehaviour
{
    private static readonly TutorialLevelData[] TUTORIALS =
    {
        new TutorialLevelData(1, FieldTutorialType.Swap),
        new TutorialLevelData(1, FieldTutorialType.Jars, LevelType.Jar),
        new TutorialLevelData(1, FieldTutorialType.Time, LevelType.Time),
    };

    public GameObject TutorialBalloon;
    public TextMeshController TutorialText;

    private TutorialLevelData _tutorial;
    private bool _isActive;

    // Finds the level's tutorial; returns whether one runs. The balloon undoes the field camera's zoom.
    public bool Init(float zoomFactor, int season, int level, LevelType version, SpecialSeasonMode mode)
    {
        // With zoom 2 the balloon is scaled to 0.5, so it keeps its size on screen.
        TutorialBalloon.transform.localScale = Vector3.one / zoomFactor;
        TutorialBalloon.SetActive(false);

        _tutorial = null;
        // The loop does not stop at a match, so when several apply, the last one in TUTORIALS
        // wins.
        foreach (TutorialLevelData tutorial in TUTORIALS)
        {
            if (tutorial.IsHaveTutorial(season, level, version, mode) && !IsCompleted(tutorial.GetTutorialType()))
            {
                _tutorial = tutorial;
            }
        }
        _isActive = _tutorial != null;
        return _isActive;
    }

    public void OnTaskPanelFinished()
    {
        if (_isActive)
        {
            TutorialText.Text = LangManager.GetText(GetMessage(_tutorial.GetTutorialType()));
            TutorialText.Commit();
            TutorialBalloon.SetActive(true);
        }
    }

    public void ReportSwapEnded()
    {
        if (_isActive)
        {
            // Only the balloon hides; the tutorial stays active until ReportStepFinished.
            TutorialBalloon.SetActive(false);
        }
    }

    public void ReportStepFinished()
    {
        _isActive = false;
        TutorialBalloon.SetActive(false);
    }

    // True when no tutorial holds the field, so hints and shuffles run.
    public bool GetTutorialState()
    {
        return !_isActive;
    }

    private static bool IsCompleted(FieldTutorialType type)
    {
        // Swap and any type without a case count as completed once normal mode is completed.
        switch (type)
        {
            case FieldTutorialType.Jars:
                return UserDataHolder.IsJarModeCompleted();
            case FieldTutorialType.Time:
                return UserDataHolder.IsTimeModeTutorialComplete();
            default:
                return UserDataHolder.IsNormalModeCompleted();
        }
    }

    private static LangElement GetMessage(FieldTutorialType type)
    {
        switch (type)
        {
            case FieldTutorialType.Jars:
                return LangElement.Tutorial2;
            case FieldTutorialType.Time:
                return LangElement.Tutorial3;
            default:
                return LangElement.Tutorial1;
        }
    }
}
