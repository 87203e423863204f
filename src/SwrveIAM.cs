/*
 * Reacts to Swrve in-app messages. While a message shows it locks game input if it wasn't already
 * locked, and it releases the lock on dismiss. A non-empty custom button action is sent as a
 * "Deeplinking" cloud request behind a loading popup, and the popup and lock are released when a
 * "Deeplinking" response arrives. unlockInput records that this listener took the lock, so it only
 * releases a lock it took.
 */
using SwrveUnity.Messaging;

//extra interface audit for incoming deeplinks from IAMs
public class SwrveIAM: ISwrveMessageListener, ISwrveCustomButtonListener
{
    private bool unlockInput = false;

    public void OnShow(SwrveMessageFormat format)
    {
        if(!GameSystem.IsInputLocked()) {
            unlockInput = true;
            GameSystem.InputLock();
        }
    }

    public void OnShowing(SwrveMessageFormat format)
    {
    }

    public void OnDismiss(SwrveMessageFormat format)
    {
        if(unlockInput) {
            GameSystem.InputUnlock();
            unlockInput = false;
        }
    }

    public void OnAction(string customAction)
    {
        // With an empty action no request follows, so the lock is released right away.
        if (string.IsNullOrEmpty(customAction))
        {
            if(unlockInput) {
                GameSystem.InputUnlock();
                unlockInput = false;
            }
            return;
        }
        
        // The handler removes itself on the first "Deeplinking" response, whoever sent the
        // request.
        EventManager.Cloud.CloudScriptResponse += HandleCloudScriptResponse;
        EventManager.Cloud.OnCloudCurrencyTransactionRequest("Deeplinking",customAction);
        AdPop.Show("Fetching data");
    }

    private void HandleCloudScriptResponse(string function, object arguments)
    {
        if(function == "Deeplinking") {
            EventManager.Cloud.CloudScriptResponse -= HandleCloudScriptResponse;
            AdPop.Hide();
            if(unlockInput) {
                GameSystem.InputUnlock();
                unlockInput = false;
            }
        }
    }

    ~SwrveIAM()
    {
        EventManager.Cloud.CloudScriptResponse -= HandleCloudScriptResponse;
    }

}
