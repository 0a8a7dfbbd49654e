using System;
using UnityEngine;

/// <summary>
/// The tornado bonus (FieldController.UseTornado): it spins over the field while the field is mixed,
/// and ends when the mix is done and it has spun at least SPIN_TIME.
/// </summary>
public class Tornado : MonoBehaviour
{
    private const float SPIN_TIME = 1.0f;
    private const float SPIN_SPEED = 720f;

    Action _callback;
    bool _isActive;
    bool _isFieldMixed;
    float _timer;

    public void Activate(Action callback)
    {
        _callback = callback;
        _isFieldMixed = false;
        _timer = 0f;
        _isActive = true;
        gameObject.SetActive(true);
    }

    public void ReportFieldMixed()
    {
        _isFieldMixed = true;
    }

    void Update()
    {
        if (_isActive)
        {
            _timer += Time.deltaTime;
            transform.Rotate(0f, 0f, SPIN_SPEED * Time.deltaTime);
            if (_isFieldMixed && _timer >= SPIN_TIME)
            {
                _isActive = false;
                gameObject.SetActive(false);
                _callback.Invoke();
            }
        }
    }
}
