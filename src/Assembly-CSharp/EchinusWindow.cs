/*
 * A buy window for extra steps at 500 coins. When the player has enough coins, the buy button
 * spends them and closes the window with its event. Otherwise it opens the bank with the moves
 * reason. GetStatus reports the outcome afterwards.
 */
using UnityEngine;

public class EchinusWindow : WindowWithClose
{
    private const int STEPS_PRICE = 500;

    [SerializeField]
    private tk2dUIItem _buyButton;

    private bool _isPurchased;

    protected override void OnEnable()
    {
        base.OnEnable();
        _buyButton.OnClickUIItem += OnBuyButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _buyButton.OnClickUIItem -= OnBuyButtonPressed;
    }

    public EchinusLogicStatus GetStatus()
    {
        // This never returns WaitPurhcase, so a window closed without buying reads as
        // PurchaseCanceled.
        return _isPurchased ? EchinusLogicStatus.PurchaseSuccess : EchinusLogicStatus.PurchaseCanceled;
    }

    private void OnBuyButtonPressed(tk2dUIItem obj)
    {
        if (UserDataHolder.CheckCoins(STEPS_PRICE))
        {
            UserDataHolder.BuyEchinusSteps();
            _isPurchased = true;
            CloseWithEvent();
        }
        else
        {
            // The static reason is set before the bank opens, so the bank's analytics see why
            // coins were needed.
            AnalyticsSender.Reason = TransactionReason.Moves;
            BankWindow bankWindow = _windowsController.ShowWindow(WindowType.Bank) as BankWindow;
            bankWindow.SetReason(BankWindowReason.Moves);
        }
    }
}
