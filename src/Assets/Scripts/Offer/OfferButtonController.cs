/*
 * Shows an offer button only while UserDataHolder reports an available offer, displays the time
 * left on it, and forwards clicks as OnButtonPressed.
 */
using UnityEngine;

public class OfferButtonController : MonoBehaviour
{
    public event System.Action OnButtonPressed;

    [SerializeField] private TextMesh TimerTextMesh;
    [SerializeField] private tk2dSprite background;
    [SerializeField] private tk2dUIItem button;

    public void RefresButtonState()
    {
        CalculateState();
        RefreshTimer();
    }

    /// <summary>
    /// Hiding the object here also runs OnDisable, which drops the timer and click subscriptions
    /// until the object is enabled again.
    /// </summary>
    private void CalculateState()
    {
        var isOfferAvaliable = UserDataHolder.IsAnyOfferAvaliable();

        if (!isOfferAvaliable)
        {
            if (gameObject.activeInHierarchy)
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
            }
        }
    }

    private void OnEnable()
    {
        UserDataHolder.OnTimersChanged += UserDataHolder_OnTimersChanged;
        button.OnClickUIItem += Button_OnClickUIItem;
    }

    private void OnDisable()
    {
        UserDataHolder.OnTimersChanged -= UserDataHolder_OnTimersChanged;
        button.OnClickUIItem -= Button_OnClickUIItem;
    }

    private void UserDataHolder_OnTimersChanged()
    {
        RefreshTimer();
    }

    private void RefreshTimer()
    {
        // The time left is 3600 minus UserDataHolder.GetOfferTimer; for example 600 gives 3000,
        // shown as 50:00.
        TimerTextMesh.text = FormatTimer(3600 - UserDataHolder.GetOfferTimer());
    }

    /// <summary>
    /// Fractions are dropped by the int casts before splitting into minutes and seconds.
    /// </summary>
    private string FormatTimer(float timerValue)
    {
        var minutes = (int)timerValue / 60;
        var seconds = (int)timerValue % 60;
        return string.Format("{0}:{1}", minutes.ToString("D2"), seconds.ToString("D2"));
    }

    private void FireOnButtonPressedEvent()
    {
        if (OnButtonPressed != null)
        {
            OnButtonPressed();
        }
    }

    private void Button_OnClickUIItem(tk2dUIItem obj)
    {
        FireOnButtonPressedEvent();
    }
}
