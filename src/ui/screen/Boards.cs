/*
 * Shows the leaderboard overlay: Show fetches the server time once and the leaderboard data at
 * most every 10 seconds, and LoadDone fills the list and slides the panels in. Hide slides them
 * out and brings the banner ad back. After showing, OnNavAnimComplete may offer sign-in once to a
 * signed-out player while the game is stopped. If that sign-in succeeds, it re-shows the current
 * screen and this one. UI input stays blocked from the request until LoadDone runs.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using game;
using utils;
using ui.display;
using data;

namespace ui.screen
{
    class Boards : ScreenBase
    {
        const string FUNCS_URL = "https://functions.example";

        [SerializeField] Button _btnAchievements, _btnLeaderboard;
        [SerializeField] RectTransform _topContent;
        [SerializeField] BoardsList _content;


        RectTransform _rectContent;
        System.DateTime _lastCall;

        protected override void Awake()
        {
            base.Awake();
            // Cached so Show and Hide can slide the list without casting each time.
            _rectContent = _content.transform as RectTransform;

            _btnLeaderboard.onClick.AddListener(() => BoardsAchievements.me.ShowUI(false));
            _btnAchievements.onClick.AddListener(() => BoardsAchievements.me.ShowUI(true));
        }

        internal override void Show(bool anim = true)
        {
            // The server time is requested only while unset and runs apart from the leaderboard
            // request. A failed parse is logged and leaves it unset, so the next Show tries again.
            if(!_content.serverTime.HasValue)
            {
                Utils.WWWCall(FUNCS_URL + "/servertime", (www) =>
                {
                    if (www != null)
                    {
                        try
                        {
                            _content.serverTime = Utils.FromUnixTime(System.Convert.ToDouble(www.text));
                        }
                        catch(System.Exception e)
                        {
                            Main.Log(www.text + " : " + e);
                        }
                    }
                }, null);
            }
            // For example, reopening 4 seconds after the last request skips the network and shows
            // the list with its current data. _lastCall starts at DateTime.MinValue, so the first
            // Show always fetches.
            if (System.DateTime.Now.Subtract(_lastCall).TotalSeconds < 10)
            {
                LoadDone(null);
                return;
            }

            // The user id is added only for a signed-in player.
            string uri = FUNCS_URL + "/leaderboards?token=" + Main.token;

            if (AuthHelper.me.user != null)
                uri += "&u=" + AuthHelper.me.user.userId;

            // The timestamp is set before the request, so a failed request still starts the
            // 10-second window.
            _lastCall = System.DateTime.Now;
            UIManager.me.globalInteraction = false;
            Utils.WWWCall(uri, LoadDone);
        }

        void LoadDone(WWW www)
        {
            // Shows the screen without the base animation, because the tweens below animate the
            // panels themselves.
            base.Show(false);

            try
            {
                // A null result, from throttling or a failed request, keeps the data already in
                // the list.
                if (www != null)
                    _content.SetData(JsonUtility.FromJson<BoardServiceData>(www.text));
            }
            catch (System.Exception e)
            {
                Main.Log("Boards JSON Failed! " + e.Message);
            }

            _content.Show();

            SoundManager.me.PlayOverlaySlide(false);

            Vector2 anchoredPos = _topContent.anchoredPosition;

            // The top bar starts one full height up and tweens down to 0.
            anchoredPos.y = _topContent.rect.height;
            _topContent.anchoredPosition = anchoredPos;
            _topContent.DOAnchorPosY(0, 0.5f).SetEase(Ease.OutQuad);

            anchoredPos = _rectT.anchoredPosition;
            // The list starts one full height below and slides up; only this tween calls
            // OnNavAnimComplete.
            anchoredPos.y = -_rectContent.rect.height;
            _rectContent.anchoredPosition = anchoredPos;
            _rectContent.DOAnchorPosY(0, 0.5f).SetEase(Ease.OutQuad).OnComplete(() => OnNavAnimComplete());

            UIManager.me.globalInteraction = true;

            // No data even after loading, such as a failed first request, shows an alert and
            // closes the screen after 0.6 seconds.
            if(_content.data == null)
            {
                UIManager.me.ShowAlertDialog(Localization.GetItem("warningTitle").text, Localization.GetItem("somethingWentWrong").text, true, false);
                Utils.WaitAndRun(0.6f, () => Hide());
            }

            // The banner is hidden only during a running game; Hide shows it again under the same
            // condition.
            if(!Game.me.stopped)
                AdsHelper.me.HideBanner();
        }

        internal override void Hide(bool anim = true)
        {
            if (!Game.me.stopped)
                AdsHelper.me.ShowBanner();

            // Without animation the object is simply deactivated, so OnNavAnimComplete(true) is
            // not called on that path.
            BeforeHide(anim);

            if (anim)
            {
                SoundManager.me.PlayOverlaySlide(true);

                _topContent.DOAnchorPosY(_topContent.rect.height, 0.3f).SetEase(Ease.InQuad);
                // The longer 0.4-second list tween carries the completion callback, so it fires
                // after the 0.3-second top tween has also finished.
                _rectContent.DOAnchorPosY(-_rectContent.rect.height, 0.4f).SetEase(Ease.InQuad).OnComplete(() => OnNavAnimComplete(true));
            }
            else
                gameObject.SetActive(false);
        }

        protected override void OnNavAnimComplete(bool hiding = false)
        {
            base.OnNavAnimComplete(hiding);

            // All four conditions must hold; saving the flag right away means this offer appears
            // at most once.
            if(!hiding && Game.me.stopped && !DataManager.data.u_boardCloudAlertViewed && AuthHelper.me.user == null)
            {
                DataManager.data.u_boardCloudAlertViewed = true;
                DataManager.MarkForSave();

                ((AuthTypeSelect)UIManager.me.Screen("AuthTypeSelect")).SetCallback((result) =>
                {
                    // Any non-success result leaves the screens as they are.
                    if(result == AuthHelper.AUTH_RESULT.Success)
                    {
                        UIManager.me.ReShowScreen(UIManager.me.currentScreen);
                        UIManager.me.ReShowScreen(this);
                    }
                });
            }
        }
    }
}
