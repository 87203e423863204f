/*
 * Runs a full-screen waiting overlay around video ads. ShowAd mutes sound, shows the overlay and
 * requests the ad. The ad-event handlers subscribed in Awake then either close the overlay, offer
 * a retry alert on failure, or, after a completed view, ask the cloud script "AdWatched" to grant
 * the reward. The result callback given to ShowAd is answered only from that cloud response: true
 * on success, false on an error or a refusal. A single instance lives in a static field and
 * survives scene loads, so the static methods rely on Awake having already run. Update animates
 * the message with trailing dots every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class AdPop : MonoBehaviour
{
    /// <summary>
    /// Label that Update rewrites every frame with the current message plus dots.
    /// </summary>
    [SerializeField]
    private Text textMessage;


    public static AdPop Instance { get { return s_instance; } }
    private static AdPop s_instance = null;

    /// <summary>
    /// Animation clock that advances four units per second; only its remainder modulo 4 is used, so
    /// the dot cycle repeats once a second.
    /// </summary>
    private	float       curT;
    /// <summary>
    /// Placement id of the last failed ad, which the Retry button replays.
    /// </summary>
    private	string      curCampaign = string.Empty;
    private	string      curMessage = string.Empty;
    /// <summary>
    /// Callback stored by ShowAd; Show clears it so that a plain message overlay never reports an
    /// ad result.
    /// </summary>
    private Action<bool> result;


    /// <summary>
    /// The id and extra data are saved when an ad completes, because the cloud response arrives
    /// later and its cap analytics need the network and placement.
    /// </summary>
    private string adLastPlayedId;
    private System.Collections.Generic.Dictionary<string, object> adLastPlayedExtra;

    public static bool Exists()
    {
        return s_instance != null;
    }

	/// <summary>
	/// OnDestroy then clears s_instance and removes every event handler.
	/// </summary>
	public static void Destroy()
	{
		// If we don't have an [_instance] set yet then there is nothing to destroy
        if (s_instance == null)
			return;

		// Destroy the game object
		GameObject.Destroy(s_instance.gameObject);
	}

    //-----------------------------------------------------------------------------------------------
    public static void ShowAd(string id, Action<bool> result = null)
    {
        // The overlay is activated before the request so it covers the screen while the ad loads.
        // Sound stays muted until a dismissal, an interstitial failure or Nevermind calls Unmute.
        // Unlike Show, this path raises no alert-showing event.
        s_instance.gameObject.SetActive(true);
        s_instance.Mute();
		s_instance.curMessage = "Loading video ad";
        s_instance.result = result;
        AnalyticSystem.ReportEvent("FT2.ADS.AD_VIEWED", new Dictionary<string, object> { {"network", "supersonic"}, {"placement", id} });
        VeltaliaAdEvents.OnPlayAdRequest(id, new Dictionary<string, object>());
    }

    public static void Show(string message)
    {
        // The showing event is raised only on the change from hidden to visible, so repeated Show
        // calls that swap the message report the popup once; Hide mirrors this for the dismissed
        // event.
        if (!s_instance.gameObject.activeInHierarchy)
        {
            EventManager.System.OnAlertPopShowing("adpop");
        }
        s_instance.gameObject.SetActive(true);
        s_instance.result = null;
        s_instance.curMessage = message;
    }

    public static void Hide()
    {
        if (s_instance.gameObject.activeInHierarchy)
        {
            EventManager.System.OnAlertPopDismissed("adpop", 0);
        }
        s_instance.gameObject.SetActive(false);
        s_instance.Unmute();
    }

    //-----------------------------------------------------------------------------------------------
    private void Awake()
    {
        // The handlers subscribed below stay attached while the object is inactive, which is why
        // the failure and dismissal handlers first check activeInHierarchy.
        s_instance = this;
        this.gameObject.SetActive(false);
        DontDestroyOnLoad(this.gameObject);

        VeltaliaAdEvents.AdFailedResponse += VeltaliaAdEvents_AdFailedResponse;
        VeltaliaAdEvents.AdDismissed += VeltaliaAdEvents_AdDismissed;
        VeltaliaAdEvents.AdPlayedResponse += VeltaliaAdEvents_AdPlayedResponse;
    }

    private void OnDestroy()
    {
        s_instance = null;
        VeltaliaAdEvents.AdFailedResponse -= VeltaliaAdEvents_AdFailedResponse;
        VeltaliaAdEvents.AdDismissed -= VeltaliaAdEvents_AdDismissed;
        VeltaliaAdEvents.AdPlayedResponse -= VeltaliaAdEvents_AdPlayedResponse;
        // The cloud handler is still attached here if the object is destroyed while a grant
        // response is pending.
        EventManager.Cloud.CloudScriptResponse -= HandleCloudScriptResponse;
    }

    private void VeltaliaAdEvents_AdPlayedResponse(string id, bool success, Dictionary<string, float> rewards, Dictionary<string, object> extra)
    {
        // A play reported with success false does nothing here.
        if (success)
        {
            AnalyticSystem.ReportEvent("FT2.ADS.AD_COMPLETE", new Dictionary<string, object> { { "network", extra["network"] }, { "placement", id } });
            GameSave.NumAdsViewed++;
            GameSave.NumAdsViewedLifetime++;
            AnalyticSystem.UpdateUserProperties(new Dictionary<string, string> { { "adsViewed", GameSave.NumAdsViewed.ToString() }, { "adsViewedLifetime", GameSave.NumAdsViewedLifetime.ToString() } });

            adLastPlayedId = id;
            adLastPlayedExtra = extra;

            // Closes a Retry alert from an earlier failure, whether it is on screen or still
            // queued.
            AlertPop.Hide("AdFail");

            // The handler is subscribed just before the request, so it listens only while a grant
            // is pending and removes itself when the matching response arrives.
            EventManager.Cloud.CloudScriptResponse += HandleCloudScriptResponse;
            EventManager.Cloud.OnCloudCurrencyTransactionRequest("AdWatched", extra);
        }
    }

    private void HandleCloudScriptResponse(string function, object arguments)
    {
        // Other cloud-script functions share this event; their responses are ignored and the
        // handler stays attached.
        if (function == "AdWatched")
        {
            EventManager.Cloud.CloudScriptResponse -= HandleCloudScriptResponse;

            string response = ((PlayFab.Json.JsonObject)arguments).ToString();
            AdWatchedReturn result = PlayFab.Json.JsonWrapper.DeserializeObject<AdWatchedReturn>(response);

            // If deserialising gives null, the callback is never invoked, although the handler has
            // already unsubscribed.
            if (result != null)
            {
                if (!string.IsNullOrEmpty(result.error))
                {
                    EventManager.Cloud.OnGameServerError("Ad Error", result.error, response);

                    if (this.result != null)
                    {
                        this.result(false);
                    }
                }
                else if (result.success)
                {
                    if (this.result != null)
                    {
                        this.result(true);
                    }
                }
                else
                {
                    if (this.result != null)
                    {
                        this.result(false);
                    }
                }

                // Analytics
                switch (VeltaliaAdSystem.CanPlay(adLastPlayedId))
                {
                    // After the callback, CanPlay is asked about the same placement so the code
                    // can report whether this view reached a daily or per-session cap. Any other
                    // result reports nothing. The session events also send their cap under the key
                    // "dailyCap".
                    case VeltaliaAdSystem.CanPlayResult.MaxInterstitialPerDayReached:
                        AnalyticSystem.ReportEvent("FT2.ADS.DAILY_AD_CAP_REACHED",
                            new Dictionary<string, object>
                            {
                                {"network", adLastPlayedExtra["network"]},
                                {"placement", adLastPlayedId},
                                {"dailyCap", VeltaliaAdSystem.AdControl.maxInterstitialPerDay}
                            });
                        break;
                    case VeltaliaAdSystem.CanPlayResult.MaxInterstitialPerSessionReached:
                        AnalyticSystem.ReportEvent("FT2.ADS.SESSION_AD_CAP_REACHED",
                            new Dictionary<string, object>
                            {
                                {"network", adLastPlayedExtra["network"]},
                                {"placement", adLastPlayedId},
                                {"dailyCap", VeltaliaAdSystem.AdControl.maxInterstitialPerSession}
                            });
                        break;
                    case VeltaliaAdSystem.CanPlayResult.MaxVideoPerDayReached:
                        AnalyticSystem.ReportEvent("FT2.ADS.DAILY_AD_CAP_REACHED",
                            new Dictionary<string, object>
                            {
                                {"network", adLastPlayedExtra["network"]},
                                {"placement", adLastPlayedId},
                                {"dailyCap", VeltaliaAdSystem.AdControl.maxVideoPerDay}
                            });
                        break;
                    case VeltaliaAdSystem.CanPlayResult.MaxVideoPerSessionReached:
                        AnalyticSystem.ReportEvent("FT2.ADS.SESSION_AD_CAP_REACHED",
                            new Dictionary<string, object>
                            {
                                {"network", adLastPlayedExtra["network"]},
                                {"placement", adLastPlayedId},
                                {"dailyCap", VeltaliaAdSystem.AdControl.maxVideoPerSession}
                            });
                        break;
                }
            }
        }
    }

    private void VeltaliaAdEvents_AdDismissed(string id, Dictionary<string, object> extra)
    {
        // Dismissals are ignored while the overlay is hidden, because the handler stays subscribed
        // at all times.
        if (!this.gameObject.activeInHierarchy)
            return;

        Unmute();
        this.gameObject.SetActive(false);
    }

    private void VeltaliaAdEvents_AdFailedResponse(string id, string error, Dictionary<string, object> extra)
    {
        if (!this.gameObject.activeInHierarchy)
            return;

        this.gameObject.SetActive(false);

        // Saved so that AlertButtonPressed can retry this placement.
        curCampaign = id;
        
        // Don't report AdFailed if ad failed by timeout.
		if (!extra.ContainsKey("failed_by_timeout") || (extra["failed_by_timeout"] as string != "true"))
        {
		    // The timeout flag suppresses the report only when it is exactly the string "true";
		    // any other value or type is still reported.
		    AnalyticSystem.ReportEvent("FT2.ADS.AD_FAILED",
		        new Dictionary<string, object>
		        {
		            {"network", extra.ContainsKey("network") ? extra["network"] : string.Empty},
		            {"placement", id},
		            {"error", error}
		        });
        }

        // An interstitial failure ends quietly with sound restored. Any other type opens a
        // priority Retry/Nevermind alert, which displaces whatever alert is currently shown and
        // answers through AlertButtonPressed.
        if (extra.ContainsKey("type") && (extra["type"] as string == "interstitial"))
        {
            this.gameObject.SetActive(false);
            s_instance.Unmute();
        }
        else
            AlertPop.Show("AdFail",
                          "Sorry!", "Something went wrong!\n" + error,
                new string[] { "Retry", "Nevermind" },
                AlertButtonPressed,
                true, AlertType.NoScroll, 400);
    }

    private void AlertButtonPressed(string id, int button)
    {
        // The alert callback signature carries the alert id, so clicks from other alerts are
        // filtered out here.
        if (id != "AdFail")
            return;

        // Retry
        if (button == 0)
        {
            // Retry shows the overlay again, before the request as in ShowAd, and replays the last
            // failed placement; the result callback from ShowAd is kept.
            this.gameObject.SetActive(true);
            VeltaliaAdEvents.OnPlayAdRequest(curCampaign, new Dictionary<string, object>());
        }
        // Nevermind
        else
        {
            // Nevermind ends the flow without ever invoking the ShowAd result callback.
            this.gameObject.SetActive(false);
            Unmute();
        }
    }

    //-----------------------------------------------------------------------------------------------
    private void Mute()
    {
        // The scene is searched on every call; if there is no SoundController, muting is silently
        // skipped, and the same holds for Unmute.
        var controller = FindObjectOfType<SoundController>();
        if (controller != null)
            controller.Mute();
    }

    private void Unmute()
    {
        var controller = FindObjectOfType<SoundController>();
        if (controller != null)
            controller.UnMute();
    }

    private void Update()
    {
        // Example: with curT = 6.3, 6.3 % 4 = 2.3, so the loop runs for i = 0, 1, 2 and draws
        // three dots; the count cycles from zero to four dots.
        curT += (Time.deltaTime * 4.0f);
        string message = curMessage;
        for (int i = 0; i < (curT % 4); ++i)
        {
            message += ".";
        }

        message += "\nPlease Wait!";

        textMessage.text = message;
    }
}
