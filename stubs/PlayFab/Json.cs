// Stand-in for the PlayFab SDK's JSON helpers (PlayFab.Json): JsonObject is a string-keyed
// dictionary whose ToString() is its JSON text; JsonWrapper hands on to Newtonsoft.Json.
// Also declares PlayFab.CloudScriptModels, which the game only names in a using directive.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlayFab.Json
{
    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public static class JsonWrapper
    {
        public static string SerializeObject(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>Missing or unreadable text gives default(T), as the game's callers expect.</summary>
        public static T DeserializeObject<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            try { return JsonConvert.DeserializeObject<T>(json); }
            catch (JsonException) { return default(T); }
        }

        /// <summary>JSON objects come back as JsonObject, arrays as List&lt;object&gt;, the rest as plain values.</summary>
        public static object DeserializeObject(string json)
        {
            return FromToken(JToken.Parse(json));
        }

        static object FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    JsonObject obj = new JsonObject();
                    foreach (KeyValuePair<string, JToken> pair in (JObject)token) obj[pair.Key] = FromToken(pair.Value);
                    return obj;
                case JTokenType.Array:
                    return token.Select(FromToken).ToList();
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}

namespace PlayFab.CloudScriptModels
{
    // The game names this namespace in a using directive only; a namespace needs a type to exist in an assembly.
    internal static class NamespaceMarker { }
}
