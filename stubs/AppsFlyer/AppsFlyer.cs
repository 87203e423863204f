// Stand-in for the AppsFlyer attribution SDK (global namespace): calls are recorded and logged.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    /// <summary>What the game told AppsFlyer, one line per call (tests read it).</summary>
    public static List<string> Recorded = new List<string>();

    static void Record(string line)
    {
        Recorded.Add(line);
        Debug.Log("[AppsFlyer] " + line);
    }

    public static void setGCMProjectNumber(string projectNumber) { Record("setGCMProjectNumber " + projectNumber); }
    public static void setAppsFlyerKey(string key) { Record("setAppsFlyerKey " + key); }
    public static void setIsDebug(bool debug) { Record("setIsDebug " + debug); }
    public static void setAppID(string appId) { Record("setAppID " + appId); }
    public static void setCustomerUserID(string id) { Record("setCustomerUserID " + id); }
    public static void init(string devKey, string callbackObjectName) { Record("init " + callbackObjectName); }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        List<string> pairs = new List<string>();
        if (eventValues != null)
            foreach (KeyValuePair<string, string> kv in eventValues) pairs.Add(kv.Key + "=" + kv.Value);
        Record("trackRichEvent " + eventName + " " + string.Join(",", pairs));
    }
}

/// <summary>Names of the standard in-app event and parameter keys the game sends.</summary>
public static class AFInAppEvents
{
    public const string PURCHASE = "af_purchase";
    public const string CURRENCY = "af_currency";
    public const string REVENUE = "af_revenue";
    public const string QUANTITY = "af_quantity";
    public const string CONTENT_ID = "af_content_id";
}

/// <summary>The object AppsFlyer sends its callbacks to; nothing calls back here.</summary>
public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
}
