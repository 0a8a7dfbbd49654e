/// <summary>
/// Window that keeps one callback from Init and, when the close button is pressed, invokes it if
/// set before the base close logic runs.
/// </summary>
public class SeashellWindow : BaseInfoWindow {

    private System.Action _callback;

    public void Init(System.Action callback)
    {
        _callback = callback;
    }

    protected override void OnButtonClosePressed(tk2dUIItem obj)
    {
        if( _callback != null)
        {
            _callback();
        }
        base.OnButtonClosePressed(obj);
    }
}
