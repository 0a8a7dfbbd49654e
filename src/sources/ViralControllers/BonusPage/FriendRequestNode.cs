/*
 * One row of a friend list with a checkbox: Init shows the friend's first name in the current font
 * and starts checked, and each click raises OnTogglePressed with the row and the checkbox state
 * read then.
 */
using UnityEngine;

public class FriendRequestNode : MonoBehaviour
{
    public event System.Action<FriendRequestNode, bool> OnTogglePressed;

    [SerializeField]
    private tk2dUIToggleButton _checkbox;

    [SerializeField]
    private TextMeshController _nameText;

    public SocialProfile CurrentProfile { get; private set; }

    public bool Selected
    {
        get { return _checkbox.IsOn; }
        set { _checkbox.IsOn = value; }
    }

    public void Init(SocialProfile profile)
    {
        CurrentProfile = profile;
        // This goes through the toggle's state, not a click, so it does not raise OnTogglePressed.
        Selected = true;

        _nameText.Text = profile.FirstName;
        _nameText.ChangeFont(LangManager.GetCurrentFont());
        _nameText.Commit();
    }

    private void OnEnable()
    {
        _checkbox.uiItem.OnClickUIItem += OnCheckboxPressed;
    }

    private void OnDisable()
    {
        _checkbox.uiItem.OnClickUIItem -= OnCheckboxPressed;
    }

    private void OnCheckboxPressed(tk2dUIItem obj)
    {
        if (OnTogglePressed != null)
        {
            OnTogglePressed(this, Selected);
        }
    }
}
