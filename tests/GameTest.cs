using System;
using System.IO;
using System.Reflection;
using Start;
using UnityEngine;
using Xunit;

// The engine and the stand-ins are one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A test runs the program as the start joins it: a fresh data folder, the start's builders, the
/// consent accepted, the menu reached; the player's taps are delivered as the event system delivers
/// them (Button.onClick, the pointer and drag handlers).
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public virtual void Dispose()
    {
        EngineLoop.Reset(DataDir);
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }

    protected void BootToMenu()
    {
        NewProcess(DataDir);
        Assert.True(GameStart.BootToMenu(DataDir), "the boot did not reach the menu");
    }

    /// <summary>The program started again in a new process on that data folder.</summary>
    protected static void Boot(string dataDir)
    {
        NewProcess(dataDir);
        GameStart.Boot(dataDir);
    }

    /// <summary>
    /// The tests share one process, so what a new process would start afresh is reset here: the ad
    /// system's run-wide statics, the old campaigns' handlers (EventTriggered's only subscribers),
    /// billing's and Google Play Games' once-per-run flags, and the destroyed world's handlers on
    /// the game's static events, once the old world is gone.
    /// </summary>
    protected static void NewProcess(string dataDir)
    {
        EngineLoop.Reset(dataDir);
        const BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic;
        typeof(VeltaliaAdSystem).GetField("s_campaignsSave", statics).SetValue(null, new AdCampaignsSave());
        typeof(VeltaliaAdSystem).GetField("s_adControl", statics).SetValue(null, new VeltaliaAdSystem.AdControlDefinition());
        typeof(EventManager.System).GetField("EventTriggered", statics).SetValue(null, null);
        typeof(GooglePlayStore).GetField("initted", statics).SetValue(null, false);
        foreach (string flag in new[] { "m_bInitted", "m_bSignedIn" })
            typeof(GooglePlayGameServicesManager).GetField(flag, statics).SetValue(null, false);
        foreach (Type events in typeof(EventManager).GetNestedTypes())
            foreach (FieldInfo f in events.GetFields(statics | BindingFlags.Public))
                if (f.GetValue(null) is Delegate d)
                    foreach (Delegate h in d.GetInvocationList())
                        if (h.Target is UnityEngine.Object o && o == null) f.SetValue(null, Delegate.Remove((Delegate)f.GetValue(null), h));
    }

    /// <summary>Boot, then the menu's Play button into the aquarium.</summary>
    protected void BootToGame()
    {
        BootToMenu();
        Tap("Canvas/MenuView/PlayButton");
        Assert.True(GameStart.RunUntilScene(GameScenes.GAME), "Play did not reach the aquarium");
    }

    /// <summary>Title data keys served over the files at each RestartGameAfter (the boot's reset clears the server's own).</summary>
    protected readonly System.Collections.Generic.Dictionary<string, string> TitleData = new System.Collections.Generic.Dictionary<string, string>();

    /// <summary>The app closed (once its pending save is sent) and started again on the same data after `later` of server time, then Play.</summary>
    protected void RestartGameAfter(TimeSpan later)
    {
        Until(() => !SaveController.ShouldSave() && !SaveController.IsSaving, "the pending save sent before closing");
        TimeSpan offset = PlayFab.PlayFabServerStandIn.TimeOffset + later;
        Boot(DataDir);
        PlayFab.PlayFabServerStandIn.TimeOffset = offset;
        foreach (var kv in TitleData) PlayFab.PlayFabServerStandIn.TitleDataOverrides[kv.Key] = kv.Value;
        EngineLoop.RunUntil(() => Prime31.EtceteraAndroid.OpenAlert != null || GameStart.CurrentScene == GameScenes.MENU, 3000);
        if (Prime31.EtceteraAndroid.OpenAlert != null) Prime31.EtceteraAndroid.AnswerAlert(GameStart.AcceptButton);
        Assert.True(GameStart.RunUntilScene(GameScenes.MENU), "the restart did not reach the menu");
        Tap("Canvas/MenuView/PlayButton");
        Assert.True(GameStart.RunUntilScene(GameScenes.GAME), "Play did not reach the aquarium");
    }

    /// <summary>
    /// A returning player's tutorial in the server save (read at the next start): every step
    /// Complete but `step`, which gets `state`.
    /// </summary>
    protected static void SetServerTutorial(TutorialStepId step, TutorialStepData.TutorialState state)
    {
        PlayFab.ServerPlayer player = PlayFab.PlayFabServerStandIn.GetPlayer();
        Newtonsoft.Json.Linq.JObject steps = Newtonsoft.Json.Linq.JObject.Parse(player.Data["tutorialSteps"].Value);
        foreach (Newtonsoft.Json.Linq.JToken s in steps["Steps"])
            s["State"] = (int)((TutorialStepId)(int)s["Id"] == step ? state : TutorialStepData.TutorialState.Complete);
        player.Data["tutorialSteps"].Value = steps.ToString(Newtonsoft.Json.Formatting.None);
        PlayFab.PlayFabServerStandIn.SavePlayer(player);
    }

    /// <summary>Once the new profile's tutorial is saved: every step Complete, then RestartGameAfter(later).</summary>
    protected void RestartPastTutorial(TimeSpan later)
    {
        Until(() => PlayFab.PlayFabServerStandIn.GetUserData("tutorialSteps") != null, "the tutorial saved");
        SetServerTutorial(TutorialStepId.NONE, TutorialStepData.TutorialState.Complete);
        RestartGameAfter(later);
    }

    /// <summary>Taps the button at that path as the event system does: its onClick.</summary>
    protected static void Tap(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "no object " + path);
        go.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    protected static void Frames(int n) { EngineLoop.RunFrames(n); }

    protected static void Until(Func<bool> done, string what, int maxFrames = 3000)
    {
        Assert.True(EngineLoop.RunUntil(done, maxFrames), "never happened: " + what);
    }

    /// <summary>Moves the server's clock on; the game reads it at its next GetTime.</summary>
    protected static void ServerTimePasses(TimeSpan span) { PlayFab.PlayFabServerStandIn.Advance(span); }
}
