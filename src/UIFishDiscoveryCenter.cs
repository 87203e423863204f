/*
 * Queues newly discovered species and shows them in two windows, one at a time: all pending normal
 * fish go into a single batch window, while magic fish are shown one per window. Each queue skips
 * a fish whose body and fin pair is already waiting. Show runs again when the supply store closes
 * and whenever a window is dismissed, so the queues drain in turn, normal fish first. Once both
 * are empty, one research reminder is raised if ShowReminderWhenComplete was set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIFishDiscoveryCenter : MonoBehaviour
{
    /// <summary>
    /// Does this create a reminder when all pending fish have completed?
    /// </summary>
    public static bool ShowReminderWhenComplete { get; set; }

    [SerializeField]
    private UINormalFishDiscoveredWindow m_normalFishDiscoveredWindow;

    [SerializeField]
    private UIMagicFishDiscoveredWindow m_magicFishDiscoveredWindow;

    private static UIFishDiscoveryCenter s_instance;

    private List<FishData> m_pendingNormalFish = new List<FishData>();
    private List<FishData> m_pendingMagicFish = new List<FishData>();

    /// <summary>
    /// Windows will call this when they have finished displaying
    /// </summary>
    public static void WindowDismissed()
    {
        // Routes the static call to the instance set in Awake, whose Show then opens the next
        // queued window.
        s_instance.HandleWindowDismissed();
    }

    private void Awake()
    {
        s_instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        EventManager.Game.NewSpeciesDiscovered += HandleNewSpeciesDiscovered;

        EventManager.SupplyStore.CloseSupplyStore += HandleCloseSupplyStore;
    }

    private void OnDestroy()
    {
        EventManager.Game.NewSpeciesDiscovered -= HandleNewSpeciesDiscovered;

        EventManager.SupplyStore.CloseSupplyStore -= HandleCloseSupplyStore;
    }

    #region Event Handling

    private void HandleNewSpeciesDiscovered(List<FishData> fish)
    {
        Debug.Log("RECEIVED WORD NEW SPECIES HAVE BEEN DISCOVERED");

        foreach (FishData f in fish)
        {
            // IsFishMagic returns an index above -1 only for magic fish.
            if (GameSave.IsFishMagic(f.bodyType, f.finType) > -1)
            {
                // This is a magic fish
                if (!m_pendingMagicFish.Exists(x => x.bodyType == f.bodyType && x.finType == f.finType))
                {
                    m_pendingMagicFish.Add(f);
                }
            }
            else
            {
                // Regular fish
                if (!m_pendingNormalFish.Exists(x => x.bodyType == f.bodyType && x.finType == f.finType))
                {
                    m_pendingNormalFish.Add(f);
                }
            }
        }

        // Show after a brief delay
        Show(4f);
    }

    private void HandleCloseSupplyStore()
    {
        Show(0f);
    }

    private void HandleWindowDismissed()
    {
        Show(0f);
    }

    private void Show(float waitTime)
    {
        // Nothing opens while the supply store is open; its close event calls Show again later.
        if (UISupplyStore.Instance.IsOpen) return;

        // Do not book new windows if something is already open
        if (m_normalFishDiscoveredWindow.IsShowing || m_magicFishDiscoveredWindow.IsShowing) return;

        // Try to show a window
        if (m_pendingNormalFish.Count > 0)
        {
            // The action runs after the delay only if the store is still closed and no window
            // opened meanwhile; if two calls are queued within one delay, the later one finds a
            // window showing and stops.
            StartCoroutine(_WaitToInvoke(waitTime, () => ShowRegularFish()));
        }
        else if (m_pendingMagicFish.Count > 0)
        {
            StartCoroutine(_WaitToInvoke(waitTime, () => ShowMagicFish()));
        }
        else
        {
            // Nothing to show, make a reminder if need be
            if (ShowReminderWhenComplete)
            {
                // Cleared first so the reminder fires once each time the flag is set.
                ShowReminderWhenComplete = false;
                EventManager.Game.OnTriggerReminder(ReminderId.ResearchEnvironment);
            }
        }
    }

    private IEnumerator _WaitToInvoke(float waitTime, Action actionToInvoke)
    {
        yield return new WaitForSeconds(waitTime);

        // Conditions may have changed during the delay
        if (UISupplyStore.Instance.IsOpen) yield break;
        if (m_normalFishDiscoveredWindow.IsShowing || m_magicFishDiscoveredWindow.IsShowing) yield break;

        actionToInvoke();
    }

    #endregion Event Handling

    #region Show UI

    private void ShowRegularFish()
    {
        if (m_pendingNormalFish.Count == 0) return;
        m_normalFishDiscoveredWindow.Show(m_pendingNormalFish);
        m_pendingNormalFish.Clear();
    }

    private void ShowMagicFish()
    {
        if (m_pendingMagicFish.Count == 0) return;
        // Only the first magic fish is shown; the rest wait for this window's dismissal.
        m_magicFishDiscoveredWindow.Show(m_pendingMagicFish[0]);
        m_pendingMagicFish.RemoveAt(0);
    }

    #endregion Show UI
}
