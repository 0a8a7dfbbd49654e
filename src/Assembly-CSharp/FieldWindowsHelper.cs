/*
 * Drives the chain of popup windows shown after a level ends, and then loads the next scene. A win
 * enters at StartWinWindowsSequence and can pass through champion, save-friend, treasure, win,
 * rate and special-season windows, each step continuing from the previous window's close callback
 * or OnWindowDestroy event. A loss enters at ShowLooseWindowSequence. The battle result is kept in
 * _endBattleResult and the player's replay-or-map choice in _isGameNextScene, so both must be set
 * before the later callbacks read them. Friend scores arrive through a SocialWorker event and feed
 * the champion window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class FieldWindowsHelper : MonoBehaviour
{
    private WindowsController _wc;
    private AppController _ac;
    private SocialWorker _socialWorker;
    private EndBattleResult _endBattleResult;
    private bool _isGameNextScene;
    private List<FriendProgress> _friendScore;
    /// <summary>
    /// Stored by ShowEchinus and invoked when the echinus or bomb window is destroyed; a second
    /// ShowEchinus call replaces it.
    /// </summary>
    private Action<EchinusLogicStatus> _echinusCallback;

    private void Start()
    {
        _ac = AppController.GetInstance();
        _wc = _ac.WindowsController;
        _friendScore = new List<FriendProgress>();
    }

    /// <summary>
    /// Fetches the SocialWorker itself instead of going through _ac, because Unity calls OnEnable
    /// before Start and _ac is still null at that point.
    /// </summary>
    private void FindSocialWorker()
    {
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    private void OnEnable()
    {
        FindSocialWorker();
        // Each enable subscribes and each disable unsubscribes, so re-enabling the component does
        // not add a duplicate handler.
        _socialWorker.OnFriendScoreRecieved += OnFriendScoreRecieved;
    }

    private void OnDisable()
    {
        _socialWorker.OnFriendScoreRecieved -= OnFriendScoreRecieved;
    }

    private void OnFriendScoreRecieved(FriendsLevelScore score)
    {
        // Replaces the list with the latest received scores; ShowChampionWindow reads whatever
        // list is current, which is the empty one from Start if no event has arrived.
        _friendScore = score.Friends;
    }

    /// <summary>
    /// Returns true when the cached cross-promo banner was shown, and then callback runs only once
    /// the banner reports the player's choice. Otherwise callback runs at once and false is
    /// returned, so the caller's continuation is reached in both cases.
    /// </summary>
    private bool ShowCrossPromo(Action callback)
    {
        CrossPromoShowData crossPromoShowData = UserDataHolder.GetCrossPromoShowData();
        if (crossPromoShowData.IsAllReady())
        {
            // The show is reported before ShowCachedBanner is tried, so it is counted even when
            // that call returns false.
            UserDataHolder.ReportPopUpShowed();
            CrossPromo crossPromo = GameObject.FindGameObjectWithTag("CrossPromo").GetComponent<CrossPromo>();
            if (crossPromo != null && crossPromo.ShowCachedBanner((bool clickPlay, string projectSlug) =>
            {
                callback();
                CrossPromoAnalytics.SendPopup(clickPlay, projectSlug, CrossPromoSource.Default);
            }))
            {
                return true;
            }
        }
        callback();
        return false;
    }

    /// <summary>
    /// A champion sees the leaderboard window first. A non-special-season win goes straight to the
    /// seashell/treasure/bonus branching. A special-season non-champion win skips that branching
    /// and opens the win window.
    /// </summary>
    public void StartWinWindowsSequence(EndBattleResult endBattleResult)
    {
        _endBattleResult = endBattleResult;
        if (_endBattleResult.IsChampion)
        {
            ShowChampionWindow();
        }
        else if (!_endBattleResult.IsSpecialSeason)
        {
            OnChampionWindowClosed();
        }
        else
        {
            ShowWinWindow();
        }
    }

    private void ShowChampionWindow()
    {
        SocialWorker socialWorker = AppController.GetInstance().SocialWorker;
        SocialProfile currentSocialProfile = socialWorker.GetCurrentSocialProfile();
        // The player's entry uses this level's points, while the friend entries come from the last
        // received score list.
        SocialArea.MiniTopPersonData player = new SocialArea.MiniTopPersonData(currentSocialProfile, _endBattleResult.levelWinData.Points);
        SocialArea.MiniTopPersonData[] friends = new SocialArea.MiniTopPersonData[_friendScore.Count];
        for (int i = 0; i < _friendScore.Count; i++)
        {
            friends[i] = new SocialArea.MiniTopPersonData(_friendScore[i]);
        }
        ChampionWindow championWindow = _wc.ShowWindow(WindowType.Champion) as ChampionWindow;
        championWindow.Init(delegate
        {
            OnChampionWindowClosed();
        }, player, friends);
    }

    private void OnChampionWindowClosed()
    {
        // Branches in order: seashell (with an optional save-friend window) leads to the win
        // window; treasure shows a coin reward and then the map; a bonus level without treasure
        // goes straight to the map; anything else opens the win window. The treasure and bonus
        // paths never reach the rate window or FinalLoad.
        if (_endBattleResult.Seashell)
        {
            if (_endBattleResult.FriendSecured)
            {
                ShowSaveFriendWindow(delegate
                {
                    OnSaveFriendsWindowClosed();
                });
                return;
            }
            OnSaveFriendsWindowClosed();
        }
        else if (_endBattleResult.Treasure)
        {
            TreasureWindow treasureWindow = _wc.ShowWindow<TreasureWindow>(WindowType.Treasure);
            // Coin amount is looked up from user data by the level number.
            int bonusLevelRevard = UserDataHolder.GetBonusLevelRevard(_endBattleResult.levelWinData.LevelNumber);
            treasureWindow.Initalize(RewardNodeItem.GetCoinReward(bonusLevelRevard));
            // ReturnToMap loads the regular map scene whatever SpecialMode is, unlike LoadMap.
            treasureWindow.OnWindowDestroy += ReturnToMap;
        }
        else if (_endBattleResult.IsBonusLevel && !_endBattleResult.Treasure)
        {
            ReturnToMap(null);
        }
        else
        {
            OnSeashellWindowClosed();
        }
    }

    private void ShowWinWindow()
    {
        // The special window takes the close handler through Init, while the normal window raises
        // OnWinWindowClosed as an event; both end in OnWinWindowClosed.
        if (AppController.GetInstance().SpecialMode != SpecialSeasonMode.None)
        {
            WinWindowSpecial winWindowSpecial = _wc.ShowWindow<WinWindowSpecial>(WindowType.WinWindowSpecial);
            winWindowSpecial.Init(OnWinWindowClosed, _endBattleResult);
        }
        else
        {
            LevelWinWindow levelWinWindow = _wc.ShowWindow(WindowType.LevelWin) as LevelWinWindow;
            levelWinWindow.Init(_endBattleResult);
            levelWinWindow.OnWinWindowClosed += OnWinWindowClosed;
        }
    }

    private void OnSaveFriendsWindowClosed()
    {
        OnSeashellWindowClosed();
    }

    private void OnSeashellWindowClosed()
    {
        ShowWinWindow();
    }

    private void ShowSeashellWindow(Action callback)
    {
        SeashellWindow seashellWindow = _wc.ShowWindow(WindowType.Seashell) as SeashellWindow;
        seashellWindow.Init(callback);
    }

    private void ShowSaveFriendWindow(Action callback)
    {
        SaveFriendWindow saveFriendWindow = _wc.ShowWindow(WindowType.SaveFriend) as SaveFriendWindow;
        saveFriendWindow.Init(callback);
    }

    private void OnWinWindowClosed(LevelWinWindowResult result)
    {
        // Next and Close lead to a map scene, while AnotherMode and Replay start a battle; a
        // result not listed here loads nothing.
        switch (result)
        {
            case LevelWinWindowResult.Next:
                ShowPostVictoryWindows(isGameNextScene: false);
                break;
            case LevelWinWindowResult.AnotherMode:
                ShowPostVictoryWindows(isGameNextScene: true);
                break;
            case LevelWinWindowResult.Close:
                ShowPostVictoryWindows(isGameNextScene: false);
                break;
            case LevelWinWindowResult.Replay:
                ShowPostVictoryWindows(isGameNextScene: true);
                break;
        }
    }

    private void ShowPostVictoryWindows(bool isGameNextScene)
    {
        int currentLevel = AppController.GetInstance().currentLevel;
        _isGameNextScene = isGameNextScene;
        // The rate prompt appears only after the first win on level 9, 19, 29 or 39 and while
        // ViralController allows it. For example, a repeat win on level 19 goes straight to
        // OnRateWindowClosed.
        bool isSeafriendLevel = currentLevel == 9 || currentLevel == 19 || currentLevel == 29 || currentLevel == 39;
        if (isSeafriendLevel && _endBattleResult.IsFirstWin && ViralController.AppRateAvaliable())
        {
            ShowAppRateWindow();
        }
        else
        {
            OnRateWindowClosed(null);
        }
    }

    private void ShowAppRateWindow()
    {
        // Availability is checked again here, so the method also works when called on its own.
        if (ViralController.AppRateAvaliable())
        {
            RateWindow rateWindow = _wc.ShowWindow(WindowType.Rate) as RateWindow;
            rateWindow.OnWindowDestroy += OnRateWindowClosed;
        }
        else
        {
            OnRateWindowClosed(null);
        }
    }

    private void OnRateWindowClosed(WindowWithClose sender)
    {
        // Level 4 in special-season mode ends the season: the season-complete window, then the
        // reward window, then FinalLoad. Any other case goes straight to FinalLoad.
        if (AppController.GetInstance().currentLevel == 4 && AppController.GetInstance().SpecialMode != SpecialSeasonMode.None)
        {
            WindowWithClose windowWithClose = _wc.ShowWindow<WindowWithClose>(WindowType.SeasonCompleteWindowSpecial);
            windowWithClose.OnWindowDestroy += OnSeasonCompleteWindowClose;
            SpecialSeasonUserDataHolder.ReportCompleteWindowShow();
        }
        else
        {
            FinalLoad();
        }
    }

    private void OnSeasonCompleteWindowClose(WindowWithClose obj)
    {
        WindowWithClose windowWithClose = _wc.ShowWindow<WindowWithClose>(WindowType.RewardWindowSpecial);
        windowWithClose.OnWindowDestroy += OnRewardWindowClose;
    }

    private void OnRewardWindowClose(WindowWithClose obj)
    {
        // SpecialMode is cleared before FinalLoad, so LoadMap then sees None and loads the regular
        // map scene rather than the special one.
        AppController.GetInstance().SpecialMode = SpecialSeasonMode.None;
        UserDataHolder.AddSpecialSeasonReward();
        SpecialSeasonUserDataHolder.ReportRewardToken();
        FinalLoad();
    }

    public void ShowLooseWindowSequence(EndBattleResult endBattleResult)
    {
        // A loss in special mode shows its own window with no cross-promo. Otherwise the
        // cross-promo banner may appear first, and the loss window opens after it.
        if (AppController.GetInstance().SpecialMode != SpecialSeasonMode.None)
        {
            AppController.GetInstance().WindowsController.ShowWindow(WindowType.LooseWindowSpecial);
        }
        else
        {
            ShowCrossPromo(delegate
            {
                AppController.GetInstance().WindowsController.ShowWindow(WindowType.LooseLevel);
            });
        }
    }

    public void ShowEchinus(Action<EchinusLogicStatus> callback)
    {
        WindowWithClose windowWithClose = null;
        if (_ac.SpecialMode == SpecialSeasonMode.None)
        {
            windowWithClose = _wc.ShowWindow<WindowWithClose>(WindowType.EchinusWindow);
        }
        else
        {
            windowWithClose = _wc.ShowWindow<WindowWithClose>(WindowType.BombWindow);
        }
        // Both window types report back through OnEchinsWindowClosed, which reads the status from
        // the sender.
        windowWithClose.OnWindowDestroy += OnEchinsWindowClosed;
        _echinusCallback = callback;
    }

    private void OnEchinsWindowClosed(WindowWithClose sender)
    {
        EchinusWindow echinusWindow = sender as EchinusWindow;
        EchinusLogicStatus status = echinusWindow.GetStatus();
        // The null check lets ShowEchinus be given null, so the window is shown without a result
        // handler.
        if (_echinusCallback != null)
        {
            _echinusCallback(status);
        }
    }

    private void FinalLoad()
    {
        // _isGameNextScene was set in ShowPostVictoryWindows: true starts another battle, and
        // false loads a map scene chosen by SpecialMode.
        if (_isGameNextScene)
        {
            LoadGame();
        }
        else
        {
            LoadMap();
        }
    }

    private void ReturnToMap(WindowWithClose window)
    {
        AppController.GetInstance().LoadSceneAsync(AppController.MAP_SCENE_NAME);
    }

    private void LoadGame()
    {
        AppController.GetInstance().StartBattle();
    }

    private void LoadMap()
    {
        if (AppController.GetInstance().SpecialMode != SpecialSeasonMode.None)
        {
            AppController.GetInstance().LoadSceneAsync(AppController.SPECIAL_SCENE_NAME);
        }
        else
        {
            AppController.GetInstance().LoadSceneAsync(AppController.MAP_SCENE_NAME);
        }
    }
}
