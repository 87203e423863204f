// Stand-in for Google Play Games Services: activation only; sign-in goes through UnityEngine.Social.
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static List<string> Recorded = new List<string>();
        public static PlayGamesPlatform Instance { get; private set; }

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null) Instance = new PlayGamesPlatform();
            Recorded.Add("Activate");
            Debug.Log("[PlayGames] Activate");
            return Instance;
        }
    }
}

// The game names these namespaces in `using` lines only; a marker type makes them exist.
namespace GooglePlayGames.BasicApi { internal static class NamespaceMarker { } }
namespace GooglePlayGames.OurUtils { internal static class NamespaceMarker { } }
