/*
 * Checks what the game hands to the outside: a local notification scheduled on pause for the
 * hourly reward and cancelled on resume, and the lines the Swrve, AppsFlyer and Facebook SDKs
 * record for the starting currencies, a paid gem pack, a rewarded video and the tutorial's
 * completion. Each check drives the game through its UI, then reads the recorded lines or
 * scheduled notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using PlayFab;
using Prime31;
using SwrveUnity;
using UnityEngine;
using Xunit;

public class NotificationTests : GameTest
{
    /// <summary>
    /// True if any recorded line starts with start; used where the tail of a line, such as a JSON
    /// payload, varies.
    /// </summary>
    static bool Has(IEnumerable<string> recorded, string start) { return recorded.Any(l => l.StartsWith(start)); }

    [Fact]
    public void PausingWithTheHourlyRewardWaitingSchedulesItsNotificationAndResumingCancelsIt()
    {
        BootToGame();
        Frames(30);
        // Seconds left until an hour after the last collection, read before pausing so the
        // schedule can be compared with it.
        double due = (GameSave.HourlyRewards.TimeLastCollected.AddHours(1) - GameSystem.GetCurrentServerDateTime()).TotalSeconds;

        EngineLoop.SetPaused(true);
        ScheduledNotification n = Assert.Single(EtceteraAndroid.Notifications);
        Assert.Equal("A Magical Seashell has appeared in your tank. Tap now to open it!", n.Config.title);
        // The schedule may be up to 2 seconds short of due, as time passes between reading due and
        // pausing; e.g. due 3590 allows 3588 to 3590.
        Assert.InRange(n.SecondsFromNow, due - 2, due);
        Assert.Equal(("ic_notif", "snd_notif"), (n.Config.smallIcon, n.Config.soundUri));

        EngineLoop.SetPaused(false);
        Assert.Empty(EtceteraAndroid.Notifications);
    }

    [Fact]
    public void GameEventsReachSwrveAppsFlyerAndFacebookWithTheirValues()
    {
        // The recorded lists are static, so they are cleared before the boot to hold only this
        // run's events.
        SwrveSDK.Recorded.Clear();
        AppsFlyer.Recorded.Clear();
        BootToGame();
        Until(() => SwrveSDK.Recorded.Contains("CurrencyGiven CN 500") && SwrveSDK.Recorded.Contains("CurrencyGiven GM 100"), "the starting coins and gems given");
        Assert.True(Has(SwrveSDK.Recorded, "NamedEvent FT2.GAME.START_GAME {"));

        Until(() => PlayFabServerStandIn.GetUserData("tutorialSteps") != null, "the tutorial saved");
        // BuyEnvironmentResearch is left Active so that buying that research after the restart
        // completes the tutorial.
        SetServerTutorial(TutorialStepId.BuyEnvironmentResearch, TutorialStepData.TutorialState.Active);
        RestartGameAfter(TimeSpan.Zero);

        // The next purchase is marked paid, so the gem pack goes through as a real-money buy.
        GoogleIAB.MakeNextPurchasePaid();
        OpenStoreTab("bank");
        Buy("gems_pack_small");
        Until(() => Has(AppsFlyer.Recorded, "trackRichEvent af_purchase "), "the real-money purchase at AppsFlyer");
        Assert.Contains("trackRichEvent af_purchase af_currency=USD,af_revenue=4.99,af_quantity=1,af_content_id=gems_pack_small", AppsFlyer.Recorded);
        Assert.Contains("LogPurchase 4.99 USD {\"sku\":\"gems_pack_small\"}", FB.Recorded);
        // Matching on the start and on USD lets the price's later digits vary.
        Assert.Contains(SwrveSDK.Recorded, l => l.StartsWith("IapGooglePlay gems_pack_small 4.9") && l.EndsWith(" USD"));
        Tap("Canvas/SupplyStore/CloseButton");

        Tap("Canvas/GameView/RewardedVideoButton/Button");
        Until(() => Has(FB.Recorded, "LogAppEvent AD_COMPLETE "), "the ad's completion at Facebook");
        Assert.True(Has(AppsFlyer.Recorded, "trackRichEvent FT2.ADS.AD_COMPLETE network=supersonic,placement=ADC001,"));
        Assert.Contains(SwrveSDK.Recorded, l => l.StartsWith("NamedEvent GAS.AD_PLAYED ") && l.Contains("\"campaign_id\":\"ADC001\""));

        OpenStoreTab("research");
        Buy("research_icon_environment0");
        Until(() => Has(FB.Recorded, "LogAppEvent TUTORIAL_COMPLETE "), "tutorial complete at Facebook");
        Assert.Contains("Purchase research_icon_environment0 CN 100 x1", SwrveSDK.Recorded);
        Assert.True(Has(SwrveSDK.Recorded, "NamedEvent FT2.TUTORIAL.TUTORIAL_COMPLETE {"));
        Assert.True(Has(AppsFlyer.Recorded, "trackRichEvent FT2.TUTORIAL.TUTORIAL_COMPLETE "));
    }
}
