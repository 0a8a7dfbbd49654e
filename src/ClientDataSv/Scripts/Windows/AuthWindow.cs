/*
 * Runs social-network login inside one window with three layouts, switching among network choice,
 * progress and success as the SocialWorker reports back. The window subscribes to its layouts and
 * to the worker's login-finished event in OnEnable and unsubscribes in OnDisable. ChangeLayout and
 * SelectNetwork use the worker found in OnEnable, so they rely on OnEnable having run. A layout
 * event carrying a network type starts a login; any other layout event ends the window and hands
 * the caller a LoginResponse.
 */
using UnityEngine;

public class AuthWindow : WindowWithClose
{
    [SerializeField]
    private AuthWindowLayout[] _layouts;
	[SerializeField]
	private GameObject _coin;

    private SocialWorker _socialWorker;
    private SocialNetworkType _selectedNetwork;
    private bool _authFinished;

    private System.Action<LoginResponse> _callback;

    private LoginResponse _response;

    private bool _selectedMode;

    public void Init(SocialNetworkType type, System.Action<LoginResponse> callback, bool isPaywall = false)
    {
        _callback = callback;
        // With no network given, the user picks one; otherwise login starts at once behind the
        // progress layout.
        if (type == SocialNetworkType.UNDEFINED || type == SocialNetworkType.None)
        {
            ChangeLayout(WindowMode.Auth);
        }
        else
        {
            SelectNetwork(type);
            _selectedMode = true;
        }

        AuthWindowAnalyticsController.SendAuthWindowView();

		if (isPaywall) {
			// Layout 0 is the Auth layout, so only its message changes between the paywall and the
			// normal text; the coin object is shown only for the paywall.
			_layouts[0].UpdateLangElement(LangElement.PaywallAuthText);
		} else {
			_layouts[0].UpdateLangElement(LangElement.AuthWindowMessage);
		}
		_coin.SetActive(isPaywall);
    }

    public bool IsAuthFinished()
    {
        return _authFinished;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        FindSocialWorker();
        for (int i = 0; i < _layouts.Length; i++)
        {
            _layouts[i].LayoutEvent += OnLayoutEvent;
        }
        _socialWorker.OnLoginFinishedEvent += OnLoginFinished;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        for (int i = 0; i < _layouts.Length; i++)
        {
            _layouts[i].LayoutEvent -= OnLayoutEvent;
        }
        _socialWorker.OnLoginFinishedEvent -= OnLoginFinished;
    }

    private void OnLayoutEvent(object obj)
    {
        if (obj is SocialNetworkType)
        {
            SelectNetwork((SocialNetworkType) obj);
        }
        else
        {
            // The order is close the window, hand the response to the caller, then, after a first
            // successful login, open a reward window with 1000 coins.
            CloseWithEvent();
            FireCallback();
            if (_response != null && _response.IsFirstAuth)
            {
                _windowsController.ShowWindow<RewardWindow>(WindowType.Reward).Initialze(new System.Collections.Generic.List<RewardNodeItem>()
                {
                    new RewardNodeItem()
                    {
                        Type = RewardType.Coins,
                        Quantity = 1000
                    }
                });
            }
        }
    }

    private void SelectNetwork(SocialNetworkType type)
    {
        _selectedNetwork = type;
        ChangeLayout(WindowMode.Progress);
        _socialWorker.Login(_selectedNetwork);
    }

    private void OnLoginFinished(LoginResponse result)
    {
        if (result.Code == BaseResponse.CODE_SUCCESS)
        {

            if (result.IsFirstAuth)
            {
                AuthWindowAnalyticsController.SendAuthRewardTake(_socialWorker.GetCurrentSocialPrefix());
            }
            ChangeLayout(WindowMode.Success);
            // Hiding the close button leaves the success layout's own event as the only way out,
            // so the callback receives this stored response rather than a cancel.
            _closeButton.gameObject.SetActive(false);
            _response = result;
        }
        else
        {
            ChangeLayout(WindowMode.Auth);

            AuthFailWindow2 window = _windowsController.ShowWindow<AuthFailWindow2>(WindowType.AuthFail2);
            // A failure at the RefreshData step shows the server-sync message; a failure at any
            // other step shows the social-connect message.
            LangElement langElement = result.currentStep == LoginResponseStep.RefreshData ? LangElement.ServerSyncFailed : LangElement.SocialConnectFailed;
            window.Initalize(_selectedNetwork, langElement);
            window.OnWindowDestroy += OnFailWindowClose;
        }
    }

    private void OnFailWindowClose(WindowWithClose obj)
    {
        ChangeLayout(WindowMode.Auth);
    }

    private void OnLoginButtonPressed(SocialNetworkType obj)
    {
        ChangeLayout(WindowMode.Progress);
    }

    private void FindSocialWorker()
    {
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    private void ChangeLayout(WindowMode mode)
    {
        int index = (int) mode;
        for (int i = 0; i < _layouts.Length; i++)
        {
            // A layout is enabled only when its index equals the mode's value. For example,
            // Progress (1) enables _layouts[1] and disables 0 and 2.
            _layouts[i].EnableLayout(LangManager.GetCurrentLanguage(), _selectedNetwork, index == i, _socialWorker.NeverLoginedBefore());
        }
    }

    protected override void tk2dOnCloseButtonPressed(tk2dUIItem item)
    {
        base.tk2dOnCloseButtonPressed(item);
            FireCallback();
    }

    private void FireCallback()
    {
        // With no stored response, for example when the window is closed before login succeeds, a
        // response with CODE_CANCEL is built, so the callback never receives null.
        if (_response == null)
        {
            _response = new LoginResponse();
            _response.Code = LoginResponse.CODE_CANCEL;
            _response.Text = "cancel";
        }

        if (_callback != null)
        {
            _callback.Invoke(_response);
        }
    }

    private enum WindowMode
    {
        Auth,
        Progress,
        Success
    }
}
