/// <summary>
/// Reasons for opening the bank window, numbered from zero.
/// </summary>
public enum BankWindowReason
{
    OpenStore = 0,
    Items,
    Attempts,
    Moves,
    Season,
}
