/*
 * The shared base of the level start windows. It wires the play, invite and login buttons. It
 * gives subclasses helpers that fill the header, task panel, social panel and tutorial from the
 * protected _season, _level, _stars, _score and _seashells. Subclasses set those fields and call
 * the helpers. Pressing play here only stores the chosen level version in AppController, and
 * overrides add the rest.
 */
using System.Collections.Generic;
using SelectFriend;
using UnityEngine;

public class BaseLevelWindow : WindowWithClose, ITestWindow
{
    public tk2dUIItem PlayButton;

    [SerializeField]
    protected LevelTypePanel _levelTypePanel;

    [SerializeField]
    protected SeashellPanel _seashellPanel;

    [SerializeField]
    private TextMeshController _headerText;

    [SerializeField]
    private TaskPanelSpecial _taskPanel;

    [SerializeField]
    private LevelWindowSocialPanel _socialPanel;

    [SerializeField]
    private GameObject _tutorial;

    [SerializeField]
    private float _windowSize = 900f;

    protected int _season;
    protected int _level;
    protected int _stars;
    protected int _score;
    protected int _seashells;

    protected SocialWorker _socialWorker;

    protected override void OnEnable()
    {
        // Fetched once, before base.OnEnable, so it is set before any handler below can run.
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
        base.OnEnable();
        PlayButton.OnClickUIItem += tk2dOnPlayButtonPressed;
        _socialPanel.OnInvitePressed += OnInvitePressed;
        _socialPanel.OnLoginPressed += OnLoginPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        PlayButton.OnClickUIItem -= tk2dOnPlayButtonPressed;
        _socialPanel.OnInvitePressed -= OnInvitePressed;
        _socialPanel.OnLoginPressed -= OnLoginPressed;
    }

    protected void ScaleWindow()
    {
        // The window scales by the factor WindowsScaler gives for _windowSize, which defaults to
        // 900.
        transform.localScale = Vector3.one * WindowsScaler.GetScale(_windowSize);
    }

    protected void RefreshHeader()
    {
        // The readable number comes from AppController, not from _level as stored.
        _headerText.Text = LangManager.GetText(LangElement.Level) + " " + AppController.GetInstance().GetReadableLevelNubmer(_season, _level);
        _headerText.Commit();
    }

    // Shows the goals of the version about to be played, or that all versions are done.
    protected void RefreshTaskPanel(bool allComplete)
    {
        // The task comes from the level AppController holds as current, not from _season and
        // _level.
        _taskPanel.Init(AppController.GetInstance().LoadCurrentLevel().Task, allComplete);
    }

    // The friends' scores on the level when logged in, else the invitation to log in.
    protected void RefreshGraphicsSocial(int level, int season, int score)
    {
        List<FriendProgress> friends = new List<FriendProgress>();
        LevelWindowSocialMode mode = LevelWindowSocialMode.Offline;
        if (_socialWorker.IsLogined())
        {
            FriendsLevelScore cached = _socialWorker.GetCachedFriendsScore(season, level);
            if (cached != null && cached.Friends != null)
            {
                friends = cached.Friends;
            }
            // Logged in with cached friend scores for the level gives Online. Logged in without
            // them gives Invite. Not logged in stays Offline with an empty list.
            mode = friends.Count > 0 ? LevelWindowSocialMode.Online : LevelWindowSocialMode.Invite;
        }
        _socialPanel.RefreshPanel(mode, friends, _socialWorker.GetCurrentSocialProfile(), score, _socialWorker.NeverLoginedBefore());
    }

    // On the first level the tutorial explains the versions until all of them are won.
    protected void PrepareTutorial()
    {
        // Shown only on season 0, level 0, while fewer than 3 seashells are collected there.
        _tutorial.SetActive(_season == 0 && _level == 0 && _seashells < 3);
    }

    protected virtual void RefreshStarsAndScore()
    {
        _stars = UserDataHolder.GetStarsForLevel(_season, _level);
        _score = UserDataHolder.GetScoreForLevel(_season, _level);
    }

    protected virtual void tk2dOnPlayButtonPressed(tk2dUIItem obj)
    {
        // Overrides need to call this for the version picked in the type panel to reach
        // AppController.
        AppController.GetInstance().currentLevelVersion = _levelTypePanel.GetSelected();
    }

    protected virtual SelectFriendSource CalclulateAnalyticsData(bool isBig)
    {
        // The big and small invite buttons are reported as different sources.
        return isBig ? SelectFriendSource.StartLevelWindowBig : SelectFriendSource.StartLevelWindowSmall;
    }

    public virtual void PrepareTest(params object[] args)
    {
    }

    private void OnInvitePressed(bool isBig)
    {
        SelectFriendData data = new SelectFriendData(WindowMode.Invite, CalclulateAnalyticsData(isBig));
        _socialWorker.ShowFriendWindow(FriendWindowData.GetDummy(data));
    }

    private void OnLoginPressed(SocialNetworkType type)
    {
        _socialWorker.SimpleLogin(type);
    }
}
