/// <summary>
/// A confirm-exit window on the field. Continue reuses the close-button handler to dismiss it. Exit
/// closes it with its event and loads the special-season scene when a special mode is set, or the
/// map scene otherwise.
/// </summary>
public class LevelExitWindow : WindowWithClose
{
    public tk2dUIItem ExitButton;
    public tk2dUIItem ContinueButton;

    protected override void OnEnable()
    {
        base.OnEnable();
        ExitButton.OnClickUIItem += OnExitButtonPressed;
        ContinueButton.OnClickUIItem += tk2dOnCloseButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ExitButton.OnClickUIItem -= OnExitButtonPressed;
        ContinueButton.OnClickUIItem -= tk2dOnCloseButtonPressed;
    }

    private void OnExitButtonPressed(tk2dUIItem item)
    {
        CloseWithEvent();
        AppController appController = AppController.GetInstance();
        appController.LoadSceneAsync(appController.SpecialMode != SpecialSeasonMode.None ? AppController.SPECIAL_SCENE_NAME : AppController.MAP_SCENE_NAME);
    }
}
