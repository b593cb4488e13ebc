/*
 * Shows one mission row in one of three panels (in progress, won but unclaimed, claimed), chosen
 * from the MissionItem's percent and claimed flag. Init stores the item, wires the claim button
 * and the optional coin button, then calls SetStatus. SetStatus reads the progress counter for the
 * mission type from DataManager, switches panels, and fills the texts and progress bar. Claiming
 * calls item.Claim and refreshes the row, then fades it out. When the fade ends, alpha is restored
 * and MissionManager.FireUpdate runs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using data;
using game;
using game.entities;
using utils;

namespace ui.display
{
    class MissionListItem : MonoBehaviour
    {
        [SerializeField] RectTransform _defPanel;
        [SerializeField] RectTransform _wonPanel;
        [SerializeField] RectTransform _claimedPanel;

        [SerializeField] TextMeshProUGUI _defText;
        [SerializeField] TextMeshProUGUI _wonText;
        [SerializeField] TextMeshProUGUI _claimedText;
        [SerializeField] TextMeshProUGUI _defNumsText;

        [SerializeField] TextMeshProUGUI _wonCoinsText;
        [SerializeField] TextMeshProUGUI _defCoinsText;
        [SerializeField] TextMeshProUGUI _claimedCoinsText;

        [SerializeField] Button _btnClaim;
        [SerializeField] Button _btnCoin;

        [SerializeField] ProgressBar _progress;

        public MissionItem item { get; private set; }
        CanvasGroup _canvasGroup;
        int _reached;
        LocalizationItem _text;

        public void Init(MissionItem item) {
            // The CanvasGroup is fetched on the first Init and reused on later calls.
            if (_canvasGroup == null)
                _canvasGroup = GetComponent<CanvasGroup>();

            gameObject.SetActive(true);
            this.item = item;
            _btnClaim.onClick.AddListener(btnClaimClicked);
            if (_btnCoin != null)
                _btnCoin.onClick.AddListener(btnCoinClicked);
            SetStatus();
        }

        public void SetStatus() {
            //update sections
            if (item == null) return;
            // Each mission type reads one DataManager counter; a type not listed leaves _reached
            // at its previous value, which is 0 for a new row.
            switch(item.type) {
                case MissionManager.TYPES.TOT_SCORE:
                    _reached = DataManager.data.u_totalScore;
                    break;
                case MissionManager.TYPES.GAME_COUNT:
                    _reached = DataManager.data.u_gameCount;
                    break;
                case MissionManager.TYPES.LEVEL:
                    _reached = DataManager.data.u_level;
                    break;
                case MissionManager.TYPES.TOT_CAGE_PLUS_POP:
                    _reached = DataManager.data.u_cagePlusPop;
                    break;
                case MissionManager.TYPES.TOT_CAGE_CROSS_POP:
                    _reached = DataManager.data.u_cageCrossPop;
                    break;
                case MissionManager.TYPES.PG_CAGE_PLUS_POP:
                    _reached = DataManager.data.pg_cagePlusPop;
                    break;
                case MissionManager.TYPES.PG_CAGE_CROSS_POP:
                    _reached = DataManager.data.pg_cageCrossPop;
                    break;
                case MissionManager.TYPES.TOT_POWERUP_USE:
                    _reached = DataManager.data.u_powerupUse;
                    break;
                case MissionManager.TYPES.PG_POWERUP_USE:
                    _reached = DataManager.data.pg_powerupUse;
                    break;
                case MissionManager.TYPES.TOT_MOVE_COUNT:
                    _reached = DataManager.data.u_moveCount;
                    break;
                case MissionManager.TYPES.PG_MOVE_COUNT:
                    _reached = DataManager.data.pg_moveCount;
                    break;
            }

            // Percent below 1 shows the progress panel, and exactly 1 while unclaimed shows the
            // won panel. The claimed flag alone drives the claimed panel.
            _defPanel.gameObject.SetActive(item.percent < 1);
            _wonPanel.gameObject.SetActive(item.percent == 1 && !item.claimed);
            _claimedPanel.gameObject.SetActive(item.claimed);

            // The localization entry is looked up on the first SetStatus and cached in _text.
            if (_text == null)
                _text = MissionManager.GetLocalizationItemByType(item.type);

            // One formatted sentence, with the reach value substituted, goes to all three panels,
            // so switching panels needs no reformatting.
            _defText.text = _wonText.text = _claimedText.text = _text.Format(item.reach.ToString());
            if (_defPanel.gameObject.activeSelf) {
                _defNumsText.text = _reached.FormatThousands() + "/" + item.reach.FormatThousands();
                // The bar shows 0 whenever the counter is 0, even if percent is positive; for
                // example, _reached 0 with percent 0.3 draws an empty bar. Otherwise percent is
                // used, and ProgressBar clamps it to 0..1.
                _progress.percent = _reached == 0 && item.percent > 0 ? 0 : item.percent;
                // The progress panel starts in count view; btnCoinClicked swaps it to coin view.
                _defCoinsText.gameObject.SetActive(false);
                _defNumsText.gameObject.SetActive(true);
            }
            if (_wonText.gameObject.activeSelf) {
                // The claim button is enabled only while the mission is won and not yet claimed.
                _btnClaim.interactable = item.percent == 1 && !item.claimed;
            }

            // The coin reward text is written to all three panels regardless of which one is
            // visible.
            _defCoinsText.text = _claimedCoinsText.text = _wonCoinsText.text = item.coin.ToString();

            // Resets alpha to 1 in case a claim fade left the row partly transparent.
            _canvasGroup.alpha = 1;
       }

        void btnClaimClicked() {
            item.Claim();
            SetStatus();
            // The fade starts 0.25 s after the click and lasts 0.5 s. Alpha goes back to 1 before
            // FireUpdate, so a reused row is not left invisible.
            _canvasGroup.DOFade(0, 0.5f).SetDelay(0.25f).OnComplete(() => { _canvasGroup.alpha = 1; MissionManager.FireUpdate(); });
            SoundManager.me.PlayClaim();
        }

        void btnCoinClicked() {
            // The second line reads the state the first line just set, so exactly one of the count
            // and coin texts ends up active.
            _defNumsText.gameObject.SetActive(!_defNumsText.gameObject.activeSelf);
            _defCoinsText.gameObject.SetActive(!_defNumsText.gameObject.activeSelf);
        }
    }
}
