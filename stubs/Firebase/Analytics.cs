// Stand-in for Firebase Analytics (not the real SDK): records each logged event.
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Analytics {
    public static class FirebaseAnalytics {
        // Test record: "<event> <parameter>=<value>" per event, in order.
        internal static readonly List<string> logged = new List<string>();

        static FirebaseAnalytics() {
            Host.Resetting += () => logged.Clear();
        }

        public static void LogEvent(string name, string parameterName, string parameterValue) {
            logged.Add(name + " " + parameterName + "=" + parameterValue);
        }

        public static void LogEvent(string name, string parameterName, long parameterValue) {
            logged.Add(name + " " + parameterName + "=" + parameterValue);
        }
    }
}
