/*
 * The "ValentinesDay2017" offer window. It adds a countdown to the offer's end time, redrawn every
 * second by a coroutine started in `Init`. The window closes itself when the time is up, and
 * refreshes at once when the app resumes.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class ValentinesDay2017OfferWindow : PaymentOfferWindow
{
	[SerializeField] 
	private TextMeshController _timer;
	
	private OfferData _offerData;
	
	public override void Init(BaseOfferWindowInitData data, Action callback)
	{
		base.Init(data, callback);
		
		_offerData = OfferUserDataHolder.GetOfferData(_data.OfferId);
		// Started only in `Init`. `OnDisable` stops it, and a plain re-enable does not restart it.
		StartCoroutine(TimerCoroutine());
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		StopAllCoroutines();
	}

	protected override void CloseWithEvent()
	{
		base.CloseWithEvent();
		
		// Invokes the optional callback from `Init` after the base close has run.
		if (_callback != null)
			_callback.Invoke();
	}

	private IEnumerator TimerCoroutine()
	{
		while (true)
		{
			UpdateTimer();
			yield return new WaitForSeconds(1f);
		}
	}

	void UpdateTimer()
	{
		// The remaining time is computed from the offer's end time and local now. It becomes
		// negative after the end, and that leads to the close check below.
		var timeLeft = _offerData.GetEndTime().Subtract(DateTime.Now);
		_timer.SetText(TimerHelper.FormatTimer(timeLeft));

		// The window closes through the close-button handler as soon as the remaining time reaches
		// zero or goes below it.
		if (timeLeft.TotalSeconds <= 0)
		{
			tk2dOnCloseButtonPressed(_closeButton);
		}
	}

	private void OnApplicationPause(bool isPaused)
	{
		if (!isPaused)
		{
			UpdateTimer();
		}
	}
}
