using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small helpers the whole game shares: number and time formats, layers and cameras, easing, and
/// the localized text of a term.
/// </summary>
public static class Utils
{
    public static float realtimeSinceStartup
    {
        get { return Time.realtimeSinceStartup; }
    }

    /// <summary>
    /// Thousands separated by commas: 12345 reads "12,345".
    /// </summary>
    public static string NumberFormat(int value)
    {
        return value.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// "m:ss", e.g. 125 seconds reads "2:05".
    /// </summary>
    public static string SecondsToMinutesString(int seconds)
    {
        if (seconds < 0)
            seconds = 0;
        return (seconds / 60).ToString() + ":" + (seconds % 60).ToString("00");
    }

    /// <summary>
    /// "h:mm:ss" from an hour up, else "m:ss".
    /// </summary>
    public static string SecondsToString(int seconds)
    {
        if (seconds < 0)
            seconds = 0;
        if (seconds < 3600)
            return SecondsToMinutesString(seconds);
        return (seconds / 3600).ToString() + ":" + (seconds % 3600 / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
    }

    public static void SetLayerRecursively(GameObject obj, string layerName)
    {
        int layer = LayerMask.NameToLayer(layerName);
        obj.layer = layer;
        foreach (Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, layerName);
        }
    }

    public static string Localize(string key)
    {
        return I2.Loc.ScriptLocalization.Get(key);
    }

    /// <summary>
    /// The camera that renders the first layer and not the second; the main camera if none does.
    /// </summary>
    public static Camera GetCameraForLayer(int layer, int notLayer)
    {
        foreach (Camera cam in Camera.allCameras)
        {
            if ((cam.cullingMask & (1 << layer)) != 0 && (cam.cullingMask & (1 << notLayer)) == 0)
                return cam;
        }
        return Camera.main;
    }

    public static Camera GetCameraForLayer(string layerName, string notLayerName)
    {
        return GetCameraForLayer(LayerMask.NameToLayer(layerName), LayerMask.NameToLayer(notLayerName));
    }

    public static CanvasScaler GetCanvasScalerForObject(GameObject obj)
    {
        return obj.GetComponentInParent<CanvasScaler>();
    }

    /// <summary>
    /// How many screen pixels one canvas unit covers: the screen against the scaler's reference
    /// resolution, weighted between width and height by its match setting.
    /// </summary>
    public static float GetOutputScale(CanvasScaler scaler)
    {
        float widthScale = Screen.width / scaler.referenceResolution.x;
        float heightScale = Screen.height / scaler.referenceResolution.y;
        return Mathf.Lerp(widthScale, heightScale, scaler.matchWidthOrHeight);
    }

    /// <summary>
    /// Smoothstep: slow at both ends.
    /// </summary>
    public static float Smooth01(float t)
    {
        t = Mathf.Clamp01(t);
        return t * t * (3f - 2f * t);
    }

    /// <summary>
    /// Eases in and out with the given power: 0.5 is always half way.
    /// </summary>
    public static float Pinch01(float t, int power)
    {
        t = Mathf.Clamp01(t);
        if (t < 0.5f)
            return 0.5f * Mathf.Pow(2f * t, power);
        return 1f - 0.5f * Mathf.Pow(2f * (1f - t), power);
    }

    /// <summary>
    /// A point on the way from start to end at t, bowed sideways by swing (a fraction of the
    /// distance), so several coins flying together take different arcs.
    /// </summary>
    public static Vector3 SwingV3(Vector3 start, Vector3 end, float swing, float t)
    {
        Vector3 straight = Vector3.Lerp(start, end, t);
        Vector3 along = end - start;
        Vector3 side = new Vector3(-along.y, along.x, 0f);
        return straight + side * (swing * Mathf.Sin(t * Mathf.PI));
    }

    public static T GetRandom<T>(this List<T> list)
    {
        return list[Random.Range(0, list.Count)];
    }
}
