/*
 * Adds a countdown to the invite offer window. After the base Init, it updates the timer label
 * once a second from the offer's auto-disable time left, and it closes through the close button
 * path when that time reaches zero. Closing also runs the stored callback, and the invite text
 * depends on whether the language is Russian.
 */
using System;
using System.Collections;
using UnityEngine;

public class Autumn2016OfferWindow : InviteOfferWindow
{
	[SerializeField]
	private TextMeshController _timer;

	public override void Init(BaseOfferWindowInitData data, Action callback = null)
	{
		base.Init(data, callback);

		StartCoroutine(TimerCoroutine());
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Ends the countdown when the window is disabled; a new one starts only with the next
		// Init.
		StopAllCoroutines();
	}

	protected override void CloseWithEvent()
	{
		base.CloseWithEvent();

		if (_callback != null)
			_callback.Invoke();
	}

	protected override SelectFriendData GetSelectData()
	{
		SelectFriendData selectFriendData = base.GetSelectData();
		selectFriendData.Message = LangManager.GetText(LangManager.GetCurrentLanguage() == LangType.RU
			? LangElement.Autumn2016OfferInviteTextRus1
			: LangElement.Autumn2016OfferInviteTextEng);
		return selectFriendData;
	}

	private IEnumerator TimerCoroutine()
	{
		while (true)
		{
			UpdateTimer();

			yield return new WaitForSeconds(1f);
		}
	}

	private void UpdateTimer()
	{
		var timeLeft = OfferUserDataHolder.GetAutoDisableTimerToEnd(_data.OfferId);
		_timer.SetText(LangManager.GetText(LangElement.Autumn2016OfferWindowTimer) + " " + TimerHelper.FormatTimer(timeLeft));

		if (timeLeft.TotalSeconds <= 0)
		{
			tk2dOnCloseButtonPressed(_closeButton);
		}
	}
}
