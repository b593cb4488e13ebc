// Stand-in for Unity Ads (not the real SDK): shows nothing, records what it was asked to show, and
// reports a rewarded video as watched to its end. Ads need a network connection.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        // Test record: the placement ids shown, in order.
        internal static readonly List<string> shown = new List<string>();

        static Advertisement() {
            Host.Resetting += () => shown.Clear();
        }

        public static bool IsReady(string placementId) {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        // The result comes on the frame thread, at the next frame.
        public static void Show(string placementId, ShowOptions options = null) {
            shown.Add(placementId);
            if (options?.resultCallback != null)
                Host.Post(() => options.resultCallback(ShowResult.Finished));
        }

        // Nothing is shown.
        public static class Banner {
            public static void Show(string placementId) { }
            public static void Hide() { }
        }
    }
}
