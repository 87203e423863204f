// Stand-in for the engine's Time: game time, advanced by EngineLoop.Step in fixed 1/30 s frames
// (nothing waits on the wall clock).
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return (float)EngineLoop.s_time; } }
        public static float deltaTime { get { return (float)EngineLoop.Dt; } }
        public static float realtimeSinceStartup { get { return (float)EngineLoop.s_time; } }
    }
}
