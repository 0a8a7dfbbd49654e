/*
 * Converts saved progress to and from the server's data model. PrepareMessage writes the outgoing
 * sync message: a season's unlocked flag, level results for seasons with any played level, and
 * four tutorial flags in a fixed order. ChangeUserProgress merges a server response into local
 * data. It opens seasons marked unlocked on the server and keeps the larger value of each level
 * field.
 */
using ServerDataModel;
using UnityEngine;

public class SyncHelper
{
    private const int TUTORIALS_COUNT = 4;

    public void PrepareMessage(UserData data, AuthenticationMessageParams message)
    {
        // A season with no played levels stays null in the message.
        message.seasons = new Season[data.Seasons.Length];
        message.unlocked_levels = new bool[data.Seasons.Length];
        for (int i = 0; i < data.Seasons.Length; i++)
        {
            var localSeason = data.Seasons[i];
            message.unlocked_levels[i] = localSeason.IsOpened;

            Season season = new Season();
            // WriteLevels fills season.levels and season.bonus_levels in place, and returns
            // whether it wrote any level.
            bool isPlayed = WriteLevels(localSeason.Levels, season.levels);
            // |= on bools does not short-circuit, so bonus levels are always written, even when a
            // normal level was already played.
            isPlayed |= WriteLevels(localSeason.BonusLevels, season.bonus_levels);
            if (isPlayed)
            {
                message.seasons[i] = season;
            }
        }

        // The order is fixed: selection, normal mode, jar mode, time mode.
        message.tutorials_complete = new bool[TUTORIALS_COUNT];
        message.tutorials_complete[0] = data.TutorialSelectionComplete;
        message.tutorials_complete[1] = data.TutorialNormalModeComplete;
        message.tutorials_complete[2] = data.TutorialJarModeComplete;
        message.tutorials_complete[3] = data.TutorialTimeModeComplete;
    }

    // Each level keeps the best of the local and the server's results; a season opened on the server opens here.
    public void ChangeUserProgress(UserData data, SocialPlayerData remoteData)
    {
        Player player = remoteData.data.player;
        for (int i = 0; i < data.Seasons.Length; i++)
        {
            var localSeason = data.Seasons[i];
            // The server can only open a local season, never close one. Seasons past the end of
            // the server's array keep their local state.
            if (i < player.unlocked_levels.Length && player.unlocked_levels[i])
            {
                data.Seasons[i].IsOpened = true;
            }
            // A season that is missing from, or null in, the server data keeps its local results.
            if (i >= player.seasons.Length || player.seasons[i] == null)
            {
                continue;
            }

            KeepBest(localSeason.Levels, player.seasons[i].levels);
            KeepBest(localSeason.BonusLevels, player.seasons[i].bonus_levels);
        }
    }

    private static bool WriteLevels(PlayerData.Level[] local, Level[] remote)
    {
        bool isPlayed = false;
        // Covers only the shorter of the two arrays. Levels past the end are not written.
        for (int j = 0; j < local.Length && j < remote.Length; j++)
        {
            var level = local[j];
            // A level counts as played if its score, moves or time is positive. For example, score
            // 0 with 12 moves is still written.
            if (level.Score > 0 || level.Moves > 0 || level.Time > 0)
            {
                remote[j] = new Level { score = level.Score, stars = level.Stars, moves = level.Moves, time = level.Time };
                isPlayed = true;
            }
        }
        return isPlayed;
    }

    private static void KeepBest(PlayerData.Level[] local, Level[] remote)
    {
        for (int j = 0; j < local.Length && j < remote.Length; j++)
        {
            if (remote[j] != null)
            {
                // Each field takes its own maximum, so the merged level can mix both sides. For
                // example, local score 500 with 10 moves, and remote score 300 with 14 moves,
                // gives score 500 and 14 moves.
                local[j].Score = Mathf.Max(local[j].Score, remote[j].score);
                local[j].Stars = Mathf.Max(local[j].Stars, remote[j].stars);
                local[j].Moves = Mathf.Max(local[j].Moves, remote[j].moves);
                local[j].Time = Mathf.Max(local[j].Time, remote[j].time);
            }
        }
    }
}
