/*
 * Shows this object only while the saved settings say the game is paused, and rechecks after a
 * load and on every pause toggle. Subscriptions live in Awake and OnDestroy rather than OnEnable,
 * so the handlers still run while the object is inactive and can reactivate it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPausedIndicator : MonoBehaviour
{
	void Awake()
    {
        EventManager.Load.GameLoaded += HandleGameLoaded;
        EventManager.Game.PauseToggled += HandlePauseToggled;
    }

    void OnDestroy()
    {
        EventManager.Load.GameLoaded -= HandleGameLoaded;
        EventManager.Game.PauseToggled -= HandlePauseToggled;
    }

    // =========== HANDLERS ==========

    private void HandleGameLoaded()
    {
        UpdateAppearance();
    }

    private void HandlePauseToggled(bool bPaused)
    {
        // Ignores the event's flag and reads GameSave.Settings.paused instead.
        UpdateAppearance();
    }

    private void UpdateAppearance()
    {
        gameObject.SetActive(GameSave.Settings.paused);
    }
}
