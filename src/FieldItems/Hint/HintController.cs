/*
 * Bobs the hinted items' graphics up and down on the local y axis while the jump animation runs.
 * It puts them back at the rest position when the animation stops or the item set changes.
 */
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable

public class HintController : MonoBehaviour
{
	private const float MAX_JUMP = 10; //Измерения в точках

	private List<BaseItem> _hintingItems;
	private bool _isJumpAnimationPlayed;
	private bool _isMoveDown;
	private Vector3 _defaultJumpPosition;
	private Vector3 _currentJumpPosition;


	private void Awake()
	{
		_defaultJumpPosition = Vector3.zero;
		_currentJumpPosition = Vector3.zero;
		_hintingItems = new List<BaseItem>();
	}

	public void SetNewHintingItems(IEnumerable<BaseItem> items)
	{
		// Stops first, so the old items return to rest before the list is replaced.
		StopJumpAnimation();
		_hintingItems = new List<BaseItem>(items);
	}

	public void ClearHintingItems()
	{
		StopJumpAnimation();
		_hintingItems.Clear();
	}

	public virtual void StartJumpAnimation()
	{
		_isJumpAnimationPlayed = true;
		_isMoveDown = false;
		_currentJumpPosition = _defaultJumpPosition;
		foreach (var item in _hintingItems)
		{
			item.MainGraphicsTransform.localPosition = _defaultJumpPosition;
		}
	}

	public virtual void StopJumpAnimation()
	{
		if (_isJumpAnimationPlayed)
		{
			foreach (var item in _hintingItems)
			{
				item.MainGraphicsTransform.localPosition = _defaultJumpPosition;
			}
		}
		_isJumpAnimationPlayed = false;
	}

	private void JumpAnimationUpdate()
	{
		if (_isJumpAnimationPlayed)
		{
			if (_isMoveDown) //Вниз
			{
				// Downward speed is 50 / (20/15) = 37.5 points per second and upward speed is 50 /
				// (10/15) = 75, so a 10-point rise takes about 0.13 s and the fall about 0.27 s.
				_currentJumpPosition.y -= Time.deltaTime * 50f / (20f / 15f); //Измерение в точках
				if (_currentJumpPosition.y < _defaultJumpPosition.y) //Перешли границу
				{
					_currentJumpPosition.y = _defaultJumpPosition.y;
					_isMoveDown = false;
				}
			}
			else //Вверх
			{
				_currentJumpPosition.y += Time.deltaTime * 50f / (MAX_JUMP / 15f);  //Измерение в точках
				// The position is clamped at MAX_JUMP and the direction flips; the bottom is
				// clamped the same way at the rest height.
				if (_currentJumpPosition.y > MAX_JUMP) //Перешли границу
				{
					_currentJumpPosition.y = MAX_JUMP;
					_isMoveDown = true;
				}
			}
			foreach (var item in _hintingItems)
			{
				item.MainGraphicsTransform.localPosition = _currentJumpPosition;
			}
		}
	}

	protected void Update()
	{
		JumpAnimationUpdate();
	}
}
