/// <summary>
/// The state of the echinus window: waiting for the player, the extra steps bought, or refused (the echinus explodes).
/// </summary>
public enum EchinusLogicStatus
{
    WaitPurhcase,
    PurchaseSuccess,
    PurchaseCanceled,
}
