/*
 * Shakes a group of transforms for about a second, then restores them and runs a callback.
 * ShowEffect reparents each object under ShakePoint and saves its parent and local position.
 * Update jitters ShakePoint while the timer runs; when the timer ends, it puts every object back
 * and invokes the callback.
 */
using UnityEngine;
using System;

public class ExplodeShaker : MonoBehaviour
{
    private const float SHAKE_TIME = 1f;

    public Transform ShakePoint;
    public Transform[] ObjectsToShake;

    private Transform[] _parents;
    private Vector3[] _defaultPos;
    private Vector3 _defaultLocalPosition;
    private bool _isShake;
    private float _timer;
    private Action _callback;

    private void PrepareTransforms()
    {
        _parents = new Transform[ObjectsToShake.Length];
        _defaultPos = new Vector3[ObjectsToShake.Length];
        for (int j = 0; j < ObjectsToShake.Length; j++)
        {
            _parents[j] = ObjectsToShake[j].parent;
            _defaultPos[j] = ObjectsToShake[j].transform.localPosition;
            ObjectsToShake[j].parent = ShakePoint;
        }
        _defaultLocalPosition = ShakePoint.localPosition;
    }

    private void ReleaseTransforms()
    {
        for (int j = 0; j < ObjectsToShake.Length; j++)
        {
            ObjectsToShake[j].parent = _parents[j];
            ObjectsToShake[j].localPosition = _defaultPos[j];
        }
        ShakePoint.localPosition = _defaultLocalPosition;
    }

    void Update()
    {
        if (_isShake)
        {
            Vector3 shakeTarget = _defaultLocalPosition + new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50));
            // Each frame starts from the saved position and moves at most deltaTime*500 toward a
            // random integer offset between -50 and 49 per axis. At 60 fps that is about 8.3
            // units, so the point jitters around its rest spot without drifting.
            ShakePoint.transform.localPosition = Vector3.MoveTowards(_defaultLocalPosition, shakeTarget, Time.deltaTime * 500f);
            if (_timer < SHAKE_TIME)
            {
                _timer += Time.deltaTime;
            }
            else
            {
                _isShake = false;
                _timer = 0;
                ReleaseTransforms();
                _callback.Invoke();
            }
        }
    }

    public void ShowEffect(Action callback)
    {
        // A second call during a shake only replaces the callback. Preparing again would record
        // ShakePoint as each object's parent.
        if (!_isShake)
        {
            PrepareTransforms();
        }
        _isShake = true;
        _callback = callback;
    }
}
