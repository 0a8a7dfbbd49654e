/*
 * Runs the level map scene. Start reads the opened level, opened season and per-season conch
 * counts from UserDataHolder, picks which season to display, sets up the play and bonus buttons,
 * and places or animates the mermaid. It then starts loading the background through
 * BackgroundHelper, whose callbacks swap the sprite and refresh the buttons, the conch text and
 * the mermaid. Static fields set by PrepareMapController before the scene loads tell Start which
 * windows to open, and ResetMode clears them afterwards. Button presses, sync and login results,
 * and app unpause lead into chains of windows shown through the windows controller. OnDisable
 * removes the handlers that OnEnable adds and saves the displayed season to
 * UserDataHolder.PreviousSeason.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Map controller built on BaseMapController, which supplies _ac (used as the app controller) and
/// _wc (used to show, query and count windows).
/// </summary>
class MapGUIController : BaseMapController
{
    /// <summary>
    /// Seconds between the polled visibility checks of the free coins and offer wall buttons in
    /// ChangeButtonsVisibility.
    /// </summary>
    const float BUTTONS_CHECK_TIMEOUT = 0.5f; 
    public GameObject ButtonPrefab;
    public tk2dSprite Background;
    public tk2dUIItem[] BonusButtons;
    public tk2dUIItem[] Buttons;
    /// <summary>
    /// PlayButtonController of each entry in Buttons, at the same index; its transforms are used as
    /// mermaid and scroll positions.
    /// </summary>
    private PlayButtonController[] _bController;
    public tk2dUIItem SeasonIncreaseButton;
    public tk2dUIItem SeasonDecreaseButton;
    public tk2dUIItem CrabButton;
    public tk2dUIItem SeafriendsButton;
    public FreeCoinsButtonController FreeCoinsButton;
    public tk2dUIItem SettingsButton;
    public AudioSource MainAudioSource;
    public List<SoundData> Sounds = new List<SoundData>();
    /// <summary>
    /// Season currently displayed, which can differ from _openSeason; IncreaseSeason and
    /// DecreaseSeason keep it between 0 and 52.
    /// </summary>
    private int _seasonIndex;
    /// <summary>
    /// Furthest opened level and season as reported by UserDataHolder.GetOpenedLevel.
    /// </summary>
    private int _openLevel;
    private int _openSeason;
    /// <summary>
    /// Conch count of the displayed season; it decides which bonus buttons are active and what the
    /// conch text shows.
    /// </summary>
    private int _conches;
    private float _timer;
    public MapScrollController ScrollController;
    /// <summary>
    /// Conch counts indexed by season; _conches is always read from here with _seasonIndex.
    /// </summary>
    private int[] _conchesInSeason;
    public TextMesh ConchesText;

    /// <summary>
    /// Static so they carry over from PrepareMapController into the next Start; -1 means nothing
    /// pending, and ResetMode restores that value.
    /// </summary>
    private static int NextLevelToOpen = -1, NextSeasonToOpen = -1;
    private static bool IsNeedMoveMermaid, IsNeedOpenNextWindow, ShowMapWindow;
    /// <summary>
    /// TryShowOffer compares this to AppController.SPECIAL_SCENE_NAME; ResetMode sets it to the map
    /// scene name.
    /// </summary>
    public static string PrevSeneName;
    public static bool AuthInMenu;
    /// <summary>
    /// Static guard so CheckDailyBonus runs its check only once; nothing in this class sets it back
    /// to false.
    /// </summary>
    public static bool DailyBonusWindowShowed;

    public MapTutorialsController TutorialController;
    public MermaidIndicator MermaidIndicator;
    public SyncIndicator SyncIndicator;
    private bool isCrossPromoWindowShowed = false;
    [SerializeField]
    private tk2dUIItem _offerWallButton;
    [SerializeField]
    private ScrollableFriendPanel _friendPanel;

    /// <summary>
    /// Accumulates Time.deltaTime until it reaches BUTTONS_CHECK_TIMEOUT, then goes back to zero.
    /// </summary>
    private float _buttonCheckTimer;
    private BackgroundHelper _backgroundHelper;
    public GameObject SeasonChangeSpinner;
    /// <summary>
    /// When true, the first button of the season after _openSeason becomes the mermaid's target,
    /// and pressing it opens the season purchase window instead of a level.
    /// </summary>
    private bool _paywallReady;
    /// <summary>
    /// Set by the daily bonus check result and consumed once by the callback built in
    /// TryShowOfferAndDailyBonus.
    /// </summary>
    private bool _needToOpenDailyBonusWindow;
    /// <summary>
    /// Makes DisableLoadingScreen act only once per scene.
    /// </summary>
    private bool _isLoadingScreenHidden;

    protected override void Start()
    {
        base.Start();
        // Plain assignment, so it replaces whatever handler was set before; authorising in that
        // offer window starts a sync.
        MakeWord2016OfferWindow.OnAuth = OnAuthInMakeWordOffer;

        // The helper's events must be hooked before RefreshBackgroundGraphics starts loading, or
        // the first background result would be missed.
        _backgroundHelper = new BackgroundHelper();
        _backgroundHelper.OnBackgroundLoaded += OnBackgroundLoaded;
        _backgroundHelper.OnBackgroundDummyDisplay += OnDummyDisplay;

        OpenedLevelData openedLevelData = UserDataHolder.GetOpenedLevel();

        _openLevel = openedLevelData.OpenedLevel;
        _openSeason = openedLevelData.OpenedSeason;
        _conchesInSeason = openedLevelData.Conches;
        _paywallReady = openedLevelData.PaywallReady;

        // The returned tutorial flag suppresses the automatic window chain in
        // MoveMermaidAndShowWindows.
        bool isTutorialMode = TutorialController.Init();

        // A negative PreviousSeason means there is no saved view, so the open season is shown, or
        // the next one when the paywall is ready, capped at 52. Example: open season 4 with
        // paywall ready shows season 5; with open season 52 it stays at 52.
        if (UserDataHolder.PreviousSeason < 0)
        {
            if (!_paywallReady)
            {
                _seasonIndex = _openSeason;
            }
            else
            {
                _seasonIndex = Mathf.Min(_openSeason + 1, 52);
            }
        }
        else
        {
            _seasonIndex = UserDataHolder.PreviousSeason;
        }

        // Conches must have an entry for the chosen season index.
        _conches = openedLevelData.Conches[_seasonIndex];

        // The cache and Buttons share indices, so the mermaid and scroll code can address a
        // level's button by its level number.
        _bController = new PlayButtonController[Buttons.Length];
        for (int i = 0; i < Buttons.Length; i++)
        {
            _bController[i] = Buttons[i].GetComponent<PlayButtonController>();
            _bController[i].SetLevelNumber(_seasonIndex, i);
            _bController[i].SetLevelActive(_openSeason, _openLevel, _paywallReady);
        }
        for (int i = 0; i < BonusButtons.Length; i++)
        {
            PlayButtonController bonusButton = BonusButtons[i].GetComponent<PlayButtonController>();
            bonusButton.SetBonusLevelNumber(_seasonIndex, i);
            // Bonus buttons unlock by the conch count of the displayed season, not by level
            // progress.
            bonusButton.SetBonusLevelActive(_conches);
        }

        if (_seasonIndex == 0)
        {
            SeasonDecreaseButton.gameObject.SetActive(false);
        }
        else
        {
            SeasonDecreaseButton.gameObject.SetActive(true);
        }

        // Resets to Normal because OnBonusButtonPressed switches it to Bonus before starting a
        // battle.
        _ac.currentLevelVersion = LevelType.Normal;
        RefreshCrabButton();

        // Must run before ResetMode, because it reads the static flags that ResetMode clears.
        MoveMermaidAndShowWindows(isTutorialMode);
        // fromStart true means a cached background is swapped in at once, with no spinner and no
        // half-second delay.
        RefreshBackgroundGraphics(true);

        ResetMode();
        _friendPanel.Initailze();
        RefreshListButtons();
        SendMapStartAnalytics();
        AdHelper.TryInitAfterStart();
        FreeCoinsButton.ChangeVisibilityNow(true);

        RefreshOfferButton();

        _ac.PaymentController.TryInit();
        _ac.SpecialMode = SpecialSeasonMode.None;
        _ac.SpecialSeasonChecker.RefreshSpecialSeason(Constants.SPECIAL_SEASON_MODE.Key);
        ChangeOfferWallButtonVisibility();
        SendMapViewAnalytics();

        SoundManager.Init(MainAudioSource);
        Sounds.ForEach((soundData) => { SoundManager.LoadSound(soundData); });
        // Safety net that forces the loading screen off after two seconds, even while the daily
        // bonus check window is open or if no background callback has arrived.
        StartCoroutine(WaitAndDisableLoadingScreen());
    }

    IEnumerator WaitAndDisableLoadingScreen()
    {
        yield return new WaitForSeconds(2);
        DisableLoadingScreen(true);
    }

    /// <summary>
    /// Also called from ChangeButtonsVisibility, so the button follows readiness and connectivity
    /// changes within about half a second.
    /// </summary>
    private void ChangeOfferWallButtonVisibility()
    {
        if (_ac.OfferWallLoader.IsOfferWallReady() && Application.internetReachability != NetworkReachability.NotReachable)
        {
            _offerWallButton.gameObject.SetActive(true);
        }
        else
        {
            _offerWallButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Ignores results for a season that is no longer displayed, which happens when the user
    /// switches seasons before loading ends. A cached load after a user switch keeps the spinner up
    /// for half a second, while other sources or the first load swap the sprite at once. Either
    /// way, it then tries to hide the loading screen.
    /// </summary>
    private void OnBackgroundLoaded(tk2dSpriteCollectionData data, int seasonIndex, BackgroundLoadSource source, bool fromStart)
    {
        if (_seasonIndex == seasonIndex)
        {
            if (source == BackgroundLoadSource.AssetBundleCache)
            {
                if (!fromStart)
                {
                    StartCoroutine(DisableSeasonSpinnerWithDelay(data));
                }
                else
                {
                    ChangeBackgroundAndRefreshMap(data);
                }
            }
            else
            {
                ChangeBackgroundAndRefreshMap(data);
            }
            DisableLoadingScreen();
        }
    }

    /// <summary>
    /// A placeholder background has been provided for the season; it is shown at once and the
    /// loading screen is dropped.
    /// </summary>
    private void OnDummyDisplay(tk2dSpriteCollectionData data, int seasonIndex)
    {
        if (_seasonIndex == seasonIndex)
        {
            DisableLoadingScreen();
            ChangeBackgroundAndRefreshMap(data);
        }
    }

    /// <summary>
    /// Non-forced calls leave the loading screen up while the daily bonus check window is active;
    /// the processResult delegate in CheckDailyBonus hides the loading indicator itself. The flag
    /// makes later calls return early.
    /// </summary>
    private void DisableLoadingScreen(bool isForceDisabling = false)
    {
        if (_isLoadingScreenHidden)
        {
            return;
        }
        if (isForceDisabling || !_wc.IsWindowActive(WindowType.DailyBonusCheck))
        {
            _ac.SetActiveLoading(false);
            _isLoadingScreenHidden = true;
        }
    }

    /// <summary>
    /// Runs after a season switch served from cache; the spinner was turned on in
    /// RefreshBackgroundGraphics.
    /// </summary>
    private IEnumerator DisableSeasonSpinnerWithDelay(tk2dSpriteCollectionData data)
    {
        yield return new WaitForSeconds(0.5f);
        SeasonChangeSpinner.SetActive(false);
        ChangeBackgroundAndRefreshMap(data);
    }

    /// <summary>
    /// A null collection leaves the current sprite in place, but conches, buttons and mermaid are
    /// still refreshed for _seasonIndex.
    /// </summary>
    private void ChangeBackgroundAndRefreshMap(tk2dSpriteCollectionData data)
    {
        if (data != null)
        {
            Background.SetSprite(data, 0);
        }
        _conches = _conchesInSeason[_seasonIndex];

        RefreshConchesText();
        RefreshButtonsGraphics();
        RefreshMermaidGraphics();
    }


    /// <summary>
    /// Marks any later level replay as started from the map.
    /// </summary>
    private void SendMapStartAnalytics()
    {
        AppController ac = AppController.GetInstance();
        ac.AnalyticsSender.FReplayReason = FieldReplayReason.FromMap;
    }

    /// <summary>
    /// Sets the scroll's previous position first: the button from GetButtonIndex when no next level
    /// is pending, otherwise the NextLevelToOpen button. Without a mermaid move, it places the
    /// mermaid and opens the pending level window, the season purchase window, or the update, daily
    /// bonus and offer chain. With a move, the level window for _openLevel opens only after the
    /// mermaid arrives.
    /// </summary>
    private void MoveMermaidAndShowWindows(bool isTutorialMode)
    {
        if (NextLevelToOpen < 0)
        {
            int i = GetButtonIndex();
            ScrollController.ChangePrevPostition(_bController[i].transform.localPosition);
        }
        else
        {
            ScrollController.ChangePrevPostition(_bController[NextLevelToOpen].transform.localPosition);
        }

        if (!IsNeedMoveMermaid)
        {
            RefreshMermaidGraphics();
            if (IsNeedOpenNextWindow)
            {
                CheckAndOpenLevelWindow(Buttons[NextLevelToOpen]);
            }
            else if (!isTutorialMode)
            {
                if (ShowMapWindow)
                {
                    ShowOpenSeasonWindow();
                }
                else
                {
                    // The update window gets TryShowOfferAndDailyBonus as its callback, so the
                    // chain goes on after it; when no update window is shown, the chain runs
                    // directly.
                    bool isAppUpdateWindowShowed =
                        TryShowAppUpdateWindow(AppUpdateCallReason.FromSwitchToMap, TryShowOfferAndDailyBonus);
                    if (!isAppUpdateWindowShowed)
                    {
                        TryShowOfferAndDailyBonus();
                    }
                }
            }
        }
        else
        {
            if (IsNeedOpenNextWindow)
            {
                MoveMermaid(delegate
               {
                   CheckAndOpenLevelWindow(Buttons[_openLevel]);
               });
            }
            else
            {
                MoveMermaid(null);
            }
        }
    }

    /// <summary>
    /// Returns false without showing anything unless both an update and its window are available;
    /// otherwise it shows the window and hands it the reason and the continuation callback.
    /// </summary>
    private bool TryShowAppUpdateWindow(AppUpdateCallReason callReason, System.Action callback)
    {
        if (!AppUpdateController.Instance.IsUpdateAvailable
            || !AppUpdateController.Instance.IsUpdateWindowAvailable)
        {
            return false;
        }

        AppUpdateWindow appUpdateWindow =
            AppController.GetInstance().WindowsController.ShowWindow(WindowType.AppUpdate) as AppUpdateWindow;
        
        appUpdateWindow.Initialize(callReason, callback);
        return true;
    }

    /// <summary>
    /// Only the daily bonus check runs here. CheckDailyBonus either gives the callback to the check
    /// window or calls it at once. The callback opens the DailyBonus window only if the check set
    /// _needToOpenDailyBonusWindow, clears that flag so it cannot open twice, and then tries the
    /// seasonal offer window.
    /// </summary>
    private void TryShowOfferAndDailyBonus()
    {
        System.Action offerShowCallback = delegate
        {
            System.Action dailyBonusShowCallback = delegate
            {
                if (_needToOpenDailyBonusWindow)
                {
                    _needToOpenDailyBonusWindow = false;
                    DailyBonusWindow dailWindow = _wc.ShowWindow<DailyBonusWindow>(WindowType.DailyBonus);
                    dailWindow.Init(UserDataHolder.GetDailyBonusNumber());
                    ValentinesDay2017Check.TryOpenOfferWindow(ValentinesDay2017OfferShowReason.DailyBonus);
                }
            };
            dailyBonusShowCallback();
        };

        CheckDailyBonus(offerShowCallback);
    }

    /// <summary>
    /// The new-format offer is tried first, and the older action windows only when it shows
    /// nothing. The motivation window is tried on its own whenever the previous scene was not the
    /// special scene. The return value ignores whether the motivation window was shown.
    /// </summary>
    private bool TryShowOffer(OfferShowCallReason callReason, System.Action callback)
    {
        bool isNewFormatOfferShowed = OffersShowController.Instance.TryShowOfferWindow(callReason, callback);
        bool isOldOfferWindowShowed = false;

        if (!isNewFormatOfferShowed)
        {
            // After the paywall, auto is false, so ShowActionsWindows skips the
            // IsCanShowOfferWindow frequency check.
            bool autoshowOptional = callReason == OfferShowCallReason.AfterPaywall ? false : true;
            isOldOfferWindowShowed = ShowActionsWindows(autoshowOptional, callback);
        }

        if (PrevSeneName != AppController.SPECIAL_SCENE_NAME)
        {
            ShowMotivationWindow();
        }
        return isNewFormatOfferShowed || isOldOfferWindowShowed;
    }

    /// <summary>
    /// Each subscription here has a matching removal in OnDisable, which keeps handlers from
    /// stacking up when the object is enabled again.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        SeasonIncreaseButton.OnClickUIItem += IncreaseSeason;
        SeasonDecreaseButton.OnClickUIItem += DecreaseSeason;
        foreach (tk2dUIItem item in Buttons)
        {
            item.OnClickUIItem += OnPlayButtonPressed;
        }
        for (int i = 0; i < BonusButtons.Length; i++)
        {
            BonusButtons[i].OnClickUIItem += OnBonusButtonPressed;
        }
        AppController.GetInstance().OnApplicationUnpaused += OnApplicationUnpause;
        CrabButton.OnClickUIItem += OnCrabButtonPressed;
        SeafriendsButton.OnClickUIItem += OnSeafriendsButtonPressed;

        AppController.GetInstance().SocialWorker.OnSyncFinished += OnSyncFinished;
        AppController.GetInstance().SocialWorker.OnLoginFinishedEvent += OnLoginFinished;
        FreeCoinsButton.OnButtonPressed += OnFreeCoinsButtonPressed;
        AdHelper.OnCoinRewardToken += OnAdRewardToken;
        UserDataHolder.OnOfferStatusChanges += RefreshOfferButton;
        _offerWallButton.OnClickUIItem += OnOfferWallButtonPressed;
        SettingsButton.OnClickUIItem += OnSettingsButtonPresssed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        SeasonIncreaseButton.OnClickUIItem -= IncreaseSeason;
        SeasonDecreaseButton.OnClickUIItem -= DecreaseSeason;
        foreach (tk2dUIItem item in Buttons)
        {
            item.OnClickUIItem -= OnPlayButtonPressed;
        }
        for (int i = 0; i < BonusButtons.Length; i++)
        {
            BonusButtons[i].OnClickUIItem -= OnBonusButtonPressed;
        }

        // Saves the displayed season so the next Start reopens on it, unless PrepareMapController,
        // a sync or a season unlock resets it to -1 first.
        UserDataHolder.PreviousSeason = _seasonIndex;
        AppController.GetInstance().OnApplicationUnpaused -= OnApplicationUnpause;
        CrabButton.OnClickUIItem -= OnCrabButtonPressed;
        SeafriendsButton.OnClickUIItem -= OnSeafriendsButtonPressed;

        AppController.GetInstance().SocialWorker.OnSyncFinished -= OnSyncFinished;
        AppController.GetInstance().SocialWorker.OnLoginFinishedEvent -= OnLoginFinished;
        FreeCoinsButton.OnButtonPressed -= OnFreeCoinsButtonPressed;
        AdHelper.OnCoinRewardToken -= OnAdRewardToken;
        UserDataHolder.OnOfferStatusChanges -= RefreshOfferButton;
        _offerWallButton.OnClickUIItem -= OnOfferWallButtonPressed;
        SettingsButton.OnClickUIItem -= OnSettingsButtonPresssed;
    }

    private void OnDestroy()
    {
        // Releases the sounds loaded through SoundManager in Start.
        SoundManager.Clear();
    }

    private void OnSettingsButtonPresssed(tk2dUIItem obj)
    {
        _wc.ShowWindow<SettingsWindow>(WindowType.Settings).Initalize(true);
    }

    /// <summary>
    /// Checks again on press, because the button's visibility is only polled every half second; if
    /// the offer wall is no longer usable, the button is hidden and nothing opens.
    /// </summary>
    private void OnOfferWallButtonPressed(tk2dUIItem obj)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable
            || !_ac.OfferWallLoader.IsOfferWallReady())
        {
            _offerWallButton.gameObject.SetActive(false);
            return;
        }
        OfferWallWindow offerWallWindow = _wc.ShowWindow<OfferWallWindow>(WindowType.OfferWall);
        offerWallWindow.Init(_ac.OfferWallLoader.LoadedBanners);
    }

    /// <summary>
    /// An active bonus level starts a battle directly, with no level start window, but only if
    /// lives remain; otherwise the buy-lives window opens. An inactive one shows the conch
    /// shortfall. Example: bonus level 2 needs 60 conches, so with 45 the message reports 15.
    /// </summary>
    private void OnBonusButtonPressed(tk2dUIItem obj)
    {
        PlayButtonController playButtonController = obj.GetComponent<PlayButtonController>();
        if (playButtonController.GetActiveState())
        {
            if (LivesController.Instance.GetLivesCount() > 0)
            {
                _ac.currentLevel = playButtonController.GetLevelNumber();
                _ac.currentSeason = playButtonController.GetSeasonNumber();
                _ac.currentLevelVersion = LevelType.Bonus;
                _ac.StartBattle();
            }
            else
            {
                BuyLivesHelper.ShowBuyLivesWindow(BuyLivesReason.Map);
            }
        }
        else
        {
            int neededConches = GetConchesForBonusLevel(playButtonController.LevelNumber) - _conches;
            string message = string.Format(LangManager.GetText(LangElement.NeedSeashellsMessage), neededConches);
            string header = LangManager.GetText(LangElement.InfoWindowHeader);
            InfoWindow infoWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
            infoWindow.Init(header, message);
        }
    }

    /// <summary>
    /// Threshold grows by 20 per bonus level: level 0 needs 20, level 1 needs 40, level 2 needs 60.
    /// </summary>
    private int GetConchesForBonusLevel(int levelId)
    {
        return (levelId + 1) * 20;
    }

    /// <summary>
    /// Chains the special reward window onto a closed window; the reward is granted when that
    /// reward window is destroyed.
    /// </summary>
    private void OnSeasonCompleteWindowClose(WindowWithClose obj)
    {
        WindowWithClose window = _wc.ShowWindow<WindowWithClose>(WindowType.RewardWindowSpecial);
        window.OnWindowDestroy += OnRewardWindowClose;
    }

    private void OnRewardWindowClose(WindowWithClose obj)
    {
        UserDataHolder.AddSpecialSeasonReward();
        SpecialSeasonUserDataHolder.ReportRewardToken();
    }

    /// <summary>
    /// On success it clears the saved view and rereads progress. It jumps to the open season only
    /// if the open level advanced by more than 10 or the season changed. Example: level 5 to 12
    /// does not jump, while 5 to 17 does. The indicator is hidden in both the success and failure
    /// cases.
    /// </summary>
    private void OnSyncFinished(bool success)
    {
        if (success)
        {
            UserDataHolder.PreviousSeason = -1;
            UserDataHolder.PreviousMapPosition = Vector3.zero;

            OpenedLevelData openedLevelData = UserDataHolder.GetOpenedLevel();
            int oldOpenLevel = _openLevel;
            int oldOpenSeason = _openSeason;
            _openLevel = openedLevelData.OpenedLevel;
            _openSeason = openedLevelData.OpenedSeason;
            _paywallReady = openedLevelData.PaywallReady;
            _conchesInSeason = openedLevelData.Conches;

            if (_openLevel - oldOpenLevel > 10 || oldOpenSeason != _openSeason)
            {
                _seasonIndex = _openSeason;
                _conches = _conchesInSeason[_seasonIndex];
                // _openLevel must be a valid index into the button cache here.
                ScrollController.ChangePrevPostition(_bController[_openLevel].transform.localPosition);
                ScrollController.GoToDefaultPosition();
                RefreshBackgroundGraphics(false);
            }
        }
        SyncIndicator.HideIndicator(success);
    }

    private void OnLoginFinished(LoginResponse loginResponse)
    {
        // Any response code other than success is treated as a failed sync.
        OnSyncFinished(loginResponse.Code == BaseResponse.CODE_SUCCESS);
    }

    #region button methods

    /// <summary>
    /// Level 0 of the season after the open one, while the paywall is ready, opens the season
    /// purchase window. Any other button notifies the tutorial and goes through
    /// OpenLevelStartWindow, which still checks the button's active state.
    /// </summary>
    private void OnPlayButtonPressed(tk2dUIItem obj)
    {
        PlayButtonController playButtonController = obj.GetComponent<PlayButtonController>();
        if (_paywallReady && playButtonController.GetLevelNumber() == 0
            && playButtonController.GetSeasonNumber() == _openSeason + 1)
        {
            ShowOpenSeasonWindow();
        }
        else
        {
            TutorialController.OnCheckpointSelected(playButtonController.GetLevelNumber(),
                playButtonController.GetSeasonNumber());
            OpenLevelStartWindow(obj);
        }
    }

    /// <summary>
    /// Season 52 is the last index; pressing beyond it shows ComingSoon. Moving forward requires
    /// level 39 of the displayed season to be passed as a Normal level; otherwise BlockSeason is
    /// shown.
    /// </summary>
    private void IncreaseSeason(tk2dUIItem obj) 
    {
        int maxIndex = 52;
        if (_seasonIndex < maxIndex)
        {
            if (UserDataHolder.IsLevelPassed(_seasonIndex, 39, LevelType.Normal))
            {
                _seasonIndex++;
                RefreshBackgroundGraphics();
            }
            else
            {
                _wc.ShowWindow(WindowType.BlockSeason);
            }
        }
        else
        {
            _wc.ShowWindow(WindowType.ComingSoon);
        }
    }

    /// <summary>
    /// Stops at season 0. The decrease button is hidden later, when the background callback reaches
    /// RefreshButtonsGraphics.
    /// </summary>
    private void DecreaseSeason(tk2dUIItem obj) 
    {
        if (_seasonIndex> 0)
        {
            _seasonIndex--;
            RefreshBackgroundGraphics();
        }
    }
    #endregion button methods

    /// <summary>
    /// A cached bundle shows the spinner only for user switches. deactivateSpinner equals fromStart
    /// in that case and is false otherwise. A remote bundle only logs here, because the placeholder
    /// arrives through OnDummyDisplay. Two coroutines run: one for additional caching, and
    /// LoadBackground, which raises the helper events.
    /// </summary>
    private void RefreshBackgroundGraphics(bool fromStart = false)
    {
        bool deactivateSpinner = false;
        BackgroundLoadSource backgroundResource = _backgroundHelper.GetBackgroundSource(_seasonIndex);
        switch (backgroundResource)
        {
            case BackgroundLoadSource.AssetBundleCache:
                if (!fromStart)
                {
                    SeasonChangeSpinner.SetActive(true);
                }
                deactivateSpinner = fromStart;
                break;
            case BackgroundLoadSource.AssetBundleRemote:
                Debug.Log("show dummy background");
                break;
            default:
                break;
        }

        StartCoroutine(_backgroundHelper.AdditionalCache(_seasonIndex));
        StartCoroutine(_backgroundHelper.LoadBackground(_seasonIndex, deactivateSpinner));
    }

    /// <summary>
    /// Acts only on the open season. With _openLevel above 0, the mermaid is placed on the previous
    /// button and animated to the open one, and StartMove receives the callback. With _openLevel 0,
    /// it is placed without animation. When no animation starts, the callback runs at once, so
    /// callers always get it.
    /// </summary>
    private void MoveMermaid(System.Action callback = null)
    {
        bool isMermaidMoving = false;
        if (_openSeason == _seasonIndex)
        {
            MermaidIndicator.gameObject.SetActive(true);
            int moveIndex = _openLevel;
            int prevMoveIndex = moveIndex - 1;
            if (prevMoveIndex >= 0)
            {
                // All mermaid placements subtract 5 on z from the button position.
                MermaidIndicator.transform.position = _bController[prevMoveIndex].transform.position - new Vector3(0, 0, 5);
                MermaidIndicator.StartMove(_bController[moveIndex].transform.localPosition - new Vector3(0, 0, 5), callback);
                isMermaidMoving = true;
            }
            else if (moveIndex >= 0 && moveIndex < _bController.Length)
            {
                MermaidIndicator.transform.position = _bController[moveIndex].transform.position - new Vector3(0, 0, 5);
            }
        }
        if (!isMermaidMoving && callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Shows the mermaid on the open level's button when the open season is displayed, the paywall
    /// is not ready and the index is in range. When the paywall is ready, it shows the mermaid on
    /// button 0 of the next season. It hides the mermaid in every other case.
    /// </summary>
    private void RefreshMermaidGraphics()
    {
        if (_openSeason == _seasonIndex)
        {
            if (_openLevel >= 0 && _openLevel < _bController.Length && !_paywallReady)
            {
                MermaidIndicator.gameObject.SetActive(true);
                MermaidIndicator.transform.position = _bController[_openLevel].transform.position - new Vector3(0, 0, 5);
            }
            else
            {
                MermaidIndicator.gameObject.SetActive(false);
            }
        }
        else if (_paywallReady && _openSeason + 1 == _seasonIndex)
        {
            MermaidIndicator.gameObject.SetActive(true);
            MermaidIndicator.transform.position = _bController[0].transform.position - new Vector3(0, 0, 5);
        }
        else
        {
            MermaidIndicator.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same rule Start applies: there is no decrease button on season 0.
    /// </summary>
    private void RefreshListButtons()
    {
        if (_seasonIndex == 0)
        {
            SeasonDecreaseButton.gameObject.SetActive(false);
        }
        else
        {
            SeasonDecreaseButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The loop runs to PlayerData.LEVELS_COUNT rather than Buttons.Length, so the cache must hold
    /// at least that many entries.
    /// </summary>
    private void RefreshButtonsGraphics()
    {
        RefreshListButtons();
        for (int i = 0; i < PlayerData.LEVELS_COUNT; i++)
        {
            _bController[i].SetLevelNumber(_seasonIndex, i);
            _bController[i].SetLevelActive(_openSeason, _openLevel, _paywallReady);
        }
        for (int i = 0; i < BonusButtons.Length; i++)
        {
            PlayButtonController bonusButton = BonusButtons[i].GetComponent<PlayButtonController>();
            bonusButton.SetBonusLevelNumber(_seasonIndex, i);
            bonusButton.SetBonusLevelActive(_conches);
        }
    }

    private void RefreshConchesText()
    {
        ConchesText.text = _conches.ToString();
    }

    /// <summary>
    /// Checks Escape and the timed button visibility every frame.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape)) // Проверяет нажатие системной кнопки Esc
        {
            Escape();
        }
        
        ChangeButtonsVisibility();
    }

    /// <summary>
    /// Goes back to the menu scene only when no window is open, so Escape does not leave the map
    /// while a window is showing.
    /// </summary>
    protected override void Escape()
    {
        if (AppController.GetInstance().WindowsController.GetWindowsCount() == 0)
        {
            AppController.GetInstance().LoadSceneAsync(AppController.MENU_SCENE_NAME); //Переходим в меню
        }
    }

    /// <summary>
    /// Inactive buttons do nothing. The level type is not set here and stays at what Start or the
    /// last bonus press left.
    /// </summary>
    private void OpenLevelStartWindow(tk2dUIItem obj)
    {
        PlayButtonController playButtonController = obj.GetComponent<PlayButtonController>();
        if (playButtonController.GetActiveState())
        {
            AppController ac = AppController.GetInstance();
            if (LivesController.Instance.GetLivesCount() > 0)
            {
                ac.currentLevel = playButtonController.GetLevelNumber();
                ac.currentSeason = playButtonController.GetSeasonNumber();
                //открытие окна начала уровня
                ac.WindowsController.ShowWindow(WindowType.LevelStart);
            }
            else
            {
                BuyLivesHelper.ShowBuyLivesWindow(BuyLivesReason.Map);
            }
        }
    }

    /// <summary>
    /// Reopens the level start window whatever invitePressed is.
    /// </summary>
    private void OnInviteFriendsWindowClosed(bool invitePressed)
    {
        AppController.GetInstance().WindowsController.ShowWindow(WindowType.LevelStart);
    }

    /// <summary>
    /// Any of new season, paywall ready or new level clears the saved view so Start chooses the
    /// season again, and only a new level arms the mermaid move. In next mode, a locked next season
    /// arms the purchase window. Otherwise it arms reopening of the next level's window and saves
    /// the next season as PreviousSeason, so Start displays it.
    /// </summary>
    public static void PrepareMapController(bool isNewLevel, bool isNewSeason, bool isNextMode, bool paywallReady)
    {
        Debug.Log("PrepareMapController: " + isNewLevel + " " + isNewSeason + " " + isNextMode + " " + paywallReady);
        if (isNewSeason || paywallReady || isNewLevel)
        {
            UserDataHolder.PreviousSeason = -1;
            UserDataHolder.PreviousMapPosition = Vector3.zero;
            if (isNewLevel)
            {
                IsNeedMoveMermaid = true;
            }
        }

        if (isNextMode)
        {
            NextLevelData nextLevelData = UserDataHolder.GetNextLevel(AppController.GetInstance().currentSeason, AppController.GetInstance().currentLevel);
            ShowMapWindow = nextLevelData.IsNextSeasonLocked;

            NextSeasonToOpen = nextLevelData.NextSeason;

            if (!ShowMapWindow)
            {
                IsNeedOpenNextWindow = true;
                NextLevelToOpen = nextLevelData.NextLevel;
                UserDataHolder.PreviousSeason = NextSeasonToOpen;
                UserDataHolder.PreviousMapPosition = Vector3.zero;
            }
        }

    }

    /// <summary>
    /// Clears every pending flag after Start has used them, so a later return to the map does not
    /// repeat the moves or windows.
    /// </summary>
    private static void ResetMode()
    {
        IsNeedMoveMermaid = false;
        IsNeedOpenNextWindow = false;
        NextLevelToOpen = -1;
        NextSeasonToOpen = -1;
        ShowMapWindow = false;
        AuthInMenu = false;
        PrevSeneName = AppController.MAP_SCENE_NAME;
    }

    /// <summary>
    /// Returns true only when the local check finds the daily bonus not yet taken; in that case the
    /// check window gets processResult and the callback. processResult hides the loading indicator
    /// and sets the open flag only on a true result. When no check window is shown, the callback
    /// runs at once.
    /// </summary>
    private bool CheckDailyBonus(System.Action callback)
    {
        bool res = false;
        if (!DailyBonusWindowShowed)
        {
            DailyBonusWindowShowed = true;
            res = !UserDataHolder.IsDailyBonusToken();
            DailyBonusCheckAnalytics.SendLocalCheck(res);
            if (res)
            {
                System.Action<bool> processResult = delegate (bool result)
                {
                    _ac.SetActiveLoading(false);
                    if (result)
                    {
                        _needToOpenDailyBonusWindow = result;
                    }
                };
                DailyBonusCheckWindow wnd = _wc.ShowWindow(WindowType.DailyBonusCheck) as DailyBonusCheckWindow;
                wnd.Init(processResult, callback);
            }
            else if (callback != null)
            {
                callback();
            }
        }
        else if (callback != null)
        {
            callback();
        }
        return res;
    }

    /// <summary>
    /// Shows the motivation window only when the user data allows it and the special season is
    /// available now.
    /// </summary>
    private bool ShowMotivationWindow()
    {
        if (SpecialSeasonUserDataHolder.IsCanShowMotivationWindow())
        {
            if (_ac.SpecialSeasonChecker.IsSpecialSeasonAvaliableNow(Constants.SPECIAL_SEASON_MODE.Key))
            {
                _wc.ShowWindow(WindowType.MotivationWindowSpecial);
                SpecialSeasonUserDataHolder.OnMotivationWindowShow();
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// At most one action window opens, chosen by priority: first action, then second, then VIP.
    /// auto false skips the frequency check; the result tells whether a window was shown.
    /// </summary>
    private bool ShowActionsWindows(bool auto = true, System.Action callback = null)
    {
        bool res = false;
        WindowsController wc = AppController.GetInstance().WindowsController;
        ActionWindow actionWnd;
        
        if (UserDataHolder.IsAnyOfferAvaliable())
        {
            bool showActionWnd = false;
            if (auto)
            {
                showActionWnd = UserDataHolder.IsCanShowOfferWindow();
            }
            else //manual
            {
                showActionWnd = true;
            }
            if (showActionWnd)
            {
                Debug.Log("show action");
                if (UserDataHolder.GetFirstAction())
                {
                    actionWnd = wc.ShowWindow(WindowType.Action) as ActionWindow;
                    actionWnd.Init(PurchaseType.Action3, callback);
                    res = true;
                }
                else if (UserDataHolder.GetSecondAction())
                {
                    actionWnd = wc.ShowWindow(WindowType.Action) as ActionWindow;
                    actionWnd.Init(PurchaseType.Action4, callback);
                    res = true;
                }
                else if (UserDataHolder.GetVipAction())
                {
                    actionWnd = wc.ShowWindow(WindowType.Action) as ActionWindow;
                    actionWnd.Init(PurchaseType.ActionVip2, callback);
                    res = true;
                }
            }
        }
        return res;
    }

    /// <summary>
    /// Skips the window when the next index reaches SEASONS_COUNT or that season is already opened;
    /// closing the window leads to OnOpenSeasonWindowClose.
    /// </summary>
    private void ShowOpenSeasonWindow()
    {
        int seasonToOpen = _openSeason + 1;
        bool needOpenWindow = seasonToOpen < UserData.SEASONS_COUNT && !UserDataHolder.IsSeasonOpened(seasonToOpen);
        if (!needOpenWindow)
        {
            return;
        }
        OpenSeasonWindow openSeasonWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.OpenSeason) as OpenSeasonWindow;
        openSeasonWindow.Init(seasonToOpen);
        openSeasonWindow.OnWindowDestroy += OnOpenSeasonWindowClose;
    }

    private void CheckAndOpenLevelWindow(tk2dUIItem obj)
    {
        OpenLevelStartWindow(obj);
    }

    /// <summary>
    /// The window chain runs only when the mermaid is still and no window is open. The motivation
    /// check afterwards counts windows again, so it is skipped if the chain opened one.
    /// </summary>
    private void OnApplicationUnpause()
    {
        if (!MermaidIndicator.GetMovingState() && _wc.GetWindowsCount() == 0)
        {
            bool isAppUpdateWindowShowed = TryShowAppUpdateWindow(AppUpdateCallReason.FromUnpauseApp,
                () =>
                    {
                        TryShowOfferAndDailyBonus();
                    });
            if (!isAppUpdateWindowShowed)
            {
                TryShowOfferAndDailyBonus();
            }
        }
        if(_wc.GetWindowsCount() == 0)
        {
            ShowMotivationWindow();
        }
        
        AdHelper.TryInitAfterStart();
    }

    /// <summary>
    /// Called after a purchase: it clears the saved view, rereads progress and shows the newly
    /// opened season. Buttons and mermaid are refreshed later, when the background callback
    /// arrives.
    /// </summary>
    private void RefreshAfterSeasonUnlock()
    {
        UserDataHolder.PreviousSeason = -1;
        UserDataHolder.PreviousMapPosition = Vector3.zero;

        OpenedLevelData openedLevelData = UserDataHolder.GetOpenedLevel();
        _openLevel = openedLevelData.OpenedLevel;
        _openSeason = openedLevelData.OpenedSeason;
        _conchesInSeason = openedLevelData.Conches;
        _seasonIndex = _openSeason;

        _paywallReady = openedLevelData.PaywallReady;

        _conches = _conchesInSeason[_seasonIndex];

        ScrollController.ChangePrevPostition(_bController[_openLevel].transform.localPosition);
        ScrollController.GoToDefaultPosition();
        RefreshConchesText();
        RefreshBackgroundGraphics(false);
    }

    /// <summary>
    /// A purchase moves straight to level 0 of the new season. Without one, further windows appear
    /// only below 1000 coins: login for users never logged in, a promo or the bank once the quest
    /// is completed, or otherwise the quest window if the bank was opened or coins are at least
    /// 700. Example: 800 coins, logged in before, quest not done, bank not opened, opens the quest
    /// window.
    /// </summary>
    private void OnOpenSeasonWindowClose(WindowWithClose obj)
    {
        OpenSeasonWindow openSeasonWindow = obj as OpenSeasonWindow;
        if (openSeasonWindow.GetPurchasedState())
        {
            RefreshAfterSeasonUnlock();
            AppController.GetInstance().currentSeason = _seasonIndex;
            AppController.GetInstance().currentLevel = 0;
            _wc.ShowWindow(WindowType.LevelStart);
        }
        else
        {
            int coins = UserDataHolder.GetCoins();
            int lastOpenSeason = _openSeason;
            bool bankWasOpened = openSeasonWindow.IsBankWasOpened;
            if (coins < 1000)
            {
                if (AppController.GetInstance().SocialWorker.NeverLoginedBefore())
                {
                    AuthWindowAnalyticsController.SetAuthWindowSource(AuthWindowSource.Paywall);
                    if (!bankWasOpened)
                    {
                        AppController.GetInstance().SocialWorker.SimpleLogin(SocialNetworkType.None, false);
                    }
                    else
                    {
                        AppController.GetInstance().SocialWorker.SimpleLogin(SocialNetworkType.None, true);
                    }
                }
                else
                {
                    if (ViralController.CheckViralQuest().AlreadyCompleted)
                    {
                        System.Action<bool, string> bannerClickHandler = delegate (bool clickPlay, string projectSlug)
                        {
                            CrossPromoAnalytics.SendPopup(clickPlay, projectSlug, CrossPromoSource.Paywall);
                        };

                        if (bankWasOpened)
                        {
                            CrossPromo.Instance.ShowCachedBanner(bannerClickHandler);
                        }
                        else
                        {
                            BankWindow bankWnd = _wc.ShowWindow<BankWindow>(WindowType.Bank);
                            bankWnd.SetReason(BankWindowReason.OpenStore);
                        }
                    }
                    else if (bankWasOpened)
                    {
                        OpenViralQuestWindow(QuestWindowSource.Paywall);
                    }
                    else if (coins >= 700)
                    {
                        OpenViralQuestWindow(QuestWindowSource.Paywall);
                    }
                }
            }
        }
    }

    private void OnCrabButtonPressed(tk2dUIItem obj)
    {
        OpenViralQuestWindow(QuestWindowSource.Default);
    }

    private void OpenViralQuestWindow(QuestWindowSource source)
    {
        ViralDataModel.ViralQuestData data = ViralController.CheckViralQuest();
        QuestWindow questWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Quest) as QuestWindow;
        questWindow.Init(source);
        // Claiming the quest reward opens a coin reward window through OnViralQuestGetReward.
        questWindow.OnGet += OnViralQuestGetReward;
    }

    private void OnViralQuestGetReward()
    {
        RewardWindow rewardWindow = _wc.ShowWindow(WindowType.Reward) as RewardWindow;
        // Quest reward is 300 coins; the actual credit happens when this window is destroyed.
        List<RewardNodeItem> rewardItems = RewardNodeItem.GetCoinReward(300);
        rewardWindow.Initialze(rewardItems);
        rewardWindow.OnWindowDestroy += OnQuestRewardToken;
    }

    /// <summary>
    /// The viral id is increased before the event is sent; 300 matches the coin reward shown in
    /// OnViralQuestGetReward.
    /// </summary>
    void SendViralQuestData()
    {
        AppController ac = AppController.GetInstance();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_name = "app task";
        analyticsEvent.event_category = "app gift";
        analyticsEvent.event_label = "get coins";
        analyticsEvent.screen = "app task";
        analyticsEvent.event_id = "10.4";
        analyticsEvent.coin_operations = 300;
        analyticsEvent.value5 = 3;
        analyticsEvent.event_value = 3;
        ac.AnalyticsSender.IncreaseViralId();
        ac.AnalyticsSender.SendEvent(analyticsEvent);
    }

    /// <summary>
    /// The AlreadyCompleted guard credits the quest reward only once even if the reward window
    /// closes again; the crab button is then hidden.
    /// </summary>
    private void OnQuestRewardToken(WindowWithClose window)
    {
        if (!ViralController.CheckViralQuest().AlreadyCompleted)
        {
            UserDataHolder.OnQuestRewardCompleted();
            ViralController.ReportQuestRewardToken();
            RefreshCrabButton();
            SendViralQuestData();
        }
    }

    /// <summary>
    /// The crab button stays visible only until the viral quest is completed.
    /// </summary>
    private void RefreshCrabButton()
    {
        ViralDataModel.ViralQuestData data = ViralController.CheckViralQuest();
        if (!data.AlreadyCompleted)
        {
            CrabButton.gameObject.SetActive(true);
        }
        else
        {
            CrabButton.gameObject.SetActive(false);
        }
    }

    private void OnSeafriendsButtonPressed(tk2dUIItem obj)
    {
        AppController.GetInstance().LoadSceneAsync(AppController.FISH_SCENE_NAME);
    }

    /// <summary>
    /// Starts a sync only for users who logged in before, when the network is reachable and no sync
    /// is already running; the result comes back through OnSyncFinished, which hides the indicator.
    /// </summary>
    private void LaunchSync()
    {
        SocialWorker social = AppController.GetInstance().SocialWorker;
        if (social.WasLoginedBefore()
            && Application.internetReachability != NetworkReachability.NotReachable
            && !AppController.GetInstance().SocialWorker.IsSyncStarted())
        {
            AppController.GetInstance().SocialWorker.StartSyncroinzation();
            SyncIndicator.ShowIndicator();
        }
    }

    /// <summary>
    /// Example: at 60 frames per second, the timer passes 0.5 after about 30 frames; the next frame
    /// runs the checks and resets it to 0.
    /// </summary>
    private void ChangeButtonsVisibility()
    {
        if (_buttonCheckTimer < BUTTONS_CHECK_TIMEOUT)
        {
            _buttonCheckTimer += Time.deltaTime;
        }
        else
        {
            FreeCoinsButton.ChangeVisibilityNow();
            ChangeOfferWallButtonVisibility();
            _buttonCheckTimer = 0;
        }
    }

    private void OnFreeCoinsButtonPressed(FreeCoinsButtonController obj)
    {
        // Offers a 50-coin reward for watching an ad; the click event is passed to the window and
        // sent from there.
        AdWindowController window = _wc.ShowWindow<AdWindowController>(WindowType.Ad);
        AnalyticsEvent startVideoClickEvent = GetVideoClickEvent();
        window.Init(new RewardData(RewardType.Coins, 50), startVideoClickEvent, AdShowCallReason.Coins);

        AnalyticsEvent videoButtonPressed = new AnalyticsEvent();
        videoButtonPressed.event_id = "10.49";
        videoButtonPressed.event_name = "paid ad";
        videoButtonPressed.event_category = "screen view";
        videoButtonPressed.event_label = "click from map";
        videoButtonPressed.event_count = AdHelper.GetAdSessions();
        videoButtonPressed.screen = "paid ad screen";
        AppController.GetAnalyticsSender().SendEvent(videoButtonPressed);
    }

    private void OnScratchTicketsButtonPressed()
    {
        AppController.GetInstance().WindowsController.ShowWindow(WindowType.Scratch);
    }

    private AnalyticsEvent GetVideoClickEvent()
    {
        return new AnalyticsEvent()
        {
            event_id = "10.50",
            event_name = "paid ad",
            event_category = "click",
            event_label = "start video",
            event_count = AdHelper.GetAdSessions(),
            screen = AdHelper.GetPluginName()
        };
    }

    /// <summary>
    /// Shows the 50-coin reward window when AdHelper reports that the ad reward was granted.
    /// </summary>
    void OnAdRewardToken()
    {
        RewardWindow rewardWindow = _wc.ShowWindow<RewardWindow>(WindowType.Reward);
        rewardWindow.Initialze(RewardNodeItem.GetCoinReward(50));
    }

    void OnAuthInMakeWordOffer()
    {
        LaunchSync();
    }

    void RefreshOfferButton()
    {
    }   

    /// <summary>
    /// With the paywall ready, the scroll targets button 0 of the next season; otherwise it targets
    /// the open level's button.
    /// </summary>
    private int GetButtonIndex()
    {
        return _paywallReady ? 0 : _openLevel;
    }

    /// <summary>
    /// Reports that the map finished its Start setup.
    /// </summary>
    private void SendMapViewAnalytics()
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_id = "1.9";
        analyticsEvent.event_name = "map ready";
        analyticsEvent.event_category = "system";
        analyticsEvent.screen = "loading";
        _ac.AnalyticsSender.SendEvent(analyticsEvent);
    }
}
