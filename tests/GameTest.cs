using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the start does, with its own save folder and the server stand-in,
// and drives it through Runner's input.
public abstract class GameTest : IDisposable {
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest() {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("GAME_ACCOUNT", null);
        Environment.SetEnvironmentVariable("GAME_CLOUD_PATH", null);
        UnityEngine.Random.InitState(1);
    }

    // Starts the game and fails the test when Landing does not show.
    protected void Start(string account = null) {
        Environment.SetEnvironmentVariable("GAME_ACCOUNT", account);
        Assert.True(Runner.Start(), "Landing did not show");
    }

    protected static void Click(string path) => Assert.Null(Runner.Click(path));

    // Clicks and runs frames until what it started has settled.
    protected static void Tap(string path) {
        Click(path);
        Runner.Settle();
    }

    // The game's code threw nothing along the way.
    public void Dispose() {
        Exception[] errors = Host.errors.ToArray();
        // Hidden overlays drop their handlers from the game's static events, which outlive the scene.
        if (ui.UIManager.me) ui.UIManager.me.HideAllOverlays();
        Runner.Stop();
        Host.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
        Assert.Empty(errors);
    }
}
