/// <summary>
/// Plain holder for the opened level and season, one Conches value per season, and a paywall flag.
/// </summary>
public class OpenedLevelData
{
    public const int SEASONS_COUNT = 53;

    public int OpenedLevel;
    public int OpenedSeason;
    public int[] Conches = new int[SEASONS_COUNT];
    public bool PaywallReady;
}
