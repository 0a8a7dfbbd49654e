using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The window that shows the level's goals at its start; it closes by itself and then lets the level begin.
/// </summary>
public class GameTasksPanel : BaseWindow
{
    private const float SHOW_TIME = 2f;

    [SerializeField]
    private TaskPanelSpecial _taskPanel;

    private Action _onFinished;

    public void Init(TaskData task, Action onFinished)
    {
        _onFinished = onFinished;
        _taskPanel.Init(task, false);
        StartCoroutine(CloseAfterDelay());
    }

    private IEnumerator CloseAfterDelay()
    {
        yield return new WaitForSeconds(SHOW_TIME);
        OnWindowClose();
        if (_onFinished != null)
        {
            _onFinished();
        }
    }
}
