/*
 * Decides when the "ValentinesDay2017" offer window opens and opens it. The static state is loaded
 * in the static constructor on first use. A level load opens the window on every other eligible
 * call. A daily-bonus trigger opens it once a full day has passed since the saved last opening,
 * and persists the new time to PlayerPrefs. Any other reason opens it whenever the offer can be
 * shown.
 */
using System;
using System.Globalization;
using UnityEngine;

public static class ValentinesDay2017Check
{
	/// <summary>
	/// PlayerPrefs key for the last daily-bonus opening time.
	/// </summary>
	private const string LAST_DAILY_OPEN_DATE = "valentine_2017_last_daily_open";
	
	/// <summary>
	/// Starts true, so the first eligible level load shows the window, the second does not, the
	/// third does, and so on. It resets each time the app starts.
	/// </summary>
	private static bool isOddLevelLoad;
	private static DateTime lastDailyOpen;

	static ValentinesDay2017Check()
	{
		isOddLevelLoad = true;
	    if (PlayerPrefs.HasKey(LAST_DAILY_OPEN_DATE))
	    {
			string dateString = PlayerPrefs.GetString(LAST_DAILY_OPEN_DATE);
	        // The same format and culture are used when saving in `UpdateLastDailyDate`, so the
	        // stored string round-trips. A string in any other format throws.
	        lastDailyOpen = DateTime.ParseExact(dateString, "yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
	    }
	    else
	    {
	        // With no saved value, the time is set to the minimum, so the first daily-bonus
	        // trigger always passes the one-day check.
	        lastDailyOpen = new DateTime(0);
	    }
	}

	public static void TryOpenOfferWindow(ValentinesDay2017OfferShowReason reason)
	{
		if (IsCanShow())
		{
			if (reason == ValentinesDay2017OfferShowReason.LevelLoad)
			{
				if (isOddLevelLoad)
				{
					ShowOfferWindow();
				}
				// Toggled only while the offer can be shown, so ineligible level loads do not
				// affect the alternation.
				isOddLevelLoad = !isOddLevelLoad;
			}
			else if (reason == ValentinesDay2017OfferShowReason.DailyBonus)
			{
				// `Days` counts whole 24-hour periods. For example, last opened at 10:00 and now
				// 09:00 the next day is 23 hours, which gives 0, so the window does not show.
				if ((DateTime.Now - lastDailyOpen).Days > 0)
				{
					ShowOfferWindow();
					UpdateLastDailyDate(DateTime.Now);
				}
			}
			else
			{
				ShowOfferWindow();
			}	
		}
	}

	private static void UpdateLastDailyDate(DateTime newDateTime)
	{
	    lastDailyOpen = newDateTime;
	    PlayerPrefs.SetString(LAST_DAILY_OPEN_DATE, lastDailyOpen.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture));
	}
	
	/// <summary>
	/// All three conditions must hold: the level check passes, and both the offer and its
	/// complete-offer data are available at the current local time.
	/// </summary>
	public static bool IsCanShow()
	{
		var offer = OfferUserDataHolder.GetOfferData("ValentinesDay2017");
		var completeOffer = OfferUserDataHolder.GetCompleteOfferData("ValentinesDay2017");

		var isCanShow = UserDataHolder.IsLevelPassed(0, 
							9, LevelType.Normal)
		               && offer.IsOfferAvaliable(DateTime.Now)
		               && completeOffer.IsOfferAvaliable(DateTime.Now);
		return isCanShow;
	}
	
	private static void ShowOfferWindow()
	{
		ValentinesDay2017OfferWindow window = 
			AppController.GetInstance().WindowsController.ShowWindow<ValentinesDay2017OfferWindow>(WindowType.ValentinesDay2017);
		BaseOfferWindowInitData data = new BaseOfferWindowInitData();
		data.OfferId = "ValentinesDay2017";
		data.OfferData = OfferUserDataHolder.GetOfferData(data.OfferId);
		window.Init(data, null);
	}
}
