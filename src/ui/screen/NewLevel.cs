/*
 * Level-up banner. Show pauses the game, appears without animation, fills in the level, plays a
 * sound and logs an analytics event. Hide grows the banner to 1.5 and fades it out over 0.5s, and
 * the game resumes only once that finishes.
 */
using UnityEngine;
using displayUtils;
using utils;
using DG.Tweening;
using data;

namespace ui.screen
{
    class NewLevel : ScreenBase
    {
        [SerializeField] LocalTranslator _levelText;

        [SerializeField] AudioClip _sound;

        internal override void Show(bool anim = true)
        {
            game.Game.me.PauseGame(true);
            base.Show(false);
            // The last hide left the banner scaled up and faded out.
            _rectT.localScale = Vector3.one;
            GetComponent<CanvasGroup>().alpha = 1;
            _levelText.text = _levelText.localized.Format(new string[] { DataManager.data.u_level.ToString() });
            SoundManager.me.PlayFX(_sound);

            AnalyticsHelper.me.Game("level_reached", DataManager.data.u_level);
        }

        internal override void Hide(bool anim = true)
        {
            // Uses its own grow-and-fade instead of the base hide animation, so it must report
            // completion itself.
            BeforeHide(anim);

            _rectT.DOScale(1.5f, .5f).SetEase(Ease.InCubic);
            GetComponent<CanvasGroup>().DOFade(0, .5f).OnComplete(() =>
            {
                OnNavAnimComplete(true);
            });

            SoundManager.me.PlayClaim();
        }

        protected override void OnNavAnimComplete(bool hiding = false)
        {
            base.OnNavAnimComplete(hiding);
            // Resuming waits for the fade, so play doesn't restart under the banner.
            if (hiding)
            {
                game.Game.me.ResumeGame();
            }
        }
    }
}
