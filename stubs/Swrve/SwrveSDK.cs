// Stand-in for the Swrve SDK (SwrveUnity): events go to a record and the log; resources come from
// Assets/Server/Swrve/<name>.json, and the resources-updated callback fires on a later frame after Init.
// No in-app message or push arrives unless a test calls the listeners itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SwrveUnity.Messaging;
using SwrveUnity.ResourceManager;
using UnityEngine;

namespace SwrveUnity
{
    public class SwrveConfig
    {
        public string UserId;
        public string AppVersion;
        public SwrveOrientation Orientation;
        public bool PushNotificationEnabled;
        public string GCMSenderId;
        public string AndroidPushNotificationTitle;
        public HashSet<string> PushNotificationEvents;
        public string AppStore;
    }

    public interface ISwrvePushNotificationListener
    {
        void OnNotificationReceived(Dictionary<string, object> notificationJson);
        void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson);
    }

    public class SwrveSDK
    {
        /// <summary>What the game sent to Swrve, one line per call (tests read it).</summary>
        public static List<string> Recorded = new List<string>();

        public int AppId { get; private set; }
        public string ApiKey { get; private set; }
        public string UserId { get; private set; }
        public bool Initialised { get; private set; }
        public SwrveConfig Config { get; private set; }
        public SwrveResourceManager ResourceManager { get; private set; }

        public ISwrveMessageListener GlobalMessageListener { get; set; }
        public ISwrveCustomButtonListener GlobalCustomButtonListener { get; set; }
        public ISwrvePushNotificationListener PushNotificationListener { get; set; }
        public Action ResourcesUpdatedCallback { get; set; }

        public SwrveSDK()
        {
            ResourceManager = new SwrveResourceManager();
        }

        static void Record(string line)
        {
            Recorded.Add(line);
            Debug.Log("[Swrve] " + line);
        }

        public void Init(int appId, string apiKey, SwrveConfig config)
        {
            AppId = appId;
            ApiKey = apiKey;
            Config = config ?? new SwrveConfig();
            UserId = Config.UserId;
            ResourceManager.SetResources(LoadResources());
            Initialised = true;
            Record("Init user=" + UserId + " resources=" + string.Join(",", ResourceManager.UserResources.Keys));
            // The callback runs only once, a frame after Init, while the Swrve SDK calls it again
            // each time resources are refreshed from its servers.
            EngineLoop.Defer(() =>
            {
                if (ResourcesUpdatedCallback != null) ResourcesUpdatedCallback();
            });
        }

        static Dictionary<string, SwrveResource> LoadResources()
        {
            var resources = new Dictionary<string, SwrveResource>();
            string folder = Path.Combine(EngineLoop.AssetsPath, "Server", "Swrve");
            if (!Directory.Exists(folder)) return resources;
            foreach (string file in Directory.GetFiles(folder, "*.json"))
            {
                var attributes = new Dictionary<string, string>();
                foreach (JProperty p in JObject.Parse(File.ReadAllText(file)).Properties())
                {
                    JValue v = p.Value as JValue;
                    if (v == null)
                        attributes[p.Name] = p.Value.ToString(Formatting.None);
                    else if (v.Type == JTokenType.Null)
                        attributes[p.Name] = null;
                    else
                        attributes[p.Name] = Convert.ToString(v.Value, CultureInfo.InvariantCulture);
                }
                resources[Path.GetFileNameWithoutExtension(file)] = new SwrveResource(attributes);
            }
            return resources;
        }

        public void NamedEvent(string name, Dictionary<string, string> payload = null)
        {
            Record("NamedEvent " + name + " " + JsonConvert.SerializeObject(payload));
        }

        public void UserUpdate(Dictionary<string, string> attributes)
        {
            Record("UserUpdate " + JsonConvert.SerializeObject(attributes));
        }

        public void CurrencyGiven(string givenCurrency, double amount)
        {
            Record("CurrencyGiven " + givenCurrency + " " + amount);
        }

        public void Purchase(string item, string currency, int cost, int quantity)
        {
            Record("Purchase " + item + " " + currency + " " + cost + " x" + quantity);
        }

        /// <summary>
        /// purchaseData and dataSignature are ignored here, while the Swrve SDK sends them with the
        /// event so that the receipt can be validated.
        /// </summary>
        public void IapGooglePlay(string productId, double productPrice, string currency, string purchaseData, string dataSignature)
        {
            Record("IapGooglePlay " + productId + " " + productPrice + " " + currency);
        }
    }
}

namespace SwrveUnity.Messaging
{
    public enum SwrveOrientation { Portrait, Landscape, Both }

    /// <summary>An in-app message format; the stand-in shows none.</summary>
    public class SwrveMessageFormat
    {
        public string Name;
    }

    public interface ISwrveMessageListener
    {
        void OnShow(SwrveMessageFormat format);
        void OnShowing(SwrveMessageFormat format);
        void OnDismiss(SwrveMessageFormat format);
    }

    public interface ISwrveCustomButtonListener
    {
        void OnAction(string customAction);
    }
}
