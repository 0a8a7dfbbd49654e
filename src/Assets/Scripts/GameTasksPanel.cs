/*
 * Shows a task panel for two seconds after Init, then closes the window and calls the optional
 * callback.
 */
using System;
using System.Collections;
using UnityEngine;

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
        // If Init is called again before the delay ends, a second timer starts, and both timers
        // close the window and call the latest callback.
        OnWindowClose();
        if (_onFinished != null)
        {
            _onFinished();
        }
    }
}
