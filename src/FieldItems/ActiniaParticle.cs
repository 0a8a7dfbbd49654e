/*
 * Moves a pooled particle from its parent's origin to a point over the target fish, easing from
 * fast to slow. On arrival it calls back with the fish and hides itself.
 */
using System;
using UnityEngine;

public class ActiniaParticle : MonoBehaviour
{
	public Transform MainTransform;

	private Fish _target;
	private Action<Fish> _callback;

	private float _speedAdd;
	private Vector3 _targetPosition;

	public void StartMove(Fish target, Action<Fish> callback)
	{
		_target = target;
		_callback = callback;
		gameObject.SetActive(true);
		MainTransform.localPosition = Vector3.zero;
		_speedAdd = 2;
		// The target point is fixed here, so later movement of the fish is not followed.
		_targetPosition = _target.MainGraphicsTransform.position + _target.GetStarLocalPosition();
	}

	private void Update()
	{
		var distance = (MainTransform.position - _targetPosition).magnitude;
		// The speed factor starts at 2 and eases toward 0.25, so the 750-units-per-second base
		// falls from about 1500 toward about 190.
		_speedAdd = Mathf.Lerp(_speedAdd, .25f, Time.deltaTime * 2);
		// MoveTowards lands exactly on the target, so distance reaches exactly zero and the else
		// branch ends the flight.
		if (distance > 0f)
		{
			MainTransform.position = Vector3.MoveTowards(MainTransform.position, _targetPosition, Time.deltaTime * 750 * _speedAdd);
		}
		else
		{
			if (_callback != null)
			{
				_callback(_target);
			}
			gameObject.SetActive(false);
			MainTransform.localPosition = Vector3.zero;
		}
	}
}
