using UnityEngine;

/// <summary>
/// A paid offer window with a countdown text, redrawn about once a second from `Update` using the
/// offer's remaining time.
/// </summary>
public class TimerOfferWindow : PaymentOfferWindow
{
	[SerializeField] 
	private TextMeshController _timerText;
	
	/// <summary>
	/// Seconds accumulated since the last redraw.
	/// </summary>
	private float _timer;
	
	public override void Init(BaseOfferWindowInitData data, System.Action callback)
	{
		base.Init(data, callback);
		// Draws the countdown immediately, so the text is correct before the first one-second
		// tick.
		RefreshTimer();
	}
	
	void RefreshTimer()
	{
		string template = LangManager.GetText(LangElement.Whale2016OfferWindowMessage);
		string formattedTimer = TimerHelper.FormatTimerHours(OfferUserDataHolder.GetAutoDisableTimerToEnd(_data.OfferId));
		string text = string.Format(template, formattedTimer);
        _timerText.Text = text;
        _timerText.Commit();
	}

	private void Update()
	{
		// The frame that resets the counter adds no time of its own, so each refresh comes a
		// little more than one second after the previous one.
		if (_timer < 1f)
		{
			_timer += Time.deltaTime;
		}
		else
		{
			_timer = 0f;
			RefreshTimer();
		}
	}
}
