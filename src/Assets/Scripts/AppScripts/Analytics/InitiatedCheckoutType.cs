/// <summary>
/// Where a checkout was started: the bank, an offer or elsewhere.
/// </summary>
public enum InitiatedCheckoutType
{
    Bank = 0,
    Offer,
    Other,
}
