/*
 * Drives the aquarium's tank screens through touches, taps, holds and drags, then checks the
 * results both in GameSave and in the JSON chunks PlayFabServerStandIn has stored, which Saved
 * searches by id. Tank index 0 is the main tank, 1 a bought tank, -1 the breeding tank, -2 the
 * sales tank and -999 a decoration put away. Kill and SetCoinsOrGems set up state directly before
 * the UI is used, and AnswerAlert picks the alert's buttons whatever their layout. Waits use Until
 * wherever saving or server calls finish some frames later.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The aquarium's tank jobs: tanks, decorations, fish info, autopsy, rescue gift, species book, selling, tutorial.</summary>
public class AquariumTankTests : GameTest
{
    /// <summary>
    /// Path prefixes for the HUD and the popup windows under the main canvas.
    /// </summary>
    const string Hud = "Canvas/GameView/", Windows = "Canvas/Windows/";

    /// <summary>
    /// Returns the first loaded component of type T that matches, or null; objects that are not
    /// active are not searched.
    /// </summary>
    static T Find<T>(Func<T, bool> match) where T : Component { return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(match); }

    /// <summary>
    /// The scene Fish object for a saved fish id, or null once it is gone.
    /// </summary>
    static Fish FishView(int id) { return Find<Fish>(f => f.Id == id); }

    static TankSystem MainTank { get { return Tank("MainTank"); } }

    static void SetCoinsOrGems(string currency, int amount)
    {
        // The value is set locally, then the helper waits for the server to show it, so later
        // server balance checks start from a known amount.
        GameSave.SetCurrency(currency, amount);
        Until(() => PlayFabServerStandIn.GetBalance(currency) == amount, "the server's " + currency);
    }

    static void Kill(int fishId)
    {
        // The fish is read, changed, then written back with SetObject so GameSave holds the dead
        // fish.
        FishData fish = GameSave.Fish.GetObject(fishId);
        fish.health = 0;
        GameSave.Fish.SetObject(fish);
    }

    /// <summary>The object saved under the user data keys prefix0, prefix1, ... with that id, or null.</summary>
    static JObject Saved(string prefix, object id)
    {
        // Only keys prefix0 to prefix9 are searched. A missing key is skipped, and each present
        // one is parsed as a JSON array of objects.
        for (int i = 0; i < 10; i++)
        {
            string chunk = PlayFabServerStandIn.GetUserData(prefix + i);
            if (chunk == null) continue;
            foreach (JObject o in JArray.Parse(chunk))
                if ((string)o["id"] == id.ToString()) return o;
        }
        return null;
    }

    static void AnswerAlert(int button)
    {
        Assert.True(AlertPop.Instance.gameObject.activeSelf, "no alert open");
        // Some alerts use TextButtonN and others ButtonN, so whichever one is shown is touched;
        // the assert first checks that an alert is open.
        Touch(Shown("Canvas/AlertPop/Window/TextButton" + button) ? "Canvas/AlertPop/Window/TextButton" + button : "Canvas/AlertPop/Window/Button" + button);
    }

    [Fact]
    public void LockedTankOpensUpgradesThenFishAndDecorationMoveToTheBoughtTankAndItShows()
    {
        BootToGame();
        HatchStarterFish();
        SetCoinsOrGems("CN", 2000);
        int fishId = MainTank.Fish[0].Id;
        // Tank1 is still locked, so dropping a fish on it leaves the fish in the main tank.
        DragOnto(FishView(fishId).gameObject, GameObject.Find(Hud + "TankWindow/Tank1"));
        Assert.Equal(0, GameSave.Fish.GetObject(fishId).tankIndex);

        // Touching a locked tank opens the store on its Upgrades tab without changing the tank in
        // view.
        Touch(Hud + "TankWindow/Tank1");
        Assert.True(UISupplyStore.Instance.IsOpen);
        Assert.Equal(UISupplyStore.TabType.Upgrades, UISupplyStore.Instance.ActiveTab);
        Assert.Equal(0, MainTank.TankIndex);
        BuyUntilOwned("upgrade_tank upgrade1");
        OpenStoreTab("decorate");
        BuyUntilOwned("decoration_castle");
        Tap("Canvas/SupplyStore/CloseButton");
        // The bought castle is placed in the current tank and saved as tankItem0.
        Until(() => Find<TankItemDecoration>(d => true) != null, "the castle in the tank");

        // All three tanks fit the window's one page, so its paging buttons are off and the page stays.
        Touch(Hud + "TankWindow/NextButton");
        Touch(Hud + "TankWindow/PrevButton");
        Assert.False(GameObject.Find(Hud + "TankWindow/NextButton").GetComponent<Button>().enabled);
        Assert.False(GameObject.Find(Hud + "TankWindow/PrevButton").GetComponent<Button>().enabled);
        DragOnto(FishView(fishId).gameObject, GameObject.Find(Hud + "TankWindow/Tank1"));
        DragOnto(Find<TankItemDecoration>(d => true).gameObject, GameObject.Find(Hud + "TankWindow/Tank1"));
        // Waits until the saved copies of both the fish and the castle show tank index 1.
        Until(() => (int?)Saved("fish", fishId)?["tankIndex"] == 1 && (int?)Saved("tankItems", "tankItem0")?["tankIndex"] == 1, "the moves saved");
        // Moving one of the seven fish leaves six.
        Assert.Equal(6, MainTank.NumFish);

        // The tank is now owned, so touching it switches the view to index 1, which shows only the
        // moved fish and the castle.
        Touch(Hud + "TankWindow/Tank1");
        Frames(2);
        Assert.Equal(1, MainTank.TankIndex);
        Assert.Equal(new[] { fishId }, MainTank.Fish.Select(f => f.Id));
        Assert.NotNull(Find<TankItemDecoration>(d => d.TankIndex == 1));
    }

    [Fact]
    public void DecorationIsResizedPutAwayAndPlacedBackFromTheStore()
    {
        BootToGame();
        OpenStoreTab("decorate");
        BuyUntilOwned("decoration_castle");
        Tap("Canvas/SupplyStore/CloseButton");
        Until(() => Find<TankItemDecoration>(d => true) != null, "the castle in the tank");

        // The resize panel opens only after the decoration is touched.
        Assert.False(Shown(Hud + "DecorationResizePanel/Panel"));
        Touch(Find<TankItemDecoration>(d => true).gameObject);
        Touch(Hud + "DecorationResizePanel/Panel/Large");
        // Large saves a scale x of 1.4 and Small 0.6, read back from the saved JSON.
        Until(() => (float?)Saved("tankItems", "tankItem0")?["scale"]?["x"] == 1.4f, "the large size saved");
        Touch(Hud + "DecorationResizePanel/Panel/Small");
        Until(() => (float?)Saved("tankItems", "tankItem0")?["scale"]?["x"] == 0.6f, "the small size saved");

        // Remove destroys the castle's view, closes the panel and marks the item put away with
        // tank index -999.
        Touch(Hud + "DecorationResizePanel/Panel/Remove");
        Frames(2);
        Assert.Null(Find<TankItemDecoration>(d => true));
        Assert.Equal(-999, GameSave.TankItems.GetObject("tankItem0").tankIndex);
        Assert.False(Shown(Hud + "DecorationResizePanel/Panel"));

        OpenStoreTab("decorate");
        // The castle's store entry is the one whose spend button has the id decoration_castle,
        // searched including inactive children; its PlaceButton puts the castle back into the tank
        // in view.
        Touch(Find<StoreItem>(i => i.GetComponentInChildren<CurrencySpendButton>(true).m_id == "decoration_castle").transform.Find("PlaceButton").gameObject);
        Until(() => (int?)Saved("tankItems", "tankItem0")?["tankIndex"] == 0, "the castle placed back and saved");
        Assert.NotNull(Find<TankItemDecoration>(d => d.TankIndex == 0));
    }

    [Fact]
    public void FishInfoStepsThroughTheTankAndDeletesALiveFishOnlyAfterAYes()
    {
        BootToGame();
        HatchStarterFish();
        int first = MainTank.Fish[0].Id, second = MainTank.Fish[1].Id;

        Touch(FishView(first).gameObject);
        Assert.True(Shown(Hud + "FishInfoPanel/Normal"));
        // Next, Previous, Next leaves the panel on the second fish, so the delete targets it.
        Touch(Hud + "FishInfoPanel/Next");
        Touch(Hud + "FishInfoPanel/Previous");
        Touch(Hud + "FishInfoPanel/Next");
        Touch(Hud + "FishInfoPanel/Normal/DeleteButton");
        // Button 1 declines, so all seven fish remain; button 0 on the next try confirms.
        AnswerAlert(1);
        Assert.Equal(7, GameSave.Fish.GetObjects().Count);
        Touch(Hud + "FishInfoPanel/Normal/DeleteButton");
        AnswerAlert(0);
        // The server must lose the second fish while still holding the first.
        Until(() => Saved("fish", second) == null && Saved("fish", first) != null, "the second fish deleted and saved");
        Assert.Null(GameSave.Fish.GetObject(second));

        // A dead fish is deleted at once, with no alert.
        Kill(first);
        Touch(FishView(first).gameObject);
        Touch(Hud + "FishInfoPanel/Normal/DeleteButton");
        Assert.False(AlertPop.Instance.gameObject.activeSelf);
        Assert.Null(GameSave.Fish.GetObject(first));
    }

    [Fact]
    public void AutopsyRevivesADeadFishWithGemsOrAnAdAndSendsThePlayerToTheBankWhenGemsAreShort()
    {
        BootToGame();
        HatchStarterFish();
        int fishId = MainTank.Fish[0].Id;
        Kill(fishId);
        Touch(FishView(fishId).gameObject);
        Touch(Hud + "FishInfoPanel/Normal/AutopsyButton");
        Assert.True(Shown(Windows + "Autopsy"));

        // One gem short of the revive cost, the button opens the store's Bank tab, and the fish
        // stays dead.
        SetCoinsOrGems("GM", GameSettings.costToReviveFish - 1);
        Touch(Windows + "Autopsy/ReviveWithGemsButton");
        Assert.Equal(UISupplyStore.TabType.Bank, UISupplyStore.Instance.ActiveTab);
        Assert.Equal(0, GameSave.Fish.GetObject(fishId).health);
        Tap("Canvas/SupplyStore/CloseButton");

        SetCoinsOrGems("GM", 10);
        Touch(Windows + "Autopsy/ReviveWithGemsButton");
        // With 10 gems the fish is revived to full health, and the server keeps 10 minus the cost;
        // for example, a cost of 5 leaves 5.
        Until(() => GameSave.Fish.GetObject(fishId).health == GameSettings.maxHealth, "the fish revived");
        Assert.Equal(10 - GameSettings.costToReviveFish, PlayFabServerStandIn.GetBalance("GM"));
        Until(() => (int?)Saved("fish", fishId)?["health"] == GameSettings.maxHealth, "the revived fish saved");

        int other = MainTank.Fish[1].Id, third = MainTank.Fish[2].Id;
        Kill(other);
        Kill(third);
        Touch(FishView(other).gameObject);
        Touch(Hud + "FishInfoPanel/Normal/AutopsyButton");
        // The autopsy window pages through the dead fish; Next, Previous, Next lands on the third.
        Touch(Windows + "Autopsy/NextButton");
        Touch(Windows + "Autopsy/PreviousButton");
        Touch(Windows + "Autopsy/NextButton");
        Touch(Windows + "Autopsy/ReviveWithAdButton");
        // Waits for input to unlock as well, so the ad flow is finished before the next touches.
        Until(() => GameSave.Fish.GetObject(third).health == GameSettings.maxHealth && !GameSystem.IsInputLocked(), "the fish revived by the ad");
        Assert.Contains(IronSource.Recorded, r => r.StartsWith("showRewardedVideo"));
        // The ad revive spends no gems.
        Assert.Equal(10 - GameSettings.costToReviveFish, PlayFabServerStandIn.GetBalance("GM"));

        // With only one dead fish left, the Next button is hidden; Delete removes that fish and
        // closes the window.
        Assert.False(Shown(Windows + "Autopsy/NextButton"));
        Touch(Windows + "Autopsy/DeleteButton");
        Assert.Null(GameSave.Fish.GetObject(other));
        Assert.NotNull(GameSave.Fish.GetObject(third));
        Assert.False(Shown(Windows + "Autopsy"));
    }

    [Fact]
    public void ABrokePlayerWithoutFishOrEggsIsGivenEggsOnce()
    {
        BootToGame();
        HatchStarterFish();
        int[] fish = GameSave.Fish.GetObjects().Select(f => f.id).ToArray();
        // All but the first fish are killed, so the first stays alive through the whole Fact.
        foreach (int id in fish.Skip(1)) Kill(id);
        Func<int> eggsOnServer = () => PlayFabServerStandIn.GetInventory().Count(i => i.ItemId == "supplies_eggs_common");

        Touch(FishView(fish[1]).gameObject);
        Touch(Hud + "FishInfoPanel/Normal/DeleteButton");
        Frames(10);
        // At the starting coin balance, a delete gives no eggs and no popup.
        Assert.Equal(0, eggsOnServer());
        Assert.False(Shown(Windows + "CriticalFailurePopup"));

        // With the coins set to 100, the next delete opens the popup, and closing it grants one
        // common egg item.
        SetCoinsOrGems("CN", 100);
        Touch(FishView(fish[2]).gameObject);
        Touch(Hud + "FishInfoPanel/Normal/DeleteButton");
        Assert.True(Shown(Windows + "CriticalFailurePopup"));
        Touch(Windows + "CriticalFailurePopup/CloseButton");
        Assert.False(Shown(Windows + "CriticalFailurePopup"));
        Until(() => GameSave.GetInventoryItem("supplies_eggs_common") != null, "the gifted eggs in the inventory");
        Assert.Equal(1, eggsOnServer());

        Touch(FishView(fish[3]).gameObject);
        Touch(Hud + "FishInfoPanel/Normal/DeleteButton");
        Frames(10);
        // A third delete grants nothing more, so the gift is given once.
        Assert.Equal(1, eggsOnServer());
    }

    static void HoldDown(string path, int frames)
    {
        GameObject go = GameObject.Find(path);
        // Calls every pointer-down handler on the object, waits the given frames, then calls every
        // pointer-up handler, so the control sees a press held for that long.
        foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData(EventSystem.current));
        Frames(frames);
        foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(new PointerEventData(EventSystem.current));
    }

    static int SavedPrice(FishData f)
    {
        string saved = PlayFabServerStandIn.GetUserData("breedInfo");
        // Returns -1 until breedInfo has been saved, so Until keeps polling; otherwise it returns
        // the saved price for the fish's species.
        return saved == null ? -1 : Newtonsoft.Json.JsonConvert.DeserializeObject<BreedInfo>(saved).GetPrice(f.bodyType, f.finType);
    }

    [Fact]
    public void SpeciesBookSetsAnAdultSpeciesPriceAndShowsTheDiscoveredMagicFish()
    {
        BootToMenu();
        Tap("Canvas/MenuView/FacebookButton");
        Until(() => FacebookController.LoggedIn, "the Facebook login");
        Play();
        // The server showing the starting coins marks the new profile made after the Facebook
        // login.
        Until(() => PlayFabServerStandIn.GetBalance("CN") == GameSettings.startingCoins, "the new profile");
        HatchStarterFish();
        Use("supplies_growthhormone");
        // A species that is not magic, which IsFishMagic reports as -1.
        FishData fish = GameSave.Fish.GetObjects().First(f => GameSave.IsFishMagic(f.bodyType, f.finType) == -1);
        Until(() => GameSave.GetBreedPrice(fish.bodyType, fish.finType) > 0 && fish.age >= GameSettings.ageUntilAdult, "the grown species priced");
        int defaultPrice = GameSave.GetBreedDefaultPrice(fish.bodyType, fish.finType);

        Touch(FishView(fish.id).gameObject);
        Tap(Hud + "SpeciesSectionButton");
        Assert.True(Shown(Windows + "SpeciesSection/SpeciesView"));
        // Holding the minus-ten price button for 60 frames drives the price down to 1.
        HoldDown(Windows + "SpeciesSection/SpeciesView/Price-10", 60);
        Tap(Windows + "SpeciesSection/CloseButton");
        Assert.Equal(1, GameSave.GetBreedPrice(fish.bodyType, fish.finType));
        Until(() => SavedPrice(fish) == 1, "the price saved in breedInfo");

        Tap(Hud + "SpeciesSectionButton");
        Tap(Windows + "SpeciesSection/SpeciesView/DefaultPriceButton");
        Tap(Windows + "SpeciesSection/MagicFishButton");
        // The default price button restores the species' default, and that value is what gets
        // saved.
        Until(() => SavedPrice(fish) == defaultPrice, "the default price saved");

        Transform grid = GameObject.Find(Windows + "SpeciesSection/MagicFishView/Grid").transform;
        Frames(1);
        // The magic fish view has seven slots. A slot counts as discovered when all its images,
        // including inactive ones, are white, and only the first one is.
        Assert.Equal(7, grid.childCount);
        bool[] discovered = Enumerable.Range(0, 7).Select(i => grid.GetChild(i).GetComponentsInChildren<Image>(true).All(im => im.color == Color.white)).ToArray();
        Assert.Equal(new[] { true, false, false, false, false, false, false }, discovered);

        // The new species' window, then the magic fish's, each shared and dismissed.
        foreach (string window in new[] { "NormalFishDiscovered", "MagicFishDiscovered" })
        {
            // Each discovery window may appear some frames later, so the loop waits for its share
            // button first.
            Until(() => Shown(Windows + "FishDiscoveryCenter/" + window + "/ShareButton"), "the " + window + " window");
            Tap(Windows + "FishDiscoveryCenter/" + window + "/ShareButton");
            Tap(Windows + "FishDiscoveryCenter/" + window + "/OkButton");
            Assert.False(Shown(Windows + "FishDiscoveryCenter/" + window));
        }
        // Each of the two shares is recorded as a Facebook ShareLink call with a ShareDialog_
        // link.
        Assert.Equal(2, Facebook.Unity.FB.Recorded.Count(r => r.StartsWith("ShareLink ") && r.Contains("ShareDialog_")));
    }

    [Fact]
    public void FishGoUpForSaleAndAMagicOneOnlyAfterTheWarningIsConfirmed()
    {
        BootToGame();
        HatchStarterFish();
        int magic = GameSave.Fish.GetObjects().First(f => GameSave.IsFishMagic(f.bodyType, f.finType) > -1).id;
        int normal = GameSave.Fish.GetObjects().First(f => GameSave.IsFishMagic(f.bodyType, f.finType) == -1).id;

        Touch(FishView(normal).gameObject);
        Touch(Hud + "FishInfoPanel/Normal/SellButton");
        // A fish that is not magic moves to the sales tank (-2) at once, with no prompt.
        Until(() => (int?)Saved("fish", normal)?["tankIndex"] == -2, "the fish saved in the sell tank");

        Touch(FishView(magic).gameObject);
        Touch(Hud + "FishInfoPanel/Normal/SellButton");
        // A magic fish prompts a warning instead, and No leaves it in the main tank.
        Assert.True(Shown(Windows + "SellMagicFishWarningPopup"));
        Touch(Windows + "SellMagicFishWarningPopup/NoButton");
        Assert.Equal(0, GameSave.Fish.GetObject(magic).tankIndex);

        // Dragging onto the sales tank also prompts; the fish stays in tank 0 until Yes is
        // touched.
        DragOnto(FishView(magic).gameObject, GameObject.Find(Hud + "TankWindow/SalesTank"));
        Assert.Equal(0, GameSave.Fish.GetObject(magic).tankIndex);
        Touch(Windows + "SellMagicFishWarningPopup/YesButton");
        Until(() => (int?)Saved("fish", magic)?["tankIndex"] == -2, "the magic fish saved in the sell tank");
        Assert.False(Shown(Windows + "SellMagicFishWarningPopup"));
        // Two of the seven fish have left the main tank.
        Assert.Equal(5, MainTank.NumFish);
    }

    static TutorialStepData.TutorialState Step(TutorialStepId id) { return GameSave.GetTutorialState(id); }

    [Fact]
    public void TutorialStepsAdvanceAsThePlayerDoesEachAndRemindWhenSkipped()
    {
        BootToGame();
        Assert.Equal(TutorialStepData.TutorialState.Active, Step(TutorialStepId.PlaceEggs));
        HatchStarterFish();
        Assert.Equal(TutorialStepData.TutorialState.Complete, Step(TutorialStepId.PlaceEggs));
        Assert.Equal(TutorialStepData.TutorialState.Active, Step(TutorialStepId.UseGrowthHormone));
        Use("supplies_growthhormone");
        Until(() => Step(TutorialStepId.DragFishToSellTank) == TutorialStepData.TutorialState.Active, "the sell tank step");
        Assert.Equal(TutorialStepData.TutorialState.Complete, Step(TutorialStepId.UseGrowthHormone));

        // While the sell-tank step is active, neither the fish store button nor a locked tank
        // leaves the game or opens the store; the step's reminder is shown instead.
        Tap(Hud + "FishStoreButton");
        Touch(Hud + "TankWindow/Tank1");
        Frames(30);
        Assert.Equal(GameScenes.GAME, Start.GameStart.CurrentScene);
        Assert.False(UISupplyStore.Instance.IsOpen);
        Assert.True(Shown(Windows + "ReminderDragFishToSellTank"));
        Touch(Windows + "ReminderDragFishToSellTank/DismissButton");

        // Only fish that are not magic are used, so no sale warning interrupts the steps.
        int[] fish = MainTank.Fish.Where(f => GameSave.IsFishMagic(f.BodyType, f.FinType) == -1).Select(f => f.Id).ToArray();
        DragOnto(FishView(fish[0]).gameObject, GameObject.Find(Hud + "TankWindow/SalesTank"));
        Assert.Equal(TutorialStepData.TutorialState.Complete, Step(TutorialStepId.DragFishToSellTank));
        Assert.Equal(TutorialStepData.TutorialState.Active, Step(TutorialStepId.HitSellFishButton));
        EnterStore();
        Assert.Equal(TutorialStepData.TutorialState.Active, Step(TutorialStepId.WaitToSellFish));
        // Waiting for a customer to buy the fish uses a much longer limit of 30000.
        Until(() => Step(TutorialStepId.ExitFishStore) == TutorialStepData.TutorialState.Active, "a customer buying the fish", 30000);
        Tap("Canvas/FishStoreView/ExitStoreButton");
        Assert.True(Start.GameStart.RunUntilScene(GameScenes.GAME));
        Assert.Equal(TutorialStepData.TutorialState.Active, Step(TutorialStepId.BreedFish));

        // The rewarded video button stays hidden until the tutorial's summary is dismissed.
        Assert.False(Shown(Hud + "RewardedVideoButton/Button"));
        Touch("Canvas/Tutorial/TutorialWindow/OkButton");
        DragOnto(FishView(fish[1]).gameObject, GameObject.Find("Aquarium/BreedingTank"));
        DragOnto(FishView(fish[2]).gameObject, GameObject.Find("Aquarium/BreedingTank"));
        Assert.Equal(TutorialStepData.TutorialState.Active, Step(TutorialStepId.Summarize));
        Until(() => Shown("Canvas/Tutorial/TutorialWindow/OkButton"), "the summary");
        Touch("Canvas/Tutorial/TutorialWindow/OkButton");
        Assert.Equal(TutorialStepData.TutorialState.Complete, Step(TutorialStepId.Summarize));
        Until(() => Shown(Hud + "RewardedVideoButton/Button"), "the ads switched on");

        Tap(Hud + "SupplyStoreButton");
        // The store opens on its Research tab, and buying the environment research closes it by
        // itself.
        Assert.Equal(UISupplyStore.TabType.Research, UISupplyStore.Instance.ActiveTab);
        BuyUntilOwned("research_icon_environment0");
        Until(() => !UISupplyStore.Instance.IsOpen, "the store closing itself");
        Assert.Equal(TutorialStepData.TutorialState.Complete, Step(TutorialStepId.BuyEnvironmentResearch));
        // The pattern test fails while tutorialSteps is unsaved, so polling continues until the
        // saved steps show the research step complete.
        Until(() => PlayFabServerStandIn.GetUserData("tutorialSteps") is string saved && Newtonsoft.Json.JsonConvert.DeserializeObject<TutorialStepsData>(saved)
            .GetTutorialStepData(TutorialStepId.BuyEnvironmentResearch).State == TutorialStepData.TutorialState.Complete, "the finished tutorial saved");
    }

    [Fact]
    public void TheFirstNonCommonFishBringsTheResearchReminderWhichLeadsToTheResearchTab()
    {
        BootToGame();
        HatchStarterFish();
        // With only common fish, the research reminder button is hidden.
        Assert.False(Shown(Hud + "ResearchReminderButton"));
        Tap(Hud + "SupplyStoreButton");
        BuyUntilOwned("supplies_eggs_uncommon");
        Tap("Canvas/SupplyStore/CloseButton");
        // Hatching uncommon eggs brings the research reminder window up.
        Use("supplies_eggs_uncommon");
        Until(() => Shown(Windows + "ReminderResearchEnvironment"), "the research reminder");

        Touch(Windows + "ReminderResearchEnvironment/GoThereButton");
        Assert.False(Shown(Windows + "ReminderResearchEnvironment"));
        Assert.True(UISupplyStore.Instance.IsOpen);
        Assert.Equal(UISupplyStore.TabType.Research, UISupplyStore.Instance.ActiveTab);
        Tap("Canvas/SupplyStore/CloseButton");

        // Once the window is closed, the HUD button opens it again.
        Touch(Hud + "ResearchReminderButton");
        Assert.True(Shown(Windows + "ReminderResearchEnvironment"));
    }
}
