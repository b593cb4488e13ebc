/*
 * Sizes a fill rect to show a value from 0 to 1. The setter clamps the value and sets the fill's
 * width offset to the bar width times (percent − 1), tweening it when _animated is set. The
 * component also runs in edit mode, and Awake reapplies the stored value.
 */
using UnityEngine;
using DG.Tweening;

namespace ui.display
{
	[ExecuteInEditMode]
	public class ProgressBar : MonoBehaviour
	{
        float _percent;
        [SerializeField] RectTransform _percRect;
        RectTransform _rectT;
        [SerializeField] bool _animated;

        public float percent {
            get { return _percent; }
            set {
                _percent = value < 0 ? 0 : value > 1 ? 1 : value;
                if (_rectT == null)
                    _rectT = GetComponent<RectTransform>();

                Vector2 sizeD = _percRect.sizeDelta;
                // For example, a width of 200 and a percent of 0.25 give a sizeDelta.x of −150; a
                // percent of 1 gives 0.
                sizeD.x = _rectT.rect.width * (_percent - 1);

                if (_animated)
                    _percRect.DOSizeDelta(sizeD, 0.35f).SetEase(Ease.InOutCubic);
                else
                    _percRect.sizeDelta = sizeD;
            }
        }

        void Awake() {
            percent = _percent;
        }
	}
}
