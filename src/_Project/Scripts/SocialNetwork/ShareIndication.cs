/*
 * Shows the progress and result of a share. StartShare hides the controls and shows a spinner.
 * OnShareFinished swaps the spinner for a check mark or a cross, which Update pulses. When the
 * pulse ends, success notifies the receiver and failure brings the controls back. The two
 * animations share _addAlpha and _animationCounter, and each result call resets them.
 */
using UnityEngine;

/// <summary>
/// Показывает прогресс шары и результат
/// </summary>
public class ShareIndication : MonoBehaviour
{
	public GameObject Controlls;
	/// <summary>
    /// Группа со спинером
    /// </summary>
	public GameObject ProgressGroup;
	/// <summary>
    /// Галочка об успешном репосте
    /// </summary>
	public tk2dSprite Success;
	/// <summary>
    /// Крестик о неуспешном репосте
    /// </summary>
	public tk2dSprite Failed;

    public GUILocalizedText CancelText;

	private bool _isSuccessAnimation = false;
	private bool _isFailedAnimation = false;

	private bool _addAlpha = false;
	private int _animationCounter = 0;

	private const int REPEATS = 2;
	private const float ALPHA_SPEED = 2f;

	/// <summary>
	/// Optional; notified only when the success animation ends.
	/// </summary>
	private IShareReciever _reciever;

    public GameObject ControllsCover;


	/// <summary>
	/// Инициализация
	/// </summary>
	/// <param name="reciever">Реципиент, которы хочет отслеживать какой у нас результат</param>
	public void Init(IShareReciever reciever)
	{
		_reciever = reciever;
	}
	
	/// <summary>
    /// Начинаем репост
    /// </summary>
    public void StartShare()
	{
		Controlls.SetActive(false);
		// A result icon still on screen from an earlier share keeps the spinner hidden.
		if (!Success.gameObject.activeInHierarchy && !Failed.gameObject.activeInHierarchy)
		{
			ProgressGroup.SetActive(true);
		}

        if (CancelText != null)
	    {
	        CancelText.UpdateText(null);
	    }

        // Показываем что мы зашарились
        if (ControllsCover != null)
	    {
	        ControllsCover.SetActive(true);
	    }
	}

	/// <summary>
	/// Ствим что закончили шару
	/// </summary>
	/// <param name="result">Репост прошел успешно?</param>
	public void OnShareFinished(bool result)
	{
		// The icon starts fully opaque, and the pulse begins by fading it out.
		if (result)
		{
			Success.gameObject.SetActive(true);
			Success.color = Color.white;
			_animationCounter = 0;
			_isSuccessAnimation = true;
		}
		else
		{
			Failed.gameObject.SetActive(true);
			Failed.color = Color.white;
			_animationCounter = 0;
			_isFailedAnimation = true;
		}
		_addAlpha = false;
		ProgressGroup.SetActive(false);
	}

	private void Update()
	{
		SuccessAnimation();
		FailedAnimation();
	}

	/// <summary>
	/// Alpha drops at 2 per second until it reaches 0, then rises back to 1, which counts as one
	/// cycle. After REPEATS (2) cycles the animation stops, about 2 seconds at a steady frame rate.
	/// At 60 fps each frame changes alpha by about 0.033.
	/// </summary>
	private void SuccessAnimation()
	{
		if (_isSuccessAnimation)
		{
			if (!_addAlpha)
			{
				if (Success.color.a > 0)
				{
					Success.color -= new Color(0f, 0f, 0f, ALPHA_SPEED)*Time.deltaTime;
				}
				else
				{
					_addAlpha = true;
				}
			}
			else
			{
				if (Success.color.a < 1)
				{
					Success.color += new Color(0f, 0f, 0f, ALPHA_SPEED)*Time.deltaTime;
				}
				else
				{
					_animationCounter++;
					if (_animationCounter == REPEATS)
					{
						_isSuccessAnimation = false;
						OnSuccessAnimationFinished();
					}
					else
					{
						_addAlpha = false;
					}
				}
			}   
		}
	}

	/// <summary>
	/// Same pulse as SuccessAnimation, applied to the cross.
	/// </summary>
	private void FailedAnimation()
	{
		if (_isFailedAnimation)
		{
			if (!_addAlpha)
			{
				if (Failed.color.a > 0)
				{
					Failed.color -= new Color(0f, 0f, 0f, ALPHA_SPEED) * Time.deltaTime;
				}
				else
				{
					_addAlpha = true;
				}
			}
			else
			{
				if (Failed.color.a < 1)
				{
					Failed.color += new Color(0f, 0f, 0f, ALPHA_SPEED) * Time.deltaTime;
				}
				else
				{
					_animationCounter++;
					if (_animationCounter == REPEATS)
					{
						_isFailedAnimation = false;
						OnFailedAnimationFinished();
					}
					else
					{
						_addAlpha = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// After success the controls stay hidden; only the receiver, if one is set, is told.
	/// </summary>
	private void OnSuccessAnimationFinished()
	{
		if (_reciever != null)
		{
			_reciever.OnShareEnds();
		}
		Success.gameObject.SetActive(false);
	}

	/// <summary>
	/// After a failure the controls are shown again and their cover is removed, so they can be used
	/// again.
	/// </summary>
	private void OnFailedAnimationFinished()
	{
		Failed.gameObject.SetActive(false);
		Controlls.SetActive(true);

        if (ControllsCover != null)
	    {
	        ControllsCover.SetActive(false);
	    }
	}
}
