/*
 * A Button that swaps between child objects: base, highlighted, pressed and disabled. On hover or
 * press it hides the base and shows the matching object, and restores the base on exit or release.
 * It also retargets targetGraphic to the shown object's Image, so the Button's own transition acts
 * on what is visible. Each optional object may be left unset. The base must be assigned whenever a
 * highlighted or pressed object is set, because it is switched off without a check.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ui.display {
	public class ButtonTransform : Button {

		[SerializeField]
		private RectTransform _baseObject;
		[SerializeField]
		private RectTransform _highlighedObject;
		[SerializeField]
		private RectTransform _pressedObject;
		[SerializeField]
		private RectTransform _disabledObject;

		protected override void Awake() {
			if(_baseObject) {
				// The base is visible when the button is interactable or when no disabled object
				// exists.
				_baseObject.gameObject.SetActive((_disabledObject && interactable) || !_disabledObject);
			}
			if(_highlighedObject) {
				_highlighedObject.gameObject.SetActive(false);
			}
			if(_pressedObject) {
				_pressedObject.gameObject.SetActive(false);
			}
			if(_disabledObject) {
				// The disabled visual reflects interactable only here in Awake. Later changes to
				// interactable do not swap it.
				_disabledObject.gameObject.SetActive(!interactable);
			}
		}

		public override void OnPointerDown(PointerEventData eventData) {
			if(interactable && _pressedObject) {
				_baseObject.gameObject.SetActive(false);
				_pressedObject.gameObject.SetActive(true);
				targetGraphic = _pressedObject.GetComponent<Image>();
			}
			// The base handler runs after the swap, so its transition applies to the new
			// targetGraphic.
			base.OnPointerDown(eventData);
		}

		public override void OnPointerEnter(PointerEventData eventData) {
			if(interactable && _highlighedObject) {
				_baseObject.gameObject.SetActive(false);
				_highlighedObject.gameObject.SetActive(true);
				targetGraphic = _highlighedObject.GetComponent<Image>();
			}
			base.OnPointerEnter(eventData);
		}

		public override void OnPointerExit(PointerEventData eventData) {
			if(interactable && _highlighedObject) {
				_baseObject.gameObject.SetActive(true);
				_highlighedObject.gameObject.SetActive(false);
				targetGraphic = _baseObject.GetComponent<Image>();
			}
			base.OnPointerExit(eventData);
		}

		public override void OnPointerUp(PointerEventData eventData) {
			if(interactable && _pressedObject) {
				_baseObject.gameObject.SetActive(true);
				_pressedObject.gameObject.SetActive(false);
				targetGraphic = _baseObject.GetComponent<Image>();
			}
			base.OnPointerUp(eventData);
		}
	}
}
