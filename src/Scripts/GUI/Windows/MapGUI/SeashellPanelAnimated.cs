/*
 * Animates the newest seashell. In new mode Init shows all but the last earned shell, then a
 * flying copy moves each frame from a start point to that shell's target, slowing along a speed
 * curve. On arrival the real shell appears, OnAnimationFinished fires and a one-second glow timer
 * runs. IsAnimationReady is false during the flight.
 */
using UnityEngine;

public class SeashellPanelAnimated : SeashellPanel
{
    private const float MIN_SPEED = 100f;

    [SerializeField]
    private Transform[] _startPositions;

    [SerializeField]
    private Transform[] _targets;

    [SerializeField]
    private Transform _animatedSeashell;

    [SerializeField]
    private AnimationCurve _speedCurve;

    private float _animSpeed = MIN_SPEED;

    private Transform _currentTarget;

    private Vector3 _targetPosition;

    private bool _isAnimated = false;

    private int _index = 1;

    private float _maxDistance;

    private float _glowTimer;

    private bool _glowAnimated;

    public override void Init(int seashells, bool newMode = false)
    {
        _seashells = seashells;
        if (newMode)
        {
            // With 3 seashells, shells 0 and 1 show and shell 2 is animated; 0 seashells gives
            // index -1, which shows none and skips the animation.
            int index = seashells - 1;

            RefreshSeashellsNow(index);

            if (index >= 0 && index < _targets.Length)
            {
                _index = index;

                StartAnimation();
            }
        }
        else
        {
            RefreshSeashellsNow(_seashells);
        }
    }

    private void StartAnimation()
    {
        // ConvertAnimatedPosition keeps the flying copy's own z, so only x and y follow the
        // points.
        _animatedSeashell.position = ConvertAnimatedPosition(_startPositions[_index].position);
        _currentTarget = _targets[_index];
        _targetPosition = ConvertAnimatedPosition(_currentTarget.position);

        // Copies the target shell's scale so the flying copy matches it.
        var scale = (Vector2)_seashellsGameObject[_index].GetComponent<tk2dBaseSprite>().scale;

        _animatedSeashell.GetComponent<tk2dBaseSprite>().scale = scale;

        _isAnimated = true;

        // The start distance normalizes the curve input, which runs from 1 down toward 0.
        _maxDistance = (_animatedSeashell.position - _targetPosition).magnitude;

        _animatedSeashell.gameObject.SetActive(true);
    }

    void Update()
    {
        if (_isAnimated)
        {
            var distance = (_animatedSeashell.position - _targetPosition).magnitude;

            // Stops within 0.1 units; meanwhile the rotation turns at 360 degrees per second.
            if (distance > 0.1f)
            {
                // With a zero start distance the previous speed, initially MIN_SPEED, is kept.
                if (_maxDistance > 0)
                {
                    _animSpeed = _speedCurve.Evaluate(distance / _maxDistance);
                }

                _animatedSeashell.position = Vector3.MoveTowards(_animatedSeashell.position, _targetPosition, Time.deltaTime * _animSpeed);
                _animatedSeashell.rotation = Quaternion.RotateTowards(_animatedSeashell.rotation, _currentTarget.rotation, Time.deltaTime * 360);
            }
            else
            {
                _isAnimated = false;

                _animatedSeashell.gameObject.SetActive(false);
                _seashellsGameObject[_index].gameObject.SetActive(true);

                FireOnAnimationFinishedEvent();

                _glowAnimated = true;
            }
        }

        if (_glowAnimated)
        {
            if (_glowTimer < 1)
            {
                _glowTimer += Time.deltaTime;
            }
            else
            {
                _glowAnimated = false;
            }
        }
    }

    private Vector3 ConvertAnimatedPosition(Vector3 input)
    {
        return new Vector3(input.x, input.y, _animatedSeashell.position.z);
    }

    public override bool IsAnimationReady()
    {
        return !_isAnimated;
    }
}
