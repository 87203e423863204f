using UnityEngine;

/// <summary>
/// Easing helpers for the windows that pop in.
/// </summary>
public static class Mathfx
{
    /// <summary>
    /// Eases from start to end with a bounce: the value overshoots the end and settles back on it
    /// as t goes from 0 to 1, like a spring. It starts at start and ends exactly at end.
    /// </summary>
    public static float Berp(float start, float end, float t)
    {
        t = Mathf.Clamp01(t);
        float spring = 1f - Mathf.Cos(t * Mathf.PI * 2.5f) * Mathf.Pow(1f - t, 3f);
        return start + (end - start) * spring;
    }
}
