/// <summary>
/// Numbered from zero: Store 0, Retry 1, Map 2.
/// </summary>
public enum BuyLivesReason
{
    Store = 0,
    Retry,
    Map,
}
