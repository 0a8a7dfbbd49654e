/*
 * Shows or hides a free-coins button depending on whether a rewarded ad can be shown right now.
 * The click handler is attached on enable and removed on disable. A click raises OnButtonPressed
 * with this controller; showing the ad is left to whoever listens.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class FreeCoinsButtonController : MonoBehaviour
{
    public event System.Action<FreeCoinsButtonController> OnButtonPressed;

    [SerializeField]
    private tk2dUIItem _button;

    /// <summary>
    /// Starts false. Until the first forced call, a call made while no ad is available leaves the
    /// button in whatever state it had.
    /// </summary>
    private bool _isVisible;

    private void OnEnable()
    {
        _button.OnClickUIItem += OnButtonClick;
    }

    private void OnDisable()
    {
        _button.OnClickUIItem -= OnButtonClick;
    }

    // Shows the button when a video for coins can be watched, hides it otherwise
    public void ChangeVisibilityNow(bool force = false)
    {
        bool visible = IsAdAvailable();
        // Skips the SetActive call when nothing changed. Pass force to apply the state anyway.
        if (visible == _isVisible && !force)
        {
            return;
        }

        _isVisible = visible;
        _button.gameObject.SetActive(visible);
    }

    private bool IsAdAvailable()
    {
        // Every condition must hold, and && stops at the first one that fails. For example,
        // without internet the ad SDK is never queried.
        return Application.internetReachability != NetworkReachability.NotReachable
            && AdHelper.IsSessionReady()
            && Advertisement.isInitialized
            && Advertisement.isReady(null);
    }

    private void OnButtonClick(tk2dUIItem obj)
    {
        if (OnButtonPressed != null)
        {
            OnButtonPressed(this);
        }
    }
}
