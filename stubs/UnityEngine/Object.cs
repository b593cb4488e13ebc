// Stand-in for UnityEngine's object model (not Unity): Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and RectTransform, with Unity's lifecycle (Awake, OnEnable, Start, Update,
// OnDisable, OnDestroy) driven by Host, and Instantiate copying a hierarchy with its references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string _name;
        static int _lastId;
        [NonSerialized] readonly int _id = ++_lastId;

        public virtual string name { get { return _name; } set { _name = value; } }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => _id;
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object {
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null) return (T)original.CloneAsset();
            var map = new Dictionary<Object, Object>();
            GameObject copy = Cloner.CopyTree(go, map);
            copy.name = go.name + "(Clone)";
            if (parent != null) copy.transform.Attach(parent);
            Host.Activated(copy);
            return (T)map[original];
        }

        internal virtual Object CloneAsset() {
            Object o = (Object)MemberwiseClone();
            o.name = name + "(Clone)";
            return o;
        }

        // Destruction is deferred to the end of the frame, as in Unity.
        public static void Destroy(Object obj) {
            if (obj) Host.destroyQueue.Add(obj);
        }

        /// <summary>
        /// Does nothing in this stub, whereas Unity keeps the object alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.objects.Where(g => g && g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        bool _activeSelf = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] types) {
            this.name = name;
            Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Host.objects.Add(this);
            foreach (Type t in types) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        internal GameObject(string name, bool activeSelf) {
            this.name = name;
            _activeSelf = activeSelf;
            Host.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (!was && activeInHierarchy) Host.Activated(this);
            else if (was && !activeInHierarchy) Host.Deactivated(this);
        }

        internal Component Attach(Component c) {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Host.behaviours.Add(mb);
            return c;
        }

        public Component AddComponent(Type type) {
            Component c = Attach((Component)Activator.CreateInstance(type, true));
            if (activeInHierarchy) Host.Wake(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => c && type.IsInstanceOfType(c));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault(c => (c as Object));

        // The object itself is searched whatever its state; below it, inactive children only when asked.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            var list = new List<T>();
            Collect(transform, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, List<T> list, bool includeInactive) {
            list.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform c in t.children)
                if (includeInactive || c.gameObject.activeSelf) Collect(c, list, includeInactive);
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().Where(c => (c as Object)).ToArray();

        public T GetComponentInParent<T>() {
            // Objects are checked whether or not they are active, unlike Unity, which by default
            // returns only components on active GameObjects.
            for (Transform t = transform; t != null; t = t.parent) {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class Component : Object {
        [NonSerialized] GameObject _gameObject;
        public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
        public Transform transform => gameObject.transform;
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class Behaviour : Component {
        bool _enabled = true;
        public bool enabled {
            get { return _enabled; }
            set {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && mb.awoken) {
                    if (value) Host.Enable(mb);
                    else Host.Disable(mb);
                }
            }
        }
        public bool isActiveAndEnabled => _enabled && gameObject && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour {
        [NonSerialized] internal bool awoken, started, live;

        public Coroutine StartCoroutine(IEnumerator routine) {
            if (!gameObject.activeInHierarchy) {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Host.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine) {
            if (routine != null) routine.done = true;
        }
    }

    public class Transform : Component, IEnumerable {
        [NonSerialized] Transform _parent;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        Vector3 _localPosition;
        Vector3 _localScale = Vector3.one;

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
        public Vector3 position {
            // Only parent positions and scales are combined, because rotation is not modelled
            // here; Unity also applies each parent's rotation.
            get { return _parent == null ? _localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, _localPosition); }
            set { _localPosition = _parent == null ? value : Divide(value - _parent.position, _parent.lossyScale); }
        }
        static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public void SetParent(Transform p, bool worldPositionStays = true) {
            Vector3 pos = position, scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            Attach(p);
            if (worldPositionStays) {
                position = pos;
                _localScale = p == null ? scale : Divide(scale, p.lossyScale);
            }
            if (!was && gameObject.activeInHierarchy) Host.Activated(gameObject);
            else if (was && !gameObject.activeInHierarchy) Host.Deactivated(gameObject);
        }

        // Relinks without moving or lifecycle calls.
        internal void Attach(Transform p) {
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
        }

        public Transform Find(string path) {
            Transform t = this;
            foreach (string part in path.Split('/')) {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>
        /// A root transform always reports 0 here, whereas Unity gives its index among the scene's
        /// root objects.
        /// </summary>
        public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);
        public void SetSiblingIndex(int index) {
            if (_parent == null) return;
            _parent.children.Remove(this);
            _parent.children.Insert(Math.Clamp(index, 0, _parent.children.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    // Anchors sit at the parent's centre: anchoredPosition is the local position.
    public class RectTransform : Transform {
        Vector2 _sizeDelta = new Vector2(100, 100);
        Vector2 _pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }
        public Vector2 pivot { get { return _pivot; } set { _pivot = value; } }
        public Rect rect => new Rect(-_pivot.x * _sizeDelta.x, -_pivot.y * _sizeDelta.y, _sizeDelta.x, _sizeDelta.y);
        public Vector2 offsetMin {
            get { return anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
            set {
                Vector2 offset = value - offsetMin;
                _sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
            }
        }
    }

    // Copies a hierarchy as Instantiate does: the game's components keep their public and
    // [SerializeField] fields, the stand-ins' components every field but [NonSerialized] ones.
    static class Cloner {
        internal static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map) {
            var copies = new List<(Component, Component)>();
            GameObject root = Copy(src, null, map, copies);
            foreach (var (from, to) in copies) CopyFields(from, to, map);
            return root;
        }

        static GameObject Copy(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> copies) {
            var go = new GameObject(src.name, src.activeSelf);
            map[src] = go;
            foreach (Component c in src.components) {
                if (!c) continue;
                Component n = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                map[c] = n;
                copies.Add((c, n));
            }
            go.transform.Attach(parent);
            foreach (Transform child in src.transform.children) Copy(child.gameObject, go.transform, map, copies);
            return go;
        }

        static readonly Assembly _stubs = typeof(Object).Assembly;

        static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (t.Assembly != _stubs && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, Map(f.GetValue(from), map));
                }
            }
        }

        static object Map(object v, Dictionary<Object, Object> map) {
            switch (v) {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Map(a.GetValue(i), map), i);
                    return arr;
                case IList l when v.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l) list.Add(Map(e, map));
                    return list;
            }
            Type type = v.GetType();
            if (type.IsValueType || !type.IsSerializable) return v;
            object copy = Activator.CreateInstance(type, true);
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
