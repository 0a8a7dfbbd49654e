/// <summary>
/// Item store window. Start sends a view event with the consume id, and while the window is enabled
/// each package button is subscribed. A press looks up the package's coin price. With enough coins,
/// the package is bought, a purchase event is sent, and the window closes and fires its destroy
/// event. Without enough coins, it sets the transaction reason to Hoop and opens the bank with
/// reason Items. The purchase event is skipped on Bonus-type levels. It reads the inner transaction
/// id before incrementing it and maps each package to a label and item count, such as Package1 to
/// 12.
/// </summary>
public class BuyBonusWindow : WindowWithClose
{
	public BonusPackageButton[] Buttons;


	void Start()
	{
		SendViewStoreData();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		foreach( BonusPackageButton b in Buttons)
		{
			b.OnButtonPressed += OnPackageButtonPressed;
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		foreach( BonusPackageButton b in Buttons)
		{
			b.OnButtonPressed -= OnPackageButtonPressed;
		}
	}


	void OnPackageButtonPressed (BonusPackageButton sender)
	{
		BonusPackageData data = BonusPackageDataHolder.GetDataForPackage(sender.GetPackageType());
		bool isCouldBuy = UserDataHolder.CheckCoins(data.CoinsPrice);

		if(isCouldBuy)
		{
			UserDataHolder.BuyBonusPackage(data.Type);
			SendBonusPackageAnalytics(data.Type);
			OnWindowClose();
			FireOnWindowDestroyEvent();
		}
		else
		{
			AnalyticsSender.Reason = TransactionReason.Hoop;
			BankWindow bw = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank) as BankWindow;
			bw.SetReason(BankWindowReason.Items);
		}
	}

	private void SendBonusPackageAnalytics(BonusPackageType type)
	{
		AppController controller = AppController.GetInstance();
		if (controller.currentLevelVersion == LevelType.Bonus)
		{
			return;
		}
		int price = UserDataHolder.GetBonusPackagePrice(type);
		AnalyticsEvent data = new AnalyticsEvent();
		data.event_name = "get item";
		data.event_category = "purchase";
		data.screen = "item store";
		data.event_id = "4.5";
		switch (type)
		{
			case BonusPackageType.Package1 :
				data.event_label = "dolphin_net_x6";
				data.item_operations = 12;
				break;
			case BonusPackageType.Package2 :
				data.event_label = "net_tornado_x5";
				data.item_operations = 10;
				break;
			case BonusPackageType.Package3 :
				data.event_label = "dolphin_tornado_x7";
				data.item_operations = 14;
				break;	
		}
		data.event_count = controller.AnalyticsSender.GetInnerTransactionId();
		controller.AnalyticsSender.IncreaseInnerTransactionId();
		data.coin_operations = price;
		controller.AnalyticsSender.SendEvent(data);
	}

	private void SendViewStoreData()
	{
		AnalyticsSender sender = AppController.GetAnalyticsSender();
		AnalyticsEvent data = new AnalyticsEvent();
		data.event_name = "view item store";
		data.event_id   = "4.4";
		data.event_category = "screen view";
		data.event_label = "open store";

		data.screen = "item store";

		data.event_count = sender.GetConsumeId();
		sender.SendEvent(data);
	}
}
