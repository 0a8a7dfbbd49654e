/*
 * Shows a special-offer window for one purchase type with its store price and coin amount, and
 * sends a view event from Init. Pressing purchase starts the store transaction and reports it.
 * Init must run before the purchase button is used, because it stores the type and the callback.
 * Every exit goes through CloseWindow, so the optional callback runs before the window closes:
 * purchase, no internet, or the close button.
 */
using System;

public class ActionWindow : BaseInfoWindow {
    public tk2dUIItem PurchaseButton;
    public TextMeshController Price;
    public TextMeshController Coins;
    private PurchaseType _type;
    private Action _callback;

    public void Init(PurchaseType type, Action callback = null) {
        PaymentController paymentController = AppController.GetInstance().PaymentController;
        string price = paymentController.GetPriceForPackage(type);
        string coins = UserDataHolder.GetCoinsFromPurchaseType(type).ToString();
        Price.Text = price;
        Price.Commit();
        Coins.Text = coins + " " + LangManager.GetText(LangElement.Coins);
        Coins.Commit();
        _type = type;
        _callback = callback;
        SendViewStoreData(type);
    }

    private void SendViewStoreData(PurchaseType type) {
        AnalyticsSender analytics = AppController.GetAnalyticsSender();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_name = "special offer";
        analyticsEvent.event_category = "screen view";
        analyticsEvent.screen = "special offer";
        analyticsEvent.event_id = "6.3";
        PaymentController payment = AppController.GetInstance().PaymentController;
        // The price is sent in hundredths: a default price of 2 gives 200, and the int cast drops
        // any fraction.
        analyticsEvent.event_value = (int)(payment.GetDefaultPrice(type) * 100);
        // When a TaskController exists, value2 and value4 hold used and allowed moves for
        // move-limited tasks, or used and allowed time otherwise. Without one, both stay unset.
        TaskController controllerForTask = FindObjectOfType(typeof(TaskController)) as TaskController;
        if (controllerForTask != null) {
            if (controllerForTask.GetCurrentTask().Terms.IsHasMoves) {
                analyticsEvent.value2 = controllerForTask.UsedSteps;
                analyticsEvent.value4 = controllerForTask.GetCurrentTask().Terms.Moves;
            } else {
                analyticsEvent.value2 = controllerForTask.UsedTime;
                analyticsEvent.value4 = controllerForTask.GetCurrentTask().Terms.Time;
            }
        }
        analyticsEvent.value3 = UserDataHolder.GetCoinsFromPurchaseType(type);
        // Only the three offer types get a label; other types leave event_label unset.
        switch (type) {
            case PurchaseType.ActionFirst:
                analyticsEvent.event_label = "special offer 1st";
                break;
            case PurchaseType.ActionSecond:
                analyticsEvent.event_label = "special offer 2nd";
                break;
            case PurchaseType.ActionVip:
                analyticsEvent.event_label = "VIP offer";
                break;
        }

        analytics.SendEvent(analyticsEvent);
    }

    protected override void OnEnable() {
        base.OnEnable();
        PurchaseButton.OnClickUIItem += OnPurchaseButtonPressed;
    }

    protected override void OnDisable() {
        base.OnDisable();
        PurchaseButton.OnClickUIItem -= OnPurchaseButtonPressed;
    }

    private void OnPurchaseButtonPressed(tk2dUIItem obj) {
        if (IsInternet()) {
            PaymentController paymentController = AppController.GetInstance().PaymentController;
            paymentController.PurchaseItem(_type);
            SendStartTransactionAnalytics(_type);
        } else {
            ShowNoInternetMessage();
        }
        // The window closes whether or not the purchase started.
        CloseWindow();
    }

    private bool IsInternet() {
        return UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable;
    }

    private void CloseWindow() {
        if (_callback != null) {
            _callback();
        }
        OnWindowClose();
    }

    /// <summary>
    /// Overridden so the close button also runs the callback through CloseWindow.
    /// </summary>
    protected override void OnButtonClosePressed(tk2dUIItem obj) {
        CloseWindow();
    }

    private void ShowNoInternetMessage() {
        InfoWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
        window.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
    }

    private void SendStartTransactionAnalytics(PurchaseType type) {
        // Sets the static transaction reason. TransactionPrevScreen takes the event's screen as it
        // stands after ApplyTaskValues.
        AnalyticsSender.Reason = TransactionReason.Action;
        AppController controller = AppController.GetInstance();
        AnalyticsEvent eventClick = AnalyticsEvent.GetClickBuy("get coins by offer", type, "coin store", TransactionReason.Action);
        controller.AnalyticsSender.ApplyTaskValues(eventClick);
        AnalyticsSender.TransactionPrevScreen = eventClick.screen;
        // value6 is 2000 for the first offer and 3000 for the second; the VIP offer leaves it
        // unset.
        switch (type) {
            case PurchaseType.ActionFirst:
                eventClick.value6 = 2000;
                break;
            case PurchaseType.ActionSecond:
                eventClick.value6 = 3000;
                break;
        }
        controller.AnalyticsSender.SendEvent(eventClick);

    }
}
