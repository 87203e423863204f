/*
 * Scene-wide singleton exposed through static methods, each of which returns a neutral value or
 * does nothing when no instance exists. It keeps a counted input lock that drives a blocker
 * object, and a stack-like list of back-button listeners fed by the Escape key. It also holds the
 * active GameScreen and swaps it by activating the new screen with the old one passed in. Server
 * time is offset by a cheat span, and game time is derived from that.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameSystem : MonoBehaviour
{
    TimeSpan cheatTime = new TimeSpan(0);

    List<GameObject> m_backButtonListeners = new List<GameObject>();

    private static GameSystem s_instance;

    private GameScreen gameControl;
    [SerializeField]
    private GameScreen defaultControl;

    [SerializeField]
    private GameObject inputBlocker;

    [SerializeField]
    private Transform uiCanvasRoot;

    /// <summary>
    /// Count of outstanding InputLock calls; the blocker is shown while this is above zero.
    /// </summary>
    private int m_inputBlockRequest;

    private static string m_allowedChars = "0123456789.,";

    public static void AddBackButtonListener(GameObject listenerGO)
    {
        if (s_instance == null)
            return;

        s_instance.m_backButtonListeners.Add(listenerGO);
    }

    public static void RemoveBackButtonListener(GameObject listenerGO)
    {
        if (s_instance == null)
            return;

        s_instance.m_backButtonListeners.Remove(listenerGO);
    }


    public static TimeSpan CheatTime { get { return (s_instance == null) ? new TimeSpan(0) : s_instance.cheatTime; } }

    public static void InputLock()
    {
        if (s_instance == null)
            return;

        s_instance.m_inputBlockRequest++;
        s_instance.inputBlocker.SetActive(true);
    }

    /// <summary>
    /// Locks and unlocks must pair: after two InputLock calls, one unlock still leaves input
    /// locked, and extra unlocks clamp the count at zero rather than letting it go negative.
    /// </summary>
    public static void InputUnlock()
    {
        if (s_instance == null)
            return;

        s_instance.m_inputBlockRequest--;
        if (s_instance.m_inputBlockRequest <= 0)
        {
            s_instance.m_inputBlockRequest = 0;
            s_instance.inputBlocker.SetActive(false);
        }
    }

    public static bool IsInputLocked()
    {
        if (s_instance == null)
            return false;

        return s_instance.m_inputBlockRequest > 0;
    }

    public static Transform UICanvasRoot
    {
        get { return (s_instance == null) ? null : s_instance.uiCanvasRoot; }
    }

    public static GameScreen ActiveGameControl { get { return (s_instance == null) ? null : s_instance.gameControl; } }

    public static void SetGameControl(GameScreen gameControl)
    {
        if (s_instance == null)
            return;

        s_instance._SetGameControl(gameControl);
    }

    public static DateTime GetCurrentServerDateTime()
    {
        if (s_instance == null)
            return new DateTime(0);

        return PlayFabClientPlugin.GetServerUtcTime().Add(CheatTime);
    }

    /// <summary>
    /// Game time is server time minus GameSave.PausedTime; for example, server time 12:00 with a
    /// paused span of 30 minutes gives 11:30.
    /// </summary>
    public static DateTime GetCurrentGameDateTime()
    {
        return GetCurrentServerDateTime().Subtract(GameSave.PausedTime);
    }

    /// <summary>
    /// The new screen must be non-null, since its name is logged and Activate is called on it. The
    /// old screen is not deactivated here but handed to Activate, which deactivates it inside its
    /// transition callback.
    /// </summary>
    private void _SetGameControl(GameScreen gameControl)
    {
        GameScreen oldControl = this.gameControl;

        this.gameControl = gameControl;

        DebugTool.Log("<color=#ff7f00ff>GameSystem</color>::SetGameControl - Activating: " + this.gameControl.name);

        this.gameControl.Activate(oldControl);
    }

    private void Pause()
    {
        DebugTool.Log("<color=#ff7f00ff>GameSystem</color>*** Pause ***");
    }

    private void Unpause()
    {
        DebugTool.Log("<color=#ff7f00ff>GameSystem</color>*** Unpause ***");
    }

    private void Awake()
    {
        Application.targetFrameRate = 30;

        // Assigned before the default screen is activated, because screen activation calls
        // AddBackButtonListener, and that call does nothing without s_instance.
        s_instance = this;

        inputBlocker.SetActive(false);

        if (defaultControl != null)
        {
            _SetGameControl(defaultControl);
        }
    }

    void OnDestroy()
    {
        s_instance = null;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            int listerCount = m_backButtonListeners.Count;
            if (listerCount > 0)
            {
                // Only the last registered listener gets BackButtonPressed; Escape with no
                // listeners does nothing.
                m_backButtonListeners[listerCount - 1].SendMessage("BackButtonPressed", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
