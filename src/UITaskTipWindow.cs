/*
 * Tip popup driven by the OpenTipWindow and CloseTipWindow events, so the task rows never
 * reference this window directly. Awake subscribes and then hides the object, leaving it listening
 * while inactive. Opening stores the TaskConfig that DoTipCommand later reads. The back-button
 * listener is added on open and removed on close.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITaskTipWindow : MonoBehaviour
{
    [SerializeField] private Text m_contentText;
    [SerializeField] private GameObject m_goThereButton;
    private TaskConfig m_taskConfig;

    public void SelectClose()
    {
        EventManager.Tasks.OnCloseTipWindow();
    }

    public void SelectGoThere()
    {
        // The command runs first, and then the shared close event hides the window and plays the
        // tap sound.
        DoTipCommand();
        EventManager.Tasks.OnCloseTipWindow();
    }

    private void Awake()
    {
        gameObject.SetActive( false );

        EventManager.Tasks.OpenTipWindow += new System.Action<TaskConfig>( HandleOpenTipWindow );
        EventManager.Tasks.CloseTipWindow += new System.Action( HandleCloseTipWindow );
    }

    private void OnDestroy()
    {
        EventManager.Tasks.OpenTipWindow -= new System.Action<TaskConfig>( HandleOpenTipWindow );
        EventManager.Tasks.CloseTipWindow -= new System.Action( HandleCloseTipWindow );
    }

    private void HandleOpenTipWindow( TaskConfig taskConfig )
    {
        m_taskConfig = taskConfig;

        gameObject.SetActive( true );

        m_contentText.text = TaskSystem.ReplaceSpecialChars( taskConfig.TipText, taskConfig );

        if( string.IsNullOrEmpty( taskConfig.TipCommand ) )
            m_goThereButton.SetActive( false );
        else
            m_goThereButton.SetActive( true );

        GameSystem.AddBackButtonListener( gameObject );
    }

    private void HandleCloseTipWindow()
    {
        SoundController.Play( "SFX_TapButton1" );
        gameObject.SetActive( false );

        GameSystem.RemoveBackButtonListener( gameObject );
    }

    private void BackButtonPressed()
    {
        SelectClose();
    }

    private void DoTipCommand()
    {
        if( string.IsNullOrEmpty( m_taskConfig.TipCommand ) )
            return;

        SoundController.Play( "SFX_TapButton1" );
        // TipCommand is a '^'-separated string: the first part names the action and the second
        // holds its argument, a store item id or a tab name.
        string[] parsedCommand = m_taskConfig.TipCommand.Split( '^' );

        switch( parsedCommand[0] )
        {
            case "openstore":
                // Looks up the item so the store opens on that item's tab; an unknown id opens
                // nothing.
                StoreItemDefinition item = DataStorage.GetStoreItem( parsedCommand[1] );
                if( item != null )
                {
                    EventManager.SupplyStore.OnOpenSupplyStore( item.tab, "taskTip" );
                }
                break;
            case "openstoretab":
                EventManager.SupplyStore.OnOpenSupplyStore( parsedCommand[1], "taskTip" );
                break;
            case "opendailyrewards":
                EventManager.DailyRewards.OnOpenDailyRewards();
                break;
        }
    }
}
