/*
 * Acts as the persistent app-level controller. Start stores the single instance, keeps the object
 * across scene loads, and runs the startup steps in order, sending a numbered loading event after
 * groups of them. Loading continues one frame later with level, user, social and ad setup, then
 * loads the menu scene. An exception in either stage goes to SendLoadingException, which tags the
 * error with the last loading event sent, showing roughly how far startup got. The class also
 * answers level lookups, plays the music for each scene, loads scenes asynchronously behind the
 * loading layout, and raises pause and unpause events. GetInstance and GetAnalyticsSender read the
 * static instance, so they depend on Start having run.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class AppController : MonoBehaviour
{


    public const string MAP_SCENE_NAME = "map";
    public const string GAME_SCENE_NAME = "game";
    public const string MENU_SCENE_NAME = "menu";
    public const string FISH_SCENE_NAME = "seafriends";
    public const string SPECIAL_SCENE_NAME = "special_season";

    public int currentLevel;
    public int currentSeason;
    public LevelType currentLevelVersion;
    public SpecialSeasonMode SpecialMode = SpecialSeasonMode.Repeat;

    public WindowsController WindowsController;
    public SocialWorker SocialWorker;
    public PaymentController PaymentController;

    public Action OnApplicationUnpaused;
    public Action OnApplicationPaused;

    public AvatarLoader AvatarLoader;
    public AudioSource TitleMusic;
    public AudioSource GameMusic;
    public AudioSource SpecialMap;
    public AudioSource SpecialGame;

    public AnalyticsSender AnalyticsSender;
    public SuperUserDetector SuperUserDetector;
    public SpecialSeasonChecker SpecialSeasonChecker;
    public GameCenterInitailzer GameCenterInitailzer;
    public OfferWallLoader OfferWallLoader;

    [SerializeField] private LogoController _logoController; 

    private LevelLoader _levelLoader;
    private static AppController _instance;
    public DeviceMemoryAnalyticsController DeviceMemoryAnalyticsController;

    /// <summary>
    /// Name of the last start event sent; a loading error uses it as its screen to show the last
    /// stage that completed.
    /// </summary>
    private string _prevEventnName = string.Empty;

    void Start()
    {
        // Set before anything else, so the static accessors return this object during the calls
        // below.
        _instance = this;
        GameCenterInitailzer = new GameCenterInitailzer();
        // Keeps this object, with its audio sources and helpers, alive when Loading switches to
        // the menu scene.
        DontDestroyOnLoad(gameObject);
        _logoController.Initalize();
        AnalyticsSender.Init();
        // Once a step throws, the steps after it are skipped; if the throw comes before
        // StartCoroutine, Loading never starts.
        try
        {
            AnalyticsSender.SetSuperUser(SuperUserDetector.IsSuperUser());
            SendStartEvent("run", "1.1");
            UserDataHolder.LoadOptions();
            PostWallPictures.Init();
            LangManager.LoadData();
            LangManager.ChangeLanguage(UserDataHolder.Options.Language);
            SetActveFirstLoadingLayout(true);
            SendStartEvent("system-language", "1.2");
            SpecialSeasonChecker.Init();
            GameCenterInitailzer.Init();
            SendStartEvent("init-game_services", "1.7");

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Application.targetFrameRate = 60;
            }
            // Devices reporting less than 300 MB of system memory use the 1x sprite platform, and
            // all others use 2x.
            if (SystemInfo.systemMemorySize < 300)
            {
                tk2dSystem.CurrentPlatform = "1x";
            }
            else
            {
                tk2dSystem.CurrentPlatform = "2x";
            }
            LocalNotificationManager.Init();
            // Keeps the screen from sleeping while the app runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            StartCoroutine(Loading());
            DeviceMemoryAnalyticsController = new DeviceMemoryAnalyticsController();
            DeviceMemoryAnalyticsController.SendMemoryEvent(MemoryAnalyticsSendReason.Appstart);
        }
        catch (Exception e)
        {
            SendLoadingException(e);
        }
    }

    private void SendLoadingException(Exception e)
    {
        var ev = new AnalyticsEvent();
        ev.event_id = "1.6";
        ev.event_category = "error";
        // The stack trace goes in the label, and the last loading stage goes in the screen field.
        ev.event_label = e.StackTrace;
        ev.screen = _prevEventnName;
        ev.event_name = "traceback";
        AnalyticsSender.SendEvent(ev);
        Debug.LogException(e);
        AppMetrica.Instance.ReportError("loading", e.Message);
    }

    private void SendStartEvent( string evName, string eventId)
    {
            var ev = new AnalyticsEvent();
            ev.event_name = evName;
            ev.event_category = "system";
            ev.screen = "loading";
            ev.event_id = eventId;
            AnalyticsSender.SendEvent(ev);
            _prevEventnName = evName;
    }

    public static AppController GetInstance()
    {
        return _instance;
    }

    public LevelFieldData LoadCurrentLevel()
    {
        // Repeat mode reads regular season levels; any other mode reads special season levels by
        // level index alone. _levelLoader is created in Loading, so this needs Loading to have
        // run.
        if (SpecialMode == SpecialSeasonMode.Repeat)
        {
            return _levelLoader.GetLevel(currentSeason, currentLevel, currentLevelVersion);
        }
        else
        {
            return _levelLoader.GetSpecialSeasonLevel(SpecialMode, currentLevel);
        }
    }


   
    public void LoadLevelsRemote(string text)
    {
        _levelLoader.LoadLevelsRemote(text);
    }

    public string GetLevelsHash()
    {
        return _levelLoader.GetHash();
    }

    void OnApplicationPause(bool isPaused)
    {
        // Runs on every pause change, even in the preloader scene, where everything below is
        // skipped.
        LocalNotificationManager.PushwooshStart();
        if (SceneManager.GetActiveScene().name != "preloader")
        {
            // On resume: refresh time-dependent data, clear pending local notifications, reset
            // per-session flags, request update data, then notify listeners.
            if (!isPaused)
            {
                UserDataHolder.RefreshDataAfterUnpause();
                ViralController.RefreshDataAfterUnpause();
                LocalNotificationManager.CancelAllNotifications();
                MapTutorialsController.CalculateTutoiralSession();
                SpecialSeasonUserDataHolder.OnMotivationWindowNewSession();
                MapGUIController.DailyBonusWindowShowed = false;

                AppUpdateController.Instance.TryToGetDataFromServer();
                FireOnApplicaitonUnpausedEvent();
            }
            else
            {
                // On pause: schedule notifications, then notify listeners.
                AddNotifiactions();
                FireOnApplicaitonPausedEvent();
            }
            SendPauseData(isPaused);
        }
    }

    void AddNotifiactions()
    {
        NotificationSender.SendNotifications();
    }

    private void SendPauseData(bool isPaused)
    {
        var ev = new AnalyticsEvent();
        if (isPaused)
        {
            ev.event_name = "app deactivate";
            ev.event_id = "10.16";
        }
        else
        {
            ev.event_name = "app activate";
            ev.event_id = "10.15";
        }
        ev.event_category = "system";
        ev.screen = "system";
        AnalyticsSender.SendEvent(ev);
    }

    public float GetClapedDeltaTime()
    {
        // Caps the frame time at 0.066 s: a 0.1 s frame returns 0.066, and a 0.016 s frame returns
        // 0.016.
        if (Time.deltaTime < 0.066f)
        {
            return Time.deltaTime;
        }
        else
        {
            return 0.066f;
        }
    }

    private IEnumerator Loading()
    {
        // Yields once, so the rest runs on the next frame after Start has returned.
        yield return null;
        try
        {
            _levelLoader = new LevelLoader();
            _levelLoader.LoadLevels(false);
            SendStartEvent("init-level", "1.3");
            SocialWorker.Init();
            UserDataHolder.LoadUserData();
            LivesController.Instance.Initialize();
            SpecialSeasonUserDataHolder.ReadUserData();
            SpecialSeasonUserDataHolder.OnMotivationWindowNewSession();
            SpecialSeasonOfferDataHolder.Init();
            OfferUserDataHolder.Init();
            AnalyticsSender.ChangeSocialPrefix(SocialWorker.GetCurrentSocialPrefix());
            SendStartEvent("init-user", "1.4");
            ViralController.Init();
            AdHelper.Init();
            // The scene load is queued, so the calls after it still run in this frame before the
            // menu scene replaces the current one.
            SceneManager.LoadScene(MENU_SCENE_NAME);
            UserDataHolder.GetOpenedLevel();
            OfferWallLoader.Init();
            SendStartEvent("appstart", "1.5");
            FBAnalyticsController.Instance.Initialize();
            FBAnalyticsController.Instance.SendThirdPartyLogin(SocialWorker.GetCurrentType(),ThirdPartyLoginCallReason.AppStart);
        }
        catch (Exception e)
        {
            SendLoadingException(e);
        }
    }

    public int GetCurrentLevelEnumeration()
    {
        // Zero-based index across seasons: season 2, level 5 gives 2 * LEVELS_COUNT + 5.
        return currentSeason*PlayerData.LEVELS_COUNT + currentLevel;
    }

    public int GetReadableLevelNubmer(int season, int level)
    {
        return season * PlayerData.LEVELS_COUNT + level + 1;
    }

    public int GetCurrentReadableLevelNubmer()
    {
        // Bonus levels and special season levels are numbered within their own set, so they show
        // their index plus one; regular levels show the global index plus one.
        if (currentLevelVersion == LevelType.Bonus)
        {
            return currentLevel + 1;
        }
        else if (SpecialMode != SpecialSeasonMode.Repeat)
        {
            return currentLevel + 1;
        }
        else
        {
            return GetCurrentLevelEnumeration() + 1;
        }
    }

    private void FireOnApplicaitonUnpausedEvent()
    {
        if (OnApplicationUnpaused != null)
        {
            OnApplicationUnpaused();
        }
    }

    private void FireOnApplicaitonPausedEvent()
    {
        if (OnApplicationPaused != null)
        {
            OnApplicationPaused();
        }
    }

    /// <summary>
    /// Called by Unity after each scene load; refreshes the windows and switches the music for the
    /// new scene.
    /// </summary>
    void OnLevelWasLoaded(int i)
    {
        if (WindowsController != null)
        {
            WindowsController.OnSceneChanged();
        }
        PlayBackroundMusic();
    }

    private void PlayBackroundMusic()
    {
        // Nothing changes when music is off; ReportMusicSettingsChanges calls StopBackgroundMusic
        // for that case.
        if (UserDataHolder.Options.Music)
        {
            // The game scene plays the regular or special game track according to SpecialMode, the
            // special season scene plays the special map track, and every other scene plays the
            // title track. The other tracks are stopped, and a track already playing is left alone
            // so it does not restart.
            if (Application.loadedLevelName == GAME_SCENE_NAME)
            {
                if (SpecialMode == SpecialSeasonMode.Repeat)
                {
                    if (!GameMusic.isPlaying)
                    {
                        GameMusic.Play();
                    }
                }
                else
                {
                    if (!SpecialGame.isPlaying)
                    {
                        SpecialGame.Play();
                    }
                }
                if (TitleMusic.isPlaying)
                {
                    TitleMusic.Stop();
                }
                if (SpecialMap.isPlaying)
                {
                    SpecialMap.Stop();
                }
            }
            else if (Application.loadedLevelName == SPECIAL_SCENE_NAME)
            {
                if (TitleMusic.isPlaying)
                {
                    TitleMusic.Stop();
                }
                if (GameMusic.isPlaying)
                {
                    GameMusic.Stop();
                }
                if (SpecialGame.isPlaying)
                {
                    SpecialGame.Stop();
                }
                if (!SpecialMap.isPlaying)
                {
                    SpecialMap.Play();
                }
            }
            else
            {
                if (!TitleMusic.isPlaying)
                {
                    TitleMusic.Play();
                }
                if (GameMusic.isPlaying)
                {
                    GameMusic.Stop();
                }
                if (SpecialGame.isPlaying)
                {
                    SpecialGame.Stop();
                }
                if (SpecialMap.isPlaying)
                {
                    SpecialMap.Stop();
                }
            }
        }
    }

    private void StopBackgroundMusic()
    {
        if (GameMusic.isPlaying)
        {
            GameMusic.Stop();
        }
        if (TitleMusic.isPlaying)
        {
            TitleMusic.Stop();
        }
        if (SpecialGame.isPlaying)
        {
            SpecialGame.Stop();
        }
        if (SpecialMap.isPlaying)
        {
            SpecialMap.Stop();
        }
    }

    public void OpenMapWithSeason(int season)
    {
        // The season is recorded before the map load begins.
        UserDataHolder.PreviousSeason = season;
        LoadSceneAsync(MAP_SCENE_NAME);
    }

    public void StartBattle()
    {
        // Records the battle start and counts an ad session before the game scene load begins.
        UserDataHolder.StartBattle();
        AdHelper.ReportSessionStarted();
        LoadSceneAsync(GAME_SCENE_NAME);
    }

	public void LoadSceneAsync( string sceneName )
	{
        // The loading layout is switched on here; LoadScene never switches it off.
        SetActiveLoading(true);
		StartCoroutine (LoadScene (sceneName));
    }

	private IEnumerator LoadScene( string sceneName )
    {
		// Yielding the async operation resumes this coroutine once the scene has loaded; memory is
		// then reported for the game and map scenes only.
		yield return Application.LoadLevelAsync(sceneName); //wait for level is loaded
        if (sceneName == GAME_SCENE_NAME || sceneName == MAP_SCENE_NAME)
        {
            GetInstance().DeviceMemoryAnalyticsController.SendMemoryEvent(MemoryAnalyticsSendReason.SceneLoaded);
        }
    }

    public void ReportMusicSettingsChanges()
    {
        if (UserDataHolder.Options.Music)
        {
            PlayBackroundMusic();
        }
        else
        {
            StopBackgroundMusic();
        }
    }

    public static AnalyticsSender GetAnalyticsSender()
    {
        return _instance.AnalyticsSender;
    }

    private float _timer = 0f;
    void Update()
    {
        // The frame after the total reaches 1 s resets it to zero and ticks, so each tick takes at
        // least a second plus one frame, and the overshoot is dropped.
        if (_timer < 1f)
        {
            _timer += Time.deltaTime;
        }
        else
        {
            _timer = 0f;
            UserDataHolder.IncreaseTimers();
        }
    }

    public static void SendEmail(string email, string subject, string body)
    {
        subject = MyEscapeURL(subject);
        body = MyEscapeURL(body);
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    public static string MyEscapeURL(string url)
    {
        // EscapeURL turns spaces into '+', which a mailto link does not decode as a space, so they
        // become %20: "hi there" becomes "hi%20there".
        return WWW.EscapeURL(url).Replace("+", "%20");
    }


    public void SetActveFirstLoadingLayout(bool isEnabled)
    { 
        _logoController.SetActiveFirstLoadingLayout(isEnabled);
    }

    public void SetActiveMenuLayout(bool isEnabled, Transform backgroundPoint)
    {
        _logoController.SetActiveMenuLayout(isEnabled, backgroundPoint);
    }

    public void SetActiveLoading(bool isEnabled)
    {
        _logoController.SetActiveLoading(isEnabled);
    }

    public void SetBackgroundLoadingPoint(Transform backgroundPoint, bool refreshNow = false)
    {
        _logoController.SetBackgrondPoint(backgroundPoint);
        // The position is refreshed only when asked for; otherwise only the point is stored.
        if (refreshNow)
        {
            _logoController.RefreshCurrentPosition();
        }
    }

    public void ReportLocalizationChange()
    {
        _logoController.ChangeLogoSprite();
    }
}
