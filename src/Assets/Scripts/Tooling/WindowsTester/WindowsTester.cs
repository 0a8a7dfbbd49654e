using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The windows tester scene (the menu's test button loads it): a WindowsTestButton for each window that the
/// WindowsController has a prefab for, named by the prefab; the button picked shows its window. The WinLister
/// lays out the labels of the same windows in its first frame (it is an edit-mode tool that would redo it every frame).
/// </summary>
public class WindowsTester : MonoBehaviour
{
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
            button.transform.localPosition = new Vector3(0f, -i * BUTTON_STEP, 0f);
            button.Initalize(windows[i].Type, windows[i].Prefab.name);
            button.OnButtonPressed += OnButtonPressed;
            _lister.Windows.Add(windows[i].Prefab);
        }

        yield return null;
        _lister.enabled = false;
    }

    private void OnButtonPressed(WindowType type)
    {
        AppController.GetInstance().WindowsController.ShowWindow(type);
    }
}
