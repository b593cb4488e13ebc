/*
 * Title screen. Play starts the game if the tutorial has been seen; otherwise it sets autoShowed
 * on the Tutorial screen. Show refreshes the user info bar, and MoveLogo slides the logo relative
 * to its starting position.
 */
using UnityEngine;
using UnityEngine.UI;
using ui.display;
using data;
using DG.Tweening;

namespace ui.screen
{
    class Landing : ScreenBase
    {
        [SerializeField] GradientButton _btnPlay;
        [SerializeField] UserInfoBar _userInfo;
        [SerializeField] RectTransform _logo;

        Vector2 _logoDefPos;

        protected override void Start()
        {
            base.Start();

            _btnPlay.onClick.AddListener(btnPlayClick);
            // Captured in Start so MoveLogo's offsets are measured from the layout position.
            _logoDefPos = _logo.anchoredPosition;
        }

        protected override void OnNavAnimComplete(bool hiding = false)
        {
            base.OnNavAnimComplete(hiding);
        }

        internal override void Show(bool anim = true)
        {
            base.Show(anim);
            _userInfo.SetTexts();
        }

        void btnPlayClick()
        {
            if (DataManager.data.u_tutorialViewed)
            {
                game.Game.me.StartGame();
            }
            else
            {
                (UIManager.me.Screen("Tutorial") as Tutorial).autoShowed = true;
            }
        }

        internal void MoveLogo(bool up = false)
        {            
            // Up lifts the logo 50 units in 0.5s after 0.15s; down returns it in 0.325s after
            // 0.05s.
            _logo.DOAnchorPosY(_logoDefPos.y + (up ? 50 : 0), (up ? 1f : .65f) * .5f).SetDelay(up ? .15f : .05f).SetEase(up ? Ease.InOutCubic : Ease.OutCubic);
        }
    }
}
