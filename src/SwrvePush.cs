/*
 * Handles Swrve push notifications. When the app is opened from a notification with an "_sd"
 * entry, that value is sent as a "Deeplinking" cloud request, with a loading popup shown until the
 * matching response arrives. Unlike SwrveIAM, it does not lock or unlock input.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using SwrveUnity;

public class SwrvePush: SwrveUnity.ISwrvePushNotificationListener
{
    public void OnNotificationReceived(Dictionary<string, System.Object> notificationJson)
    {
        //left for completeness
    }

    public void OnOpenedFromPushNotification(Dictionary<string, System.Object> notificationJson)
    {
        //need to check for _sd and grab it if its there
        if (notificationJson.ContainsKey("_sd")) {
            // `as string` gives null for a non-string value, which OnAction then ignores.
            string deeplink = notificationJson["_sd"] as string;
            OnAction(deeplink);
        }
    }

    public void OnAction(string customAction)
    {
        if (string.IsNullOrEmpty(customAction))
        {
            return;
        }
        // The handler removes itself on the first "Deeplinking" response, whoever sent the
        // request.
        EventManager.Cloud.CloudScriptResponse += HandleCloudScriptResponse;
        EventManager.Cloud.OnCloudCurrencyTransactionRequest("Deeplinking", customAction);
        AdPop.Show("Fetching data");
    }

    private void HandleCloudScriptResponse(string function, object arguments)
    {
        if (function == "Deeplinking") {
            EventManager.Cloud.CloudScriptResponse -= HandleCloudScriptResponse;
            AdPop.Hide();
        }
    }

    ~SwrvePush()
    {
        EventManager.Cloud.CloudScriptResponse -= HandleCloudScriptResponse;
    }
}
