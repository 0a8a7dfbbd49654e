public static class SeafriendType
{
    public const int LEVELS_PER_FRIEND = 10;

    // The id of the friend saved at this level, or an empty string when the level saves none.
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
