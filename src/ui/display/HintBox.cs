/*
 * A hint label that slides into place by moving its pivot from 0.25 to 0 while fading in. It hides
 * itself 5 after Show. Hide reverses the motion in three quarters of the duration and deactivates
 * the object when the fade ends. Awake starts it hidden.
 */
using utils;
using DG.Tweening;
using UnityEngine;

namespace ui.display {
    public class HintBox : MonoBehaviour {
        private const float ANIM_DUR = 0.5f;

        private RectTransform _rect;
        private CanvasGroup _cvsGrp;

        private Tweener _rectAnim;
        private Tweener _cvsGrpAnim;
        private Coroutine _waitRoutine;

        private void Awake() {
            _rect = GetComponent<RectTransform>();
            _cvsGrp = GetComponent<CanvasGroup>();

            gameObject.SetActive(false);
        }

        internal void Show(string text) {
            GetComponent<TextWithBg>().text = text;

            gameObject.SetActive(true);
            // Calling Show again cancels the running tweens and the pending auto-hide, so the hint
            // restarts from scratch and gets its full wait.
            if(_rectAnim != null) {
                _rectAnim.Kill();
                _cvsGrpAnim.Kill();
                StopCoroutine(_waitRoutine);
            }
            Vector2 piv = _rect.pivot;
            piv.y = 0.25f;
            _rect.pivot = piv;
            _rectAnim = _rect.DOPivotY(0, ANIM_DUR);
            _cvsGrp.alpha = 0;
            _cvsGrpAnim = _cvsGrp.DOFade(1, ANIM_DUR);

            _waitRoutine = Utils.WaitAndRun(5, Hide, this);
        }

        internal void Hide() {
            // Does nothing when already hidden, so both the timer and callers can invoke it
            // freely.
            if(!gameObject.activeSelf) {
                return;
            }

            // Both tweens and the wait are set together in Show, so checking one handle covers all
            // three.
            if(_cvsGrpAnim != null) {
                _rectAnim.Kill();
                _cvsGrpAnim.Kill();
                StopCoroutine(_waitRoutine);
            }

            _rectAnim = _rect.DOPivotY(0.25f, ANIM_DUR * 0.75f);
            _cvsGrpAnim = _cvsGrp.DOFade(0, ANIM_DUR * 0.75f).OnComplete(() => {
                gameObject.SetActive(false);
            });
        }
    }
}
