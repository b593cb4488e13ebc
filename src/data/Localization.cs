using System.Collections.Generic;
using UnityEngine;

namespace data {
    /// <summary>
    /// The texts of both languages, read once from Resources/strings: a line a key, written
    /// key, English and Turkish, tab separated; \n in a text is a line break.
    /// </summary>
    internal static class Localization {
        static Dictionary<string, LocalizationItem> _items;

        /// <summary>
        /// Null for an unknown key.
        /// </summary>
        internal static LocalizationItem GetItem(string key) {
            if (_items == null) {
                Load();
            }
            LocalizationItem item;
            return key != null && _items.TryGetValue(key, out item) ? item : null;
        }

        static void Load() {
            _items = new Dictionary<string, LocalizationItem>();
            TextAsset asset = Resources.Load<TextAsset>("strings");
            if (asset == null) {
                return;
            }
            foreach (string line in asset.text.Split('\n')) {
                string[] cols = line.TrimEnd('\r').Replace("\\n", "\n").Split('\t');
                if (cols.Length >= 3) {
                    _items[cols[0]] = new LocalizationItem(cols[1], cols[2]);
                }
            }
        }
    }

    /// <summary>
    /// One text in both languages; text follows the language setting.
    /// </summary>
    internal class LocalizationItem {
        readonly string[] _texts;

        internal LocalizationItem(params string[] texts) {
            _texts = texts;
        }

        internal string text {
            get { return _texts[DataManager.data != null && DataManager.data.settings_lang == 1 ? 1 : 0]; }
        }

        internal string Format(params string[] args) {
            return string.Format(text, args);
        }
    }
}
