/*
 * Runs the options screen as a single instance reached through static helpers. Showing fills the
 * toggles, texts and login buttons from saved settings and subscribes to Facebook authentication
 * results, and Hiding removes that subscription and the back-button registration. The toggle
 * handlers write the audio settings, push the volumes and save. Pausing records the pause time and
 * count in the save and reports analytics. Reset runs two confirmation dialogs and then a cloud
 * script request, and the response decides between restarting and a failure alert; input is locked
 * and the back button is ignored while the request is pending.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class OptionsMenu : MenuBase
{
    [SerializeField] private Toggle musicToggle;
    [SerializeField] private Toggle soundToggle;

    [SerializeField] private Text versionText;
    [SerializeField] private Text pfidText;

    [SerializeField] private GameObject m_facebookLoginButton;
    [SerializeField] private GameObject m_facebookLogoutButton;

    [SerializeField] private Text m_pauseText;

    [SerializeField] private GameObject musicToggleHolder;
    [SerializeField] private GameObject soundToggleHolder;

    [SerializeField] private GameObject m_googlePlayRoot;

    /// <summary>
    /// Set while the code itself changes the toggles or is handling one, so toggle callbacks raised
    /// by those changes return early.
    /// </summary>
    private bool lockInput = false;
    /// <summary>
    /// True from sending the reset request until its cloud reply arrives; BackButtonPressed reads
    /// it.
    /// </summary>
    private bool m_bResetting;
    private static OptionsMenu s_instance = null;

    protected override void OnAwake() {
        s_instance = this;
    }

    void OnDestroy() {
        s_instance = null;
        EventManager.Facebook.FacebookAuthenticationResult -= HandleFacebookAuthentication;
    }

    /// <summary>
    /// Returns false when no instance exists, otherwise the menu's Open state.
    /// </summary>
    public static bool CheckOpen(){
        if (s_instance == null) {
            return false;
        } else {
            return s_instance.Open;
        }
    }

    public static void ShowOptions () {
        if (s_instance == null) {
            return;
        }
        // Cleared before showing, because a flag left set would make both toggle handlers ignore
        // every tap.
        s_instance.lockInput = false;
        s_instance.Show();
    }

    public override void Showing(object[] parameters){
        base.Showing(parameters);
        Setup();
        GameSystem.AddBackButtonListener(gameObject);
    }

    private void Setup(){
        // Assigning isOn raises the toggles' value-changed callbacks; lockInput makes the handlers
        // return early, so showing the menu saves nothing and plays no sound. Stored values are 1
        // for on and -100 for off, so the -80 threshold reads 1 as on and -100 as off.
        lockInput = true;
        musicToggle.isOn = GameSave.Settings.music > -80f;
        soundToggle.isOn = GameSave.Settings.sfx > -80f;
        lockInput = false;
        versionText.text = "Version: " + DataStorage.VersionString;
        pfidText.text = "ID: " + GameSave.UUID;
        // The label names the action a tap will take, so a paused game shows the unpause text.
        m_pauseText.text = GameSave.Settings.paused ? I2.Loc.ScriptLocalization.ui.unpause : I2.Loc.ScriptLocalization.ui.pause;

        if (FacebookController.LoggedIn) {
            m_facebookLoginButton.SetActive(false);
            m_facebookLogoutButton.SetActive(true);
        } else {
            m_facebookLogoutButton.SetActive(false);
            m_facebookLoginButton.SetActive(true);
        }

        // Turning the root off and on again makes its components run OnDisable and OnEnable each
        // time the menu is shown.
        m_googlePlayRoot.SetActive(false);
        m_googlePlayRoot.SetActive(true);

        // Paired with the removals in Hiding and OnDestroy.
        EventManager.Facebook.FacebookAuthenticationResult += HandleFacebookAuthentication;
    }

    public override void Hiding () {
        EventManager.Facebook.FacebookAuthenticationResult -= HandleFacebookAuthentication;
        GameSystem.RemoveBackButtonListener(gameObject);
    }

    /// <summary>
    /// Stores 1 for on or -100 for off, while the volume passed to SoundController is 0 or -100;
    /// Setup later tests the stored value against -80.
    /// </summary>
    public void HandleMusicToggle (bool isOn) {
        if (lockInput == true) return;
        lockInput = true;
        SoundController.SetMusicObject();
        GameSave.Settings.music = isOn ? 1f : -100f;
        SoundController.SetMusicVolume(isOn ? 0f : -100f);

        EventManager.Audio.OnMusicToggled(isOn ? 1f : -100f);

        GameSave.SaveSettings();
        lockInput = false;
        SoundController.Play("SFX_TapButton1");
    }

    /// <summary>
    /// Same flow as HandleMusicToggle but for sound effects, and without the music object setup.
    /// </summary>
    public void HandleSoundToggle (bool isOn) {
        if (lockInput == true) return;
        lockInput = true;

        GameSave.Settings.sfx = isOn ? 1f : -100f;
        SoundController.SetSFXVolume(isOn ? 0f : -100f);

        EventManager.Audio.OnSoundToggled(isOn ? 1f : -100f);

        GameSave.SaveSettings();
        lockInput = false;
        SoundController.Play("SFX_TapButton1");
    }

    /// <summary>
    /// When not signed in, a tap only starts sign-in, and the player taps again to see
    /// achievements.
    /// </summary>
    public void OpenAchievements(){
        if (GooglePlayGameServicesManager.SignedIn) {
            Social.ShowAchievementsUI();
        } else {
            GooglePlayGameServicesManager.SignIn();
        }
    }

    public void Support () {
        SoundController.Play("SFX_TapButton1");
        DoSupport();
    }

    /// <summary>
    /// On pause it stamps timePaused with server time so a later unpause can report the elapsed
    /// hours, and it bumps PauseCount. Both branches update the label, report analytics and raise
    /// the pause event; the settings are saved once at the end.
    /// </summary>
    public void TogglePause () {
        if (GameSave.Settings.paused) {
            GameSave.Settings.paused = false;
            m_pauseText.text = I2.Loc.ScriptLocalization.ui.pause;

            AnalyticSystem.ReportEvent("FT2.GAME.UNPAUSE_GAME", new Dictionary<string, object>() {
                { "timeSincePause", GetTimeSincePause() },
                { "localDeviceTime", GetLocalHour() },
            });

            EventManager.Game.OnPauseToggled(false);
        } else {
            GameSave.Settings.paused = true;
            GameSave.Settings.timePaused = GameSystem.GetCurrentServerDateTime();
            GameSave.PauseCount++;
            m_pauseText.text = I2.Loc.ScriptLocalization.ui.unpause;

            AnalyticSystem.ReportEvent("FT2.GAME.PAUSE_GAME", new Dictionary<string, object>() {
                { "spend", GameSave.Spend },
                { "localDeviceTime", GetLocalHour() },
                { "pauseCount", GameSave.PauseCount },
            });

            EventManager.Game.OnPauseToggled(true);
        }
        GameSave.SaveSettings();
    }

    /// <summary>
    /// Adds 30 minutes before taking the hour, which rounds to the nearest hour: 14:29 gives 14 and
    /// 14:30 gives 15.
    /// </summary>
    private int GetLocalHour(){
        DateTime cutoffTime = DateTime.Now.AddMinutes(30f);
        return cutoffTime.Hour;
    }

    /// <summary>
    /// Whole hours since timePaused on server time, truncated, so 27.9 hours reports 27.
    /// </summary>
    private int GetTimeSincePause(){
        return (int)(GameSystem.GetCurrentServerDateTime() - GameSave.Settings.timePaused).TotalHours;
    }

    /// <summary>
    /// Puts the player ID, version, bundle and device model into the mail subject and body, then
    /// opens the mailto link. EscapeDataString percent-encodes spaces, newlines and ampersands so
    /// they survive as query values.
    /// </summary>
    public static void DoSupport () {
        string subject = "Virtual Fish Tycoon Support Ticket " + GameSave.UUID;
        string message = "User ID: " + GameSave.UUID + " version: " + DataStorage.VersionString + " bundle: " + DataStorage.VersionBundle + " deviceModel: " + SystemInfo.deviceModel + "\n========================\n\nPlease describe your issue below in as much detail as possible\n\n";

        subject = Uri.EscapeDataString(subject);
        message = Uri.EscapeDataString(message);

        Application.OpenURL("mailto:support@helpdesk.example?subject=" + subject + "&body=" + message);
    }

    public void Eula() {
        SoundController.Play("SFX_TapButton1");
        Application.OpenURL("http://studio.example/privacy_legal.php");
    }

    public void HandleFBLogin () {
        SoundController.Play("SFX_TapButton1");
        FacebookController.Login();
    }

    public void HandleFBLogout () {
        FacebookController.Logout();
    }

    private void HandleFacebookAuthentication (bool success, bool triggerLink) {
        if (success) {
            m_facebookLoginButton.SetActive(false);
            m_facebookLogoutButton.SetActive(true);
        } else {
            m_facebookLogoutButton.SetActive(false);
            m_facebookLoginButton.SetActive(true);
        }
    }

    /// <summary>
    /// Shows two confirmation dialogs in a row, and button 0 confirms in each. Only confirming both
    /// calls ResetGame; any other button just closes the dialog.
    /// </summary>
    public void HandleResetTap () {
        AlertPop.ShowConfirmCancel(
            "resetWarning1",
            "Warning",
            "Are you sure you want to reset? You will lose all progress. Currency will be reset (Including currency aquired through in app purchases)",
            (id, button) => {
                if (button == 0) {
                    AlertPop.ShowConfirmCancel(
                        "resetWarning2",
                        "Last Chance!",
                        "Are you really sure? You will lose all progress. Currency will be reset (Including currency aquired through in app purchases)",
                        (id2, button2) => {
                            if (button2 == 0) {
                                ResetGame();
                            }
                        }, false, AlertType.NoScroll, 500
                    );
                }
            }, false, AlertType.NoScroll, 300
        );
    }

    /// <summary>
    /// Subscribes to cloud replies before sending the request, so the reply cannot arrive
    /// unhandled. The request carries the lifetime reset count plus one, while the analytics event
    /// reports the counts from before the reset. Input stays locked and the overlay stays up until
    /// HandleCloudScriptResponse gets the ResetGame reply.
    /// </summary>
    private void ResetGame () {
        m_bResetting = true;
        GameSystem.InputLock();
        EventManager.Cloud.CloudScriptResponse += HandleCloudScriptResponse;
        EventManager.Cloud.OnCloudScriptRequest("ResetGame", GameSave.ResetsCountLifetime + 1);
        AdPop.Show("Resetting");
        
        AnalyticSystem.ReportEvent("FT2.GAME.RESET_GAME", new Dictionary<string, object>() {
            { "resetsLifetime", GameSave.ResetsCountLifetime },
            { "daysActiveLifetime", GameSave.DaysActiveLifetime},
            { "spend", GameSave.Spend},
            { "spendLifetime", GameSave.SpendLifetime},
            { "adsViewed", GameSave.NumAdsViewed}
        });
    }

    /// <summary>
    /// Replies for other functions are ignored and the handler stays subscribed. For the ResetGame
    /// reply it first clears the resetting state, unlocks input and unsubscribes. It then succeeds
    /// only when arg is a boxed true; false, null or a non-bool shows the failure alert.
    /// </summary>
    private void HandleCloudScriptResponse (string function, object arg) {
        bool shouldReset = true;
        if (function == "ResetGame") {
            m_bResetting = false;
            GameSystem.InputUnlock();
            EventManager.Cloud.CloudScriptResponse -= HandleCloudScriptResponse;
            AdPop.Hide();
            if ((arg as bool?) == shouldReset) {
                AlertPop.ShowAlert(
                    "resetSuccess",
                    "Success",
                    "Profile was reset. Restarting game.",
                    (id, button) => { GameControlAccess.ResetGame(); },
                    false,
                    AlertType.NoScroll,
                    400
                );
            } else {
                AlertPop.ShowAlert(
                    "resetFailed",
                    "Failed",
                    "Could not reset profile. Please try again.",
                    null,
                    false,
                    AlertType.NoScroll,
                    400
                );
            }
        }
    }

    /// <summary>
    /// Ignored while a reset is pending, so the menu cannot close while input is locked.
    /// </summary>
    private void BackButtonPressed () {
        if (!m_bResetting) {
            Hide();
        }
    }
}
