using UnityEngine;

/// <summary>
/// A button of the level-type panel, for one version of the level (normal, jar or time). Its icons show a state:
/// by default icon 1 when the seashell of its version is won (the versions are won in that order), icon 0 when not.
/// </summary>
public class LevelTypeButton : MonoBehaviour
{
    [SerializeField]
    protected LevelType _type;

    [SerializeField]
    protected GameObject[] _icons;

    protected LevelTypePanelData _data;

    public void Init(LevelTypePanelData data)
    {
        _data = data;
        for (int i = 0; i < _icons.Length; i++)
        {
            _icons[i].SetActive(IsIconActive(i));
        }
    }

    protected virtual bool IsIconActive(int index)
    {
        bool won = (int)_type < _data.GetSeashells();
        return index == (won ? 1 : 0);
    }
}
