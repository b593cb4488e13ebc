/*
 * Tests that drive the game through startup with the Start, Tap and Runner helpers, then check
 * which screens are open and what the shared DataManager and AuthHelper state holds, online,
 * offline, and across a second Start after sign-in.
 */
using UnityEngine;
using Xunit;
using data;
using utils;

public class StartTests : GameTest {
    [Fact]
    public void StartsOnlineAtLanding() {
        Start();
        Assert.True(Main.hasInternet);
        Assert.Equal(new[] { "Landing" }, Runner.OpenScreens().ConvertAll(s => s.name).ToArray());
        Assert.True(data.DataManager.data.firstRun);
    }

    [Fact]
    public void StartsOfflineAtLandingAndPlays() {
        ScreenJobTests.Offline(() => {
            Start();
            Assert.False(Main.hasInternet);
            Assert.Equal(new[] { "Landing" }, Runner.OpenScreens().ConvertAll(s => s.name).ToArray());
            // Set before the play tap, so the flag is already in place when the test expects Hud
            // after one swipe.
            DataManager.data.u_tutorialViewed = true;
            Tap("Landing/_btnPlay");
            Runner.Swipe("left");
            Runner.Settle();
            Assert.Equal(new[] { "Hud" }, Runner.OpenScreens().ConvertAll(s => s.name).ToArray());
            // A single swipe should count as exactly one move.
            Assert.Equal(1, DataManager.data.pg_moveCount);
        });
    }

    [Fact]
    public void RestoresEarlierRunsSignInAtStart() {
        Start("player1|Deniz Kaya");
        ScreenJobTests.SignIn();
        Runner.Wait(3);
        // Kept so the test can check that the second Start builds a new user object instead of
        // reusing this one.
        AuthHelper.User before = AuthHelper.me.user;
        Assert.Empty(Host.errors);
        // The second Start has no argument, so the user id and cloud-save setting must come back
        // from the earlier run.
        Start();
        Assert.NotSame(before, AuthHelper.me.user);
        Assert.Equal("player1", AuthHelper.me.user.userId);
        Assert.True(DataManager.data.settings_cloudSave);
        Assert.Contains("name=Deniz Kaya", Runner.Show());
    }
}
