/// <summary>
/// Numbered from zero: Full 0, Free 1, Paid 2.
/// </summary>
public enum BuyLivesWindowState
{
    Full = 0,
    Free,
    Paid,
}
