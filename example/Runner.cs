using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using game;
using game.entities;
using ui;
using ui.display;
using ui.screen;

// The Unity player's part: starts the server stand-in, builds the scene, runs frames and takes typed
// commands as the touch screen, printing after each what the screen shows. The tests drive the same.
internal static class Runner {
    internal const string USAGE = "usage: click <path> | swipe left|right|up|down | tap <col> <row> | wait <seconds> | quit  (';' between commands on a line)";
    const float SETTLE = 0.6f; // seconds run after a click or swipe so that its results show
    static readonly string[] DIRS = { "left", "right", "up", "down" };
    const string TILES = ".-|+x"; // by GridItem.TYPES: None, Line, VertLine, Plus, Cross

    static readonly Stopwatch _clock = Stopwatch.StartNew();
    static Server.GameServer _server;
    static double _nextFrame;
    static float _lastTap = -1;

    // Frames keep to Application.targetFrameRate in real time when set (the program); else they run
    // as fast as they can (the tests).
    internal static bool paced;

    // Points WWW at the server stand-in and the data at a folder unless set, builds the scene and runs
    // until Landing shows; false if it did not within the timeout (seconds of real time).
    internal static bool Start(float timeout = 30) {
        if (Environment.GetEnvironmentVariable("GAME_WWW_MAP") == null) {
            _server = new Server.GameServer();
            int port = _server.Start();
            Environment.SetEnvironmentVariable("GAME_WWW_MAP", "www.mocky.io=127.0.0.1:" + port + ",functions.example=127.0.0.1:" + port);
        }
        if (Environment.GetEnvironmentVariable("GAME_DATA_PATH") == null)
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(AppContext.BaseDirectory, "game-data"));
        Host.Reset();
        _lastTap = -1;
        Scene.Build();
        bool shown = Until(() => UIManager.isReady && IsOpen("Landing"), timeout);
        Wait(SETTLE); // the Starts of what Landing showed run before the first touch
        return shown;
    }

    // Stops the server stand-in that Start started, if any.
    internal static void Stop() {
        if (_server == null) return;
        _server.Stop();
        _server = null;
        Environment.SetEnvironmentVariable("GAME_WWW_MAP", null);
    }

    #region frames
    internal static void Frame() {
        Host.Frame();
        if (!paced) return;
        double now = _clock.Elapsed.TotalSeconds;
        _nextFrame = Math.Max(_nextFrame + 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60), now - 0.1);
        if (_nextFrame > now) Thread.Sleep(TimeSpan.FromSeconds(_nextFrame - now));
    }

    // Runs frames for that many seconds of game time.
    internal static void Wait(float seconds) {
        float end = Time.time + seconds;
        while (Time.time < end) Frame();
    }

    // Runs frames for SETTLE seconds, and while a request holds the UI off (real time, so that it
    // also waits when frames run unpaced) until it is back and has had SETTLE seconds more.
    internal static void Settle() {
        Wait(SETTLE);
        if (!UIManager.me.globalInteraction && Until(() => UIManager.me.globalInteraction, 20)) Wait(SETTLE);
    }

    // Runs frames until done, or false after timeout seconds of real time.
    internal static bool Until(Func<bool> done, float timeout) {
        double end = _clock.Elapsed.TotalSeconds + timeout;
        while (!done()) {
            if (_clock.Elapsed.TotalSeconds > end) return false;
            Frame();
        }
        return true;
    }
    #endregion

    #region input
    // Clicks the UI object at the path under the canvas through the EventSystem; null when it went
    // through, otherwise why not. No frames run.
    internal static string Click(string path) {
        Transform t = Find(Scene.canvas, path);
        if (!t) return "no object at " + path;
        if (!UIManager.me.globalInteraction) return "refused: input is blocked";
        if (!EventSystem.current.Click(t.gameObject)) return "refused: " + path + " is inactive or not interactable";
        return null;
    }

    // Each name is a child's (an active one first), else a child's index, else a deeper descendant's.
    internal static Transform Find(Transform t, string path) {
        foreach (string name in path.Split('/')) {
            int i;
            t = Child(t, name, false) ?? (int.TryParse(name, out i) && i >= 0 && i < t.childCount ? t.GetChild(i) : Child(t, name, true));
            if (t == null) return null;
        }
        return t;
    }

    static Transform Child(Transform t, string name, bool deep) {
        Transform found = null;
        for (int i = 0; i < t.childCount; i++) {
            Transform c = t.GetChild(i);
            Transform hit = c.name == name ? c : deep ? Child(c, name, true) : null;
            if (hit != null && hit.gameObject.activeInHierarchy) return hit;
            if (found == null) found = hit;
        }
        return found;
    }

    // A drag across the board's middle over a few frames; up is toward row 0. False for another word.
    internal static bool Swipe(string dir) {
        int k = Array.IndexOf(DIRS, dir);
        if (k < 0) return false;
        Vector2 step = new[] { new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, -1) }[k] * 0.5f;
        // A tap's release holds the board's SwipeHelper off for the move time.
        Wait(_lastTap + Game.grid.animTime + 0.05f - Time.time);
        int last = Game.grid.size - 1;
        Vector2 middle = (Game.grid.cells[0, 0].transform.position + Game.grid.cells[last, last].transform.position) * 0.5f;
        for (int i = 0; i <= 6; i++) {
            Host.SetMouse(ScreenPoint(middle + step * (i - 3)), i < 6);
            Frame();
        }
        return true;
    }

    // A press and release on the cell, a few frames long so that two make a double tap. While the Hud
    // shows its power-up dots, the tap lands on the cell's dot.
    internal static void Tap(int col, int row) {
        foreach (HudPowerUpCellDot dot in Scene.canvas.Find("Hud/_cellDots").GetComponentsInChildren<HudPowerUpCellDot>()) {
            if (dot.cell && dot.cell.col == col && dot.cell.row == row && dot.gameObject.activeInHierarchy) {
                EventSystem.current.Click(dot.gameObject);
                Frame();
                return;
            }
        }
        Vector2 p = ScreenPoint(Game.grid.cells[col, row].transform.position);
        Host.SetMouse(p, true);
        Frame();
        Host.SetMouse(p, false);
        Frame();
        Frame();
        _lastTap = Time.time;
    }

    static Vector2 ScreenPoint(Vector2 world) {
        return Camera.main.WorldToScreenPoint(world);
    }
    #endregion

    #region screen
    internal static List<ScreenBase> OpenScreens() {
        List<ScreenBase> open = new List<ScreenBase>();
        foreach (Transform t in Scene.canvas) {
            ScreenBase screen = t.GetComponent<ScreenBase>();
            if (screen && t.gameObject.activeSelf) open.Add(screen);
        }
        return open;
    }

    internal static bool IsOpen(string name) {
        return OpenScreens().Exists(s => s.name == name);
    }

    // The board, a row a line: '.' empty, '-' Line, '|' VertLine, '+' Plus, 'x' Cross.
    internal static string[] Board() {
        GridCell[,] cells = Game.grid.cells;
        string[] rows = new string[Game.grid.size];
        for (int r = 0; r < rows.Length; r++) {
            StringBuilder row = new StringBuilder();
            for (int c = 0; c < rows.Length; c++)
                row.Append(TILES[cells[c, r].item ? (int)cells[c, r].item.type : 0]);
            rows[r] = row.ToString();
        }
        return rows;
    }

    // The open screens, the texts shown on each (list rows a line each; a field's text as name=text)
    // and the board when it holds tiles.
    internal static string Show() {
        StringBuilder sb = new StringBuilder();
        List<ScreenBase> open = OpenScreens();
        sb.AppendLine("screens: " + string.Join(", ", open.ConvertAll(s => s.name)));
        foreach (ScreenBase screen in open) {
            List<List<string>> lines = new List<List<string>> { new List<string>() };
            Texts(screen.transform, lines[0], lines, true);
            sb.AppendLine("[" + screen.name + "] " + string.Join(" | ", lines[0]));
            for (int i = 1; i < lines.Count; i++)
                if (lines[i].Count > 0) sb.AppendLine("    " + string.Join(" | ", lines[i]));
        }
        string[] board = Board();
        if (string.Join("", board).Trim('.').Length > 0) {
            sb.AppendLine("board:");
            foreach (string row in board) sb.AppendLine("  " + row);
        }
        return sb.ToString();
    }

    static void Texts(Transform t, List<string> line, List<List<string>> lines, bool named) {
        if (!t.gameObject.activeSelf || t.name == "Popups") return;
        if (t.GetComponent<MissionListItem>() || t.GetComponent<ShopListItem>() || t.GetComponent<BoardListItem>()) {
            lines.Add(line = new List<string>());
            named = false;
        }
        TextWithBg withBg = t.GetComponent<TextWithBg>();
        TMP_Text tmp = t.GetComponent<TMP_Text>();
        Text text = t.GetComponent<Text>();
        string s = withBg ? withBg.text : tmp ? tmp.text : text ? text.text : null;
        if (!string.IsNullOrEmpty(s))
            line.Add((named && t.name.StartsWith("_") ? t.name.Substring(1) + "=" : "") + s.Replace('\n', ' '));
        if (withBg) return; // its two texts are the one above
        foreach (Transform child in t) Texts(child, line, lines, named);
    }
    #endregion

    #region commands
    // Runs a typed line, commands split by ';', writing what the screen shows after each; false
    // once it says quit.
    internal static bool Execute(string line, TextWriter output) {
        foreach (string command in line.Split(';')) {
            string[] a = command.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) continue;
            int col, row;
            float seconds;
            string message = null;
            if (a[0] == "quit" && a.Length == 1) {
                return false;
            } else if (a[0] == "click" && a.Length == 2) {
                message = Click(a[1]);
                if (message == null) Settle();
            } else if (a[0] == "swipe" && a.Length == 2 && Swipe(a[1])) {
                Settle();
            } else if (a[0] == "tap" && a.Length == 3 && int.TryParse(a[1], out col) && int.TryParse(a[2], out row)
                    && col >= 0 && row >= 0 && col < Game.grid.size && row < Game.grid.size) {
                Tap(col, row);
            } else if (a[0] == "wait" && a.Length == 2 && float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) {
                Wait(seconds);
            } else {
                output.WriteLine(USAGE);
                continue;
            }
            if (message != null) output.WriteLine(message);
            output.Write(Show());
        }
        return true;
    }

    // The program: starts, then plays on in real time while it waits for lines; the end of the input
    // quits. Lines are echoed when they don't come from a terminal.
    internal static void Run(TextReader input, TextWriter output) {
        if (!Start()) output.WriteLine("Landing did not show in time");
        output.Write(Show());
        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() => {
            string l;
            while ((l = input.ReadLine()) != null) lines.Add(l);
            lines.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();
        bool echo = input != Console.In || Console.IsInputRedirected;
        while (!lines.IsCompleted) {
            string l;
            if (!lines.TryTake(out l)) {
                Frame();
                continue;
            }
            if (echo) output.WriteLine("> " + l);
            if (!Execute(l, output)) break;
        }
        Stop();
    }
    #endregion
}
