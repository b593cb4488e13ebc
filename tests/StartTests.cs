using UnityEngine;
using Xunit;

public class StartTests : GameTest {
    [Fact]
    public void StartsOnlineAtLanding() {
        Start();
        Assert.True(Main.hasInternet);
        Assert.Equal(new[] { "Landing" }, Runner.OpenScreens().ConvertAll(s => s.name).ToArray());
        Assert.True(data.DataManager.data.firstRun);
    }
}
