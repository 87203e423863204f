using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the ad network adapters. VeltaliaAdSystem adds one per network definition and hands it
/// its name, secrets, extra params and campaign ids (Setup); OnEnable connects it, Start initialises
/// it and caches its campaigns. It plays a campaign when VeltaliaAdEvents.PlayAdRequest names one
/// whose network is this one, and turns the adapter's Event_Ad* calls into the VeltaliaAdEvents
/// answers. SDK callbacks carry only "network" and "type", so they are matched to the ad by the
/// match_passive keys (and by "campaign_id" when they carry it), newest first.
/// </summary>
public abstract class VeltaliaBaseAdNetwork : MonoBehaviour
{
    protected string myId = string.Empty;
    protected string myName = string.Empty;
    protected Dictionary<string, object> secrets = new Dictionary<string, object>();
    protected Dictionary<string, object> extra_params = new Dictionary<string, object>();

    protected List<Dictionary<string, object>> caching_ads = new List<Dictionary<string, object>>();
    protected List<Dictionary<string, object>> cached_ads = new List<Dictionary<string, object>>();
    protected List<Dictionary<string, object>> cached_failed = new List<Dictionary<string, object>>();
    protected List<Dictionary<string, object>> playing_ads = new List<Dictionary<string, object>>();

    protected List<string> match_passive = new List<string> { "network", "type" };

    private List<string> m_campaigns = new List<string>();

    protected abstract bool Initialize(List<string> campaigns);
    protected abstract void ConnectEvents();
    protected abstract void DisconnectEvents();
    protected abstract void DoCache(string type, Dictionary<string, object> extra);
    protected abstract void DoPlay(string type, Dictionary<string, object> extra);

    public void Setup(AdNetworkDefinition definition, Dictionary<string, object> secrets, List<string> campaigns)
    {
        myId = definition.id;
        myName = definition.name;
        this.secrets = secrets;
        if (definition.extra_params != null)
        {
            extra_params = definition.extra_params;
        }
        m_campaigns = campaigns;
    }

    protected void OnEnable()
    {
        ConnectEvents();
        VeltaliaAdEvents.PlayAdRequest += HandlePlayAdRequest;
    }

    protected void OnDisable()
    {
        VeltaliaAdEvents.PlayAdRequest -= HandlePlayAdRequest;
        DisconnectEvents();
    }

    protected void Start()
    {
        if (!Initialize(m_campaigns))
        {
            DebugTool.LogError("Ad network " + myName + " failed to initialise");
            return;
        }

        for (int i = 0; i < m_campaigns.Count; i++)
        {
            Cache(m_campaigns[i]);
        }
    }

    /// <summary>
    /// The ad's extra data: the caller's, plus the campaign id, this network's name, the ad type and
    /// the placement (superid) when the campaign names one.
    /// </summary>
    private Dictionary<string, object> MakeExtra(AdCampaignDefinition campaign, Dictionary<string, object> extra)
    {
        Dictionary<string, object> ad = extra == null ? new Dictionary<string, object>() : new Dictionary<string, object>(extra);
        ad["campaign_id"] = campaign.id;
        ad["network"] = myName;
        ad["type"] = campaign.adType;
        if (!string.IsNullOrEmpty(campaign.superid))
        {
            ad["superid"] = campaign.superid;
        }
        return ad;
    }

    private void Cache(string id)
    {
        AdCampaignDefinition campaign = VeltaliaAdSystem.GetAdCampaignDefinitionByID(id);
        if (campaign != null)
        {
            DoCache(campaign.adType, MakeExtra(campaign, null));
        }
    }

    private void HandlePlayAdRequest(string id, Dictionary<string, object> extra)
    {
        AdCampaignDefinition campaign = VeltaliaAdSystem.GetAdCampaignDefinitionByID(id);
        if (campaign == null || campaign.network != myId)
        {
            return;
        }

        DoPlay(campaign.adType, MakeExtra(campaign, extra));
    }

    /// <summary>
    /// True when every key has the same value in both, compared as strings (a key missing from
    /// both counts as the same).
    /// </summary>
    protected bool CheckExtrasMatchAsStrings(Dictionary<string, object> a, Dictionary<string, object> b, string[] keys)
    {
        for (int i = 0; i < keys.Length; i++)
        {
            string va = a.ContainsKey(keys[i]) ? Convert.ToString(a[keys[i]]) : null;
            string vb = b.ContainsKey(keys[i]) ? Convert.ToString(b[keys[i]]) : null;
            if (va != vb)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Index of the newest ad in the list that the event concerns, or -1.
    /// </summary>
    private int FindAd(List<Dictionary<string, object>> ads, Dictionary<string, object> extra)
    {
        for (int i = ads.Count - 1; i >= 0; i--)
        {
            if (CheckExtrasMatchAsStrings(extra, ads[i], match_passive.ToArray())
                && (!extra.ContainsKey("campaign_id") || CheckExtrasMatchAsStrings(extra, ads[i], new string[] { "campaign_id" })))
            {
                return i;
            }
        }
        return -1;
    }

    private static Dictionary<string, object> WithStatus(Dictionary<string, object> extra, string status)
    {
        Dictionary<string, object> ad = new Dictionary<string, object>(extra);
        ad["status"] = status;
        return ad;
    }

    /// <summary>
    /// Marks the playing ad the event concerns and returns its data merged with the event's, or null
    /// when no ad of this network is playing.
    /// </summary>
    private Dictionary<string, object> PlayingAd(Dictionary<string, object> extra, string status)
    {
        int i = FindAd(playing_ads, extra);
        if (i < 0)
        {
            DebugTool.LogWarning("Ad network " + myName + ": event for no playing ad");
            return null;
        }

        playing_ads[i]["status"] = status;
        Dictionary<string, object> ad = new Dictionary<string, object>(playing_ads[i]);
        foreach (KeyValuePair<string, object> pair in extra)
        {
            ad[pair.Key] = pair.Value;
        }
        return ad;
    }

    private static string CampaignOf(Dictionary<string, object> ad)
    {
        return ad.ContainsKey("campaign_id") ? Convert.ToString(ad["campaign_id"]) : string.Empty;
    }

    /// <summary>
    /// Default: a matching cached ad leaves cached_ads and the ad is tracked as playing.
    /// </summary>
    protected virtual Dictionary<string, object> SetAdPlaying(Dictionary<string, object> extra)
    {
        int i = FindAd(cached_ads, extra);
        if (i >= 0)
        {
            cached_ads.RemoveAt(i);
        }

        Dictionary<string, object> ad = WithStatus(extra, "playing");
        playing_ads.Add(ad);
        return ad;
    }

    /// <summary>
    /// Default: a matching caching ad moves to cached_failed.
    /// </summary>
    protected virtual Dictionary<string, object> SetAdNotCaching(Dictionary<string, object> extra)
    {
        int i = FindAd(caching_ads, extra);
        if (i < 0)
        {
            return extra;
        }

        Dictionary<string, object> ad = caching_ads[i];
        caching_ads.RemoveAt(i);
        ad["status"] = "caching failed";
        cached_failed.Add(ad);
        return ad;
    }

    protected void Event_AdCaching(Dictionary<string, object> extra)
    {
        caching_ads.Add(WithStatus(extra, "caching"));
    }

    /// <summary>
    /// Every caching ad the event concerns is cached: an SDK's "available" covers all ads of a type.
    /// </summary>
    protected void Event_AdCached(Dictionary<string, object> extra)
    {
        for (int i = FindAd(caching_ads, extra); i >= 0; i = FindAd(caching_ads, extra))
        {
            Dictionary<string, object> ad = caching_ads[i];
            caching_ads.RemoveAt(i);
            ad["status"] = "cached";
            cached_ads.Add(ad);
        }
    }

    protected void Event_AdNotCached(Dictionary<string, object> extra)
    {
        SetAdNotCaching(extra);
    }

    /// <summary>
    /// One ad plays at a time, so the entries of the ads played before are dropped.
    /// </summary>
    protected void Event_AdPlaying(Dictionary<string, object> extra)
    {
        playing_ads.Clear();
        SetAdPlaying(extra);
    }

    /// <summary>
    /// The reward, when the event names one ("reward_currency", "reward_amount"), is passed on.
    /// </summary>
    protected void Event_AdSuccess(Dictionary<string, object> extra)
    {
        Dictionary<string, object> ad = PlayingAd(extra, "success");
        if (ad == null)
        {
            return;
        }

        Dictionary<string, float> rewards = new Dictionary<string, float>();
        float amount;
        if (ad.ContainsKey("reward_currency") && ad.ContainsKey("reward_amount") && float.TryParse(Convert.ToString(ad["reward_amount"]), out amount))
        {
            rewards[Convert.ToString(ad["reward_currency"])] = amount;
        }

        VeltaliaAdEvents.OnAdPlayedResponse(CampaignOf(ad), true, rewards, ad);
    }

    protected void Event_AdFailed(Dictionary<string, object> extra)
    {
        Dictionary<string, object> ad = PlayingAd(extra, "failed");
        if (ad == null)
        {
            return;
        }

        string error = ad.ContainsKey("error") ? Convert.ToString(ad["error"]) : string.Empty;
        VeltaliaAdEvents.OnAdFailedResponse(CampaignOf(ad), error, ad);
    }

    /// <summary>
    /// The entry stays among the playing ads, so a reward that arrives after the close still finds
    /// it; the shown ad is used up, so the campaign is cached again.
    /// </summary>
    protected void Event_AdDismissed(Dictionary<string, object> extra)
    {
        int i = FindAd(playing_ads, extra);
        if (i >= 0)
        {
            cached_ads.Remove(playing_ads[i]);
        }

        Dictionary<string, object> ad = PlayingAd(extra, "dismissed");
        if (ad == null)
        {
            return;
        }

        VeltaliaAdEvents.OnAdDismissed(CampaignOf(ad), ad);
        Cache(CampaignOf(ad));
    }
}
