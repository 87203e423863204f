// Stand-in for the engine's Application: data folders, OpenURL (recorded, never opened), Quit
// (a request the host reads).
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get { return EngineLoop.DataPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(EngineLoop.AssetsPath, "StreamingAssets"); } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            EngineLoop.OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
            Debug.Log("Application.Quit");
        }
    }
}
