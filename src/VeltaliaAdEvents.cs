using System;
using System.Collections.Generic;

/// <summary>
/// The ad system's events, in EventManager's form: a public Action per event and an On* raiser.
/// A play request goes to the networks; their answers come back tagged with the campaign id, with
/// the ad's extra data (it always holds "network" and "type").
/// </summary>
public static class VeltaliaAdEvents
{
    /// <summary>
    /// Asks for campaign id to be played; the network the campaign names answers it.
    /// </summary>
    public static Action<string, Dictionary<string, object>> PlayAdRequest;
    public static void OnPlayAdRequest(string id, Dictionary<string, object> extra)
    {
        if (PlayAdRequest != null) PlayAdRequest(id, extra);
    }

    /// <summary>
    /// The ad was watched through; rewards holds what the network granted by currency name (empty
    /// when it names none).
    /// </summary>
    public static Action<string, bool, Dictionary<string, float>, Dictionary<string, object>> AdPlayedResponse;
    public static void OnAdPlayedResponse(string id, bool success, Dictionary<string, float> rewards, Dictionary<string, object> extra)
    {
        if (AdPlayedResponse != null) AdPlayedResponse(id, success, rewards, extra);
    }

    public static Action<string, string, Dictionary<string, object>> AdFailedResponse;
    public static void OnAdFailedResponse(string id, string error, Dictionary<string, object> extra)
    {
        if (AdFailedResponse != null) AdFailedResponse(id, error, extra);
    }

    /// <summary>
    /// The ad was closed, whether or not it was watched through.
    /// </summary>
    public static Action<string, Dictionary<string, object>> AdDismissed;
    public static void OnAdDismissed(string id, Dictionary<string, object> extra)
    {
        if (AdDismissed != null) AdDismissed(id, extra);
    }
}
