// Stand-in for the engine's Debug: log lines go to the console with their level in front.
using System;

namespace UnityEngine
{
    /// <summary>
    /// The context argument is ignored; the Unity console would link the line to that object.
    /// </summary>
    public static class Debug
    {
        static void Write(string level, string message)
        {
            Console.WriteLine("[" + level + "] " + message);
            EngineLoop.RaiseLogged(level, message);
        }

        public static void Log(object message) { Write("Log", message?.ToString() ?? "Null"); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write("Warning", message?.ToString() ?? "Null"); }
        public static void LogError(object message) { Write("Error", message?.ToString() ?? "Null"); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Write("Exception", exception.ToString()); }
    }
}
