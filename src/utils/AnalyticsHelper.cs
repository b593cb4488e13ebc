/*
 * Sends Firebase analytics events through one shared instance, each call logging a single event
 * with one named parameter.
 */
using Firebase.Analytics;

namespace utils {
    /// <summary>
    /// One analytics event per call, named "&lt;category&gt;_&lt;action&gt;" with the value as its parameter.
    /// </summary>
    internal class AnalyticsHelper {
        internal static AnalyticsHelper me { get; } = new AnalyticsHelper();

        internal void Game(string action, string value) {
            FirebaseAnalytics.LogEvent("game_" + action, "value", value);
        }

        internal void Game(string action, int value) {
            FirebaseAnalytics.LogEvent("game_" + action, "value", value);
        }

        internal void Social(string action, string value) {
            FirebaseAnalytics.LogEvent("social_" + action, "value", value);
        }

        /// <summary>
        /// Unlike the other methods, this one uses the fixed event name "screen_view" and puts the
        /// screen name in the parameter.
        /// </summary>
        internal void Screen(string name) {
            FirebaseAnalytics.LogEvent("screen_view", "screen_name", name);
        }

        /// <summary>
        /// The result goes into the event name and the item into the parameter, so each result is
        /// logged as its own event.
        /// </summary>
        internal void Purchase(string item, string result) {
            FirebaseAnalytics.LogEvent("purchase_" + result, "item", item);
        }

        internal void Ads(string type, string result) {
            FirebaseAnalytics.LogEvent("ads_" + type, "result", result);
        }
    }
}
