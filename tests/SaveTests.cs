using PlayFab;
using PlayFab.ClientModels;
using Xunit;

/// <summary>
/// The save rules. The round trip of fish, tanks, tank items and balances through the server is
/// AccountTests' login test. No code in src changes a balance on the client alone (the only caller
/// of GainCurrency with a client-side change, StoreItem.HandleValidPurchase, is never called), so
/// the changes are made through GameSave here.
/// </summary>
public class SaveTests : GameTest
{
    [Fact]
    public void CurrencyGoesAsItsDifferenceOnlyThePlayerNameIsPublicAndNothingGoesAfterLockSave()
    {
        BootToGame();
        GameSave.GainCurrency("CN", 70, "test");
        Assert.True(GameSave.UseCurrency("GM", 30, "test"));
        Assert.False(GameSave.UseCurrency("GM", 1000, "test"));
        GameSave.Player = "Finn";
        SaveController.ForceSave();
        UntilSaved();
        Assert.Equal(570, PlayFabServerStandIn.GetBalance("CN"));
        Assert.Equal(70, PlayFabServerStandIn.GetBalance("GM"));
        ServerPlayer player = PlayFabServerStandIn.GetPlayer();
        Assert.Equal(UserDataPermission.Public, player.Data["player"].Permission);
        Assert.Equal(UserDataPermission.Private, player.Data["settings"].Permission);

        SaveController.LockSave();
        GameSave.GainCurrency("CN", 30, "test");
        GameSave.Player = "Locked";
        SaveController.ForceSave(true);
        Frames(200);
        Assert.Equal(570, PlayFabServerStandIn.GetBalance("CN"));
        Assert.Equal("Finn", PlayFabServerStandIn.GetUserData("player"));
    }
}
