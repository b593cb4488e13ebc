using System;
using System.IO;
using System.Threading.Tasks;
using Firebase.Database;
using UnityEngine;
using UnityEngine.Events;
using utils;

namespace data {
    /// <summary>
    /// Loads the profile, writes it a few seconds after a change is marked, and keeps the signed-in
    /// user's copy in the cloud database when cloud save is on.
    /// </summary>
    internal static class DataManager {
        const string FILE_NAME = "profile.json";
        const string DB_PROFILES = "profiles";
        const float SAVE_DELAY = 3f;

        internal static ProfileData data { get; private set; }
        internal static event Action OnUpdated = () => { };

        static bool _autoSaving;
        static bool _marked;
        static bool _saveScheduled;

        static string filePath {
            get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
        }

        static DatabaseReference userRef {
            get { return FirebaseDatabase.DefaultInstance.GetReference(DB_PROFILES).Child(AuthHelper.me.user.userId); }
        }

        internal static void Load(Action done) {
            _autoSaving = _marked = _saveScheduled = false;
            data = null;
            try {
                if (File.Exists(filePath)) {
                    data = JsonUtility.FromJson<ProfileData>(File.ReadAllText(filePath));
                }
            }
            catch (Exception e) {
                Main.Log("Profile load failed: " + e.Message, true);
            }
            if (data == null) {
                data = new ProfileData();
                data.firstRun = true;
            }
            done();
        }

        internal static void StartAutoSaving() {
            _autoSaving = true;
            if (_marked) {
                ScheduleSave();
            }
        }

        internal static void MarkForSave() {
            _marked = true;
            if (_autoSaving) {
                ScheduleSave();
            }
        }

        internal static void FireUpdate() {
            OnUpdated();
        }

        /// <summary>
        /// Takes the signed-in user's profile from the cloud database when it has one, otherwise
        /// sends the local one there. done(false) when nobody is signed in or the database fails.
        /// </summary>
        internal static void LoadServerData(Action<bool> done) {
            if (AuthHelper.me.user == null) {
                done(false);
                return;
            }
            Task<DataSnapshot> get = userRef.GetValueAsync();
            Utils.WhenCompleted(get, () => {
                if (get.IsFaulted || get.IsCanceled) {
                    done(false);
                    return;
                }
                if (!get.Result.Exists) {
                    Task set = userRef.SetRawJsonValueAsync(JsonUtility.ToJson(data));
                    Utils.WhenCompleted(set, () => done(set.Status == TaskStatus.RanToCompletion));
                    return;
                }
                ProfileData server = JsonUtility.FromJson<ProfileData>(get.Result.GetRawJsonValue());
                server.Init();
                data = server;
                MarkForSave();
                FireUpdate();
                done(true);
            });
        }

        static void ScheduleSave() {
            if (_saveScheduled) {
                return;
            }
            _saveScheduled = true;
            Utils.WaitAndRun(SAVE_DELAY, Save);
        }

        static void Save() {
            _saveScheduled = false;
            if (!_marked) {
                return;
            }
            _marked = false;
            string json = JsonUtility.ToJson(data);
            try {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(filePath, json);
            }
            catch (Exception e) {
                Main.Log("Profile save failed: " + e.Message, true);
            }
            if (data.settings_cloudSave && AuthHelper.me.user != null) {
                userRef.SetRawJsonValueAsync(json);
            }
        }
    }
}
