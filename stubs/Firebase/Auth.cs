// Stand-in for Firebase Auth with its Facebook and Google sign-in (not the real SDK): signs in the
// local account that the setting GAME_ACCOUNT names ("<uid>|<display name>") and fails when it is
// unset. The signed-in user is kept between runs in <persistentDataPath>/auth.txt. Calls do their
// work at once and return finished tasks.
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Auth {
    public class FirebaseUser {
        public string UserId { get; }
        public string DisplayName { get; }

        internal FirebaseUser(string userId, string displayName) {
            UserId = userId;
            DisplayName = displayName;
        }

        // "<uid>|<display name>"; null when there is no uid.
        internal static FirebaseUser Parse(string account) {
            string[] parts = (account ?? string.Empty).Split(new[] { '|' }, 2);
            return parts[0].Length == 0 ? null : new FirebaseUser(parts[0], parts.Length > 1 ? parts[1] : string.Empty);
        }
    }

    // The local account needs no token from the Facebook or Google login.
    public class Credential { }

    public static class FacebookAuthProvider {
        public static Credential GetCredential() { return new Credential(); }
    }

    public static class GoogleAuthProvider {
        public static Credential GetCredential() { return new Credential(); }
    }

    public class FirebaseAuth {
        static FirebaseAuth _default;

        static FirebaseAuth() {
            Host.Resetting += () => _default = null;
        }

        public static FirebaseAuth DefaultInstance {
            get { return _default ?? (_default = new FirebaseAuth()); }
        }

        static string file {
            get { return Path.Combine(Application.persistentDataPath, "auth.txt"); }
        }

        public FirebaseUser CurrentUser { get; private set; }

        FirebaseAuth() {
            CurrentUser = File.Exists(file) ? FirebaseUser.Parse(File.ReadAllText(file)) : null;
        }

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential) {
            FirebaseUser user = FirebaseUser.Parse(Environment.GetEnvironmentVariable("GAME_ACCOUNT"));
            if (user == null) {
                return Task.FromException<FirebaseUser>(new InvalidOperationException("GAME_ACCOUNT names no account"));
            }
            CurrentUser = user;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, user.UserId + "|" + user.DisplayName);
            return Task.FromResult(user);
        }

        public void SignOut() {
            CurrentUser = null;
            File.Delete(file);
        }
    }
}
