/*
 * Drives the level win screen. Init fills the window from the battle result, lays out the Next and
 * Play buttons by seashell count and may start a social sync. Close, Play and Next are ignored
 * while the seashell panel still animates. Next may first post a share through the social worker,
 * whose result reaches the indication via OnPostFinished. Only a successful indication animation
 * runs the stored post-share action, which closes the window and raises OnWinWindowClosed.
 * PrepareTest swaps the real post for a timed fake.
 */
using System;
using System.Collections;
using UnityEngine;

public class LevelWinWindow : BaseLevelWindow
{
    public event Action<LevelWinWindowResult> OnWinWindowClosed;

    public tk2dUIItem NextButton;

    private EndBattleResult _result;

    private PostWallData _postWallData;

    /// <summary>
    /// Index 0 outlines the yellow Next button and index 1 the green one, so at least two colors
    /// are needed.
    /// </summary>
    [SerializeField]
    private UnityEngine.Color[] _outlineColors;

    [SerializeField]
    private float _buttonsOffset = 120f;

    [SerializeField]
    private BaseAsyncIndication _indication;

    [SerializeField]
    private tk2dUIToggleButton _shareCheckbox;

    /// <summary>
    /// Stored by TryShare while a post is in flight, and run only after a successful indication.
    /// </summary>
    private Action _postShareAction;

    /// <summary>
    /// Zero posts for real; 1 fakes a successful post, and any other positive value fakes a failed
    /// one.
    /// </summary>
    private int _shareTestMode;

    public void Init(EndBattleResult result)
    {
        ScaleWindow();

        _result = result;

        _season = _result.levelWinData.Season;
        _level = _result.levelWinData.LevelNumber;

        // Must run before the panel data below, which reads _stars, and before
        // RefreshGraphicsSocial, which reads _score.
        RefreshStarsAndScore();

        _seashells = result.SeashellCount;

        var data = new LevelTypePanelData(_seashells, _stars, _result.Seashell);

        _levelTypePanel.Init(data);
        AppController.GetInstance().currentLevelVersion = _levelTypePanel.GetSelected();

        RefreshTaskPanel(_seashells == 3);
        _seashellPanel.Init(_seashells, _result.Seashell);

        RefreshGraphicsSocial(_level, _season, _score);
        RefreshHeader();

        PrepareTutorial();
        // Reads _seashells, so it must follow the assignment above.
        RefreshButtons();

        // Reset on every Init, so a post only happens when the player ticks the box again.
        _shareCheckbox.IsOn = false;

        // Hides the checkbox's parent when offline or not logged in, so sharing cannot be chosen.
        if (Application.internetReachability == NetworkReachability.NotReachable || !(Integration.IsLogined()))
        {
            _shareCheckbox.transform.parent.gameObject.SetActive(false);
        }

        _indication.Init();

        var social = AppController.GetInstance().SocialWorker;

        // Starts a sync only for a user who logged in before, is online and is not already
        // syncing.
        if (social.WasLoginedBefore() && Application.internetReachability != NetworkReachability.NotReachable && !AppController.GetInstance().SocialWorker.IsSyncStarted())
        {
            social.StartSyncroinzation();
        }
    }

    private void RefreshButtons()
    {
        var nextTransform = NextButton.transform;

        var nextSprite = nextTransform.GetComponentInChildren<tk2dBaseSprite>();
        var nextText = nextTransform.GetComponentInChildren<TextMeshController>();

        // Below three seashells both buttons show; with an offset of 120, Next sits at x -120 and
        // Play at x 120. With three seashells only a centered green Next remains.
        if (_seashells < 3)
        {
            NextButton.gameObject.SetActive(true);
            nextTransform.localPosition = GetButtonPositionWithOffset(nextTransform.localPosition, -_buttonsOffset);
            nextSprite.SetSprite("btn_yellow");
            nextText.EffectColor = _outlineColors[0];

            PlayButton.gameObject.SetActive(true);
            var playTransform = PlayButton.transform;
            playTransform.localPosition = GetButtonPositionWithOffset(playTransform.localPosition, _buttonsOffset);
        }
        else
        {
            NextButton.gameObject.SetActive(true);
            nextTransform.localPosition = GetButtonPositionWithOffset(nextTransform.localPosition, 0);
            nextSprite.SetSprite("btn_green");
            nextText.EffectColor = _outlineColors[1];

            PlayButton.gameObject.SetActive(false);
        }

        nextText.RefreshEffectColor();
    }

    /// <summary>
    /// Replaces x outright instead of adding to it, so repeated Init calls do not make the buttons
    /// drift.
    /// </summary>
    private Vector3 GetButtonPositionWithOffset(Vector3 pos, float offset)
    {
        return new Vector3(offset, pos.y, pos.z);
    }

    /// <summary>
    /// Handlers attach on enable and detach on disable, so a hidden window gets no callbacks.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        NextButton.OnClickUIItem += tk2dOnNextButtonClick;
        _socialWorker.OnPostFinished += OnPostFinished;
        _seashellPanel.OnAnimationFinished += OnSeashellAnimationFinished;

        _indication.OnAnimationFinished += OnIndicationAnimationFinished;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        NextButton.OnClickUIItem -= tk2dOnNextButtonClick;
        _socialWorker.OnPostFinished -= OnPostFinished;
        _seashellPanel.OnAnimationFinished -= OnSeashellAnimationFinished;

        _indication.OnAnimationFinished -= OnIndicationAnimationFinished;
    }

    /// <summary>
    /// A failed post leaves the window open, since the stored action runs only on success.
    /// </summary>
    private void OnIndicationAnimationFinished(bool success)
    {
        if (success && _postShareAction != null)
        {
            _postShareAction();
        }
    }

    private void OnSeashellAnimationFinished()
    {
        _levelTypePanel.ReportRefreshReady();
    }

    protected override void tk2dOnCloseButtonPressed(tk2dUIItem obj)
    {
        if (_seashellPanel.IsAnimationReady())
        {
            MapGUIController.PrepareMapController(_result.IsNewLevel, _result.IsNewSeason, false, _result.IsPaywallReady);
            OnWindowClose();

            FireOnWinWindowClosed(LevelWinWindowResult.Close);
        }
    }

    protected override void tk2dOnPlayButtonPressed(tk2dUIItem obj)
    {
        if (_seashellPanel.IsAnimationReady())
        {
            base.tk2dOnPlayButtonPressed(obj);
            OnWindowClose();

            FireOnWinWindowClosed(LevelWinWindowResult.AnotherMode);
        }
    }

    /// <summary>
    /// Next closes at once unless a share is requested; in that case closing waits for the share
    /// result.
    /// </summary>
    private void tk2dOnNextButtonClick(tk2dUIItem obj)
    {
        if (_seashellPanel.IsAnimationReady())
        {
            TryShare(OnNextButtonClick);
        }
    }

    private void TryShare(Action postShareAction)
    {
        // Sharing needs both connectivity and the ticked checkbox; otherwise the action runs at
        // once.
        if (Application.internetReachability != NetworkReachability.NotReachable && _shareCheckbox.IsOn)
        {
            StartShare();
            _postShareAction = postShareAction;
            return;
        }

        postShareAction();
    }

    private void OnNextButtonClick()
    {
        // The third argument is true here and false in the close handler, the only difference in
        // map preparation between the two paths.
        MapGUIController.PrepareMapController(_result.IsNewLevel, _result.IsNewSeason, true, _result.IsPaywallReady);
        OnWindowClose();

        FireOnWinWindowClosed(LevelWinWindowResult.Next);
    }

    private void FireOnWinWindowClosed(LevelWinWindowResult result)
    {
        if (OnWinWindowClosed != null)
        {
            OnWinWindowClosed(result);
        }
    }

    protected override void RefreshStarsAndScore()
    {
        // Normal levels take stars and points straight from the win data; other level types fall
        // back to the base calculation.
        if (_result.levelWinData.Type == LevelType.Normal)
        {
            _stars = _result.levelWinData.Stars;
            _score = _result.levelWinData.Points;
        }
        else
        {
            base.RefreshStarsAndScore();
        }
    }

    private void StartShare()
    {
        AuthWindowAnalyticsController.SetAuthWindowSource(AuthWindowSource.WinWindowShare);
        Resources.UnloadUnusedAssets();

        var levelNumber = AppController.GetInstance().GetCurrentReadableLevelNubmer();
        // The score comes from saved user data for the current season and level, not from _result.
        // The pattern's first placeholder gets the score and the second gets the level number.
        var score = UserDataHolder.GetScoreForLevel(AppController.GetInstance().currentSeason, AppController.GetInstance().currentLevel);

        var levelPattern = LangManager.GetText(LangElement.LevelWinPostMessagePattern);
        var msg = string.Format(levelPattern, score, levelNumber);

        // The default picture follows the current network. The sets below add a link, message and
        // picture for each of three networks, plus a caption for one of them and an app title.
        var picture = PostWallPictures.GetLevelCompleteCommonPicture(_socialWorker.GetCurrentType());

        _postWallData = new PostWallData(msg, "https://apps.facebook.com/YOUR_APP_NAMESPACE/", picture);

        _postWallData.LinkSet.Add(SocialNetworkType.Facebook, "https://apps.facebook.com/YOUR_APP_NAMESPACE/");
        _postWallData.LinkSet.Add(SocialNetworkType.OK, "http://ok.ru/game/YOUR_APP_NAME");
        _postWallData.LinkSet.Add(SocialNetworkType.VK, "http://vk.com/appYOUR_APP_ID");
        _postWallData.MessageSet.Add(SocialNetworkType.Facebook, msg);
        _postWallData.MessageSet.Add(SocialNetworkType.OK, msg);
        _postWallData.MessageSet.Add(SocialNetworkType.VK, msg);
        _postWallData.PictureSet.Add(SocialNetworkType.Facebook, PostWallPictures.GetLevelCompleteCommonPicture(SocialNetworkType.Facebook));
        _postWallData.PictureSet.Add(SocialNetworkType.OK, PostWallPictures.GetLevelCompleteCommonPicture(SocialNetworkType.OK));
        _postWallData.PictureSet.Add(SocialNetworkType.VK, PostWallPictures.GetLevelCompleteCommonPicture(SocialNetworkType.VK));
        _postWallData.CaptionSet.Add(SocialNetworkType.Facebook, LangManager.GetText(LangElement.FriendHelperDefaultName));
        _postWallData.AdditionalData.Add(AdditionalPostDataType.AppTitle, LangManager.GetText(LangElement.OkPostTitle));

        // Test mode skips the real post and fakes its result after two seconds.
        if (_shareTestMode > 0)
        {
            StartCoroutine(TestShare());
        }
        else
        {
            _socialWorker.PostWall(_postWallData, null);
        }

        // The indication starts after the post request, and analytics is sent whether or not the
        // post succeeds.
        _indication.ReportOperationStart();

        SendShareData();
    }

    private void OnPostFinished(bool result, PostWallData data)
    {
        // Compares by reference, so results of other posts, or results arriving before any share,
        // are ignored.
        if (_postWallData != null && data == _postWallData)
        {
            _indication.ReportOperationEnd(result);
        }
    }

    private void SendShareData()
    {
        var app = AppController.GetInstance();

        var evt = new AnalyticsEvent();

        evt.event_name = "boast of victory";
        evt.event_category = "wall post";
        evt.screen = "level win";
        evt.event_id = "7.2";
        // Reads the viral id before incrementing it, so each share event carries the value from
        // before the increment.
        evt.event_count = app.AnalyticsSender.GetViralId();

        app.AnalyticsSender.IncreaseViralId();
        app.AnalyticsSender.SendEvent(evt);
    }

    protected override SelectFriendSource CalclulateAnalyticsData(bool isBig)
    {
        AuthWindowAnalyticsController.SetAuthWindowSource(AuthWindowSource.WinWindowMiniTop);

        if (isBig)
        {
            return SelectFriendSource.WinLevelWindowBig;
        }

        return SelectFriendSource.WinLevelWindowSmall;
    }

    public override void PrepareTest(params object[] args)
    {
        _shareTestMode = (int)args[0];
    }

    private IEnumerator TestShare()
    {
        yield return new WaitForSeconds(2f);

        OnPostFinished(_shareTestMode == 1, _postWallData);
    }
}
