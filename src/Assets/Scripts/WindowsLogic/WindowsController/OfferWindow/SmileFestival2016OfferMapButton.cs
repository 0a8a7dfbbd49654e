/*
 * A map button for the "SmileFestival2016" offer that shows itself only while the offer is running
 * and opens the offer window on click. While the button is enabled, a coroutine re-checks its
 * visibility each second. The check requires a certain level to be passed and the remaining time
 * to fall inside the offer's sale period.
 */
using System.Collections;
using UnityEngine;

public class SmileFestival2016OfferMapButton : MonoBehaviour
{
	[SerializeField]
	private tk2dUIItem _button;

	void OnEnable()
	{
		_button.OnClickUIItem += ButtonOnClick;
		// Runs every second until `OnDisable` stops it. That includes the moment `UpdateTimer`
		// itself hides the object.
		StartCoroutine(TimerCoroutine());
	}

	private IEnumerator TimerCoroutine()
	{
		while (true)
		{
			UpdateTimer();
			yield return new WaitForSeconds(1f);
		}
	}

	void OnDisable()
	{
		_button.OnClickUIItem -= ButtonOnClick;
		StopAllCoroutines();
	}

	void UpdateTimer()
	{
		var timeToEnd = OfferUserDataHolder.GetAutoDisableTimerToEnd("SmileFestival2016");
		var salePeriod =
			OfferUserDataHolder.GetOfferData("SmileFestival2016").GetAutoDisableDays();
		
		// For example, with a sale period of 3 days the limit is 259200 seconds: 2 days left
		// (172800 s) shows the button, 4 days left or 0 seconds left hides it.
		var isEnable = UserDataHolder.IsLevelPassed(0, 
							9, 
							LevelType.Normal)
		               && timeToEnd.TotalSeconds > 0
		               && timeToEnd.TotalSeconds < (float) salePeriod * 24 * 60 * 60;

		// Calls `SetActive` only when the state actually changes, so `OnEnable`/`OnDisable` and
		// the coroutine restart are not triggered every tick.
		if (gameObject.activeSelf != isEnable)
		{
			gameObject.SetActive(isEnable);
		}
	}

	private void ButtonOnClick(tk2dUIItem obj)
	{
		SmileFestival2016OfferWindow window = AppController.GetInstance().WindowsController.ShowWindow<SmileFestival2016OfferWindow>(WindowType.SmileFestival2016);
		BaseOfferWindowInitData data = new BaseOfferWindowInitData();
		data.OfferId = "SmileFestival2016";
		data.OfferData = OfferUserDataHolder.GetOfferData(data.OfferId);
		window.Init(data, null);
	}

	void OnApplicationUnpause()
	{
		UpdateTimer();
	}
	
	/// <summary>
	/// Subscribed in `Awake` and removed in `OnDestroy` rather than in `OnEnable`/`OnDisable`, so
	/// the unpause check still runs while the object is inactive. Within this class, that check is
	/// the only path that can turn the button back on.
	/// </summary>
	void Awake()
	{
		AppController.GetInstance().OnApplicationUnpaused += OnApplicationUnpause;
	}

	void OnDestroy()
	{
		AppController.GetInstance().OnApplicationUnpaused -= OnApplicationUnpause;		
	}
}
