/// <summary>
/// States of the extra-steps purchase; EchinusWindow.GetStatus reports only the last two.
/// </summary>
public enum EchinusLogicStatus
{
    WaitPurhcase,
    PurchaseSuccess,
    PurchaseCanceled,
}
