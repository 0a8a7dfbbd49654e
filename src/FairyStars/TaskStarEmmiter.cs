/*
 * Spawns a given number of stars one per interval at the start point and aims them at the target,
 * reporting each spawn to the task controller. It counts stars back as they finish, scoring each
 * one, and runs the completion callback when the last one reports.
 */
using System;
using System.Collections;
using UnityEngine;

public class TaskStarEmmiter : MonoBehaviour
{
    private const int STAR_SCORE = 1000;

    public GameObject StarPrefab;
    public Transform StartPoint;
    public Transform TargetPoint;
    public TaskController TaskController;

    private int _starsLeft;
    private Action _onFinished;

    public void StartEmmision(int count, float interval, Action onFinished)
    {
        _starsLeft = count;
        _onFinished = onFinished;
        StartCoroutine(Emmit(count, interval));
    }

    private IEnumerator Emmit(int count, float interval)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject star = Instantiate(StarPrefab);
            star.transform.position = StartPoint.position;
            star.GetComponent<EmmitedStar>().Init(TargetPoint.position, this);
            TaskController.ReportStarEmmited();
            yield return new WaitForSeconds(interval);
        }
    }

    public void ReportStarFinished()
    {
        TaskController.ReportStarDeleted(STAR_SCORE);
        _starsLeft--;
        // Fires only when the count reaches exactly zero, so a count of zero never calls back.
        if (_starsLeft == 0 && _onFinished != null)
        {
            _onFinished();
        }
    }
}
