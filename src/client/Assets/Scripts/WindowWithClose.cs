/*
 * Adds a close button to BaseWindow: its handler is attached on enable and detached on disable, so
 * a disabled window ignores clicks and the handler is never added twice. A press calls
 * OnWindowClose, then raises OnWindowDestroy with this window.
 */
using System;
using UnityEngine;

public class WindowWithClose : BaseWindow
{
    [SerializeField]
    protected tk2dUIItem _closeButton;

    public event Action<WindowWithClose> OnWindowDestroy;

    protected virtual void OnEnable()
    {
        if (_closeButton != null)
        {
            _closeButton.OnClickUIItem += tk2dOnCloseButtonPressed;
        }
    }

    protected virtual void OnDisable()
    {
        if (_closeButton != null)
        {
            _closeButton.OnClickUIItem -= tk2dOnCloseButtonPressed;
        }
    }

    protected virtual void tk2dOnCloseButtonPressed(tk2dUIItem item)
    {
        CloseWithEvent();
    }

    protected virtual void CloseWithEvent()
    {
        OnWindowClose();
        FireOnWindowDestroyEvent();
    }

    protected void FireOnWindowDestroyEvent()
    {
        if (OnWindowDestroy != null)
        {
            OnWindowDestroy(this);
        }
    }
}
