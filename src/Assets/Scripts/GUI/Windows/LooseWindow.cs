/// <summary>
/// Shows the defeat screen, with Back and Replay handlers attached on enable and detached on
/// disable. Back closes the window and loads the map scene asynchronously. Replay starts a battle
/// only when at least one life remains, sending analytics first; with no lives it opens the
/// buy-lives window for a retry and leaves this window open. The analytics event tells a first play
/// from a replay by saved user data. A replay carries the attempt count plus one and 1 or 0 for
/// whether the level was passed, and both kinds carry the season plus one and the readable level
/// number.
/// </summary>
public class LooseWindow : BaseWindow
{
    public tk2dUIItem BackButton;
    public tk2dUIItem ReplayButton;

    private void OnEnable()
    {
        BackButton.OnClickUIItem += OnBackButtonClick;
        ReplayButton.OnClickUIItem += OnReplayButtonClick;
    }

    private void OnDisable()
    {
        BackButton.OnClickUIItem -= OnBackButtonClick;
        ReplayButton.OnClickUIItem -= OnReplayButtonClick;
    }

    private void OnBackButtonClick(tk2dUIItem obj)
    {
        OnWindowClose();
        AppController.GetInstance().LoadSceneAsync(AppController.MAP_SCENE_NAME);
    }

    private void OnReplayButtonClick(tk2dUIItem obj)
    {
        if (LivesController.Instance.GetLivesCount() > 0)
        {
            SendPlayButtonAnalytics();

            OnWindowClose();
            AppController.GetInstance().StartBattle();
        }
        else
        {
            BuyLivesHelper.ShowBuyLivesWindow(BuyLivesReason.Retry);
        }
    }

    private void SendPlayButtonAnalytics()
    {
        var app = AppController.GetInstance();
        var evt = new AnalyticsEvent();

        if (!UserDataHolder.IsLevelPlayedBefore(app.currentSeason, app.currentLevel, app.currentLevelVersion))
        {
            evt.event_name = "new game";
            evt.event_category = "click start game";
            evt.screen = "level start";
            evt.event_id = "2.2";
            evt.event_count = 1;
        }
        else
        {
            evt.event_name = "replay game";
            evt.event_category = "click start game";
            evt.event_label = "replay after lose game";
            evt.screen = "level start";
            evt.event_id = "2.3";
            evt.event_count = UserDataHolder.GetLevelAttempt(app.currentSeason, app.currentLevel, app.currentLevelVersion) + 1;
            evt.value2 = UserDataHolder.IsLevelPassed(app.currentSeason, app.currentLevel, app.currentLevelVersion) ? 1 : 0;
        }

        evt.value5 = AppController.GetInstance().currentSeason + 1;
        evt.level = AppController.GetInstance().GetCurrentReadableLevelNubmer();
        app.AnalyticsSender.SendEvent(evt);
    }
}
