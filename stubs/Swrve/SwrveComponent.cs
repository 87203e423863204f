// Stand-in for the Swrve SDK's scene component and log settings (global namespace, as the game names them).
using System;
using SwrveUnity;
using UnityEngine;

/// <summary>The Swrve object the game instantiates from a prefab; SDK does the work.</summary>
public class SwrveComponent : MonoBehaviour
{
    public static SwrveComponent Instance { get; private set; }

    [NonSerialized] SwrveSDK m_sdk;
    public SwrveSDK SDK { get { return m_sdk ?? (m_sdk = new SwrveSDK()); } }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public void Init(int appId, string apiKey, SwrveConfig config)
    {
        SDK.Init(appId, apiKey, config);
    }
}

public static class SwrveLog
{
    public enum LogLevel { Verbose, Info, Warning, Error, Disabled }

    public static LogLevel Level = LogLevel.Info;
}
