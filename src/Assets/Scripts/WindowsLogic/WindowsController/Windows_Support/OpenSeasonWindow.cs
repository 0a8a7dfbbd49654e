/*
 * Asks the player to unlock a season. Season 1 is offered for free, and other seasons cost 750
 * coins. `Init` sets the text, toggles the free and coin groups, resizes the background and panel
 * for the case, and reports the view. The action button either unlocks the season and closes the
 * window, or opens the Bank window when coins are short. Callers read `IsBankWasOpened` and
 * `GetPurchasedState` to learn what happened.
 */
using UnityEngine;


public class OpenSeasonWindow : WindowWithClose
{
	public tk2dUIItem ActionButton;
	public TextWithSpriteFormatterCentered ActionText;
	public tk2dSlicedSprite Background;
	public Transform PanelTransform;

	public GameObject FreeGroup;

	public GameObject ButtonCoin;

	public TextMeshController MapLabelTextMesh;

	/// <summary>
	/// Indexed by `heightIndex` from `Init`: index 0 for a paid season and index 1 for the free
	/// one. It needs at least two entries, and so does `PanelPosition`.
	/// </summary>
	public float[] BackgroudLength;

	public float[] PanelPosition;

	private int _season;
	private bool _purchased;

	/// <summary>
	/// Reset in `Init`. It becomes true when a Bank window opened from this window is destroyed.
	/// </summary>
	public bool IsBankWasOpened { get; private set; }

	public void Init(int seasonToOpen)
	{
		IsBankWasOpened = false;
		_season = seasonToOpen;

		string actionString = string.Empty;

		int heightIndex = 0;

		// Only season 1 is free. Every other number takes the 750-coin path.
		bool isFreeSeason = _season == 1;

		if (isFreeSeason)
		{
			actionString = LangManager.GetText(LangElement.Free);
            
			MapLabelTextMesh.SetText(LangManager.GetText(LangElement.OpenSeasonWindowFirstMap));
			
			heightIndex = 1;
		}
		else
		{
			actionString = 750.ToString();
            
			MapLabelTextMesh.SetText(LangManager.GetText(LangElement.OpenSeasonWindow2Header));
			
			heightIndex = 0;
		}

		MapLabelTextMesh.ChangeFont(LangManager.GetCurrentFont());
		FreeGroup.SetActive(isFreeSeason);
		ButtonCoin.SetActive(!isFreeSeason);
		ActionText.SetText(actionString);

		// Only the height and the panel's y position change; the width and the other coordinates
		// are kept.
		Background.dimensions = new Vector2(Background.dimensions.x, BackgroudLength[heightIndex]);
		PanelTransform.localPosition = new Vector3(PanelTransform.localPosition.x, PanelPosition[heightIndex],
			PanelTransform.localPosition.z);

		// The view event is sent every time `Init` runs.
		SendStartData(_season);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		ActionButton.OnClickUIItem += OnActionButtonPressed;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		ActionButton.OnClickUIItem -= OnActionButtonPressed;
	}

	private void OnActionButtonPressed(tk2dUIItem obj)
	{
		if (_season == 1)
		{
			UnlockSeasonAndCloseWindow();

			SendFreeUnlockData(_season);
		}
		else if (UserDataHolder.CheckCoins(750))
		{
			UnlockSeasonAndCloseWindow();

			SendPurchaseData(_season);
		}
		else
		{
			// The transaction reason is set before the Bank window opens, so any purchase made
			// there is reported with the Season reason.
			AnalyticsSender.Reason = TransactionReason.Season;
			var bankWindow = _windowsController.ShowWindow(WindowType.Bank) as BankWindow;
			bankWindow.SetReason(BankWindowReason.Season);
			// A new handler is added on each press that opens a bank window. Any of them sets the
			// flag, and this window stays open.
			bankWindow.OnWindowDestroy += close => IsBankWasOpened = true;
		}
	}

	public bool GetPurchasedState()
	{
		return _purchased;
	}

	/// <summary>
	/// `_purchased` is set before `CloseWithEvent`, so listeners reacting to the close already see
	/// the purchased state.
	/// </summary>
	private void UnlockSeasonAndCloseWindow()
	{
		UserDataHolder.OpenSeason(_season);
		_purchased = true;
		CloseWithEvent();
	}

	private void SendPurchaseData(int season)
	{
		AppController app = AppController.GetInstance();
		
		AnalyticsEvent purchaseEvent = new AnalyticsEvent();
		purchaseEvent.event_name = "open episode";
		purchaseEvent.event_category = "purchase";
		purchaseEvent.screen = "season unlock";
		purchaseEvent.event_id = "7.9";
		// The current inner transaction id is used as the event count and then incremented, so the
		// next purchase event gets the next id.
		purchaseEvent.event_count = app.AnalyticsSender.GetInnerTransactionId();
		app.AnalyticsSender.IncreaseInnerTransactionId();
		
		purchaseEvent.value4 = season;
		purchaseEvent.value2 = 750;
		purchaseEvent.coin_operations = 750;
		app.AnalyticsSender.IncreaseViralId();
		app.AnalyticsSender.SendEvent(purchaseEvent);
	}

	/// <summary>
	/// Reports the offer view with the season number and the 750 price. The price is sent even when
	/// the season is free.
	/// </summary>
	private void SendStartData(int season)
	{
		AppController app = AppController.GetInstance();
		
		AnalyticsEvent seasonSuggestEvent = new AnalyticsEvent();
		seasonSuggestEvent.event_name = "open episode";
		seasonSuggestEvent.event_category = "screen view";
		seasonSuggestEvent.screen = "season unlock";
		seasonSuggestEvent.event_id = "7.7";
		seasonSuggestEvent.value4 = season;
		seasonSuggestEvent.value2 = 750;
		app.AnalyticsSender.IncreaseViralId();
		app.AnalyticsSender.SendEvent(seasonSuggestEvent);
	}

	/// <summary>
	/// Reported after a free unlock. Unlike the purchase event, it carries no price or transaction
	/// id.
	/// </summary>
	private void SendFreeUnlockData(int season)
	{
		AnalyticsEvent seasonRewardEvent = new AnalyticsEvent();
		seasonRewardEvent.event_id = "7.15";
        seasonRewardEvent.event_name = "open episode";
        seasonRewardEvent.event_category = "screen view";
        seasonRewardEvent.event_label = "unlock free";
        seasonRewardEvent.value4 = season;
		seasonRewardEvent.screen = "season unlock";
        AppController.GetAnalyticsSender().SendEvent(seasonRewardEvent);	
	}
}
