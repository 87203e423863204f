// Stand-in for the engine's Social API (UnityEngine.Social and UnityEngine.SocialPlatforms): one
// local player, "LocalPlayer", whose sign-in succeeds on a later frame; achievement progress is
// logged and answered with success.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool underage { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public string userName { get { return "LocalPlayer"; } }
            public string id { get { return "LocalPlayer"; } }
            public bool underage { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                EngineLoop.Defer(() =>
                {
                    if (callback != null) callback(true);
                });
            }
        }

        static readonly LocalUser s_localUser = new LocalUser();

        public static ILocalUser localUser { get { return s_localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Social.ReportProgress " + achievementID + " " + progress);
            if (callback != null) callback(true);
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("Social.ShowAchievementsUI (no device UI)");
        }
    }
}
