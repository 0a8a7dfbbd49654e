/*
 * Runs the settings popup. It lays out the music, sound, language and optional Game Center buttons
 * in a centred row, and it toggles and saves the audio options. It opens the language, Game
 * Center, restore-purchase and VK group windows and manages social-network login state. Initalize
 * stores the small mode and runs the button layout, OnEnable subscribes every click handler and
 * redraws, and OnDisable removes the same subscriptions. RefreshGraphics picks the Russian or
 * English set of social buttons, then calls RefreshIsAuthed to redraw the mute lines, profile,
 * avatar request and network icon and to restack the panel. Logins go through AuthBy, which locks
 * the buttons and shows the menu indicator until OnLoginFinished or OnLogoutFinished releases
 * them.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SettingsWindow : BaseWindow
{
    private const int EnterCommuntyYAuthed = 40;
    private const int EnterCommuntyYNoAuthed = 88;

    public tk2dUIItem CloseButton;

    public tk2dUIItem ExitButton;

    public tk2dUIItem LangButton;

    public tk2dUIItem VKButton;

    public tk2dUIItem OKButton;

    public tk2dUIItem FBButton;

    public tk2dUIItem FBBigButton;

    public tk2dUIItem SoundButton;

    public tk2dUIItem MusicButton;

    public tk2dUIItem SocialIcon;

    public tk2dUIItem GameCenterButton;

    public tk2dUIItem RestorePurchasesButton;

    public TextMeshController SocialProfileMesh;

    public GameObject SocialAvatar;

    /// <summary>
    /// Found by a scene search in OnEnable; it supplies the busy indicator and the Facebook-button
    /// refresh used by the login, logout and exit flows.
    /// </summary>
    private MenuGUIController _menuGuiController;

    private const string OK_GAME_LINK = "http://ok.ru/group52227258253477";

    private const string FB_GAME_LINK = "https://www.facebook.com/mermaidgame";

    /// <summary>
    /// Taken from AppController on each enable; read by the login, logout and profile-redraw paths.
    /// </summary>
    private SocialWorker _socialWorker;

    public GameObject MusicLine;

    public GameObject SoundLine;

    public Transform SettingsPanelTransform;

    /// <summary>
    /// Restacks the panel groups; called after the button row is laid out and at the end of each
    /// non-small auth redraw.
    /// </summary>
    [SerializeField]
    private SettingsWindowLayoutHelper _layoutHelper;

    /// <summary>
    /// Fetched lazily in both RefreshButton and OnEnable, so either one can run first.
    /// </summary>
    private PaymentController _pc;

    /// <summary>
    /// Hidden when the window is initialised in small mode; nothing in this class shows them again.
    /// </summary>
    public GameObject[] MapHiddenPanels;

    /// <summary>
    /// In small mode RefreshIsAuthed stops after the mute lines and leaves the profile, exit button
    /// and social icon untouched.
    /// </summary>
    private bool _isSmall;

    /// <summary>
    /// Stores the mode, hides the map-only panels in small mode, then lays out the button row.
    /// Neither OnEnable nor OnDisable resets _isSmall or re-activates the hidden panels, so the
    /// mode lasts across re-enables.
    /// </summary>
    public void Initalize(bool isSmall = false)
    {
        this._isSmall = isSmall;
        if (this._isSmall)
        {
            for (int i = 0; i < this.MapHiddenPanels.Length; i++)
            {
                this.MapHiddenPanels[i].SetActive(false);
            }
        }
        this.RefreshButton();
    }

    /// <summary>
    /// Places the buttons left to right at 108-unit steps from x = 0, then shifts the parent panel
    /// left by half the row width to centre the row. With Game Center, four buttons sit at 0, 108,
    /// 216 and 324, and the panel moves to (4 - 1) * -108 / 2 = -162, which puts the row's midpoint
    /// at 0. Without Game Center, three buttons give -108.
    /// </summary>
    private void RefreshButton()
    {
        List<Transform> buttons = new List<Transform>();
        buttons.Add(this.MusicButton.transform);
        buttons.Add(this.SoundButton.transform);
        buttons.Add(this.LangButton.transform);
        float buttonStep = 108f;
        if (GameCenterInitailzer.IsGameCenterAvaliabeOnPlatform())
        {
            this.GameCenterButton.gameObject.SetActive(true);
            buttons.Add(this.GameCenterButton.transform);
        }
        else
        {
            this.GameCenterButton.gameObject.SetActive(false);
        }
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].localPosition = new Vector3(i * buttonStep, 0f, buttons[i].localPosition.z);
        }
        this.SettingsPanelTransform.localPosition = new Vector3((buttons.Count - 1) * -buttonStep / 2f, this.SettingsPanelTransform.localPosition.y, this.SettingsPanelTransform.localPosition.z);
        if (this._pc == null)
        {
            this._pc = AppController.GetInstance().PaymentController;
        }
        // The restore button shows only when the payment controller reports restore as available,
        // and the layout helper then restacks the groups to fit.
        bool restoreAvailable = this._pc.IsRestoreAvaliable();
        this.RestorePurchasesButton.gameObject.SetActive(restoreAvailable);
        this._layoutHelper.OnLayoutChanged();
    }

    /// <summary>
    /// Runs each time the window becomes active. It looks up the menu controller and social worker
    /// again, subscribes handlers that OnDisable removes one for one, and redraws. FBButton and
    /// FBBigButton share one handler, so both run the same Facebook flow.
    /// </summary>
    private void OnEnable()
    {
        this._menuGuiController = FindObjectOfType<MenuGUIController>();
        this._socialWorker = AppController.GetInstance().SocialWorker;
        this.CloseButton.OnClickUIItem += this.OnCloseButtonClick;
        this.MusicButton.OnClickUIItem += this.OnMusicButtonPressed;
        this.SoundButton.OnClickUIItem += this.OnSoundButtonPressed;
        this.ExitButton.OnClickUIItem += this.OnExitButtonPressed;
        this.LangButton.OnClickUIItem += this.OnLangButtonPressed;
        this.FBButton.OnClickUIItem += this.OnFacebookButtonPressed;
        this.FBBigButton.OnClickUIItem += this.OnFacebookButtonPressed;
        this.OKButton.OnClickUIItem += this.OnOKButtonPressed;
        this.VKButton.OnClickUIItem += this.OnVKButtonPressed;
        AppController.GetInstance().AvatarLoader.OnAvatarLoaded += this.OnUserAvatarLoaded;
        this.GameCenterButton.OnClickUIItem += this.GameCenterButton_OnClickUIItem;
        this.RestorePurchasesButton.OnClickUIItem += this.OnRestoreButtonPressed;
        if (this._pc == null)
        {
            this._pc = AppController.GetInstance().PaymentController;
        }
        this.RefreshGraphics();
    }

    /// <summary>
    /// Mirrors OnEnable handler for handler, so repeated enable and disable cycles do not stack
    /// duplicate subscriptions.
    /// </summary>
    private void OnDisable()
    {
        this.CloseButton.OnClickUIItem -= this.OnCloseButtonClick;
        this.MusicButton.OnClickUIItem -= this.OnMusicButtonPressed;
        this.SoundButton.OnClickUIItem -= this.OnSoundButtonPressed;
        this.ExitButton.OnClickUIItem -= this.OnExitButtonPressed;
        this.LangButton.OnClickUIItem -= this.OnLangButtonPressed;
        this.FBButton.OnClickUIItem -= this.OnFacebookButtonPressed;
        this.FBBigButton.OnClickUIItem -= this.OnFacebookButtonPressed;
        this.OKButton.OnClickUIItem -= this.OnOKButtonPressed;
        this.VKButton.OnClickUIItem -= this.OnVKButtonPressed;
        AppController.GetInstance().AvatarLoader.OnAvatarLoaded -= this.OnUserAvatarLoaded;
        this.GameCenterButton.OnClickUIItem -= this.GameCenterButton_OnClickUIItem;
        this.RestorePurchasesButton.OnClickUIItem -= this.OnRestoreButtonPressed;
    }

    /// <summary>
    /// With no network reachability it shows the info window with the no-internet texts and sends
    /// no analytics. Otherwise it opens the restore-purchase window and then logs the restore tap.
    /// </summary>
    private void OnRestoreButtonPressed(tk2dUIItem obj)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            InfoWindow infoWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
            infoWindow.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
        }
        else
        {
            this._windowsController.ShowWindow(WindowType.RestorePurchase);
            this.OnRestoreButtonClickAnalytics();
        }
    }

    /// <summary>
    /// Refreshes the menu's localization before closing so the menu text matches the current
    /// language. This step is skipped when the scene search found no menu controller.
    /// </summary>
    private void OnCloseButtonClick(tk2dUIItem obj)
    {
        if (this._menuGuiController != null)
        {
            this._menuGuiController.RefreshLocalization();
        }
        base.OnWindowClose();
    }

    /// <summary>
    /// Opens the Game Center window and then closes settings; the language button hands over the
    /// same way.
    /// </summary>
    private void GameCenterButton_OnClickUIItem(tk2dUIItem obj)
    {
        this._windowsController.ShowWindow(WindowType.GameCenter);
        base.OnWindowClose();
    }

    /// <summary>
    /// Flips and saves the music option, reports the change to AppController, then redraws so the
    /// mute line matches.
    /// </summary>
    private void OnMusicButtonPressed(tk2dUIItem obj)
    {
        UserDataHolder.Options.Music = !UserDataHolder.Options.Music;
        UserDataHolder.SaveOptions();
        AppController.GetInstance().ReportMusicSettingsChanges();
        this.RefreshGraphics();
    }

    /// <summary>
    /// Same as the music toggle but without the AppController report.
    /// </summary>
    private void OnSoundButtonPressed(tk2dUIItem obj)
    {
        UserDataHolder.Options.Sound = !UserDataHolder.Options.Sound;
        UserDataHolder.SaveOptions();
        this.RefreshGraphics();
    }

    /// <summary>
    /// Starts a logout only when the worker says the user was logged in. The redraw and the menu
    /// Facebook-button refresh run right after the call either way, and OnLogoutFinished repeats
    /// them when the worker calls back.
    /// </summary>
    private void OnExitButtonPressed(tk2dUIItem obj)
    {
        if (this._socialWorker.WasLoginedBefore())
        {
            this._socialWorker.Logout(this.OnLogoutFinished);
        }
        this.RefreshIsAuthed();
        this._menuGuiController.RefreshFacebookButton();
    }

    private void OnHelpButtonPressed(tk2dUIItem obj)
    {
        this._windowsController.ShowWindow(WindowType.Help);
    }

    /// <summary>
    /// Opens the language picker and closes settings; the flag sprite is redrawn only on the next
    /// RefreshGraphics.
    /// </summary>
    private void OnLangButtonPressed(tk2dUIItem obj)
    {
        this._windowsController.ShowWindow(WindowType.Language);
        base.OnWindowClose();
    }

    /// <summary>
    /// Builds the flag sprite name from the current language's ISO code. Only RU gets the layout
    /// with separate OK, Facebook and VK buttons, and every other language gets the single large
    /// Facebook button. It ends with RefreshIsAuthed, so calling it also redraws the mute lines and
    /// profile.
    /// </summary>
    private void RefreshGraphics()
    {
        string sprite = "flag_" + LangManager.GetCurrentLanguageISO();
        if (LangManager.GetCurrentLanguage() == LangType.RU)
        {
            this.SetRussianStyle();
        }
        else
        {
            this.SetEnglishStyle();
        }
        this.LangButton.GetComponentInChildren<tk2dSprite>().SetSprite(sprite);
        this.RefreshIsAuthed();
    }

    private void SetEnglishStyle()
    {
        this.OKButton.gameObject.SetActive(false);
        this.FBButton.gameObject.SetActive(false);
        this.VKButton.gameObject.SetActive(false);
        this.FBBigButton.gameObject.SetActive(true);
    }

    private void SetRussianStyle()
    {
        this.OKButton.gameObject.SetActive(true);
        this.FBButton.gameObject.SetActive(true);
        this.VKButton.gameObject.SetActive(true);
        this.FBBigButton.gameObject.SetActive(false);
    }

    private void RefreshIsAuthed()
    {
        // A mute line shows when its option is off; these lines update even in small mode, which
        // returns before any social UI.
        this.MusicLine.SetActive(!UserDataHolder.Options.Music);
        this.SoundLine.SetActive(!UserDataHolder.Options.Sound);
        if (this._isSmall)
        {
            return;
        }
        // The profile can be null even when WasLoginedBefore is true, and in that case the name
        // and avatar are left as they were.
        SocialProfile currentSocialProfile = this._socialWorker.GetCurrentSocialProfile();
        // Shown here and hidden again in the logged-out branch, so it ends visible only for a
        // logged-in user.
        this.ExitButton.gameObject.SetActive(true);
        if (this._socialWorker.WasLoginedBefore())
        {
            if (currentSocialProfile != null)
            {
                // First and last name go on separate lines, and the font is switched to the
                // current language's font before Commit rebuilds the mesh.
                this.SocialProfileMesh.Text = currentSocialProfile.FirstName + "\n" + currentSocialProfile.LastName;
                this.SocialProfileMesh.ChangeFont(LangManager.GetCurrentFont());
                this.SocialProfileMesh.Commit();
                // The avatar arrives later through OnUserAvatarLoaded, which OnEnable subscribed.
                AppController.GetInstance().AvatarLoader.LoadAvatar(new LoadAvatarData(currentSocialProfile, true));
            }
            this._layoutHelper.OnLayoutChanged();
            this.ExitButton.GetComponent<BoxCollider>().enabled = true;
            this.SocialIcon.gameObject.SetActive(true);
            // The VK icon stays as the default when the current type is none of the three listed
            // networks.
            string sprite = "vk_icon";
            switch (this._socialWorker.GetCurrentType())
            {
                case SocialNetworkType.Facebook:
                    sprite = "Fb_icon";
                    break;

                case SocialNetworkType.VK:
                    sprite = "vk_icon";
                    break;

                case SocialNetworkType.OK:
                    sprite = "ok_icon";
                    break;
            }
            this.SocialIcon.GetComponentInChildren<tk2dSprite>().SetSprite(sprite);
        }
        else
        {
            this.ExitButton.gameObject.SetActive(false);
            this._layoutHelper.OnLayoutChanged();
        }
    }

    /// <summary>
    /// When online there are three cases. If already logged in on Facebook, it opens the game page.
    /// If logged in on another network, it asks for confirmation, logs out, logs in to Facebook and
    /// then opens the page. If not logged in, it logs in and, on success, redraws and opens the
    /// page. Offline it only shows the worker's no-internet message.
    /// </summary>
    private void OnFacebookButtonPressed(tk2dUIItem obj)
    {
        if (this._socialWorker.IsInternet())
        {
            // Started before the branch, so OnLogoutFinished runs eight seconds after any online
            // press whatever the outcome. If the indicator is still on at that point, it is hidden
            // and the buttons are re-enabled.
            base.StartCoroutine(this.StartLogoutTimeout(8));
            SocialNetworkType currentType = this._socialWorker.GetCurrentType();
            if (Integration.IsLogined() && currentType == SocialNetworkType.Facebook)
            {
                Application.OpenURL(FB_GAME_LINK);
            }
            else if (Integration.IsLogined() && this._socialWorker.GetCurrentType() != SocialNetworkType.Facebook)
            {
                ConfirmWindow confirmWindow = this._windowsController.ShowWindow(WindowType.Confirm) as ConfirmWindow;
                // Runs only when the user confirms. The indicator is turned on before logout so
                // that OnLogoutFinished sees it active and re-enables the buttons.
                confirmWindow.Init(SocialNetworkType.Facebook, delegate (tk2dUIItem yes)
                {
                    this._menuGuiController.Indicator.SetActive(true);
                    this._socialWorker.Logout(delegate
                    {
                        this.OnLogoutFinished();
                        // AuthBy invokes this inner callback only when the response code is
                        // positive.
                        this.AuthBy(SocialNetworkType.Facebook, delegate
                        {
                            this.OnLoginFinished(new LoginResponse());
                            Application.OpenURL(FB_GAME_LINK);
                        });
                    });
                });
            }
            else
            {
                // On success the redraw picks up the new network and profile before the page
                // opens.
                this.AuthBy(SocialNetworkType.Facebook, delegate
                {
                    this.RefreshGraphics();
                    Application.OpenURL(FB_GAME_LINK);
                });
            }
        }
        else
        {
            this._socialWorker.ShowNoInternetMessage();
        }
    }

    /// <summary>
    /// Follows the same three online cases as the Facebook handler with the OK group page, but
    /// starts no eight-second timer, so only the login and logout callbacks clear the indicator
    /// here.
    /// </summary>
    private void OnOKButtonPressed(tk2dUIItem obj)
    {
        if (this._socialWorker.IsInternet())
        {
            SocialNetworkType currentType = this._socialWorker.GetCurrentType();
            if (Integration.IsLogined() && currentType == SocialNetworkType.OK)
            {
                Application.OpenURL(OK_GAME_LINK);
            }
            else if (Integration.IsLogined() && this._socialWorker.GetCurrentType() != SocialNetworkType.OK)
            {
                ConfirmWindow confirmWindow = this._windowsController.ShowWindow(WindowType.Confirm) as ConfirmWindow;
                confirmWindow.Init(SocialNetworkType.OK, delegate (tk2dUIItem yes)
                {
                    this._menuGuiController.Indicator.SetActive(true);
                    this._socialWorker.Logout(delegate
                    {
                        this.OnLogoutFinished();
                        this.AuthBy(SocialNetworkType.OK, delegate
                        {
                            this.OnLoginFinished(new LoginResponse());
                            Application.OpenURL(OK_GAME_LINK);
                        });
                    });
                });
            }
            else
            {
                this.AuthBy(SocialNetworkType.OK, delegate
                {
                    this.RefreshGraphics();
                    Application.OpenURL(OK_GAME_LINK);
                });
            }
        }
        else
        {
            this._socialWorker.ShowNoInternetMessage();
        }
    }

    /// <summary>
    /// Opens the VK groups window directly, with no login or connectivity check in this handler.
    /// </summary>
    private void OnVKButtonPressed(tk2dUIItem obj)
    {
        VkGroupsWindow vkGroupsWindow = this._windowsController.ShowWindow(WindowType.VkGroups) as VkGroupsWindow;
        vkGroupsWindow.Init();
    }

    /// <summary>
    /// Locks the main buttons, asks the worker to log in and shows the menu indicator. When the
    /// worker calls back, OnLoginFinished unlocks the buttons and hides the indicator for any
    /// result. The callback runs only for a positive response.Code, so code 1 runs it while 0 or a
    /// negative code does not. The auth redraw follows either way.
    /// </summary>
    private void AuthBy(SocialNetworkType type, Action callback)
    {
        this.DisableAllButtons();
        this._socialWorker.Login(type, delegate (LoginResponse response)
        {
            this.OnLoginFinished(response);
            if (callback != null && response.Code > 0)
            {
                callback();
            }
            this.RefreshIsAuthed();
        });
        this._menuGuiController.Indicator.SetActive(true);
    }

    /// <summary>
    /// Runs for successful and failed logins alike. Besides resetting the UI, it flags that auth
    /// happened in the menu and resets the stored previous season to -1 and the previous map
    /// position to zero.
    /// </summary>
    private void OnLoginFinished(LoginResponse response)
    {
        UnityEngine.Debug.Log("On Login Finished");
        this._menuGuiController.Indicator.SetActive(false);
        this.RefreshIsAuthed();
        this._menuGuiController.RefreshFacebookButton();
        this.EnableAllButtons();
        MapGUIController.AuthInMenu = true;
        UserDataHolder.PreviousSeason = -1;
        UserDataHolder.PreviousMapPosition = Vector3.zero;
    }

    /// <summary>
    /// The indicator check stops this from re-enabling buttons or hiding the avatar when no
    /// operation is shown as running, for example when the eight-second timer fires after a login
    /// has already cleared the indicator. The auth redraw and menu refresh always run.
    /// </summary>
    private void OnLogoutFinished()
    {
        if (this._menuGuiController.Indicator.activeSelf)
        {
            UnityEngine.Debug.Log("On Logout Finished");
            this._menuGuiController.Indicator.SetActive(false);
            this.SocialAvatar.SetActive(false);
            this.EnableAllButtons();
        }
        this.RefreshIsAuthed();
        this._menuGuiController.RefreshFacebookButton();
    }

    /// <summary>
    /// Waits the given seconds of scaled game time, then forces the logout-finished cleanup. A
    /// completed login does not cancel it, though Unity stops it if the window's object is
    /// deactivated first.
    /// </summary>
    private IEnumerator StartLogoutTimeout(int seconds)
    {
        yield return new WaitForSeconds(seconds);
        this.OnLogoutFinished();
    }

    /// <summary>
    /// A null texture hides the avatar. Otherwise the texture is set through Renderer.material,
    /// which gives this renderer its own material instance.
    /// </summary>
    private void OnUserAvatarLoaded(LoadedAvatarData data)
    {
        if (data.Texture != null)
        {
            this.SocialAvatar.SetActive(true);
            this.SocialAvatar.GetComponent<Renderer>().material.mainTexture = data.Texture;
        }
        else
        {
            this.SocialAvatar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only these eight colliders are toggled; the exit, Game Center and restore buttons keep
    /// theirs.
    /// </summary>
    private void DisableAllButtons()
    {
        this.VKButton.GetComponent<BoxCollider>().enabled = false;
        this.OKButton.GetComponent<BoxCollider>().enabled = false;
        this.FBButton.GetComponent<BoxCollider>().enabled = false;
        this.FBBigButton.GetComponent<BoxCollider>().enabled = false;
        this.CloseButton.GetComponent<BoxCollider>().enabled = false;
        this.MusicButton.GetComponent<BoxCollider>().enabled = false;
        this.SoundButton.GetComponent<BoxCollider>().enabled = false;
        this.LangButton.GetComponent<BoxCollider>().enabled = false;
    }

    /// <summary>
    /// Exact inverse of DisableAllButtons.
    /// </summary>
    private void EnableAllButtons()
    {
        this.VKButton.GetComponent<BoxCollider>().enabled = true;
        this.OKButton.GetComponent<BoxCollider>().enabled = true;
        this.FBButton.GetComponent<BoxCollider>().enabled = true;
        this.FBBigButton.GetComponent<BoxCollider>().enabled = true;
        this.CloseButton.GetComponent<BoxCollider>().enabled = true;
        this.MusicButton.GetComponent<BoxCollider>().enabled = true;
        this.SoundButton.GetComponent<BoxCollider>().enabled = true;
        this.LangButton.GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// Reports the restore tap only; the result of the restore is not reported here.
    /// </summary>
    private void OnRestoreButtonClickAnalytics()
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_id = "10.55";
        analyticsEvent.event_name = "transaction restore";
        analyticsEvent.screen = "not level";
        AppController.GetAnalyticsSender().SendEvent(analyticsEvent);
    }
}
