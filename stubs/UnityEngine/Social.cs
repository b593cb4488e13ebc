// Stand-in for UnityEngine.Social with the Google Play Games platform behind it (not the real
// plugin): the local player always signs in; scores and achievement progress are kept (the best of
// each) in <persistentDataPath>/playgames.txt; the board and achievement screens are recorded.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms {
    public interface ILocalUser {
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement {
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
    }
}

namespace UnityEngine {
    public static class Social {
        // Test record: "achievements" or "leaderboard" per screen shown, in order.
        internal static readonly List<string> shownUI = new List<string>();

        const string ACHIEVEMENT = "achievement ", BOARD = "leaderboard ";
        static readonly LocalUser _localUser = new LocalUser();

        static Social() {
            Host.Resetting += () => shownUI.Clear();
        }

        public static ILocalUser localUser => _localUser;

        public static void ReportScore(long score, string board, Action<bool> callback) {
            Keep(BOARD + board, score);
            callback(true);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) {
            Keep(ACHIEVEMENT + achievementID, progress);
            callback(true);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback) {
            callback(Read().Where(kept => kept.Key.StartsWith(ACHIEVEMENT))
                .Select(kept => (IAchievement)new Achievement(kept.Key.Substring(ACHIEVEMENT.Length), kept.Value)).ToArray());
        }

        public static void ShowAchievementsUI() { shownUI.Add("achievements"); }
        public static void ShowLeaderboardUI() { shownUI.Add("leaderboard"); }

        // Test hook: what the player's account holds, "achievement <id>" or "leaderboard <id>" to the best value.
        internal static Dictionary<string, double> Read() {
            Dictionary<string, double> kept = new Dictionary<string, double>();
            if (File.Exists(FilePath))
                foreach (string line in File.ReadAllLines(FilePath)) {
                    int at = line.LastIndexOf('=');
                    kept[line.Substring(0, at)] = double.Parse(line.Substring(at + 1), CultureInfo.InvariantCulture);
                }
            return kept;
        }

        static string FilePath => Path.Combine(Application.persistentDataPath, "playgames.txt");

        static void Keep(string key, double value) {
            Dictionary<string, double> kept = Read();
            if (kept.TryGetValue(key, out double best) && best >= value) return;
            kept[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, kept.Select(k => k.Key + "=" + k.Value.ToString(CultureInfo.InvariantCulture)));
        }

        class LocalUser : ILocalUser {
            public void Authenticate(Action<bool> callback) {
                callback(true);
            }
        }

        class Achievement : IAchievement {
            public string id { get; }
            public double percentCompleted { get; }
            public bool completed => percentCompleted >= 100;
            internal Achievement(string id, double percent) { this.id = id; percentCompleted = percent; }
        }
    }
}
