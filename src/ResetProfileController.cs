/*
 * Menu that lets an allowed player ask the cloud to reset a profile by ID. On awake it listens
 * once for custom title data, and canCheat becomes true only if the player's PFID appears in the
 * semicolon-separated allow_clear entry. ShowReset opens the menu only in that case. Showing locks
 * saving and fills the field with the player's own ID, and HandleClear sends a ResetGame cloud
 * request, then reports success or failure when the matching response arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResetProfileController : MenuBase
{
    /// <summary>
    /// Set in OnAwake and cleared in OnDestroy; ShowReset does nothing while it is null.
    /// </summary>
    private static ResetProfileController s_instance = null;
    /// <summary>
    /// Static, so the result outlives this menu instance and defaults to false until title data
    /// arrives.
    /// </summary>
    private static bool canCheat;

    [SerializeField]
    private Button clear;
    [SerializeField]
    private InputField idField;

    private string currentID;
    private bool lockInput;

    protected override void OnAwake()
    {
        s_instance = this;
        
        EventManager.Cloud.CustomTitleData += HandleCustomData;
    }

    private void HandleCustomData(System.Collections.Generic.Dictionary<string, string> values)
    {
        // Unsubscribing first means only the first title data delivery decides canCheat.
        EventManager.Cloud.CustomTitleData -= HandleCustomData;
        if (values.ContainsKey("allow_clear"))
        {
            // Example: "A;B" yields ["A","B"], and each entry must equal the PFID exactly,
            // including case.
            string[] lines = values["allow_clear"].Split(';');
            for (int i = 0; i < lines.Length; i++)
            {
                if (PlayFabClientPlugin.PFID == lines[i])
                {
                    canCheat = true;
                    return;
                }
            }
        }
        canCheat = false;
    }

    public override void Showing(object[] parameters)
    {
        idField.interactable = false;
        SaveController.LockSave();
        currentID = PlayFabClientPlugin.PFID;
        // While lockInput is set, HandleInput ignores calls, so setting the text here cannot
        // overwrite currentID.
        lockInput = true;
        idField.text = currentID;
        lockInput = false;
        UpdateClear();
    }

    public static void ShowReset()
    {
        if (canCheat == false)
        {
            return;
        }
        if (s_instance != null)
        {
            s_instance.Show();
        }
    }

    void OnDestroy()
    {
        s_instance = null;
        EventManager.Cloud.CustomTitleData -= HandleCustomData;
        EventManager.Cloud.CloudScriptResponse -= HandleCloudScript;
        
    }

    public void HandleInput(string text)
    {
        if (lockInput == true)
        {
            return;
        }
        lockInput = true;
        currentID = text;
        lockInput = false;
        UpdateClear();
    }

    private void UpdateClear()
    {
        // Clear is enabled only for an ID of exactly 16 characters; a 15- or 17-character entry
        // disables it.
        if (currentID.Length == 16)
        {
            clear.interactable = true;
        }
        else
        {
            clear.interactable = false;
        }

    }

    public void HandleClear()
    {
        clear.interactable = false;
        idField.interactable = false;
        // Subscribing before the request is sent means a response raised during the call is not
        // missed.
        EventManager.Cloud.CloudScriptResponse += HandleCloudScript;
        EventManager.Cloud.OnCloudScriptRequest("ResetGame", currentID);
        AdPop.Show("Resetting " + currentID);
    }
    
    private void HandleCloudScript(string function, object arg)
    {
        if (function == "ResetGame")
        {
            EventManager.Cloud.CloudScriptResponse -= HandleCloudScript;
            AdPop.Hide();
            // Success requires a boxed bool equal to true; any other argument, including null, is
            // shown as a failure.
            if (arg is bool && (bool)arg == true)
            {
                AlertPop.ShowAlert("Success", "Success", currentID + " was cleared", null, false, AlertType.NoScroll, 400);
            }
            else
            {
                AlertPop.ShowAlert("Failed", "Failed", "Couldn't clear " + currentID, null, false, AlertType.NoScroll, 400);
            }
            // The field stays non-interactive after a reply, and Clear is re-enabled from the
            // current ID's length.
            idField.interactable = false;
            UpdateClear();
        }
    }

    public void HandleReturn()
    {
        GameControlAccess.ResetGame();
    }
}
