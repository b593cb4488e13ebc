/*
 * A toggle with two selection backgrounds that slide together: to x = 84 when on and x = -84 when
 * off. They cross-fade so the easy background shows when on and the normal one when off. Changes
 * made by the user animate over 0.3; other changes snap into place at once.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace ui.display {
    public class DifficultyButton:ToggleTransform {
        private const float ANIM_DUR = 0.3f;

        [SerializeField]
        private RectTransform _selBgNormal;
        [SerializeField]
        private RectTransform _selBgEasy;
            
        protected override void ToggleChange(bool b, bool byUser = false) {
            base.ToggleChange(b, byUser);
            if(byUser) {
                _selBgNormal.DOAnchorPosX(toggle ? 84 : -84, ANIM_DUR);
                _selBgEasy.DOAnchorPosX(toggle ? 84 : -84, ANIM_DUR);
                _selBgNormal.GetComponent<CanvasGroup>().DOFade(toggle ? 0 : 1, ANIM_DUR);
                _selBgEasy.GetComponent<CanvasGroup>().DOFade(toggle ? 1 : 0, ANIM_DUR);
            } else {
                // Both backgrounds take the same position, so the normal background's y value is
                // also copied onto the easy one.
                Vector2 pos = _selBgNormal.anchoredPosition;
                pos.x = toggle ? 84 : -84;
                _selBgNormal.anchoredPosition = pos;
                _selBgEasy.anchoredPosition = pos;
                _selBgNormal.GetComponent<CanvasGroup>().alpha = toggle ? 0 : 1;
                _selBgEasy.GetComponent<CanvasGroup>().alpha = toggle ? 1 : 0;
            }
        }
    }
}
