/*
 * Main menu handlers for starting play, signing in through Facebook, resetting the game via a
 * cloud script and confirming quit on back. Reset and login subscribe to their result events
 * before issuing the request, and unsubscribe when the matching result arrives.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls highest level menu for game control
/// </summary>
public class MenuControl : GameScreen
{
    public override GameScenes GameScene
    {
        get
        {
            return GameScenes.MENU;
        }
    }

    [SerializeField]
    GameObject m_facebookButton;

    protected override void OnActivate()
    {
        // Shows the login button only while not logged in.
        m_facebookButton.SetActive(!FacebookController.LoggedIn);
    }

    public void PlayGame()
    {
        SoundController.Play("SFX_PlayButton");
        SoundController.Play("SFX_BubbleLoop");
        GameControlAccess.GotoGame();
    }

    public void ResetGame()
    {
        // Input stays locked until HandleDelete receives the ResetGame response.
        GameSystem.InputLock();
        EventManager.Cloud.CloudScriptResponse += HandleDelete;

        EventManager.Cloud.OnCloudScriptRequest("ResetGame");
        // The blocker has no buttons, so it stays up until HandleDelete hides it by the deleting
        // id.
        AlertPop.ShowBlocker("deleting", "Please Wait", "Preparing your tanks, please wait...", null, false, AlertType.NoScroll, 400);
    }

    public void FacebookLogin()
    {
        SoundController.Play("SFX_TapButton1");
        EventManager.Facebook.FacebookAuthenticationResult += HandleFacebookAuthentication;
        FacebookController.Login();
    }

    void HandleFacebookAuthentication(bool success, bool triggerLink)
    {
        // Refreshes the button from the login state whatever the success flag, then stops
        // listening.
        m_facebookButton.SetActive(!FacebookController.LoggedIn);
        EventManager.Facebook.FacebookAuthenticationResult -= HandleFacebookAuthentication;
    }

    void HandleDelete(string function, object args)
    {
        // The event carries every cloud script response, so only the ResetGame reply is handled.
        if (function == "ResetGame")
        {
            AlertPop.Hide("deleting");
            EventManager.Cloud.CloudScriptResponse -= HandleDelete;
            // Acknowledging this alert runs GameControlAccess.ResetGame.
            AlertPop.ShowAlert("newVillage", "New Village", "Your new tanks are ready! Game will reload...", (s, i) => GameControlAccess.ResetGame(), false, AlertType.NoScroll, 400);
            GameSystem.InputUnlock();
        }
    }

    void OnDestroy()
    {
        OnDestroyed();
        // Drops the reset listener if the screen goes away before the response.
        EventManager.Cloud.CloudScriptResponse -= HandleDelete;
    }

    void BackButtonPressed()
    {
        AlertPop.ShowYesNo("SureToQuit", "Quit Game?", "Are you sure you want to quit?", (id, button) =>
        {
            // Button 0 confirms quitting.
            if (button == 0)
            {
                Application.Quit();
            }
        }, true, AlertType.NoScroll, 400);
    }
}
