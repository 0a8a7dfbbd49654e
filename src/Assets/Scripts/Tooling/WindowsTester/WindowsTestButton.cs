/*
 * Button that reports its WindowType through OnButtonPressed when clicked. Initalize sets both the
 * type and the committed label text. The click handler is attached only while enabled.
 */
using UnityEngine;

public class WindowsTestButton : MonoBehaviour
{
    [SerializeField] private tk2dUIItem _mainButton;

    [SerializeField] private TextMeshController _buttonTextMesh;
    private WindowType _type;

    /// <summary>
    /// Event for press button
    /// </summary>
    public event System.Action<WindowType> OnButtonPressed;

    public void Initalize(WindowType type, string windowName)
    {
        _type = type;
        _buttonTextMesh.Text = windowName;
        _buttonTextMesh.Commit();
    }

    private void OnEnable()
    {
        _mainButton.OnClickUIItem += OnButtonClick;
    }

    private void OnDisable()
    {
        _mainButton.OnClickUIItem -= OnButtonClick;
    }

    private void OnButtonClick(tk2dUIItem obj)
    {
        if (OnButtonPressed != null)
            OnButtonPressed(_type);
    }
}
