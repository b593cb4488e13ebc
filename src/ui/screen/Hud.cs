/*
 * Runs the in-game heads-up display: the score and coin counters, the cross countdown bar, the
 * end-game warning, a mission pop-up, and a power-up mode in which the player picks a grid cell.
 * Awake builds one dot per grid cell from a template child. The three power-up buttons lead into
 * ShowPowerUpSelection, which shows the dots, disables game input and waits for OnCellSelected or
 * another button press to apply the power-up through the grid. CancelSelection leaves that mode
 * and restores input and highlights, and Update calls it when the EventSystem loses its selection.
 * _selectedCell and the buttons' choosing and selecting flags are the state these methods share.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using TMPro;
using ui.display;
using game.entities;
using utils;
using data;
using DG.Tweening;

namespace ui.screen
{
    class Hud : ScreenBase
    {
        /// <summary>
        /// Static handle to the instance, assigned in Awake, so it is null before any Hud has woken
        /// and is overwritten by a later one.
        /// </summary>
        internal static Hud me;

        /// <summary>
        /// Target alphas for the grid's shared material in HighlightCell: 0.3 while choosing,
        /// dimmed further to 0.15 once a cell is picked; ALPHA_SELECTED is also the low point of
        /// the cross counter pulse.
        /// </summary>
        internal const float ALPHA_NOT_SELECTED = 0.3f;
        internal const float ALPHA_SELECTED = 0.15f;

        const float ANIM_DUR_FADE = 0.4f;
        const float ANIM_DUR_COUNTER = 0.35f;
        const float ANIM_COIN_MOVE = 0.5f;
        const float ANIM_TEXT_COUNTING = 0.5f;
        const float ANIM_DUR_POWERUPS = 1f;

        [SerializeField] TextWithBg _scoreText;
        [SerializeField] TextWithBg _scoreGain;
        [SerializeField] RectTransform _coinGain;
        [SerializeField] TextMeshProUGUI _coinsText;

        [SerializeField] ProgressBar _crossCounter;
        [SerializeField] Button _btnPause;
        [SerializeField] HudPowerUpButton _powerUpCrossCountdown;
        [SerializeField] HudPowerUpButton _powerUpRemoveAItem;
        [SerializeField] HudPowerUpButton _powerUpRemoveACross;
        [SerializeField] RectTransform _cellDots;
        [SerializeField] RectTransform _cellSelectIco;
        [SerializeField] GameObject _endGameWarning;
        [SerializeField] HintBox _hintBox;

        [SerializeField] GameObject _missionPopUp;

        [SerializeField] AudioClip _sndPowerUpUse;
        
        [SerializeField] TextWithBg[] _powerUpPriceTexts;

        [SerializeField] Color[] _cellSelectIcoColors;

        /// <summary>
        /// The dot picked in the current power-up mode, or null while nothing is picked.
        /// </summary>
        HudPowerUpCellDot _selectedCell;
        HudPowerUpCellDot[,] _cellDotList;
        
        /// <summary>
        /// Running tweens are kept so a new count or pulse can check and kill the previous one
        /// instead of fighting it for the same label.
        /// </summary>
        Tweener _crossCounterTW;
        Tweener _scoreTW;
        Tweener _coinTW;

        protected override void Awake()
        {
            base.Awake();

            me = this;

            // The first child of _cellDots is only a template: it is hidden, cloned once per cell,
            // then destroyed.
            RectTransform baseCell = _cellDots.GetChild(0) as RectTransform;
            baseCell.gameObject.SetActive(false);
            // The grid size is read here, so game.Game.grid must already exist when the HUD wakes.
            _cellDotList = new HudPowerUpCellDot[game.Game.grid.size, game.Game.grid.size];
            for (int col = 0; col < game.Game.grid.size; col++)
            {
                for (int row = 0; row < game.Game.grid.size; row++)
                {
                    // Dots are indexed [column, row] as the grid's cells are; a 6 by 6 grid gives
                    // 36 clones.
                    _cellDotList[col, row] = Instantiate(baseCell, _cellDots).GetComponent<HudPowerUpCellDot>();
                    // Every dot reports taps back to OnCellSelected.
                    _cellDotList[col, row].Init(col, row, OnCellSelected);
                }
            }
            Destroy(baseCell.gameObject);
        }

        protected override void Start()
        {
            base.Start();

            // Pausing first leaves any open power-up mode so game input is re-enabled before the
            // pause screen.
            _btnPause.onClick.AddListener( () =>
            {
                CancelSelection();
                game.Game.me.PauseGame(false, false);
            } );
            // Countdown opens mode (false, true), remove-item uses the defaults, remove-cross
            // passes cross = true.
            _powerUpCrossCountdown.onClick.AddListener(() => { ShowPowerUpSelection(false, true); });
            _powerUpRemoveAItem.onClick.AddListener(() => { ShowPowerUpSelection(); });
            _powerUpRemoveACross.onClick.AddListener(() => { ShowPowerUpSelection(true); });
            
            _scoreGain.gameObject.SetActive(false);
            _coinGain.gameObject.SetActive(false);            
        }

        /// <summary>
        /// Brings the HUD back to a fresh-game state by reading every value again from DataManager
        /// and leaving selection and warning modes.
        /// </summary>
        internal void Reset()
        {
            _missionPopUp.SetActive(false);

            //set texts
            UpdatePowerUpPrices();
            UpdateScore();
            UpdateCoins();
            UpdateCrossCountdown();

            CancelSelection();
            EndGameWarning(false);
            // Sets the grid cells' shared material, reached through the first dot's cell, back to
            // opaque white so a fade left by HighlightCell does not carry into the new game.
            _cellDotList[0, 0].cell.GetComponent<SpriteRenderer>().sharedMaterial.color = Color.white;
        }

        internal void EndGameWarning(bool b)
        {
            // The pulse runs only when the warning turns on, so repeated true calls don't restart
            // it.
            if (!_endGameWarning.activeSelf && b)
            {
                _powerUpCrossCountdown.DOKill();
                _powerUpRemoveAItem.DOKill();
                _powerUpRemoveACross.DOKill();
                // Each button grows to 1.15 over 0.5s and shrinks back, staggered at 0.5s, 0.7s
                // and 0.9s: countdown, then remove-cross, then remove-item.
                _powerUpCrossCountdown.transform.DOScale(1.15f, .5f).SetDelay(.5f).SetEase(Ease.InOutCubic).OnComplete(() => 
                {
                    _powerUpCrossCountdown.transform.DOScale(1f, .5f).SetEase(Ease.InCubic);
                });
                _powerUpRemoveACross.transform.DOScale(1.15f, .5f).SetDelay(.7f).SetEase(Ease.InOutCubic).OnComplete(() => 
                {
                    _powerUpRemoveACross.transform.DOScale(1f, .5f).SetEase(Ease.InCubic);
                });
                _powerUpRemoveAItem.transform.DOScale(1.15f, .5f).SetDelay(.9f).SetEase(Ease.InOutCubic).OnComplete(() => 
                {
                    _powerUpRemoveAItem.transform.DOScale(1f, .5f).SetEase(Ease.InCubic);
                });
            }
            _endGameWarning.SetActive(b);
        }

        internal void UpdatePowerUpPrices()
        {
            // The shown price is base cost times the saved multiplier, e.g. cost 10 with
            // multiplier 2 shows "20"; both arrays must be at least as long as POWERUP_COSTS.
            for (int i = 0; i < game.Game.POWERUP_COSTS.Length; i++)
            {
                _powerUpPriceTexts[i].text = (game.Game.POWERUP_COSTS[i] * DataManager.data.pg_powerupPriceMul[i]).ToString();
            }
        }

        internal void ShowMissionPopUp(MissionItem missionItem)
        {
            // A mission reached while the pop-up is up is not shown.
            if (_missionPopUp.activeSelf) return;            
            // The mission's localized text is formatted with its reach value as the only argument.
            _missionPopUp.GetComponentInChildren<TextMeshProUGUI>().text = game.MissionManager.GetLocalizationItemByType(missionItem.type)
            .Format(new string[] { missionItem.reach.ToString() });
            _missionPopUp.SetActive(true);
        }

        /// <summary>
        /// With a gain and a position, a "+gain" clone pops up at that position and the label
        /// counts up to the new score; otherwise the label is simply set.
        /// </summary>
        internal void UpdateScore(int gain = 0, Vector2? pos = null)
        {
            if(gain > 0 && pos != null)
            {
                TextWithBg text = Instantiate(_scoreGain);
                text.transform.SetParent(_scoreGain.transform.parent);
                text.gameObject.SetActive(true);
                text.text = "+" + gain.ToString();
                text.GetComponent<RectTransform>().anchoredPosition = (Vector2)pos;
                // The saved score already includes the gain, so counting starts below it: score
                // 120 with gain 20 shows 100, then counts to 120.
                int nScore = DataManager.data.pg_score - gain;
                _scoreText.text = nScore.ToString();
                // Kills a count still running so two tweens don't write the label at once.
                if(_scoreTW != null && _scoreTW.IsPlaying())
                {
                    _scoreTW.Kill();
                }
                // The count starts once 75% of the pop-up clip has played.
                _scoreTW = DOTween.To(() => nScore, x => nScore = x, DataManager.data.pg_score, ANIM_TEXT_COUNTING)
                .SetDelay(text.GetComponent<Animation>().clip.length * .75f)
                .OnUpdate(() => { _scoreText.text = nScore.ToString(); })
                .OnComplete(() => { _scoreText.text = DataManager.data.pg_score.ToString(); });
            }
            else
            {
                _scoreText.text = DataManager.data.pg_score.ToString();
            }
        }

        /// <summary>
        /// Same counting scheme as UpdateScore, plus one coin sprite per position flying to the
        /// coin label.
        /// </summary>
        internal void UpdateCoins(int gain = 0, List<Vector2> posList = null)
        {
            if(gain > 0 && posList != null)
            {
                // Flight target, converted into the canvas space that the coins' anchored
                // positions use.
                Vector2 textPos = Utils.WorldToCanvasPoint(_coinsText.transform.position);
                int i = 0;
                // i is declared outside the loop so that afterwards it holds the number of coins,
                // which is used in the count delay below.
                for (; i < posList.Count; i++)
                {
                    RectTransform coin = Instantiate(_coinGain);
                    coin.transform.SetParent(_coinGain.transform.parent);
                    coin.anchoredPosition = posList[i];
                    // Coins appear 0.125s apart. Each waits its appear clip plus 0.1s, flies 0.5s
                    // and plays the coin sound on arrival. It starts fading 0.45s into the flight
                    // and is destroyed when the fade ends.
                    Utils.WaitAndRun(i * .125f, () =>
                    {
                        coin.gameObject.SetActive(true);
                        float delay = coin.GetComponent<Animation>().clip.length + .1f;
                        coin.DOAnchorPos(textPos, ANIM_COIN_MOVE).SetDelay(delay).SetEase(Ease.InBack).OnComplete(() => { SoundManager.me.PlayCoin(); });
                        coin.GetComponent<Image>().DOFade(0, ANIM_DUR_FADE).SetDelay(delay + .45f).OnComplete(() => { Destroy(coin.gameObject); });
                    });
                }
                // The saved coins already include the gain: 50 coins with gain 5 shows 45, then
                // counts to 50.
                int nCoins = DataManager.data.u_coins - gain;
                _coinsText.text = nCoins.ToString();
                if (_coinTW != null && _coinTW.IsPlaying())
                {
                    _coinTW.Kill();
                }
                // The delay grows with the coin count, e.g. three coins add 0.525s after the clip
                // length.
                _coinTW = DOTween.To(() => nCoins, x => nCoins = x, DataManager.data.u_coins, ANIM_TEXT_COUNTING)
                .SetDelay(_coinGain.GetComponent<Animation>().clip.length + i * .175f)
                .OnUpdate(() => { _coinsText.text = nCoins.ToString(); })
                .OnComplete(() => { _coinsText.text = DataManager.data.u_coins.ToString(); });
            }
            else
            {
                _coinsText.text = DataManager.data.u_coins.ToString();
            }
        }

        internal void UpdateCrossCountdown()
        {
            CanvasGroup crossImg = _crossCounter.GetComponent<CanvasGroup>();
            // Any earlier pulse is stopped and the bar made opaque before deciding whether to
            // pulse again.
            crossImg.DOKill();
            crossImg.alpha = 1;
            // A full counter pulses from ALPHA_SELECTED to 1 and back without end.
            if (DataManager.data.pg_crossCounter == game.Game.CROSS_COUNTDOWN)
            {
                crossImg.alpha = ALPHA_SELECTED;
                _crossCounterTW = crossImg.DOFade(1, ANIM_DUR_COUNTER).SetLoops(-1, LoopType.Yoyo);
            }
            // Fill fraction, e.g. counter 3 with CROSS_COUNTDOWN 6 gives 0.5.
            _crossCounter.percent = (float)DataManager.data.pg_crossCounter / game.Game.CROSS_COUNTDOWN;
        }

        internal void CancelSelection()
        {
            // Does nothing unless the power-up mode is open, so extra calls are harmless.
            if (_cellDots.gameObject.activeSelf)
            {
                CanvasGroup crossImg = _crossCounter.GetComponent<CanvasGroup>();
                crossImg.alpha = 1;
                // A full bar keeps its pulse, which UpdateCrossCountdown started to mark it full;
                // otherwise the pulse from the countdown mode is stopped.
                if(_crossCounter.percent != 1)
                {
                    crossImg.DOKill();
                }
                _selectedCell = null;
                // Undoes the DisableUser call that opened the mode.
                game.Game.me.EnableUser();
                _cellDots.gameObject.SetActive(false);
                _cellSelectIco.gameObject.SetActive(false);
                _powerUpRemoveAItem.ResetStates();
                _powerUpCrossCountdown.ResetStates();
                _powerUpRemoveACross.ResetStates();
                _hintBox.Hide();
                // reset fades the grid material back to full alpha and clears every dot's
                // highlight.
                HighlightCell(null, true);
            }
        }

        void Update()
        {
            // Leaves the power-up mode once the EventSystem has no selected object, as after a tap
            // on nothing selectable.
            if (_cellDots.gameObject.activeSelf && EventSystem.current.currentSelectedGameObject == null)
            {
                CancelSelection();
            }
        }

        void ShowPowerUpSelection(bool cross = false, bool countdown = false)
        {
            // A button press while the mode is open either applies the pending power-up or closes
            // the mode.
            if (_cellDots.gameObject.activeSelf)
            {
                // It applies when a cell is picked, whichever of the three buttons is pressed, or
                // when countdown is pressed again during countdown selection.
                if (_selectedCell != null || (countdown && _powerUpCrossCountdown.selecting))
                {                    
                    // The branch follows the buttons' selecting flags, not the button just
                    // pressed; both removals pass the picked cell to RemoveAItem.
                    if (_powerUpRemoveACross.selecting)
                    {
                        game.Game.grid.RemoveAItem(_selectedCell.cell);
                    }
                    else if(_powerUpCrossCountdown.selecting)
                    {
                        game.Game.grid.ResetCrossCountdown();
                    }
                    else
                    {
                        game.Game.grid.RemoveAItem(_selectedCell.cell);
                    }
                    CancelSelection();
                    SoundManager.me.PlayFX(_sndPowerUpUse);
                    return;
                }
                else
                {
                    // With nothing picked the mode closes, and the method goes on to open the mode
                    // for the button just pressed.
                    CancelSelection();
                }
            }
            if (cross)
            {
                _powerUpRemoveACross.choosing = true;
                _hintBox.Show(Localization.GetItem("hintSelectCross").text);
            }
            else if(countdown)
            {
                // A pulse already running, as on a full counter, is left alone.
                if(_crossCounterTW == null || !_crossCounterTW.IsPlaying())
                {
                    CanvasGroup crossImg = _crossCounter.GetComponent<CanvasGroup>();
                    crossImg.alpha = ALPHA_SELECTED;
                    _crossCounterTW = crossImg.DOFade(1, ANIM_DUR_COUNTER).SetLoops(-1, LoopType.Yoyo);
                }
                _powerUpCrossCountdown.selecting = true;
                _hintBox.Show(Localization.GetItem("hintCrossCancel").text);                
            }
            else
            {
                _powerUpRemoveAItem.choosing = true;
                _hintBox.Show(Localization.GetItem("hintSelectDot").text);
            }

            // Each dot is told which mode is open so it can set itself up for it.
            for (int col = 0; col < game.Game.grid.size; col++)
            {
                for (int row = 0; row < game.Game.grid.size; row++)
                {
                    _cellDotList[col, row].SetActive(cross, countdown);
                }
            }
            _cellDots.gameObject.SetActive(true);
            // Game input stays off until CancelSelection.
            game.Game.me.DisableUser();
            // With no cell, the grid fades to ALPHA_NOT_SELECTED.
            HighlightCell();
        }

        void OnCellSelected()
        {
            // The tapped dot is read from the EventSystem's current selection rather than passed
            // in.
            HudPowerUpCellDot cellDot = EventSystem.current.currentSelectedGameObject.GetComponent<HudPowerUpCellDot>();
            // Tapping the picked dot again unpicks it but keeps the mode open.
            if(_selectedCell == cellDot)
            {
                _cellSelectIco.gameObject.SetActive(false);
                _selectedCell = null;
                HighlightCell();
                _powerUpRemoveAItem.selecting = false;
                _powerUpRemoveACross.selecting = false;
                return;
            }
            if (_powerUpRemoveACross.choosing)
            {
                _powerUpRemoveACross.selecting = true;
            }
            else if(_powerUpRemoveAItem.choosing)
            {
                _powerUpRemoveAItem.selecting = true;
            }
            _selectedCell = cellDot;
            // Remove-cross uses colour index 1 and other modes index 0, so the array needs two
            // entries.
            _cellSelectIco.GetComponent<Image>().color = _cellSelectIcoColors[_powerUpRemoveACross.choosing ? 1 : 0];
            _cellSelectIco.gameObject.SetActive(true);
            _cellSelectIco.position = cellDot.transform.position;
            HighlightCell(_selectedCell);
        }

        void HighlightCell(HudPowerUpCellDot cellDot = null, bool reset = false)
        {
            // reset gives 1, no cell gives 0.3, a picked cell gives 0.15.
            float endVal = reset ? 1f : cellDot == null ? ALPHA_NOT_SELECTED : ALPHA_SELECTED;
            // Fading the shared material dims every grid cell at once.
            _cellDotList[0, 0].cell.GetComponent<SpriteRenderer>().sharedMaterial.DOFade(endVal, ANIM_DUR_FADE);
            for (int col = 0; col < game.Game.grid.size; col++)
            {
                for (int row = 0; row < game.Game.grid.size; row++)
                {
                    _cellDotList[col, row].SetHighlight(cellDot, _powerUpRemoveACross.choosing, _powerUpCrossCountdown.selecting, reset);
                }
            }
        }
    }
}
