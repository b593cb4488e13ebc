using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using data;
using game;
using ui.display;

// The jobs of a game, played through the start's input.
public class GameJobTests : GameTest {
    /// <summary>
    /// The live profile: the tests write it after Start and before Play, so the board and the Hud
    /// pick up those values.
    /// </summary>
    static ProfileData D => DataManager.data;

    // Sets the saved running board (rows as Runner.Board prints them) for Play to restore.
    static void Saved(params string[] rows) {
        D.pg_gameState = 1;
        D.pg_grid.Clear();
        // The row index becomes row and the character index becomes col. Each character other than
        // '.' is stored as its index in ".-|+x", so '-' is 1, '|' is 2, '+' is 3 and 'x' is 4. For
        // example, row 0 "-..|" adds (col 0, type 1) and (col 3, type 2).
        for (int r = 0; r < rows.Length; r++)
            for (int c = 0; c < rows[r].Length; c++)
                if (rows[r][c] != '.')
                    D.pg_grid.Add(new ProfileData.PGGridItem { col = c, row = r, type = ".-|+x".IndexOf(rows[r][c]) });
    }

    // Presses Play with the tutorial seen, on the saved board if given.
    static void Play(params string[] rows) {
        // Without this, Play opens Tutorial instead of the Hud, as GameFromPlayToEnd shows.
        D.u_tutorialViewed = true;
        // With no rows the saved state stays as Start loaded it, so a fresh profile starts a new
        // board.
        if (rows.Length > 0) Saved(rows);
        Tap("Landing/_btnPlay");
        Assert.True(Runner.IsOpen("Hud"));
    }

    static void Swipe(string dir) {
        Assert.True(Runner.Swipe(dir));
        Runner.Settle();
    }

    static string Text(string path) {
        Transform t = Runner.Find(Scene.canvas, path);
        // The Unity bool test is false for a missing component, so this falls back to the TMP_Text
        // on the same object.
        TextWithBg bg = t.GetComponent<TextWithBg>();
        return bg ? bg.text : t.GetComponent<TMP_Text>().text;
    }

    static string Cells => string.Concat(Runner.Board());

    static int Count(string s, char c) => s.Count(x => x == c);

    [Fact]
    public void GameFromPlayToEnd() {
        Start();
        D.u_boardsReminderViewed = true;
        // The first row has five characters, so 35 tiles fill the board and only row 0, col 5 is
        // empty. Alternating '+' and 'x' never merge.
        Saved("+x+x+", "x+x+x+", "+x+x+x", "x+x+x+", "+x+x+x", "x+x+x+");
        Tap("Landing/_btnPlay");
        // The tutorial flag is not set yet, so Play shows the tutorial first. Closing it opens the
        // Hud and sets the flag.
        Assert.True(Runner.IsOpen("Tutorial"));
        Assert.False(Runner.IsOpen("Hud"));
        Tap("Tutorial/_btnClose");
        Assert.True(Runner.IsOpen("Hud"));
        Assert.True(D.u_tutorialViewed);
        Assert.Equal(35, 36 - Count(Cells, '.'));
        // The first swipe only fills the one gap, at [0][5]. The second swipe, on a full board
        // with no merge and no cage, ends the game.
        Swipe("left");
        Assert.NotEqual('.', Runner.Board()[0][5]);
        Assert.True(Runner.IsOpen("Hud"));
        Swipe("left");
        Assert.True(Runner.IsOpen("End"));
        Assert.Equal(1, D.u_gameCount);
        Assert.Equal((int)GAME_STATES.ENDED, D.pg_gameState);
        // Replay starts a fresh board; a swipe slides every tile to the left and refills the right edge.
        Tap("End/_btnRePlay");
        Assert.True(Runner.IsOpen("Hud"));
        Assert.InRange(36 - Count(Cells, '.'), 1, 6);
        Swipe("left");
        foreach (string row in Runner.Board())
            Assert.Matches(@"^[^.]*\.*.$", row);
        Assert.Contains(Runner.Board(), row => row[5] != '.');
    }

    // Plus and Cross tiles never merge; a full board whose corner is a cage waits for the pop.
    [Fact]
    public void FullBoardWithCageGoesOn() {
        Start();
        // Cells (0,0), (1,0), (2,0), (0,1) and (1,1) are '+', making the corner cage on an
        // otherwise full board.
        Play("+++x+x", "++x+x+", "+x+x+x", "x+x+x+", "+x+x+x", "x+x+x+");
        Swipe("left");
        // The swipe still counts as a move, and the game stays running instead of opening End.
        Assert.Equal(1, D.pg_moveCount);
        Assert.True(Runner.IsOpen("Hud"));
        Assert.Equal((int)GAME_STATES.RUNNING, D.pg_gameState);
    }

    [Fact]
    public void LineMeetingVertLineMakesPlus() {
        Start();
        // The '|' at col 3 slides left into the '-' at col 0. Together they make a '+' there,
        // score 1, and the rest of the row stays empty.
        Play("-..|");
        Swipe("left");
        Assert.Equal('+', Runner.Board()[0][0]);
        Assert.Equal("+....", Runner.Board()[0].Substring(0, 5));
        Assert.Equal(1, D.pg_score);
        Assert.Equal("1", Text("Hud/_scoreText"));
    }

    [Theory]
    [InlineData(false, 5)]
    [InlineData(true, 10)]
    public void CrossArrivesAfterCountdown(bool easy, int moves) {
        Start();
        D.settings_easyMode = easy;
        Play();
        // Cycling through all four directions keeps the tiles moving, so every swipe counts as a
        // move.
        string[] dirs = { "left", "up", "right", "down" };
        for (int i = 0; i < moves; i++) {
            Swipe(dirs[i % 4]);
            Assert.DoesNotContain('x', Cells);
        }
        Assert.Equal(moves, D.pg_crossCounter);
        // The next swipe after the countdown of 5 moves (normal) or 10 (easy) brings exactly one
        // cross and resets the counter.
        Swipe(dirs[moves % 4]);
        Assert.Equal(1, Count(Cells, 'x'));
        Assert.Equal(0, D.pg_crossCounter);
    }

    // A lone cage; three linked ones pay RoundToInt(4.5) = 4; crosses pay double coins and no score;
    // easy mode floors: 3 coins give 1.
    [Theory]
    [InlineData('+', 2, false, 1, 4)]
    [InlineData('+', 4, false, 4, 16)]
    [InlineData('x', 2, false, 2, 0)]
    [InlineData('+', 3, true, 1, 6)]
    public void DoubleTapPopsCage(char type, int width, bool easy, int coins, int score) {
        Start();
        D.settings_easyMode = easy;
        // Two equal rows make a 2-by-width block of one type, for example 4 tiles for width 2 or 8
        // for width 4.
        string row = new string(type, width);
        Play(row, row);
        // Runner.Tap takes (col, row). The first tap removes nothing, as the tile count shows; the
        // second tap pops the block.
        Runner.Tap(0, 0);
        Assert.Equal(width * 2, 36 - Count(Cells, '.'));
        Runner.Tap(0, 0);
        Runner.Settle();
        Assert.Equal(new string('.', 36), Cells);
        Assert.Equal(coins, D.u_coins);
        Assert.Equal(score, D.pg_score);
    }

    // The cage's coin and round(level * 0.75) * 50, at most 1500; the points past the target carry
    // over to the next one, round(level^1.5 * 100).
    [Theory]
    [InlineData(3, 1, 151, 800 - 3)]
    [InlineData(41, 4, 1501, 27219)]
    public void LevelUpShowsNewLevel(int level, int remaining, int coins, int remainingAfter) {
        Start();
        D.u_level = level;
        D.u_remainingScore = remaining;
        // Two 2x2 '+' cages, split by the empty column 2, so each can be popped alone for 4
        // points.
        Play("++.++", "++.++");
        Runner.Tap(0, 0);
        Runner.Tap(0, 0);
        Runner.Settle();
        Assert.True(Runner.IsOpen("NewLevel"));
        Assert.True(Game.me.paused);
        Assert.Equal("Level " + (level + 1), Text("NewLevel/_levelText"));
        // Level 3 with 1 remaining: the pop scores 4, which is 3 past the target. Level 4 pays 1 +
        // round(4*0.75)*50 = 151 and needs round(4^1.5*100) = 800, less the 3 carried. Level 41
        // with 4 remaining carries nothing. At level 42 the coin part passes 1500 and is capped,
        // giving 1501, and the target is round(42^1.5*100) = 27219.
        Assert.Equal(coins, D.u_coins);
        Assert.Equal(remainingAfter, D.u_remainingScore);
        Tap("NewLevel/_btnClose");
        Assert.False(Runner.IsOpen("NewLevel"));
        Assert.False(Game.me.userDisabled);
        // A second level-up shows the banner in full again.
        D.u_remainingScore = 1;
        Runner.Tap(3, 0);
        Runner.Tap(3, 0);
        Runner.Settle();
        Transform banner = Runner.Find(Scene.canvas, "NewLevel");
        Assert.Equal((1f, Vector3.one), (banner.GetComponent<CanvasGroup>().alpha, banner.localScale));
        Tap("NewLevel/_btnClose");
        Swipe("right");
        // The two pops did not count as moves; only this swipe did.
        Assert.Equal(1, D.pg_moveCount);
    }

    [Fact]
    public void PowerUpsCostMoreEachUse() {
        Start();
        // 1200 coins pay exactly the first uses at 200, 400 and 600.
        D.u_coins = 1200;
        Play("x-|");
        D.pg_crossCounter = 3;
        // Two taps with no cell in between use the countdown power-up: the counter drops to 0 and
        // 200 coins are spent.
        Tap("Hud/_powerUpCrossCountdown");
        Tap("Hud/_powerUpCrossCountdown");
        Assert.Equal(0, D.pg_crossCounter);
        Assert.Equal(1000, D.u_coins);
        // The button, the cell, then the button again: the cross at (0,0) goes for 400, and then
        // the '-' at (1,0) goes for 600.
        Tap("Hud/_powerUpRemoveACross");
        Runner.Tap(0, 0);
        Tap("Hud/_powerUpRemoveACross");
        Assert.Equal(600, D.u_coins);
        Tap("Hud/_powerUpRemoveAItem");
        Runner.Tap(1, 0);
        Tap("Hud/_powerUpRemoveAItem");
        Assert.Equal(0, D.u_coins);
        Assert.Equal("..|...", Runner.Board()[0]);
        // After one use, each price has doubled.
        Assert.Equal(new[] { "400", "800", "1200" }, new[] { "CrossCountdown", "RemoveACross", "RemoveAItem" }.Select(p => Text("Hud/_price" + p)));
        // With 0 coins, trying the 1200 removal opens Pause and Shop and leaves the '|' in place.
        Tap("Hud/_powerUpRemoveAItem");
        Runner.Tap(2, 0);
        Tap("Hud/_powerUpRemoveAItem");
        Assert.True(Runner.IsOpen("Pause") && Runner.IsOpen("Shop"));
        Tap("Shop/_btnClose");
        Tap("Pause/_btnClose");
        D.pg_crossCounter = 3;
        Tap("Hud/_powerUpCrossCountdown");
        Tap("Hud/_powerUpCrossCountdown");
        Assert.True(Runner.IsOpen("Pause") && Runner.IsOpen("Shop"));
        Assert.Equal(3, D.pg_crossCounter);
        Assert.Equal("..|...", Runner.Board()[0]);
        // The failed attempts left each multiplier at 2.
        Assert.Equal(new[] { 2, 2, 2 }, D.pg_powerupPriceMul);
    }

    [Fact]
    public void PauseShowsQuotesUntilAllSeen() {
        Start();
        Play();
        var seen = new HashSet<int>();
        // Pauses at most 30 times, stopping once all five quotes have shown.
        for (int i = 0; i < 30 && seen.Count < 5; i++) {
            Tap("Hud/_btnPause");
            Assert.True(Game.me.paused);
            string quote = Text("Pause/_quoteText").Trim('"');
            // Finds which of quote0 to quote4 the shown text starts, after removing its
            // surrounding quote marks. Single fails if none or more than one matches.
            seen.Add(Enumerable.Range(0, 5).Single(k => Localization.GetItem("quote" + k).text.StartsWith(quote)));
            Assert.NotEmpty(Text("Pause/_quoteAuthor"));
            // One flag per quote index, true just for those seen so far.
            Assert.Equal(Enumerable.Range(0, 5).Select(seen.Contains), D.u_achiQuotes);
            // The all-quotes achievement is reported only when the fifth distinct quote is seen.
            Assert.Equal(seen.Count == 5, Social.Read().ContainsKey("achievement ACHIEVEMENT_ID_ALL_QUOTES"));
            Tap("Pause/_btnClose");
            Assert.False(Runner.IsOpen("Pause") || Game.me.paused);
        }
        Assert.Equal(5, seen.Count);
        Tap("Hud/_btnPause");
        Tap("Pause/_btnQuit");
        Assert.True(Runner.IsOpen("End"));
        Assert.Equal(1, D.u_gameCount);
    }

    static void Quit() {
        Tap("Hud/_btnPause");
        Tap("Pause/_btnQuit");
        Assert.True(Runner.IsOpen("End"));
    }

    [Fact]
    public void EndShowsBestAndAdAtMostEveryTenMinutes() {
        Start();
        D.u_gameCount = 1;
        D.u_boardsReminderViewed = true;
        // A left swipe joins "-|" into a '+', so the first game scores 1.
        Play("-|");
        Swipe("left");
        Quit();
        Assert.Equal("1", Text("End/_scoreText"));
        // The first score is a new best. The text stays "Best: " with nothing after it, on the
        // highlight colour below.
        Assert.Equal("Best: ", Text("End/_bestScoreText"));
        Color reach = new Color(1f, 0.76f, 0.2f);
        Assert.Equal(reach, Runner.Find(Scene.canvas, "End/_bestScoreBg").GetComponent<UnityEngine.UI.Image>().color);
        Assert.Equal(new[] { "video" }, Advertisement.shown);
        Tap("End/_btnRePlay");
        // The replay scores nothing, so the best 1 shows on the plain colour, and no second video
        // plays within the ten minutes.
        Quit();
        Assert.Equal("Best: 1", Text("End/_bestScoreText"));
        Assert.NotEqual(reach, Runner.Find(Scene.canvas, "End/_bestScoreBg").GetComponent<UnityEngine.UI.Image>().color);
        Assert.Single(Advertisement.shown);
    }

    [Theory]
    [InlineData(8, false, false, "AuthTypeSelect")]
    [InlineData(8, true, false, "RateUs")]
    [InlineData(8, true, true, null)]
    [InlineData(1, false, false, null)]
    public void EndFollowUp(int games, bool reminded, bool rated, string screen) {
        Start();
        // Games at 8 become 9 when Quit ends this one.
        D.u_gameCount = games;
        D.u_boardsReminderViewed = reminded;
        D.u_rateUsDontShow = rated;
        Play();
        Quit();
        // SingleOrDefault gives null when neither screen opens, and throws if both do.
        Assert.Equal(screen, new[] { "AuthTypeSelect", "RateUs" }.SingleOrDefault(Runner.IsOpen));
        // The video plays only when no follow-up screen opens.
        Assert.Equal(screen == null, Advertisement.shown.Contains("video"));
    }

    // A pop and a power-up's removal are kept by the autosave, with no save marked.
    [Fact]
    public void RunningGameIsRestoredOnNextStart() {
        Start();
        D.u_coins = 600;
        // A 2x2 '+' cage pays 1 coin and 4 points. The 600 coins buy the removal of the '-' at
        // (2,2), leaving 1 coin.
        Play("++", "++", "..-");
        Runner.Tap(0, 0);
        Runner.Tap(0, 0);
        Runner.Settle();
        Tap("Hud/_powerUpRemoveAItem");
        Runner.Tap(2, 2);
        Tap("Hud/_powerUpRemoveAItem");
        // Gives the autosave time to write the profile before the second Start reloads it.
        Runner.Wait(4);
        Assert.Empty(Host.errors); // Start clears them
        Start();
        // No rows are given, so the board comes from what the autosave stored: empty after the pop
        // and the removal.
        Play();
        Assert.Equal(new string('.', 36), Cells);
        Assert.Equal(new[] { 1, 4 }, new[] { D.u_coins, D.pg_score });
    }
}
