/*
 * Stacks the settings window's layout groups downward from a fixed start and anchors a second set
 * of groups upward from the bottom of the resulting height. It also resizes the background sprite
 * to that height and recentres the layout; SettingsWindow calls it after the buttons or auth state
 * change.
 */
using UnityEngine;

public class SettingsWindowLayoutHelper : MonoBehaviour
{
    [SerializeField]
    private LayoutGroup[] _groups;

    [SerializeField]
    private LayoutGroup[] _bottomGroups;

    [SerializeField]
    private tk2dSlicedSprite _sprite;

    [SerializeField]
    private Vector3 _defaultPosition;

    [SerializeField]
    private float _defaultSize;

    [SerializeField]
    private Transform _layout;

    /// <summary>
    /// Take a default size of 40 and two groups of 100 and 60: they are placed at y0 and y0 - 100,
    /// the height is 200, and the stacking offset ends at -160. The bottom groups start at y0 -
    /// 200, and each one moves up by its own size before it is placed. With y0 = 0, the layout
    /// shifts by 80.
    /// </summary>
    public void OnLayoutChanged()
    {
        float height = this._defaultSize;
        Vector3 defaultPosition = this._defaultPosition;
        for (int i = 0; i < this._groups.Length; i++)
        {
            float verticalSize = this._groups[i].GetVerticalSize();
            this._groups[i].ChangeLocalPosition(defaultPosition);
            height += verticalSize;
            defaultPosition += new Vector3(0f, -verticalSize, 0f);
        }
        Vector3 bottomPosition = this._defaultPosition;
        bottomPosition.y -= height;
        for (int j = 0; j < this._bottomGroups.Length; j++)
        {
            float bottomVerticalSize = this._bottomGroups[j].GetVerticalSize();
            bottomPosition += new Vector3(0f, bottomVerticalSize, 0f);
            this._bottomGroups[j].ChangeLocalPosition(bottomPosition);
        }
        this._sprite.dimensions = new Vector2(this._sprite.dimensions.x, height);
        this._layout.localPosition = new Vector3(this._layout.localPosition.x, -defaultPosition.y / 2f, this._layout.localPosition.z);
    }
}
