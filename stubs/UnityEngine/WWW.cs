// Stand-in for UnityEngine.WWW and WWWForm (not Unity): real HTTP through HttpClient. The setting
// GAME_WWW_MAP ("host=127.0.0.1:port,...") sends the code's hosts to the local server stand-in;
// without it the real hosts are asked.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
    /// <summary>
    /// Unlike Unity's WWWForm, this stub has no AddField method. Code fills the fields dictionary
    /// directly, and a second value for a key replaces the first.
    /// </summary>
    public class WWWForm {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
    }

    public class WWW : IDisposable {
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        volatile bool _done;

        public bool isDone => _done;
        public string text { get; private set; } = "";
        public string error { get; private set; }

        public WWW(string url) {
            Send(new HttpRequestMessage(HttpMethod.Get, Map(url)));
        }
        public WWW(string url, WWWForm form) {
            Send(new HttpRequestMessage(HttpMethod.Post, Map(url)) { Content = new FormUrlEncodedContent(form.fields) });
        }

        void Send(HttpRequestMessage req) {
            Task.Run(async () => {
                try {
                    HttpResponseMessage res = await _client.SendAsync(req);
                    text = await res.Content.ReadAsStringAsync();
                    if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
                } catch (Exception e) {
                    error = e.Message;
                }
                _done = true;
            });
        }

        static string Map(string url) {
            var uri = new UriBuilder(url);
            foreach (string pair in (Environment.GetEnvironmentVariable("GAME_WWW_MAP") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)) {
                string[] kv = pair.Split('=');
                if (kv.Length != 2 || !string.Equals(kv[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase)) continue;
                string[] hp = kv[1].Trim().Split(':');
                uri.Scheme = "http";
                uri.Host = hp[0];
                uri.Port = hp.Length > 1 ? int.Parse(hp[1]) : 80;
                break;
            }
            return uri.Uri.ToString();
        }

        public void Dispose() { }
    }
}
