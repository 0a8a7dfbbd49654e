/// <summary>
/// Only StartOrUnpause is set to 0, and AfterGame and AfterPaywall follow as 1 and 2.
/// </summary>
public enum OfferShowCallReason
{
    StartOrUnpause = 0,
    AfterGame,
    AfterPaywall
}
