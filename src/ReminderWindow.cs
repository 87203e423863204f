/*
 * Shows a popup when TriggerReminder fires with this window's serialized id, and hides it when
 * dismissed. The window subscribes in Awake and then hides itself in Start, so it keeps listening
 * while inactive. Show adds the back-button listener and SelectedDismissButton removes it, with
 * m_bOpen blocking a second Show.
 */
using UnityEngine;

public class ReminderWindow : MonoBehaviour
{
    [SerializeField]
    private ReminderId          m_reminderId;
    public System.Action        OnBackButtonPressed;
    private bool                m_bOpen;
    public ReminderId           Id              { get { return m_reminderId ; } }

    public void SelectedDismissButton()
    {
        m_bOpen = false;
        SoundController.Play( "SFX_TapButton1" );
        gameObject.SetActive( false );

        GameSystem.RemoveBackButtonListener( gameObject );
        // Raised last, after the window is hidden and its back-button listener is removed.
        EventManager.Game.OnReminderWindowDismissed( this );
    }

    private void Awake()
    {
        EventManager.Game.TriggerReminder += new System.Action<ReminderId>( HandleTriggerReminder );
    }

    private void OnDestroy()
    {
        EventManager.Game.TriggerReminder -= new System.Action<ReminderId>( HandleTriggerReminder );
    }

    private void Start()
    {
        gameObject.SetActive( false );
    }

    private void BackButtonPressed()
    {
        if( OnBackButtonPressed != null )
            OnBackButtonPressed();

        SelectedDismissButton();
    }

    private void Show()
    {
        m_bOpen = true;
        gameObject.SetActive( true );
        GameSystem.AddBackButtonListener( gameObject );
    }

    private void HandleTriggerReminder( ReminderId reminderId )
    {
        if( reminderId != m_reminderId )
            return;

        // Repeated triggers while the window is open are ignored, so the back-button listener is
        // added only once.
        if( m_bOpen == false )
            Show();
    }
}
