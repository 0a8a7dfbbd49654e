/*
 * Opens windows from prefabs by WindowType and tracks the open ones in a list. The list order is
 * the stacking order, with the last entry in front. Windows are instantiated under this
 * controller. RefreshLayout places each one a further WINDOW_DEPTH along -z from the window point
 * and moves the shared shadow just behind the front window. Every query first drops entries whose
 * windows were destroyed elsewhere. Closing goes through OnWindowClose, which untracks and
 * destroys the window, and scene changes destroy all open windows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WindowsController : MonoBehaviour
{
    [Serializable]
    public class WindowPrefab
    {
        public WindowType Type;
        public GameObject Prefab;
    }

    /// <summary>
    /// Z distance between stacked windows, and between the window point and the first window.
    /// </summary>
    private const float WINDOW_DEPTH = 10f;

    public List<WindowPrefab> Windows;

    [SerializeField]
    private GameObject _shadow;

    /// <summary>
    /// The same type can be open more than once, because CreateWindow never checks for a window
    /// that is already open.
    /// </summary>
    private readonly List<KeyValuePair<WindowType, GameObject>> _openedWindows = new List<KeyValuePair<WindowType, GameObject>>();
    private Vector3 _windowPoint;
    /// <summary>
    /// When set, new windows are opened behind the front window instead of on top of it.
    /// </summary>
    private bool _addWindowsInBackground;

    private void Awake()
    {
        // Windows stack at the controller's own position until SetWindowPoint moves the point.
        _windowPoint = transform.position;
        EnableShadow(false);
    }

    public BaseWindow ShowWindow(WindowType type)
    {
        GameObject window = CreateWindow(type);
        return window != null ? window.GetComponent<BaseWindow>() : null;
    }

    public T ShowWindow<T>(WindowType type) where T : Component
    {
        GameObject window = CreateWindow(type);
        return window != null ? window.GetComponent<T>() : null;
    }

    public void OnWindowClose(BaseWindow window)
    {
        RemoveDestroyed();
        // Matched by GameObject. A window that is not in the list is still destroyed, and the
        // layout is still refreshed.
        int index = _openedWindows.FindIndex(w => w.Value == window.gameObject);
        if (index >= 0)
        {
            Debug.Log("WindowsController: close " + _openedWindows[index].Key);
            _openedWindows.RemoveAt(index);
        }

        Destroy(window.gameObject);
        RefreshLayout();
    }

    public int GetWindowsCount()
    {
        RemoveDestroyed();
        return _openedWindows.Count;
    }

    public bool IsWindowActive(WindowType type)
    {
        RemoveDestroyed();
        return _openedWindows.Exists(w => w.Key == type);
    }

    public void SetWindowPoint(Vector3 point)
    {
        _windowPoint = point;
        RefreshLayout();
    }

    public void EnableShadow(bool enable)
    {
        if (_shadow != null)
        {
            _shadow.SetActive(enable);
        }
    }

    public void EnableAddWindowsInBackground(bool enable)
    {
        _addWindowsInBackground = enable;
    }

    public void OnSceneChanged()
    {
        // Destroys every tracked window that still exists. The following RefreshLayout then hides
        // the shadow, because the list is empty.
        foreach (var window in _openedWindows)
        {
            if (window.Value != null)
            {
                Destroy(window.Value);
            }
        }

        _openedWindows.Clear();
        RefreshLayout();
    }

    private GameObject CreateWindow(WindowType type)
    {
        // Uses the first entry for the type that has a prefab. If there is none, it logs an error
        // and returns null, so ShowWindow also returns null.
        WindowPrefab prefab = Windows != null ? Windows.Find(w => w.Type == type && w.Prefab != null) : null;
        if (prefab == null)
        {
            Debug.LogError("WindowsController: no window prefab for " + type);
            return null;
        }

        // Pruned before the insert below, so the index it uses counts only live windows.
        RemoveDestroyed();
        GameObject window = Instantiate(prefab.Prefab, transform);
        window.name = prefab.Prefab.name;

        BaseWindow baseWindow = window.GetComponent<BaseWindow>();
        if (baseWindow != null)
        {
            // Windows without a BaseWindow are still tracked and placed, but they are not given
            // this controller.
            baseWindow.SetController(this);
        }

        var opened = new KeyValuePair<WindowType, GameObject>(type, window);
        // Inserts just below the front window. For example, with [A, B] open, adding C gives [A,
        // C, B], and B stays in front. With nothing open, the window is simply added.
        if (_addWindowsInBackground && _openedWindows.Count > 0)
        {
            _openedWindows.Insert(_openedWindows.Count - 1, opened);
        }
        else
        {
            _openedWindows.Add(opened);
        }

        window.SetActive(true);
        Debug.Log("WindowsController: show " + type);
        RefreshLayout();
        return window;
    }

    private void RefreshLayout()
    {
        for (int i = 0; i < _openedWindows.Count; i++)
        {
            // Window i is placed at the window point plus z = -10 * (i + 1). For example, three
            // windows sit at -10, -20 and -30.
            _openedWindows[i].Value.transform.position = _windowPoint + new Vector3(0f, 0f, -WINDOW_DEPTH * (i + 1));
        }

        EnableShadow(_openedWindows.Count > 0);
        if (_shadow != null && _openedWindows.Count > 0)
        {
            // The shadow goes half a step behind the front window. With two windows it is at -15,
            // between the window at -10 and the one at -20. With one window it is at -5.
            _shadow.transform.position = _windowPoint + new Vector3(0f, 0f, -WINDOW_DEPTH * (_openedWindows.Count - 0.5f));
        }
    }

    private void RemoveDestroyed()
    {
        // Unity's overloaded == treats destroyed GameObjects as null, so this drops windows
        // destroyed by other code.
        _openedWindows.RemoveAll(w => w.Value == null);
    }
}
