// Stand-in for the engine's device information (Screen, SystemInfo, Handheld): a fixed portrait
// phone screen of 1080 x 1920, a device id kept per data folder, and no movie player.
using System;
using System.IO;

namespace UnityEngine
{
    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }

    public static class Screen
    {
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
    }

    public static class SystemInfo
    {
        static string s_idFile;
        static string s_id;

        // A GUID made once per data folder and kept in device_id.txt there.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device_id.txt");
                if (file != s_idFile)
                {
                    string id = File.Exists(file) ? File.ReadAllText(file).Trim() : "";
                    if (id.Length == 0)
                    {
                        id = Guid.NewGuid().ToString("N");
                        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
                        File.WriteAllText(file, id);
                    }
                    s_idFile = file;
                    s_id = id;
                }
                return s_id;
            }
        }

        public static string deviceModel { get { return "StandIn Device"; } }
        public static string operatingSystem { get { return "Android OS 9"; } }
    }

    public static class Handheld
    {
        // No movie player: logs and returns at once.
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie: " + path + " (not played)");
            return true;
        }
    }
}
