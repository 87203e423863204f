/*
 * Drives the game's consent, account, version, reset, Facebook, Google Play and options flows end
 * to end. Each test boots the game on a data folder, taps UI objects by their scene paths and
 * waits with Until for a condition to hold. It then checks the outcome against
 * PlayFabServerStandIn, the saved game state and what EngineLoop recorded as opened or quit. A
 * second or third phone is a sibling data folder whose playfab folder links to the first one's, so
 * the phones share one server but keep their own device data. Dispose removes those folders after
 * each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using Newtonsoft.Json;
using PlayFab;
using Prime31;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AccountTests : GameTest
{
    /// <summary>
    /// Path prefixes joined to child names, as Options + "CloseButton" gives
    /// "Canvas/Menus/OptionsMenu/CloseButton".
    /// </summary>
    const string Options = "Canvas/Menus/OptionsMenu/", Alert = "Canvas/AlertPop/Window/";
    /// <summary>
    /// DataDir plus a suffix: the data folders of the extra phones in the Facebook test.
    /// </summary>
    string OtherDir { get { return DataDir + "-other"; } }
    string ThirdDir { get { return DataDir + "-third"; } }

    public override void Dispose()
    {
        // After the base teardown, both extra folders are deleted with their contents. A missing
        // folder throws DirectoryNotFoundException, which is an IOException, so tests that never
        // made them still tear down.
        base.Dispose();
        foreach (string dir in new[] { OtherDir, ThirdDir })
            try { Directory.Delete(dir, true); } catch (IOException) { }
    }

    static string AlertTitle()
    {
        // Gives null unless the alert exists and is active, so a wait that compares titles keeps
        // waiting instead of reading the title of a hidden alert.
        AlertPop pop = AlertPop.Instance;
        return pop != null && pop.gameObject.activeInHierarchy ? pop.transform.Find("Window/Title").GetComponent<Text>().text : null;
    }

    static void OpenOptions()
    {
        // Waits for the menu's close button, so the taps that follow find the options menu open.
        Tap("Canvas/GameView/OptionsButton");
        Until(() => Shown(Options + "CloseButton"), "the options menu");
    }

    /// <summary>A boot on the same data with these title data keys served, the consent given.</summary>
    void BootWithTitleData(params string[] keysAndValues)
    {
        Boot(DataDir);
        // Reads the arguments as key, value pairs: ("a", "1", "b") sets only a, because the
        // trailing key fails i + 1 < Length. The pairs are set after Boot but before the consent
        // is accepted, and the consent test shows that no login happens before that.
        for (int i = 0; i + 1 < keysAndValues.Length; i += 2) PlayFabServerStandIn.TitleDataOverrides[keysAndValues[i]] = keysAndValues[i + 1];
        GameStart.AcceptConsent();
    }

    /// <summary>Another phone (its own device id, settings and Facebook session) on the same server.</summary>
    string OtherDevice(string dir)
    {
        Directory.CreateDirectory(dir);
        // The new folder's playfab entry is a symbolic link to DataDir's, so both phones read and
        // write the same server data while every other file stays per folder. Making the link
        // again would fail on the existing path, so the Facebook test's later start on ThirdDir
        // uses NewProcess alone.
        Directory.CreateSymbolicLink(Path.Combine(dir, "playfab"), Path.Combine(DataDir, "playfab"));
        return dir;
    }

    static string Profile()
    {
        // Puts fish, tanks, tank items and the CN and GM balances into one JSON string, so a
        // profile before and after a reload can be compared with one string equality; the
        // anonymous type keeps its members in this order.
        return JsonConvert.SerializeObject(new { fish = GameSave.Fish.GetObjects(), tanks = GameSave.Tanks.GetObjects(),
            items = GameSave.TankItems.GetObjects(), cn = GameSave.GetCurrency("CN"), gm = GameSave.GetCurrency("GM") });
    }

    [Fact]
    public void ConsentPromptRepeatsUntilAcceptedAndIsRemembered()
    {
        Boot(DataDir);
        // A fresh data folder shows the consent prompt first.
        Until(() => EtceteraAndroid.OpenAlert != null, "the consent prompt");
        // Answer 1 opens the privacy page and leaves the prompt up; after a cancel and 60 frames
        // it is still up, and no PlayFab login has happened.
        EtceteraAndroid.AnswerAlert(1);
        Assert.Contains("http://studio.example/privacy_legal.php", EngineLoop.OpenedUrls);
        Assert.NotNull(EtceteraAndroid.OpenAlert);
        EtceteraAndroid.CancelAlert();
        Frames(60);
        Assert.NotNull(EtceteraAndroid.OpenAlert);
        Assert.Null(PlayFabServerStandIn.LoggedInPlayFabId);

        // Only the accept button lets the boot reach the menu. A second boot on the same data then
        // reaches it with no showAlert recorded, so the answer is kept.
        EtceteraAndroid.AnswerAlert(GameStart.AcceptButton);
        Assert.True(GameStart.RunUntilScene(GameScenes.MENU));
        Boot(DataDir);
        Assert.True(GameStart.RunUntilScene(GameScenes.MENU));
        Assert.DoesNotContain(EtceteraAndroid.Recorded, r => r.StartsWith("showAlert"));
    }

    [Fact]
    public void NewPlayerGetsAccountAndProfileAndReturningPlayerGetsItBack()
    {
        BootToGame();
        string id = PlayFabServerStandIn.LoggedInPlayFabId;
        // A new player's only linked id is the Android device id.
        Assert.Equal(new[] { PlayFabServerStandIn.AndroidIds }, PlayFabServerStandIn.LinkedIds().Keys);
        HatchStarterFish();
        OpenStoreTab("decorate");
        Buy("decoration_castle");
        // Waits for both the castle in the tank and the coins it cost, then for the save, before
        // taking the profile to compare.
        Until(() => GameSave.TankItems.GetObjects().Count == 1 && GameSave.GetCurrency("CN") == 300, "the castle in the tank");
        UntilSaved();
        string profile = Profile();

        BootToMenu();
        Assert.Equal(id, PlayFabServerStandIn.LoggedInPlayFabId);
        Assert.Equal(profile, Profile());
        // The same account comes back with the same profile, and the server folder holds one data
        // file besides index.json.
        Assert.Single(Directory.GetFiles(PlayFabServerStandIn.DataFolder), f => !f.EndsWith("index.json"));

        Tap("Canvas/MenuView/ResetGameButton");
        // The server balance is already 0 while the "New Village" alert shows, before Button0 is
        // tapped. The tap then reloads through the loading scene to the menu, and playing makes a
        // new profile with 500 coins and an empty tank.
        Until(() => AlertTitle() == "New Village", "the menu's reset");
        Assert.Equal(0, PlayFabServerStandIn.GetBalance("CN"));
        Tap(Alert + "Button0");
        Assert.True(GameStart.RunUntilScene(GameScenes.LOADING) && GameStart.RunUntilScene(GameScenes.MENU), "the reset did not reload the menu");
        Play();
        Until(() => PlayFabServerStandIn.GetBalance("CN") == 500 && GameSave.TankItems.GetObjects().Count == 0, "a new profile");
    }

    [Fact]
    public void NewerVersionOffersUpdateTooOldMustUpdateAndShutdownStopsLoadingWithItsMessage()
    {
        // With this currentVersionGP the update is optional: Button0 opens the store page, and
        // loading still reaches the menu without quitting.
        BootWithTitleData("currentVersionGP", "99000000");
        Until(() => AlertTitle() == "Older Version!", "the optional update alert");
        Tap(Alert + "Button0");
        Assert.Contains(EngineLoop.OpenedUrls, u => u.StartsWith("https://play.google.com/store/apps/details?id="));
        Assert.True(GameStart.RunUntilScene(GameScenes.MENU));
        Assert.False(EngineLoop.QuitRequested);

        // With this minVersionGP the alert blocks. After 300 frames the menu is still not reached,
        // and Button0 opens the store and quits.
        BootWithTitleData("minVersionGP", "99000000");
        Until(() => AlertTitle() == "Unsupported Version!", "the update alert");
        Frames(300);
        Assert.NotEqual(GameScenes.MENU, GameStart.CurrentScene);
        Tap(Alert + "Button0");
        Assert.Contains(EngineLoop.OpenedUrls, u => u.StartsWith("https://play.google.com/store/apps/details?id="));
        Assert.True(EngineLoop.QuitRequested);

        // shutdownGP "false" lets loading go on. "true" shows its message and link and holds
        // loading back; TextButton1 then opens the link and quits.
        BootWithTitleData("shutdownGP", "false");
        Assert.True(GameStart.RunUntilScene(GameScenes.MENU));

        BootWithTitleData("shutdownGP", "true", "shutdownMessageGP", "Back soon", "shutdownLinkGP", "http://status.example/", "shutdownLinkNameGP", "Status");
        Until(() => AlertTitle() == "Game Unavailable", "the shutdown alert");
        Assert.Equal("Back soon", GameObject.Find(Alert + "Message").GetComponent<Text>().text);
        Frames(300);
        Assert.NotEqual(GameScenes.MENU, GameStart.CurrentScene);
        Tap(Alert + "TextButton1");
        Assert.Contains("http://status.example/", EngineLoop.OpenedUrls);
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void OptionsResetAsksTwiceThenWipesTheProfileAndStartsOver()
    {
        BootToGame();
        string id = PlayFabServerStandIn.LoggedInPlayFabId;
        OpenOptions();
        // Button1 cancels at either step and keeps the 500 coins on the server. Button0 twice
        // wipes the balance to 0; the restart keeps the same PlayFab id, counts one reset, and
        // starts the tutorial again with a new 500-coin profile.
        Tap(Options + "ResetButton");
        Assert.Equal("Warning", AlertTitle());
        Tap(Alert + "Button1");
        Tap(Options + "ResetButton");
        Tap(Alert + "Button0");
        Assert.Equal("Last Chance!", AlertTitle());
        // Queued behind the first warning, it comes back at the size it asked for.
        Assert.Equal(500f, AlertPop.Instance.transform.Find("Window").GetComponent<RectTransform>().sizeDelta.y);
        Tap(Alert + "Button1");
        Frames(30);
        Assert.Equal(500, PlayFabServerStandIn.GetBalance("CN"));

        Tap(Options + "ResetButton");
        Tap(Alert + "Button0");
        Tap(Alert + "Button0");
        Until(() => AlertTitle() == "Success", "the reset's success");
        Assert.Equal(0, PlayFabServerStandIn.GetBalance("CN"));
        Tap(Alert + "Button0");
        Assert.True(GameStart.RunUntilScene(GameScenes.MENU), "the restart did not reach the menu");
        Assert.Equal(id, PlayFabServerStandIn.LoggedInPlayFabId);
        Assert.Equal(1, GameSave.ResetsCountLifetime);
        Play();
        Until(() => PlayFabServerStandIn.GetBalance("CN") == 500, "a new profile");
        Assert.Equal(TutorialStepData.TutorialState.Active, GameSave.GetTutorialState(TutorialStepId.PlaceEggs));
    }

    [Fact]
    public void OnlyAPlayerListedInAllowClearCanWipeAProfile()
    {
        BootToGame();
        OpenOptions();
        // While allow_clear does not list this player, the admin button opens nothing within 30
        // frames.
        Tap(Options + "AdminResetButton");
        Frames(30);
        Assert.False(Shown("Canvas/Menus/ResetProfileMenu"));

        string id = PlayFabServerStandIn.LoggedInPlayFabId;
        // Two entries joined by ';', with this player's id second; the game is restarted before
        // the button is tried again.
        TitleData["allow_clear"] = "0000000000000000;" + id;
        RestartGameAfter(TimeSpan.Zero);
        OpenOptions();
        Tap(Options + "AdminResetButton");
        Until(() => Shown("Canvas/Menus/ResetProfileMenu/ClearButton"), "the profile wipe menu");
        // The wipe menu starts with the player's own id, and clearing removes both the coins and
        // the tutorialSteps user data.
        Assert.Equal(id, GameObject.Find("Canvas/Menus/ResetProfileMenu/IdField").GetComponent<InputField>().text);
        Tap("Canvas/Menus/ResetProfileMenu/ClearButton");
        Until(() => AlertTitle() == "Success", "the wipe's success");
        Assert.Equal(0, PlayFabServerStandIn.GetBalance("CN"));
        Assert.Null(PlayFabServerStandIn.GetUserData("tutorialSteps"));
    }

    [Fact]
    public void FacebookLoginLinksSharesAndLogoutUnlinksLocksSavingAndAsksRestart()
    {
        BootToMenu();
        Tap("Canvas/MenuView/FacebookButton");
        // Logging in from the menu links the Facebook id to this account and hides the button.
        Until(() => PlayFabServerStandIn.LinkedIds().ContainsKey(PlayFabServerStandIn.FacebookIds), "the Facebook link");
        Assert.False(Shown("Canvas/MenuView/FacebookButton"));

        Play();
        Until(() => PlayFabServerStandIn.GetBalance("CN") == 500, "the new profile");
        OpenStoreTab("research");
        Buy("research_icon_environment0");
        // A research purchase offers a share button, which calls FB's ShareLink with a cdn.example
        // link.
        Until(() => Shown("StorePurchasePopup/ShareButton"), "the purchase popup's share button");
        Tap("StorePurchasePopup/ShareButton");
        Assert.Contains(FB.Recorded, r => r.StartsWith("ShareLink http://cdn.example/"));
        Tap("StorePurchasePopup/CloseButton");
        Assert.False(Shown("StorePurchasePopup"));

        OpenOptions();
        // Logout unlinks Facebook and asks for a restart. A pause tapped afterwards is still
        // unsaved 200 frames later, because settings still hold paused false, and Button0 quits.
        Tap(Options + "FacebookLogoutButton");
        Until(() => AlertTitle() == "Please Restart...", "the restart request");
        Assert.False(PlayFabServerStandIn.LinkedIds().ContainsKey(PlayFabServerStandIn.FacebookIds));
        Tap(Options + "PauseButton");
        Frames(200);
        Assert.Contains("\"paused\":false", PlayFabServerStandIn.GetUserData("settings"));
        Tap(Alert + "Button0");
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void FacebookAccountClaimedElsewhereOffersResumeOrOverride()
    {
        BootToMenu();
        Tap("Canvas/MenuView/FacebookButton");
        Until(() => PlayFabServerStandIn.LinkedIds().ContainsKey(PlayFabServerStandIn.FacebookIds), "the Facebook link");
        string first = PlayFabServerStandIn.LoggedInPlayFabId;

        // A second phone on the same server gets its own account. Tapping Facebook there finds the
        // id linked elsewhere and offers Resume or Override.
        NewProcess(OtherDevice(OtherDir));
        Assert.True(GameStart.BootToMenu(OtherDir));
        string second = PlayFabServerStandIn.LoggedInPlayFabId;
        Assert.NotEqual(first, second);
        Tap("Canvas/MenuView/FacebookButton");
        Until(() => Shown("Canvas/Menus/FacebookLoginMenu/ResumeButton"), "the override prompt");
        // Resume keeps this phone's account and moves the Facebook link to it.
        Tap("Canvas/Menus/FacebookLoginMenu/ResumeButton");
        Until(() => PlayFabServerStandIn.LinkedIds(second).ContainsKey(PlayFabServerStandIn.FacebookIds), "the link moved here");

        // Facebook keeps its session on the first phone: a new start loads the account that holds the link now.
        BootToMenu();
        Assert.True(FB.IsLoggedIn);
        Assert.Equal(second, PlayFabServerStandIn.LoggedInPlayFabId);

        // Override on a third phone reboots through the loading scene into the account that holds
        // the link, with store items loaded. A later start on that phone logs into that account
        // directly.
        NewProcess(OtherDevice(ThirdDir));
        Assert.True(GameStart.BootToMenu(ThirdDir));
        Assert.NotEqual(second, PlayFabServerStandIn.LoggedInPlayFabId);
        Tap("Canvas/MenuView/FacebookButton");
        Until(() => Shown("Canvas/Menus/FacebookLoginMenu/OverrideButton"), "the override prompt");
        Tap("Canvas/Menus/FacebookLoginMenu/OverrideButton");
        Until(() => AlertTitle() == "Rebooting...", "the reboot notice");
        Tap(Alert + "Button0");
        Assert.True(GameStart.RunUntilScene(GameScenes.LOADING));
        Until(() => PlayFabServerStandIn.LoggedInPlayFabId == second && GameStart.CurrentScene == GameScenes.MENU, "the reboot into the Facebook account");
        Assert.NotEmpty(DataStorage.StoreItems);

        NewProcess(ThirdDir);
        Assert.True(GameStart.BootToMenu(ThirdDir));
        Assert.Equal(second, PlayFabServerStandIn.LoggedInPlayFabId);
    }

    [Fact]
    public void GooglePlaySignInAtStartUnlessTurnedOffAndAchievementsButtonSignsInOrOpensTheList()
    {
        Boot(DataDir);
        // Set before the consent, so the first start skips the automatic sign-in.
        PlayerPrefs.SetInt("shouldTryToSignIn", 0);
        GameStart.AcceptConsent();
        Assert.True(GameStart.RunUntilScene(GameScenes.MENU));
        Play();
        Assert.False(GooglePlayGameServicesManager.SignedIn);

        OpenOptions();
        // When signed out, the achievements button signs in; when signed in, it opens the list,
        // which is seen here in the log. The handler is removed in finally because
        // EngineLoop.Logged is static and would otherwise keep it past this test.
        Tap(Options + "GooglePlay/AchievementsButton");
        Until(() => GooglePlayGameServicesManager.SignedIn, "the sign-in");
        List<string> logged = new List<string>();
        Action<string, string> log = (level, message) => logged.Add(message);
        EngineLoop.Logged += log;
        try { Tap(Options + "GooglePlay/AchievementsButton"); }
        finally { EngineLoop.Logged -= log; }
        Assert.Contains(logged, m => m.StartsWith("Social.ShowAchievementsUI"));

        // After a sign-in, a new boot signs in at start.
        BootToMenu();
        Assert.True(GooglePlayGameServicesManager.SignedIn);
    }

    [Fact]
    public void OptionsToggleSoundAndPauseKeptOverRestartAndOpenSupportEulaAndLanguage()
    {
        BootToGame();
        OpenOptions();
        // Turning music and sound off and pausing sets both mixer volumes to -100 and saves paused
        // true to the server. After a restart, the mixer, the pause and the music toggle keep
        // those values.
        Touch(Options + "MusicToggle");
        Touch(Options + "SoundToggle");
        Tap(Options + "PauseButton");
        AssertMixerOff();
        Until(() => PlayFabServerStandIn.GetUserData("settings").Contains("\"paused\":true"), "the settings saved");

        BootToMenu();
        Play();
        AssertMixerOff();
        Assert.True(GameSave.Settings.paused);
        OpenOptions();
        Assert.False(GameObject.Find(Options + "MusicToggle").GetComponent<Toggle>().isOn);
        // Unpausing is saved, and PauseCount is then 1.
        Tap(Options + "PauseButton");
        Until(() => PlayFabServerStandIn.GetUserData("settings").Contains("\"paused\":false"), "the unpause saved");
        Assert.Equal(1, GameSave.PauseCount);

        // Support opens a mail link carrying the player's PlayFab id; the EULA button opens the
        // privacy page.
        Tap(Options + "SupportButton");
        Assert.Contains(EngineLoop.OpenedUrls, u => u.StartsWith("mailto:support@helpdesk.example?subject=") && u.Contains(PlayFabServerStandIn.LoggedInPlayFabId));
        Tap(Options + "EulaButton");
        Assert.Equal("http://studio.example/privacy_legal.php", EngineLoop.OpenedUrls.Last());
        // The language is set to Deutsch so the English button has a change to make. English is
        // restored in finally because LocalizationManager's language outlives the test.
        I2.Loc.LocalizationManager.CurrentLanguage = "Deutsch";
        try
        {
            Tap(Options + "Language_English");
            Assert.Equal("English", I2.Loc.LocalizationManager.CurrentLanguage);
        }
        finally { I2.Loc.LocalizationManager.CurrentLanguage = "English"; }
    }

    static void AssertMixerOff()
    {
        // Reads both exposed volumes from the SoundController's mixer; each must exist and be
        // -100.
        UnityEngine.Audio.AudioMixer mixer = UnityEngine.Object.FindObjectOfType<SoundController>().m_MainMixer;
        float music, sfx;
        Assert.True(mixer.GetFloat("Music_Vol", out music));
        Assert.True(mixer.GetFloat("SFX_Vol", out sfx));
        Assert.Equal(-100f, music);
        Assert.Equal(-100f, sfx);
    }
}
