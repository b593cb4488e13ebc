/*
 * Shows one of three leaderboards (daily, weekly, monthly) from a BoardServiceData snapshot; arrow
 * buttons and horizontal swipes move between them. Awake builds a pool of 11 rows. Show fills up
 * to 10 of them with board entries and uses at most one more for the signed-in user when the user
 * is not among the shown entries. SetData must run before Show, because Show returns early while
 * data is null. A self-rescheduling timer counts down to the current board's reset, using server
 * time plus the local time elapsed since it was set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;
using ui;
using utils;
using data;
using DG.Tweening;
using UnityEngine.UI;

namespace ui.display {
    internal class BoardsList:MonoBehaviour {
        internal const float SEPERATOR_SPACE = 35;

        [SerializeField]
        private BoardListItem _baseItem;
        [SerializeField]
        private RectTransform _itemSep;
        [SerializeField]
        private Button _leftArrow;
        [SerializeField]
        private Button _rightArrow;
        [SerializeField]
        private TextMeshProUGUI _txtTitle;
        [SerializeField]
        private TextMeshProUGUI _txtAward;
        [SerializeField]
        private TextMeshProUGUI _txtTimer;
        [SerializeField]
        private GameObject _noData;

        internal BoardServiceData data { get; private set; }
        /// <summary>
        /// Local UTC time captured when serverTime is set. ShowTimer subtracts the time elapsed
        /// since then to move the server clock forward.
        /// </summary>
        private DateTime           _serverTimeSync;
        private DateTime?          _serverTime;
        internal DateTime?         serverTime {
            get { return _serverTime; }
            set {
                _serverTime = value;
                _serverTimeSync = DateTime.UtcNow;
            }
        }

        private enum LIST_TYPE { Daily, Weekly, Monthly }

        private List<BoardListItem> _items;
        private LIST_TYPE           _currentList;
        private Tweener             _sepTweener;
        private Coroutine           _timer;
        private SwipeHelper         _swipeHelper;

        private void Awake() {
            _items = new List<BoardListItem>();
            _items.Add(_baseItem);
            // 11 rows in total: 10 for board entries and one spare slot for the user's own row.
            while(_items.Count < 11) {
                _items.Add(Instantiate(_baseItem.gameObject, _baseItem.transform.parent).GetComponent<BoardListItem>());
                _items[_items.Count-1].gameObject.SetActive(false);
            }
            // The base item is also pool slot 0; it stays hidden until Show fills it.
            _baseItem.gameObject.SetActive(false);
            _itemSep.gameObject.SetActive(false);

            _swipeHelper = GetComponent<SwipeHelper>().Init(Swipe, 0, Utils.RectTransformToWorldRect((RectTransform)transform));
            Utils.FlagSet(ref _swipeHelper.lockedDirs, SwipeHelper.DIR.Top | SwipeHelper.DIR.Bottom, false);

            _rightArrow.onClick.AddListener(() => { NavigateLists(1); });
            _leftArrow.onClick.AddListener(() => { NavigateLists(-1); });
            _txtAward.text = "0";
        }

        /// <summary>
        /// Navigation happens only when a swipe ends. A left swipe moves to the next list, like the
        /// right arrow, and a right swipe moves to the previous one.
        /// </summary>
        private void Swipe(SwipeHelper.DIR dir, SwipeHelper.STATE state, Vector2 diff) {
            if(state == SwipeHelper.STATE.End) {
                if(dir == SwipeHelper.DIR.Left) {
                    NavigateLists(1);
                } else if(dir == SwipeHelper.DIR.Right) {
                    NavigateLists(-1);
                }
            }
        }

        private void OnEnable() {
            SetTitle();
        }

        internal void SetData(BoardServiceData boardServiceData) {
            // A null payload, or one with all three boards null, is ignored, so the data stored
            // earlier stays shown.
            if(boardServiceData == null || (boardServiceData.board0 == null && boardServiceData.board1 == null && boardServiceData.board2 == null)) {
                return;
            }
            data = boardServiceData;
        }

        private void NavigateLists(int dir) {
            // Enum arithmetic with no wrap-around: stepping before Daily or past Monthly is
            // discarded, and nothing changes.
            LIST_TYPE type = _currentList + dir;
            if(type <= LIST_TYPE.Monthly && type >= LIST_TYPE.Daily) {
                _currentList = type;
                Show();
            }
        }

        private void SetTitle() {
            // The title keys are indexed by enum value, so they must stay in LIST_TYPE order.
            _txtTitle.text = Localization.GetItem(new string[] { "dailyTitle", "weeklyTitle", "monthlyTitle" }[(int)_currentList]).text;
        }

        internal void Show(bool resetNav = false) {
            if(data == null) {
                return;
            }
            if(resetNav) {
                _currentList = LIST_TYPE.Daily;
            }
            SetTitle();
            // giftAmounts, dates and user are all indexed by (int)_currentList, so each needs an
            // entry per list type in Daily, Weekly, Monthly order.
            _txtAward.text = data.giftAmounts[(int)_currentList].ToString();
            _baseItem.transform.parent.gameObject.SetActive(true);
            List<BoardServiceData.Item> board = null;
            switch(_currentList) {
                case LIST_TYPE.Daily: {
                        board = data.board0;
                        break;
                    }
                case LIST_TYPE.Weekly: {
                        board = data.board1;
                        break;
                    }
                case LIST_TYPE.Monthly: {
                        board = data.board2;
                        break;
                    }
            }

            // The number of board rows shown, capped at 10: 25 entries give 10, 4 entries give 4,
            // and no board gives 0.
            int itemCount = (board == null) ? 0 : ((board.Count > (_items.Count-1)) ? _items.Count-1 : board.Count);
            // -1 when there is no board, no signed-in user, or the user is not on the board.
            int userIndex = board?.FindIndex(boardItem => { return AuthHelper.me.user != null && boardItem.uid == AuthHelper.me.user.userId; }) ?? -1;
            Main.Log(itemCount + " : " + userIndex);
            _itemSep.gameObject.SetActive(false);
            _noData.SetActive((itemCount < 1));
            bool userWasShown = false;
            for(int i = 0; i < _items.Count; i++) {
                if(i < itemCount) {
                    _items[i].Init(board[i], i, false, board.Count > data.minBoardGiftSize);
                } else if(userIndex >= itemCount) {
                    _items[i].Init(board[userIndex], i, true, board.Count > data.minBoardGiftSize, boardIndex: userIndex);
                    ShowSeperator(_items[i], i);
                } else if(userWasShown == false && userIndex == -1 && AuthHelper.me.user != null && !_noData.activeSelf) {
                    _items[i].Init(null, i, true, false, data.maxBoardSize, (data.user == null || data.user.Count < 1) ? "-" : data.user[(int)_currentList].ToString());
                    ShowSeperator(_items[i], i);
                    userWasShown = true;
                } else {
                    _items[i].gameObject.SetActive(false);
                }
            }

            // The left arrow is active only when a previous list exists, and the right arrow only
            // when a next one exists. Inactive arrows fade out but keep their place.
            _leftArrow.enabled = (_currentList == LIST_TYPE.Monthly || _currentList == LIST_TYPE.Weekly);
            _leftArrow.targetGraphic.DOFade(_leftArrow.enabled ? 1 : 0, 0.3f);
            _rightArrow.enabled = (_currentList == LIST_TYPE.Daily || _currentList == LIST_TYPE.Weekly);
            _rightArrow.targetGraphic.DOFade(_rightArrow.enabled ? 1 : 0, 0.3f);

            // The left-swipe bit follows the right arrow's state, and the right-swipe bit the left
            // arrow's, because a left swipe moves forward.
            Utils.FlagSet(ref _swipeHelper.lockedDirs, SwipeHelper.DIR.Left, _rightArrow.enabled);
            Utils.FlagSet(ref _swipeHelper.lockedDirs, SwipeHelper.DIR.Right, _leftArrow.enabled);

            // Stops the old countdown chain before ShowTimer starts a new one, so only one chain
            // updates the text.
            if(_timer != null) {
                StopCoroutine(_timer);
            }
            ShowTimer();
        }

        private void ShowTimer() {
            if(serverTime != null) {
                if(!_txtTimer.gameObject.activeSelf) {
                    _txtTimer.gameObject.SetActive(true);
                }
                // The board resets 1, 7 or 30 days after its update date. Example: a daily board
                // updated at 00:00, server time 22:00 that day, and 30 minutes passed locally
                // gives 24h - 22h - 0.5h = 1:30, shown as "01:30:00".
                DateTime updateDate = DateTime.Parse(data.dates[(int)_currentList]);
                DateTime expireDate = updateDate.AddDays((_currentList == LIST_TYPE.Monthly) ? 30 : ((_currentList == LIST_TYPE.Weekly) ? 7 : 1));
                TimeSpan remaining = expireDate - serverTime.Value - (DateTime.UtcNow - _serverTimeSync);
                if(remaining.TotalSeconds > 0) {
                    // The day prefix, from the localized "dayShort" format, appears only when at
                    // least one whole day remains.
                    _txtTimer.text = ((remaining.Days >= 1) ? (Localization.GetItem("dayShort").Format(remaining.Days.ToString()) + " ") : string.Empty) + remaining.Hours.ToString("00") + ":" + remaining.Minutes.ToString("00") + ":" + remaining.Seconds.ToString("00");
                } else {
                    _txtTimer.text = "--:--:--";
                }
            } else if(serverTime == null && _txtTimer.gameObject.activeSelf) {
                _txtTimer.gameObject.SetActive(false);
            }
            // Reschedules itself in every branch. _timer keeps the latest handle so that Show can
            // stop it.
            _timer = Utils.WaitAndRun(1, ShowTimer, this);
        }

        private void ShowSeperator(BoardListItem itm, int index) {
            _itemSep.gameObject.SetActive(true);
            // The separator sits SEPERATOR_SPACE above its row, in the gap that the row's needSep
            // offset opened.
            RectTransform rect = (RectTransform)itm.transform;
            Vector2 itmPos = rect.anchoredPosition;
            itmPos.y += SEPERATOR_SPACE;
            _itemSep.anchoredPosition = itmPos;
            Image image = _itemSep.GetComponent<Image>();
            Color c = image.color;
            c.a = 0;
            image.color = c;
            // Stops an earlier separator fade, then fades in again with the same delay as its row.
            if(_sepTweener != null && _sepTweener.IsPlaying()) {
                _sepTweener.Kill();
            }
            _sepTweener = image.DOFade(1, BoardListItem.ANIM_DUR).SetDelay(index * BoardListItem.ANIM_DUR * 0.1f);
        }
    }
}
