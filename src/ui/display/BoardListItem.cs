/*
 * Draws one leaderboard row: rank, shortened name, score and a movement arrow. It then places
 * itself vertically by its list index and fades in with a delay that grows with that index.
 * BoardsList reuses these rows and calls Init on them whenever the shown board changes. Every
 * visual setting is therefore reapplied on each call, rather than assumed from a fresh object.
 */
using UnityEngine;
using TMPro;
using ui;
using utils;
using data;
using DG.Tweening;
using UnityEngine.UI;
using displayUtils;
using System.Text.RegularExpressions;

namespace ui.display {
    internal class BoardListItem:MonoBehaviour {
        internal const float ANIM_DUR = 0.4f;
        private const float PADDING = 12;

        [SerializeField]
        private GameObject _numIco;
        [SerializeField]
        private TextMeshProUGUI _num;
        [SerializeField]
        private TextMeshProUGUI _name;
        [SerializeField]
        private TextMeshProUGUI _score;
        [SerializeField]
        private GameObject _dirIcoUp;
        [SerializeField]
        private GameObject _dirIcoDown;
        [SerializeField]
        private GameObject _dirIcoStay;

        private DIRECTION _direction;
        /// <summary>
        /// The setter shows exactly one of the three arrow icons and hides the other two.
        /// </summary>
        internal DIRECTION direction {
            get { return _direction; }
            set {
                _direction = value;
                _dirIcoUp.SetActive(_direction == DIRECTION.Up);
                _dirIcoDown.SetActive(_direction == DIRECTION.Down);
                _dirIcoStay.SetActive(_direction == DIRECTION.Stay);
            }
        }

        internal enum DIRECTION { Stay, Up, Down };

        private CanvasGroup _cvsGroup;
        private RectTransform _rectT;

        private Tweener _cvsTweener;

        private void Awake() {
            _rectT = (RectTransform)transform;
            _cvsGroup = GetComponent<CanvasGroup>();
            // Forces the icons into a consistent state before the first Init.
            direction = DIRECTION.Stay;
        }

        /// <summary>
        /// A null item means a row for the signed-in user outside the fetched board. It shows
        /// "&gt;maxSize" and userScore. The rank is the board index when given, else the list index.
        /// </summary>
        internal void Init(BoardServiceData.Item item, int listIndex, bool needSep = false, bool minReq = false, int maxSize = -1, string userScore = "-", int boardIndex = -1) {
            gameObject.SetActive(true);
            if(item != null) {
                int rank = boardIndex < 0 ? listIndex : boardIndex;
                // The medal icon appears only for ranks 0 to 2, and only when minReq holds.
                // BoardsList passes true when the board is larger than its minimum gift size.
                _numIco.SetActive((rank < 3) && minReq);
                _num.text = (rank + 1).ToString();
                // With a medal, the number's night theme is reverted and disabled. Ranks 0 and 1
                // get a small horizontal nudge, while rank 2 keeps its current position. Without a
                // medal, the position and theme are restored, because a reused row may still carry
                // medal settings.
                if(_numIco.activeSelf) {
                    _num.GetComponent<NightColorTheme>().RevertAndDisable();
                    if(rank == 0) {
                        _num.rectTransform.anchoredPosition = new Vector2(1.5f, 0);
                    } else if(rank == 1) {
                        _num.rectTransform.anchoredPosition = new Vector2(-0.5f, 0);
                    }
                } else {
                    _num.rectTransform.anchoredPosition = Vector2.zero;
                    _num.GetComponent<NightColorTheme>().enabled = true;
                }
                // Keeps everything before the last whitespace run, plus the first character after
                // it and a dot: "First Middle Last" becomes "First Middle L.". Names with no
                // whitespace stay unchanged.
                _name.text = Regex.Replace(item.displayName, @"(.*)\s+(.).*", "$1 $2.");
                _score.text = item.bestScore.ToString();
                // The sign of change picks the arrow: positive is Up, negative is Down, zero is
                // Stay.
                direction = (item.change > 0) ? DIRECTION.Up : ((item.change < 0) ? DIRECTION.Down : DIRECTION.Stay);
            } else {
                _numIco.SetActive(false);
                _num.GetComponent<NightColorTheme>().RevertAndDisable();
                // The user is outside the board, so the rank reads as more than the board size,
                // for example ">100" when maxSize is 100.
                _num.text = ">" + maxSize;
                _name.text = Regex.Replace(AuthHelper.me.user.displayName, @"(.*)\s+(.).*", "$1 $2.");
                _score.text = userScore;
                direction = DIRECTION.Stay;
            }

            Vector2 anchoredPos = _rectT.anchoredPosition;
            // Rows stack downward by height plus padding. With a 60-unit row, index 3 gives y = -3
            // * 72 = -216. needSep pushes the row a further 35 down to make room for the
            // separator.
            anchoredPos.y = -listIndex * (_rectT.rect.height + PADDING);
            if(needSep) {
                anchoredPos.y -= BoardsList.SEPERATOR_SPACE;
            }
            _rectT.anchoredPosition = anchoredPos;

            // Stops a fade still running from an earlier Init, so the new fade starts cleanly from
            // alpha 0.
            if(_cvsTweener != null && _cvsTweener.IsPlaying()) {
                _cvsTweener.Kill();
            }
            _cvsGroup.alpha = 0;
            // The delay is listIndex * 0.04, so row 5 starts fading in 0.2 after row 0.
            _cvsTweener = _cvsGroup.DOFade(1, ANIM_DUR).SetDelay(listIndex * ANIM_DUR * 0.1f);
        }
    }
}
