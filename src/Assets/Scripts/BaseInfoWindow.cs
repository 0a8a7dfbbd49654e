/*
 * Info-window base whose close button, subscribed only while the window is enabled, sends clicks
 * into the shared window-close call.
 */
using UnityEngine;

public class BaseInfoWindow : BaseWindow
{
    public tk2dUIItem CloseButton;

    protected virtual void OnEnable()
    {
        CloseButton.OnClickUIItem += OnButtonClosePressed;
    }

    protected virtual void OnDisable()
    {
        CloseButton.OnClickUIItem -= OnButtonClosePressed;
    }

    protected virtual void OnButtonClosePressed(tk2dUIItem obj)
    {
        OnWindowClose();
    }
}
