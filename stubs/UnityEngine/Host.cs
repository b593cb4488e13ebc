// Stand-in for the Unity player loop (not Unity): Host runs one frame at a time for the start and the
// tests (Start, FixedUpdate, Update, coroutines, tweens, LateUpdate, end of frame) and feeds the mouse.
// Also Coroutine and the yield instructions, Time and Input.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Host {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<MonoBehaviour> _toStart = new List<MonoBehaviour>();
        static readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static int _loading;

        // Exceptions thrown by the game's code, logged as Unity logs them and kept for the tests.
        public static readonly List<Exception> errors = new List<Exception>();

        internal static event Action<float> Ticking;
        internal static event Action Resetting;

        // Builds a scene: Awake and OnEnable wait until everything is built, then run root by root.
        public static void Load(Action build) {
            _loading++;
            try { build(); }
            finally { _loading--; }
            if (_loading == 0)
                foreach (GameObject g in objects.ToList())
                    if (g && g.transform.parent == null && g.activeInHierarchy) Activated(g);
        }

        public static void Frame() {
            // Every frame advances time by a fixed step of one over Application.targetFrameRate,
            // or 1/60 when that is not positive, unlike Unity, which measures the real time the
            // frame took.
            float dt = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            Time.Advance(dt);
            while (_posted.TryDequeue(out Action a)) Run(a);
            while (_toStart.Count > 0) {
                var list = _toStart.ToList();
                _toStart.Clear();
                foreach (MonoBehaviour mb in list)
                    if (mb && !mb.started && mb.live) { mb.started = true; Call(mb, "Start"); }
            }
            // FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or more
            // times per frame to keep pace with Time.fixedDeltaTime.
            Each("FixedUpdate");
            Each("Update");
            StepCoroutines(false);
            Run(() => Ticking?.Invoke(dt));
            Each("LateUpdate");
            UI.Graphic.RebuildDirty();
            StepCoroutines(true);
            foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            Input.EndFrame();
        }

        public static void SetMouse(Vector2 screenPos, bool down) => Input.Set(screenPos, down);

        // Thread-safe: runs the action on the frame thread at the next frame.
        public static void Post(Action a) => _posted.Enqueue(a);

        public static void Reset() {
            foreach (GameObject g in objects.ToList()) if (g.transform.parent == null) DestroyNow(g);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            _toStart.Clear();
            while (_posted.TryDequeue(out _)) { }
            errors.Clear();
            Time.Reset();
            Input.Set(Vector2.zero, false);
            Input.EndFrame();
            Application.Reset();
            Resetting?.Invoke();
        }

        static void Each(string method) {
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (mb && mb.started && mb.live) Call(mb, method);
        }

        internal static void Run(Action a) {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Call(MonoBehaviour mb, string name) {
            Type type = mb.GetType();
            if (!_methods.TryGetValue((type, name), out MethodInfo m)) {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                _methods[(type, name)] = m;
            }
            if (m == null) return;
            try { m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Wake(Component c) {
            if (_loading > 0 || !(c is MonoBehaviour mb)) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            Enable(mb);
        }

        internal static void Enable(MonoBehaviour mb) {
            if (mb.live || !mb.enabled || !mb.gameObject.activeInHierarchy) return;
            mb.live = true;
            Call(mb, "OnEnable");
            if (!mb.started) _toStart.Add(mb);
        }

        internal static void Disable(MonoBehaviour mb) {
            if (!mb.live) return;
            mb.live = false;
            Call(mb, "OnDisable");
        }

        internal static void Activated(GameObject g) {
            if (_loading > 0) return;
            foreach (Component c in g.components.ToList())
                if (g.activeInHierarchy && c) Wake(c);
            foreach (Transform t in g.transform.children.ToList())
                if (t.gameObject.activeInHierarchy) Activated(t.gameObject);
        }

        internal static void Deactivated(GameObject g) {
            foreach (Component c in g.components.ToList())
                if (c is MonoBehaviour mb && !g.activeInHierarchy) Disable(mb);
            foreach (Transform t in g.transform.children.ToList()) Deactivated(t.gameObject);
            foreach (Coroutine co in coroutines)
                if (co.owner.gameObject == g) co.done = true;
        }

        static void DestroyNow(Object o) {
            if (o.destroyed) return;
            if (o is GameObject g) {
                if (g.activeInHierarchy) {
                    g.SetActive(false);
                }
                foreach (Transform t in g.transform.children.ToList()) DestroyNow(t.gameObject);
                foreach (Component c in g.components.ToList()) DestroyNow(c);
                g.transform.Attach(null);
                objects.Remove(g);
            } else if (o is Component c) {
                if (c is MonoBehaviour mb) {
                    Disable(mb);
                    if (mb.awoken) Call(mb, "OnDestroy");
                    behaviours.Remove(mb);
                }
                if (!(c is Transform)) c.gameObject.components.Remove(c);
            }
            o.destroyed = true;
        }

        static void StepCoroutines(bool endOfFrame) {
            foreach (Coroutine co in coroutines.ToList()) {
                if (!co.done && !(co.owner && co.owner.gameObject.activeInHierarchy)) co.done = true;
                if (!co.done && co.Ready(endOfFrame)) co.Step();
            }
            coroutines.RemoveAll(c => c.done);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction {
        internal readonly MonoBehaviour owner;
        internal bool done;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        object _wait;
        float _resumeAt;
        int _lastFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            this.owner = owner;
            _stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame) {
            if (endOfFrame || _wait is WaitForEndOfFrame) return endOfFrame && _wait is WaitForEndOfFrame;
            if (_lastFrame == Time.frameCount) return false;
            switch (_wait) {
                case WaitForSeconds _: return Time.time >= _resumeAt;
                case WaitUntil u: return u.predicate();
                case WWW w: return w.isDone;
                case Coroutine c: return c.done;
                default: return true;
            }
        }

        internal void Step() {
            _lastFrame = Time.frameCount;
            while (!done) {
                IEnumerator top = _stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!moved) {
                    _stack.Pop();
                    if (_stack.Count == 0) done = true;
                    continue;
                }
                if (top.Current is IEnumerator nested) { _stack.Push(nested); continue; }
                _wait = top.Current;
                if (_wait is WaitForSeconds w) _resumeAt = Time.time + w.seconds;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitUntil : YieldInstruction {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public static class Time {
        static readonly Stopwatch _clock = Stopwatch.StartNew();
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Fixed at 0.02 and read-only in this stub, while Unity lets the game set it.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)_clock.Elapsed.TotalSeconds;

        internal static void Advance(float dt) { deltaTime = dt; time += dt; frameCount++; }
        internal static void Reset() { time = deltaTime = 0; frameCount = 0; }
    }

    // Mouse input as the host sets it; a press or release shows for one frame.
    public static class Input {
        static bool _held, _down, _up;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 is tracked, so any other button always reads false, unlike Unity, which
        /// also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && _held;
        public static bool GetMouseButtonDown(int button) => button == 0 && _down;
        public static bool GetMouseButtonUp(int button) => button == 0 && _up;

        internal static void Set(Vector2 pos, bool down) {
            mousePosition = pos;
            if (down && !_held) _down = true;
            if (!down && _held) _up = true;
            _held = down;
        }
        internal static void EndFrame() { _down = _up = false; }
    }
}
