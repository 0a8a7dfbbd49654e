/*
 * Front for the store backend, which Awake picks from the "payment" key of the Configuration
 * resource: OpenIABShopController for "open_iab", DefaultShopController otherwise. Backend events
 * are handled here. A success records the purchase, grants the reward through a window and sends
 * analytics. A failure shows a message or a window and sends analytics. Price queries try the
 * prices loaded from the store first and fall back to the configured defaults. PurchaseType and
 * ShopTypes convert by a plain cast.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


using OnePF;

public class PaymentController : MonoBehaviour
{

	private const string OPEN_IAB = "open_iab";
	private const string PAYMENT = "payment";

	/// <summary>
	/// Added in Awake, which runs before OnEnable, so the event subscriptions there find it already
	/// set.
	/// </summary>
	private BaseShopController _shopController;

	public event Action<bool> OnQueryInventorySucceded;

	private void Awake()
	{
		string data = Resources.Load<TextAsset>("Configuration").text;
		JsonObject.JSON json = new JsonObject.JSON(data);
		string paymentString = json.ToString(PAYMENT);
		
		switch (paymentString) {
		case OPEN_IAB:
			_shopController = gameObject.AddComponent<OpenIABShopController>();
			break;
		default:
			_shopController = gameObject.AddComponent<DefaultShopController>();
			break;
		}
	}

	private void OnEnable()
	{
		_shopController.OnItemPurchaseSucceded += OnItemPurchaseSucceded;
		_shopController.OnItemPurchaseFailed += OnItemPurchaseFailed;
		_shopController.OnItemCheckFailed += OnItemCheckFailed;
		_shopController.OnItemConsumePurchaseFailed += OnItemConsumePurchaseFailed;
		_shopController.OnQueryInventoryFinished += OnQueryInventoryFinished;
	}

	private void OnDisable()
	{
		_shopController.OnItemPurchaseSucceded -= OnItemPurchaseSucceded;
		_shopController.OnItemPurchaseFailed -= OnItemPurchaseFailed;
		_shopController.OnItemCheckFailed -= OnItemCheckFailed;
		_shopController.OnItemConsumePurchaseFailed -= OnItemConsumePurchaseFailed;
		_shopController.OnQueryInventoryFinished -= OnQueryInventoryFinished;
	}

	/// <summary>
	/// Passes the backend's result for the inventory query on to any listener.
	/// </summary>
	private void OnQueryInventoryFinished(bool obj)
	{
		if(OnQueryInventorySucceded != null){
			OnQueryInventorySucceded(obj);
		}
	}

	private void OnItemCheckFailed(PurchaseData obj)
	{
		var w = AppController.GetInstance().WindowsController.ShowWindow<FailedPurchaseWindow>(WindowType.FailedPurchase);
		w.Init(obj);
	}

	private void OnItemPurchaseFailed(ShopTypes obj)
	{
		InfoWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
		window.Init(LangElement.InfoWindowHeader, LangElement.PurchaseFailedMessage);


		SendFailedTransactionAnalytics(obj);
    }

    private void OnItemConsumePurchaseFailed(string error, Purchase purchase, ShopTypes shopType) {
        SendConsumePurchaseFailedAnalytics(error, purchase, shopType);
    }
	
	/// <summary>
	/// The steps run in this order: record the purchase, add an extra unlimited-lives period of
	/// 7200 for packages 8 and 9, report the default price, send analytics, then show the reward.
	/// When an offer matches the type, its coins and boosters are looked up by the type's name and
	/// it may name a special window. Otherwise the usual amounts for the type are used.
	/// </summary>
	private void OnItemPurchaseSucceded(PurchaseData obj)
	{
		Debug.Log("item purchase OK");
		PurchaseType type = GetPurchaseTypeFromShopType(obj.Type);
		UserDataHolder.AddPurchase(type);
		if(type == PurchaseType.CoinsPackage8 || type == PurchaseType.CoinsPackage9){
			LivesController.Instance.AddUnlimitedLivesPeriod(7200);
		}

		UserDataHolder.ReportPurchaseForAction(GetDefaultPrice(type), type);
		SendSuccessTransactionAnalytics(obj);
		FBAnalyticsController.Instance.SendPurchased(obj.Type, _shopController.GetIdForItem(obj.Type), GetCurrencyCodeForPackage(type),(float)GetPriceValueForPackage(type));

		OfferData offerData = OfferUserDataHolder.GetOfferDataForPurchaseType(type);
		RewardData rewardData;
		WindowType wType = WindowType.Reward;
		if(offerData != null){
			string itemName = type.ToString();
			rewardData = new RewardData(offerData.GetCoinsForItemName(itemName), offerData.GetBoostersForItemName(itemName), 0);
			string specialWindow = offerData.GetSpecialRewardWindow();
			if(!string.IsNullOrEmpty(specialWindow)){
				try{
					// A name that does not parse is logged, and the plain Reward window is kept.
					wType = (WindowType)Enum.Parse(typeof(WindowType), specialWindow);
				} catch(Exception e){
					Debug.LogException(e);
				}
			}
		} else{
			rewardData = new RewardData(UserDataHolder.GetCoinsFromPurchaseType(type), UserDataHolder.GetBoostersFromPurchaseType(type), 0);
		}
		var w = AppController.GetInstance().WindowsController.ShowWindow<RewardWindow>(wType);
		w.Initialze(rewardData.ToNodeItems());

	}

	public void TryInit()
	{
		_shopController.TryInit();
	}
	public void LoadPrices()
	{
		_shopController.QueryInventory();
	}

	/// <summary>
	/// The checkout analytics event goes out before the backend starts the purchase.
	/// </summary>
	public void PurchaseItem(PurchaseType type)
	{
		ShopTypes shType = GetShopTypeFromPurchaseType(type);
		FBAnalyticsController.Instance.SendInitiatedCheckout(shType, _shopController.GetIdForItem(shType), GetCurrencyCodeForPackage(type), (float)GetPriceValueForPackage(type));
		_shopController.PurchaseItem(shType);
	}

	/// <summary>
	/// Uses the price text loaded from the store, and the configured default text when that is null
	/// or empty.
	/// </summary>
	public string GetPriceForPackage(PurchaseType type)
	{
		ShopTypes shopType = GetShopTypeFromPurchaseType(type);
		string price = _shopController.GetPriceForItem(shopType);
		if(!string.IsNullOrEmpty(price)){
			return price;
		}
		return _shopController.GetDefaultPriceForItem(shopType);
	}

	/// <summary>
	/// A value of 0 or less counts as not loaded, so the default value is used.
	/// </summary>
	public double GetPriceValueForPackage(PurchaseType type)
	{
		ShopTypes shopType = GetShopTypeFromPurchaseType(type);
		double price = _shopController.GetPriceValueForItem(shopType);
		if(price > 0){
			return price;
		}
		return _shopController.GetDefaultPriceValueForItem(shopType);
	}

	public string GetCurrencyCodeForPackage(PurchaseType type)
	{
		ShopTypes shopType = GetShopTypeFromPurchaseType(type);
		string code = _shopController.GetCurrencyCodeForItem(shopType);
		if(string.IsNullOrEmpty(code)){
			code = _shopController.GetDefaultCurrencyCodeForItem(shopType);
		}
		return code;
	}

	public float GetDefaultPrice(PurchaseType type)
	{
		ShopTypes shType = GetShopTypeFromPurchaseType(type);
		return (float)_shopController.GetDefaultPriceValueForItem(shType);
	}

	/// <summary>
	/// Gives the crossed-out price, which is the value of CoinsPackage5 times a multiplier. For
	/// example, with CoinsPackage5 at 0.99, CoinsPackage7 gives 14.85. The two Lily packages scale
	/// their own price instead. Any other type keeps multiplier 1 and gives the CoinsPackage5
	/// price. The product is narrowed to float before it is returned.
	/// </summary>
	public double GetOldPrice(PurchaseType type)
	{
		float multiplier = 1;
		switch(type){
		case PurchaseType.CoinsPackage6:
			multiplier = 5;
			break;
		case PurchaseType.CoinsPackage7:
			multiplier = 15;
			break;
		case PurchaseType.CoinsPackage8:
			multiplier = 35;
			break;
		case PurchaseType.CoinsPackage9:
			multiplier = 10.552763f;
			break;
		case PurchaseType.Action3:
			multiplier = 1;
			break;
		case PurchaseType.Action4:
			multiplier = 5;
			break;
		case PurchaseType.ActionVip2:
			multiplier = 35;
			break;
		case PurchaseType.SpecialLily1:
			return GetPriceValueForPackage(type) * 1.3335557f;
		case PurchaseType.SpecialLily2:
			return GetPriceValueForPackage(type) * 1.5519145f;
		}
		return (float)(GetPriceValueForPackage(PurchaseType.CoinsPackage5)*multiplier);
	}

	public string GetPurchaseId(PurchaseType type)
	{
		ShopTypes shType = GetShopTypeFromPurchaseType(type);
		return _shopController.GetIdForItem(shType);
	}

	public bool RestorePurchases()
	{
		return _shopController.RestorePurchases();
	}

	public bool IsRestoreAvaliable()
	{
		return _shopController.IsRestoreAvaliable();
	}

	/// <summary>
	/// This cast only works because both enums use the same numeric values for the same item.
	/// </summary>
	ShopTypes GetShopTypeFromPurchaseType(PurchaseType type)
	{
		return (ShopTypes)type;
	}

	PurchaseType GetPurchaseTypeFromShopType(ShopTypes type)
	{
		return (PurchaseType)type;
	}

	/// <summary>
	/// Sends the main event 6.5, and before it one 6.11 event for each booster with a count above
	/// 0, all sharing the same transaction id. That id is read before it is increased, so the next
	/// transaction gets a new one. event_value is the default price times 100, truncated.
	/// </summary>
	private void SendSuccessTransactionAnalytics(PurchaseData obj)
	{
		PurchaseType type = GetPurchaseTypeFromShopType(obj.Type);
		AppController app = AppController.GetInstance();
		AnalyticsEvent ev = new AnalyticsEvent();
		ev.event_id = "6.5";
		ev.event_name = "successful transaction";
		ev.location_category = obj.Sku;
		ev.event_category = "transaction";
		ev.event_label = AnalyticsSender.GetTransactionReasonLabel(AnalyticsSender.Reason);
		app.AnalyticsSender.ApplyTaskValues(ev);

		ev.screen = "coin store";
		ev.value3 = UserDataHolder.GetCoinsFromPurchaseType(type);
		ev.coin_operations = UserDataHolder.GetCoinsFromPurchaseType(type); // added coins
		ev.event_count = app.AnalyticsSender.GetOutTransactionId();//transaction id
		ev.text1 = GetPurchaseId(type);//store code
		ev.text2 = AnalyticsSender.GetTransactionStart(type);//transaction_start_type
		ev.text3 = AnalyticsSender.TransactionPrevScreen;
		app.AnalyticsSender.IncreaseOutTransactionId();

		ev.event_value = (int)(app.PaymentController.GetDefaultPrice(type) * 100);
		ev.CurrencyCode = GetCurrencyCodeForPackage(type);
		ev.RealPrice = GetPriceValueForPackage(type);
		if(obj.TransactionID != null){
			// Trim removes the listed characters only at both ends and not inside. For example,
			// "GPA.1234-5678" becomes "1234-5678", and the result is stored in the screen field.
			ev.screen = obj.TransactionID.Trim("ABCDEFGHIKLMNOPQRSTVXYZ.".ToCharArray());
		}
		switch(type){
		case PurchaseType.ActionFirst:
			ev.value6 = 2000;
			break;
		case PurchaseType.ActionSecond:
			ev.value6 = 3000;
			break;
		}
		Dictionary<BonusTypes, int> boosters = UserDataHolder.GetBoostersFromPurchaseType(type);
		foreach(KeyValuePair<BonusTypes, int> pair in boosters){
			if(pair.Value > 0){
				AnalyticsEvent boosterEvent = new AnalyticsEvent();
				boosterEvent.event_id = "6.11";
				boosterEvent.event_name = "extra transaction"; // static
				boosterEvent.event_category = "transaction"; //static
				switch(pair.Key){
				case BonusTypes.Dolphin:
					boosterEvent.event_label = "get dolphin";
					break;
				case BonusTypes.Hoop:
					boosterEvent.event_label = "get net";
					break;
				case BonusTypes.Tornado:
					boosterEvent.event_label = "tornado";
					break;
				}
				boosterEvent.event_count = ev.event_count; //number of transaction
				boosterEvent.item_operations = pair.Value;
				boosterEvent.value5 = 1;
				boosterEvent.text1 = ev.text1; //store code
				boosterEvent.text2 = ev.text2; //transition satart type
				boosterEvent.screen = ev.text3; //previous screen
				app.AnalyticsSender.SendEvent(boosterEvent);
			}
		}

		app.AnalyticsSender.SendEvent(ev);
	}

	private void SendFailedTransactionAnalytics(ShopTypes shType)
	{
		PurchaseType type = GetPurchaseTypeFromShopType(shType);
		AppController app = AppController.GetInstance();
		AnalyticsEvent ev = new AnalyticsEvent();
		ev.location_category = shType.ToString();
		ev.event_name = "canceled transaction";
		ev.event_category = "transaction";
		ev.event_label = AnalyticsSender.GetTransactionReasonLabel(AnalyticsSender.Reason);
		// The level details are added only when a TaskController exists in the scene. They give
		// the time or moves left and the total, depending on the level type.
		TaskController taskCtrl = FindObjectOfType(typeof(TaskController)) as TaskController;
		if(taskCtrl != null)
		{
			TaskData curTask = taskCtrl.GetCurrentTask();
			if(app.currentLevelVersion == LevelType.Time ) {
				ev.value2 = curTask.Terms.Time - taskCtrl.GetCurrentTime();
				ev.value4 = curTask.Terms.Time; 
			} else {
				ev.value2 = curTask.Terms.Moves - taskCtrl.GetCurrentMoves();
				ev.value4 = curTask.Terms.Moves; 
			}

		}
		ev.screen = AnalyticsSender.TransactionPrevScreen;
		ev.text1 = _shopController.GetIdForItem(shType);
		ev.text2 = AnalyticsSender.GetTransactionStart(type);
		ev.event_id = "6.6";
		ev.value3 = UserDataHolder.GetCoinsFromPurchaseType(type);
		ev.event_count = app.AnalyticsSender.GetOutTransactionId();
		ev.event_value = (int)(app.PaymentController.GetDefaultPrice(type) * 100);
		switch(type){
		case PurchaseType.ActionFirst:
			ev.value6 = 2000;
			break;
		case PurchaseType.ActionSecond:
			ev.value6 = 3000;
			break;
		}
		app.AnalyticsSender.SendEvent(ev);
	}

	/// <summary>
	/// Sends event 6.10 with the server response in text3 and the trimmed order id in screen.
	/// purchase must not be null.
	/// </summary>
	private void SendConsumePurchaseFailedAnalytics(string serverResponce, Purchase purchase, ShopTypes shType){
		PurchaseType type = GetPurchaseTypeFromShopType(shType);
		AppController app = AppController.GetInstance();
		AnalyticsEvent ev = new AnalyticsEvent();
		ev.location_category = shType.ToString();
		ev.event_id = "6.10";
		ev.event_name = "transaction server";
		ev.event_category = "transaction";
		ev.event_label = "risk";
		ev.event_value = (int)(app.PaymentController.GetDefaultPrice(type) * 100);
		ev.value3 = UserDataHolder.GetCoinsFromPurchaseType(type);
		ev.value6 = 7;
		ev.text1 = _shopController.GetIdForItem(shType);
		ev.text3 = serverResponce;
		ev.screen = purchase.OrderId.Trim("ABCDEFGHIKLMNOPQRSTVXYZ.".ToCharArray());
		app.AnalyticsSender.SendEvent(ev);
	}
}
