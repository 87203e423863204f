using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab;
using Xunit;

/// <summary>The ad system: a campaign played through VeltaliaAdSystem, its caps and switches.</summary>
public class AdTests : GameTest
{
    static bool PlayRewardedVideo()
    {
        bool? played = null;
        VeltaliaAdSystem.PlayAd("ADC001", ok => played = ok, false);
        Until(() => played != null, "the ad's answer");
        return played.Value;
    }

    static JToken SavedCampaign(string id)
    {
        string gas = PlayFabServerStandIn.GetUserData("gasData");
        return gas == null ? null : JObject.Parse(gas)["campaigns"].FirstOrDefault(c => (string)c["id"] == id);
    }

    [Fact]
    public void RewardedVideoPlaysThroughTheNetworkAndIsCounted()
    {
        BootToGame();
        RestartPastTutorial(TimeSpan.Zero);
        int coins = PlayFabServerStandIn.GetBalance("CN");

        Assert.True(PlayRewardedVideo());

        Assert.Contains("showRewardedVideo DefaultRewardedVideo", IronSource.Recorded);
        Assert.Equal(1, GameSave.NumAdsViewed);
        Assert.Equal(coins + 1, PlayFabServerStandIn.GetBalance("CN"));
        Until(() => (int?)SavedCampaign("ADC001")?["triggersInDay"] == 1, "the play counted in the saved gasData");
    }

    [Fact]
    public void CanPlayRefusesWhileDisabledAndPastTheCapsUntilANewSessionOrDay()
    {
        // First launch with the device clock an hour ahead of the server's.
        RestartGameAfter(TimeSpan.FromHours(-1));
        Assert.Equal(VeltaliaAdSystem.CanPlayResult.No, VeltaliaAdSystem.CanPlay("ADC001"));

        RestartPastTutorial(TimeSpan.Zero);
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
