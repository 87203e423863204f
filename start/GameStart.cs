// The host's handle for the program and the tests: registers the scene builders and the prefabs,
// and boots the game the way the program does (fresh world, data folder, scene "Loading").
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    public static class GameStart
    {
        /// <summary>The GameScreen scene last announced by EventManager.System.SceneChanged.</summary>
        public static GameScenes CurrentScene { get; private set; } = GameScenes.NONE;

        /// <summary>The button of the consent alert that accepts (gdprButton2, the second one).</summary>
        public const int AcceptButton = 2;

        /// <summary>Registers every scene builder and every prefab the code loads by path.</summary>
        public static void Register()
        {
            EngineLoop.RegisterScene("Loading", LoadingScene.Build);
            EngineLoop.RegisterScene("Transition", TransitionScene.Build);
            EngineLoop.RegisterScene("Aquarium", AquariumScene.Build);
            EngineLoop.RegisterScene("FishStore", FishStoreScene.Build);
            EngineLoop.RegisterScene("Reset", ResetScene.Build);
            Prefabs.Register();
        }

        /// <summary>
        /// A fresh world on dataDir (the stand-ins' state forgotten, the files kept), everything
        /// registered, and scene "Loading" loaded on the next frame.
        /// </summary>
        public static void Boot(string dataDir)
        {
            EngineLoop.Reset(dataDir);
            Prime31.EtceteraAndroid.Reset();
            Prime31.GoogleIAB.Reset();
            Facebook.Unity.FB.Reset();
            IronSource.Reset();
            PlayFab.PlayFabServerStandIn.Reset();
            CurrentScene = GameScenes.NONE;
            EventManager.System.SceneChanged -= HandleSceneChanged;
            EventManager.System.SceneChanged += HandleSceneChanged;
            Register();
            SceneManager.LoadScene("Loading");
        }

        static void HandleSceneChanged(GameScenes newScene, GameScenes oldScene) { CurrentScene = newScene; }

        /// <summary>Runs frames until the consent alert is open, then accepts it. False if it never opened.</summary>
        public static bool AcceptConsent(int maxFrames = 300)
        {
            if (!EngineLoop.RunUntil(() => Prime31.EtceteraAndroid.OpenAlert != null, maxFrames)) return false;
            return Prime31.EtceteraAndroid.AnswerAlert(AcceptButton);
        }

        /// <summary>Runs frames until the scene is announced (SceneChanged); false after maxFrames.</summary>
        public static bool RunUntilScene(GameScenes scene, int maxFrames = 3000)
        {
            return EngineLoop.RunUntil(() => CurrentScene == scene, maxFrames);
        }

        /// <summary>Boot, consent if asked, and run until the menu is up.</summary>
        public static bool BootToMenu(string dataDir, int maxFrames = 3000)
        {
            Boot(dataDir);
            EngineLoop.RunUntil(() => Prime31.EtceteraAndroid.OpenAlert != null || CurrentScene == GameScenes.MENU, maxFrames);
            if (Prime31.EtceteraAndroid.OpenAlert != null) Prime31.EtceteraAndroid.AnswerAlert(AcceptButton);
            return RunUntilScene(GameScenes.MENU, maxFrames);
        }
    }
}
