// Stand-in for the Firebase Realtime Database (not the real SDK): a plain local store. Each child
// path is a JSON file under the folder named by GAME_CLOUD_PATH (default <persistentDataPath>/cloud),
// e.g. profiles/<uid>.json. Calls do their work at once and return finished tasks.
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Database {
    public class FirebaseDatabase {
        static FirebaseDatabase _default;
        public static FirebaseDatabase DefaultInstance {
            get { return _default ?? (_default = new FirebaseDatabase()); }
        }

        public DatabaseReference GetReference(string path) {
            return new DatabaseReference(path);
        }
    }

    public class DatabaseReference {
        readonly string _path;

        internal DatabaseReference(string path) {
            _path = path;
        }

        string file {
            get {
                string root = Environment.GetEnvironmentVariable("GAME_CLOUD_PATH");
                if (string.IsNullOrEmpty(root)) {
                    root = Path.Combine(Application.persistentDataPath, "cloud");
                }
                return Path.Combine(root, _path + ".json");
            }
        }

        public DatabaseReference Child(string path) {
            return new DatabaseReference(_path + "/" + path);
        }

        public Task<DataSnapshot> GetValueAsync() {
            try {
                return Task.FromResult(new DataSnapshot(File.Exists(file) ? File.ReadAllText(file) : null));
            }
            catch (Exception e) {
                return Task.FromException<DataSnapshot>(e);
            }
        }

        public Task SetRawJsonValueAsync(string json) {
            try {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // The text is stored as given, without parsing; the Firebase SDK parses it as
                // JSON, so text that is not JSON fails there but not here.
                File.WriteAllText(file, json);
                return Task.CompletedTask;
            }
            catch (Exception e) {
                return Task.FromException(e);
            }
        }
    }

    public class DataSnapshot {
        readonly string _json;

        internal DataSnapshot(string json) {
            _json = json;
        }

        public bool Exists {
            get { return _json != null; }
        }

        public string GetRawJsonValue() {
            return _json;
        }
    }
}
