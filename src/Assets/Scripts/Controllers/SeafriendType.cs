/// <summary>
/// The sea friends: each season saves four, at its levels 10, 20, 30 and 40. A friend's id names its sprite and
/// its wall-post picture: the season as letters (A for the first, B ... Z, then AA, AB ...) and the friend's
/// number in the season, e.g. "A1" for the first friend of the first season.
/// </summary>
public static class SeafriendType
{
    public const int LEVELS_PER_FRIEND = 10;

    /// <summary>The id of the friend saved at this level, or an empty string when the level saves none.</summary>
    public static string GetSeafriendId(int season, int level)
    {
        if (season < 0 || level < 0 || (level + 1) % LEVELS_PER_FRIEND != 0)
        {
            return string.Empty;
        }

        string letters = string.Empty;
        for (int n = season + 1; n > 0; n = (n - 1) / 26)
        {
            letters = (char)('A' + (n - 1) % 26) + letters;
        }
        return letters + ((level + 1) / LEVELS_PER_FRIEND);
    }
}
