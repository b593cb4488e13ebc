// Stand-in for UnityEngine's components and services (not Unity), plain but working: Camera
// conversions, renderers, materials, animation and sound that keep time, particles, canvas groups,
// 2D colliders with a point raycast, Application, Screen, Resources, Debug and the attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application {
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static readonly List<string> openedUrls = new List<string>();
        public static void OpenURL(string url) => openedUrls.Add(url);

        // The setting GAME_DATA_PATH, or "game-data" under the working folder.
        public static string persistentDataPath {
            get {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "game-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        internal static void Reset() {
            targetFrameRate = -1;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            openedUrls.Clear();
        }
    }

    public static class Screen {
        /// <summary>
        /// Fixed at 1080 by 1920; Unity reports the size of the real screen or window.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public class Camera : Behaviour {
        public bool orthographic = true;
        public float orthographicSize = 5;
        public Color backgroundColor = Color.black;

        /// <summary>
        /// This is the first enabled camera of any tag; Unity's Camera.main is the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);

        float unitsPerPixel => 2 * orthographicSize / Screen.height;

        /// <summary>
        /// This always maps as an orthographic camera, even with orthographic false; Unity projects
        /// through the perspective for such a camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unitsPerPixel, c.y + (p.y - Screen.height / 2f) * unitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p) {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / unitsPerPixel + Screen.width / 2f, (p.y - c.y) / unitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
    }

    public class Renderer : Component {
        public bool enabled = true;
        public Material sharedMaterial;
        /// <summary>
        /// This returns and sets the shared material itself; Unity's getter first gives the
        /// renderer its own copy, so changes made here reach every user of the material.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
    }

    public class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Material : Object {
        Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Material(string name) { this.name = name; SetColor("_Color", Color.white); }
        public Material(Material source) {
            name = source.name;
            _colors = new Dictionary<string, Color>(source._colors);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string prop, Color c) => _colors[prop] = c;
        public Color GetColor(string prop) => _colors.TryGetValue(prop, out Color c) ? c : Color.clear;
        // Nothing is drawn, so a float property has no reader.
        public void SetFloat(string prop, float f) { }

        internal override Object CloneAsset() => new Material(this) { name = name + "(Clone)" };
    }

    public class Sprite : Object { }

    public class TextAsset : Object {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class AnimationClip : Object {
        public float length;
        // Set for a clip that keys its object inactive at its end.
        public bool endsInactive;
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AnimationState {
        internal float start;
        public float time { get { return Time.time - start; } set { start = Time.time - value; } }
    }

    // Keeps the time of the clip that plays; nothing is drawn. With playAutomatically it plays its
    // clip when enabled; a clip that ends inactive turns the object off at its end.
    public class Animation : MonoBehaviour {
        public AnimationClip clip;
        public bool playAutomatically;
        public List<AnimationClip> clips = new List<AnimationClip>();
        [NonSerialized] AnimationClip _playing;
        [NonSerialized] AnimationState _state = new AnimationState();

        /// <summary>
        /// Every name gives the same state; Unity gives null for a clip it does not have.
        /// </summary>
        public AnimationState this[string name] => _state;
        public bool isPlaying => _playing != null && _state.time < _playing.length;

        public bool Play() => Play(clip?.name);
        public bool Play(string name) {
            _playing = clip != null && clip.name == name ? clip : clips.FirstOrDefault(c => c.name == name);
            _state.time = 0;
            return _playing != null;
        }
        public void Stop() => _playing = null;
        public void Sample() { }

        void OnEnable() {
            if (playAutomatically) Play();
        }

        void Update() {
            if (_playing == null || !_playing.endsInactive || isPlaying) return;
            _playing = null;
            gameObject.SetActive(false);
        }
    }

    public class AudioClip : Object {
        public float length { get; }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    // Records what it plays in `played`; nothing sounds.
    public class AudioSource : Behaviour {
        public static readonly List<string> played = new List<string>();
        public AudioClip clip;
        public bool loop;
        [NonSerialized] float _start = float.NegativeInfinity;

        static AudioSource() { Host.Resetting += played.Clear; }

        public bool isPlaying => clip != null && (loop ? _start > float.NegativeInfinity : Time.time - _start < clip.length);
        public void Play() {
            _start = Time.time;
            played.Add(clip?.name);
        }
        public void Stop() => _start = float.NegativeInfinity;
        public void PlayOneShot(AudioClip c) => played.Add(c?.name);
    }

    public class ParticleSystem : Component {
        public float duration = 1;
        [NonSerialized] float _start = float.NegativeInfinity;
        public void Play() => _start = Time.time;
        public bool IsAlive() => Time.time - _start < duration;
    }

    public class CanvasGroup : Behaviour {
        public float alpha = 1;
        public bool interactable = true;
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D {
        public Vector2 offset;
        public Vector2 size = Vector2.one;

        internal bool Contains(Vector2 p) {
            Vector3 s = transform.lossyScale;
            Vector2 half = new Vector2(size.x * Math.Abs(s.x), size.y * Math.Abs(s.y)) / 2;
            Vector2 c = (Vector2)transform.position + Vector2.Scale(offset, s);
            return Math.Abs(p.x - c.x) <= half.x && Math.Abs(p.y - c.y) <= half.y;
        }
    }

    public struct RaycastHit2D {
        public Collider2D collider;
        public Transform transform => collider ? collider.transform : null;
    }

    /// <summary>
    /// The direction is ignored; Unity's Raycast casts along it.
    /// </summary>
    public static class Physics2D {
        // A point test: the first active collider that holds the origin.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) =>
            new RaycastHit2D { collider = Object.FindObjectsOfType<BoxCollider2D>().FirstOrDefault(c => c.enabled && c.Contains(origin)) };
    }

    public static class Resources {
        // Reads <app folder>/Resources/<path>.<any extension>.
        public static T Load<T>(string path) where T : Object {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            // Only a TextAsset is loaded; any other type gives null here, where Unity would load
            // it.
            if (file == null || typeof(T) != typeof(TextAsset)) return null;
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
        }
    }

    // Silent unless GAME_DEBUG is set; exceptions always go to stderr and to Host.errors.
    public static class Debug {
        static bool verbose => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DEBUG"));
        public static void Log(object message) { if (verbose) Console.Error.WriteLine(message); }
        public static void LogWarning(object message) => Log(message);
        public static void LogException(Exception e) {
            Host.errors.Add(e);
            Console.Error.WriteLine(e);
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
