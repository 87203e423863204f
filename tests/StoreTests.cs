/*
 * Drives the store, purchases, the special offer, the offerwall and deep links through taps and
 * simulated service answers, then checks the results both on the server (PlayFabServerStandIn
 * balances, inventory, user data) and on the client (GameSave). Each test boots with BootToGame,
 * and later checks within a test rely on the balances earlier steps left. The starting balances of
 * 500 coins and 100 gems are what make the expected numbers below work out. Offered reads a tab's
 * buy buttons from the scene, and Recorded searches the logs that the SDK classes keep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The supply store, purchases (coins, gems, real money), the special offer, the offerwall and deep links.</summary>
public class StoreTests : GameTest
{
    /// <summary>
    /// Coins and Gems read the server balance, so they show what was really charged; the client's
    /// view is checked separately with GameSave.GetCurrency.
    /// </summary>
    static int Coins { get { return PlayFabServerStandIn.GetBalance("CN"); } }
    static int Gems { get { return PlayFabServerStandIn.GetBalance("GM"); } }

    /// <summary>The open tab's entries: item id and the price on its buy button.</summary>
    static string[] Offered(string tab)
    {
        // GameObject.Find only finds active objects, so calling Offered for a tab that is not open
        // throws a NullReferenceException here.
        Transform root = GameObject.Find("Canvas/SupplyStore/Root_" + tab + "/Items").transform;
        // Children with no CurrencySpendButton, or with an inactive one, are skipped. The price is
        // the Cost label's displayed text, thousands separator included, as in "upgrade_tank
        // upgrade1:1,000".
        return Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i).GetComponentInChildren<CurrencySpendButton>())
            .Where(b => b != null && b.gameObject.activeInHierarchy)
            .Select(b => b.m_id + ":" + b.transform.Find("Cost").GetComponent<Text>().text).ToArray();
    }

    /// <summary>
    /// A substring match on any line, so a message can be found inside a longer log line.
    /// </summary>
    static bool Recorded(List<string> log, string text) { return log.Any(l => l.Contains(text)); }

    [Fact]
    public void SupplyStoreOpensFromEachOpenerAndItsTabsShowPricedItemsBehindTheirPrerequisites()
    {
        BootToGame();
        Tap("Canvas/GameView/SupplyStoreButton");
        Assert.True(UISupplyStore.Instance.IsOpen);
        Assert.Contains("supplies_eggs_common:50", Offered("supplies"));
        Assert.Contains("supplies_eggs_rare:10", Offered("supplies"));

        OpenStoreTab("bank");
        Assert.Equal(new[] { "coins_pack_small:1.99", "gems_pack_small:4.99" }, Offered("bank"));
        OpenStoreTab("upgrades");
        // upgrade2 is not offered while upgrade1, its prerequisite, is not owned.
        Assert.Contains("upgrade_tank upgrade1:1,000", Offered("upgrades"));
        Assert.DoesNotContain("upgrade_tank upgrade2:4,000", Offered("upgrades"));
        OpenStoreTab("research");
        Assert.Equal(new[] { "research_icon_environment0:100", "research_icon_food:300", "research_icon_advertizing:400" }, Offered("research"));
        OpenStoreTab("decorate");
        Assert.Equal(UISupplyStore.TabType.Decorations, UISupplyStore.Instance.ActiveTab);
        Assert.Equal(3, Offered("decorate").Length);
        Tap("Canvas/SupplyStore/CloseButton");
        Assert.False(UISupplyStore.Instance.IsOpen);

        // The gem opener in the top bar opens the store straight on the Bank tab.
        Tap("Canvas/GameView/CurrencyTopBar/Currency_GM/StoreOpener");
        Assert.Equal(UISupplyStore.TabType.Bank, UISupplyStore.Instance.ActiveTab);
        Tap("Canvas/SupplyStore/CloseButton");

        EnterStore();
        // Touching the unbuilt TV construction in the fish store opens the store on the Upgrades
        // tab.
        Touch("FishStore/TVConstruction/Before");
        Assert.True(UISupplyStore.Instance.IsOpen);
        Assert.Equal(UISupplyStore.TabType.Upgrades, UISupplyStore.Instance.ActiveTab);
    }

    [Fact]
    public void ItemsBoughtWithCoinsOrGemsAreChargedAndArriveButNotWithTooLittleMoney()
    {
        BootToGame();
        OpenStoreTab("decorate");
        Buy("decoration_castle");
        Until(() => UnityEngine.Object.FindObjectsOfType<TankItemDecoration>().Any(d => d.ObjectType == "decoration_castle"), "the castle in the tank");
        // 500 coins minus the castle's price of 200 leaves 300.
        Assert.Equal(300, Coins);

        OpenStoreTab("research");
        Buy("research_icon_environment0");
        Until(() => Offered("research").Contains("research_icon_environment2:1,500"), "the next research level offered");
        // Buying the environment research for 100 coins (300 to 200) raises the level to 2, so
        // environment2 at 1,500 takes its place in the tab.
        Assert.Equal(2, GameSave.GetEnvironmentLevel());
        Assert.Equal(200, Coins);

        OpenStoreTab("upgrades");
        Buy("upgrade_tank upgrade1");
        Frames(30);
        // upgrade1 costs 1,000 against 200 coins, so the purchase is refused: an
        // insufficient-coins event is recorded, the balance stays at 200 and no item is granted.
        Assert.True(Recorded(SwrveUnity.SwrveSDK.Recorded, "FT2.ECONOMY.INSUFFICIENT_COINS"));
        Assert.Equal(200, Coins);
        Assert.DoesNotContain(PlayFabServerStandIn.GetInventory(), i => i.ItemId == "upgrade_tank upgrade1");

        Buy("upgrade_revealfountain");
        Until(() => GameSave.GetInventoryItem("upgrade_revealfountain") != null, "the upgrade bought");
        // 100 gems minus the fountain's 25 leaves 75.
        Assert.Equal(75, Gems);
        Assert.Contains("upgrade_revealfountain", FishStoreControl.Instance.ConstructableItems.Keys);
        Tap("Canvas/SupplyStore/CloseButton");
        Assert.True(Start.GameStart.RunUntilScene(GameScenes.FISHSTORE), "the bought upgrade is not built in the fish store");
    }

    [Fact]
    public void RealMoneyPackIsGrantedOnlyForAPaidValidatedPurchase()
    {
        BootToGame();
        Tap("Canvas/GameView/CurrencyTopBar/Currency_CN/StoreOpener");

        Buy("gems_pack_small");
        // Without MakeNextPurchasePaid the billing answer is "not paid"; the 30 extra frames show
        // that no gems arrive late.
        Until(() => Recorded(Prime31.GoogleIAB.Recorded, "purchaseProduct gems_pack_small not paid"), "the billing answer");
        Frames(30);
        Assert.Equal(100, Gems);

        Prime31.GoogleIAB.MakeNextPurchasePaid();
        List<string> logged = new List<string>();
        Action<string, string> log = (level, message) => logged.Add(message);
        // The handler is removed right after the purchase so it does not keep collecting messages
        // for the rest of the test.
        EngineLoop.Logged += log;
        Buy("gems_pack_small");
        Until(() => Gems == 150, "the pack's gems");
        EngineLoop.Logged -= log;
        // The validation message carries the price both in cents (499) and as a decimal with its
        // currency.
        Assert.Contains("GPIAB playfab validation gems_pack_small 499 4.99 USD", logged);
        Until(() => GameSave.GetCurrency("GM") == 150, "the gems shown");
        // Only the paid purchase counts, so NumIAPs is 1 after two attempts.
        Assert.Equal(1, GameSave.NumIAPs);
    }

    [Fact]
    public void SpecialOfferStartedByADeepLinkIsShownBoughtWithRealMoneyAndEndsAfterItsDuration()
    {
        BootToGame();
        // The reply names the SKU and a duration of 2, which the restarts below check against one
        // hour and two hours.
        PlayFabServerStandIn.DeepLinkReplies["offer"] = "{\"specialOfferSku\":\"gems_pack_small\",\"specialOfferDuration\":2}";
        SwrveComponent.Instance.SDK.GlobalCustomButtonListener.OnAction("offer");
        Until(() => Shown("Canvas/Windows/SpecialOfferWindow"), "the offer's window");
        Assert.True(Shown("Canvas/GameView/SpecialOfferButton"));

        Tap("Canvas/Windows/SpecialOfferWindow/CloseButton");
        Assert.False(Shown("Canvas/Windows/SpecialOfferWindow"));
        Tap("Canvas/GameView/SpecialOfferButton");
        Prime31.GoogleIAB.MakeNextPurchasePaid();
        Tap("Canvas/Windows/SpecialOfferWindow/BuyNowButton");
        Until(() => Gems == 150, "the offer's gems");
        Until(() => !Shown("Canvas/Windows/SpecialOfferWindow"), "the window closed");
        // Buying the offer clears its SKU, which ends the offer.
        Assert.True(string.IsNullOrEmpty(GameSave.SpecialOffer.Sku));

        SwrveComponent.Instance.SDK.GlobalCustomButtonListener.OnAction("offer");
        Until(() => GameSave.SpecialOffer.Sku == "gems_pack_small", "the second offer");
        // Waits until the offer is in the server's specialOfferData before restarting.
        Until(() => PlayFabServerStandIn.GetUserData("specialOfferData")?.Contains("gems_pack_small") == true, "the offer saved");
        RestartGameAfter(TimeSpan.FromHours(1));
        Assert.True(Shown("Canvas/GameView/SpecialOfferButton"));
        RestartGameAfter(TimeSpan.FromHours(2));
        // After the restart two hours on, the duration of 2 has run out, so the button is hidden
        // and the SKU is cleared.
        Assert.False(Shown("Canvas/GameView/SpecialOfferButton"));
        Assert.True(string.IsNullOrEmpty(GameSave.SpecialOffer.Sku));
    }

    [Fact]
    public void OfferwallCreditsArePaidOutAsCoins()
    {
        BootToGame();
        Tap("Canvas/GameView/OfferwallButton");
        Until(() => Recorded(IronSource.Recorded, "showOfferwall"), "the offerwall");

        IronSource.CreditOfferwall(40);
        // 500 coins plus 40 offerwall credits gives 540, first on the server and then on the
        // client.
        Until(() => Coins == 540, "the credits paid");
        Until(() => GameSave.GetCurrency("CN") == 540, "the coins shown");
    }

    [Fact]
    public void DeepLinkAndInAppMessageEffectsReachThePlayer()
    {
        BootToGame();
        // The coral is granted on the server only; the itemgranted flag in the reply is what makes
        // it reach GameSave.
        PlayFabServerStandIn.GrantItems(new[] { "decoration_coral" });
        PlayFabServerStandIn.DeepLinkReplies["spring"] = @"{""bonus"":[{""sku"":""coins_pack_small"",""bonus"":""100""}],
            ""discount"":[{""sku"":""decoration_castle"",""discount"":""50""}], ""openstore"":""castle"", ""url"":""https://example.com/spring"",
            ""userprop"":[{""property"":""campaign"",""value"":""spring""}], ""itemgranted"":true, ""eventTrigger"":""FT2.PROMO.SPRING"",
            ""fbsignin"":true, ""rategame"":true}";
        // Checked beforehand so that the later sign-in can only come from the fbsignin flag.
        Assert.False(FacebookController.LoggedIn);
        SwrveComponent.Instance.SDK.GlobalCustomButtonListener.OnAction("spring");

        Until(() => UISupplyStore.Instance.IsOpen, "the store opened");
        Assert.Equal(UISupplyStore.TabType.Decorations, UISupplyStore.Instance.ActiveTab);
        // The 50 discount halves the castle's 200 coins, so its button shows 100.
        Assert.Contains("decoration_castle:100", Offered("decorate"));
        Until(() => GameSave.GetInventoryItem("decoration_coral") != null, "the granted item");
        Until(() => EngineLoop.OpenedUrls.Contains("https://example.com/spring"), "the url opened");
        Until(() => FacebookController.LoggedIn, "the Facebook sign-in");
        Assert.Contains(GameSave.Bonuses, b => b.sku == "coins_pack_small" && b.amount == 100);
        Assert.True(Recorded(Prime31.EtceteraAndroid.Recorded, "askForReviewNow"));
        Assert.True(Recorded(SwrveUnity.SwrveSDK.Recorded, "UserUpdate {\"campaign\":\"spring\"}"));
        Assert.True(Recorded(SwrveUnity.SwrveSDK.Recorded, "NamedEvent FT2.PROMO.SPRING"));

        Buy("decoration_castle");
        // 500 minus the discounted 100 leaves 400.
        Until(() => Coins == 400, "the discounted price charged");

        PlayFabServerStandIn.DeepLinkReplies["news"] = "{\"url\":\"https://example.com/news\"}";
        // A push whose "_sd" entry names a deep link is resolved through the same DeepLinkReplies
        // as a button action.
        SwrveComponent.Instance.SDK.PushNotificationListener.OnOpenedFromPushNotification(new Dictionary<string, object> { { "_sd", "news" } });
        Until(() => EngineLoop.OpenedUrls.Contains("https://example.com/news"), "the push's url opened");
    }
}
