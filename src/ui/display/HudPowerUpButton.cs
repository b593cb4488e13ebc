/*
 * A HUD button with two independent visual states: a "PowerUpSelCheck" child shown or hidden
 * through selecting, and a choosing tint that swaps the button graphic between a fixed gray and
 * the current night-theme color. ResetStates clears both states.
 */
using UnityEngine;
using UnityEngine.UI;
using game.entities;

namespace ui.display
{
    class HudPowerUpButton : Button
    {
        RectTransform _selCheck;

        bool _choosing;
        Color _choosingColor;

        public bool selecting {
            get {
                // Reads false when the check child was not found in Awake, and the setter then
                // does nothing.
                return _selCheck && _selCheck.gameObject.activeSelf;
            }
            set {
                if (_selCheck)
                    _selCheck.gameObject.SetActive(value);
            }
        }

        public bool choosing {
            get {
                return _choosing;
            }
            set {
                _choosing = value;
                // Turning choosing off asks the NightColorTheme component for its current color
                // rather than restoring a stored one.
                GetComponent<Graphic>().color = _choosing ? _choosingColor : GetComponent<displayUtils.NightColorTheme>().currentColor;
            }
        }

        protected override void Awake() {
            _choosingColor = new Color(0.7176471f, 0.7058824f, 0.6901961f);
            _selCheck = transform.Find("PowerUpSelCheck") as RectTransform;
        }

        internal void ResetStates() {
            choosing = false;
            selecting = false;
        }
    }
}
