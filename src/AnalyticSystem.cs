/*
 * Sends analytics to Swrve, AppsFlyer and Facebook, and keeps the game's session and launch
 * counters in GameSave. Awake subscribes only to UserLoaded. HandleGameLoaded then initialises the
 * SDKs, subscribes to purchase, currency, Facebook and ad events, and runs ConnectEvents to count
 * the launch. The static ReportEvent overloads all funnel into one method that appends standard
 * balance and progress fields before dispatching. Swrve's resource callback feeds UpdateConfigs,
 * which loads game settings and fish definitions and completes the progress query opened in Start.
 */
using Cybevel3.Utility;
using Newtonsoft.Json;
using PlayFab;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook.Unity;

public class AnalyticSystem : MonoBehaviour
{
    /// <summary>
    /// Copied from GameSave.GameLaunch after ConnectEvents increments it.
    /// </summary>
    private int launches = 0;
    private bool m_firstGameLoad = false;
    private float m_firstLaunch = 0;
    /// <summary>
    /// Set once ConnectEvents has run; OnApplicationPause does nothing before that, so pauses
    /// during loading are not counted as sessions.
    /// </summary>
    private bool m_connect = false;
    private static AnalyticSystem s_instance = null;
    private float m_sessionStarted;
    /// <summary>
    /// Set at the end of InitializePlugin; UpdateUserProperties returns without sending anything
    /// until it is true.
    /// </summary>
    private bool m_bInitted = false;
    /// <summary>
    /// Start opens one query on this tracker, and UpdateConfigs finishes it after the first
    /// successful resource load.
    /// </summary>
    private MultiProgressTracker m_progressTracker = new MultiProgressTracker();
    /// <summary>
    /// True from Start until the first UpdateConfigs call that finds both resources, so the tracker
    /// query is finished only once.
    /// </summary>
    private bool m_bInitialGetResources = false;

    #region SYSTEM
    public static bool Exists()
    {
        return s_instance != null;
    }

    /// <summary>
    /// Persists across scene loads as the static instance; every other subscription waits until the
    /// user save has loaded.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        s_instance = this;
        EventManager.Load.UserLoaded += HandleGameLoaded;
    }

    /// <summary>
    /// Removes every handler that HandleGameLoaded may have added; removing a handler that was
    /// never added is a no-op for C# events.
    /// </summary>
    void OnDestroy()
    {
        EventManager.Load.UserLoaded -= HandleGameLoaded;
        EventManager.System.CurrencyPreSpent -= HandlePreSpent;
        EventManager.Facebook.FacebookAuthenticationResult -= HandleFacebookAuthenticationResult;
        EventManager.Facebook.FacebookUserShared -= HandleFacebookShared;
        EventManager.Facebook.FacebookUserNotShared -= HandleFacebookNotShared;
        VeltaliaAdEvents.AdDismissed -= HandleAdDismissed;
        EventManager.InAppPurchase.PurchaseSuccessful -= HandleStorePurchaseCompleted;
        EventManager.Cloud.CurrenciesResponse -= HandleCurrenciesResponse;
        s_instance = null;
        DisconnectEvents();
    }

    /// <summary>
    /// Reports a completed real-money purchase to AppsFlyer, Swrve (Google Play receipt with data
    /// and signature) and Facebook, using the price and currency from the store definition.
    /// </summary>
    void HandleStorePurchaseCompleted(string id, string data, string signature)
    {
        DebugTool.Log("GPIAB playfab send purchase events "+id);
        Debug.Log("HandleStorePurchaseCompleted - Start");
        StoreItemDefinition item = DataStorage.GetStoreItem(id);
        // A product id with no store definition ends here, so nothing is reported for it.
        if (item == null)
        {
            Debug.Log("HandleStorePurchaseCompleted - StoreItemDefiniation now found");
            return;
        }
        Debug.Log("HandleStorePurchaseCompleted - StoreItemDefiniation Found");
        Dictionary<string, string> paramDict = new Dictionary<string, string>();
        paramDict.Add(AFInAppEvents.CURRENCY, item.realCurrency);
        paramDict.Add(AFInAppEvents.REVENUE, item.realAmount.ToString());
        // Quantity is always reported as one per purchase callback.
        paramDict.Add(AFInAppEvents.QUANTITY, "1");
        paramDict.Add(AFInAppEvents.CONTENT_ID, id);
        
		AppsFlyer.trackRichEvent(AFInAppEvents.PURCHASE, paramDict);

        if (SwrveComponent.Instance != null && SwrveComponent.Instance.SDK.Initialised)
            SwrveComponent.Instance.SDK.IapGooglePlay(id, item.realAmount, item.realCurrency, data, signature);

        FB.LogPurchase(item.realAmount, item.realCurrency, new Dictionary<string, object> { { "sku", id } });

        // Marks the first purchase once, when exactly one IAP is recorded in the save and the
        // trigger has not fired before.
        if (GameSave.IAPs.Count == 1 && !GameSave.HasTriggeredOnce("FirstPurchase"))
        {
            GameSave.TriggerOnce("FirstPurchase");
        }
    }

    /// <summary>
    /// Turns a currency-code map into Swrve user properties: "CN" becomes coinsBalance and "GM"
    /// becomes gemsBalance, and any other key is ignored. An empty map still sends an empty update.
    /// </summary>
    void HandleCurrenciesResponse(Dictionary<string, int> values)
    {
        Dictionary<string, string> userData = new Dictionary<string, string>();
        foreach(KeyValuePair<string,int> kvp in values)
        {
            if(kvp.Key == "CN")
            {
                userData.Add("coinsBalance", kvp.Value.ToString());
            }
            else if(kvp.Key =="GM")
            {
                userData.Add("gemsBalance", kvp.Value.ToString());
            }
        }
        UpdateUserProperties(userData);
    }

    void HandleAdDismissed(string id, Dictionary<string, object> extras)
    {
    }

    /// <summary>
    /// Only successful logins are reported; logouts and cancellations raise no event here.
    /// </summary>
    void HandleFacebookAuthenticationResult(bool success, bool triggerLink)
    {
        if (success)
            ReportEvent("FT2.SOCIAL.FACEBOOK_LOGIN");
    }

    void HandleFacebookShared(string source)
    {
    }

    void HandleFacebookNotShared(string source)
    {
    }

    void HandlePreSpent(string currency, int amount, string reason)
    {
    }
    #endregion

    #region CONNECTION
    /// <summary>
    /// should happen on gameload then we can capture other events like IAP, opt out etc.
    /// </summary>
    void HandleGameLoaded()
    {
        // The SDKs are initialised before the event subscriptions, so any handler that fires
        // afterwards finds Swrve set up and m_bInitted true.
        InitializePlugin();
        EventManager.System.CurrencyPreSpent += HandlePreSpent;
        EventManager.Facebook.FacebookAuthenticationResult += HandleFacebookAuthenticationResult;
        EventManager.Facebook.FacebookUserShared += HandleFacebookShared;
        EventManager.Facebook.FacebookUserNotShared += HandleFacebookNotShared;
        VeltaliaAdEvents.AdDismissed += HandleAdDismissed;
        EventManager.InAppPurchase.PurchaseSuccessful += HandleStorePurchaseCompleted;
        EventManager.Cloud.CurrenciesResponse += HandleCurrenciesResponse;
        ConnectEvents();
    }

    void ConnectEvents()
    {
        // Runs once per user load. It counts a launch and a session, and it starts the session
        // clock.
        m_connect = true;
        //Track First launch time.
        if (GameSave.Sessions == 0)
        {
            // Sessions is still zero only on the very first launch, so LaunchDate is set before it
            // is used in the day difference below.
            FirstLaunch();
        }

        // GameLaunch and GameLaunchesLifetime are separate counters and both go up by one per
        // load.
        GameSave.GameLaunch++;
        GameSave.GameLaunchesLifetime++;
        launches = GameSave.GameLaunch;
        GameSave.Sessions++;

        // Track days played
        TimeSpan diff = (GameSystem.GetCurrentServerDateTime() - GameSave.LaunchDate);
        // Session start is measured with the realtime clock; OnApplicationPause resets it on
        // resume.
        m_sessionStarted = Utils.realtimeSinceStartup;
        int days = Mathf.FloorToInt((float)diff.TotalDays);
    }

    void DisconnectEvents()
    {
    }

    void OnApplicationPause(bool paused)
    {
        if (!m_connect)
        {
            return;
        }
        // A pause sends a snapshot of lifetime and current counters as Swrve user properties; a
        // resume counts a new session instead.
        if (paused) // It is like leaving the game or app is out of focus.
        {
            Dictionary<string, string> userData = new Dictionary<string, string>()
            {
                { "daysActive", GameSave.DaysActive.ToString() },
                { "daysActiveLifetime", GameSave.DaysActiveLifetime.ToString() },
                { "totalFish", GameSave.Fish.Count.ToString() },
                { "totalSessions", GameSave.GameLaunch.ToString() },
                { "totalSessionsLifetime", GameSave.GameLaunchesLifetime.ToString() },
                { "fbLoggedIn", FB.IsLoggedIn.ToString() },
                { "playfabId", GameSave.UUID },
                { "pauseCount", GameSave.PauseCount.ToString() },
                { "deviceID", SystemInfo.deviceUniqueIdentifier },
                { "resetsCountLifetime", GameSave.ResetsCountLifetime.ToString() }
			};
			UpdateUserProperties(userData);
		}
		else// It is like launched or back in focus. 
        {
            // Each return to focus counts as another session and rechecks the day-played tracking.
            GameSave.Sessions++;
            GameSave.CheckLastDayPlayed();
            m_sessionStarted = Utils.realtimeSinceStartup;
        }
    }

    void HandleSceneFullyChanged(GameScenes new_scene, GameScenes old_scene)
    {
        // Clears the first-load flag set by FirstLaunch once the game scene is reached.
        if (m_firstGameLoad && new_scene == GameScenes.GAME)
        {
            m_firstGameLoad = false;
        }

    }

    void FirstLaunch()
    {
        string timeStamp = System.DateTime.UtcNow.ToShortDateString() + " " + System.DateTime.UtcNow.ToShortTimeString();
        // The launch date comes from server time, so the day difference in ConnectEvents uses the
        // same clock.
        GameSave.LaunchDate = GameSystem.GetCurrentServerDateTime();
        m_firstLaunch = Utils.realtimeSinceStartup;
        m_firstGameLoad = true;
    }

    /// <summary>
    /// Forwards only when the Swrve SDK is initialised; calls before that are dropped.
    /// </summary>
    public static void VirtualCurrencyGiven(string currency, int amount)
    {
		if (SwrveComponent.Instance && SwrveComponent.Instance.SDK.Initialised)
			SwrveComponent.Instance.SDK.CurrencyGiven(currency, amount);
    }

    public static void VirtualCurrencyPurchase(string item, string currency, int cost, int quantity = 1)
    {
		if (SwrveComponent.Instance && SwrveComponent.Instance.SDK.Initialised)
			SwrveComponent.Instance.SDK.Purchase(item, currency, cost, quantity);
    }

    public static void UpdateUserProperties(Dictionary<string, string> props)
    {
        // Reads the static instance, so it relies on the AnalyticSystem component existing.
        if (!s_instance.m_bInitted)
        {
            return;
        }

        DebugTool.Log("<color=#FF8F00FF>Sending UserData: </color>: " + props);
       
		if (SwrveComponent.Instance && SwrveComponent.Instance.SDK.Initialised)
            SwrveComponent.Instance.SDK.UserUpdate(props);
    }

    #endregion

    #region EVENT

    public static void ReportEvent(string event_name)
    {
        ReportEvent(event_name, new Dictionary<string, object>());
    }

    /// <summary>
    /// Appends five standard fields to the caller's dictionary, so that dictionary is changed. If
    /// it already holds one of these keys, Dictionary.Add throws. Every value is then converted to
    /// a string for Swrve, AppsFlyer and the triggered event, while Facebook receives the original
    /// objects.
    /// </summary>
    public static void ReportEvent(string event_name, Dictionary<string, object> param)
    {
        param.Add("coin_balance", GameSave.GetCurrency("CN"));
        param.Add("gem_balance", GameSave.GetCurrency("GM"));
        param.Add("sessions", GameSave.GameLaunch);
        param.Add("daysActive", GameSave.DaysActive);
        param.Add("researchLevels", "adLvl" + GameSave.GetAdvertisingLevel() + ",envLvl" + GameSave.GetEnvironmentLevel() + ",foodLvl" + GameSave.GetFoodLevel());

        float? value = null;
        Dictionary<string, string> actionDict = new Dictionary<string, string>();
        // The keys are copied into a list so they can be indexed in key order during the three
        // passes below.
        var keys = new List<string>(param.Keys);
        // Only Give Score values to FB
        for (int i = 0; i < keys.Count; i++)
        {
            // Picks the first value in key order that unboxes as a float; a float? wrapped in
            // object boxes as a plain float, so the float overload's value is found here.
            value = param[keys[i]] as float?;
            if (value != null)
                break;
        }
        for (int i = 0; i < keys.Count; i++)
        {
            // Strings pass through unchanged; every other value uses its ToString.
            actionDict.Add(keys[i], !(param[keys[i]] is string) ? param[keys[i]].ToString() : (param[keys[i]] as string));
        }
        // With no float present, falls back to the first value that unboxes as an int, converted
        // to float, for the Facebook value.
        if (value == null)
            for (int i = 0; i < keys.Count; i++)
            {
                int? score = param[keys[i]] as int?;
                value = score != null ? (float)score : (float?)null;
                if (value != null)
                    break;
            }
        if (SwrveComponent.Instance != null && SwrveComponent.Instance.SDK.Initialised)
        {
            SwrveComponent.Instance.SDK.NamedEvent(event_name,actionDict);
        }
        if (event_name == "FT2.TUTORIAL.TUTORIAL_COMPLETE" || event_name == "FT2.ADS.AD_COMPLETE") 
        {
            // Only these two events also go to Facebook and AppsFlyer. Facebook gets the last
            // dotted segment, so "FT2.ADS.AD_COMPLETE" is logged as "AD_COMPLETE", while AppsFlyer
            // gets the full name.
            string[] eventSplits = event_name.Split('.');
            string event2Send = eventSplits[eventSplits.Length - 1];
			FB.LogAppEvent(event2Send,value,param);
            AppsFlyer.trackRichEvent(event_name, actionDict);
        }
        // Raised for every event, whether or not any SDK is initialised.
        EventManager.System.OnEventTriggered(event_name, actionDict);
    }

    public static void ReportEvent(string event_name, string param_name, string value)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add(param_name, value);
        ReportEvent(event_name, param);
    }

    public static void ReportEvent(string event_name, string param_name, int value)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        // Boxed through int? so that the int pass in the main overload can find it.
        object value_wrapper = (int?)value;
        param.Add(param_name, value_wrapper);
        ReportEvent(event_name, param);
    }
    public static void ReportEvent(string event_name, string param_name, float value)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        object value_wrapper = (float?)value;
        param.Add(param_name, value_wrapper);
        ReportEvent(event_name, param);
    }
    #endregion


    void Start()
    {
        // Opens the single "Fetching Resources" query that UpdateConfigs completes.
        m_bInitialGetResources = true;
        m_progressTracker.Start();
        m_progressTracker.SetupNewQueries(1);
        m_progressTracker.CurrentJob = "Fetching Resources";
       
    }
    private void InitializePlugin()
    {
        Debug.Log("AnalyticSystem init: " + GameSave.UUID);

        // Log Level
        SwrveLog.Level = SwrveLog.LogLevel.Warning;

        // Initialise Configuration
        var config = new SwrveUnity.SwrveConfig();

        // Swrve identifies the user by the save's UUID; AppsFlyer uses the same id as its customer
        // user id below.
        config.UserId = GameSave.UUID;
        config.AppVersion = DataStorage.VersionString;
        config.Orientation = SwrveUnity.Messaging.SwrveOrientation.Landscape;

        // This is how you would setup push notifications
        config.PushNotificationEnabled = true;
        config.GCMSenderId = "YOUR_GCM_SENDER_ID"; // Project number from account credentials
        config.AndroidPushNotificationTitle = "Fish Tycoon 2";
        // This is how you filter notifications that are meant for foreground-only campaigns
        config.PushNotificationEvents = new HashSet<string>() { "FT2.TUTORIAL.TUTORIAL_COMPLETE" };

        config.AppStore = "google";

        // Init must run before the SDK listeners and callback below are assigned.
        SwrveComponent.Instance.Init(0, "YOUR_SWRVE_API_KEY", config);

        // One SwrveIAM instance handles both in-app messages and their custom buttons.
        var iapListener = new SwrveIAM();
        SwrveComponent.Instance.SDK.GlobalMessageListener = iapListener;
        SwrveComponent.Instance.SDK.GlobalCustomButtonListener = iapListener;

        var pushListener = new SwrvePush();
        SwrveComponent.Instance.SDK.PushNotificationListener = pushListener;
        
        // Setup Delegate for Campaigns Call
        SwrveComponent.Instance.SDK.ResourcesUpdatedCallback = () =>
        {
            // Runs each time Swrve reports updated resources, so configs can reload more than once
            // per run.
            UpdateConfigs();
        };

        // APPSFLYER
        string appsFlyerKey = "YOUR_APPSFLYER_DEV_KEY";
        string googleId = "com.alterel.fishtycoon2";
        
        AppsFlyer.setGCMProjectNumber("YOUR_GCM_SENDER_ID");
        AppsFlyer.setAppsFlyerKey(appsFlyerKey);
        if(!DataStorage.IsRelease)
        {
            AppsFlyer.setIsDebug(true);
        }
        AppsFlyer.setAppID(googleId);
        AppsFlyer.setCustomerUserID(GameSave.UUID);
        // The callback object's name matches the name passed to AppsFlyer.init. It is parented
        // under this persistent object, so it survives scene loads.
        var go = new GameObject("AppsFlyerTrackerCallbacks", typeof(AppsFlyerTrackerCallbacks));
        go.transform.SetParent(transform);
        AppsFlyer.init(appsFlyerKey, "AppsFlyerTrackerCallbacks");
        // Set only after Swrve and AppsFlyer are both set up; it opens UpdateUserProperties.
        m_bInitted = true;
        Debug.Log("***** AnalyticSystem Initialize COMPLETE");
    }
    
    private void UpdateConfigs()
    {
        Debug.Log("Updating configs");
        //// Fetch Resources
        SwrveUnity.ResourceManager.SwrveResourceManager resourceManager = SwrveComponent.Instance.SDK.ResourceManager;
        // Settings load first. If configVars is missing, fish definitions are not loaded either,
        // and the progress query stays open until a later update finds both.
        SwrveUnity.ResourceManager.SwrveResource configVars = resourceManager.GetResource("configVars");
        if (configVars == null)
        {
            Debug.LogWarning("Couldn't find swrve resource 'configVars'");
            return;
        }
        else
        {
            GameSettings.LoadFromSwrveResource(configVars);
        }

        SwrveUnity.ResourceManager.SwrveResource configFishDefs = resourceManager.GetResource("configFishDefs");
        if (configFishDefs == null)
        {
            Debug.LogWarning("Couldn't find swrve resource 'configFishDefs'");
            return;
        }
        else
        {
            DataStorage.LoadFishDefsFromSwrveResource(configFishDefs);
        }

        // Only the first complete load finishes the tracker query; later updates just reload the
        // data.
        if (m_bInitialGetResources)
        {
            m_bInitialGetResources = false;
            m_progressTracker.FinishQuery(1);
		}
        Debug.Log("Updating configs COMPLETE");
    }

	/// <summary>
	/// Returns whatever Swrve's resource manager returns for the name, which may be null, as
	/// UpdateConfigs checks.
	/// </summary>
	public static SwrveUnity.ResourceManager.SwrveResource GetSwrveResource(string resourceName)
	{
		return SwrveComponent.Instance.SDK.ResourceManager.GetResource(resourceName);
	}
}
