/// <summary>
/// Fills an info window's header and message, either from language elements looked up through
/// LangManager or from ready strings. Each text mesh is set to the current language font before it
/// is committed.
/// </summary>
public class InfoWindow : BaseInfoWindow
{
    public TextMeshController Header;
    public TextMeshController Message;

    public void Init(LangElement header, LangElement message)
    {
        Init(LangManager.GetText(header), LangManager.GetText(message));
    }

    public void Init(string header, string message)
    {
        SetText(Header, header);
        SetText(Message, message);
    }

    private void SetText(TextMeshController textMesh, string text)
    {
        textMesh.ChangeFont(LangManager.GetCurrentFont());
        textMesh.Text = text;
        textMesh.Commit();
    }
}
