/*
 * Shows a button that reports an analytics event and triggers the environment research reminder.
 * The button is visible only while the environment level is 1 or below and at least one saved fish
 * has rarity above zero. Visibility is rechecked after a load, after a new species discovery, when
 * that reminder is dismissed, and when the supply store closes. It subscribes in Awake and
 * unsubscribes in OnDestroy, so its handlers keep running while it is hidden and can show it
 * again.
 */
using UnityEngine;

public class UIResearchReminderButton : MonoBehaviour
{
	public void ButtonSelected()
    {
        AnalyticSystem.ReportEvent("FT2.ACTION.SELECT_ENVIRONMENT_REMINDER");
        EventManager.Game.OnTriggerReminder(ReminderId.ResearchEnvironment);
    }

    void Awake()
    {
        EventManager.Load.GameLoaded += HandleGameLoaded;
        EventManager.SupplyStore.CloseSupplyStore += HandleCloseSupplyStore;
        EventManager.Game.NewSpeciesDiscovered += HandleNewSpeciesDiscovered;
        EventManager.Game.ReminderWindowDismissed += HandleReminderWindowDismissed;
    }

    void OnDestroy()
    {
        EventManager.Load.GameLoaded -= HandleGameLoaded;
        EventManager.SupplyStore.CloseSupplyStore -= HandleCloseSupplyStore;
        EventManager.Game.NewSpeciesDiscovered -= HandleNewSpeciesDiscovered;
        EventManager.Game.ReminderWindowDismissed -= HandleReminderWindowDismissed;
    }

    // =============== HANDLERS ==============

    private void HandleGameLoaded()
    {
        UpdateAvailability();
    }

    private void HandleCloseSupplyStore()
    {
        // maybe we can research now, or maybe we just upgraded this button away
        if (GameSave.GetEnvironmentLevel() > 1)
        {
            UpdateAvailability();
        }
    }

    private void HandleNewSpeciesDiscovered(System.Collections.Generic.List<FishData> fish)
    {
        UpdateAvailability();
    }

    private void HandleReminderWindowDismissed(ReminderWindow reminderWindow)
    {
        if (reminderWindow.Id == ReminderId.ResearchEnvironment)
        {
            UpdateAvailability();
        }
    }

    // ============ INTERNAL ================

    private void UpdateAvailability()
    {
        // The level check comes first: above 1, the button stays hidden whichever fish are
        // present.
        if (GameSave.GetEnvironmentLevel() > 1)
        {
            Disable();
        }
        else if (AnyNonCommonFishInTank())
        {
            Enable();
        }
        else
        {
            Disable();
        }
    }

    bool AnyNonCommonFishInTank()
    {
        // Stops at the first saved fish with rarity above zero; an empty list gives false.
        var fish = GameSave.Fish.GetObjects();
        for (int i = 0; i < fish.Count; i++)
        {
            FishData f = fish[i];
            if (DataStorage.FishDefs.GetRarity(f.bodyType, f.finType) > 0)
            {
                return true;
            }
        }
        return false;
    }

    private void Disable()
    {
        gameObject.SetActive(false);
    }

    private void Enable()
    {
        gameObject.SetActive(true);
    }
}
