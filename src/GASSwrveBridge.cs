/*
 * Subscribes to the three ad system events for as long as the object lives. Each event is
 * flattened into a string dictionary: the extra data first, then campaign_id and the event's own
 * fields. That dictionary is then sent to Swrve. The instance survives scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Passes the ad system's answers on to Swrve as named events ("GAS.AD_PLAYED", "GAS.AD_FAILED",
/// "GAS.AD_DISMISSED"), with the campaign id and the ad's extra data as text. Nothing is sent until
/// the Swrve SDK is initialised.
/// </summary>
public class GASSwrveBridge : MonoBehaviour
{
    private static GASSwrveBridge s_instance;

    public static bool Exists()
    {
        // Tells callers whether a bridge already exists.
        return s_instance != null;
    }

    void Awake()
    {
        s_instance = this;
        DontDestroyOnLoad(gameObject);

        VeltaliaAdEvents.AdPlayedResponse += HandleAdPlayed;
        VeltaliaAdEvents.AdFailedResponse += HandleAdFailed;
        VeltaliaAdEvents.AdDismissed += HandleAdDismissed;
    }

    void OnDestroy()
    {
        VeltaliaAdEvents.AdPlayedResponse -= HandleAdPlayed;
        VeltaliaAdEvents.AdFailedResponse -= HandleAdFailed;
        VeltaliaAdEvents.AdDismissed -= HandleAdDismissed;

        if (s_instance == this)
        {
            // Only cleared when it still points here, so a newer bridge stays registered.
            s_instance = null;
        }
    }

    void HandleAdPlayed(string id, bool success, Dictionary<string, float> rewards, Dictionary<string, object> extra)
    {
        Dictionary<string, string> payload = Payload(id, extra);
        // Written after the extra data, so it wins over any extra key with the same name. The
        // value is "True" or "False".
        payload["success"] = success.ToString();
        foreach (KeyValuePair<string, float> reward in rewards)
        {
            // Each reward gets its own key. A reward "coins" of 50 becomes "reward_coins" = "50".
            payload["reward_" + reward.Key] = reward.Value.ToString();
        }
        Send("GAS.AD_PLAYED", payload);
    }

    void HandleAdFailed(string id, string error, Dictionary<string, object> extra)
    {
        Dictionary<string, string> payload = Payload(id, extra);
        payload["error"] = error;
        Send("GAS.AD_FAILED", payload);
    }

    void HandleAdDismissed(string id, Dictionary<string, object> extra)
    {
        Send("GAS.AD_DISMISSED", Payload(id, extra));
    }

    static Dictionary<string, string> Payload(string id, Dictionary<string, object> extra)
    {
        Dictionary<string, string> payload = new Dictionary<string, string>();
        foreach (KeyValuePair<string, object> pair in extra)
        {
            // A null value becomes an empty string rather than a missing key.
            payload[pair.Key] = Convert.ToString(pair.Value);
        }
        // Written last, so an extra key named campaign_id is replaced by the campaign's id.
        payload["campaign_id"] = id;
        return payload;
    }

    static void Send(string name, Dictionary<string, string> payload)
    {
        // Before Swrve is ready, the event is dropped, not queued.
        if (SwrveComponent.Instance != null && SwrveComponent.Instance.SDK.Initialised)
        {
            SwrveComponent.Instance.SDK.NamedEvent(name, payload);
        }
    }
}
