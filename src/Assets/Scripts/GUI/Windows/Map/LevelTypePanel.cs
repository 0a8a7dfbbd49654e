using UnityEngine;

/// <summary>
/// The level-type panel of a level window: a button for each version of the level (normal, jar, time) showing
/// whether its seashell is won, and the version to play next (the first one not won yet, in that order).
/// A seashell just won appears once its flight to the panel has ended (ReportRefreshReady).
/// </summary>
public class LevelTypePanel : MonoBehaviour
{
    private const int VERSIONS_COUNT = 3;

    [SerializeField]
    private LevelTypeButton[] _buttons;

    private LevelTypePanelData _data;

    public void Init(LevelTypePanelData data)
    {
        _data = data;
        LevelTypePanelData shown = data.IsNewSeashell()
            ? new LevelTypePanelData(data.GetSeashells() - 1, data.GetStars(), false)
            : data;
        RefreshButtons(shown);
    }

    public void ReportRefreshReady()
    {
        RefreshButtons(_data);
    }

    public LevelType GetSelected()
    {
        int seashells = _data.GetSeashells();
        return seashells < VERSIONS_COUNT ? (LevelType)seashells : LevelType.Normal;
    }

    private void RefreshButtons(LevelTypePanelData data)
    {
        foreach (LevelTypeButton button in _buttons)
        {
            button.Init(data);
        }
    }
}
