// Stand-in for the Unity engine's Social API (UnityEngine.Social and UnityEngine.SocialPlatforms): the active
// platform is the engine's own (GameCenter on iOS, a local one elsewhere) until a plugin such as Google Play Games
// activates itself. Signing in succeeds for the local player named by the setting UNITY_GAMES_PLAYER or by a test
// (LocalUser.PlayerName), else it reports failure (cancelled); reported achievements are recorded on the platform.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportProgress(string achievementID, double progress, Action<bool> callback);
    }

    /// <summary>The device's game-services account, signed in when a local player is named.</summary>
    public class LocalUser : ILocalUser
    {
        /// <summary>The local player that signing in accepts: the setting UNITY_GAMES_PLAYER unless a test sets another (null: none, sign-in is cancelled).</summary>
        public static string PlayerName { get; set; } = Environment.GetEnvironmentVariable("UNITY_GAMES_PLAYER");

        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = !string.IsNullOrEmpty(PlayerName);
            Debug.Log("[Social] sign-in " + (authenticated ? "of " + PlayerName : "cancelled"));
            if (callback != null)
            {
                callback(authenticated);
            }
        }
    }

    /// <summary>The engine's own platform (GameCenter on iOS): records the progress reported for each achievement.</summary>
    public class Local : ISocialPlatform
    {
        private readonly LocalUser _localUser = new LocalUser();

        /// <summary>The last progress (0..100) reported for each achievement while signed in.</summary>
        public readonly Dictionary<string, double> Progress = new Dictionary<string, double>();

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool reported = _localUser.authenticated;
            if (reported)
            {
                Progress[achievementID] = progress;
            }
            if (callback != null)
            {
                callback(reported);
            }
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform _active;

        public static ISocialPlatform Active
        {
            get
            {
                if (_active == null)
                {
                    _active = new Local();
                }
                return _active;
            }
            set { _active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }
    }
}
