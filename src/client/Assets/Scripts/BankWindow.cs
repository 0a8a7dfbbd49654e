/*
 * Coin store window. It shows a set of package buttons plus an optional special-offer button,
 * positions and scales the layout by whether that offer shows, and reports store views and
 * purchase clicks to analytics. The caller opens the window and then calls SetReason, which sends
 * the view event. A package click starts a purchase through the payment controller when a network
 * connection exists. While enabled, the window listens to its buttons and to OpenIAB inventory
 * results, and each successful inventory query re-runs RefreshWindow.
 */
using OnePF;
using UnityEngine;

public class BankWindow : WindowWithClose
{
	public tk2dUIItem CloseButton;

	[SerializeField]
	private BasePackageButton[] buttons;
	[SerializeField]
	private BasePackageButton specialOfferButton;

	private BankWindowReason _reason;

	[SerializeField] private Transform _backgroundTransform;
	[SerializeField] private float[] _offsets;
	[SerializeField] private float[] _windowSize;

	private void Start()
	{
		// Window size index 0 is used with the special offer and index 1 without it; the
		// special_season scene keeps its authored scale.
		bool isSpecialOfferActive = RefreshWindow();

		if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "special_season")
		{
			float scale = WindowsScaler.GetScale(_windowSize[isSpecialOfferActive ? 0 : 1]);
			if (scale != 1f)
			{
				transform.localScale = Vector3.one * scale;
			}
		}
	}

	private bool RefreshWindow()
	{
		// Offers are checked in priority order: first action, then second action, then VIP. The
		// first active one sets the special button's type, which must be in place before Init
		// runs.
		bool specialOfferActive = true;

		if(UserDataHolder.GetFirstAction())
		{
			specialOfferButton.Type = PurchaseType.Action3;

		}
		else if(UserDataHolder.GetSecondAction())
		{
			specialOfferButton.Type = PurchaseType.Action4;
		}
		else if(UserDataHolder.GetVipAction())
		{
			specialOfferButton.Type = PurchaseType.ActionVip2;
		}
		else
		{
			specialOfferActive = false;
		}

		specialOfferButton.gameObject.SetActive(specialOfferActive);

		ApplyOffset(specialOfferActive);

		if(specialOfferActive)
		{
			specialOfferButton.Init();
		}


		foreach (BasePackageButton button in buttons)
		{
			button.Init();
		}

		return specialOfferActive;
	}

	private void ApplyOffset(bool isEnabled)
	{
		// The background's y comes from _offsets[0] when the offer shows and from _offsets[1] when
		// it does not; x and z are kept as they were.
		_backgroundTransform.localPosition = new Vector3()
		{
			x = _backgroundTransform.localPosition.x,
			y = isEnabled ? _offsets[0] : _offsets[1],
			z = _backgroundTransform.localPosition.z
		};
	}

	/// <summary>
	/// Stores the reason for the close handler, then sends event 6.1 for a plain store opening, or
	/// 6.2 labelled with why coins are needed.
	/// </summary>
	public void SetReason(BankWindowReason reason)
	{
		_reason = reason;

		if (reason == BankWindowReason.OpenStore)
		{
			SendOpenStoreData();
		}
		else
		{
			SendNeedForSomethingData(reason);
		}
	}

	private void SendOpenStoreData()
	{
		AnalyticsSender sender = AppController.GetAnalyticsSender();
		AnalyticsEvent data = new AnalyticsEvent();
		data.event_name = "view coin store";
		data.event_category = "screen view";
		data.event_label = "open store click";
		data.event_id = "6.1";

		int movesOrTime = 0;
		int terms = 0;

		GetUsedMovesOrTime(out movesOrTime,out terms);

		data.value2 = movesOrTime;
		data.value4 = terms;

		data.screen = "coin store";

		sender.SendEvent(data);
	}

	private void SendNeedForSomethingData(BankWindowReason reason)
	{
		AnalyticsSender sender = AppController.GetAnalyticsSender();
		AnalyticsEvent data = new AnalyticsEvent();
		data.event_name = "view coin store";
		data.event_id = "6.2";
		data.event_category = "screen view";

		int movesOrTime = 0;
		int terms = 0;

		GetUsedMovesOrTime(out movesOrTime,out terms);
		data.value2 = movesOrTime;
		data.value4 = terms;

		// A reason not listed here sends the event without setting a label.
		switch (reason)
		{
			case BankWindowReason.Items:
				data.event_label = "need coins for items";
				break;
			case BankWindowReason.Attempts:
				data.event_label = "need coins for attempts";
				break;
			case BankWindowReason.Moves:
				data.event_label = "need coins for moves";
				break;
			case BankWindowReason.Season:
				data.event_label = "need coins for season unlock";
				break;
		}

		data.screen = "coin store";

		sender.SendEvent(data);
	}

	/// <summary>
	/// Reports progress on the current task when a TaskController is in the scene: used steps
	/// against the move limit if the task limits moves, otherwise used time against the time limit.
	/// Example: a 30-move limit with 12 used gives 12 and 30. With no TaskController, both values
	/// stay 0.
	/// </summary>
	private void GetUsedMovesOrTime(out int movesOrTime,out int terms)
	{
		TaskController tc = (TaskController) FindObjectOfType(typeof(TaskController));
		movesOrTime = 0;
		terms = 0;

		if(tc != null)
		{
			if(tc.GetCurrentTask().Terms.Moves > 0)
			{
				movesOrTime = tc.UsedSteps;
				terms = tc.GetCurrentTask().Terms.Moves;
			}
			else
			{
				movesOrTime = tc.UsedTime;
				terms = tc.GetCurrentTask().Terms.Time;
			}
		}
	}

	private void OnEnable()
	{
		// Payment setup is attempted on every enable, ahead of any package click.
		AppController.GetInstance().PaymentController.TryInit();

		CloseButton.OnClickUIItem += OnCloseButtonPressed;

		foreach (BasePackageButton p in buttons)
		{
			p.OnPackageButtonPressed += OnPackageClick;
		}

		specialOfferButton.OnPackageButtonPressed += OnPackageClick;
		OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceded;
	}

	private void OnDisable()
	{
		CloseButton.OnClickUIItem -= OnCloseButtonPressed;

		foreach (BasePackageButton p in buttons)
		{
			p.OnPackageButtonPressed -= OnPackageClick;
		}

		specialOfferButton.OnPackageButtonPressed -= OnPackageClick;
		OpenIABEventManager.queryInventorySucceededEvent -= OnQueryInventorySucceded;
	}

	private void OnQueryInventorySucceded(Inventory inventory)
	{
		// Every button is re-initialized once inventory data arrives; the scale applied in Start
		// is not recomputed here.
		RefreshWindow();
	}

	private void OnCloseButtonPressed(tk2dUIItem obj)
	{
		// Closing a store that was opened for moves or items sets the matching cancel flag on the
		// offer conditions; other reasons only close the window.
		if (_reason == BankWindowReason.Moves)
		{
			OffersShowController.Instance.Conditions.IsUserCancelledBankForMoves = true;
		}
		else if (_reason == BankWindowReason.Items)
		{
			OffersShowController.Instance.Conditions.IsUserCancelledBankForBonus = true;
		}

		CloseWithEvent();
	}

	private void OnPackageClick(PurchaseType type)
	{
        if (IsInternet())
        {
          SendStartTransactionAnalytics(type);
          AppController.GetInstance().PaymentController.PurchaseItem(type);  
        }
        else
        {
          ShowNoInternetMessage();
        }

		// The window closes whether the purchase started or the no-internet message was shown.
		OnWindowClose();
	}

	private void ShowNoInternetMessage()
	{
		InfoWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
		window.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
	}

	private bool IsInternet()
	{
		return (Application.internetReachability != NetworkReachability.NotReachable);
	}

	private void SendStartTransactionAnalytics(PurchaseType type)
	{
		AppController controller = AppController.GetInstance();
		string eventLabel = string.Empty;
		// The label follows the static AnalyticsSender.Reason, which callers set before opening
		// the bank (for example, Hoop for items or Lives for attempts); unlisted reasons leave the
		// label empty.
		switch (AnalyticsSender.Reason)
		{
			case TransactionReason.Hoop:
			case TransactionReason.Dolphin:
			case TransactionReason.Tornado:
				eventLabel = "get coins for item";
				break;
			case TransactionReason.Lives:
				eventLabel = "get coins for attempts";
				break;
			case TransactionReason.Moves:
				eventLabel = "get coins for moves";
				break;
			case TransactionReason.Season:
				eventLabel = "get coins for season unlock";
				break;
			case TransactionReason.Simple:
				eventLabel = "get coins";
				break;
			case TransactionReason.Action:
				eventLabel = "get coins by offer";
				break;
			case TransactionReason.OfferItems:
				eventLabel = "get coins for items offer";
				break;
			case TransactionReason.MakeWord:
				eventLabel = "get coins for word";
				break;
		}

		AnalyticsEvent data = AnalyticsEvent.GetClickBuy(eventLabel, type, "coin store", AnalyticsSender.Reason);
		// The click event's screen is kept as the previous screen for the transaction that
		// follows.
		AnalyticsSender.TransactionPrevScreen = data.screen;

		controller.AnalyticsSender.ApplyTaskValues(data);
		controller.AnalyticsSender.SendEvent(data);
	}
}
