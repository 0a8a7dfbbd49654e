using System;
using UnityEngine;

/// <summary>
/// The tornado bonus (FieldController.UseTornado): it spins over the field while the field is mixed and ends as soon as
/// the mix is done, so that nothing can be played between the mix and what the mix brings (FieldController.OnFieldMixed).
/// </summary>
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
