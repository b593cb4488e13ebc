// Stand-in for the game's web server (not the real one): a small HTTP server on 127.0.0.1 for the
// connectivity check (/v2/5ad867a63000000f00e5879f answers "yay!"), the server time (/servertime,
// Unix seconds) and the leaderboards (/leaderboards?token=..&u=<uid>, BoardServiceData JSON built
// from Server/leaderboards.json). WWW reaches it through GAME_WWW_MAP.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace Server {
    public class GameServer {
        class Item {
            public string uid;
            public string displayName;
            public long bestScore;
            public int change;
        }

        // The data file: the daily, weekly and monthly boards in full, in any order.
        class Boards {
            public int[] giftAmounts;
            public int minBoardGiftSize;
            public int maxBoardSize;
            public List<Item>[] boards;
        }

        static readonly JsonSerializerOptions JSON = new JsonSerializerOptions {
            IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping // names as they are, for JsonUtility
        };

        readonly int _port;
        TcpListener _listener;

        // Port 0 takes a free one.
        public GameServer(int port = 0) {
            _port = port;
        }

        // Returns the port it listens on.
        public int Start() {
            _listener = new TcpListener(IPAddress.Loopback, _port);
            _listener.Start();
            Task.Run(Accept);
            return ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        public void Stop() {
            _listener.Stop();
        }

        async Task Accept() {
            while (true) {
                TcpClient client;
                try {
                    client = await _listener.AcceptTcpClientAsync();
                } catch (Exception) {
                    return; // stopped
                }
                _ = Task.Run(() => Answer(client));
            }
        }

        static void Answer(TcpClient client) {
            using (client) {
                try {
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string[] request = (reader.ReadLine() ?? string.Empty).Split(' ');
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { } // headers
                    string body = request.Length > 1 ? Route(request[1]) : null;
                    byte[] content = Encoding.UTF8.GetBytes(body ?? "not found");
                    byte[] head = Encoding.ASCII.GetBytes((body != null ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found")
                        + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(content, 0, content.Length);
                } catch (IOException) {
                    // the client went away
                }
            }
        }

        // The answer's body, or null for an unknown path.
        static string Route(string target) {
            string[] parts = target.Split(new[] { '?' }, 2);
            switch (parts[0]) {
                case "/v2/5ad867a63000000f00e5879f":
                    return "yay!";
                case "/servertime":
                    return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
                case "/leaderboards":
                    return Leaderboards(Query(parts.Length > 1 ? parts[1] : string.Empty, "u"));
                default:
                    return null;
            }
        }

        static string Query(string query, string name) {
            foreach (string pair in query.Split('&')) {
                string[] kv = pair.Split(new[] { '=' }, 2);
                if (kv[0] == name && kv.Length > 1) return Uri.UnescapeDataString(kv[1]);
            }
            return null;
        }

        static string Leaderboards(string uid) {
            Boards data = JsonSerializer.Deserialize<Boards>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Server", "leaderboards.json")), JSON);
            List<Item>[] boards = data.boards.Select(board => board.OrderByDescending(item => item.bestScore).ToList()).ToArray();
            // The user's score on each board, when the user is on one; 0 on a board without them.
            List<long> user = new List<long>();
            if (uid != null && boards.Any(board => board.Any(item => item.uid == uid))) {
                user = boards.Select(board => board.FirstOrDefault(item => item.uid == uid)?.bestScore ?? 0).ToList();
            }
            DateTime today = DateTime.UtcNow.Date;
            DateTime[] starts = {
                today,
                today.AddDays(-(((int)today.DayOfWeek + 6) % 7)), // Monday
                new DateTime(today.Year, today.Month, 1)
            };
            return JsonSerializer.Serialize(new {
                board0 = boards[0].Take(data.maxBoardSize).ToList(),
                board1 = boards[1].Take(data.maxBoardSize).ToList(),
                board2 = boards[2].Take(data.maxBoardSize).ToList(),
                giftAmounts = data.giftAmounts,
                dates = starts.Select(start => start.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)).ToArray(),
                user = user,
                minBoardGiftSize = data.minBoardGiftSize,
                maxBoardSize = data.maxBoardSize
            }, JSON);
        }
    }
}
