/// <summary>
/// MapButton takes 0, so StartOrUnpause is 1 and AfterGame 2, which differs from
/// OfferShowCallReason.
/// </summary>
public enum OfferWindowCallReason
{
    MapButton = 0,
    StartOrUnpause,
    AfterGame
}
