using UnityEngine;

/// <summary>
/// The game's log: hands each message on to the engine's Debug log, with the object it concerns
/// where one is given.
/// </summary>
public static class DebugTool
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void Log(string message, Object context)
    {
        Debug.Log(message, context);
    }

    public static void LogWarning(string message)
    {
        Debug.LogWarning(message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }

    public static void LogError(string message, Object context)
    {
        Debug.LogError(message, context);
    }
}
