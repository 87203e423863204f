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
