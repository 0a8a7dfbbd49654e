/*
 * Shows a rating prompt with a row of star buttons whose backgrounds pulse in a travelling wave.
 * Picking a star lights it and every star before it, reveals the rate button and moves the later
 * button aside. Rating then opens either a feedback email or a store page, depending on the star
 * count. Button and star events are subscribed on enable and removed on disable, and each outcome
 * is reported through RateWindowAnalytics.
 */
using UnityEngine;
using System.Collections.Generic;

public class RateWindow : WindowWithClose
{
    [SerializeField]
    private tk2dUIItem _rateButton;

    [SerializeField]
    private tk2dUIItem _laterButton;

    [SerializeField]
    private List<StarButton> _starsButtons;

    /// <summary>
    /// Index 0 is the later button centred at x = 0, used while the rate button is hidden. Index 1
    /// is its authored position, used once a star is picked.
    /// </summary>
    private List<Vector3> _laterButtonPositions;

    private float _timer;

    [SerializeField]
    private float _animationSpeed = 7f;

    /// <summary>
    /// Starts at five and is then set to the picked star's one-based position.
    /// </summary>
    private int _activeStarsCount = 5;

    private bool _isAnimationEnabled;

    private RateWindowAnalytics _analytics;

    void Start()
    {
        _isAnimationEnabled = true;
        _analytics = new RateWindowAnalytics();
        _analytics.SendView();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _laterButtonPositions = new List<Vector3>();
        var laterPos = _laterButton.transform.localPosition;
        _laterButtonPositions.Add(new Vector3(0f, laterPos.y, laterPos.z));
        _laterButtonPositions.Add(laterPos);

        _rateButton.OnClickUIItem += this.OnRateButtonClick;
        _laterButton.OnClickUIItem += this.OnLaterButtonPressed;

        foreach (var star in _starsButtons)
        {
            star.OnStarButtonPressed += this.OnStarButtonPressed;
        }

        _laterButton.transform.localPosition = _laterButtonPositions[0];
        _rateButton.gameObject.SetActive(false);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _rateButton.OnClickUIItem -= this.OnRateButtonClick;
        _laterButton.OnClickUIItem -= this.OnLaterButtonPressed;

        foreach (var star in _starsButtons)
        {
            star.OnStarButtonPressed -= this.OnStarButtonPressed;
        }
    }

    void Update()
    {
        if (_isAnimationEnabled)
        {
            // The timer runs through one full cosine period and then jumps back to zero.
            if (_timer < 2 * Mathf.PI)
            {
                _timer += _animationSpeed * Time.deltaTime;
            }
            else
            {
                _timer = 0f;
            }

            for (int i = 0; i < _starsButtons.Count; i++)
            {
                // Each star lags the previous one by π/5, so the bright peak travels along the
                // row. Alpha stays between 0.3 and 1.0; for example, at timer 0 star 0 gets 1.0.
                var animationValue = 0.65f + 0.35f * Mathf.Cos(_timer - i * Mathf.PI / 5f);
                _starsButtons[i].ApplyBackgroundAnimation(Mathf.Max(0.25f, animationValue));
            }
        }
    }

    private void OnStarButtonPressed(StarButton star)
    {
        int index = _starsButtons.IndexOf(star);
        // IndexOf gives a zero-based position, so picking the third star yields a count of 3.
        _activeStarsCount = (index + 1);

        for (int i = 0; i < _starsButtons.Count; i++)
        {
            _starsButtons[i].SetActiveStarState(i <= index);
        }

        // Only the first pick reveals the rate button and shifts the later button. Later picks
        // just change which stars are lit.
        if (!_rateButton.gameObject.activeInHierarchy)
        {
            _rateButton.gameObject.SetActive(true);
            _laterButton.transform.localPosition = _laterButtonPositions[1];
        }
    }

    private void OnRateButtonClick(tk2dUIItem obj)
    {
        // When offline, an info window is shown instead of rating, and the prompt still closes.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            var infoWindow = _windowsController.ShowWindow(WindowType.Info) as InfoWindow;
            infoWindow.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
            CloseWithEvent();
        }
        else
        {
            ViralController.ReportAppRatePressed();

            // One to three stars lead to the feedback email, and four or more lead to the store
            // page.
            if (_activeStarsCount < 4)
            {
                this.RateEmail();
            }
            else
            {
                this.RateSimple();
            }

            CloseWithEvent();
        }

        // The star count is reported on both branches, after the window has closed.
        _analytics.SendRateClick(_activeStarsCount);
    }

    private void RateSimple()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("itms-apps://itunes.apple.com/app/idYOUR_APP_ID");
        }
        else
        {
            Application.OpenURL("market://details?id=YOUR_PACKAGE_ID");
        }
    }

    private void RateEmail()
    {
        string text;
        string subject;

        var lang = LangManager.GetCurrentLanguage();

        if (lang == LangType.RU)
        {
            text = "Расскажите что вам не понравилось в нашей игре: ";
            subject = "Mermaid - Отзыв об игре";
        }
        else
        {
            text = "Describe, what you didn't like in the game: ";
            subject = "Mermaid - Game feedback";
        }

        EmailHelper.SendEmail(subject, text);
    }

    private void OnLaterButtonPressed(tk2dUIItem obj)
    {
        CloseWithEvent();
        ViralController.ReportAppRatePressed();
        _analytics.SendClose(true);
    }

    protected override void tk2dOnCloseButtonPressed(tk2dUIItem item)
    {
        ViralController.ReportAppRateClosePressed();
        base.tk2dOnCloseButtonPressed(item);
        _analytics.SendClose(false);
    }
}
