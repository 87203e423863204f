using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ad system ("GAS"): holds the campaign definitions, creates a network component per network
/// definition, and owns the campaigns' save (key "gasData"), through which CanPlay and PlayAd go.
/// </summary>
public static class VeltaliaAdSystem
{
    public enum CanPlayResult
    {
        Yes,
        No,
        ConditionsNotMet,
        MaxVideoPerDayReached,
        MaxVideoPerSessionReached,
        MaxInterstitialPerDayReached,
        MaxInterstitialPerSessionReached
    }

    /// <summary>
    /// Switches and caps over all campaigns of a type; a negative cap means no limit.
    /// </summary>
    public class AdControlDefinition
    {
        public bool disableAll = false;
        public int maxVideoPerDay = -1;
        public int maxVideoPerSession = -1;
        public int maxInterstitialPerDay = -1;
        public int maxInterstitialPerSession = -1;
    }

    private static AdControlDefinition s_adControl = new AdControlDefinition();
    public static AdControlDefinition AdControl { get { return s_adControl; } }

    /// <summary>
    /// Filled by Initialize and by PlayFab catalog items of class "ad"; AdCampaignsSave makes a save
    /// entry for each when the game save loads.
    /// </summary>
    private static List<AdCampaignDefinition> s_adCampaignDefinitions = new List<AdCampaignDefinition>();
    public static List<AdCampaignDefinition> AdCampaignDefinitions { get { return s_adCampaignDefinitions; } }

    /// <summary>
    /// One for the whole run, so the session counters outlive a reload of the game save.
    /// </summary>
    private static AdCampaignsSave s_campaignsSave = new AdCampaignsSave();

    private static string s_userId = string.Empty;
    private static bool s_isAmazon = false;

    public static string UserID { get { return s_userId; } }
    public static bool isAmazon { get { return s_isAmazon; } }

    /// <summary>
    /// Adds the campaigns not yet known, then for each network adds its component on a new object
    /// kept across scenes, with its secrets (the secrets definition of the same id) and the ids of
    /// the campaigns that name it. The component's Start runs its Initialize; OnEnable connects it.
    /// The last flag is not read: nothing in the code shows its use.
    /// </summary>
    public static void Initialize(List<AdNetworkDefinition> networks, List<AdCampaignDefinition> campaigns, List<AdNetworkSecretsDefinition> secrets, string version, string userId, bool amazon, bool unused)
    {
        s_userId = userId;
        s_isAmazon = amazon;

        for (int i = 0; i < campaigns.Count; i++)
        {
            if (GetAdCampaignDefinitionByID(campaigns[i].id) == null)
            {
                s_adCampaignDefinitions.Add(campaigns[i]);
            }
        }

        for (int i = 0; i < networks.Count; i++)
        {
            AdNetworkDefinition definition = networks[i];

            Type type = Type.GetType(definition.className);
            if (type == null || !typeof(VeltaliaBaseAdNetwork).IsAssignableFrom(type))
            {
                DebugTool.LogError("VeltaliaAdSystem: no ad network class " + definition.className);
                continue;
            }

            AdNetworkSecretsDefinition secret = secrets.Find(s => s.id == definition.id);

            List<string> ids = new List<string>();
            for (int k = 0; k < s_adCampaignDefinitions.Count; k++)
            {
                if (s_adCampaignDefinitions[k].network == definition.id)
                {
                    ids.Add(s_adCampaignDefinitions[k].id);
                }
            }

            GameObject obj = new GameObject(definition.className);
            UnityEngine.Object.DontDestroyOnLoad(obj);
            VeltaliaBaseAdNetwork network = (VeltaliaBaseAdNetwork)obj.AddComponent(type);
            network.Setup(definition, new AdNetworkSecretsDefinition(secret).arguments, ids);
        }

        DebugTool.Log("VeltaliaAdSystem " + version + ": " + networks.Count + " networks, " + s_adCampaignDefinitions.Count + " campaigns");
    }

    public static AdCampaignDefinition GetAdCampaignDefinitionByID(string id)
    {
        for (int i = 0; i < s_adCampaignDefinitions.Count; i++)
        {
            if (s_adCampaignDefinitions[i].id == id)
            {
                return s_adCampaignDefinitions[i];
            }
        }

        return null;
    }

    public static void LoadSave(Dictionary<string, SaveValue> data)
    {
        s_campaignsSave.Load(data);
    }

    public static CanPlayResult CanPlay(string id)
    {
        return s_campaignsSave.CanPlay(id);
    }

    /// <summary>
    /// The callback gets true once the ad was watched and its reward confirmed; an ad that the
    /// campaign's own limits forbid gets false at once (see AdCampaignsSave.Play). The last flag is
    /// not read: nothing in the code shows its use.
    /// </summary>
    public static void PlayAd(string id, Action<bool> callback, bool unused)
    {
        s_campaignsSave.Play(id, callback);
    }
}
