/*
 * Sets a level type button's icons from panel data. Icon 1 is on when the type's value is below
 * the seashell count (for example, type 1 with two seashells); otherwise icon 0 is on, and any
 * other icon stays off.
 */
using UnityEngine;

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
