/*
 * Keeps one scene-surviving instance that holds the game's loaded definitions: main control,
 * audio, store items, achievements, settings, fish parts, daily rewards and tasks. Static getters
 * read these through the instance and fall back to defaults when no instance exists. Awake
 * registers the instance and reads the streaming-assets version file. A later call to Load runs
 * the Download coroutine, which fetches bundles, parses JSON text assets in a fixed order, sets
 * Loaded and raises the definitions-loaded event. Other static methods patch the stored
 * definitions from remote title data, store catalogs and SKU queries, writing through the same
 * shared instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using Newtonsoft.Json;
using SwrveUnity.ResourceManager;
using System.Linq;
using PlayFab.ClientModels;

public class DataStorage : MonoBehaviour
{
	#region Static
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; every static accessor reads through it, so a second
	/// instance's Awake replaces the first as the target.
	/// </summary>
	static private DataStorage s_instance = null;	
	
	#endregion
	
	#region Members
	
	private int versionBundle;		//the listed version (doesn't necessarily equate memory bundle version)

	[SerializeField] private bool loaded = false;
	
	#endregion
	
	#region Properties

    /// <summary>
    /// Started in Awake, then told in Download to expect seven steps, each bracketed by StartQuery
    /// and FinishQuery.
    /// </summary>
    MultiProgressTracker progressTracker = new MultiProgressTracker();

    public static bool Exists() { return s_instance != null; }

	/// <summary>
	/// Packed form of the version text worked out by HandleVersion; it is 0 until a three-part
	/// version parses, and 0 when no instance exists.
	/// </summary>
	public static int VersionBundle { get { return s_instance == null ? 0 : s_instance.versionBundle; } }
	
	private string versionString = string.Empty;
	/// <summary>
	/// Raw text of Version.txt; it stays empty if the file read fails.
	/// </summary>
	public static string VersionString { get { return s_instance == null ? "0.0.0" : s_instance.versionString; } }
	
	public static int SaveVersion { get { return 1; } }
	
	/// <summary>
	/// Becomes true only at the very end of Download, after all seven steps have run.
	/// </summary>
	public static bool Loaded { get { return s_instance == null ? false : s_instance.loaded; } }
	
	/// <summary>
	/// Whether or not this is deployment build
	/// </summary>
	public static bool IsRelease
	{
		get
		{
			// Returns true unconditionally; no build setting is consulted.
			return true;
		}
	}
	
	[SerializeField] private MainControlDefinition mainControl = new MainControlDefinition();
	public static MainControlDefinition MainControl { get { return s_instance == null ? null : s_instance.mainControl; } }
	
	[SerializeField] private List<StoreItemDefinition> iaps = new List<StoreItemDefinition>();
	/// <summary>
	/// With no instance, a fresh empty list is returned on each call, so anything added to it is
	/// not kept.
	/// </summary>
	public static List<StoreItemDefinition> StoreItems { get { return s_instance == null ? new List<StoreItemDefinition>() : s_instance.iaps; } }

    /// <summary>
    /// For each stored item, the first update with the same id and a non-null price map wins. The
    /// map's first key becomes the currency and its price, cast to int, becomes the cost. Tab is
    /// set to tabName and sort to the update's position in the list, so the third update gives sort
    /// 2. Items with no match are left untouched. Download replaces the whole list at its
    /// store-items step, so patches applied before that step are lost.
    /// </summary>
    public static void UpdateStoreItems(string tabName, List<PlayFab.ClientModels.StoreItem> itemUpdates) {
        for (int a = 0; a < s_instance.iaps.Count; ++a) {
            for (int b = 0; b < itemUpdates.Count; ++b) {
                if (s_instance.iaps[a].id == itemUpdates[b].ItemId && itemUpdates[b].VirtualCurrencyPrices != null) {
                    List<string> keyList = new List<string>(itemUpdates[b].VirtualCurrencyPrices.Keys);
                    // An empty price map still counts as the match: tab and sort are set and the
                    // search stops, but currency and cost keep their old values.
                    if (keyList.Count > 0) {
                        s_instance.iaps[a].currency = keyList[0];
                        s_instance.iaps[a].cost = (int)itemUpdates[b].VirtualCurrencyPrices[keyList[0]];
                    }
                    s_instance.iaps[a].tab = tabName;
                    s_instance.iaps[a].sort = b;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Copies each SKU's display price, currency code and numeric amount onto the store item with
    /// the same id. There is no break, so when two SKUs share a productId, the later one's values
    /// are kept.
    /// </summary>
    public static void UpdateStoreIAPs(List<GoogleSkuInfo> skus) {
        for (int a = 0; a < s_instance.iaps.Count; ++a) {
            for (int b = 0; b < skus.Count; ++b) {
                if (s_instance.iaps[a].id == skus[b].productId) {
                    s_instance.iaps[a].realMoneyCost = skus[b].price;
                    s_instance.iaps[a].realCurrency = skus[b].priceCurrencyCode;
                    // priceAmountMicros is in millionths of the currency unit: 4990000 gives 4.99.
                    s_instance.iaps[a].realAmount = skus[b].priceAmountMicros / 1000000f;
                }
            }
        }
    }

	/// <summary>
	/// Linear search that returns the first item whose id equals the argument exactly
	/// (case-sensitive), or null when none does.
	/// </summary>
	public static StoreItemDefinition GetStoreItem(string id)
	{
		if (StoreItems == null)
			return null;
		
		for (int i=0; i<StoreItems.Count; i++)
		{
			if(StoreItems[i].id == id)
				return StoreItems[i];
		}
		return null;
	}
	
	[SerializeField] private List<AchievementDefinition> achievements = new List<AchievementDefinition>();
	public static List<AchievementDefinition> Achievements { get { return s_instance == null ? new List<AchievementDefinition>() : s_instance.achievements; } }
	
	/// <summary>
	/// Same first-match linear lookup as GetStoreItem, run over the achievement list.
	/// </summary>
	public static AchievementDefinition GetAchievement(string achivement)
	{
		if (Achievements == null)
			return null;
		
		for (int i=0; i<Achievements.Count; i++)
		{
			if(Achievements[i].id == achivement)
				return Achievements[i];
		}
		return null;
	}
	
	
	[SerializeField] private AudioDefinitions audios = new AudioDefinitions();
	public static AudioDefinitions Audios { get { return s_instance == null ? null : s_instance.audios; } }
	
	
	[SerializeField] private SettingsDefinition settings = new SettingsDefinition();
	public static SettingsDefinition Settings { get { return s_instance == null ? null : s_instance.settings; } }

	/// <summary>
	/// Writes the current settings as JSON under the settings_key preference; does nothing when no
	/// instance exists.
	/// </summary>
	public static void SaveSettings()
	{
		if(s_instance == null)
			return;
		string settingsStr = JsonConvert.SerializeObject(s_instance.settings);
		PlayerPrefs.SetString("settings_key", settingsStr);
	}

    /// <summary>
    /// These three are private and not marked for serialization, so only the static loaders below
    /// fill them; until then they hold empty default objects.
    /// </summary>
    private FishDefs m_fishDefs = new FishDefs();
    public static FishDefs FishDefs {  get { return s_instance == null ? null : s_instance.m_fishDefs; } }

    private DailyRewardsConfig m_dailyRewards = new DailyRewardsConfig();
    public static DailyRewardsConfig DailyRewardsDef { get { return s_instance == null ? null : s_instance.m_dailyRewards; } }

    private TaskSystemConfig m_taskSystemConfig = new TaskSystemConfig();
    public static TaskSystemConfig TaskSystemDef { get { return s_instance == null ? null : s_instance.m_taskSystemConfig; } }

    /// <summary>
    /// Replaces the daily rewards or task config only when its key is present, so a missing key
    /// keeps the previous object. An instance must exist, since s_instance is used without a check.
    /// </summary>
    public static void LoadFromTitleData(Dictionary<string, string> values)
    {
        if (values.ContainsKey("dailyRewards"))
        {
            s_instance.m_dailyRewards = JsonConvert.DeserializeObject<DailyRewardsConfig>(values["dailyRewards"]);
        }

        if (values.ContainsKey("tasks"))
        {
            s_instance.m_taskSystemConfig = JsonConvert.DeserializeObject<TaskSystemConfig>(values["tasks"]);
        }      
    }

    /// <summary>
    /// Builds new body and fin arrays from attributes named body0 through body20 and fin0 through
    /// fin20; the 21 comes from GameSettings.fishNumBodyTypes and fishNumFinTypes. The arrays are
    /// assigned onto the existing FishDefs object, so callers already holding that object see the
    /// new parts.
    /// </summary>
    public static void LoadFishDefsFromSwrveResource(SwrveResource res)
    {
        List<FishPartDef> bodies = new List<FishPartDef>();
        for (int i = 0; i < GameSettings.fishNumBodyTypes; ++i)
        {
            FishPartDef newPartDef = JsonConvert.DeserializeObject<FishPartDef>(res.Attributes["body" + i]);
            bodies.Add(newPartDef);
        }

        List<FishPartDef> fins = new List<FishPartDef>();
        for (int i = 0; i < GameSettings.fishNumFinTypes; ++i)
        {
            FishPartDef newPartDef = JsonConvert.DeserializeObject<FishPartDef>(res.Attributes["fin" + i]);
            fins.Add(newPartDef);
        }

        s_instance.m_fishDefs.Bodies = bodies.ToArray();
        s_instance.m_fishDefs.Fins = fins.ToArray();
    }

    /// <summary>
    /// Swaps in a whole new FishDefs object, unlike the Swrve loader; a reference taken from
    /// FishDefs before this call keeps pointing at the old object.
    /// </summary>
    public static void LoadFishDefsFromPlayfab(string fishDefs)
    {
        s_instance.m_fishDefs = JsonConvert.DeserializeObject<FishDefs>(fishDefs);
    }

    #endregion
    
    #region Methods
    
    /// <summary>
    /// Registers the singleton, keeps it across scene loads and starts the version read.
    /// Definitions are not fetched here; Load must be called afterwards to start Download.
    /// </summary>
    void Awake()
    {
        s_instance = this;
        DontDestroyOnLoad(gameObject);

       progressTracker.Start();
       string path = Application.streamingAssetsPath + "/Version.txt";
       StartCoroutine(load(path));
    }

    IEnumerator load(string path)
    {
        if (!path.ToLower().Contains("http") && !path.ToLower().Contains("file"))
        {
            path = "file://" + path;
        }

        WWW www = new WWW(path);
        // Polls once per frame until the request completes.
        while (!www.isDone)
        {
            yield return null;
        }

        if (string.IsNullOrEmpty(www.error))
        {
            HandleVersion(www.text);
        }
        else
        {
            // On failure, the version fields keep their defaults: an empty versionString and a
            // bundle of 0.
            DebugTool.LogError("WWW error: " + www.error);
        }

        www.Dispose();
    }

    /// <summary>
    /// Stores the raw text, then packs major.minor.patch into one int as major*1000000 + minor*1000
    /// + patch, so 1.2.3 gives 1000000 + 2000 + 3 = 1002003. Text without exactly three
    /// dot-separated parts leaves versionBundle unchanged, and any part that fails to parse adds 0.
    /// Minor and patch keep separate places only while each stays below 1000.
    /// </summary>
    void HandleVersion(string version)
    {
        versionString = version;
        string[] numbers = version.Split('.');
        if (numbers.Length != 3)
            return;
        
        int bundle = 0;
        int value = 0;
        if (int.TryParse(numbers[0], out value))
            bundle = value * 1000000;
        
        if (int.TryParse(numbers[1], out value))
            bundle += value * 1000;
        
        if (int.TryParse(numbers[2], out value))
            bundle += value;
        
        versionBundle = bundle;
    }
	
	/// <summary>
	/// Public trigger for Download; logs an error instead of loading when no instance has woken
	/// yet.
	/// </summary>
	public static void Load()
	{
		if(s_instance != null)
			s_instance.LoadDefinitions();
		else
			DebugTool.LogError("No instance of Definitions!");
	}
	
	void OnDestroy ()
	{
		// Clearing the reference makes the static getters return their fallbacks rather than a
		// destroyed object's data.
		s_instance = null;
	}
	
	void LoadDefinitions()
	{
		StartCoroutine(Download());
	}
	
	/// <summary>
	/// Runs seven tracked steps in order: the version bundle, the gameconfigs and audio bundles,
	/// then the JSON text assets for main control, audio, store items and achievements. A
	/// WaitForEndOfFrame separates each step from the next. When a text asset is missing, the
	/// matching definition keeps its previous value.
	/// </summary>
	IEnumerator Download()
	{
        progressTracker.SetupNewQueries(7);

        // must load newest versions before anything else
        progressTracker.StartQuery();
        progressTracker.CurrentJob = "Fetching Versions";
        yield return StartCoroutine(AssetBundleManager._DownloadPathAssetBundle());
        progressTracker.FinishQuery();
        yield return new WaitForEndOfFrame();

        // config bundle
        progressTracker.StartQuery();
        progressTracker.CurrentJob = "Fetching Configs";
        yield return StartCoroutine(AssetBundleManager._DownloadAssetBundle("gameconfigs"));
        progressTracker.FinishQuery();
        yield return new WaitForEndOfFrame();

        // audio bundle
        progressTracker.StartQuery();
        progressTracker.CurrentJob = "Fetching Audio";
        yield return StartCoroutine(AssetBundleManager._DownloadAssetBundle("audio"));
        progressTracker.FinishQuery();
        yield return new WaitForEndOfFrame();

        // mainControl
        progressTracker.StartQuery();
        progressTracker.CurrentJob = "Preparing Definitions";
        TextAsset txta = Resources.Load<TextAsset>("GameConfig/MainControl");
        string txt = string.Empty;
        if (txta != null)
        {
            txt = txta.text;
            mainControl = JsonConvert.DeserializeObject<MainControlDefinition>(txt);
        }
        progressTracker.FinishQuery();
        yield return new WaitForEndOfFrame();

        // audios
        progressTracker.StartQuery();
        txta = Resources.Load<TextAsset>("GameConfig/Audio");
        if (txta != null)
        {
            txt = txta.text;
            audios = JsonConvert.DeserializeObject<AudioDefinitions>(txt);
        }
        progressTracker.FinishQuery();
        yield return new WaitForEndOfFrame();

        // store items
        progressTracker.StartQuery();
        txta = Resources.Load<TextAsset>("GameConfig/StoreItems");
        if (txta != null)
        {
            txt = txta.text;
            // Replaces the iaps list wholesale, discarding any prices patched earlier by
            // UpdateStoreItems or UpdateStoreIAPs.
            iaps = JsonConvert.DeserializeObject<StoreItemDefinitions>(txt).def;
        }
        progressTracker.FinishQuery();
        yield return new WaitForEndOfFrame();

        // achievements
        progressTracker.StartQuery();
        txta = Resources.Load<TextAsset>("GameConfig/Achievements");
        if (txta != null)
        {
            txt = txta.text;
            achievements = JsonConvert.DeserializeObject<AchievementDefinitions>(txt).def;
        }
        progressTracker.FinishQuery();
        yield return new WaitForEndOfFrame();
		
		// Loaded is set before the event fires, so listeners that read DataStorage.Loaded see
		// true.
		loaded = true;
        EventManager.Load.OnDefinitionLoaded();
	}

	#endregion
}
