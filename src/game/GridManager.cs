/*
 * Runs the square tile board: Awake builds a size-by-size array of pooled cells and registers
 * Swipe with the swipe helper, and Reset fills it either from the saved grid or with random tiles.
 * A finished swipe moves every item in order and re-evaluates chains. DoAfterAnim then spawns new
 * tiles along the edge opposite the swipe, updates move counters, saves and decides whether the
 * game ends. ChainExplode pays coins and score for a connected group of chained tiles, and the two
 * power-up methods spend coins and raise their price multipliers. _typeIntensity steers which line
 * type RandomItem creates, and _hasChained, set by CheckChains, holds off the end-game check while
 * a chain is pending.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game {
    class GridManager : MonoBehaviour {

        /// <summary>
        /// Gap between the Line and VertLine counts at which RandomItem stops choosing at random
        /// and forces the scarcer type.
        /// </summary>
        const int TYPE_RND_DIFF_FACTOR = 2;
        /// <summary>
        /// Seconds the board takes to tween back to its resting position after a swipe ends.
        /// </summary>
        const float SWIPE_ANIM_DUR = 0.2f;

        #region params
        /// <summary>
        /// Tile counts indexed by (int)GridItem.TYPES; CreateItem adds to it for each non-Cross
        /// tile, and NewFillInDir rebuilds it from the board counting only Line and VertLine.
        /// </summary>
        int[] _typeIntensity;
        /// <summary>
        /// True when the latest CheckChains found at least one chained item; DoAfterAnim reads it
        /// so a crowded board with a pending chain does not warn or end the game.
        /// </summary>
        bool _hasChained;
        #endregion


        #region properties
        /// <summary>
        /// Side length of the board; cells holds _size × _size slots, 36 for the default 6.
        /// </summary>
        int _size = 6;
        internal int size {
            get { return _size; }
        }
        /// <summary>
        /// Passed to the swipe helper and used by DoAfterAnim, which waits three quarters of it,
        /// 0.2625 s with the default, before filling.
        /// </summary>
        float _animTime = 0.35f;
        internal float animTime {
            get { return _animTime; }
        }
        /// <summary>
        /// Set in Awake so the grid is centred on the origin: for size 6 it is (-2.5, -2.65), the y
        /// lowered by 0.15.
        /// </summary>
        internal Vector2 startPos { get; private set; }
        /// <summary>
        /// Indexed [col, row]; a slot stays null if the pool returned no cell object.
        /// </summary>
        internal entities.GridCell[,] cells { get; private set; }
        internal Transform layoutCont { get; private set; }
        internal Transform entitiesCont { get; private set; }
        internal utils.SwipeHelper swipeHelper { get; private set; }
        #endregion


        #region monobehaviour
        private void Awake() {
            layoutCont = transform.Find("Layout");
            entitiesCont = transform.Find("Entities");
            // For size 6 this gives -3 + 0.5 = -2.5.
            float startXY = _size * -.5f + .5f;
            startPos = new Vector2(startXY, startXY - 0.15f);
            // The cells must exist before the helper is set up, because a swipe reads cells at
            // once.
            GenerateCells();
            // The helper's touch area is a square of side size + 1 whose corner sits one unit left
            // of and half a unit below startPos, e.g. corner (-3.5, -3.15) and side 7 for size 6.
            swipeHelper = GetComponent<utils.SwipeHelper>().Init(Swipe, _animTime, new Rect(new Vector2(startPos.x - 1f, startPos.y - 0.5f), new Vector2(_size + 1, _size + 1)));
        }
        #endregion


        
        #region public
        /// <summary>
        /// Buys power-up 0: when coins cover multiplier × base cost it zeroes the cross counter,
        /// charges the coins and raises the multiplier by one, capped at POWERUP_COST_MUL_MAX;
        /// otherwise it only calls PauseGame(false, true) and changes nothing.
        /// </summary>
        internal void ResetCrossCountdown() {
            int price = data.DataManager.data.pg_powerupPriceMul[0] * Game.POWERUP_COSTS[0];
            if(data.DataManager.data.u_coins < price) {
                Game.me.PauseGame(false, true);
                return;
            }
            data.DataManager.data.pg_crossCounter = 0;
            Game.me.AddToCoins(-price);
            data.DataManager.data.pg_powerupPriceMul[0]++;
            if (data.DataManager.data.pg_powerupPriceMul[0] > Game.POWERUP_COST_MUL_MAX) {
                data.DataManager.data.pg_powerupPriceMul[0] = Game.POWERUP_COST_MUL_MAX;
            }
            // Both the per-game (pg_) and lifetime (u_) usage counters grow before the HUD and
            // missions are refreshed.
            data.DataManager.data.pg_powerupUse++;
            data.DataManager.data.u_powerupUse++;
            ui.screen.Hud.me.UpdatePowerUpPrices();
            ui.screen.Hud.me.UpdateCrossCountdown();
            MissionManager.CheckMissions(MissionManager.CHECK_TYPES.POWERUP);
        }

        /// <summary>
        /// Removes one tile for a price: a Cross uses power-up slot 1, any other type slot 2, each
        /// with its own multiplier. A null cell or empty cell returns at once, too few coins
        /// returns after PauseGame(false, true), and coins are charged before the tile is removed.
        /// </summary>
        internal void RemoveAItem(entities.GridCell cell) {
            if (cell == null || cell.item == null) {
                return;
            }
            int idx = cell.item.type == entities.GridItem.TYPES.Cross ? 1 : 2;
            int price = data.DataManager.data.pg_powerupPriceMul[idx] * Game.POWERUP_COSTS[idx];
            if (data.DataManager.data.u_coins < price) {
                Game.me.PauseGame(false, true);
                return;
            }
            Game.me.AddToCoins(-price);
            cell.item.Remove(true);
            // The freed cell can change chains and the free-cell count, so chains are re-evaluated
            // with forced animation and the warning refreshed.
            CheckChains(true, true);
            data.DataManager.data.pg_powerupPriceMul[idx]++;
            if (data.DataManager.data.pg_powerupPriceMul[idx] > Game.POWERUP_COST_MUL_MAX) {
                data.DataManager.data.pg_powerupPriceMul[idx] = Game.POWERUP_COST_MUL_MAX;
            }
            data.DataManager.data.pg_powerupUse++;
            data.DataManager.data.u_powerupUse++;
            ui.screen.Hud.me.UpdatePowerUpPrices();
            MissionManager.CheckMissions(MissionManager.CHECK_TYPES.POWERUP);
        }

        /// <summary>
        /// Walks outward from the item's cell one step at a time in the given direction, Top
        /// meaning decreasing row, and returns the first item found, or null at the board edge or
        /// for DIR.Null. Example: an item at col 3 scanning Left checks cols 2, 1 and 0.
        /// </summary>
        internal entities.GridItem GetClosestItem(entities.GridItem itm, utils.SwipeHelper.DIR dir) {
            int col = itm.cell.col;
            int row = itm.cell.row;
            switch (dir) {
                case utils.SwipeHelper.DIR.Left:
                    for (col = itm.cell.col - 1; col > -1; col--) {
                        if (cells[col, row].item) {
                            return cells[col, row].item;
                        }
                    }
                    break;
                case utils.SwipeHelper.DIR.Right:
                    for (col = itm.cell.col + 1; col < _size; col++) {
                        if (cells[col, row].item) {
                            return cells[col, row].item;
                        }
                    }
                    break;
                case utils.SwipeHelper.DIR.Top:
                    for (row = itm.cell.row - 1; row > -1; row--) {
                        if (cells[col, row].item) {
                            return cells[col, row].item;
                        }
                    }
                    break;
                case utils.SwipeHelper.DIR.Bottom:
                    for (row = itm.cell.row + 1; row < _size; row++) {
                        if (cells[col, row].item) {
                            return cells[col, row].item;
                        }
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Clears the board and rebuilds it for a resumed or new game.
        /// </summary>
        internal void Reset() {
            // The loop always reads child 0, so it ends only if Remove(true) takes that child out
            // of entitiesCont.
            while (entitiesCont.childCount > 0) {
                entitiesCont.GetChild(0).GetComponent<entities.GridItem>().Remove(true);
            }
            // A zeroed counter for each enum value, made before any tile is created so CreateItem
            // can index it.
            _typeIntensity = new int[Enum.GetNames(typeof(entities.GridItem.TYPES)).Length];

            // A running state restores a saved board; any other starts fresh with up to six random
            // tiles, fewer when random positions repeat, since RandomItem skips occupied cells.
            if (data.DataManager.data.pg_gameState == (int)GAME_STATES.RUNNING) {
                for (int i = 0; i < data.DataManager.data.pg_grid.Count; i++) {
                    data.ProfileData.PGGridItem itm = data.DataManager.data.pg_grid[i];
                    CreateItem(itm.col, itm.row, (entities.GridItem.TYPES)itm.type);
                }
                // Restored tiles may already form chains, so they are evaluated and the warning
                // updated right away.
                CheckChains(true, true);
            }
            else {
                for (int i = 0; i < _size; i++) {
                    RandomItem(UnityEngine.Random.Range(0, _size), UnityEngine.Random.Range(0, _size), true);
                }
            }
        }
        #endregion



        #region methods
        /// <summary>
        /// Takes size² cells from the pool, tells each its column i and row j, and stores it at [i,
        /// j]; a null from the pool leaves that slot empty.
        /// </summary>
        private void GenerateCells() {
            cells = new entities.GridCell[_size, _size];
            for (int i = 0; i < _size; i++) {
                for (int j = 0; j < _size; j++) {
                    Transform trans = utils.ObjectPool.me.GetObject("GridCell");
                    if(!trans) {
                        continue;
                    }
                    entities.GridCell cell = trans.GetComponent<entities.GridCell>();
                    cell.Init(i, j);
                    cells[i, j] = cell;
                }
            }
        }

        /// <summary>
        /// Callback given to the swipe helper; nothing happens while the user is disabled.
        /// </summary>
        private void Swipe(utils.SwipeHelper.DIR dir, utils.SwipeHelper.STATE state, Vector2 diff) {
            if (Game.me.userDisabled) {
                return;
            }
            if (state == utils.SwipeHelper.STATE.Swiping) {
                // While dragging, the board follows the drag offset scaled down by ppu × 20.
                transform.localPosition = diff / (ui.UIManager.me.ppu * 20);
            }
            else if (state == utils.SwipeHelper.STATE.End) {
                // On End the board always tweens back to the origin, even for DIR.Null, which
                // moves no items.
                transform.DOLocalMove(Vector3.zero, SWIPE_ANIM_DUR).SetEase(Ease.OutSine);
                if (dir == utils.SwipeHelper.DIR.Null) {
                    return;
                }
                // Items are visited from the edge they move toward (Left: col 0 first, Right: col
                // size-1 first, Top: row 0 first, Bottom: row size-1 first), so front items move
                // before those behind them.
                switch (dir) {
                    case utils.SwipeHelper.DIR.Left:
                        for (int col = 0; col < _size; col++) {
                            for (int row = 0; row < _size; row++) {
                                if (cells[col, row].item) {
                                    cells[col, row].item.Swipe(dir);
                                }
                            }
                        }
                        break;
                    case utils.SwipeHelper.DIR.Right:
                        for (int col = _size - 1; col > -1; col--) {
                            for (int row = 0; row < _size; row++) {
                                if (cells[col, row].item) {
                                    cells[col, row].item.Swipe(dir);
                                }
                            }
                        }
                        break;
                    case utils.SwipeHelper.DIR.Top:
                        for (int col = 0; col < _size; col++) {
                            for (int row = 0; row < _size; row++) {
                                if (cells[col, row].item) {
                                    cells[col, row].item.Swipe(dir);
                                }
                            }
                        }
                        break;
                    case utils.SwipeHelper.DIR.Bottom:
                        for (int col = 0; col < _size; col++) {
                            for (int row = _size - 1; row > -1; row--) {
                                if (cells[col, row].item) {
                                    cells[col, row].item.Swipe(dir);
                                }
                            }
                        }
                        break;
                }
                // Chains are checked at once without forced animation or warning; filling,
                // counters and the end-game test wait for DoAfterAnim.
                CheckChains();
                StartCoroutine(DoAfterAnim(dir));
            }
        }

        /// <summary>
        /// Runs after three quarters of animTime. NewFillInDir counts empty cells before adding
        /// tiles, so emptyCount describes the board right after the slide.
        /// </summary>
        IEnumerator DoAfterAnim(utils.SwipeHelper.DIR dir) {
            yield return new WaitForSeconds(_animTime * 0.75f);
            int emptyCount = NewFillInDir(dir);
            data.DataManager.data.pg_moveCount++;
            data.DataManager.data.u_moveCount++;
            data.DataManager.data.SetCurrentGrid();
            MissionManager.CheckMissions(MissionManager.CHECK_TYPES.MOVE_COUNT);
            data.DataManager.MarkForSave();
            // Warns when fewer than 3 cells were free and no chain is pending; the game ends only
            // when none were free, e.g. 0 empty with _hasChained false.
            ui.screen.Hud.me.EndGameWarning(emptyCount < 3 && !_hasChained);
            if (emptyCount < 1 && !_hasChained) {
                Game.me.EndGame();
            }
        }

        /// <summary>
        /// Pops a connected group of chained tiles of item's type: each one explodes, coin popups
        /// start half a cell right of and below each tile, and the group's bounding box places the
        /// score popup.
        /// </summary>
        internal void ChainExplode(entities.GridItem item) {
            List<entities.GridItem> items = ChainTreeLoop(item, new List<entities.GridItem>() { item });
            // After the loop and the half-cell shift the midpoint of the two corners is where the
            // score popup appears.
            Vector2 topLeft = items[0].transform.position, bottomRight = topLeft;
            Vector2 tempPos;
            List<Vector2> bonusPos = new List<Vector2>();
            for (int i = 0; i < items.Count; i++) {
                tempPos = items[i].transform.position;
                // World y grows upward, so topLeft keeps the smallest x and largest y, bottomRight
                // the opposite.
                if (tempPos.x < topLeft.x) {
                    topLeft.x = tempPos.x;
                }
                if (tempPos.x > bottomRight.x) {
                    bottomRight.x = tempPos.x;
                }
                if (tempPos.y > topLeft.y) {
                    topLeft.y = tempPos.y;
                }
                if (tempPos.y < bottomRight.y) {
                    bottomRight.y = tempPos.y;
                }
                tempPos.x += 0.5f;
                tempPos.y -= 0.5f;
                bonusPos.Add(utils.Utils.WorldToCanvasPoint(tempPos));
                items[i].chain.Explode();
            }
            // Example: a single item at (0, 0) gives topLeft (1, -1) and bottomRight (0, 0), so
            // the midpoint is (0.5, -0.5), the same half-cell offset the coin popups use.
            topLeft.x++;
            topLeft.y--;
            // Linked cages pay a 1.5x bonus, rounded: 2 tiles give 3, 3 give 4 (4.5 rounds to even),
            // 4 give 6.
            int chain = items.Count > 1 ? Mathf.RoundToInt(items.Count * 1.5f) : items.Count;
            // Plus groups pay chain coins and chain × 4 score, e.g. 3 tiles give 4 coins and 16
            // points; Cross groups pay chain × 2 coins and no score. Pop counters grow by the raw
            // tile count, not by chain.
            if(item.type == entities.GridItem.TYPES.Plus) {
                data.DataManager.data.pg_cagePlusPop += items.Count;
                data.DataManager.data.u_cagePlusPop += items.Count;
                Game.me.AddToCoins(chain, bonusPos);
                Game.me.AddToScore(chain * 4, utils.Utils.WorldToCanvasPoint(Vector2.Lerp(bottomRight, topLeft, 0.5f)));
            }
            else if (item.type == entities.GridItem.TYPES.Cross) {
                data.DataManager.data.pg_cageCrossPop += items.Count;
                data.DataManager.data.u_cageCrossPop += items.Count;
                Game.me.AddToCoins(chain * 2, bonusPos);
            }
            // Shake strength grows by 0.05 per tile, and the pop sound is given the group size and
            // whether it is a Cross.
            Game.me.ShakeScreen(items.Count * 0.05f);
            utils.SoundManager.me.PlayPopSound(items.Count, item.type == entities.GridItem.TYPES.Cross);
            // Saves the grid and checks cage missions before chains are re-evaluated on the
            // emptied board.
            data.DataManager.data.SetCurrentGrid();
            MissionManager.CheckMissions(MissionManager.CHECK_TYPES.CAGES);
            CheckChains(true, true);
        }

        /// <summary>
        /// Depth-first search over the left, upper, right and lower neighbours, with off-board ones
        /// set to null. A neighbour joins itmList if it is chained, of the same type and not yet
        /// listed, and its own neighbours are then searched; the list passed in is filled and
        /// returned. The start item is added by the caller and is never tested for being chained
        /// itself.
        /// </summary>
        private List<entities.GridItem> ChainTreeLoop(entities.GridItem item, List<entities.GridItem> itmList) {
            entities.GridCell[] adjacents = new entities.GridCell[] {
                item.cell.col > 0 ? cells[item.cell.col - 1, item.cell.row] : null,
                item.cell.row > 0 ? cells[item.cell.col, item.cell.row - 1] : null,
                item.cell.col < _size - 1 ? cells[item.cell.col + 1, item.cell.row] : null,
                item.cell.row < _size - 1 ? cells[item.cell.col, item.cell.row + 1] : null
            };
            for (int i = 0; i < adjacents.Length; i++) {
                entities.GridItem tempItem = adjacents[i] && adjacents[i].item ? adjacents[i].item : null;
                if (tempItem && tempItem.chain.isChained && tempItem.type == item.type && !itmList.Contains(tempItem)) {
                    itmList.Add(tempItem);
                    ChainTreeLoop(tempItem, itmList);
                }
            }
            return itmList;
        }

        /// <summary>
        /// Calls chain.Check on every item, even after one reports a chain, so each one is updated;
        /// _hasChained ends true if any did. Empty cells are counted for the optional warning,
        /// shown when fewer than 3 are empty and nothing chained.
        /// </summary>
        private void CheckChains(bool forceAnim = false, bool checkWarning = false) {
            _hasChained = false;
            int emptyCount = 0;
            for(int i = 0; i < _size; i++) {
                for(int j = 0; j < _size; j++) {
                    if (cells[i, j].item) {
                        bool hasChained = cells[i, j].item.chain.Check(forceAnim);
                        if (hasChained && !_hasChained) {
                            _hasChained = true;
                        }
                    }
                    else {
                        emptyCount++;
                    }
                }
            }

            if (checkWarning) {
                ui.screen.Hud.me.EndGameWarning(emptyCount < 3 && !_hasChained);
            }
        }

        /// <summary>
        /// Fills part of the edge opposite a swipe and returns the number of empty cells counted
        /// before filling.
        /// </summary>
        private int NewFillInDir(utils.SwipeHelper.DIR dir) {
            // Recounted from scratch so the Line/VertLine balance matches the board after sliding
            // and popping.
            _typeIntensity = new int[_typeIntensity.Length];
            entities.GridCell cell;
            int col, row;
            int emptyCount = 0;
            for (col = 0; col < _size; col++) {
                for (row = 0; row < _size; row++) {
                    cell = cells[col, row];
                    if (cell.item) {
                        if (cell.item.type == entities.GridItem.TYPES.Line || cell.item.type == entities.GridItem.TYPES.VertLine) {
                            _typeIntensity[((int)cell.item.type)]++;
                        }
                    }
                    if (!cell.item) {
                        emptyCount++;
                    }
                }
            }
            List<int[]> available = new List<int[]>();
            for (int i = 0; i < _size; i++) {
                // The free cells examined lie on the edge opposite the swipe: Left scans column
                // size-1, Right column 0, Top row size-1, Bottom row 0, with i running along that
                // edge.
                col = dir == utils.SwipeHelper.DIR.Left ? _size - 1 : dir == utils.SwipeHelper.DIR.Right ? 0 : i;
                row = dir == utils.SwipeHelper.DIR.Top ? _size - 1 : dir == utils.SwipeHelper.DIR.Bottom ? 0 : i;
                if (!cells[col, row].item) {
                    available.Add(new int[] { col, row });
                }
            }
            // A full edge adds no tiles and leaves the cross counter unchanged.
            if(available.Count < 1) {
                return emptyCount;
            }

            utils.IListExtensions.Shuffle(available);
            // Integer Random.Range excludes the upper bound, so 1 to available.Count - 1 tiles are
            // placed, e.g. 1 to 3 of 4 free cells; with one free cell min equals max and 1 is
            // returned.
            int count = UnityEngine.Random.Range(1, available.Count);
            // Counted once per fill, not per tile; RandomItem turns a tile into a Cross once the
            // counter exceeds CROSS_COUNTDOWN.
            data.DataManager.data.pg_crossCounter++;
            for (int i = 0; i < count; i++) {
                RandomItem(available[i][0], available[i][1]);
            }
            // Keeps the counter from staying above the threshold after the fill.
            if (data.DataManager.data.pg_crossCounter > Game.CROSS_COUNTDOWN) {
                data.DataManager.data.pg_crossCounter = 0;
            }
            // The HUD countdown is refreshed after any reset made during the fill.
            ui.screen.Hud.me.UpdateCrossCountdown();
            return emptyCount;
        }

        /// <summary>
        /// Creates one tile in an empty cell; an occupied cell is left unchanged.
        /// </summary>
        private void RandomItem(int col, int row, bool firstRun = false) {
            if (cells[col, row].item) {
                return;
            }
            // Positive diff means more Lines than VertLines on the board.
            int diff = _typeIntensity[(int)entities.GridItem.TYPES.Line] - _typeIntensity[(int)entities.GridItem.TYPES.VertLine]; // only lines because crosses dont have a special type
            // A gap of 2 or more forces the scarcer line type; otherwise Range(1, 3) picks Line or
            // VertLine at random.
            int rnd = diff >= TYPE_RND_DIFF_FACTOR ? (int)entities.GridItem.TYPES.VertLine : diff <= -TYPE_RND_DIFF_FACTOR ? (int)entities.GridItem.TYPES.Line : UnityEngine.Random.Range(1, 3);
            // Once the countdown passes the threshold the next tile becomes a Cross and the counter
            // restarts; the opening board never gets one.
            if (data.DataManager.data.pg_crossCounter > Game.CROSS_COUNTDOWN && !firstRun) {
                rnd = (int)entities.GridItem.TYPES.Cross;
                data.DataManager.data.pg_crossCounter = 0;
            }
            // Example: 4 Lines and 2 VertLines give diff 2, so a VertLine is created unless a
            // Cross replaces it.
            CreateItem(col, row, (entities.GridItem.TYPES)rnd);
            // A new Cross is checked for chains at once with forced animation.
            if(rnd == (int)entities.GridItem.TYPES.Cross) {
                CheckChains(true);
            }
        }

        /// <summary>
        /// Places a pooled tile of the given type at [col, row]; if the pool returns nothing, no
        /// tile is placed and no count changes. Cross tiles are never added to _typeIntensity.
        /// </summary>
        private void CreateItem(int col, int row, entities.GridItem.TYPES type) {
            Transform trans = utils.ObjectPool.me.GetObject("GridItem");
            if (trans) {
                if (type != entities.GridItem.TYPES.Cross) {
                    _typeIntensity[((int)type)]++;
                }
                entities.GridItem component = trans.GetComponent<entities.GridItem>();
                component.Init(type);
                cells[col, row].SetItem(component);
            }
        }
        #endregion

    }
}
