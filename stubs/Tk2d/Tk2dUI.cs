// Stand-in for 2D Toolkit's UI (tk2dUIItem, tk2dUIManager, toggles, scrollable area, layout, UI audio): keeps what is set on it and nothing else; a tap is SimulateClick().
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    // Listeners are runtime state, not serialized: readonly, so a clone (Instantiate) starts with none, as in Unity.
    private readonly Listeners _listeners = new Listeners();

    /// <summary>Method called on sendMessageTarget on a click (set in the scenes, e.g. MapGUIController.OnScratchTicketsButtonPressed).</summary>
    public string SendMessageOnClickMethodName = "";

    public GameObject sendMessageTarget { get; set; }

    public event Action OnClick
    {
        add { _listeners.Click += value; }
        remove { _listeners.Click -= value; }
    }

    public event Action<tk2dUIItem> OnClickUIItem
    {
        add { _listeners.ClickUIItem += value; }
        remove { _listeners.ClickUIItem -= value; }
    }

    public event Action<tk2dUIItem> OnDownUIItem
    {
        add { _listeners.DownUIItem += value; }
        remove { _listeners.DownUIItem -= value; }
    }

    public event Action<tk2dUIItem> OnReleaseUIItem
    {
        add { _listeners.ReleaseUIItem += value; }
        remove { _listeners.ReleaseUIItem -= value; }
    }

    /// <summary>
    /// Stand-in: raises what a tap on this item raises, in tk2d's order: down, the manager's OnAnyPress, then on release
    /// OnClick, OnClickUIItem, the click message to sendMessageTarget, and OnReleaseUIItem. An inactive or disabled item,
    /// or one whose collider is disabled, is not hit: nothing happens.
    /// </summary>
    public void SimulateClick()
    {
        Collider hitArea = GetComponent<Collider>();
        if (!isActiveAndEnabled || (hitArea != null && !hitArea.enabled))
        {
            return;
        }
        tk2dUIManager manager = tk2dUIManager.Instance__NoCreate;
        if (manager != null)
        {
            manager.PressedUIItem = this;
        }
        _listeners.DownUIItem?.Invoke(this);
        if (manager != null)
        {
            manager.RaiseAnyPress();
        }
        _listeners.Click?.Invoke();
        _listeners.ClickUIItem?.Invoke(this);
        if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName))
        {
            // tk2d sends the item; Unity hands it to a receiver that takes one and also calls a receiver without a parameter,
            // which the engine's SendMessage reaches only when no value is sent.
            bool takesItem = Array.Exists(sendMessageTarget.GetComponents<Component>(), c => Engine.FindMethod(c.GetType(), SendMessageOnClickMethodName, 1) != null);
            sendMessageTarget.SendMessage(SendMessageOnClickMethodName, takesItem ? this : null, SendMessageOptions.RequireReceiver);
        }
        _listeners.ReleaseUIItem?.Invoke(this);
        if (manager != null)
        {
            manager.PressedUIItem = null;
        }
    }

    private sealed class Listeners
    {
        public Action Click;
        public Action<tk2dUIItem> ClickUIItem;
        public Action<tk2dUIItem> DownUIItem;
        public Action<tk2dUIItem> ReleaseUIItem;
    }
}

public class tk2dUIManager : MonoBehaviour
{
    private static tk2dUIManager _instance;

    public event Action OnAnyPress;

    /// <summary>Raised every frame, as tk2d does after reading the input.</summary>
    public event Action OnInputUpdate;

    /// <summary>The manager, found or created as a new GameObject when there is none.</summary>
    public static tk2dUIManager Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType<tk2dUIManager>() ?? new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
            }
            return _instance;
        }
    }

    public static tk2dUIManager Instance__NoCreate
    {
        get { return _instance; }
    }

    /// <summary>The item being pressed, during a SimulateClick; else null.</summary>
    public tk2dUIItem PressedUIItem { get; internal set; }

    /// <summary>The scene's camera; when there is none, a camera on the manager's object.</summary>
    public Camera GetUICameraForControl(GameObject control)
    {
        return FindObjectOfType<Camera>() ?? gameObject.AddComponent<Camera>();
    }

    internal void RaiseAnyPress()
    {
        OnAnyPress?.Invoke();
    }

    private void Awake()
    {
        if (!_instance)
        {
            _instance = this;
        }
    }

    private void Update()
    {
        OnInputUpdate?.Invoke();
    }
}

public class tk2dUIBaseItemControl : MonoBehaviour
{
    private tk2dUIItem _uiItem;

    /// <summary>The item that drives this control: the one set, else the one on the same object.</summary>
    public tk2dUIItem uiItem
    {
        get { return _uiItem ? _uiItem : (_uiItem = GetComponent<tk2dUIItem>()); }
        set { _uiItem = value; }
    }

    public static void ChangeGameObjectActiveState(GameObject go, bool isActive)
    {
        go.SetActive(isActive);
    }

    public static void ChangeGameObjectActiveStateWithNullCheck(GameObject go, bool isActive)
    {
        if (go != null)
        {
            ChangeGameObjectActiveState(go, isActive);
        }
    }
}

/// <summary>A toggle: a click of its uiItem flips IsOn (before the item's OnClickUIItem listeners run, as in tk2d).</summary>
[RequireComponent(typeof(tk2dUIItem))]
public class tk2dUIToggleButton : tk2dUIBaseItemControl
{
    private bool _isOn = true;
    private tk2dUIItem _listenedItem;

    public bool IsOn
    {
        get { return _isOn; }
        set { _isOn = value; }
    }

    private void OnEnable()
    {
        _listenedItem = uiItem;
        if (_listenedItem != null)
        {
            _listenedItem.OnClick += Toggle;
        }
    }

    private void OnDisable()
    {
        if (_listenedItem != null)
        {
            _listenedItem.OnClick -= Toggle;
            _listenedItem = null;
        }
    }

    private void Toggle()
    {
        IsOn = !IsOn;
    }
}

public class tk2dUIToggleControl : tk2dUIToggleButton
{
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    private float _contentLength = 1f;
    private float _visibleAreaLength = 1f;
    private float _value;

    public float ContentLength
    {
        get { return _contentLength; }
        set { _contentLength = value; }
    }

    public float VisibleAreaLength
    {
        get { return _visibleAreaLength; }
        set { _visibleAreaLength = value; }
    }

    /// <summary>The scroll position, 0 (start) to 1 (end).</summary>
    public float Value
    {
        get { return _value; }
        set { _value = Mathf.Clamp01(value); }
    }
}

public class tk2dUILayout : MonoBehaviour
{
    private Action<Vector3, Vector3> _onReshape;

    /// <summary>Kept only: nothing reshapes a layout here.</summary>
    public event Action<Vector3, Vector3> OnReshape
    {
        add { _onReshape += value; }
        remove { _onReshape -= value; }
    }
}

public class tk2dUIAudioManager : MonoBehaviour
{
    private static tk2dUIAudioManager _instance;

    /// <summary>The audio manager, found or created as a new GameObject when there is none.</summary>
    public static tk2dUIAudioManager Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType<tk2dUIAudioManager>() ?? new GameObject("tk2dUIAudioManager").AddComponent<tk2dUIAudioManager>();
            }
            return _instance;
        }
    }

    /// <summary>Plays the clip as a one-shot on the manager's AudioSource (which records it).</summary>
    public void Play(AudioClip clip)
    {
        if (clip != null)
        {
            (GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>()).PlayOneShot(clip);
        }
    }
}
