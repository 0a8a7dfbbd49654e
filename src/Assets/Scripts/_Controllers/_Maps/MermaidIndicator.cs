/*
 * Moves the mermaid marker to a local position over a fixed time, then runs a callback.
 * GetMovingState reports whether a move is in progress.
 */
using System;
using System.Collections;
using UnityEngine;

public class MermaidIndicator : MonoBehaviour
{
    [SerializeField]
    private float _moveTime = 1.5f;

    private bool _isMoving;

    // Swims to target (a local position) over the move time, then calls callback.
    public void StartMove(Vector3 target, Action callback)
    {
        // Cancels any move in progress, so that move's callback never runs. The new move starts
        // from wherever the marker stopped.
        StopAllCoroutines();
        StartCoroutine(Move(target, callback));
    }

    public bool GetMovingState()
    {
        return _isMoving;
    }

    private IEnumerator Move(Vector3 target, Action callback)
    {
        _isMoving = true;
        Vector3 start = transform.localPosition;
        float elapsed = 0f;
        while (elapsed < _moveTime)
        {
            elapsed += Time.deltaTime;
            // t is clamped to at most 1. For example, with a move time of 1.5 s and 0.75 s
            // elapsed, the marker is halfway.
            transform.localPosition = Vector3.Lerp(start, target, Mathf.Clamp01(elapsed / _moveTime));
            yield return null;
        }
        // Snaps exactly to the target, so the end point does not depend on the last frame's step.
        transform.localPosition = target;
        _isMoving = false;
        if (callback != null)
        {
            callback();
        }
    }
}
