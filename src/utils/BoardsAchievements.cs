/*
 * Signs the local user in through UnityEngine.Social, then caches the ids of achievements that are
 * already completed. Scores, progress and UI requests are passed straight to Social.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace utils {
    /// <summary>
    /// Leaderboards and achievements on Google Play Games, through UnityEngine.Social.
    /// </summary>
    internal class BoardsAchievements {
        internal static BoardsAchievements me { get; } = new BoardsAchievements();

        /// <summary>
        /// Filled by Init's achievement load and by reports that reach 100 percent. It stays empty
        /// until sign-in succeeds and the load callback has run.
        /// </summary>
        readonly HashSet<string> _completed = new HashSet<string>();

        internal void Init() {
            Social.localUser.Authenticate((success) => {
                if (!success) return;
                Social.LoadAchievements((achievements) => {
                    foreach (IAchievement achievement in achievements)
                        if (achievement.completed) _completed.Add(achievement.id);
                });
            });
        }

        internal void ReportScore(long score, string boardId) {
            // The result is ignored, so a failed score report is not retried.
            Social.ReportScore(score, boardId, (success) => { });
        }

        internal void ReportAchievement(string id, double percent) {
            Social.ReportProgress(id, percent, (success) => {
                // Only a successful report at 100 percent or more is cached, so partial progress
                // never counts as completed.
                if (success && percent >= 100) _completed.Add(id);
            });
        }

        /// <summary>
        /// Returns false for every id until Init's load has finished.
        /// </summary>
        internal bool CheckAchievementCompleted(string id) {
            return _completed.Contains(id);
        }

        internal void ShowUI(bool achievements) {
            if (achievements)
                Social.ShowAchievementsUI();
            else
                Social.ShowLeaderboardUI();
        }
    }
}
