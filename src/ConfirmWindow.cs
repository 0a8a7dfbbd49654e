/*
 * Asks the player to confirm an action tied to a social network. Init stores the callback and
 * fills the message with that network's display name. While the window is enabled, yes closes it
 * and then runs the callback, and no takes the ordinary close path.
 */
using System;
using UnityEngine;

public class ConfirmWindow : WindowWithClose
{
    [SerializeField]
    private TextMeshController _message;

    [SerializeField]
    private tk2dUIItem _yesButton;

    [SerializeField]
    private tk2dUIItem _noButton;

    private Action<tk2dUIItem> _onConfirm;

    public void Init(SocialNetworkType network, Action<tk2dUIItem> onConfirm)
    {
        _onConfirm = onConfirm;
        // The network must be a key of NETWORK_NAMES, so None or UNDEFINED make the indexer throw.
        _message.Text = string.Format(LangManager.GetText(LangElement.ConfirmWindowMessage), Constants.NETWORK_NAMES[network]);
        _message.Commit();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _yesButton.OnClickUIItem += OnYesButtonPressed;
        _noButton.OnClickUIItem += tk2dOnCloseButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _yesButton.OnClickUIItem -= OnYesButtonPressed;
        _noButton.OnClickUIItem -= tk2dOnCloseButtonPressed;
    }

    private void OnYesButtonPressed(tk2dUIItem item)
    {
        CloseWithEvent();
        if (_onConfirm != null)
        {
            _onConfirm(item);
        }
    }
}
