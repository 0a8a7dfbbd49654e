/*
 * A testing screen that builds one button for each window registered in WindowsController, in list
 * order. The buttons are stacked downward from the parent, and pressing one opens that window
 * type. It also fills the lister with the same window prefabs, then disables the lister one frame
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindowsTester : MonoBehaviour
{
    /// <summary>
    /// Vertical spacing between test buttons, in the parent's local units.
    /// </summary>
    private const float BUTTON_STEP = 40f;

    [SerializeField]
    private WindowsTestButton _buttonPrefab;

    [SerializeField]
    private Transform _buttonsParent;

    [SerializeField]
    private WinLister _lister;

    private IEnumerator Start()
    {
        List<WindowsController.WindowPrefab> windows = AppController.GetInstance().WindowsController.Windows;
        _lister.Windows = new List<GameObject>();
        for (int i = 0; i < windows.Count; i++)
        {
            var button = Instantiate(_buttonPrefab.gameObject, _buttonsParent).GetComponent<WindowsTestButton>();
            button.name = "Test" + windows[i].Type;
            // Button i sits at y = -i * 40. For example, the third button (i = 2) is at -80.
            button.transform.localPosition = new Vector3(0f, -i * BUTTON_STEP, 0f);
            button.Initalize(windows[i].Type, windows[i].Prefab.name);
            button.OnButtonPressed += OnButtonPressed;
            _lister.Windows.Add(windows[i].Prefab);
        }

        // Waits one frame, so the lister is enabled for one frame with the full list before it is
        // switched off.
        yield return null;
        _lister.enabled = false;
    }

    private void OnButtonPressed(WindowType type)
    {
        AppController.GetInstance().WindowsController.ShowWindow(type);
    }
}
