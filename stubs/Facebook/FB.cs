// Stand-in for the Facebook SDK's FB facade (Facebook.Unity): one local player, answers on a later frame.
// As the SDK does on a phone, the session is kept on the device (in the data folder) until LogOut.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public static class FB
    {
        /// <summary>What the game asked of Facebook, one line per call (tests read it).</summary>
        public static List<string> Recorded = new List<string>();

        public const string LocalUserId = "100000000000001";
        public const string LocalFirstName = "Local";

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        static int s_posts;

        static string SessionFile { get { return Path.Combine(Application.persistentDataPath, "facebook-session.json"); } }

        static void Record(string line)
        {
            Recorded.Add(line);
            Debug.Log("[Facebook] " + line);
        }

        /// <summary>Forgets the init state and the record; the session is the one kept in the data folder, if any.</summary>
        public static void Reset()
        {
            Recorded.Clear();
            IsInitialized = false;
            AccessToken.CurrentAccessToken = File.Exists(SessionFile)
                ? new AccessToken("local-access-token-" + LocalUserId, LocalUserId, JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(SessionFile)))
                : null;
            s_posts = 0;
        }

        public static void Init(InitDelegate onInitComplete)
        {
            Record("Init");
            EngineLoop.Defer(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn("LogInWithReadPermissions", permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn("LogInWithPublishPermissions", permissions, callback);
        }

        /// <summary>
        /// Unlike the SDK, this stub never shows a dialog and never fails. One frame later it
        /// grants the local user the requested permissions, merged with any held ones, and saves
        /// them.
        /// </summary>
        static void LogIn(string how, IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            List<string> perms = new List<string>(permissions ?? new string[0]);
            Record(how + " " + string.Join(",", perms));
            EngineLoop.Defer(() =>
            {
                if (AccessToken.CurrentAccessToken != null)
                    foreach (string p in AccessToken.CurrentAccessToken.Permissions)
                        if (!perms.Contains(p)) perms.Add(p);
                AccessToken token = new AccessToken("local-access-token-" + LocalUserId, LocalUserId, perms);
                AccessToken.CurrentAccessToken = token;
                File.WriteAllText(SessionFile, JsonConvert.SerializeObject(perms));
                var dict = new Dictionary<string, object>
                {
                    { "access_token", token.TokenString },
                    { "user_id", token.UserId },
                    { "permissions", string.Join(",", perms) },
                };
                if (callback != null) callback(new FacebookResult(dict) { AccessToken = token });
            });
        }

        public static void LogOut()
        {
            Record("LogOut");
            AccessToken.CurrentAccessToken = null;
            File.Delete(SessionFile);
        }

        /// <summary>Answers "me?fields=a,b" from the local player.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Record("API " + method + " " + query);
            EngineLoop.Defer(() =>
            {
                FacebookResult result;
                // Only the "me" path is answered, from a fixed local profile. The SDK sends any
                // Graph path to the server.
                string path = query.Split('?')[0].Trim('/');
                if (!IsLoggedIn)
                    result = new FacebookResult("Not logged in");
                else if (path != "me")
                    result = new FacebookResult("Unsupported Graph path: " + path);
                else
                    result = new FacebookResult(Me(query));
                if (callback != null) callback(result);
            });
        }

        static Dictionary<string, object> Me(string query)
        {
            var player = new Dictionary<string, object>
            {
                { "first_name", LocalFirstName },
                { "name", LocalFirstName + " Player" },
                { "currency", new Dictionary<string, object>
                    {
                        { "currency_offset", 100 },
                        { "usd_exchange", 1.0 },
                        { "usd_exchange_inverse", 1.0 },
                        { "user_currency", "USD" },
                    }
                },
            };
            var answer = new Dictionary<string, object>();
            int q = query.IndexOf('?');
            if (q >= 0)
                foreach (string pair in query.Substring(q + 1).Split('&'))
                    if (pair.StartsWith("fields="))
                        foreach (string field in pair.Substring(7).Split(','))
                            if (player.ContainsKey(field)) answer[field] = player[field];
            answer["id"] = LocalUserId;
            return answer;
        }

        /// <summary>
        /// No share dialog is shown: any callback gets a new postId, where the SDK's result depends
        /// on the user.
        /// </summary>
        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Record("ShareLink " + contentURL + " | " + contentTitle + " | " + contentDescription + " | " + photoURL);
            string postId = LocalUserId + "_" + (++s_posts);
            EngineLoop.Defer(() =>
            {
                if (callback != null) callback(new FacebookResult(new Dictionary<string, object> { { "postId", postId } }));
            });
        }

        /// <summary>
        /// Only recorded and logged here; the SDK sends these events to Facebook.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Record("LogAppEvent " + logEvent + " " + valueToSum + " " + JsonConvert.SerializeObject(parameters));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Record("LogPurchase " + logPurchase + " " + currency + " " + JsonConvert.SerializeObject(parameters));
        }
    }
}
