/// <summary>
/// A closable window whose continue button closes it like the close button. The handler is added on
/// enable and removed on disable, so it is attached only while the window is enabled.
/// </summary>
public class GameExitWindow : WindowWithClose
{
    public tk2dUIItem ExitButton;
    public tk2dUIItem ContinueButton;

    protected override void OnEnable()
    {
        base.OnEnable();
        ContinueButton.OnClickUIItem += tk2dOnCloseButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ContinueButton.OnClickUIItem -= tk2dOnCloseButtonPressed;
    }
}
