// Stand-in for the MiniJSON copy bundled with the Swrve SDK (SwrveUnityMiniJSON): built on Newtonsoft.
using Newtonsoft.Json;

namespace SwrveUnityMiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
