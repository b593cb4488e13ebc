// Stand-in for Unity Mobile Notifications on Android (not the real package): the device's
// scheduler, which records the channels registered and the notifications scheduled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Notifications.Android {
    public class AndroidNotificationChannel {
        public string Id, Name, Description;
        public AndroidNotificationChannel(string id, string name, string description) {
            Id = id; Name = name; Description = description;
        }
    }

    public struct AndroidNotification {
        public string Title, Text;
        public DateTime FireTime;
        public AndroidNotification(string title, string text, DateTime fireTime) {
            Title = title; Text = text; FireTime = fireTime;
        }
    }

    public static class AndroidNotificationCenter {
        // Test records: the channels by id; the notifications waiting, with their channel id.
        internal static readonly Dictionary<string, AndroidNotificationChannel> channels = new Dictionary<string, AndroidNotificationChannel>();
        internal static readonly List<(AndroidNotification notification, string channelId)> scheduled = new List<(AndroidNotification, string)>();

        static AndroidNotificationCenter() {
            Host.Resetting += () => { channels.Clear(); scheduled.Clear(); };
        }

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel) {
            channels[channel.Id] = channel;
        }

        // Returns the notification's id; a channel that was never registered takes nothing (-1).
        public static int SendNotification(AndroidNotification notification, string channelId) {
            if (!channels.ContainsKey(channelId)) return -1;
            scheduled.Add((notification, channelId));
            return scheduled.Count - 1;
        }

        public static void CancelAllScheduledNotifications() {
            scheduled.Clear();
        }
    }
}
