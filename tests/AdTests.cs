using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

/// <summary>The ad system: the rewarded video button, interstitials, the caps and switches.</summary>
public class AdTests : GameTest
{
    static bool PlayRewardedVideo()
    {
        // played stays null until the ad answers, so the wait ends on either result, and that
        // result is returned.
        bool? played = null;
        VeltaliaAdSystem.PlayAd("ADC001", ok => played = ok, false);
        Until(() => played != null, "the ad's answer");
        return played.Value;
    }

    static JToken SavedCampaign(string id)
    {
        string gas = PlayFabServerStandIn.GetUserData("gasData");
        // Null when gasData is not saved yet or holds no campaign with this id.
        return gas == null ? null : JObject.Parse(gas)["campaigns"].FirstOrDefault(c => (string)c["id"] == id);
    }

    static void OpenAndCloseTheStoreThrice()
    {
        for (int i = 0; i < 3; i++)
        {
            Tap("Canvas/GameView/SupplyStoreButton");
            Tap("Canvas/SupplyStore/CloseButton");
        }
    }

    [Fact]
    public void RewardedVideoButtonRewardsAndStoreClosesTriggerACappedInterstitial()
    {
        BootToGame();
        // Before RestartPastTutorial, the same three store closes show no interstitial.
        OpenAndCloseTheStoreThrice();
        Frames(30);
        Assert.DoesNotContain(IronSource.Recorded, l => l.Contains("showInterstitial"));
        RestartPastTutorial();
        Until(() => Shown("Canvas/GameView/RewardedVideoButton/Button"), "the video button");
        Frames(2);
        bool rewarded = false;
        GameObject.Find("Canvas/GameView/RewardedVideoButton").GetComponent<RewardedVideoButton>().OnSuccess.AddListener(() => rewarded = true);
        // The video pays one coin on the server and counts one ad. Waiting for triggersInDay 1 in
        // gasData confirms that the play was saved.
        int coins = PlayFabServerStandIn.GetBalance("CN");

        Tap("Canvas/GameView/RewardedVideoButton/Button");
        Until(() => rewarded, "the video's reward");
        Assert.Contains("showRewardedVideo DefaultRewardedVideo", IronSource.Recorded);
        Assert.Equal(coins + 1, PlayFabServerStandIn.GetBalance("CN"));
        Assert.Equal(1, GameSave.NumAdsViewed);
        Until(() => (int?)SavedCampaign("ADC001")?["triggersInDay"] == 1, "the play counted in the saved gasData");

        OpenAndCloseTheStoreThrice();
        // The next three closes show one interstitial, count a second ad and leave ADC002 with its
        // conditions not met; a third round shows no more.
        Until(() => IronSource.Recorded.Any(l => l.Contains("showInterstitial")), "the interstitial");
        Until(() => GameSave.NumAdsViewed == 2 && VeltaliaAdSystem.CanPlay("ADC002") == VeltaliaAdSystem.CanPlayResult.ConditionsNotMet, "the interstitial watched and counted");

        OpenAndCloseTheStoreThrice();
        Frames(30);
        Assert.Single(IronSource.Recorded, l => l.Contains("showInterstitial"));
    }

    [Fact]
    public void CanPlayRefusesWhileDisabledAndPastTheCapsUntilANewSessionOrDay()
    {
        // First launch with the device clock an hour ahead of the server's.
        RestartGameAfter(TimeSpan.FromHours(-1));
        // This first launch refuses ads.
        Assert.Equal(VeltaliaAdSystem.CanPlayResult.No, VeltaliaAdSystem.CanPlay("ADC001"));

        RestartPastTutorial();
        // The caps are one video per session and two per day, set after each restart. The first
        // play hits the session cap. Once its count is saved, a restart gives a new session whose
        // play reaches two and hits the day cap. A restart a day later allows a play again.
        VeltaliaAdSystem.AdControl.maxVideoPerSession = 1;
        VeltaliaAdSystem.AdControl.maxVideoPerDay = 2;
        Assert.Equal(VeltaliaAdSystem.CanPlayResult.Yes, VeltaliaAdSystem.CanPlay("ADC001"));
        Assert.True(PlayRewardedVideo());
        Assert.Equal(VeltaliaAdSystem.CanPlayResult.MaxVideoPerSessionReached, VeltaliaAdSystem.CanPlay("ADC001"));

        Until(() => (int?)SavedCampaign("ADC001")?["triggersInDay"] == 1, "the play saved");
        RestartGameAfter(TimeSpan.Zero);
        VeltaliaAdSystem.AdControl.maxVideoPerSession = 1;
        VeltaliaAdSystem.AdControl.maxVideoPerDay = 2;
        Assert.True(PlayRewardedVideo());
        Assert.Equal(VeltaliaAdSystem.CanPlayResult.MaxVideoPerDayReached, VeltaliaAdSystem.CanPlay("ADC001"));

        Until(() => (int?)SavedCampaign("ADC001")?["triggersInDay"] == 2, "the second play saved");
        RestartGameAfter(TimeSpan.FromDays(1));
        VeltaliaAdSystem.AdControl.maxVideoPerDay = 2;
        Assert.Equal(VeltaliaAdSystem.CanPlayResult.Yes, VeltaliaAdSystem.CanPlay("ADC001"));
    }
}
