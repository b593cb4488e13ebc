using System;
using System.IO;
using System.Threading.Tasks;
using Firebase.Database;
using UnityEngine;
using UnityEngine.Events;
using utils;

namespace data {
    /// <summary>
    /// Loads the profile; once auto-saving, writes it every few seconds when it has changed, and a few
    /// seconds after a change is marked. Keeps the signed-in user's copy in the cloud database when
    /// cloud save is on.
    /// </summary>
    internal static class DataManager {
        const string FILE_NAME = "profile.json";
        const string DB_PROFILES = "profiles";
        const float SAVE_DELAY = 3f;

        internal static ProfileData data { get; private set; }
        internal static event Action OnUpdated = () => { };

        static bool _autoSaving;
        static bool _saveScheduled;
        // The profile's JSON as last read or written.
        static string _savedJson;

        static string filePath {
            get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
        }

        static DatabaseReference userRef {
            get { return FirebaseDatabase.DefaultInstance.GetReference(DB_PROFILES).Child(AuthHelper.me.user.userId); }
        }

        internal static void Load(Action done) {
            _autoSaving = _saveScheduled = false;
            _savedJson = null;
            data = null;
            try {
                if (File.Exists(filePath)) {
                    _savedJson = File.ReadAllText(filePath);
                    data = JsonUtility.FromJson<ProfileData>(_savedJson);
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
            Utils.WaitAndRun(SAVE_DELAY, AutoSave);
        }

        static void AutoSave() {
            Save();
            Utils.WaitAndRun(SAVE_DELAY, AutoSave);
        }

        internal static void MarkForSave() {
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

        // Writes the profile, with the board of a running game as it stands, when it differs from
        // what was last read or written.
        static void Save() {
            _saveScheduled = false;
            if (!game.Game.me.stopped) {
                data.SetCurrentGrid();
            }
            string json = JsonUtility.ToJson(data);
            if (json == _savedJson) {
                return;
            }
            _savedJson = json;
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
