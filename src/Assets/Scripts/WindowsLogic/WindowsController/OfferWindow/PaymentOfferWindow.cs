/*
 * Shows a paid offer whose items come from the offer data passed to `Init`. Each item is paired by
 * index with a serialized purchase button. `Init` parses the item ids, binds the buttons, fills in
 * prices and sends a store-view event. While the window is enabled, it listens to button presses
 * and to inventory queries from the shared payment controller; a successful query redraws the
 * prices. A press buys the item, sends analytics and closes the window.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class PaymentOfferWindow : BaseOfferWindow
{
	/// <summary>
	/// Resolved lazily by `FindPaymentController`, because either `Init` or `OnEnable` may be the
	/// first to need it.
	/// </summary>
	protected PaymentController _paymentController;

	/// <summary>
	/// Indices match `_purchaseButton`. Item i is shown and bought through button i.
	/// </summary>
	protected PurchaseType[] _itemToPurchase;

	[SerializeField]
	protected PurchaseOfferButton[] _purchaseButton;

	public override void Init(BaseOfferWindowInitData data, Action callback = null)
	{
		base.Init(data, callback);

		FindPaymentController();

		// `_purchaseButton` must have at least `count` entries. The view event below reads index
		// 0, so the offer needs at least one item.
		int count = data.OfferData.PurchaseInfo.Count;
		_itemToPurchase = new PurchaseType[count];
		for (var i = 0; i < count; i++)
		{
			// `Enum.Parse` maps the `ItemId` text to a `PurchaseType` member by name. An id that
			// is not a member name throws.
			_itemToPurchase[i] = (PurchaseType)Enum.Parse(typeof(PurchaseType), 
							data.OfferData.PurchaseInfo[i].ItemId);
			_purchaseButton[i].Init( _itemToPurchase[i]);
		}
		RefreshPrices();
		SendViewStoreData(_itemToPurchase[0]);
	}
		
	protected override void OnEnable()
	{
		base.OnEnable();
		// Called here as well as in `Init`, because `OnEnable` can run before `Init` and needs the
		// controller in order to subscribe.
		FindPaymentController();
		for (var i = 0; i < _purchaseButton.Length; i++)
		{
			_purchaseButton[i].OnButtonPressed += OnPurchaseButtonPressed;
		}
		_paymentController.OnQueryInventorySucceded += OnQueryInventorySucceded;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		for (var i = 0; i < _purchaseButton.Length; i++)
		{
			_purchaseButton[i].OnButtonPressed -= OnPurchaseButtonPressed;
		}
		_paymentController.OnQueryInventorySucceded -= OnQueryInventorySucceded;
	}

	/// <summary>
	/// Prices can arrive from the store after the window opens. A successful query redraws them; a
	/// failed one leaves the current text alone.
	/// </summary>
	private void OnQueryInventorySucceded(bool success)
	{
		if (success)
		{
			RefreshPrices();
		}
	}

	protected virtual void OnPurchaseButtonPressed(PurchaseType obj)
	{
		// The purchase starts, then the click is reported, then the window closes. The window does
		// not wait for the purchase result.
		_paymentController.PurchaseItem(obj);

		SendStartTransactionAnalytics(obj);
		
		CloseWithEvent();
	}

	private void FindPaymentController()
	{
		if (_paymentController == null)
		{
			_paymentController = AppController.GetInstance().PaymentController;
		}
	}

	/// <summary>
	/// Walks the parsed items rather than the buttons, so any buttons beyond the item count keep
	/// their old price text.
	/// </summary>
	private void RefreshPrices()
	{
		for (var i = 0; i < _itemToPurchase.Length; i++)
		{
			string priceString = _paymentController.GetPriceForPackage(_itemToPurchase[i]);
			_purchaseButton[i].RefreshPrice(priceString);
		}
	}

	protected virtual void SendStartTransactionAnalytics(PurchaseType type)
	{
		AnalyticsSender.Reason = TransactionReason.Action;
		
		var app = AppController.GetInstance();
		
		// A call reason not listed below is logged and sent with an empty source.
		string source = string.Empty;
		switch (_data.OfferWindowCallReason)
		{
			case OfferWindowCallReason.AfterGame:
				source = "end game to map";
				break;
			case OfferWindowCallReason.MapButton:
				source = "click interface";
				break;
			case OfferWindowCallReason.StartOrUnpause:
				source = "appstart";
				break;				
			default:
				Debug.Log("No implementation for " + _data.OfferWindowCallReason);
				break;
		}
		
		AnalyticsEvent clickEvent = AnalyticsEvent.GetClickBuy("get coins by offer",type, source, TransactionReason.Action);
		// The click event's screen is stored statically, so a later transaction event can report
		// which screen it came from.
		AnalyticsSender.TransactionPrevScreen = clickEvent.screen;
		
		app.AnalyticsSender.ApplyTaskValues(clickEvent);
        app.AnalyticsSender.SendEvent(clickEvent);
	}
}
