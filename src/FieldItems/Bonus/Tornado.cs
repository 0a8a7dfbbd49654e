/*
 * Spins the tornado while it is active. The first ReportFieldMixed after Activate hides it and
 * runs the callback, and later reports are ignored until the next Activate.
 */
using System;
using UnityEngine;

public class Tornado : MonoBehaviour
{
    private const float SPIN_SPEED = 720f;

    Action _callback;
    bool _isActive;

    public void Activate(Action callback)
    {
        _callback = callback;
        _isActive = true;
        gameObject.SetActive(true);
    }

    public void ReportFieldMixed()
    {
        if (_isActive)
        {
            _isActive = false;
            gameObject.SetActive(false);
            _callback.Invoke();
        }
    }

    void Update()
    {
        if (_isActive)
        {
            transform.Rotate(0f, 0f, SPIN_SPEED * Time.deltaTime);
        }
    }
}
