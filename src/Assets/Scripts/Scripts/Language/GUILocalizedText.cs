/*
 * Shows the text for one LangElement on a TextMeshController and keeps it current. Refresh looks
 * up the text, applies any stored format arguments, sets the current language's font, and commits.
 * It runs on Start, whenever UpdateText supplies new arguments, and whenever LangManager reports a
 * language change while the label is enabled.
 */
using UnityEngine;

[RequireComponent(typeof(TextMeshController))]
public class GUILocalizedText : MonoBehaviour
{
    public LangElement Element;

    private TextMeshController _textMesh;
    /// <summary>
    /// Kept so that a language change can re-apply the last arguments to the newly translated
    /// format string.
    /// </summary>
    private object[] _formatArgs;

    private void Awake()
    {
        _textMesh = GetComponent<TextMeshController>();
    }

    private void Start()
    {
        Refresh();
    }

    private void OnEnable()
    {
        // The label listens only while it is enabled. A disabled label picks up a missed language
        // change on its next UpdateText call.
        LangManager.OnLanguageChanged += OnLanguageChanged;
    }

    private void OnDisable()
    {
        LangManager.OnLanguageChanged -= OnLanguageChanged;
    }

    public void UpdateText(params object[] formatArgs)
    {
        _formatArgs = formatArgs;
        Refresh();
    }

    private void OnLanguageChanged()
    {
        // a label destroyed without being disabled (an engine reset) stops listening
        if (this == null)
        {
            LangManager.OnLanguageChanged -= OnLanguageChanged;
            return;
        }

        Refresh();
    }

    private void Refresh()
    {
        string text = LangManager.GetText(Element);
        // Without arguments the text is used as it is, so braces in it are not treated as
        // placeholders.
        if (_formatArgs != null && _formatArgs.Length > 0)
        {
            text = string.Format(text, _formatArgs);
        }

        // The font is switched along with the text because each language can use its own font.
        // Commit also raises OnCommited on the controller.
        _textMesh.ChangeFont(LangManager.GetCurrentFont());
        _textMesh.Text = text;
        _textMesh.Commit();
    }
}
