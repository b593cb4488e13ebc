// Stand-in for Unity's UI package (not Unity): UnityEngine.Events (UnityAction, UnityEvent),
// UnityEngine.EventSystems (UIBehaviour, EventSystem, PointerEventData) and UnityEngine.UI (Graphic
// rebuilt through OnPopulateMesh at the end of a frame, Image, Text, Selectable, Button). Nothing is
// drawn; a click comes from the host through EventSystem.Click.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent {
        readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void Invoke() {
            foreach (UnityAction a in _listeners.ToList()) Host.Run(() => a());
        }
    }
}

namespace UnityEngine.EventSystems {
    public class UIBehaviour : MonoBehaviour {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
    }

    public class PointerEventData {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public class EventSystem : UIBehaviour {
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; private set; }

        static EventSystem() { Host.Resetting += () => current = null; }

        /// <summary>
        /// Set once in Awake and kept while this system is disabled; in Unity, current follows the
        /// enabled event systems, which join in OnEnable and leave in OnDisable.
        /// </summary>
        protected override void Awake() { current = this; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        // A press that reaches no UI object (the board) clears the selection.
        void Update() {
            if (Input.GetMouseButtonDown(0)) SetSelectedGameObject(null);
        }

        // The host's tap on a UI object: selection, pointer down, up and click. Refused while this
        // system is disabled, the object is inactive, or its Selectable can't be used.
        public bool Click(GameObject go) {
            if (!enabled || !go || !go.activeInHierarchy) return false;
            UI.Selectable sel = go.GetComponent<UI.Selectable>();
            if (sel != null && (!sel.enabled || !sel.IsInteractable())) return false;
            SetSelectedGameObject(sel != null ? go : null);
            if (sel == null) return true;
            var data = new PointerEventData(this);
            sel.OnPointerEnter(data);
            sel.OnPointerDown(data);
            sel.OnPointerUp(data);
            (sel as UI.Button)?.OnPointerClick(data);
            sel.OnPointerExit(data);
            return true;
        }
    }
}

namespace UnityEngine.UI {
    public struct UIVertex {
        public Vector3 position;
        public Color color;
        public Vector2 uv0;
    }

    public class VertexHelper {
        readonly List<UIVertex> _verts = new List<UIVertex>();
        readonly List<int> _indices = new List<int>();
        public int currentVertCount => _verts.Count;
        public void Clear() { _verts.Clear(); _indices.Clear(); }
        public void AddVert(UIVertex v) => _verts.Add(v);
        public void AddTriangle(int a, int b, int c) => _indices.AddRange(new[] { a, b, c });
    }

    public class Graphic : UIBehaviour {
        static readonly HashSet<Graphic> _dirty = new HashSet<Graphic>();
        [SerializeField] Color _color = Color.white;
        public Material material;

        // The mesh that the last rebuild made.
        [NonSerialized] internal VertexHelper mesh = new VertexHelper();

        /// <summary>
        /// This marks the mesh dirty even when the colour is unchanged; Unity's Graphic marks it
        /// dirty only when the value changes.
        /// </summary>
        public virtual Color color { get { return _color; } set { _color = value; SetVerticesDirty(); } }
        public RectTransform rectTransform => transform as RectTransform;

        public virtual void SetVerticesDirty() => _dirty.Add(this);

        protected override void OnEnable() => SetVerticesDirty();

        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();

        internal static void RebuildDirty() {
            foreach (Graphic g in _dirty.ToList())
                if (g && g.isActiveAndEnabled) Host.Run(() => g.OnPopulateMesh(g.mesh));
            _dirty.Clear();
        }
    }

    public class Image : Graphic {
        public Sprite sprite;
    }

    public class Text : Graphic {
        public string text;
    }

    public struct ColorBlock {
        public Color normalColor, highlightedColor, disabledColor;
        public static ColorBlock defaultColorBlock => new ColorBlock {
            normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f),
            disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f)
        };
    }

    public struct SpriteState {
        public Sprite pressedSprite;
    }

    public class Selectable : UIBehaviour {
        public bool interactable = true;
        public Graphic targetGraphic;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public SpriteState spriteState;

        // Interactable unless it or a parent CanvasGroup says otherwise.
        public bool IsInteractable() => interactable && !GetComponentsInParents().Any(g => !g.interactable);
        IEnumerable<CanvasGroup> GetComponentsInParents() {
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>()) yield return g;
        }

        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable {
        public class ButtonClickedEvent : Events.UnityEvent { }

        // Listeners added at run time are not copied by Instantiate.
        [NonSerialized] ButtonClickedEvent _onClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => _onClick;

        public virtual void OnPointerClick(PointerEventData eventData) {
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }
    }
}
