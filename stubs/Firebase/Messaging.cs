// Stand-in for Firebase Cloud Messaging (not the real SDK): hands out a token for this run and
// records the topics subscribed to. Nothing is ever delivered.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Messaging {
    public class TokenReceivedEventArgs : EventArgs {
        public string Token { get; }
        internal TokenReceivedEventArgs(string token) { Token = token; }
    }

    public static class FirebaseMessaging {
        // Test record: the topics subscribed to now.
        internal static readonly HashSet<string> topics = new HashSet<string>();
        // Test hook: the device token.
        internal static string token = Guid.NewGuid().ToString("N");

        static FirebaseMessaging() {
            Host.Resetting += () => topics.Clear();
        }

        // A new handler gets the token on the frame thread, at the next frame.
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived {
            add { Host.Post(() => value(null, new TokenReceivedEventArgs(token))); }
            remove { }
        }

        public static void Subscribe(string topic) { topics.Add(topic); }
        public static void Unsubscribe(string topic) { topics.Remove(topic); }
    }
}
