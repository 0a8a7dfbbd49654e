/*
 * Holds a player's progress per season. A season has an opened flag and fixed arrays of regular
 * and bonus levels, and each level keeps score, stars, moves, time and three attempt counts.
 * Seasons and levels convert to and from JSON objects. Levels sit under their array index as a
 * string key, and only non-empty levels are written.
 */
using JsonObject;

public static class PlayerData
{
    public const int LEVELS_COUNT = 40;
    public const int BONUS_LEVELS_COUNT = 6;

    public class Season
    {
        private const string IS_OPENED_KEY = "is_opened";
        private const string LEVELS_KEY = "levels";
        private const string BONUS_LEVELS_KEY = "bonus_levels";

        public bool IsOpened;
        public Level[] Levels;
        public Level[] BonusLevels;

        /// <summary>
        /// The arrays are created full of Level objects, so ReadFromJson can fill them in place and
        /// callers never meet a null slot.
        /// </summary>
        public Season()
        {
            Levels = CreateLevels(LEVELS_COUNT);
            BonusLevels = CreateLevels(BONUS_LEVELS_COUNT);
        }

        /// <summary>
        /// Reading never resizes the arrays. Keys beyond their length are ignored, and missing keys
        /// leave the current level untouched.
        /// </summary>
        public void ReadFromJson(JSON json)
        {
            IsOpened = json.ToBoolean(IS_OPENED_KEY);
            ReadLevels(json.ToJSON(LEVELS_KEY), Levels);
            ReadLevels(json.ToJSON(BONUS_LEVELS_KEY), BonusLevels);
        }

        // The season with the levels that were played, by their index.
        public JSON ToJsonObject()
        {
            JSON json = new JSON();
            json.fields.Add(IS_OPENED_KEY, IsOpened);
            json.fields.Add(LEVELS_KEY, WriteLevels(Levels));
            json.fields.Add(BONUS_LEVELS_KEY, WriteLevels(BonusLevels));
            return json;
        }

        private static Level[] CreateLevels(int count)
        {
            Level[] levels = new Level[count];
            for (int i = 0; i < count; i++)
            {
                levels[i] = new Level();
            }

            return levels;
        }

        private static void ReadLevels(JSON json, Level[] levels)
        {
            for (int i = 0; i < levels.Length; i++)
            {
                // A missing index key is skipped, so that level keeps its current values. Index 3
                // is looked up as the key "3".
                if (json[i.ToString()] != null)
                {
                    levels[i].ReadFromJson(json.ToJSON(i.ToString()));
                }
            }
        }

        private static JSON WriteLevels(Level[] levels)
        {
            JSON json = new JSON();
            for (int i = 0; i < levels.Length; i++)
            {
                // Levels whose counters are all zero are left out. A new Level starts at zero, so
                // reading them back gives the same values.
                if (!levels[i].IsEmpty())
                {
                    json.fields.Add(i.ToString(), levels[i].ToJsonObject());
                }
            }

            return json;
        }
    }

    public class Level
    {
        private const string SCORE_KEY = "score";
        private const string STARS_KEY = "stars";
        private const string MOVES_KEY = "moves";
        private const string TIME_KEY = "time";
        private const string NORMAL_ATTEMPTS_KEY = "normal_attempts";
        private const string JAR_ATTEMPTS_KEY = "jar_attempts";
        private const string TIME_ATTEMPTS_KEY = "time_attempts";

        public int Score;
        public int Stars;
        public int Moves;
        public int Time;
        public int NormalAttempts;
        public int JarAttempts;
        public int TimeAttempts;

        public int GetTotalAttempts()
        {
            return NormalAttempts + JarAttempts + TimeAttempts;
        }

        /// <summary>
        /// True only when score, stars, moves, time and all three attempt counts are zero. Any
        /// nonzero value makes the level saved.
        /// </summary>
        public bool IsEmpty()
        {
            return Score == 0 && Stars == 0 && Moves == 0 && Time == 0 && GetTotalAttempts() == 0;
        }

        /// <summary>
        /// Reads the same seven keys that ToJsonObject writes, so the two must change together.
        /// </summary>
        public void ReadFromJson(JSON json)
        {
            Score = json.ToInt(SCORE_KEY);
            Stars = json.ToInt(STARS_KEY);
            Moves = json.ToInt(MOVES_KEY);
            Time = json.ToInt(TIME_KEY);
            NormalAttempts = json.ToInt(NORMAL_ATTEMPTS_KEY);
            JarAttempts = json.ToInt(JAR_ATTEMPTS_KEY);
            TimeAttempts = json.ToInt(TIME_ATTEMPTS_KEY);
        }

        public JSON ToJsonObject()
        {
            JSON json = new JSON();
            json.fields.Add(SCORE_KEY, Score);
            json.fields.Add(STARS_KEY, Stars);
            json.fields.Add(MOVES_KEY, Moves);
            json.fields.Add(TIME_KEY, Time);
            json.fields.Add(NORMAL_ATTEMPTS_KEY, NormalAttempts);
            json.fields.Add(JAR_ATTEMPTS_KEY, JarAttempts);
            json.fields.Add(TIME_ATTEMPTS_KEY, TimeAttempts);
            return json;
        }
    }
}
