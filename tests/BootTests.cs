/*
 * Boots to the menu, checks a player logged in, plays until the server shows starting coins, then
 * enters the fish store.
 */
using PlayFab;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void BootWithConsentReachesMenuWithNewProfileThenGameAndFishStore()
    {
        BootToMenu();
        Assert.False(string.IsNullOrEmpty(PlayFabServerStandIn.LoggedInPlayFabId));

        Play();
        Until(() => PlayFabServerStandIn.GetBalance("CN") > 0, "SetupNewProfile's starting coins");

        EnterStore();
    }
}
