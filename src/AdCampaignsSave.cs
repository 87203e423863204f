/*
 * Holds the ad state saved under the "gasData" key: one AdCampaignSave per campaign plus play
 * counters shared by all campaigns of the same ad type. Load copies persisted values in and calls
 * Setup, which adds entries for new campaign definitions and wires every entry back to this
 * holder. CanPlay combines a global switch, per-type daily and session caps and the campaign's own
 * checks. Play stores a completion callback and starts the campaign; the campaign later reports
 * back through SetPlayed or SetNotPlayed, which invoke that callback once.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AdCampaignsSave
{
    /// <summary>
    /// Session counters are not serialized and restart at 0 on each load; the day counters are
    /// persisted.
    /// </summary>
    [JsonIgnore]
    public int triggerVideoInSession = 0;
    public int triggerVideoInDay = 0;
    
    [JsonIgnore]
    public int triggerInterstitialInSession = 0;
    public int triggerInterstitialInDay = 0;
    
    public List<AdCampaignSave> campaigns = new List<AdCampaignSave>();

    /// <summary>
    /// A ticks value of 0 means no play of that type yet; the DayOfYear of these dates decides when
    /// the day counters reset.
    /// </summary>
    public DateTime firstVideoDayTrigger = new DateTime(0);
    public DateTime firstInterstitialDayTrigger = new DateTime(0);

    /// <summary>
    /// Pending result callback from Play, invoked at most once and then cleared.
    /// </summary>
    private Action<bool> adPlayed;
    
    public AdCampaignsSave()
    {

    }

    public void SendToSave()
    {
        // Also serializes the campaigns list, so per-campaign counters and event counts are saved
        // together with the type counters.
        string jsonAd = JsonConvert.SerializeObject(this);
        GameSave.SendStringToSave("gasData", jsonAd, false, false);
    }

    public void Load(Dictionary<string, SaveValue> data)
    {
        if(data.ContainsKey("gasData"))
        {
            string gasDataSaved = data["gasData"].GetString();

            AdCampaignsSave gasData = JsonConvert.DeserializeObject<AdCampaignsSave>(gasDataSaved);

            if(gasData != null)
            {
                // Only persisted fields are copied; the session counters on this instance keep
                // their current values.
                this.campaigns = gasData.campaigns;
                this.triggerVideoInDay = gasData.triggerVideoInDay;
                this.triggerInterstitialInDay = gasData.triggerInterstitialInDay;
                this.firstVideoDayTrigger = gasData.firstVideoDayTrigger;
                this.firstInterstitialDayTrigger = gasData.firstInterstitialDayTrigger;

                Setup();
            }
        }
        else
        {
            Setup();
        }
    }

    public void Setup()
    {
        // Each definition without a saved entry, matched by id, gets a fresh one, so older saves
        // still cover newly added campaigns.
        for (int i = 0; i < VeltaliaAdSystem.AdCampaignDefinitions.Count; i++)
        {
            bool create = true;
            for (int k = 0; k < campaigns.Count; k++)
            {
                if(VeltaliaAdSystem.AdCampaignDefinitions[i].id == campaigns[k].id)
                {
                    create = false;
                    break;
                }
            }

            if(create)
            {
                AdCampaignSave newCampaign = new AdCampaignSave();
                newCampaign.id = VeltaliaAdSystem.AdCampaignDefinitions[i].id;
                campaigns.Add(newCampaign);
            }
        }

        // Entries whose definition no longer exists are kept; their Definition is null, so CanPlay
        // returns No for them.
        for (int i = 0; i < campaigns.Count; i++)
        {
            campaigns[i].Setup(this);
        }
    }


    public VeltaliaAdSystem.CanPlayResult CanPlay(string id)
    {
        if(VeltaliaAdSystem.AdControl.disableAll)
        {
            return VeltaliaAdSystem.CanPlayResult.No;
        }

        for (int i = 0; i < campaigns.Count; i++)
        {
            if(campaigns[i].id == id)
            {
                if (campaigns[i].Definition == null)
                {
                    return VeltaliaAdSystem.CanPlayResult.No;
                }

                // Ad types other than these two skip the type-wide caps and go straight to the
                // campaign's own checks.
                switch(campaigns[i].Definition.adType)
                {
                    case "interstitial":
                        
                        if(this.firstInterstitialDayTrigger == new DateTime(0) || GameSystem.GetCurrentServerDateTime().DayOfYear != this.firstInterstitialDayTrigger.DayOfYear)
                        {
                            //new day
                            this.triggerInterstitialInDay = 0;
                        }

						// A negative limit disables a cap. The daily cap is checked before the
						// session cap, so when both are reached the daily result is returned.
						if (VeltaliaAdSystem.AdControl.maxInterstitialPerDay >= 0 && this.triggerInterstitialInDay >= VeltaliaAdSystem.AdControl.maxInterstitialPerDay)
                        {
							return VeltaliaAdSystem.CanPlayResult.MaxInterstitialPerDayReached;
                        }

						if (VeltaliaAdSystem.AdControl.maxInterstitialPerSession >= 0 && this.triggerInterstitialInSession >= VeltaliaAdSystem.AdControl.maxInterstitialPerSession)
                        {
							return VeltaliaAdSystem.CanPlayResult.MaxInterstitialPerSessionReached;
                        }
                        break;
                    case "rewarded video":
                        if (this.firstVideoDayTrigger == new DateTime(0) || GameSystem.GetCurrentServerDateTime().DayOfYear != this.firstVideoDayTrigger.DayOfYear)
                        {
                            //new day
                            this.triggerVideoInDay = 0;
                        }

						// Example: with maxVideoPerDay at 5 and five video plays today, this
						// returns MaxVideoPerDayReached whatever the session count.
						if (VeltaliaAdSystem.AdControl.maxVideoPerDay >= 0 && this.triggerVideoInDay >= VeltaliaAdSystem.AdControl.maxVideoPerDay)
                        {
							return VeltaliaAdSystem.CanPlayResult.MaxVideoPerDayReached;
                        }

						if (VeltaliaAdSystem.AdControl.maxVideoPerSession >= 0 && this.triggerVideoInSession >= VeltaliaAdSystem.AdControl.maxVideoPerSession)
                        {
							return VeltaliaAdSystem.CanPlayResult.MaxVideoPerSessionReached;
                        }
                            
                        break;
                }

                // The type caps have passed, so the campaign-level limits decide between Yes and
                // ConditionsNotMet.
                return campaigns[i].CanPlay() ? VeltaliaAdSystem.CanPlayResult.Yes : VeltaliaAdSystem.CanPlayResult.ConditionsNotMet;
            }
        }

        // Also returned when no entry has this id.
        return VeltaliaAdSystem.CanPlayResult.No;       
    }

    public void SetPlayed(string id)
    {
        for (int i = 0; i < campaigns.Count; i++)
        {
            if(campaigns[i].id == id)
            {
                    switch (campaigns[i].Definition.adType)
                    {
                        case "interstitial":
                            // Unlike the day reset in CanPlay, this one also moves the day marker
                            // to now.
                            if (this.firstInterstitialDayTrigger == new DateTime(0) || GameSystem.GetCurrentServerDateTime().DayOfYear != this.firstInterstitialDayTrigger.DayOfYear)
                            {
                                //new day
                                this.triggerInterstitialInDay = 0;
                                this.firstInterstitialDayTrigger = GameSystem.GetCurrentServerDateTime();
                            }

                            this.triggerInterstitialInSession++;
                            this.triggerInterstitialInDay++;
                            break;
                        case "rewarded video":
                            if (this.firstVideoDayTrigger == new DateTime(0) || GameSystem.GetCurrentServerDateTime().DayOfYear != this.firstVideoDayTrigger.DayOfYear)
                            {
                                //new day
                                this.triggerVideoInDay = 0;
                                this.firstVideoDayTrigger = GameSystem.GetCurrentServerDateTime();
                            }

                            this.triggerVideoInSession++;
                            this.triggerVideoInDay++;
                            break;
                    }
            }
        }

        // Saved after every recorded play so the counters survive a restart.
        SendToSave();

		if (adPlayed != null)
        {
            adPlayed.Invoke(true);
            // Cleared so the callback fires only once per Play.
            adPlayed = null;
        }
    }

    public void SetNotPlayed()
    {
		// Reports failure to the caller of Play and clears the callback; all counters stay
		// untouched.
		if (adPlayed != null)
        {
            adPlayed.Invoke(false);
            adPlayed = null;
        }
    }

    public void Play(string id, Action<bool> adPlayed = null)
    {
        // If no campaign has this id, the method returns without invoking adPlayed.
        for (int i = 0; i < campaigns.Count; i++)
        {
            if (campaigns[i].id == id)
            {
                // PlayMe may return early without showing anything, so the callback is stored only
                // when the campaign's own limits allow playing.
                if (!campaigns[i].CanPlay())
                {
                    if (adPlayed != null)
                    {
                        adPlayed.Invoke(false);
                    }
                    return;
                }
                // Overwrites any earlier callback that has not fired yet.
                this.adPlayed = adPlayed;
                campaigns[i].PlayMe();
                return;
            }
        }
    }
}
