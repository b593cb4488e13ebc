using System;
using Unity.Notifications.Android;
using data;

namespace utils {
    /// <summary>
    /// Come-back reminders scheduled on the device for when the player stays away.
    /// </summary>
    internal static class LocalNotificationHelper {
        const string CHANNEL_ID = "comeback";
        // Days from now of each reminder, with the text key notifText0, notifText1, ...
        static readonly int[] COMEBACK_DAYS = { 1, 3 };

        internal static void Init() {
            AndroidNotificationCenter.RegisterNotificationChannel(new AndroidNotificationChannel(CHANNEL_ID, "Reminders", "Come-back reminders"));
        }

        internal static void SetComebackMessages() {
            AndroidNotificationCenter.CancelAllScheduledNotifications();
            for (int i = 0; i < COMEBACK_DAYS.Length; i++) {
                AndroidNotificationCenter.SendNotification(new AndroidNotification(
                    Localization.GetItem("notifTitle").text,
                    Localization.GetItem("notifText" + i).text,
                    DateTime.Now.AddDays(COMEBACK_DAYS[i])), CHANNEL_ID);
            }
        }
    }
}
