/// <summary>The level that follows a level: in the same season, the first of the next one, or none while the next season is locked.</summary>
public class NextLevelData
{
    public int NextLevel;
    public int NextSeason;
    public bool IsNextSeasonLocked;
    public bool IsLastSeason;
}
