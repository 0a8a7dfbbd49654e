/*
 * Shows a friend-help prompt for a season and reports the player's choice once through the
 * callback. The result is true for play, and false for close or when GetHelperFriend returns
 * false, in which case the window closes at once.
 */
using System;
using UnityEngine;

public class StepsFromFriendWindow : BaseFriendHelpWindow
{
    private Action<bool> _callback;

    public void Init(Action<bool> callback, int season)
    {
        if (this.GetHelperFriend(season))
        {
            this._callback = callback;
        }
        else
        {
            // The callback is stored before closing so the caller still receives false.
            this._callback = callback;
            this.CloseWindow(false);
        }
    }

    protected override void OnButtonClosePressed(tk2dUIItem obj)
    {
        this.CloseWindow(false);
    }

    protected override void OnPlayButtonPressed(tk2dUIItem obj)
    {
        this.CloseWindow(true);
    }

    private void CloseWindow(bool result)
    {
        if (this._callback != null)
        {
            this._callback(result);
        }
        base.OnWindowClose();
    }
}
