/*
 * Drives the game's own rules end to end. Each test writes a board into the saved profile through
 * Grid, starts the app through Play so the restore loads it, then swipes through Runner and checks
 * the board, cell chains, coins, mission percents or localized text. Rows turns a '/'-split string
 * into six rows of six cells, and Grid keeps each non-'.' cell as an item. Tests that replace
 * pg_grid after Play call Game.grid.Reset so the new board is loaded.
 */
using System.Collections.Generic;
using data;
using game;
using game.entities;
using Xunit;

// The rules the jobs rest on, each through the game's own code on a board set up by the saved-board
// restore. Boards are written as Runner.Board shows them, rows split by '/', missing cells empty.
public class RuleTests : GameTest {
    /// <summary>
    /// A cell's item type is its index here, so '-' is 1, '|' 2, '+' 3 and 'x' 4; '.' is never
    /// stored.
    /// </summary>
    const string TILES = ".-|+x";
    // Four full rows that never move, merge or cage.
    const string FULL = "+x+x+x/x+x+x+/+x+x+x/x+x+x+/";

    static string[] Rows(string board) {
        // The five extra slashes make sure there are at least six parts, e.g. "++/++" splits into
        // seven, so rows[r] exists for every r below 6.
        string[] rows = (board + "/////").Split('/');
        for (int r = 0; r < 6; r++) rows[r] = rows[r].PadRight(6, '.');
        return rows[..6];
    }

    static List<ProfileData.PGGridItem> Grid(string board) {
        List<ProfileData.PGGridItem> grid = new List<ProfileData.PGGridItem>();
        string[] rows = Rows(board);
        for (int r = 0; r < 6; r++)
            for (int c = 0; c < 6; c++)
                if (rows[r][c] != '.') grid.Add(new ProfileData.PGGridItem { col = c, row = r, type = TILES.IndexOf(rows[r][c]) });
        return grid;
    }

    // Starts, then plays the board through the restore that Play runs.
    void Play(string board, bool easy = false, int remaining = 0, int level = 1) {
        Start();
        ProfileData d = DataManager.data;
        d.u_tutorialViewed = true;
        d.settings_easyMode = easy;
        // A zero leaves the profile's remaining score as it was.
        if (remaining > 0) d.u_remainingScore = remaining;
        d.u_level = level;
        d.pg_gameState = 1;
        d.pg_grid = Grid(board);
        Tap("Landing/_btnPlay");
    }

    static string Board() => string.Join("/", Runner.Board());

    /// <summary>
    /// Splitting on a tile gives one more piece than the tile occurs, so "x.x" gives 3 pieces and a
    /// count of 2.
    /// </summary>
    static int Count(char tile) => Board().Split(tile).Length - 1;

    [Theory]
    // The leading tile moves first; a gap does not stop a merge; a Line and a VertLine merge
    // whichever moves; Plus and Cross merge with nothing.
    [InlineData("right", "-|/+..x/|.-/.+-/x..+", ".....+/....+x/.....+/....+-/....x+")]
    [InlineData("up", "-|.+/..x-/|-+x", "++x+/..+-/...x")]
    [InlineData("down", "-+|x/.x.+/././|..-", "///...x/.+.+/+x|-")]
    public void SwipeSlidesMergesAndRefillsTheEntryEdge(string dir, string before, string after) {
        Play(before);
        Runner.Swipe(dir);
        Runner.Settle();
        string[] board = Runner.Board(), expected = Rows(after);
        int added = 0, free = 0;
        for (int r = 0; r < 6; r++) {
            char[] row = board[r].ToCharArray();
            for (int c = 0; c < 6; c++) {
                // Only the entry edge is checked loosely (column 5 for left, column 0 for right,
                // row 5 for up, row 0 for down); every other cell is skipped here and must match
                // exactly.
                if (dir == "left" ? c < 5 : dir == "right" ? c > 0 : dir == "up" ? r < 5 : r > 0) continue;
                if (expected[r][c] == '.') free++;
                if (row[c] != expected[r][c]) added++;
                // Copying the expected edge into the board lets the full-board assert below pass
                // whatever was refilled.
                row[c] = expected[r][c];
            }
            board[r] = new string(row);
        }
        Assert.Equal(expected, board);
        // Each swipe must refill at least one free edge slot and leave at least one empty; for the
        // "right" case column 0 has six free cells, so 1 to 5 may be added.
        Assert.InRange(added, 1, free - 1);
    }

    // Two free slots on the entry edge: one is filled, with the scarcer line type as the gap is 2.
    // Eight refills, as either is a coin toss when broken.
    [Fact]
    public void ARefillLeavesASlotFreeAndBalancesLineTypes() {
        Play("+");
        for (int i = 0; i < 8; i++) {
            // Row 4 holds two equal line tiles at columns 0 and 1, so a left swipe frees rows 4
            // and 5 of column 5.
            DataManager.data.pg_grid = Grid(FULL + (i % 2 == 0 ? "--" : "||"));
            DataManager.data.pg_crossCounter = 0;
            Game.grid.Reset();
            Runner.Swipe("left");
            Runner.Settle();
            string[] board = Runner.Board();
            // The two freed slots, with dots trimmed, must hold exactly one tile of the other line
            // type.
            Assert.Equal(i % 2 == 0 ? "|" : "-", (board[4][5] + "" + board[5][5]).Trim('.'));
        }
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void OnlyARunningSavedBoardIsRestoredAndAFreshOneHasNoCross(int state) {
        Play("+");
        DataManager.data.pg_gameState = state;
        DataManager.data.pg_grid = Grid("x.x/.x");
        DataManager.data.pg_crossCounter = 9;
        Game.grid.Reset();
        if (state == 1) {
            Assert.Equal(Rows("x.x/.x"), Runner.Board());
            return;
        }
        // State 2 builds a fresh board with no cross, at most six tiles, and leaves the counter at
        // 9.
        Assert.Equal(0, Count('x'));
        Assert.InRange(36 - Count('.'), 1, 6);
        Assert.Equal(9, DataManager.data.pg_crossCounter);
    }

    [Theory]
    [InlineData("++/++", 1)]
    [InlineData("////....++/....++", 1)]
    [InlineData("xxx/xxx/xxx", 4)]
    [InlineData("+x/++", 0)]
    [InlineData("--/--", 0)]
    public void A2x2OfOneCageTypeMakesACage(string board, int cages) {
        Play(board);
        int chained = 0;
        foreach (GridCell cell in Game.grid.cells)
            if (cell.item && cell.item.chain.isChained) chained++;
        Assert.Equal(cages, chained);
    }

    [Fact]
    public void CoinsNeverGoBelowZero() {
        Play("+");
        DataManager.data.u_coins = 20;
        // 20 - 50 is clamped to 0.
        Game.me.AddToCoins(-50);
        Assert.Equal(0, DataManager.data.u_coins);
    }

    static MissionItem Mission(MissionManager.TYPES type, int reach) => MissionManager.list.Find(m => m.type == type && m.reach == reach);

    [Fact]
    public void MissionPercentIsClampedAndReachedStaysReached() {
        Play("+");
        ProfileData d = DataManager.data;
        // One swipe brings the totals to 1500 and 50: 1500 of 1000 is 1, 1500 of 15000 is 0.1, and
        // 50 of 50 is 1.
        d.u_moveCount = 1499;
        d.pg_moveCount = 49;
        Runner.Swipe("left");
        Runner.Settle();
        Assert.Equal(1f, Mission(MissionManager.TYPES.TOT_MOVE_COUNT, 1000).percent);
        Assert.Equal(0.1f, Mission(MissionManager.TYPES.TOT_MOVE_COUNT, 15000).percent);
        Assert.Equal(1f, Mission(MissionManager.TYPES.PG_MOVE_COUNT, 50).percent);
        Assert.Equal(new[] { 9001, 10001 }, d.u_missions.ConvertAll(m => m.id));
        // After the next swipe the count is -1, so the 500 mission clamps to 0 while the reached
        // 50 mission stays at 1.
        d.pg_moveCount = -2;
        Runner.Swipe("right");
        Runner.Settle();
        Assert.Equal(1f, Mission(MissionManager.TYPES.PG_MOVE_COUNT, 50).percent);
        Assert.Equal(0f, Mission(MissionManager.TYPES.PG_MOVE_COUNT, 500).percent);
    }

    [Theory]
    [InlineData("newLevel", 0, "Level 7")]
    [InlineData("missionReachLevel", 1, "7. seviyeye ulaş")]
    [InlineData("unknown", 0, null)]
    public void LocalizedTextsFormatInBothLanguages(string key, int lang, string text) {
        Start();
        DataManager.data.settings_lang = lang;
        // An unknown key returns null, and ?. makes the result null.
        Assert.Equal(text, Localization.GetItem(key)?.Format("7"));
    }
}
