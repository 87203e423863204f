/*
 * Adds research-specific buttons to the ReminderWindow on the same object; RequireComponent
 * guarantees that window for GetComponent in Awake. Both dismiss routes, the button and the back
 * key through OnBackButtonPressed, report the same analytics event. The research button opens the
 * store's research tab and then dismisses, without reporting that event.
 */
using UnityEngine;

[RequireComponent( typeof(ReminderWindow) )]
public class ReminderWindowResearch : MonoBehaviour
{
    private ReminderWindow      m_reminderWindow;

    public void GoToEnvironmentResearchSelected()
    {
        // go to research tab
        EventManager.SupplyStore.OnOpenSupplyStore( "research", "reminderPopup" );
        m_reminderWindow.SelectedDismissButton();
    }

    public void DismissWindowSelected()
    {
        AnalyticSystem.ReportEvent( "FT2.ACTION.DISMISS_ENVIRONMENT_REMINDER" );
        m_reminderWindow.SelectedDismissButton();
    }

    private void Awake()
    {
        m_reminderWindow = GetComponent<ReminderWindow>();
        m_reminderWindow.OnBackButtonPressed += new System.Action( HandleBackButtonPressed );
    }

    private void OnDestroy()
    {
        m_reminderWindow.OnBackButtonPressed -= new System.Action( HandleBackButtonPressed );
    }

    private void HandleBackButtonPressed()
    {
        AnalyticSystem.ReportEvent( "FT2.ACTION.DISMISS_ENVIRONMENT_REMINDER" );
    }
}
