/*
 * Base for offer windows. Init stores the offer data and an optional callback for subclasses to
 * use. SendViewStoreData reports a "special offer" screen view to analytics, labelled with the
 * offer's analytics name. The event carries the default price of a purchase type and the coins
 * that purchase gives.
 */
using System;

public class BaseOfferWindow : WindowWithClose
{
	protected BaseOfferWindowInitData _data;

	protected Action _callback;

	public virtual void Init(BaseOfferWindowInitData data, Action callback = null)
	{
		_data = data;
		_callback = callback;
	}

	protected void SendViewStoreData(PurchaseType type)
	{
		AppController app = AppController.GetInstance();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "6.3";
		analyticsEvent.event_name = "special offer";
		analyticsEvent.event_category = "screen view";
		analyticsEvent.screen = "special offer";
		// Reads _data, so Init must have run before this call.
		analyticsEvent.event_label = _data.OfferData.GetAnalyticsName();
		// The price is multiplied by 100 and then cast to int, which drops any fraction. For
		// example, a price of 2.5 is sent as 250.
		analyticsEvent.event_value = (int)(app.PaymentController.GetDefaultPrice(type) * 100);
		analyticsEvent.value3 = UserDataHolder.GetCoinsFromPurchaseType(type);
		app.AnalyticsSender.ApplyTaskValues(analyticsEvent);
		app.AnalyticsSender.SendEvent(analyticsEvent);
	}
}
