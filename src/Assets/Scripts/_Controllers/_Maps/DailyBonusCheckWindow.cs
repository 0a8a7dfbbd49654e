/*
 * A modal check window. Init fills in both messages, hides the close button and starts the check.
 * After one second, the bonus counts as available only if the device has internet access and the
 * remote check for the current time passes. The result is sent to analytics and passed to
 * processResult. The window then closes itself, and the plain callback runs last.
 */
using System;
using System.Collections;
using UnityEngine;

public class DailyBonusCheckWindow : WindowWithClose
{
    private const float CHECK_TIME = 1f;

    [SerializeField]
    private TextMeshController _message1;

    [SerializeField]
    private TextMeshController _message2;

    public void Init(Action<bool> processResult, Action callback)
    {
        _message1.Text = LangManager.GetText(LangElement.DailyBonusCheckWindowMessage1);
        _message1.Commit();
        _message2.Text = LangManager.GetText(LangElement.DailyBonusCheckWindowMessage2);
        _message2.Commit();
        if (_closeButton != null)
        {
            // The player cannot close the window while the check runs; it always closes itself
            // when the check ends.
            _closeButton.gameObject.SetActive(false);
        }
        StartCoroutine(Check(processResult, callback));
    }

    private IEnumerator Check(Action<bool> processResult, Action callback)
    {
        yield return new WaitForSeconds(CHECK_TIME);
        // Without internet access, && skips the remote check and the result is false.
        bool available = Application.internetReachability != NetworkReachability.NotReachable
            && UserDataHolder.IsDailyBonusAvaliableRemote(DateTime.Now);
        DailyBonusCheckAnalytics.SendRemoteCheck(available);
        if (processResult != null)
        {
            processResult(available);
        }
        // Closes after processResult and before callback, so callback runs with the window already
        // closing.
        CloseWithEvent();
        if (callback != null)
        {
            callback();
        }
    }
}
