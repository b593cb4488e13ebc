/*
 * A ScreenBase dialog for messages, with an optional confirm button. InitDialog must be called
 * before Show. It colors the title, text, background and button area from the night-mode setting
 * and the warning flag. It also resizes the background and shadow for the confirm row, sets the
 * texts and stores the close callback. Show plays the alert or info sound by warning flag. Hide
 * invokes the callback once with whether confirm was pressed, then clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using data;
using ui.display;
using game;
namespace ui.screen
{
    class AlertDialog : ScreenBase
    {
        [SerializeField] TextMeshProUGUI _title;
        [SerializeField] TextWithBg _text;
        [SerializeField] Button _confirm;
        [SerializeField] RectTransform _bg;
        [SerializeField] RectTransform _shadow;
        [SerializeField] Image _titleSep;
        [SerializeField] Image _buttonAreaBg;
        [SerializeField] Image _buttonAreaBgRect;
        [SerializeField] Color[] _bgColors = new Color[3];
        [SerializeField] Color[] _textColors = new Color[3];
        [SerializeField] AudioClip _sndAlert;
        [SerializeField] AudioClip _sndInfo;

        System.Action<bool> _closeCallback;
        bool _confirmed;
        bool _warning;

        protected override void Awake() {
            base.Awake();
            _confirm.onClick.AddListener(() => {
                // Confirm marks the dialog confirmed before hiding, so Hide passes true to the
                // callback; any other close passes false.
                _confirmed = true;
                Hide();
            });
        }

        internal void InitDialog(string title, string text, bool warning = true, bool confirm = false, System.Action<bool> closeCallback = null) {
            _warning = warning;
            TextMeshProUGUI front = _text.textFront;
            // Color index: 0 for day info, 1 for night info, 2 for day warning, 3 for night
            // warning; a night warning is 1 + 2 = 3.
            _title.color = front.color = _textColors[(DataManager.data.settings_nightMode ? 1 : 0) + (_warning ? 2 : 0)];
            _bg.GetComponent<Image>().color = _bgColors[(DataManager.data.settings_nightMode ? 1 : 0) + (_warning ? 2 : 0)];
            // The background and shadow extend further down when the confirm row is shown.
            _bg.offsetMin = new Vector2(_bg.offsetMin.x, confirm ? -120 : -46);
            _shadow.offsetMin = new Vector2(_shadow.offsetMin.x, confirm ? -273 : -112);
            _confirm.transform.parent.gameObject.SetActive(confirm);
            // Entries 4 to 7 of _bgColors hold button-area colors. The night variants 5 and 7
            // apply only to non-warning dialogs, so warnings use 4 and 6 in both modes.
            _confirm.GetComponent<Image>().color = _bgColors[!_warning && DataManager.data.settings_nightMode ? 7 : 6];
            _buttonAreaBg.color = _bgColors[!_warning && DataManager.data.settings_nightMode ? 5 : 4];
            _buttonAreaBgRect.color = _buttonAreaBg.color;
            // The title separator and close icon take the new colors but keep their own alpha.
            _titleSep.color = new Color(_buttonAreaBg.color.r, _buttonAreaBg.color.g, _buttonAreaBg.color.b, _titleSep.color.a);
            Image closeImg = btnClose.GetComponent<Image>();
            closeImg.color = new Color(_title.color.r, _title.color.g, _title.color.b, closeImg.color.a);
            _title.text = title;
            _text.text = text;
            _closeCallback = closeCallback;
            _confirmed = false;
        }

        internal override void Show(bool anim = true) {
            base.Show(anim);
            if(_warning)
                utils.SoundManager.me.PlayFX(_sndAlert);
            else
                utils.SoundManager.me.PlayFX(_sndInfo);
        }

        internal override void Hide(bool anim = true) {
            if (_closeCallback != null)
                _closeCallback(_confirmed);
            // The callback is cleared so a second Hide does not fire it again.
            _closeCallback = null;
            _confirmed = false;
            base.Hide(anim);
        }
    }
}
