using System;
using System.Collections.Generic;

namespace data {
    /// <summary>
    /// The saved profile: settings_ for the settings screen, u_ for the player's lifetime stats and
    /// pg_ for the game in progress. JsonUtility saves the public fields.
    /// </summary>
    [Serializable]
    internal class ProfileData {

        [Serializable]
        internal class PGGridItem {
            public int col, row, type;
        }

        [Serializable]
        internal class MissionsItem {
            public int id, type;
            public bool reached, claimed;

            internal MissionsItem Init(int id, int type) {
                this.id = id;
                this.type = type;
                return this;
            }
        }

        public bool settings_easyMode;
        public bool settings_nightMode;
        public int settings_lang;
        public bool settings_mutedSound;
        public bool settings_mutedMusic;
        public bool settings_cloudSave;

        public int u_level = 1;
        public int u_remainingScore;
        public int u_coins;
        public int u_bestScore;
        public int u_totalScore;
        public int u_gameCount;
        public int u_moveCount;
        public int u_powerupUse;
        public int u_cagePlusPop;
        public int u_cageCrossPop;
        public bool u_tutorialViewed;
        public bool u_boardsReminderViewed;
        public bool u_boardCloudAlertViewed;
        public bool u_rateUsDontShow;
        public long u_rewardVideoTime;
        public bool[] u_achiQuotes;
        public List<MissionsItem> u_missions = new List<MissionsItem>();

        public int pg_score;
        public bool pg_best;
        public int pg_gameState;
        public int pg_crossCounter;
        public int[] pg_powerupPriceMul = new int[] { 1, 1, 1 };
        public int pg_powerupUse;
        public int pg_cagePlusPop;
        public int pg_cageCrossPop;
        public int pg_moveCount;
        public List<PGGridItem> pg_grid = new List<PGGridItem>();

        public string fcmToken;

        // A property, so it is never saved: true only for a profile that no save was found for.
        internal bool firstRun { get; set; }

        /// <summary>
        /// Fills what an older save lacks.
        /// </summary>
        internal void Init() {
            if (u_level < 1) {
                u_level = 1;
            }
            if (u_missions == null) {
                u_missions = new List<MissionsItem>();
            }
            if (pg_grid == null) {
                pg_grid = new List<PGGridItem>();
            }
            if (pg_powerupPriceMul == null || pg_powerupPriceMul.Length != 3) {
                pg_powerupPriceMul = new int[] { 1, 1, 1 };
            }
        }

        /// <summary>
        /// Clears the pg_ values for a new game, unless force is off and the saved game is still
        /// running: GridManager.Reset then restores its board.
        /// </summary>
        internal void ResetBeforeStart(bool force) {
            if (!force && pg_gameState == (int)game.GAME_STATES.RUNNING) {
                return;
            }
            pg_gameState = (int)game.GAME_STATES.NONE;
            pg_score = 0;
            pg_best = false;
            pg_crossCounter = 0;
            pg_powerupPriceMul = new int[] { 1, 1, 1 };
            pg_powerupUse = 0;
            pg_cagePlusPop = 0;
            pg_cageCrossPop = 0;
            pg_moveCount = 0;
            pg_grid = new List<PGGridItem>();
        }

        internal void SetCurrentGrid() {
            pg_grid = new List<PGGridItem>();
            game.entities.GridCell[,] cells = game.Game.grid.cells;
            for (int col = 0; col < cells.GetLength(0); col++) {
                for (int row = 0; row < cells.GetLength(1); row++) {
                    game.entities.GridCell cell = cells[col, row];
                    if (cell && cell.item) {
                        pg_grid.Add(new PGGridItem { col = col, row = row, type = (int)cell.item.type });
                    }
                }
            }
        }
    }
}
