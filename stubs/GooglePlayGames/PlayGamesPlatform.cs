// Stand-in for Google Play Games for Unity (GooglePlayGames, GooglePlayGames.BasicApi): no Google services here.
// Activate makes it the active Social platform; signing in is the engine stand-in's LocalUser (the local player
// named by UNITY_GAMES_PLAYER or a test); while signed in, unlocked progress and achievement increments are recorded;
// each report is printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform _instance;

        private readonly LocalUser _localUser = new LocalUser();

        /// <summary>The last progress (0..100) reported for each achievement while signed in.</summary>
        public readonly Dictionary<string, double> Progress = new Dictionary<string, double>();

        /// <summary>The steps added to each incremental achievement while signed in.</summary>
        public readonly Dictionary<string, int> Steps = new Dictionary<string, int>();

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (_instance == null)
                {
                    InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
                }
                return _instance;
            }
        }

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            _instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool reported = _localUser.authenticated;
            if (reported)
            {
                Progress[achievementID] = progress;
            }
            Debug.Log("[PlayGames] achievement " + achievementID + " progress " + progress.ToString(CultureInfo.InvariantCulture) + (reported ? "" : ": not signed in"));
            if (callback != null)
            {
                callback(reported);
            }
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            bool reported = _localUser.authenticated;
            if (reported)
            {
                int done;
                Steps.TryGetValue(achievementID, out done);
                Steps[achievementID] = done + steps;
            }
            Debug.Log("[PlayGames] achievement " + achievementID + " incremented by " + steps + (reported ? "" : ": not signed in"));
            if (callback != null)
            {
                callback(reported);
            }
        }
    }
}
