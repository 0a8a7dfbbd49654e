/*
 * Passes panel data to every level type button and reports the selected level type from the
 * seashell count. When the data flags a new seashell, the buttons first show one seashell fewer,
 * until ReportRefreshReady redraws them with the real count.
 */
using UnityEngine;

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
        // Seashell counts 0 to 2 map straight to the type with that value, and 3 or more gives
        // Normal.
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
