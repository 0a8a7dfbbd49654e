/// <summary>
/// Plain holder for the following level and season, with a lock flag and a last-season flag.
/// </summary>
public class NextLevelData
{
    public int NextLevel;
    public int NextSeason;
    public bool IsNextSeasonLocked;
    public bool IsLastSeason;
}
