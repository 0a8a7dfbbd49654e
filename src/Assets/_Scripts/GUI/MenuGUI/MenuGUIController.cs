/*
 * Drives the main menu screen. Start registers this scene's anchors with AppController and picks
 * the play buttons from the social login state. On the first menu entry of the process it also
 * runs one-time setup: Game Center auth, payment init, offer wall loading and a silent re-login.
 * OnEnable and OnDisable attach and detach every handler. Login, logout and auth results all end
 * in one of two layouts: guest (play-with-friends plus guest play) or logged in (the logged-in
 * play button alone).
 */
using UnityEngine;
using System;
using DG.Tweening;
using System.Collections.Generic;

public class MenuGUIController : MonoBehaviour
{
    private struct Pathnote
    {
        public bool IsNewVersion;
        public string Version;
        public string Note;
    }

    private const string ACTIVE = "active";
    /// <summary>
    /// Static, so it survives menu scene reloads; Start reads it and then clears it, so the
    /// one-time setup branch runs only on the first menu Start of the process.
    /// </summary>
    private static bool firstLaunch = true;

    /// <summary>
    /// The three play buttons are toggled together throughout this class: PlayButtonIfGuest with
    /// PlayWithFriendsButton for guests, PlayButtonIfLogined alone once logged in.
    /// </summary>
    public tk2dUIItem PlayButtonIfGuest;
    public tk2dUIItem ExitButton;
    public tk2dUIItem PlayButtonIfLogined;
    public tk2dUIItem PlayWithFriendsButton;
    public tk2dUIItem WindowsTestButton;

    [SerializeField]
    private Transform _layoutBackgroundPoint;

    [SerializeField]
    private Transform _loadingBackgroundPoint;

    public Transform WindowPoint;

    /// <summary>
    /// Fetched lazily by FindSocialWorker, because Unity calls OnEnable before Start and OnEnable
    /// needs it to subscribe to AuthWindowFinishedEvent.
    /// </summary>
    private SocialWorker _socialWorker;
    private WindowsController _windowsController;

    public GUILocalizedText[] LocalizedTexts;
    public GameObject Indicator;

    public GameObject RewardGroup;

    public tk2dUIItem AppUpdateButton;

    public List<TextWithSpriteFormatter> formatters;

    private LangType[] languageOrder;
    private Pathnote _pathnote;

    protected void Start()
    {
        AppController appController = AppController.GetInstance();
        appController.WindowsController.SetWindowPoint(WindowPoint.position);
        appController.SetBackgroundLoadingPoint(_loadingBackgroundPoint, false);
        appController.SetActiveMenuLayout(true, _layoutBackgroundPoint);

        FindSocialWorker();
        _windowsController = AppController.GetInstance().WindowsController;
        // Records the menu as the previous scene for the map GUI.
        MapGUIController.PrevSeneName = AppController.MENU_SCENE_NAME;

        // A remembered login switches to the logged-in layout at once. The session is re-validated
        // online only when a network type is remembered and the device reports reachability;
        // otherwise the cached state is kept.
        if (firstLaunch) {
            AppController.GetInstance().GameCenterInitailzer.TryAuth();
            if (_socialWorker.WasLoginedBefore()) {
                PlayWithFriendsButton.gameObject.SetActive(false);
                PlayButtonIfGuest.gameObject.SetActive(false);
                PlayButtonIfLogined.gameObject.SetActive(true);
                if (_socialWorker.GetCurrentType() != SocialNetworkType.None && Application.internetReachability != NetworkReachability.NotReachable) {
                    RefreshLogin();
                }
            }
            MapTutorialsController.CalculateTutoiralSession();
            AppController.GetInstance().PaymentController.TryInit();
            if (Application.internetReachability != NetworkReachability.NotReachable) {
                // The coroutine runs on this MonoBehaviour, so it stops if the menu object is
                // destroyed.
                StartCoroutine(AppController.GetInstance().OfferWallLoader.LoadOfferWall());
            }
        } else {
            // Later entries skip all network work and only restore the logged-in layout, accepting
            // either a live integration login or a remembered one.
            if (Integration.IsLogined() || _socialWorker.WasLoginedBefore()) {
                PlayWithFriendsButton.gameObject.SetActive(false);
                PlayButtonIfGuest.gameObject.SetActive(false);
                PlayButtonIfLogined.gameObject.SetActive(true);
            }
        }
        firstLaunch = false;

        // The reward group is shown only to players who have never logged in.
        if (!_socialWorker.NeverLoginedBefore()) {
            RewardGroup.SetActive(false);
        } else {
            RewardGroup.SetActive(true);
        }

        foreach (var formatter in formatters) {
            formatter.FormatText();
        }

        // Sent on every menu Start, not only the first.
        SendStartEvent("appstart", "1.5", "system");

        // Covers an update detected before this scene started; updates found later arrive through
        // OnUpdateAvailable, subscribed in OnEnable.
        if (AppUpdateController.Instance.IsUpdateAvailable) {
            EnableAppUpdateButton();
        }
    }

    private void SendEvent(string id, string name, string category, string screen, string label = "")
    {
        var analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_name = name;
        analyticsEvent.screen = screen;
        analyticsEvent.event_id = id;
        analyticsEvent.event_category = category;
        analyticsEvent.event_label = label;
        AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
    }

    /// <summary>
    /// The argument order differs from SendEvent: name first, then id. The screen is always
    /// "loading" and the label empty, so SendStartEvent("play", id, "click") sends name play,
    /// category click.
    /// </summary>
    private void SendStartEvent(string eventName, string eventId, string eventCategory)
    {
        SendEvent(eventId, eventName, eventCategory, "loading", string.Empty);
    }

    /// <summary>
    /// Blocks input with the shadow and shows the indicator while re-logging in with the remembered
    /// network type; OnLoginRefreshFinished removes both whatever the result.
    /// </summary>
    private void RefreshLogin()
    {
        _windowsController.EnableShadow(true);
        Indicator.SetActive(true);
        _socialWorker.Login(_socialWorker.GetPrevNetworkType(), OnLoginRefreshFinished);
    }

    /// <summary>
    /// Success shows the logged-in layout. An illegal-token code reverts to the guest layout, logs
    /// out and re-derives the buttons through RefreshFacebookButton. Both branches act only while
    /// the current network type is not None, and any other code leaves the buttons unchanged.
    /// </summary>
    private void OnLoginRefreshFinished(LoginResponse response)
    {
        if (response.Code == BaseResponse.CODE_SUCCESS) {
            if (_socialWorker.GetCurrentType() != SocialNetworkType.None) {
                PlayWithFriendsButton.gameObject.SetActive(false);
                PlayButtonIfGuest.gameObject.SetActive(false);
                PlayButtonIfLogined.gameObject.SetActive(true);
            }
        } else if (response.Code == LoginResponse.CODE_ILLEGAL_TOKEN) {
            if (_socialWorker.GetCurrentType() != SocialNetworkType.None) {
                PlayWithFriendsButton.gameObject.SetActive(true);
                PlayButtonIfGuest.gameObject.SetActive(true);
                PlayButtonIfLogined.gameObject.SetActive(false);
                _socialWorker.Logout(OnLogoutFinished);
                RefreshFacebookButton();
            }
        }
        _windowsController.EnableShadow(false);
        Indicator.SetActive(false);
    }

    /// <summary>
    /// Called here as well as in Start because OnEnable runs first, and the auth event subscription
    /// below needs the worker.
    /// </summary>
    private void OnEnable()
    {
        FindSocialWorker();
        PlayButtonIfLogined.OnClickUIItem += OnPlayButtonPressed;
        PlayButtonIfGuest.OnClickUIItem += OnPlayButtonPressed;
        ExitButton.OnClickUIItem += OnExitButtonPressed;
        PlayWithFriendsButton.OnClickUIItem += OnPlayWithFriendsPressed;
        WindowsTestButton.OnClickUIItem += OnWindowsTestButtonPressed;
        _socialWorker.AuthWindowFinishedEvent += OnAuthWindowClosed;
        AppUpdateButton.OnClickUIItem += OnAppUpdateButtonClicked;
        AppUpdateController.Instance.OnUpdateAvailable += OnAppUpdateAvailable;
    }

    /// <summary>
    /// Mirrors OnEnable one-for-one, so no handler stays attached while this object is disabled.
    /// </summary>
    private void OnDisable()
    {
        PlayButtonIfGuest.OnClickUIItem -= OnPlayButtonPressed;
        PlayButtonIfLogined.OnClickUIItem -= OnPlayButtonPressed;
        ExitButton.OnClickUIItem -= OnExitButtonPressed;
        PlayWithFriendsButton.OnClickUIItem -= OnPlayWithFriendsPressed;
        WindowsTestButton.OnClickUIItem -= OnWindowsTestButtonPressed;
        _socialWorker.AuthWindowFinishedEvent -= OnAuthWindowClosed;
        AppUpdateButton.OnClickUIItem -= OnAppUpdateButtonClicked;
        AppUpdateController.Instance.OnUpdateAvailable -= OnAppUpdateAvailable;
    }

    private void OnWindowsTestButtonPressed(tk2dUIItem obj)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("windows_tester");
    }

    /// <summary>
    /// Until normal mode is completed, Play starts a battle directly at level 0, season 0 of the
    /// normal level set; afterwards it loads the map scene. The play event is sent in both cases.
    /// </summary>
    private void OnPlayButtonPressed(tk2dUIItem obj)
    {
        if (!UserDataHolder.IsNormalModeCompleted()) {
            var AC = AppController.GetInstance();
            AC.currentLevel = 0;
            AC.currentLevelVersion = LevelType.Normal;
            AC.currentSeason = 0;
            AC.StartBattle();
        } else {
            AppController.GetInstance().LoadSceneAsync(AppController.MAP_SCENE_NAME);
        }
        SendStartEvent("play", "1.8", "click");
    }

    private void OnExitButtonPressed(tk2dUIItem obj)
    {
        // The quit handler is attached to the exit window's own button, and the close-app event is
        // sent before Application.Quit.
        var exitWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.GameExit) as GameExitWindow;
        exitWindow.ExitButton.OnClickUIItem += (item) => {
            SendExit();
            Application.Quit();
        };
    }

    private void OnPlayWithFriendsPressed(tk2dUIItem obj)
    {
        // Marks the start screen as the auth window source before any login attempt. Without
        // reachability an info window with the no-connection texts is shown instead, and no login
        // is attempted.
        AuthWindowAnalyticsController.SetAuthWindowSource(AuthWindowSource.Start);
        if (Application.internetReachability != NetworkReachability.NotReachable) {
            _socialWorker.SimpleLogin(SocialNetworkType.None, false);
        } else {
            var windowsContoller = AppController.GetInstance().WindowsController;
            var window = windowsContoller.ShowWindow(WindowType.Info) as InfoWindow;
            window.Init(LangElement.AuthNoConnectionHeader, LangElement.AuthNoConnectionMessage);
        }
    }

    /// <summary>
    /// Success shows the logged-in layout and sets AuthInMenu for the map GUI; any other code shows
    /// the guest layout. Either way the previous season is reset to -1, the previous map position
    /// to zero, and the shadow and indicator are hidden.
    /// </summary>
    private void OnAuthWindowClosed(LoginResponse response)
    {
        if (response.Code == BaseResponse.CODE_SUCCESS) {
            PlayWithFriendsButton.gameObject.SetActive(false);
            PlayButtonIfGuest.gameObject.SetActive(false);
            PlayButtonIfLogined.gameObject.SetActive(true);
            MapGUIController.AuthInMenu = true;
        } else {
            PlayWithFriendsButton.gameObject.SetActive(true);
            PlayButtonIfGuest.gameObject.SetActive(true);
            PlayButtonIfLogined.gameObject.SetActive(false);
        }
        UserDataHolder.PreviousSeason = -1;
        UserDataHolder.PreviousMapPosition = Vector3.zero;
        _windowsController.EnableShadow(false);
        Indicator.SetActive(false);
    }

    private void Update()
    {
    }

    /// <summary>
    /// Derives the layout from the current network type: None gives the guest layout, anything else
    /// the logged-in one. Then every localized text is refreshed with a null argument.
    /// </summary>
    public void RefreshFacebookButton()
    {
        Debug.Log ("Refresh");
        if (_socialWorker.GetCurrentType() == SocialNetworkType.None) {
            PlayWithFriendsButton.gameObject.SetActive(true);
        } else {
            PlayWithFriendsButton.gameObject.SetActive(false);
        }
        bool logoutAvailable = !(_socialWorker.GetCurrentType() == SocialNetworkType.None);
        PlayWithFriendsButton.gameObject.SetActive(!logoutAvailable);
        PlayButtonIfGuest.gameObject.SetActive(!logoutAvailable);
        PlayButtonIfLogined.gameObject.SetActive(logoutAvailable);
        for (int i = 0; i < LocalizedTexts.Length; i++) {
            LocalizedTexts[i].UpdateText(null);
        }
    }

    public void RefreshLocalization()
    {
        RefreshFacebookButton();
    }

    /// <summary>
    /// Restores the guest layout, refreshes the texts and hides the reward group that Start shows
    /// to never-logged-in players.
    /// </summary>
    private void OnLogoutFinished()
    {
        _windowsController.EnableShadow(false);
        Indicator.SetActive(false);
        PlayWithFriendsButton.gameObject.SetActive(true);
        PlayButtonIfGuest.gameObject.SetActive(true);
        PlayButtonIfLogined.gameObject.SetActive(false);
        for (int i = 0; i < LocalizedTexts.Length; i++) {
            LocalizedTexts[i].UpdateText(null);
        }
        RewardGroup.SetActive(false);
    }

    private void SendExit()
    {
        AppController appController = AppController.GetInstance();
        AnalyticsEvent exit = new AnalyticsEvent();
        exit.event_name = "close app";
        exit.event_category = "navigation";
        exit.screen = "settings";
        exit.event_id = "10.18";
        appController.AnalyticsSender.SendEvent(exit);
    }

    private void ShowHelpWindow(tk2dUIItem obj)
    {
        _windowsController.ShowWindow(WindowType.Help);
    }

    /// <summary>
    /// Assigns the worker only once; later calls keep the cached reference.
    /// </summary>
    private void FindSocialWorker()
    {
        if (_socialWorker == null) {
            _socialWorker = AppController.GetInstance().SocialWorker;

        }
    }

    private void OnAppUpdateAvailable()
    {
        EnableAppUpdateButton();
    }

    /// <summary>
    /// Reached from Start or from OnAppUpdateAvailable; each call sends one screen-view event.
    /// </summary>
    private void EnableAppUpdateButton()
    {
        AppUpdateButton.gameObject.SetActive(true);
        SendUpdateLabelScreenViewEvent();
    }

    private void SendUpdateLabelScreenViewEvent()
    {
        AnalyticsEvent updateLabelEvent = new AnalyticsEvent();
        updateLabelEvent.event_id = "10.64";
        updateLabelEvent.event_name = "update label";
        updateLabelEvent.event_category = "screen view";
        updateLabelEvent.screen = "appstart";
        AppController.GetInstance().AnalyticsSender.SendEvent(updateLabelEvent);
    }

    /// <summary>
    /// Sends the click event first, then opens the market tagged as coming from the menu button.
    /// </summary>
    private void OnAppUpdateButtonClicked(tk2dUIItem obj)
    {
        SendUpdateLabelClickEvent();
        AppUpdateController.Instance.OpenMarket(AppUpdateCallReason.FromMenuButton);
    }

    private void SendUpdateLabelClickEvent()
    {
        AnalyticsEvent updateLabelEvent = new AnalyticsEvent();
        updateLabelEvent.event_id = "10.66";
        updateLabelEvent.event_name = "update label";
        updateLabelEvent.event_category = "click";
        updateLabelEvent.screen = "appstart";
        AppController.GetInstance().AnalyticsSender.SendEvent(updateLabelEvent);
    }
}
