// Stand-in for the ironSource ads SDK (global namespace): a video, an interstitial and the offerwall are
// always available; showing one completes it on a later frame. The offerwall credits only what a test's
// own call (IronSource.CreditOfferwall) credits.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSource
{
    /// <summary>What the game asked of the ad SDK, one line per call (tests read it).</summary>
    public static List<string> Recorded = new List<string>();

    static readonly IronSource s_agent = new IronSource();
    static int s_totalCredits;

    public static IronSource Agent { get { return s_agent; } }

    static void Record(string line)
    {
        Recorded.Add(line);
        Debug.Log("[IronSource] " + line);
    }

    public static void Reset()
    {
        Recorded.Clear();
        s_totalCredits = 0;
    }

    /// <summary>Test-only: the offerwall reports that the player earned this many credits.</summary>
    public static void CreditOfferwall(int credits)
    {
        s_totalCredits += credits;
        Record("offerwall credited " + credits);
        IronSourceEvents.RaiseOfferwallAdCredited(new Dictionary<string, object>
        {
            { "credits", credits },
            { "totalCredits", s_totalCredits },
            { "totalCreditsFlag", false },
        });
    }

    public void setUserId(string userId) { Record("setUserId " + userId); }

    public void init(string appKey)
    {
        Record("init " + appKey);
        EngineLoop.Defer(() =>
        {
            IronSourceEvents.RaiseRewardedVideoAvailabilityChanged(true);
            IronSourceEvents.RaiseInterstitialAdReady();
            IronSourceEvents.RaiseOfferwallAvailable(true);
        });
    }

    /// <summary>
    /// This only records the call. The SDK runs and logs its integration check.
    /// </summary>
    public void validateIntegration() { Record("validateIntegration"); }
    public void onApplicationPause(bool isPaused) { Record("onApplicationPause " + isPaused); }

    /// <summary>
    /// This is always true here, even before init. The SDK reports true only once an ad has loaded.
    /// </summary>
    public bool isRewardedVideoAvailable() { return true; }
    public bool isInterstitialReady() { return true; }
    public bool isOfferwallAvailable() { return true; }

    public void showRewardedVideo() { showRewardedVideo("DefaultRewardedVideo"); }

    public void showRewardedVideo(string placementName)
    {
        Record("showRewardedVideo " + placementName);
        EngineLoop.Defer(() => IronSourceEvents.RaiseRewardedVideoAdOpened());
        EngineLoop.Defer(() =>
        {
            // Every reward here is 1 "Coins", whatever the placement. The SDK takes the reward
            // from the placement's settings.
            IronSourcePlacement placement = new IronSourcePlacement(placementName, "Coins", 1);
            IronSourceEvents.RaiseRewardedVideoAdRewarded(placement);
            IronSourceEvents.RaiseRewardedVideoAdClosed();
        }, 2);
    }

    public void showInterstitial()
    {
        Record("showInterstitial");
        EngineLoop.Defer(() => IronSourceEvents.RaiseInterstitialAdShowSucceeded());
        EngineLoop.Defer(() => IronSourceEvents.RaiseInterstitialAdClosed(), 2);
    }

    public void showOfferwall() { showOfferwall("DefaultOfferwall"); }

    public void showOfferwall(string placementName)
    {
        Record("showOfferwall " + placementName);
        EngineLoop.Defer(() => IronSourceEvents.RaiseOfferwallOpened());
        EngineLoop.Defer(() => IronSourceEvents.RaiseOfferwallClosed(), 2);
    }

    /// <summary>Asks for credits earned; the stand-in has none beyond what CreditOfferwall gave.</summary>
    public void getOfferwallCredits() { Record("getOfferwallCredits"); }
}

public class IronSourceConfig
{
    static readonly IronSourceConfig s_instance = new IronSourceConfig();
    public static IronSourceConfig Instance { get { return s_instance; } }

    /// <summary>
    /// The argument is ignored. In the SDK this switches client-side offerwall credit callbacks on
    /// or off.
    /// </summary>
    public void setClientSideCallbacks(bool status) { }
}

public class IronSourceError
{
    readonly int m_code;
    readonly string m_description;

    public IronSourceError(int errorCode, string errorDescription)
    {
        m_code = errorCode;
        m_description = errorDescription;
    }

    public int getCode() { return m_code; }
    public int getErrorCode() { return m_code; }
    public string getDescription() { return m_description; }

    public override string ToString() { return m_code + " : " + m_description; }
}

public class IronSourcePlacement
{
    readonly string m_placementName;
    readonly string m_rewardName;
    readonly int m_rewardAmount;

    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    {
        m_placementName = placementName;
        m_rewardName = rewardName;
        m_rewardAmount = rewardAmount;
    }

    public string getRewardName() { return m_rewardName; }
    public int getRewardAmount() { return m_rewardAmount; }

    public override string ToString() { return m_placementName + " : " + m_rewardName + " : " + m_rewardAmount; }
}
