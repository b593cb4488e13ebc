// Stand-in for AClockworkBerry's ScreenLogger (not the real asset): the on-screen log overlay.
// Nothing is drawn; it only keeps its two switches.
using UnityEngine;

namespace AClockworkBerry {
    public class ScreenLogger {
        public static ScreenLogger Instance { get; private set; } = new ScreenLogger();

        static ScreenLogger() {
            Host.Resetting += () => Instance = new ScreenLogger();
        }

        public bool enabled = true;
        public bool ShowLog = true;
    }
}
