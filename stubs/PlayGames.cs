// Stand-in for Google Play Games and Unity's Social API (sign-in, achievements, leaderboards):
// Activate puts the platform behind Social; Authenticate signs in a local player; reports are kept
// per id and answered true once signed in; the Show...UI calls print what is kept. The types that
// the plugin's interfaces in src name are bare declarations.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Social
    {
        internal static GooglePlayGames.PlayGamesPlatform Active;

        public static GooglePlayGames.PlayGamesPlatform localUser => Active ?? new GooglePlayGames.PlayGamesPlatform();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) =>
            Report(achievementID, progress, callback);

        public static void ReportScore(long score, string board, Action<bool> callback) => Report(board, score, callback);

        static void Report(string id, double value, Action<bool> callback)
        {
            bool ok = Active != null && Active.authenticated;
            if (ok) Active.reported[id] = value;
            callback(ok);
        }

        public static void ShowAchievementsUI() => Show();

        public static void ShowLeaderboardUI() => Show();

        static void Show()
        {
            foreach (KeyValuePair<string, double> kept in Active?.reported ?? new Dictionary<string, double>())
                Console.WriteLine($"Play Games {kept.Key}: {kept.Value}");
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        internal bool authenticated;
        internal readonly Dictionary<string, double> reported = new Dictionary<string, double>();
        static PlayGamesPlatform instance;

        public static bool DebugLogEnabled;

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) =>
            instance ??= new PlayGamesPlatform();

        public static PlayGamesPlatform Activate() => UnityEngine.Social.Active = instance ??= new PlayGamesPlatform();

        internal static void Forget() => instance = UnityEngine.Social.Active = null;

        /// <summary>Signs in a local player; false until the platform is active.</summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = UnityEngine.Social.Active == this;
            callback(authenticated);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }

    public enum CommonStatusCodes { }
    public class PlayerStats { }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration { }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public class Status { }
    public class PendingResult<R> { }
    public class GoogleApiClient { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject { }
}
