using System;
using System.IO;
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
        Assert.True(GameStart.BootToMenu(DataDir), "the boot did not reach the menu");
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
        GameStart.Boot(DataDir);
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
