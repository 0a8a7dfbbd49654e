/// <summary>
/// The player's place on the map (normal mode): the last opened level and its season, the seashells won in
/// each season, and whether the next season waits behind the paywall.
/// </summary>
public class OpenedLevelData
{
    public const int SEASONS_COUNT = 53;

    public int OpenedLevel;
    public int OpenedSeason;
    public int[] Conches = new int[SEASONS_COUNT];
    public bool PaywallReady;
}
