using PlayFab;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void BootWithConsentReachesMenuWithNewProfileThenGameAndFishStore()
    {
        BootToMenu();
        Assert.False(string.IsNullOrEmpty(PlayFabServerStandIn.LoggedInPlayFabId));

        Tap("Canvas/MenuView/PlayButton");
        Assert.True(Start.GameStart.RunUntilScene(GameScenes.GAME));
        Until(() => PlayFabServerStandIn.GetBalance("CN") > 0, "SetupNewProfile's starting coins");

        Tap("Canvas/GameView/FishStoreButton");
        Assert.True(Start.GameStart.RunUntilScene(GameScenes.FISHSTORE));
    }
}
