/*
 * Lives store window. Init takes the reason the window was opened for, decides whether lives are
 * full, free to ask for, or paid only, lays out the window for that state and sends a view event.
 * Coins can restore lives, and the ask button opens the social friend window; a successful request
 * for the exact data this window created adds one life. Each action sends analytics whose labels
 * follow the opening reason. PrepareTest fixes the state so that Init skips calculating it.
 */
using System.Text;
using UnityEngine;

public class BuyLivesWindow : WindowWithClose, ITestWindow
{
	[SerializeField] private tk2dUIItem _restoreButton;
	[SerializeField] private tk2dUIItem _askButton;
	[SerializeField] private tk2dSlicedSprite _background;
	[SerializeField] private GameObject[] _layoutObjects;
	[SerializeField] private BuyLivesLayoutVariant[] _variants;
	[SerializeField] private UIStateController _stateController;

	private BuyLivesWindowState _state;
	private BuyLivesReason _reason;
	private SocialWorker _socialWorker;
	private FriendWindowData _friendWindowData;


	private bool _test = false;

	public void Init(BuyLivesReason reason)
	{
		_reason = reason;
		if (!_test)
		{
			_state = CalculateState();
		}
		ApplyLayout();
		SendViewAnalytics(reason);
	}

	public void ApplyLayout()
	{
		// The state's integer value indexes _variants, and each variant's State array needs an
		// entry for every layout object. Example: a BackgroundLength of 400 keeps the current
		// width, sets the height to 400 and moves the background to (0, 200, -1), up by half its
		// length.
		int state = (int)_state;
		float width = _background.dimensions.x;
		_background.dimensions = new Vector2(width, _variants[state].BackgroundLength);
		_background.transform.localPosition =
			new Vector3(0, _variants[state].BackgroundLength / 2, -1);
		int count = _layoutObjects.Length;
		for (int i = 0; i < count; i++)
		{
			_layoutObjects[i].gameObject.SetActive(_variants[state].State[i]);
		}

		// Every state except Full leaves the controlled elements Active.
		if (_state == BuyLivesWindowState.Full)
		{
			_stateController.State = UIElementState.Inactive;
		}
		else
		{
			_stateController.State = UIElementState.Active;
		}
	}

	private BuyLivesWindowState CalculateState()
	{
		// Exactly 5 lives counts as full; any other count goes on to the free-or-paid check.
		int count = LivesController.Instance.GetLivesCount();
		if (count == 5)
		{
			return BuyLivesWindowState.Full;
		}

		bool state = FreeLivesController.Instance.IsFreeLivesAvailable;
		// In the game scene, free lives are offered only if none were already used during this
		// game.
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "game")
		{
			state &= !FreeLivesController.Instance.IsFreeLivesUsedInThisGame;
		}
		return (state) ? BuyLivesWindowState.Free : BuyLivesWindowState.Paid;
	}

	protected override void OnEnable()
	{
		// The social worker is looked up before subscribing, because this method adds a handler to
		// its event.
		FindSocialWorker();
		base.OnEnable();

		_restoreButton.OnClickUIItem += OnRestoreButtonPressed;
		_askButton.OnClickUIItem += OnAskButtonPressed;

		_socialWorker.FriendWindowFinished += OnFriendWindowFinished;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		_restoreButton.OnClickUIItem -= OnRestoreButtonPressed;
		_askButton.OnClickUIItem -= OnAskButtonPressed;

		_socialWorker.FriendWindowFinished -= OnFriendWindowFinished;
	}

	private void OnFriendWindowFinished(FriendWindowData data, bool success)
	{
		// Only a successful result for the FriendWindowData this window created counts, so other
		// friend windows finishing do not grant lives.
		if (_friendWindowData != null && _friendWindowData == data && success)
		{
			FreeLivesController.Instance.LiveRequested();
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "game")
			{
				// Marking the use in the game scene rules out Free in later CalculateState calls
				// during that game.
				FreeLivesController.Instance.IsFreeLivesUsedInThisGame = true;
			}
			LivesController.Instance.IncreaseLives(1);
			CloseWithEvent();
			SendFriendRestore(data);
		}
	}

	private void OnUnlimitedButtonPressed(tk2dUIItem obj)
	{
		OnWindowClose();
		SendUnlimitedAnalytics();
		AppController.GetInstance().PaymentController.PurchaseItem(PurchaseType.Unlimited);
	}

	private void OnRestoreButtonPressed(tk2dUIItem obj)
	{
		// Nothing happens with full lives. Otherwise, 300 coins restore lives, and a shortfall
		// sets the transaction reason to Lives and opens the bank with reason Attempts.
		if (_state != BuyLivesWindowState.Full)
		{
			if (UserDataHolder.GetCoins() >= 300)
			{
				SendRestoreLivesAnalytics(5);
				UserDataHolder.RestoreLives();
				CloseWithEvent();
			}
			else
			{
				AnalyticsSender.Reason = TransactionReason.Lives;

				BankWindow bw = _windowsController.ShowWindow(WindowType.Bank) as BankWindow;
				bw.SetReason(BankWindowReason.Attempts);
			}
		}
	}

	private void OnAskButtonPressed(tk2dUIItem obj)
	{

		AuthWindowAnalyticsController.SetAuthWindowSource(AuthWindowSource.RequestLives);

		SelectFriendData selectData = new SelectFriendData(
			SelectFriend.WindowMode.Lives,
			SelectFriendSource.Unknown,
			null);
		// The dummy data is kept so that OnFriendWindowFinished can recognise this request's
		// result.
		_friendWindowData = FriendWindowData.GetDummy(selectData);
		_socialWorker.ShowFriendWindow(_friendWindowData, null);
	}

	private void FindSocialWorker()
	{
		if (_socialWorker == null)
		{
			_socialWorker = AppController.GetInstance().SocialWorker;
		}
	}

	public void PrepareTest(params object[] data)
	{
		_test = true;
		// data[0] must hold a BuyLivesWindowState; with _test set, Init keeps this state instead
		// of calculating one.
		_state = (BuyLivesWindowState)data[0];
	}

	private int GetTimeToRestoreNextAttempt()
	{
		// While fewer than 5 lives remain, returns 1800 minus the lives timer, rounded; otherwise
		// returns 0. Example: a timer of 600.4 gives 1199.6, which rounds to 1200.
		if (LivesController.Instance.GetLivesCount() < 5)
		{
			float timer = LivesController.Instance.GetTimer();
			int time = Mathf.RoundToInt(1800 - timer);
			return time;
		}

		return 0;
	}

	private void SendViewAnalytics(BuyLivesReason reason)
	{
		switch (reason)
		{
			case BuyLivesReason.Store:
				SendOpenStoreClickPlusData();
				break;
			case BuyLivesReason.Retry:
				SendBlockReplayData();
				break;
			case BuyLivesReason.Map:
				SendBlockMapData();
				break;
		}
	}

	private void SendFriendRestore(FriendWindowData data)
	{
		AnalyticsEvent ae = new AnalyticsEvent();
		AnalyticsSender sender = AppController.GetAnalyticsSender();
		// Wall posts send event 5.7; notification requests send 5.5, with the request count and
		// the number of app friends.
		if (data.IsPostWall)
		{
			ae.event_id = "5.7";
			ae.event_category = "wall post";
		}
		else
		{
			ae.event_id = "5.5";
			ae.event_category = "notification";
			ae.value3 = data.Count;
			ae.value5 = _socialWorker.GetAppFriendsCount();
		}

		ae.event_name = "restore attempt";
		ae.value4 = _socialWorker.GetTotalFriendsCount();
		var builder = new StringBuilder();
		builder.Append("ask friend - ");
		builder.Append(GetEventLabelWithReason());
		ae.event_label = builder.ToString();
		// The current viral id is sent, then advanced for the next viral event.
		ae.event_count = sender.GetViralId();
		sender.IncreaseViralId();

		float timer = LivesController.Instance.GetTimer();
		// Unlike GetTimeToRestoreNextAttempt, this truncates and is not zeroed at full lives, so a
		// timer of 600.4 gives 1199.
		float time = 1800 - timer;
		ae.value2 = (int)time;
		ae.screen = "attempt store";
		sender.SendEvent(ae);
	}

	private void SendRestoreLivesAnalytics(int livesRestored)
	{
		AppController controller = AppController.GetInstance();
		// Bonus-type levels send no restore event.
		if (controller.currentLevelVersion == LevelType.Bonus)
		{
			return;
		}
		AnalyticsEvent data = new AnalyticsEvent();
		data.event_name = "restore attempt";
		data.event_category = "purchase";
		data.screen = "attempt store";
		data.event_value = livesRestored;
		data.event_id = "5.4";
		switch (_reason)
		{
			case BuyLivesReason.Store:
				data.event_label = "buy attempts - open store click";
				AnalyticsSender.Reason = TransactionReason.Lives;
				break;
			case BuyLivesReason.Retry:
				data.event_label = "buy attempts - block retry level";
				AnalyticsSender.Reason = TransactionReason.Lives;
				break;
			case BuyLivesReason.Map:
				data.event_label = "buy attempts - block start from map";
				AnalyticsSender.Reason = TransactionReason.Lives;
				break;
		}
		Debug.Log(AnalyticsSender.Reason);
		float timer = LivesController.Instance.GetTimer();
		float time = 1800 - timer;
		data.value2 = (int)time;

		data.event_count = controller.AnalyticsSender.GetInnerTransactionId();
		controller.AnalyticsSender.IncreaseInnerTransactionId();
		// The coin amount matches the 300-coin check in OnRestoreButtonPressed.
		data.coin_operations = 300;
		controller.AnalyticsSender.SendEvent(data);
	}

	private void SendUnlimitedAnalytics()
	{
		AppController controller = AppController.GetInstance();

		AnalyticsEvent data = new AnalyticsEvent();
		data.event_name = "click buy";
		data.event_category = "transaction";
		data.screen = "attempt store";
		data.event_id = "6.7";
		switch (_reason)
		{
			case BuyLivesReason.Map:
				data.event_label = "get attempts unlim - block start from map";
				AnalyticsSender.Reason = TransactionReason.UnlimitedMap;
				break;
			case BuyLivesReason.Retry:
				data.event_label = "get attempts unlim - block retry level";
				AnalyticsSender.Reason = TransactionReason.UnlimitedRetry;
				break;
			case BuyLivesReason.Store:
				data.event_label = "get attempts unlim - open store click";
				AnalyticsSender.Reason = TransactionReason.UnlimitedStore;
				break;
		}

		// The default price is multiplied by 100 and truncated, so 3.5 becomes 350.
		data.event_value = (int)(controller.PaymentController.GetDefaultPrice(PurchaseType.Unlimited) * 100f);
		float timer = LivesController.Instance.GetTimer();
		float time = 1800 - timer;
		data.value2 = (int)time;
		data.value3 = 3;

		controller.AnalyticsSender.SendEvent(data);
	}

	private void SendBlockReplayData()
	{
		AnalyticsSender sender = AppController.GetAnalyticsSender();
		AnalyticsEvent data = new AnalyticsEvent();
		data.event_name = "view attempt store";
		data.event_category = "screen view";
		data.event_label = "block retry level";
		data.event_id = "5.2";
		data.screen = "attempt store";
		data.value2 = GetTimeToRestoreNextAttempt();
		sender.SendEvent(data);
	}

	private void SendBlockMapData()
	{
		AnalyticsSender sender = AppController.GetAnalyticsSender();
		AnalyticsEvent data = new AnalyticsEvent();
		data.event_name = "view attempt store";
		data.event_category = "screen view";
		data.event_label = "block start from map";
		data.event_id = "5.3";
		data.value2 = GetTimeToRestoreNextAttempt();
		data.screen = "attempt store";
		sender.SendEvent(data);
	}

	private void SendOpenStoreClickPlusData()
	{
		AnalyticsSender sender = AppController.GetAnalyticsSender();
		AnalyticsEvent data = new AnalyticsEvent();
		data.event_name = "view attempt store";
		data.event_category = "screen view";
		data.event_label = "open store click";
		data.event_id = "5.1";
		data.value2 = GetTimeToRestoreNextAttempt();
		data.screen = "attempt store";
		sender.SendEvent(data);
	}

	private string GetEventLabelWithReason()
	{
		switch (_reason)
		{
			case BuyLivesReason.Store:
				return "open store click";
			case BuyLivesReason.Map:
				return "block start from map";
			case BuyLivesReason.Retry:
				return "block retry level";
		}
		// Reasons other than the three listed give an empty label, so SendFriendRestore's label is
		// just its prefix.
		return string.Empty;
	}
}

/// <summary>
/// One layout per window state: State holds an active flag for each entry of BuyLivesWindow's
/// _layoutObjects, in the same order, and BackgroundLength sets the background's height.
/// </summary>
[System.Serializable]
public class BuyLivesLayoutVariant
{
	public bool[] State;
	public float BackgroundLength;
}
