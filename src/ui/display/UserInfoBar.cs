/*
 * Shows the player's level, remaining score, coin reward, XP arc and coin count, in a small view
 * and an expanded view. Clicking the bar toggles between the views by cross-fading their
 * CanvasGroups and scaling the background; enabling always returns it to the small view. While
 * enabled, the bar listens to Game.OnCoinUpdated to refresh the coin count, and it unsubscribes on
 * disable. SetTexts refreshes the level values on demand.
 */
using utils;
using data;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using displayUtils;
namespace ui.display
{
    class UserInfoBar : MonoBehaviour
    {
        const float ANIM_DUR = 0.35f;

        [SerializeField] Transform _bg;
        [SerializeField] CanvasGroup _infoSmA;
        [SerializeField] CanvasGroup _infoA;
        [SerializeField] ArcGraphic _xpBar;
        [SerializeField] LocalTranslator _name;
        [SerializeField] TextMeshProUGUI _level;
        [SerializeField] TextMeshProUGUI _scoreToLevel;
        [SerializeField] TextMeshProUGUI _coinsToEarn;
        [SerializeField] TextMeshProUGUI _coinsText;
        [SerializeField] Button _btnCoinAdd;

        void Start() {
            GetComponent<Button>().onClick.AddListener(() => ChangeDisplay(false));
            _name.OnLanguageChanged += SetNameText;
            _infoSmA.alpha = 1;
            _infoA.alpha = 0;
            _bg.localScale = Vector3.one;

            _btnCoinAdd.onClick.AddListener(() => UIManager.me.Screen("Shop"));
        }

        internal void SetTexts() {
            _scoreToLevel.text = DataManager.data.u_remainingScore.ToString();
            _level.text = DataManager.data.u_level.ToString();
            _coinsToEarn.text = game.Game.me.GetCoinsEarnLevel().ToString();
            // The XP fill is the share of the current level's score already earned; for example,
            // 300 remaining out of a 1,200-point level gives 1 − 0.25 = 0.75.
            _xpBar.fillPercent = 1 - (DataManager.data.u_remainingScore / (float)game.Game.me.CalculateLevelScore(DataManager.data.u_level));
        }

        void SetNameText() {
            // Uses the signed-in user's display name when one exists, otherwise the localized
            // default; the same method runs on every language change.
            _name.text = AuthHelper.me.user != null && !string.IsNullOrEmpty(AuthHelper.me.user.displayName)
                ? AuthHelper.me.user.displayName : _name.localized.text;
        }

        void OnEnable() {
            SetNameText();
            ChangeDisplay(true);
            Game_OnCoinUpdated();
            game.Game.me.OnCoinUpdated += Game_OnCoinUpdated;
        }

        void OnDisable() {
            game.Game.me.OnCoinUpdated -= Game_OnCoinUpdated;
        }

        void ChangeDisplay(bool forceClosed = false) {
            // A fully opaque small view means the bar is closed, so a click opens it; any other
            // alpha, including mid-fade, closes it. forceClosed always closes it.
            bool movingOpen = forceClosed ? false : _infoSmA.alpha == 1;
            _infoSmA.DOFade(movingOpen ? 0 : 1, ANIM_DUR);
            _infoA.DOFade(movingOpen ? 1 : 0, ANIM_DUR);
            // The background grows to 1.45 when expanded and returns to 1 when closed.
            _bg.DOScale(movingOpen ? 1.45f : 1f, ANIM_DUR);
        }

        void Game_OnCoinUpdated() {
            _coinsText.text = DataManager.data.u_coins.ToString();
        }
    }
}
