/*
 * Drives the fish store scene end to end. FishStoreTest records every customer state change
 * through the static PeepChangedState event, seeds the front sell tank and marks the tutorial
 * done. FishStoreTests then boots to the aquarium, enters the store and runs frames until
 * customers buy, use attractions, react to the mascot's sale and break, or until workers build
 * bought upgrades. Recording starts in the constructor and stops in Dispose, so Changes covers the
 * whole test, boot included. Most waits pass a frame bound to Until, sized to how long the
 * customers or workers need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

/// <summary>The fish store's setups: sell-tank stock and what the customers do there.</summary>
public abstract class FishStoreTest : GameTest
{
    /// <summary>Every customer state change: the customer, the new state and the thought it shows.</summary>
    protected readonly List<(FishStorePeep peep, FishStorePeep.State state, string thought)> Changes = new List<(FishStorePeep, FishStorePeep.State, string)>();

    /// <summary>
    /// Subscribes at construction, before any boot, so changes from the first customer on are
    /// recorded. The event is static and outlives this object.
    /// </summary>
    protected FishStoreTest() { EventManager.FishStore.PeepChangedState += Record; }

    public override void Dispose()
    {
        // Unsubscribes before base.Dispose resets the engine, so later tests' customers are not
        // appended to this instance's list.
        EventManager.FishStore.PeepChangedState -= Record;
        base.Dispose();
    }

    /// <summary>
    /// The thought sprite's name is read at the moment of the change; reading it later would give
    /// the customer's current thought instead.
    /// </summary>
    void Record(FishStorePeep p) { Changes.Add((p, p.StateId, p.GetThoughtSprite().name)); }

    /// <summary>A player past the tutorial, whose exit from the store is never held back.</summary>
    protected static void PastTutorial()
    {
        // Every TutorialStepId value but NONE is set Complete through GameSave.
        foreach (TutorialStepId step in Enum.GetValues(typeof(TutorialStepId)))
            if (step != TutorialStepId.NONE) GameSave.SetTutorialState(step, TutorialStepData.TutorialState.Complete);
    }

    /// <summary>An adult fish of species (0, 0) in the front sell tank, the species priced at price.</summary>
    protected static FishData SellTankFish(int price)
    {
        // Age starts at ageUntilAdult so the fish is adult at once. The fish is saved before its
        // price is set, and both are in place before the store is entered.
        FishData fish = new FishData(0, 0, -2) { age = GameSettings.ageUntilAdult };
        GameSave.Fish.SetObject(fish);
        GameSave.SetBreedPrice(0, 0, price);
        return fish;
    }

    /// <summary>
    /// Reads the Fish child's own activeSelf flag. GameObject.Find gives null, and this throws, if
    /// the store scene is not loaded.
    /// </summary>
    protected static bool SellTankFishShown() { return GameObject.Find("FishStore/SellTank1").transform.Find("Fish").gameObject.activeSelf; }
}

public class FishStoreTests : FishStoreTest
{
    [Fact]
    public void StoreShowsTheSellTankFishAndExitLeadsBackToTheAquarium()
    {
        BootToGame();
        PastTutorial();
        // Pricing at the species' breed value gives customers a price they pay; PeepTests doubles
        // it to see them refuse.
        SellTankFish(GameSave.GetBreedValue(0, 0));

        EnterStore();
        Assert.True(SellTankFishShown());
        // NumFish of 1 confirms the store loaded only the seeded fish.
        Assert.Equal(1, FishStoreControl.Instance.NumFish);

        Tap("Canvas/FishStoreView/ExitStoreButton");
        // The tap only starts the change; RunUntilScene runs frames until the aquarium scene is
        // current.
        Assert.True(Start.GameStart.RunUntilScene(GameScenes.GAME), "exit did not lead back to the aquarium");
    }

    [Fact]
    public void CustomerBuysTheFishAtTheRegisterAndTheCustomersButtonShowsACustomer()
    {
        BootToGame();
        PastTutorial();
        int price = GameSave.GetBreedValue(0, 0);
        FishData fish = SellTankFish(price);
        // Read before entering the store, so the sale can be checked as an exact sum.
        int coins = PlayFabServerStandIn.GetBalance("CN");

        EnterStore();
        // Up to 6000 frames, as a customer must walk in, weigh the fish and pay at the register.
        Until(() => GameSave.FishSold == 1, "a customer buys the fish", 6000);

        // Both the server balance and the local currency must rise by exactly price; e.g. 500
        // coins and a price of 20 give 520 in each.
        Assert.Equal(coins + price, PlayFabServerStandIn.GetBalance("CN"));
        Assert.Equal(coins + price, GameSave.GetCurrency("CN"));
        Assert.DoesNotContain(GameSave.Fish.GetObjects(), f => f.id == fish.id);
        // Single also asserts that exactly one customer went to the register during the wait.
        FishStorePeep buyer = Changes.Single(c => c.state == FishStorePeep.State.GoToCashRegister).peep;
        // The buyer's tile is compared as an (X, Y) tuple so one assert covers both coordinates.
        Assert.Equal((11, 19), (buyer.PositionInTiles.X, buyer.PositionInTiles.Y));
        Assert.Equal(FishStorePeep.State.LeaveStore, buyer.StateId);
        Assert.False(SellTankFishShown());

        Tap("Canvas/FishStoreView/CustomersButton");
        // After the button exactly one customer is Selected, and the window's Name text must match
        // its Name.
        FishStorePeep shown = UnityEngine.Object.FindObjectsOfType<FishStorePeep>().Single(p => p.Selected);
        Assert.Equal(shown.Name, GameObject.Find("Canvas/Windows/FishStoreCustomerWindow/Name").GetComponent<UnityEngine.UI.Text>().text);
        Tap("Canvas/Windows/FishStoreCustomerWindow/CloseButton");
        Assert.False(Shown("Canvas/Windows/FishStoreCustomerWindow"));
    }

    [Fact]
    public void CustomersUseTheOwnedAttractionsAndTheVendingMachineAndFountainPayCoins()
    {
        BootToGame();
        // Granted on the server and then restarted at once, so the new session loads them as
        // owned.
        PlayFabServerStandIn.GrantItems(new[] { "upgrade_vendingmachine", "upgrade_revealfountain", "upgrade_tv" });
        RestartGameAfter(TimeSpan.Zero);
        var awards = new List<(string source, int amount, int serverBalance)>();
        // Each award keeps the server balance at that moment, so the last entry shows the total
        // after every award.
        Action<string, int, string, string> award = (currency, amount, source, peep) => awards.Add((source, amount, PlayFabServerStandIn.GetBalance("CN")));
        EventManager.FishStore.AwardedAttractionCurrency += award;
        int coins = PlayFabServerStandIn.GetBalance("CN");
        // The finally removes the handler even when Until fails, since the static event would
        // otherwise keep this lambda for later tests.
        try
        {
            EnterStore();
            // Up to 9000 frames, until both paying attractions have awarded and some customer
            // entered UseTV; the TV is checked through Changes rather than awards.
            Until(() => awards.Any(a => a.source == "upgrade_vendingmachine") && awards.Any(a => a.source == "upgrade_revealfountain")
                && Changes.Any(c => c.state == FishStorePeep.State.UseTV), "customers use the vending machine, the fountain and the TV", 9000);
        }
        finally { EventManager.FishStore.AwardedAttractionCurrency -= award; }

        // Each amount lies between 1 and 3 inclusive.
        Assert.All(awards, a => Assert.InRange(a.amount, 1, 3));
        // The last balance equals the start plus every award, e.g. 500 and awards of 2, 3 and 1
        // give 506; this holds only if nothing else changed CN meanwhile.
        Assert.Equal(coins + awards.Sum(a => a.amount), awards.Last().serverBalance);
        // No bookshelf was granted, so no customer may enter UseBookshelf.
        Assert.DoesNotContain(Changes, c => c.state == FishStorePeep.State.UseBookshelf);
    }

    [Fact]
    public void MascotSaleBringsCustomersThenABreakThatGemsSkip()
    {
        BootToGame();
        EnterStore();
        // Touching the mascot starts its sale at once; the state is checked without running
        // frames.
        Touch(UnityEngine.Object.FindObjectOfType<FishStoreMascot>().gameObject);

        Assert.Equal(MascotState.Sale, GameSave.Mascot.State);
        // At least three customers flagged SpawnedDuringSale within 300 frames.
        Until(() => UnityEngine.Object.FindObjectsOfType<FishStorePeep>().Count(p => p.SpawnedDuringSale) >= 3, "the sale brings customers", 300);

        // Runs the whole sale duration, then up to 60 more frames for the switch to Break.
        EngineLoop.RunSeconds(GameSettings.mascotSaleDuration);
        Until(() => GameSave.Mascot.State == MascotState.Break, "the sale ends in a break", 60);

        int gems = PlayFabServerStandIn.GetBalance("GM");
        Tap("FishStore/Mascot/SkipButton");
        Until(() => GameSave.Mascot.State == MascotState.Ready, "gems skip the break", 60);
        // The balance must fall by at least 1 and at most mascotBreakSkipCost gems; e.g. 100 gems
        // and a cost of 10 allow 90 to 99.
        Assert.InRange(PlayFabServerStandIn.GetBalance("GM"), gems - GameSettings.mascotBreakSkipCost, gems - 1);
    }

    [Fact]
    public void SkippingTheBreakWithTooFewGemsOpensTheBankAndKeepsTheBreak()
    {
        BootToGame();
        ServerPlayer player = PlayFabServerStandIn.GetPlayer();
        // Five gems are set along with a Break starting at the server's current time.
        player.Currencies["GM"] = 5;
        player.Data["mascotData"] = new PlayFab.ClientModels.UserDataRecord { Value = Newtonsoft.Json.JsonConvert.SerializeObject(
            new MascotData { State = MascotState.Break, StateStartTime = PlayFabServerStandIn.Now }),
            Permission = PlayFab.ClientModels.UserDataPermission.Private };
        // Saved to the server, then restarted, so the new session reads the break and the balance
        // from there.
        PlayFabServerStandIn.SavePlayer(player);
        RestartGameAfter(TimeSpan.Zero);

        EnterStore();
        Tap("FishStore/Mascot/SkipButton");
        // Ten frames let the bank tab open; the checks after show no gem was spent and the break
        // stayed.
        Frames(10);

        Assert.True(UISupplyStore.Instance.IsOpen);
        Assert.Equal(UISupplyStore.TabType.Bank, UISupplyStore.Instance.ActiveTab);
        Assert.Equal(5, PlayFabServerStandIn.GetBalance("GM"));
        Assert.Equal(MascotState.Break, GameSave.Mascot.State);
    }

    [Fact]
    public void BoughtUpgradesAreBuiltByWorkersWhileTheExitWaitsAndTheLabShowsTheCompletionWindow()
    {
        BootToGame();
        PastTutorial();
        EnterStore();
        // The fountain is repaired in place: its spot opens the repair popup.
        const string Repair = "Canvas/Windows/RepairAttractionPopup";
        // The first touch and cancel check the popup closes without buying; the second touch buys.
        Touch("FishStore/FountainConstruction/Before");
        Touch(Repair + "/CancelButton");
        Assert.False(Shown(Repair));
        Touch("FishStore/FountainConstruction/Before");
        Touch(Repair + "/PurchaseButton");
        Assert.False(Shown(Repair));
        // The purchase is confirmed through the inventory, as the popup is already closed.
        Until(() => GameSave.IsInventoryItemAcquired("upgrade_revealfountain"), "the fountain's repair bought");
        // The lab's spot opens the supply store rather than a popup, and the research item is
        // bought there.
        Touch("FishStore/ResearchLabConstruction/Before");
        Assert.True(UISupplyStore.Instance.IsOpen);
        BuyUntilOwned("research_icon_environment0");
        Tap("Canvas/SupplyStore/CloseButton");

        // Two jobs, the fountain and the lab.
        Until(() => FishStoreConstructionManager.GetNumJobsActive() == 2, "construction starts");
        Frames(40);
        // While the jobs run the exit button is absent from the scene.
        Assert.Null(GameObject.Find("Canvas/FishStoreView/ExitStoreButton"));
        // At least four workers, counted after 40 frames.
        Assert.True(UnityEngine.Object.FindObjectsOfType<FishStoreConstructionWorker>().Length >= 4);

        // After 60 seconds the fountain still shows its Before object, while the lab finishes and
        // shows its completion window.
        EngineLoop.RunSeconds(60);
        Assert.NotNull(GameObject.Find("FishStore/FountainConstruction/Before"));
        Until(() => GameObject.Find("Canvas/Windows/ConstructionCompleteWindow/Popup") != null, "the lab's completion window", 3000);
        Touch("Canvas/Windows/ConstructionCompleteWindow/OkButton");
        Assert.False(Shown("Canvas/Windows/ConstructionCompleteWindow"));
        // Once built, After appears and Before is gone; the exit comes back only after that.
        Until(() => GameObject.Find("FishStore/FountainConstruction/After") != null, "the fountain is built", 6000);
        Assert.Null(GameObject.Find("FishStore/FountainConstruction/Before"));
        Until(() => GameObject.Find("Canvas/FishStoreView/ExitStoreButton") != null, "the exit comes back", 3000);
    }
}
