using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using data;
using displayUtils;
using ui.screen;
using utils;

namespace ui {
    /// <summary>
    /// Sits on the canvas and shows its child screens by name. Overlays stack over the current
    /// screen, with the shared overlay background right below the top one.
    /// </summary>
    internal class UIManager : MonoBehaviour {
        internal static UIManager me { get; private set; }
        internal static bool isReady { get; private set; }

        /// <summary>
        /// A child of the canvas with a Button beside it; a click on it closes the top overlay.
        /// </summary>
        [SerializeField] private Image _overlayBg;

        private Dictionary<string, ScreenBase> _screens = new Dictionary<string, ScreenBase>();
        private List<ScreenBase> _overlays = new List<ScreenBase>();

        internal ScreenBase currentScreen { get; private set; }

        internal bool globalInteraction {
            get { return EventSystem.current.enabled; }
            set { EventSystem.current.enabled = value; }
        }

        /// <summary>
        /// Screen pixels per world unit of the main camera.
        /// </summary>
        internal float ppu {
            get { return UnityEngine.Screen.height / (2 * Camera.main.orthographicSize); }
        }

        private void Awake() {
            me = this;
            isReady = false;
            foreach(ScreenBase screen in GetComponentsInChildren<ScreenBase>(true)) {
                screen.overlayBg = _overlayBg;
                _screens[screen.name] = screen;
            }
            _overlayBg.GetComponent<Button>().onClick.AddListener(() => {
                if(_overlays.Count > 0 && _overlays[_overlays.Count - 1].canBGClick) {
                    _overlays[_overlays.Count - 1].Hide();
                }
            });
            _overlayBg.gameObject.SetActive(false);
        }

        /// <summary>
        /// The screens wake only now that the data is loaded; each hides itself in its Start, and
        /// Landing shows once they have.
        /// </summary>
        internal void FinalStart() {
            isReady = true;
            foreach(ScreenBase screen in _screens.Values) {
                screen.gameObject.SetActive(true);
            }
            LocalTranslator.ChangeLanguages();
            NightColorTheme.ChangeColorModes(DataManager.data.settings_nightMode, false);
            Utils.WaitAndRun(0, () => Screen("Landing"), this);
        }

        /// <summary>
        /// An overlay opens on top of the others; any other screen replaces the current one and
        /// closes every overlay.
        /// </summary>
        internal ScreenBase Screen(string name) {
            ScreenBase screen = _screens[name];
            if(screen.isOverlay) {
                _overlays.Remove(screen);
                _overlays.Add(screen);
                screen.transform.SetAsLastSibling();
                PlaceOverlayBg();
            } else {
                HideAllOverlays();
                if(currentScreen && currentScreen != screen) {
                    currentScreen.Hide();
                }
                currentScreen = screen;
            }
            screen.Show();
            return screen;
        }

        internal void HideAllOverlays() {
            ScreenBase[] overlays = _overlays.ToArray();
            for(int i = overlays.Length - 1; i > -1; i--) {
                overlays[i].Hide();
            }
        }

        internal void CheckOverlayBgToHide(ScreenBase screen) {
            _overlays.Remove(screen);
            PlaceOverlayBg();
        }

        /// <summary>
        /// Shows a visible screen again, off and on, so it and its parts read fresh data; a hidden
        /// one stays hidden.
        /// </summary>
        internal void ReShowScreen(ScreenBase screen) {
            if(screen && screen.gameObject.activeSelf) {
                screen.gameObject.SetActive(false);
                screen.Show(false);
            }
        }

        internal void ShowAlertDialog(string title, string text, bool warning = true, bool confirm = false, Action<bool> callback = null, float delay = 0) {
            UnityEngine.Events.UnityAction show = () => {
                (_screens["AlertDialog"] as AlertDialog).InitDialog(title, text, warning, confirm, callback);
                Screen("AlertDialog");
            };
            if(delay > 0) {
                Utils.WaitAndRun(delay, show, this);
            } else {
                show();
            }
        }

        private void PlaceOverlayBg() {
            _overlayBg.gameObject.SetActive(_overlays.Count > 0);
            if(_overlays.Count > 0) {
                Transform bg = _overlayBg.transform;
                int top = _overlays[_overlays.Count - 1].transform.GetSiblingIndex();
                bg.SetSiblingIndex(bg.GetSiblingIndex() < top ? top - 1 : top);
            }
        }
    }
}
