/// <summary>
/// Plain result of a finished battle: level end data plus a seashell count and flags describing the
/// outcome.
/// </summary>
public class EndBattleResult
{
    public LevelEndData levelWinData;

    public int SeashellCount;
    public bool Seashell;

    public bool IsNewLevel;
    public bool IsNewSeason;
    public bool IsPaywallReady;
    public bool IsFirstWin;

    public bool IsChampion;
    public bool IsSpecialSeason;
    public bool FriendSecured;

    public bool IsBonusLevel;
    public bool Treasure;
}
