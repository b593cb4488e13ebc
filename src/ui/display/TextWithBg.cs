/*
 * Keeps a back and a front TextMeshPro label holding the same string. Setting text writes both,
 * and the getter reads the back label, returning empty when it is unassigned.
 */
using UnityEngine;
using TMPro;

namespace ui.display
{
    class TextWithBg : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI _textBack;
        [SerializeField] TextMeshProUGUI _textFront;

        public string text {
            get { return _textBack ? _textBack.text : string.Empty; }
            set {
                if (_textBack)
                    _textBack.text = _textFront.text = value;
            }
        }

        public TextMeshProUGUI textFront {
            get { return _textFront; }
        }
    }
}
