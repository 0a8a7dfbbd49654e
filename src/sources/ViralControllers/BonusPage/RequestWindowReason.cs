/// <summary>
/// Values are implicit: Lives is 0, Moves 1, Time 2.
/// </summary>
public enum RequestWindowReason
{
    Lives = 0,
    Moves,
    Time,
}
