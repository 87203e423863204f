// Stand-in for the engine's UnityEngine.SceneManagement: scenes are builders the host registers
// (EngineLoop.RegisterScene); loading runs the builder on the next frame.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!Known(sceneName)) return;
            EngineLoop.Defer(() => EngineLoop.BuildScene(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Known(sceneName)) return null;
            // Progress moves in fixed steps: 0.1 now, 0.9 when the first deferred call runs, and 1
            // with isDone once the deferred build has run, rather than following any loading work.
            AsyncOperation op = new AsyncOperation { progress = 0.1f };
            EngineLoop.Defer(() => op.progress = 0.9f);
            EngineLoop.Defer(() => { EngineLoop.BuildScene(sceneName, mode); op.progress = 1f; op.isDone = true; }, 2);
            return op;
        }

        public static bool UnloadScene(string sceneName) { return EngineLoop.UnloadScene(sceneName); }

        static bool Known(string sceneName)
        {
            if (EngineLoop.HasScene(sceneName)) return true;
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            return false;
        }
    }
}
