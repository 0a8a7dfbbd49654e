/*
 * Replays the alpha curve on this object's sprite in one-second cycles: each frame the timer
 * advances and the sprite's alpha is set from the curve at that time. Once the timer reaches 1 it
 * resets to 0, so the cycle repeats, and every enable restarts it from 0.
 */
using UnityEngine;

public class AlphaChangeIndicator : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve _alphaCurve;

    private tk2dBaseSprite _mainSprite;
    private float _timer;

    private void Start() 
    {
        _mainSprite = GetComponent<tk2dBaseSprite>();
    }

    private void OnEnable()
    {
        _timer = 0;
    }

    private void Update()
    {
        if(_timer < 1)
        {
            _timer += Time.deltaTime;
            _mainSprite.color = new Color(_mainSprite.color.r, _mainSprite.color.g, _mainSprite.color.b, _alphaCurve.Evaluate(_timer));
        }
        else
        {
            _timer = 0;
        }
    }
}
