/*
 * Shows an update prompt with the installed version, the newer version and a changes text, and
 * sends analytics when it appears and when download is pressed. Initialize must run before the
 * window is used. It stores the call reason, which both the market call and the analytics screen
 * label depend on. The caller's callback is kept until the window object is destroyed; pressing
 * download does not fire it.
 */
using UnityEngine;

public class AppUpdateWindow : BaseWindow
{
    [SerializeField]
    private TextMeshController _currentVersion;
    [SerializeField]
    private TextMeshController _newVersion;
    [SerializeField]
    private TextMeshController _message;
    [SerializeField]
    private tk2dUIItem _downloadButton;
	[SerializeField]
	private tk2dUIScrollableArea _scrollableArea;



    private System.Action _callback;
    private AppUpdateCallReason _callReason;

    public void Initialize(AppUpdateCallReason callReason, System.Action callback)
    {
        _callReason = callReason;
        _callback = callback;
        _downloadButton.OnClickUIItem += DownloadButtonOnClick;

        _currentVersion.SetText(string.Format(LangManager.GetText(LangElement.NewVersionCodeText), AppController.GetAnalyticsSender().bundle_version));
        _newVersion.SetText(string.Format(LangManager.GetText(LangElement.NewVersionUpdateButtonText), AppUpdateController.Instance.NewVersion));
        _message.SetText(AppUpdateController.Instance.ChangesMessage);
		// This runs after the message text is set, so the scroll area's content length is the
		// message renderer's full height (twice its half-height extent).
		_scrollableArea.ContentLength = _message.GetComponent<Renderer>().bounds.extents.y*2;

        AppUpdateController.Instance.WriteLastShowTimeForUpdateWindow();
        SendUpdateWindowScreenViewEvent();
    }

    private void DownloadButtonOnClick(tk2dUIItem tk2dUiItem)
    {
        SendUpdateWindowClickEvent();
        AppUpdateController.Instance.OpenMarket(_callReason);
    }

    private void OnDestroy()
    {
        // The callback fires when the window is destroyed, whatever the user did, so closing
        // without downloading also reaches it.
        if (_callback != null)
        {
            _callback.Invoke();
        }
    }

    private void SendUpdateWindowScreenViewEvent()
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_id = "10.65";
        analyticsEvent.event_name = "update window";
        analyticsEvent.event_category = "screen view";
        analyticsEvent.screen = GetScreenValueForEvents();

        AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
    }

    private void SendUpdateWindowClickEvent()
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_id = "10.67";
        analyticsEvent.event_name = "update window";
        analyticsEvent.event_category = "click";
        analyticsEvent.screen = GetScreenValueForEvents();

        AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
    }

    private string GetScreenValueForEvents()
    {
        // FromUnpauseApp and every unlisted reason report "appstart"; unlisted ones also write a
        // debug log line.
        switch (_callReason)
        {
            case AppUpdateCallReason.FromSwitchToMap:
                return "exit to map";
            case AppUpdateCallReason.FromUnpauseApp:
                return "appstart";
            default:
                Debug.Log("No implementation for " + _callReason);
                break;
        }
        return "appstart";
    }
}
