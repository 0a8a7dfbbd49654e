/// <summary>
/// Shows the start window for the level AppController marks as current. Seashells and stars drive
/// the level type panel, and its selection becomes the current level version. The task, seashell,
/// social and header parts are then redrawn. Friend score events redraw the social part only when
/// they are for the shown season and level.
/// </summary>
public class LevelStartWindow : BaseLevelWindow
{
    protected override void OnEnable()
    {
        base.OnEnable();
        // The handler is subscribed before Refresh sends the friend score request, so it is
        // already attached when the reply is raised.
        _socialWorker.OnFriendScoreRecieved += OnFriendScoreRecieved;
        Refresh();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _socialWorker.OnFriendScoreRecieved -= OnFriendScoreRecieved;
    }

    private void Refresh()
    {
        AppController app = AppController.GetInstance();
        ScaleWindow();

        _season = app.currentSeason;
        _level = app.currentLevel;
        RefreshStarsAndScore();
        _seashells = UserDataHolder.GetSeashellsForLevel(_season, _level);

        _levelTypePanel.Init(new LevelTypePanelData(_seashells, _stars, false));
        app.currentLevelVersion = _levelTypePanel.GetSelected();

        RefreshTaskPanel(_seashells == 3);
        _seashellPanel.Init(_seashells);
        RefreshGraphicsSocial(_level, _season, _score);
        RefreshHeader();
        PrepareTutorial();

        _socialWorker.GetFriendsScore(_season, _level);
    }

    protected override void tk2dOnPlayButtonPressed(tk2dUIItem obj)
    {
        base.tk2dOnPlayButtonPressed(obj);
        AppController.GetInstance().StartBattle();
    }

    private void OnFriendScoreRecieved(FriendsLevelScore score)
    {
        if (score.Season == _season && score.Level == _level)
        {
            RefreshGraphicsSocial(_level, _season, _score);
        }
    }
}
