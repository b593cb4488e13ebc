/*
 * A Button that flips a boolean on each click and shows one of two objects for it: the base object
 * when off, the toggle object when on. It also switches targetGraphic so color transitions apply
 * to the visible state's image, falling back to its own Image. Setting toggle from code applies
 * the state without raising OnToggleChanged; only a click raises it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ui.display
{
    //switches target objects upon toggled
    public class ToggleTransform : Button
    {
        internal delegate void ToggleChangedAction(bool toggle);
        internal event ToggleChangedAction OnToggleChanged;

        [SerializeField] RectTransform _baseObject;
        [SerializeField] RectTransform _toggleObject;

        [SerializeField] Image _baseTargetGraphic;
        [SerializeField] Image _toggleTargetGraphic;

        bool _toggle = false;
        public bool toggle { get { return _toggle; } set { ToggleChange(value); } }

        protected virtual void ToggleChange(bool b, bool byUser = false) {
            _toggle = b;
            // The flag is stored even when either object is unassigned, but then nothing visual
            // changes.
            if (!_toggleObject || !_baseObject)
                return;

            if (_toggle && _toggleTargetGraphic)
                targetGraphic = _toggleTargetGraphic;
            else if (!_toggle && _baseTargetGraphic)
                targetGraphic = _baseTargetGraphic;
            else
                targetGraphic = GetComponent<Image>();

            _baseObject.gameObject.SetActive(!_toggle);
            _toggleObject.gameObject.SetActive(_toggle);
        }

        public override void OnPointerClick(PointerEventData eventData) {
            // A click on a non-interactable button changes nothing and raises no event.
            if (!interactable) return;
            base.OnPointerClick(eventData);
            ToggleChange(!toggle, byUser: true);
            if (OnToggleChanged != null)
                OnToggleChanged(toggle);
        }
    }
}
