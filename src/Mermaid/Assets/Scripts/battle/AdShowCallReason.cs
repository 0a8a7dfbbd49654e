/// <summary>
/// Three reasons to show an ad: coins, moves or after the daily bonus; Coins is 0.
/// </summary>
public enum AdShowCallReason
{
    Coins = 0,
    Moves,
    AfterDailyBonus,
}
