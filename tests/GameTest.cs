using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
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

    /// <summary>Boot, then Play, then the new profile's starting coins and gems on the server.</summary>
    protected void BootToGame()
    {
        BootToMenu();
        Play();
        Until(() => PlayFab.PlayFabServerStandIn.GetBalance("CN") == GameSettings.startingCoins
            && PlayFab.PlayFabServerStandIn.GetBalance("GM") == GameSettings.startingGems, "the new profile's coins and gems");
    }

    /// <summary>The menu's Play button into the aquarium.</summary>
    protected static void Play()
    {
        Tap("Canvas/MenuView/PlayButton");
        Assert.True(GameStart.RunUntilScene(GameScenes.GAME), "Play did not reach the aquarium");
    }

    /// <summary>Title data keys served over the files at each RestartGameAfter (the boot's reset clears the server's own).</summary>
    protected readonly System.Collections.Generic.Dictionary<string, string> TitleData = new System.Collections.Generic.Dictionary<string, string>();

    /// <summary>The app closed (once its pending save is sent) and started again on the same data after `later` of server time, then Play, settled in the aquarium.</summary>
    protected void RestartGameAfter(TimeSpan later)
    {
        UntilSaved();
        TimeSpan offset = PlayFab.PlayFabServerStandIn.TimeOffset + later;
        Boot(DataDir);
        PlayFab.PlayFabServerStandIn.TimeOffset = offset;
        foreach (var kv in TitleData) PlayFab.PlayFabServerStandIn.TitleDataOverrides[kv.Key] = kv.Value;
        EngineLoop.RunUntil(() => Prime31.EtceteraAndroid.OpenAlert != null || GameStart.CurrentScene == GameScenes.MENU, 3000);
        if (Prime31.EtceteraAndroid.OpenAlert != null) Prime31.EtceteraAndroid.AnswerAlert(GameStart.AcceptButton);
        Assert.True(GameStart.RunUntilScene(GameScenes.MENU), "the restart did not reach the menu");
        Play();
        Frames(30);
    }

    /// <summary>The aquarium's fish store button into the fish store.</summary>
    protected static void EnterStore()
    {
        Tap("Canvas/GameView/FishStoreButton");
        Assert.True(GameStart.RunUntilScene(GameScenes.FISHSTORE), "the fish store did not open");
        Frames(10);
    }

    /// <summary>Until no save is pending or being sent.</summary>
    protected static void UntilSaved()
    {
        Until(() => !SaveController.ShouldSave() && !SaveController.IsSaving, "the pending save sent");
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

    /// <summary>Once the new profile's tutorial is saved: every step Complete, then RestartGameAfter(TimeSpan.Zero).</summary>
    protected void RestartPastTutorial()
    {
        Until(() => PlayFab.PlayFabServerStandIn.GetUserData("tutorialSteps") != null, "the tutorial saved");
        SetServerTutorial(TutorialStepId.NONE, TutorialStepData.TutorialState.Complete);
        RestartGameAfter(TimeSpan.Zero);
    }

    /// <summary>Taps the button at that path as the event system does: its onClick.</summary>
    protected static void Tap(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "no object " + path);
        go.GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>A touch on the object as the event system delivers it: pointer down, up, click.</summary>
    protected static void Touch(GameObject go)
    {
        Assert.True(go != null && go.activeInHierarchy, "nothing to touch");
        foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData(EventSystem.current));
        foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(new PointerEventData(EventSystem.current));
        foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData(EventSystem.current));
    }

    protected static void Touch(string path) { Touch(GameObject.Find(path)); }

    /// <summary>A drag of the object onto the target, released there.</summary>
    protected static void DragOnto(GameObject dragged, GameObject target)
    {
        PointerEventData e = new PointerEventData(EventSystem.current) { pointerDrag = dragged, dragging = true };
        foreach (IBeginDragHandler h in dragged.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(e);
        foreach (IDragHandler h in dragged.GetComponents<IDragHandler>()) h.OnDrag(e);
        foreach (IDropHandler h in target.GetComponents<IDropHandler>()) h.OnDrop(e);
        foreach (IEndDragHandler h in dragged.GetComponents<IEndDragHandler>()) h.OnEndDrag(e);
    }

    /// <summary>Whether the object at that path is in the world and active.</summary>
    protected static bool Shown(string path) { return GameObject.Find(path) != null; }

    /// <summary>The supply store on that tab, opened from the aquarium's button if it is closed.</summary>
    protected static void OpenStoreTab(string tab)
    {
        if (!UISupplyStore.Instance.IsOpen) Tap("Canvas/GameView/SupplyStoreButton");
        Toggle toggle = GameObject.Find("Canvas/SupplyStore/Tab_" + tab).GetComponent<Toggle>();
        if (!toggle.isOn) Touch(toggle.gameObject);
    }

    /// <summary>Taps the buy button of the shown store entry for that item.</summary>
    protected static void Buy(string itemId)
    {
        UnityEngine.Object.FindObjectsOfType<CurrencySpendButton>().Single(b => b.m_id == itemId && b.gameObject.activeInHierarchy).GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>Buy, then until the item is in the inventory.</summary>
    protected static void BuyUntilOwned(string itemId)
    {
        Buy(itemId);
        Until(() => GameSave.IsInventoryItemAcquired(itemId), "bought " + itemId);
    }

    protected static TankSystem Tank(string name) { return GameObject.Find("Aquarium/" + name).GetComponent<TankSystem>(); }

    /// <summary>The inventory's entry for that item, the inventory opened if the entry is not shown.</summary>
    protected static UIInventoryItem InInventory(string id)
    {
        Func<UIInventoryItem> find = () => UnityEngine.Object.FindObjectsOfType<UIInventoryItem>().FirstOrDefault(i => i.Item != null && i.Item.ItemId == id);
        if (find() == null && !UnityEngine.Object.FindObjectOfType<UIInventoryWindow>().IsOpen) Tap("Canvas/GameView/InventoryButton");
        Until(() => find() != null, id + " in the inventory");
        return find();
    }

    /// <summary>The inventory item dragged onto the tank.</summary>
    protected static void Use(string id, string tank = "MainTank") { DragOnto(InInventory(id).gameObject, Tank(tank).gameObject); }

    /// <summary>The starter eggs placed in the main tank, until their seven fish swim there.</summary>
    protected static void HatchStarterFish()
    {
        Use("supplies_eggs_common");
        Until(() => GameSave.Fish.GetObjects().Count == 7 && Tank("MainTank").NumFish == 7, "the starter fish");
    }

    protected static void Frames(int n) { EngineLoop.RunFrames(n); }

    protected static void Until(Func<bool> done, string what, int maxFrames = 3000)
    {
        Assert.True(EngineLoop.RunUntil(done, maxFrames), "never happened: " + what);
    }
}
