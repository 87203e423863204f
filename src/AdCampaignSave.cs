/*
 * Tracks one ad campaign: how often it has played and how many matching game events it has seen,
 * and it decides and drives playback. Setup links the entry to the shared AdCampaignsSave and
 * subscribes to game events. HandleEvent counts events and calls PlayMe once a threshold is hit
 * and the holder allows it. PlayMe forces a save first if one is pending, then shows the ad.
 * HandleAdPlayed either records the play through SetPlayed, which also updates the holder's
 * type-wide counters, or reports failure to the holder. A successful play then requests fresh
 * currencies and sends any coin or gem gain to analytics.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AdCampaignSave
{
    public string id;

    [JsonIgnore]
    public int triggersInSession = 0;

    public int triggersInDay = 0;

    /// <summary>
    /// Private and so not serialized, it stays null until Setup runs; HandleEvent and SetPlayed
    /// both dereference it.
    /// </summary>
    private AdCampaignsSave holder;

    /// <summary>
    /// A ticks value of 0 marks that the campaign has never played. Otherwise it holds the server
    /// time of the first play of the current day, and its DayOfYear decides when triggersInDay
    /// resets.
    /// </summary>
    public DateTime firstDayTrigger = new DateTime(0);

    public DateTime lastTrigger = new DateTime(0);

    /// <summary>
    /// Counts occurrences per event name toward the thresholds in Definition.eventTriggers; it is
    /// persisted, so partial counts survive restarts.
    /// </summary>
    public Dictionary<string, int> eventTriggers = new Dictionary<string, int>();
        
    [JsonIgnore]
    private AdCampaignDefinition def;

    [JsonIgnore]
    public AdCampaignDefinition Definition
    {
        get
        {
            // The lookup is cached once it succeeds; a null result is retried on every later
            // access.
            if(def == null && !string.IsNullOrEmpty(id))
            {
                def = VeltaliaAdSystem.GetAdCampaignDefinitionByID(id);
            }

            return def;
        }
    }

    public AdCampaignSave()
    {

    }

    public void Setup(AdCampaignsSave holder)
    {
        this.holder = holder;

        EventManager.System.EventTriggered += HandleEvent;
    }

    void OnDestroy()
    {
        EventManager.System.EventTriggered -= HandleEvent;

        EventManager.Cloud.PreCurrenciesResponse -= HandleCurrencyUpdated;
        EventManager.Save.GameSaveDone -= HandleGameSaved;
    }

    public virtual void HandleEvent(string name, Dictionary<string, string> parameters)
    {
        if(Definition == null || Definition.eventTriggers == null)
        {
            return;
        }

        // Events not listed in the definition are ignored and never counted.
        if(Definition.eventTriggers.ContainsKey(name))
        {
            if(eventTriggers.ContainsKey(name))
            {
                eventTriggers[name]++;
            }
            else
            {
                eventTriggers.Add(name, 1);
            }

            // Example: with a threshold of 3, the third occurrence plays the ad and removes the
            // count, so counting restarts. If the holder refuses, the count stays and every later
            // occurrence tries again.
            if(eventTriggers[name] >= Definition.eventTriggers[name])
            {
                if(holder.CanPlay(id) == VeltaliaAdSystem.CanPlayResult.Yes)
                {
                    eventTriggers.Remove(name);

                    PlayMe();
                }
            }
        }
    }

    public bool CanPlay()
    {
        // This only clears the day counter. SetPlayed moves firstDayTrigger forward, so a day with
        // no plays keeps the old date.
        if (this.firstDayTrigger == new DateTime(0) || GameSystem.GetCurrentServerDateTime().DayOfYear != this.firstDayTrigger.DayOfYear)
        {
            //new day
            this.triggersInDay = 0;
        }

        if(Definition != null)
        {
            // Measured on server time from GameSave.LaunchDate.
            float secondsSinceInstall = (float)GameSystem.GetCurrentServerDateTime().Subtract(GameSave.LaunchDate).TotalSeconds;

            if (secondsSinceInstall < Definition.minSecondsBeforePlay)
            {
                return false;
            }

            // Example: 129600 seconds is 1.5 days, which fails a minDaysBeforePlay of 2.
            if(secondsSinceInstall / 86400 < Definition.minDaysBeforePlay)
            {
                return false;
            }

            // A negative limit disables this cap, and the same holds for maxPerDay.
            if (Definition.maxPerSession >= 0 && triggersInSession >= Definition.maxPerSession)
            {
                return false;
            }

            if (Definition.maxPerDay >= 0 && triggersInDay >= Definition.maxPerDay)
            {
                return false;
            }

            // Starts at float.MaxValue so a campaign that has never played passes the spacing
            // check.
            float secondsSinceLastPlay = float.MaxValue;

            if(this.lastTrigger != new DateTime(0))
            {
                secondsSinceLastPlay = (float)GameSystem.GetCurrentServerDateTime().Subtract(this.lastTrigger).TotalSeconds;
            }

            if(secondsSinceLastPlay < Definition.minTimeBetweenPlays)
            {
                return false;
            }
           

            return true;
        }

        return false;
    }

    public void SetPlayed()
    {
        if (this.firstDayTrigger == new DateTime(0) || GameSystem.GetCurrentServerDateTime().DayOfYear != this.firstDayTrigger.DayOfYear)
        {
            //new day
            this.triggersInDay = 0;
            this.firstDayTrigger = GameSystem.GetCurrentServerDateTime();
        }

        this.lastTrigger = GameSystem.GetCurrentServerDateTime();
        
        this.triggersInSession++;
        this.triggersInDay++;

        // The holder updates the type-wide counters, saves, and fires any pending Play callback.
        holder.SetPlayed(id);
    }

    public void PlayMe()
    {
        // Repeats only the campaign-level checks, not the holder's global switch or per-type
        // limits.
        if(string.IsNullOrEmpty(id) || !CanPlay())
        {
            return;
        }

        // When a save is pending, the ad waits for GameSaveDone, which HandleGameSaved handles.
        if(SaveController.ShouldSave())
        {
            AdPop.Show("Saving game");
            EventManager.Save.GameSaveDone += HandleGameSaved;
            SaveController.ForceSave(false);
        }
        else
        {
            AdPop.ShowAd(id, HandleAdPlayed);
        }
    }

    void HandleGameSaved()
    {
        AdPop.Hide();
        // Unsubscribes before showing, so a later save does not show the ad again.
        EventManager.Save.GameSaveDone -= HandleGameSaved;
        AdPop.ShowAd(id, HandleAdPlayed);
    }

    void HandleAdPlayed(bool success)
    {
        if(success)
        {
            AdPop.Show("Updating profile");
            EventManager.Cloud.PreCurrenciesResponse += HandleCurrencyUpdated;
            // The handler is subscribed before the request so the response reaches it.
            EventManager.Cloud.OnCurrenciesAndInventoryRequest();
            SetPlayed();
        }
        else
        {
            holder.SetNotPlayed();
        }
    }

    private void HandleCurrencyUpdated(Dictionary<string, int> currencies)
    {
        AdPop.Hide();

        if (currencies.ContainsKey("CN"))
        {
            // The gain is the server balance minus the locally stored one; for example, 150 from
            // the server and 100 locally reports 50. A difference of zero or less is not reported.
            int coinsToGive = currencies["CN"] - GameSave.GetCurrency("CN");
            if (coinsToGive > 0)
            {
                AnalyticSystem.ReportEvent("FT2.ECONOMY.COINS_EARNED", new Dictionary<string, object>() { { "earned", coinsToGive }, { "source", "ad" } });
                GameSave.CoinsEarnings += coinsToGive;
                AnalyticSystem.UpdateUserProperties(new Dictionary<string, string>()
                {
                    {
                        "coinsEarnings",
                        GameSave.CoinsEarnings.ToString()
                    }
                }
                );

                AnalyticSystem.VirtualCurrencyGiven("CN", coinsToGive);
            }
        }
        if (currencies.ContainsKey("GM"))
        {
            int gemsToGive = currencies["GM"] - GameSave.GetCurrency("GM");
            if (gemsToGive > 0)
            {
                AnalyticSystem.ReportEvent("FT2.ECONOMY.GEMS_EARNED", new Dictionary<string, object>() { { "earned", gemsToGive }, { "source", "ad" } });
                GameSave.GemsEarnings += gemsToGive;
                AnalyticSystem.UpdateUserProperties(new Dictionary<string, string>()
                {
                    {
                        "gemsEarnings",
                        GameSave.GemsEarnings.ToString()
                    }
                }
                );

                AnalyticSystem.VirtualCurrencyGiven("GM", gemsToGive);
            }
        }

        // Unsubscribing here keeps later currency responses from being credited to this ad.
        EventManager.Cloud.PreCurrenciesResponse -= HandleCurrencyUpdated;
    }
}
