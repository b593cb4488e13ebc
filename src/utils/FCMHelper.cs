using Firebase.Messaging;
using data;

namespace utils {
    /// <summary>
    /// Push messages: keeps the device token and subscribes to the topic of the current language
    /// only.
    /// </summary>
    internal class FCMHelper {
        // Indexed by DataManager.data.settings_lang.
        static readonly string[] LANG_TOPICS = { "lang_en", "lang_tr" };

        internal static FCMHelper me { get; } = new FCMHelper();

        internal string currentToken { get; private set; }

        internal void Init() {
            FirebaseMessaging.TokenReceived += (sender, e) => currentToken = e.Token;
            LangSubscription();
        }

        internal void LangSubscription() {
            for (int i = 0; i < LANG_TOPICS.Length; i++) {
                if (i == DataManager.data.settings_lang)
                    FirebaseMessaging.Subscribe(LANG_TOPICS[i]);
                else
                    FirebaseMessaging.Unsubscribe(LANG_TOPICS[i]);
            }
        }
    }
}
