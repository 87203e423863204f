/*
 * Drives the first loading screen by listening for load events: definitions, user, global creator,
 * Facebook SDK init, audio ready and remote title data. It turns each finished step into a share
 * of the progress bar. Once the user and definitions are loaded and the bar is full, it plays a
 * closing animation and then announces the game as loaded. Awake registers the first handlers and
 * HandleGlobalCreatorInitialized registers the rest, and most handlers remove themselves after
 * firing. OnUpdate animates the bar and status text each frame, while remote title data can halt
 * loading for an outdated version or a shutdown switch.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loading screen shown while the game's definitions, user and audio are initialized
/// </summary>
public class LoadingControl : GameScreen
{
    [SerializeField]
    Text statusText;
    [SerializeField]
    Image statusBar;

    /// <summary>
    /// Identifies this screen to the GameScreen base as the loading scene.
    /// </summary>
    public override GameScenes GameScene
    {
        get
        {
            return GameScenes.LOADING;
        }
    }

    [SerializeField]
    Animator myAnimator;

    /// <summary>
    /// pathStarted keeps OnUpdate from calling DataStorage.Load more than once; pathCompleted is
    /// set by HandleDefinitionLoaded and is one of the gates for leaving the screen.
    /// </summary>
    bool pathStarted = false;
    bool pathCompleted = false;

    /// <summary>
    /// Guards against starting waitToPlay more than once.
    /// </summary>
    bool menuStarted = false;

    [SerializeField]
    AssetBundle pathAsset;

    URLAssetPath assetPath = null;

    bool userLoaded = false;
    /// <summary>
    /// The share of the bar owned by the event-driven steps, stored already halved so it stays
    /// within 0 to 0.5; ProgressTracking supplies the other half.
    /// </summary>
    float currentProgress;
    /// <summary>
    /// When true, OnUpdate returns at once, freezing the bar and text; it is set once the menu
    /// starts, or when remote data blocks the version or shuts the game down.
    /// </summary>
    bool loadHalted = false;

    /// <summary>
    /// Grows by 3 per second; its value modulo 3 sets how many dots trail the status text.
    /// </summary>
    float currentAnimT;

    ///<summary>
    ///Addresses for assets
    ///</summary>
    string localAssetUrl = string.Empty;
    string assetReleaseUrl = string.Empty;
    string assetDevUrl = string.Empty;
    string bundleSuffix = "_and";
    /// <summary>
    /// Platform folder used when Awake builds localAssetUrl.
    /// </summary>
    string bundlePath = "android/";

    string curMessage = string.Empty;

    void Awake()
    {
        // Builds a file URL into the streaming assets AssetBundles folder; PathDownload appends
        // bundleSuffix to it.
        localAssetUrl = "file://" + Application.streamingAssetsPath + "/AssetBundles/" + bundlePath + "path";

        SetProgress(0);
        // Only these three handlers are subscribed here; the Facebook, title data and audio
        // handlers wait until the global creator is initialized.
        EventManager.Load.DefinitionLoaded += HandleDefinitionLoaded;
        EventManager.Load.UserLoaded += HandleSaveLoaded;
        EventManager.Load.GlobalCreatorInitialized += HandleGlobalCreatorInitialized;
    }

    void OnDestroy()
    {
        OnDestroyed();
        // Removes every handler, including ones that may never have been added or have already
        // removed themselves; for ordinary C# events, removing an absent handler does nothing.
        EventManager.Load.DefinitionLoaded -= HandleDefinitionLoaded;
        EventManager.Load.UserLoaded -= HandleSaveLoaded;
        EventManager.Facebook.FacebookInitialized -= HandleFacebookInitialized;
        EventManager.Cloud.CustomTitleData -= HandleCustomData;
        EventManager.Audio.SoundControllerReady -= HandleSoundSystemInitialized;
        EventManager.Load.GlobalCreatorInitialized -= HandleGlobalCreatorInitialized;
    }

    protected override void OnViewActivate()
    {
        // Looks up the bar and text by hierarchy path, replacing the serialized references;
        // OnUpdate does nothing while either is still null.
        statusText = GameObject.Find("LoadingScreen/LoadingBar/Text").GetComponent<Text>();
        statusBar = GameObject.Find("LoadingScreen/LoadingBar/Bar").GetComponent<Image>();

        curMessage = "Loading";
        statusBar.fillAmount = 0f;
    }

    void HandleGlobalCreatorInitialized()
    {
        EventManager.Game.OnLoadingControlStarted();
        // If the SDK is already initialized, the handler runs immediately instead of waiting for
        // the event.
        if (Facebook.Unity.FB.IsInitialized)
        {
            HandleFacebookInitialized();
        }
        else
        {
            // Wait for facebook init 
            EventManager.Facebook.FacebookInitialized += HandleFacebookInitialized;
        }
        EventManager.Cloud.CustomTitleData += HandleCustomData;
        EventManager.Audio.SoundControllerReady += HandleSoundSystemInitialized;
    }

    void HandleFacebookInitialized()
    {
        // Unsubscribes first so the step is counted only once; the 0.34 share adds 0.17 to
        // currentProgress.
        EventManager.Facebook.FacebookInitialized -= HandleFacebookInitialized;
        curMessage = "Loading User";
        SetProgress(0.34f, true);
    }

    void HandleSaveLoaded()
    {
        // userLoaded is one of the gates OnUpdate checks before closing the screen; it adds no
        // progress.
        EventManager.Load.UserLoaded -= HandleSaveLoaded; 
        userLoaded = true;
    }

    void HandleDefinitionLoaded()
    {
        EventManager.Load.DefinitionLoaded -= HandleDefinitionLoaded;
        // Marks the path complete and adds 0.165 to the bar; audio setup begins only after
        // definitions load.
        pathCompleted = true;
        SetProgress(0.33f, true);
        curMessage = "Definitions Loaded";
        SoundController.Initialize();
    }

    void HandleSoundSystemInitialized()
    {
        EventManager.Audio.SoundControllerReady -= HandleSoundSystemInitialized;
        // The three shares 0.34, 0.33 and 0.33 halve to 0.17 + 0.165 + 0.165, filling the
        // event-driven half up to its 0.5 cap.
        SetProgress(0.33f, true);
        curMessage = "Audio Initialized";
    }

    void EverythingLoaded()
    {
        // Called from waitToPlay once the closing animation reaches Closed; it notifies GameSave
        // and then raises the game-loaded event.
        GameSave.EverythingLoaded();
        DebugTool.Log("Loaded!");
        curMessage = "Loaded!";
        EventManager.Load.OnGameLoaded();
    }

    void SetProgress(float i, bool add = false)
    {
        // i is a fraction of the event-driven half: add accumulates and otherwise replaces; e.g.
        // SetProgress(0.34f, true) from 0.165 gives 0.335.
        if (add)
        {
            currentProgress += i * 0.5f;
        }
        else
        {
            currentProgress = i * 0.5f;
        }

        // Caps the event-driven half at 0.5, so this part cannot push targetUpdate in OnUpdate
        // past 1.
        if (currentProgress > 0.5f)
        {
            currentProgress = 0.5f;
        }
    }

    /// <summary>
    /// Selects the URL of the asset path file and resets the progress
    /// </summary>
    void PathDownload(bool useLocal)
    {
        // Starts from the local URL; the release or development URL is chosen only when useLocal
        // is false, based on DataStorage.IsRelease.
        string assetUrl = localAssetUrl;
        if (useLocal)
        {
            DebugTool.Log("Using local bundles");
        }
        else if (DataStorage.IsRelease)
        {
            DebugTool.Log("Using release bundles");
            assetUrl = assetReleaseUrl;
        }
        else
        {
            DebugTool.Log("Using development bundles");
            assetUrl = assetDevUrl;
        }
        assetUrl += bundleSuffix;
        DebugTool.Log("download path file from: \"" + assetUrl + "\"");

        // Marks the path as started but not completed, so OnUpdate will not call DataStorage.Load
        // and the screen cannot close until HandleDefinitionLoaded runs.
        pathStarted = true;
        pathCompleted = false;

        currentProgress = 0;
        SetProgress(0);
        curMessage = "Checking version";
    }

    /// <summary>
    /// Drives the initial loading of data and the progress display
    /// </summary>
    protected override void OnUpdate()
    {
        // Nothing runs until OnViewActivate has found the bar and text, and everything stops once
        // loadHalted is set.
        if(loadHalted || statusBar == null || statusText == null)
        {
            return;
        }

        // Starts loading stored data once, only if it exists and no path load has begun or
        // finished.
        if (!pathCompleted && !pathStarted && DataStorage.Exists())
        {
            pathStarted = true;
            DataStorage.Load();
        }

        // The target is the event-driven half plus half of the tracked job progress; e.g.
        // currentProgress 0.335 and job progress 0.4 give 0.535.
        float targetUpdate = currentProgress + ProgressTracking.GetProgress(true) * 0.5f;
        if (targetUpdate > statusBar.fillAmount)
        {
            // Fills toward the target at one full bar per second; the check below snaps any
            // overshoot back, which is how fillAmount reaches exactly 1.
            statusBar.fillAmount += Time.deltaTime * 1f;
        }

        if (statusBar.fillAmount > targetUpdate)
        {
            statusBar.fillAmount = targetUpdate;
        }

        // All gates must hold: user loaded, definitions loaded and bar full; menuStarted and
        // loadHalted make this fire once and freeze further updates.
        if (userLoaded && pathCompleted && statusBar.fillAmount == 1 && !menuStarted)
        {
            menuStarted = true;
            StartCoroutine(waitToPlay());
            loadHalted = true;
        }
        string curJob = ProgressTracking.GetCurrentJob();
        // Shows the tracked job name when one exists and otherwise the last step message; dots are
        // added only while the target is below 1.
        if (targetUpdate != 1)
        {
            currentAnimT += Time.deltaTime * 3;
            string toText = string.Empty;
            if (string.IsNullOrEmpty(curJob))
            {
                toText = curMessage;
            }
            else
            {
                toText = curJob;
            }
            // Dot count follows currentAnimT % 3: e.g. 1.4 gives two passes and so two dots, so 0
            // to 3 dots repeat every second.
            for (int i = 0; i < currentAnimT % 3; i++)
            {
                toText += ".";
            }
            statusText.text = toText;
        }
        else
        {
            if (string.IsNullOrEmpty(curJob))
            {
                statusText.text = curMessage;
            }
            else
            {
                statusText.text = curJob;
            }
        }
    }

    /// <summary>
    /// Waits for the closing animation to finish before continuing
    /// </summary>
    IEnumerator waitToPlay()
    {
        myAnimator.SetBool("Loaded", true);
        // Polls each frame until layer 0 of the animator is in the Closed state, so the screen is
        // hidden before the game-loaded event.
        while (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Closed"))
        {
            yield return null;
        }
        EverythingLoaded();
    }

    void HandleCustomData(Dictionary<string, string> values)
    {
        var platform = "FB";
        // The second assignment wins, so every key below uses the GP suffix.
        platform = "GP";

        bool shouldShutdown = false;

        
        // Three remote checks follow, each keyed by a name plus the platform suffix: minimum
        // version, current version and a shutdown switch.
        var key = "minVersion" + platform;

        // Detect old version, warn to update
        if (values.ContainsKey(key))
        {
            var versionstring = values[key];
            var newestversion = 0;
            // An unparsable value leaves newestversion at 0.
            int.TryParse(versionstring, out newestversion);
            if(DataStorage.VersionBundle < newestversion)
            {
                // Below the minimum version, loading halts; in the alert's callback, button 0
                // opens the store page before quitting.
                shouldShutdown = true;
                loadHalted = true;

                AlertPop.Show("VersionError", "Unsupported Version!", "Uh oh! Looks like your game is outdated. Update now to keep playing?",
                    new string[] { "" , ""}, (id, button) =>
                    {
                        if(button == 0)
                        {
                            Application.OpenURL("https://play.google.com/store/apps/details?id=com.alterel.fishtycoon2");
                        }
                        // Quits whichever button is pressed.
                        Application.Quit();
                    }, true, AlertType.NoScroll, 400);
            }
        }


        key = "currentVersion" + platform;

        // Detect old version, warn to update
        if (values.ContainsKey(key) && !shouldShutdown)
        {
            var versionstring = values[key];
            var newestversion = 0;
            int.TryParse(versionstring, out newestversion);
            if (DataStorage.VersionBundle < newestversion)
            {
                AlertPop.Show("VersionError", "Older Version!", "A new update is available! Get it now?",
                    new string[] { "", "" }, (id, button) =>
                    {
                        if (button == 0)
                        {
                            Application.OpenURL("https://play.google.com/store/apps/details?id=com.alterel.fishtycoon2");
                        }
                    }, true, AlertType.NoScroll, 400);
            }
        }

        // Detect killswitch
        key = "shutdown" + platform;
        // Checked regardless of the version results, so a shutdown alert can appear alongside a
        // version alert.
        if (values.ContainsKey(key))
        {
            bool letShutDown = false;
            // bool.TryParse accepts true or false in any letter case; anything else leaves
            // letShutDown false.
            bool.TryParse(values[key], out letShutDown);
            if (letShutDown)
            {
                // Halts loading; the message, link and link label come from optional keys, with
                // defaults.
                loadHalted = true;
                // Set shut down reason and shutdown link
                string reason = string.Empty;
                string link = string.Empty;
                string linkName = "Link";
                key = "shutdownMessage" + platform;
                if (values.ContainsKey(key))
                {
                    reason = values[key];
                }
                else
                {
                    reason = "Sorry! The game services are unavailable!";
                }
                key = "shutdownLink" + platform;
                if (values.ContainsKey(key))
                {
                    link = values[key];
                }
                key = "shutdownLinkName" + platform;
                if (values.ContainsKey(key))
                {
                    linkName = values[key];
                }
                // Without a link, the alert gets no button labels and quits on any response; with
                // one, button 1 opens the link before quitting.
                if (string.IsNullOrEmpty(link))
                {
                    AlertPop.Show("Shutdown", "Game Unavailable", reason,
                        null, (id, but) =>
                        {
                            Application.Quit();
                        }, true, AlertType.NoScroll, 400);
                }
                else
                {
                    AlertPop.Show("Shutdown", "Game Unavailable", reason,
                        new string[] { "Okay", linkName }, (id, but) =>
                        {
                            if (but == 1)
                            {
                                Application.OpenURL(link);
                            }
                            Application.Quit();
                        }, true, AlertType.NoScroll, 400);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing on the loading screen.
    /// </summary>
    void BackButtonPressed()
    {

    }
}
