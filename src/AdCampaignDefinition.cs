using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab.ClientModels;

/// <summary>
/// One ad placement and its own rules, read from AdCampaignDefinitions (JSON) or from a PlayFab
/// catalog item of class "ad" (its CustomData holds the same fields). A negative max means no limit.
/// </summary>
[Serializable]
public class AdCampaignDefinition
{
    public string id = string.Empty;
    /// <summary>
    /// Id of the AdNetworkDefinition that plays this campaign.
    /// </summary>
    public string network = string.Empty;
    /// <summary>
    /// "rewarded video" or "interstitial"; the network's DoPlay and the caps switch on it.
    /// </summary>
    public string adType = string.Empty;
    /// <summary>
    /// The network's placement name; empty plays its default placement.
    /// </summary>
    public string superid = string.Empty;
    /// <summary>
    /// Analytics event name to the number of times it must fire before this ad plays by itself.
    /// </summary>
    public Dictionary<string, int> eventTriggers = new Dictionary<string, int>();
    public int maxPerDay = -1;
    public int maxPerSession = -1;
    public float minDaysBeforePlay = 0;
    public float minSecondsBeforePlay = 0;
    public float minTimeBetweenPlays = 0;

    public AdCampaignDefinition()
    {

    }

    /// <summary>
    /// The id is the item id; CustomData fills the fields it names, the rest keep their defaults.
    /// </summary>
    public AdCampaignDefinition(CatalogItem item)
    {
        if (!string.IsNullOrEmpty(item.CustomData))
        {
            JsonConvert.PopulateObject(item.CustomData, this);
        }
        id = item.ItemId;
    }
}
