/*
 * Shows a map button for a timed offer. OnEnable picks a language-specific icon, subscribes to
 * language and click events and starts a once-per-second countdown, all of which is undone on
 * disable. When the countdown leaves its valid range the button hides itself, and clicking opens
 * the offer window.
 */
using System.Collections;
using UnityEngine;

public class Autumn2016OfferMapButton : MonoBehaviour
{
    [SerializeField]
    private tk2dSprite _icon;

    [SerializeField]
    private TextMeshController _timer;

    [SerializeField]
    private tk2dUIItem _button;

    void OnEnable()
    {
        OnLanguageChanged();
        LangManager.OnLanguageChanged += OnLanguageChanged;
        _button.OnClickUIItem += ButtonOnClick;

        StartCoroutine(TimerCoroutine());
    }

    void OnDisable()
    {
        LangManager.OnLanguageChanged -= OnLanguageChanged;
        _button.OnClickUIItem -= ButtonOnClick;

        StopAllCoroutines();
    }

    private void OnLanguageChanged()
    {
        _icon.SetSprite(LangManager.GetCurrentLanguage() == LangType.RU ? "Autumn_Rus_button" : "Autumn_Eng_button");
    }

    private IEnumerator TimerCoroutine()
    {
        while (true)
        {
            UpdateTimer();

            yield return new WaitForSeconds(1f);
        }
    }

    private void UpdateTimer()
    {
        var timer = OfferUserDataHolder.GetAutoDisableTimerToEnd("Autumn2016");

        // The valid range is more than zero and under the offer's auto-disable days in seconds; 3
        // days gives 259200.
        if (timer.TotalSeconds > 0 
            && timer.TotalSeconds < OfferUserDataHolder.GetOfferData("Autumn2016").GetAutoDisableDays() * 24f * 3600f)
        {
            _timer.Text = TimerHelper.FormatTimer(timer);

            _timer.ChangeFont(LangManager.GetCurrentFont());
            _timer.Commit();
        }
        else
        {
            // Deactivating runs OnDisable, which stops this coroutine.
            gameObject.SetActive(false);
        }
    }

    private void ButtonOnClick(tk2dUIItem obj)
    {
        var window = AppController.GetInstance().WindowsController.ShowWindow<Autumn2016OfferWindow>(WindowType.Autumn2016);

        var initData = new BaseOfferWindowInitData();

        // The same id string is used for both the timer lookup and the offer data lookup.
        initData.OfferId = "Autumn2016";
        initData.OfferData = OfferUserDataHolder.GetOfferData(initData.OfferId);

        window.Init(initData, null);
    }
}
