/*
 * Flies a star toward a target point, steering in from a random sideways start and spinning along
 * a curve. It tells its emitter when it arrives and then destroys itself.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class EmmitedStar : MonoBehaviour
{
	private const float LERP_FACTOR = 0.6f;
	private Vector3 _target;
	private TaskStarEmmiter _controller;
	private Transform _transform;
	private Vector3 _targetDirection;
	private Vector3 _resultDirection;
	private Vector3 _randomDirection;

	public Transform StarTransform;

	public AnimationCurve RotationSpeedCurve;
	public float RotationAmp;
	private float _rotationSpeed;
	private float _rotationTime;

    public void Init(Vector3 target, TaskStarEmmiter emmitter)
    {
        _target = target;
        _controller = emmitter;
        _transform = transform;
		// The starting heading is a random x between 0.2 and 1, so the star first drifts sideways
		// before turning.
		_randomDirection = new Vector3(Random.Range(0.2f, 1), 0, 0);
        _resultDirection = _randomDirection;
    }

	void Update ()
	{
		var distance = (transform.position - _target).magnitude;
		// Flight ends once the star is within one unit of the target or no longer above it; either
		// way the emitter is told and the star is removed.
		if (distance > 1 &&
		    _transform.position.y > _target.y)
		{
			_targetDirection = Vector3.ClampMagnitude(_target - _transform.position, 1f);
			// Heading turns toward the target by a fraction of deltaTime each frame. Speed is 750
			// units per second times the heading's length, so at most 750.
			_resultDirection = Vector3.Lerp(_resultDirection, _targetDirection, Time.deltaTime);
            _transform.Translate(_resultDirection * Time.deltaTime * 750f);
			_rotationSpeed = RotationSpeedCurve.Evaluate(_rotationTime) * RotationAmp;
			StarTransform.Rotate(Vector3.forward, Time.deltaTime * _rotationSpeed);
			// Time stops advancing once it passes 1, so the curve is sampled over roughly 0 to 1.
			if (_rotationTime < 1)
			{
				_rotationTime += Time.deltaTime;
			}
		}
		else
		{
			_controller.ReportStarFinished();
			Destroy(gameObject);
		}
	}
}
