/// <summary>Asks before leaving the game: the exit button is for the menu to act on, continue or close keeps playing.</summary>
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
