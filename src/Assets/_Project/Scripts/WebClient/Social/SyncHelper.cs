using ServerDataModel;

/// <summary>
/// Moves the player's progress between the local user data and the game server's data model:
/// fills the sync message with the local progress and merges the progress the server answers into the local one.
/// </summary>
public class SyncHelper
{
    private const int TUTORIALS_COUNT = 4;

    public void PrepareMessage(UserData data, AuthenticationMessageParams message)
    {
        message.seasons = new Season[data.Seasons.Length];
        message.unlocked_levels = new bool[data.Seasons.Length];
        for (int i = 0; i < data.Seasons.Length; i++)
        {
            var localSeason = data.Seasons[i];
            message.unlocked_levels[i] = localSeason.IsOpened;

            Season season = new Season();
            bool isPlayed = false;
            for (int j = 0; j < localSeason.Levels.Length && j < season.levels.Length; j++)
            {
                var level = localSeason.Levels[j];
                if (level.Score > 0 || level.Moves > 0 || level.Time > 0)
                {
                    season.levels[j] = new Level { score = level.Score, stars = level.Stars, moves = level.Moves, time = level.Time };
                    isPlayed = true;
                }
            }
            for (int j = 0; j < localSeason.BonusLevels.Length && j < season.bonus_levels.Length; j++)
            {
                var level = localSeason.BonusLevels[j];
                if (level.Score > 0 || level.Moves > 0 || level.Time > 0)
                {
                    season.bonus_levels[j] = new Level { score = level.Score, stars = level.Stars, moves = level.Moves, time = level.Time };
                    isPlayed = true;
                }
            }
            if (isPlayed)
            {
                message.seasons[i] = season;
            }
        }

        message.tutorials_complete = new bool[TUTORIALS_COUNT];
        message.tutorials_complete[0] = data.TutorialSelectionComplete;
        message.tutorials_complete[1] = data.TutorialNormalModeComplete;
        message.tutorials_complete[2] = data.TutorialJarModeComplete;
        message.tutorials_complete[3] = data.TutorialTimeModeComplete;
    }

    /// <summary>
    /// Each level keeps the best of the local and the server's results; a season opened on the server opens here.
    /// </summary>
    public void ChangeUserProgress(UserData data, SocialPlayerData remoteData)
    {
        Player player = remoteData.data.player;
        for (int i = 0; i < data.Seasons.Length; i++)
        {
            var localSeason = data.Seasons[i];
            if (i < player.unlocked_levels.Length && player.unlocked_levels[i])
            {
                data.Seasons[i].IsOpened = true;
            }
            if (i >= player.seasons.Length || player.seasons[i] == null)
            {
                continue;
            }

            Season season = player.seasons[i];
            for (int j = 0; j < localSeason.Levels.Length && j < season.levels.Length; j++)
            {
                Level remote = season.levels[j];
                if (remote != null)
                {
                    localSeason.Levels[j].Score = System.Math.Max(localSeason.Levels[j].Score, remote.score);
                    localSeason.Levels[j].Stars = System.Math.Max(localSeason.Levels[j].Stars, remote.stars);
                    localSeason.Levels[j].Moves = System.Math.Max(localSeason.Levels[j].Moves, remote.moves);
                    localSeason.Levels[j].Time = System.Math.Max(localSeason.Levels[j].Time, remote.time);
                }
            }
            for (int j = 0; j < localSeason.BonusLevels.Length && j < season.bonus_levels.Length; j++)
            {
                Level remote = season.bonus_levels[j];
                if (remote != null)
                {
                    localSeason.BonusLevels[j].Score = System.Math.Max(localSeason.BonusLevels[j].Score, remote.score);
                    localSeason.BonusLevels[j].Stars = System.Math.Max(localSeason.BonusLevels[j].Stars, remote.stars);
                    localSeason.BonusLevels[j].Moves = System.Math.Max(localSeason.BonusLevels[j].Moves, remote.moves);
                    localSeason.BonusLevels[j].Time = System.Math.Max(localSeason.BonusLevels[j].Time, remote.time);
                }
            }
        }
    }
}
