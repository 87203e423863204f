/*
 * Checks how customers react at the sell tank: an overpriced fish draws the price-rage thought and
 * stays unsold, and an empty tank draws the no-fish thought and sends the customer on.
 */
using System.Linq;
using PlayFab;
using Xunit;

// The customers' rules at the sell tank (FishStorePeep.States.cs, PeepStateBuyFish).
public class PeepTests : FishStoreTest
{
    [Fact]
    public void CustomerFacingAPriceAboveWhatItPaysWalksAwayWithoutBuying()
    {
        BootToGame();
        PastTutorial();
        // Twice the species' breed value puts the price above what customers pay.
        FishData fish = SellTankFish(2 * GameSave.GetBreedValue(0, 0));
        int coins = PlayFabServerStandIn.GetBalance("CN");

        EnterStore();
        Until(() => Changes.Count(c => c.state == FishStorePeep.State.BuyFish) >= 3, "customers weigh the fish", 6000);
        // Ten more seconds give any customer a chance to buy before the checks.
        UnityEngine.EngineLoop.RunSeconds(10);

        Assert.All(Changes.Where(c => c.state == FishStorePeep.State.BuyFish), c => Assert.Equal("thought_PriceRage", c.thought));
        Assert.DoesNotContain(Changes, c => c.state == FishStorePeep.State.GoToCashRegister);
        Assert.Contains(GameSave.Fish.GetObjects(), f => f.id == fish.id);
        Assert.Equal(coins, PlayFabServerStandIn.GetBalance("CN"));
        Assert.Equal(0, GameSave.FishSold);
    }

    [Fact]
    public void CustomerFindingNoFishThinksNoFishAndLeavesTheTank()
    {
        BootToGame();
        EnterStore();
        Until(() => Changes.Any(c => c.state == FishStorePeep.State.BuyFish), "a customer reaches the sell tank", 6000);
        var atTank = Changes.First(c => c.state == FishStorePeep.State.BuyFish);
        // Waits for the first customer at the tank to leave BuyFish; afterwards it must have
        // released its sell tank zone.
        Until(() => atTank.peep.StateId != FishStorePeep.State.BuyFish, "the customer moves on", 300);

        Assert.Equal("thought_NoFish", atTank.thought);
        Assert.Contains(atTank.peep.StateId, new[] { FishStorePeep.State.GoInside, FishStorePeep.State.LeaveStore });
        Assert.Null(atTank.peep.SellTankZone);
    }
}
