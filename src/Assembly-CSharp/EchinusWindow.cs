using UnityEngine;

/// <summary>
/// Opens when an echinus' countdown reaches zero: five more steps for every echinus for coins, or the echinus
/// explodes and the level is lost. Those who wait learn the outcome from GetStatus when the window closes.
/// </summary>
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
            AnalyticsSender.Reason = TransactionReason.Moves;
            BankWindow bankWindow = _windowsController.ShowWindow(WindowType.Bank) as BankWindow;
            bankWindow.SetReason(BankWindowReason.Moves);
        }
    }
}
