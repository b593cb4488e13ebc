/*
 * Game-over screen: shows the last score and the best score, with the best-score badge recoloured
 * when a new best was reached. The replay button starts a new game and hides the screen. When the
 * show animation ends, OnNavAnimComplete picks at most one follow-up: a one-time sign-in reminder,
 * a rate-us prompt, or an interstitial ad limited to one per 10 minutes.
 */
using UnityEngine;
using DG.Tweening;
using game;
using UnityEngine.UI;
using ui.display;
using utils;
using data;
using displayUtils;

namespace ui.screen
{
    class End : ScreenBase
    {
        [SerializeField] GradientButton _btnRePlay;
        [SerializeField] UserInfoBar _userInfo;
        [SerializeField] TextWithBg _scoreText;
        [SerializeField] LocalTranslator _bestScoreText;
        [SerializeField] Image _bestScoreBg;
        [SerializeField] Color _bestScoreBgReachColor;

        TMPro.TextMeshProUGUI _bestScoreTextFront;
        System.DateTime _lastAdShown;

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();

            // Cached here because Show recolours it, so Show relies on Start having run first.
            _bestScoreTextFront = ((TextWithBg)_bestScoreText.textUI).textFront;
            // Re-formats the best-score line when the language changes, so the number survives
            // translation.
            _bestScoreText.GetComponent<LocalTranslator>().OnLanguageChanged += () => ChangeBestScoreText();

            _btnRePlay.onClick.AddListener(() =>
            {
                // The new game starts before the screen hides.
                Game.me.StartGame();
                Hide();
            });
        }

        void ChangeBestScoreText()
        {
            // On a new best the format gets no stored number, only an empty string.
            _bestScoreText.text = _bestScoreText.localized.Format(DataManager.data.pg_best ? string.Empty : DataManager.data.u_bestScore.ToString());
        }

        internal override void Show(bool anim = true)
        {
            base.Show(anim);

            _scoreText.text = DataManager.data.pg_score.ToString();
            ChangeBestScoreText();

            if(DataManager.data.pg_best)
            {
                _bestScoreBg.color = _bestScoreBgReachColor;
                _bestScoreTextFront.color = Color.white;
            }
            else
            {
                // The theme's current colours replace any highlight left from a previous new best.
                _bestScoreBg.color = _bestScoreBg.GetComponent<NightColorTheme>().currentColor;
                _bestScoreTextFront.color = _bestScoreTextFront.GetComponent<NightColorTheme>().currentColor;
            }

            _userInfo.SetTexts();
        }

        protected override void OnNavAnimComplete(bool hiding = false)
        {
            base.OnNavAnimComplete(hiding);

            if (hiding) return;

            // Boards reminder
            if (AuthHelper.me.user == null && !DataManager.data.u_boardsReminderViewed && DataManager.data.u_gameCount % 2 == 1)
            {
                // Offered once, only to a signed-out player, and only after an odd game count such
                // as 3.
                DataManager.data.u_boardsReminderViewed = true;
                DataManager.MarkForSave();

                ((AuthTypeSelect)UIManager.me.Screen("AuthTypeSelect")).SetCallback((result) =>
                {
                    // On success, this screen is re-shown and the Boards screen is opened.
                    if(result == AuthHelper.AUTH_RESULT.Success)
                    {
                        UIManager.me.ReShowScreen(this);
                        UIManager.me.Screen("Boards");
                    }
                });
            }
            else if (!DataManager.data.u_rateUsDontShow && DataManager.data.u_gameCount % 10 == 9)
            {
                // Reached only when the reminder did not fire; with u_gameCount at 9, 19 or 29 the
                // prompt appears.
                UIManager.me.Screen("RateUs");
            }
            else if(System.DateTime.Now.Subtract(_lastAdShown).TotalMinutes > 10)
            {
                // _lastAdShown starts at DateTime.MinValue, so the first game end that reaches
                // this branch shows an ad.
                AdsHelper.me.Show();
                _lastAdShown = System.DateTime.Now;
            }
        }
    }
}
