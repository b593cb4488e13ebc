// Stand-in for UnityEngine.WWW and WWWForm (not Unity): real HTTP through HttpClient. The setting
// GAME_WWW_MAP ("host=127.0.0.1:port,...") sends the code's hosts to the local server stand-in;
// without it the real hosts are asked.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
    public class WWWForm {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string name, string value) => fields[name] = value;
    }

    public class WWW : IDisposable {
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        volatile bool _done;

        public string url { get; }
        public bool isDone => _done;
        public string text { get; private set; } = "";
        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) {
            this.url = url;
            Send(new HttpRequestMessage(HttpMethod.Post, Map(url)) { Content = new FormUrlEncodedContent(form.fields) });
        }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
            this.url = url;
            var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Map(url));
            if (postData != null) req.Content = new ByteArrayContent(postData);
            if (headers != null) foreach (var h in headers) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
            Send(req);
        }

        void Send(HttpRequestMessage req) {
            Task.Run(async () => {
                try {
                    HttpResponseMessage res = await _client.SendAsync(req);
                    bytes = await res.Content.ReadAsByteArrayAsync();
                    text = Encoding.UTF8.GetString(bytes);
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
