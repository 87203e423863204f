/*
 * Keeps the player's save state in one component that survives scene changes, and exposes it
 * through static members that all work on a single instance set in Awake. Every accessor checks
 * that instance first. When there is none, it returns a fresh default (or null, 0 or -1) and
 * ignores writes. Changes follow one path: update the field, give a keyed SaveValue to
 * SaveController through the Send*ToSave helpers, then call SaveGame or ForceSave. Loading runs
 * the other way: the GameFirstLoad event passes the stored key map to HandleGameFirstLoad, which
 * fills every field and then raises the user-loaded event. Cloud, store and inventory events reach
 * handlers subscribed in Awake, which keep currencies, inventory, tasks and tank decorations in
 * step with the server.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab.Json;

using Rewards;

// GameSave class. Stores various local and cloud saved data for the user
public class GameSave : MonoBehaviour
{
	/// <summary>
	/// Sets the shared instance and subscribes every handler. This list must stay matched with
	/// OnDestroy, because any handler not removed there stays attached to the static event after
	/// this object is gone.
	/// </summary>
	void Awake()
	{
		// A later GameSave's Awake replaces this reference, so the static accessors go to the most
		// recently awakened instance until OnDestroy clears it.
		s_instance = this;

		// We don't want to destroy this object when we go between scenes...
		DontDestroyOnLoad(gameObject);

		// Add all our event listeners
		EventManager.Cloud.GameServerLoggedIn += HandleGameServerLoggedIn;
		// Fields are filled from storage only when this event arrives. Until then every value is
		// its field initializer.
		EventManager.Load.GameFirstLoad += HandleGameFirstLoad;
		EventManager.Cloud.CurrenciesResponse += HandleCurrenciesUpdated;
		EventManager.Cloud.CloudScriptResponse += HandleCloudScript;
		EventManager.Store.StorePurchaseResult += HandleStoreResult;
		EventManager.Save.PreSaveRequest += HandlePreSaveRequest;
		EventManager.Cloud.UpdateInventory += HandleUpdateInventory;
		EventManager.Cloud.InventoryItemConsumed += HandleInventoryItemConsumed;
		EventManager.Cloud.ItemsPurchased += HandleItemsPurchased;
	}

	/// <summary>
	/// Clears the shared instance so that static accessors return defaults instead of reaching a
	/// destroyed component.
	/// </summary>
	void OnDestroy()
	{
		s_instance = null;

		// Remove event listeners
		EventManager.Cloud.GameServerLoggedIn -= HandleGameServerLoggedIn;
		EventManager.Load.GameFirstLoad -= HandleGameFirstLoad;
		EventManager.Cloud.CurrenciesResponse -= HandleCurrenciesUpdated;
		EventManager.Cloud.CloudScriptResponse -= HandleCloudScript;
		EventManager.Store.StorePurchaseResult -= HandleStoreResult;
		EventManager.Save.PreSaveRequest -= HandlePreSaveRequest;
		EventManager.Cloud.UpdateInventory -= HandleUpdateInventory;
		EventManager.Cloud.InventoryItemConsumed -= HandleInventoryItemConsumed;
		EventManager.Cloud.ItemsPurchased -= HandleItemsPurchased;
	}

	#region Bonus and Discounts/Gift Functionality
	/// <summary>
	/// Bonuses and discounts are filled only from deeplink responses in HandleCloudScript. This
	/// class never writes them to storage, so they start empty on each run. With no instance, each
	/// call returns a new empty list.
	/// </summary>
	public static List<Bonus> Bonuses
	{
		get {
			if (s_instance == null) return new List<Bonus>();
			return s_instance.bonuses;
		}
	}
	public static List<Discount> Discounts
	{
		get {
			if (s_instance == null) return new List<Discount>();
			return s_instance.discounts;
		}
	}

	/// <summary>
	/// Applies the first discount whose sku equals id, as a percentage off rounded up. Example:
	/// price 99 with 10 percent gives 99 * 90 * 0.01 = 89.1, returned as 90. With no instance or no
	/// matching sku, the price comes back unchanged. Later entries with the same sku are never
	/// reached.
	/// </summary>
	public static int CalculateDiscount(string id, int price)
	{
		if (s_instance == null) return price;
		
		for (int i = 0; i < s_instance.discounts.Count; i++)
		{
			if (s_instance.discounts[i].sku == id)
			{
				return Mathf.CeilToInt((price * (100f - s_instance.discounts[i].percentage)) * 0.01f);
			}
		}
	 
		return price;
	}
	#endregion

	/// <summary>
	/// The setter stores the time and queues it under gameStartTime. Unlike most setters here, it
	/// neither compares with the old value nor triggers a save itself.
	/// </summary>
	public static DateTime GameStartTime
	{
		get {
			if (s_instance == null) return new DateTime(0);
			return s_instance.gameStartTime;
		}
		set {
			if (s_instance == null) return;
			s_instance.gameStartTime = value;
			SendDateToSave("gameStartTime", value); // Send to the cloud as well
		}
	}
	/// <summary>
	/// Play time with pauses removed: server now minus PausedTime minus GameStartTime. Example: a
	/// start at 10:00 with 30 minutes paused, read at 12:00, gives 1 hour 30 minutes. Returns a
	/// zero span with no instance.
	/// </summary>
	public static TimeSpan TimeSinceStart
	{
		get {
			if (s_instance == null) return new TimeSpan(0);
			return GameSystem.GetCurrentServerDateTime().Subtract(PausedTime).Subtract(GameStartTime);
		}
	}

	/// <summary>
	/// Stamped by HandlePreSaveRequest before saves. Like GameStartTime, its setter queues the key
	/// under lastServerSaveTime without calling SaveGame.
	/// </summary>
	public static DateTime LastServerSaveTime
	{
		get {
			if (s_instance == null) return new DateTime(0);
			return s_instance.lastServerSave;
		}
		set {
			if (s_instance == null) return;
			s_instance.lastServerSave = value;
			SendDateToSave("lastServerSaveTime", value); // Send to the cloud as well
		}
	}

	/// <summary>
	/// Returns the lowest non-negative id not used by any stored fish, so freed ids are reused.
	/// Example: with ids 0, 1 and 3 it returns 2. Each candidate is checked with a linear Contains,
	/// so the cost grows with the square of the fish count. Returns -1 with no instance.
	/// </summary>
	public static int GetFreeFishID()
	{
		if (s_instance == null) return -1;

		List<int> usedIDs = new List<int>();
		for (int i = 0; i < s_instance.fish.Count; i++)
		{
			usedIDs.Add(s_instance.fish[i].id);
		}

		for (int i = 0; i < int.MaxValue; i++)
		{
			if (!usedIDs.Contains(i))
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Same lowest-unused-id search as GetFreeFishID, run over tank ids instead of fish ids.
	/// </summary>
	public static int GetFreeTankID()
	{
		if (s_instance == null) return -1;
		
		List<int> usedIDs = new List<int>();
		for (int i = 0; i < s_instance.tanks.Count; i++)
		{
			usedIDs.Add(s_instance.tanks[i].id);
		}
		
		for (int i = 0; i < int.MaxValue; i++)
		{
			if (!usedIDs.Contains(i))
			{
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Returns the first key of the form tankItem plus a number that the tank item dictionary does
	/// not hold. Example: with tankItem0 and tankItem2 present it returns tankItem1. Returns an
	/// empty string with no instance.
	/// </summary>
	public static string GetFreeTankItemID()
	{
		if (s_instance == null) return string.Empty;

		for (int i = 0; i < int.MaxValue; i++)
		{
			if (!s_instance.tankItems.HasObjectKey("tankItem" + i))
			{
				return "tankItem" + i;
			}
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Each limit is the first constructor argument for its collection everywhere it is built: the
	/// fields, the placeholders returned with no instance, and the collections rebuilt on load.
	/// Changing a constant changes all of them together.
	/// </summary>
	private const int maxFish = 10;
	private const int maxTanks = 5;
	private const int maxTankItems = 10;

	/// <summary>
	/// The field initializers give empty collections. HandleGameFirstLoad replaces fish and tanks
	/// on every load, but replaces tankItems only when an existing save is found.
	/// </summary>
	private SaveObjectList<FishData, int> fish = new SaveObjectList<FishData, int>(maxFish, 
		"fish", false);
	private SaveObjectList<TankData, int> tanks = new SaveObjectList<TankData, int>(maxTanks, 
		"tank", false);
	private SaveObjectDictionary<string, TankItemSave> tankItems = new SaveObjectDictionary<string, TankItemSave>(maxTankItems, 
		"tankItems", false);

	/// <summary>
	/// With no instance, a new empty collection is built on every call, so anything set on it is
	/// lost.
	/// </summary>
	public static SaveObjectList<FishData, int> Fish
	{
		get {
			if (s_instance == null) return new SaveObjectList<FishData, int>(maxFish, "fish", false);
			return s_instance.fish;
		}
	}

	public static SaveObjectList<TankData, int> Tanks
	{
		get {
			if (s_instance == null) return new SaveObjectList<TankData, int>(maxTanks, "tank", false);
			return s_instance.tanks;
		}
	}

	public static SaveObjectDictionary<string, TankItemSave> TankItems
	{
		get {
			if (s_instance == null) return new SaveObjectDictionary<string, TankItemSave>(maxTankItems, "tankItems", false);
			return s_instance.tankItems;
		}
	}

	/// <summary>
	/// Breed, tutorial, mascot, reward, task, offer and cross-promo state are each stored as one
	/// JSON string under their own key. HandleGameFirstLoad reads them back with JsonConvert and
	/// falls back to a new object if parsing fails.
	/// </summary>
	private BreedInfo breedInfo = new BreedInfo();

	private TutorialStepsData tutorialSteps = new TutorialStepsData();

	private MascotData mascotData = new MascotData();
	/// <summary>
	/// These getters hand out the live object, so direct edits are not stored until the matching
	/// Set...State method serializes it again. With no instance, each call returns a throwaway
	/// default.
	/// </summary>
	public static MascotData Mascot
	{
		get {
			if (s_instance == null) return new MascotData();
			return s_instance.mascotData;
		}
	}

	private DailyRewardsData dailyRewardsData = new DailyRewardsData();
	public static DailyRewardsData DailyRewards
	{
		get {
			if (s_instance == null) return new DailyRewardsData();
			return s_instance.dailyRewardsData;
		}
	}

	private HourlyRewardData hourlyRewardsData = new HourlyRewardData();
	public static HourlyRewardData HourlyRewards
	{
		get {
			if (s_instance == null) return new HourlyRewardData();
			return s_instance.hourlyRewardsData;
		}
	}

	private TaskSystemData taskSystemData = new TaskSystemData();
	public static TaskSystemData TaskSystem
	{
		get {
			if (s_instance == null) return new TaskSystemData();
			return s_instance.taskSystemData;
		}
	}

	private SpecialOfferData specialOfferData = new SpecialOfferData();
	public static SpecialOfferData SpecialOffer
	{
		get {
			if (s_instance == null) return new SpecialOfferData();
			return s_instance.specialOfferData;
		}
	}

	private CrossPromoTankItemData melravexCrossPromoData = new CrossPromoTankItemData();
	public static CrossPromoTankItemData MELRAVEXCrossPromo
	{
		get {
			if (s_instance == null) return new CrossPromoTankItemData();
			return s_instance.melravexCrossPromoData;
		}
	}

	// Stored options like sound/music
	private SettingsDefinition settings = new SettingsDefinition();
	/// <summary>
	/// Unlike most accessors here, this returns null when there is no instance, so callers must
	/// check before reading fields.
	/// </summary>
	public static SettingsDefinition Settings
	{
		get {
			if (s_instance == null) return null;
			return s_instance.settings;
		}
	}
	/// <summary>
	/// Serializes the whole settings object to JSON under the settings key. bForceSave chooses
	/// ForceSave over SaveGame. Direct edits to Settings are stored only when this method is
	/// called.
	/// </summary>
	public static void SaveSettings(bool bForceSave = false)
	{
		if (s_instance == null) return;
		
		SendStringToSave("settings", JsonConvert.SerializeObject(s_instance.settings));
		if (bForceSave)
		{
			SaveController.ForceSave();
		}
		else
		{
			SaveController.SaveGame();
		}
	}

	private string player = string.Empty;
	public static string Player
	{
		get {
			if (s_instance == null) return null;
			return s_instance.player;
		}
		// Writes only a changed name. The name is queued with isPublic set, which no other setter
		// in this class does, and then saved.
		set {
			if (s_instance == null) return;
			if (value != s_instance.player)
			{
				s_instance.player = value;
				SendStringToSave("player", value, true);
				SaveController.SaveGame();
			}
		}
	}

	/// <summary>
	/// Total paused duration, which TimeSinceStart subtracts from elapsed time.
	/// </summary>
	private TimeSpan pausedTime = new TimeSpan(0);
	public static TimeSpan PausedTime
	{
		get {
			if (s_instance == null) return new TimeSpan(0);
			return s_instance.pausedTime;
		}
		// Like the counters below, this writes only on a real change: it sets the field, queues
		// the key, then calls SaveGame. Assigning the current value costs nothing.
		set {
			if (s_instance == null) return;
			if (s_instance.pausedTime != value)
			{
				s_instance.pausedTime = value;
				SendTimeSpanToSave("pausedTime", value);
				SaveController.SaveGame();
			}
		}
	}

	/// <summary>
	/// Starts as the device's UTC time. HandleGameFirstLoad replaces it with the stored value, or
	/// with the server time when the key is missing.
	/// </summary>
	private DateTime launchDate = DateTime.UtcNow;
	public static DateTime LaunchDate
	{
		get {
			if (s_instance == null) return DateTime.UtcNow;
			return s_instance.launchDate;
		}
		set {
			if (s_instance == null) return;
			if (s_instance.launchDate != value)
			{
				s_instance.launchDate = value;
				SendDateToSave("launchDate", value);
				SaveController.SaveGame();
			}
		}
	}

	/// <summary>
	/// Starts at DateTime(0), so CheckLastDayPlayed counts the first load of a new save as a new
	/// active day.
	/// </summary>
	private DateTime lastDayPlayed = new DateTime(0);
	public static DateTime LastDayPlayed
	{
		get {
			if (s_instance == null) return new DateTime(0);
			return s_instance.lastDayPlayed;
		}
		set {
			if (s_instance == null) return;
			if (s_instance.lastDayPlayed != value)
			{
				s_instance.lastDayPlayed = value;
				SendDateToSave("lastDayPlayed", value);
				SaveController.SaveGame();
			}
		}
	}

	/* Daysactive */
	private int daysActive = 0;
	/// <summary>
	/// CheckLastDayPlayed raises this together with DaysActiveLifetime. When the lifetime key is
	/// missing on load, the lifetime value is seeded from daysActive.
	/// </summary>
	public static int DaysActive
	{
		get {
			if (s_instance == null) return 0;
			return s_instance.daysActive;
		}
		set {
			if (s_instance == null) return;
			if (s_instance.daysActive != value)
			{
				s_instance.daysActive = value;
				SendIntToSave("daysActive", value);
				SaveController.SaveGame();
			}
		}
	}

	/* DaysactiveLifetime */
	private int daysActiveLifetime = 0;
	public static int DaysActiveLifetime
	{
		get {
			if (s_instance == null) return 0;
			return s_instance.daysActiveLifetime;
		}
		set {
			if (s_instance == null) return;
			if (s_instance.daysActiveLifetime != value)
			{
				s_instance.daysActiveLifetime = value;
				SendIntToSave("daysActiveLifetime", value);
				SaveController.SaveGame();
			}
		}
	}

	/// <summary>
	/// Only loaded from and written back to storage here; nothing in this class increments it.
	/// </summary>
	private int sessions = 0;
	public static int Sessions
	{
		get {
			if (s_instance == null) return 0;
			return s_instance.sessions;
		}
		set {
			if (s_instance == null) return;
			if (value != s_instance.sessions)
			{
				s_instance.sessions = value;
				SendIntToSave("sessions", value);
				SaveController.SaveGame();
			}
		}
	}

	/// <summary>
	/// -1 means not yet loaded. On load, a missing key sets it to DataStorage.SaveVersion through
	/// this setter, which also saves.
	/// </summary>
	private int saveVersion = -1;
	public static int SaveVersion
	{
		get {
			if (s_instance == null) return -1;
			return s_instance.saveVersion;
		}
		set {
			if (s_instance == null) return;
			if (value != s_instance.saveVersion)
			{
				s_instance.saveVersion = value;
				SendIntToSave("saveVersion", value);
				SaveController.SaveGame();
			}
		}
	}

	/// <summary>
	/// Seeds gameLaunchesLifetime when that key is missing on load.
	/// </summary>
	private int gameLaunch = 0;
	public static int GameLaunch
	{
		get {
			if (s_instance == null) return 0;
			return s_instance.gameLaunch;
		}
		set {
			if (s_instance == null) return;
			if (value != s_instance.gameLaunch)
			{
				s_instance.gameLaunch = value;
				SendIntToSave("gameLaunch", value);
				SaveController.SaveGame();
			}
		}
	}

	
	/* gameLaunchesLifetime */
	private int gameLaunchesLifetime = 0;
	public static int GameLaunchesLifetime
	{
		get {
			if (s_instance == null) return 0;
			return s_instance.gameLaunchesLifetime;
		}
		set {
			if (s_instance == null) return;
			if (value != s_instance.gameLaunchesLifetime)
			{
				s_instance.gameLaunchesLifetime = value;
				SendIntToSave("gameLaunchesLifetime", value);
				SaveController.SaveGame();
			}
		}
	}
	
	/// <summary>
	/// Ids are appended by HandleStoreResult after a successful purchase. The whole list is stored
	/// as one JSON array under iaps.
	/// </summary>
	private List<string> iaps = new List<string>();
	public static List<string> IAPs
	{
		get {
			if (s_instance == null) return new List<string>();
			return s_instance.iaps;
		}
	}
	/// <summary>
	/// Appends without checking for duplicates, so repeated success results for one id add repeated
	/// entries. Then the full list is serialized again and saved.
	/// </summary>
	public static void SetIAP(string id)
	{
		if (s_instance == null) return;
		
		s_instance.iaps.Add(id);
		SendStringToSave("iaps", JsonConvert.SerializeObject(s_instance.iaps));
		SaveController.SaveGame();
	}

	/* NumIAPs */
	private int numIAPs = 0;
	public static int NumIAPs
	{
		get {
			if (s_instance == null) return 0;
			return s_instance.numIAPs;
		}
		set {
			if (s_instance == null) return;
			if (value != s_instance.numIAPs)
			{
				s_instance.numIAPs = value;
				SendIntToSave("numIAPs", value);
				SaveController.SaveGame();
			}
		}
	}

	/* NumIAPsLifetime */
	private int numIAPsLifetime = 0;
	/// <summary>
	/// Each ...Lifetime counter is stored under its own key and set on its own. Only on load, when
	/// its key is missing, does it copy its plain counterpart.
	/// </summary>
	public static int NumIAPsLifetime
	{
		get {
			if (s_instance == null) return 0;
			return s_instance.numIAPsLifetime;
		}
		set {
			if (s_instance == null) return;
			if (value != s_instance.numIAPsLifetime)
			{
				s_instance.numIAPsLifetime = value;
				SendIntToSave("numIAPsLifetime", value);
				SaveController.SaveGame();
			}
		}
	}

	/* NumAdsViewed */
	private int numAdsViewed = 0;
	public static int NumAdsViewed
	{
		get {
			if (s_instance == null) return 0;
			return s_instance.numAdsViewed;
		}
		set {
			if (s_instance == null) return;
			if (value != s_instance.numAdsViewed)
			{
				s_instance.numAdsViewed = value;
				SendIntToSave("numAdsViewed", value);
				SaveController.SaveGame();
			}
		}
	}

	
	/* NumAdsViewedLifetime */
	private int adsViewedLifetime = 0;
	/// <summary>
	/// The storage key is adsViewedLifetime, not the property name. Load and save both use that
	/// key, so a rename must change both places.
	/// </summary>
	public static int NumAdsViewedLifetime
	{
		get {
			if (s_instance == null) return 0;
			return s_instance.adsViewedLifetime;
		}
		set {
			if (s_instance == null) return;
			if (value != s_instance.adsViewedLifetime)
			{
				s_instance.adsViewedLifetime = value;
				SendIntToSave("adsViewedLifetime", value);
				SaveController.SaveGame();
			}
		}
	}

	/* CoinsEarnings */
	private int coinsEarnings = 0;
	/// <summary>
	/// An increase raises OnCoinsEarned with the difference before the field changes: going from
	/// 120 to 200 reports 80. A decrease is stored without any event.
	/// </summary>
	public static int CoinsEarnings
	{
		get {
			if (s_instance == null) return 0;
			return s_instance.coinsEarnings;
		}
		set {
			if (s_instance == null) return;
			if (value != s_instance.coinsEarnings)
			{
				if (value > s_instance.coinsEarnings)
				{
					EventManager.Game.OnCoinsEarned(value - s_instance.coinsEarnings);
				}

				s_instance.coinsEarnings = value;
				SendIntToSave("coinsEarnings", value);
				SaveController.SaveGame();
			}
		}
	}
	
	/* GemsEarnings */
	private int gemsEarnings = 0;
	/// <summary>
	/// Unlike CoinsEarnings, changes here raise no event. ReportGemsGained is the caller that adds
	/// to it.
	/// </summary>
	public static int GemsEarnings
	{
		get {
			if (s_instance == null) return 0;
			return s_instance.gemsEarnings;
		}
		set {
			if (s_instance == null) return;
			if (value != s_instance.gemsEarnings)
			{
				s_instance.gemsEarnings = value;
				SendIntToSave("gemsEarnings", value);
				SaveController.SaveGame();
			}
		}
	}

	/* fishCured */
	private int fishCured = 0;
	public static int FishCured
	{
		get {
			if (s_instance == null) return 0;
			return s_instance.fishCured;
		}
		set {
			if (s_instance == null) return;
			if (value != s_instance.fishCured)
			{
				s_instance.fishCured = value;
				SendIntToSave("fishCured", value);
				SaveController.SaveGame();
			}
		}
	}

	/* fishSold */
	private int fishSold = 0;
	public static int FishSold
	{
		get {
			if (s_instance == null) return 0;
			return s_instance.fishSold;
		}
		set {
			if (s_instance == null) return;
			if (value != s_instance.fishSold)
			{
				s_instance.fishSold = value;
				SendIntToSave("fishSold", value);
				SaveController.SaveGame();
			}
		}
	}

	/* fishDead */
	private int fishDead = 0;
	public static int FishDead
	{
		get {
			if (s_instance == null) return 0;
			return s_instance.fishDead;
		}
		set {
			if (s_instance == null) return;
			if (value != s_instance.fishDead)
			{
				s_instance.fishDead = value;
				SendIntToSave("fishDead", value);
				SaveController.SaveGame();
			}
		}
	}

	/// <summary>
	/// Stored as a float with SendFloatToSave. The change check uses exact equality, so any tiny
	/// difference triggers a save.
	/// </summary>
	private float spend = 0f;
	public static float Spend
	{
		get {
			if (s_instance == null) return 0f;
			return s_instance.spend;
		}
		set {
			if (s_instance == null) return;
			if (value != s_instance.spend)
			{
				s_instance.spend = value;
				SendFloatToSave("spend", value);
				SaveController.SaveGame();
			}
		}
	}

	private float spendLifetime = 0f;
	public static float SpendLifetime
	{
		get {
			if (s_instance == null) return 0f;
			return s_instance.spendLifetime;
		}
		set {
			if (s_instance == null) return;
			if (value != s_instance.spendLifetime)
			{
				s_instance.spendLifetime = value;
				SendFloatToSave("spendLifetime", value);
				SaveController.SaveGame();
			}
		}
	}

	/* pauseCount */
	private int pauseCount = 0;
	public static int PauseCount
	{
		get {
			if (s_instance == null) return 0;
			return s_instance.pauseCount;
		}
		set {
			if (s_instance == null) return;
			if (value != s_instance.pauseCount)
			{
				s_instance.pauseCount = value;
				SendIntToSave("pauseCount", value);
				SaveController.SaveGame();
			}
		}
	}

	/* resetsCountLifetime */
	private int resetsCountLifetime = 0;
	/// <summary>
	/// Read-only. It is only loaded from resetsCountLifetime and reported in the research analytics
	/// events; nothing here writes it.
	/// </summary>
	public static int ResetsCountLifetime
	{
		get {
			if (s_instance == null) return 0;
			return s_instance.resetsCountLifetime;
		}
	}

	private List<string> triggerOnces = new List<string>();
	public static List<string> TriggerOnces
	{
		get {
			if (s_instance == null) return new List<string>();
			return s_instance.triggerOnces;
		}
	}

	/// <summary>
	/// Records a one-shot flag. A trigger already present returns before any save. Otherwise it is
	/// added, and the whole list is stored as JSON under triggerOnces.
	/// </summary>
	public static void TriggerOnce(string trigger)
	{
		if (s_instance == null) return;
		if (s_instance.triggerOnces.Contains(trigger)) return;

		s_instance.triggerOnces.Add(trigger);
		SendStringToSave("triggerOnces", JsonConvert.SerializeObject(s_instance.triggerOnces));
		SaveController.SaveGame();
	}

	public static bool HasTriggeredOnce(string trigger)
	{
		if (s_instance == null) return false;

		return s_instance.triggerOnces.Contains(trigger);
	}

	/// <summary>
	/// Scans every stored fish and keeps those whose tankIndex matches; an unknown index gives an
	/// empty list. It reads through Fish, so with no instance it scans an empty placeholder.
	/// </summary>
	public static List<FishData> GetFishDataListForTankIndex(int tankIndex)
	{
		List<FishData> fishForTank = new List<FishData>();
		List<FishData> allFish = Fish.GetObjects();

		foreach(FishData fb in allFish)
		{
			if(fb.tankIndex == tankIndex) {
				fishForTank.Add(fb);
			}
		}

		return fishForTank;
	}
	
	/// <summary>
	/// Same tankIndex filter as the fish version, applied to tank decorations.
	/// </summary>
	public static List<TankItemSave> GetTankItemsDataForTankIndex(int tankIndex)
	{
		List<TankItemSave> tankItemsForTank = new List<TankItemSave>();
		List<TankItemSave> allTankItems = TankItems.GetObjects();
		
		foreach(TankItemSave tankItem in allTankItems)
		{
			if(tankItem.tankIndex == tankIndex)
			{
				tankItemsForTank.Add(tankItem);
			}
		}
		
		return tankItemsForTank;
	}

	/// <summary>
	/// True if any item in that tank has the given objectType. The overload below returns the first
	/// such item, or null.
	/// </summary>
	public static bool IsTankItemInTank(string objectType, int tankIndex)
	{
		List<TankItemSave> itemsInTank = GetTankItemsDataForTankIndex(tankIndex);
		return itemsInTank.Exists(x => {return x.objectType == objectType;});
	}

	public static TankItemSave GetTankItemData(string objectType, int tankIndex)
	{
		List<TankItemSave> itemsInTank = GetTankItemsDataForTankIndex(tankIndex);
		return itemsInTank.Find(x => {return x.objectType == objectType;});
	}

	/// <summary>
	/// Searches every tank. With several matches, the first in GetObjects order wins; with none, it
	/// returns null.
	/// </summary>
	public static TankItemSave GetTankItemData(string objectType)
	{
		return TankItems.GetObjects().Find(x => {return x.objectType == objectType;});
	}

	/// <summary>
	/// Called once loading is finished, so the deserialized breed info is brought up to date and
	/// tutorial steps are initialised. Does nothing with no instance.
	/// </summary>
	public static void EverythingLoaded()
	{
		if (s_instance != null)
		{
			s_instance.breedInfo.EnsureUpToDate();
			s_instance.tutorialSteps.Init();
		}
	}

	/// <summary>
	/// Returns BreedInfo's live entry list, or null with no instance.
	/// </summary>
	public static List<BreedInfoEntry> GetBreedInfoEntries()
	{
		if (s_instance != null)
		{
			return s_instance.breedInfo.Entries;
		}
		return null;
	}

	/// <summary>
	/// The breed getters pass straight through to BreedInfo and return -1 with no instance.
	/// </summary>
	public static int GetBreedValue(int bodyType, int finType)
	{
		if (s_instance != null)
		{
			return s_instance.breedInfo.GetValue(bodyType, finType);
		}
		return -1;
	}

	
	public static int GetBreedDefaultPrice(int bodyType, int finType)
	{
		if (s_instance != null)
		{
			return s_instance.breedInfo.GetDefaultPrice(bodyType, finType);
		}
		return -1;
	}

	public static int GetBreedPrice(int bodyType, int finType)
	{
		if (s_instance != null)
		{
			return s_instance.breedInfo.GetPrice(bodyType, finType);
		}
		return -1;
	}

	/// <summary>
	/// Compares with the current price first, so an unchanged price costs nothing. On a change, the
	/// whole BreedInfo is serialized again under breedInfo. The key is queued without calling
	/// SaveGame, so it is written by the next save started elsewhere.
	/// </summary>
	public static void SetBreedPrice(int bodyType, int finType, int price)
	{
		if (s_instance == null) return;
		
		int oldPrice = s_instance.breedInfo.GetPrice(bodyType, finType);
		if (oldPrice != price)
		{
			s_instance.breedInfo.SetPrice(bodyType, finType, price);
			SendStringToSave("breedInfo", JsonConvert.SerializeObject(s_instance.breedInfo));
		}
	}

	/*  GetNumBreedsDiscovered
 *   
 *   Purpose:      Function to return the num of breeds the player has found
 *   
 *   What it does: Iterates through player's breedInfo and check if each entry's current Price is not -1 (NotDiscovered) and increment result each time invoked
 *   
 *   Notes:        NONE
 *   
 */
	public static int GetNumBreedsDiscovered()
	{
		if (s_instance == null) return 0;
		return s_instance.breedInfo.GetNumBreedsDiscovered();
	}

	/*  GetNumBreedsDiscoveredOfRarity
	*   
	*   Purpose:      Function to return the num of breeds the player has found of specific rarity
	*   
	*   @params      : int rarity. Rarity check based on hard-coded values in BreedInfo.cs
	*   What it does: Iterates through player's breedInfo and check if each entry's Price is not -1 and rarity is same as the param, increment result value each time invoked
	*   
	*   Notes:        Hard coded values in BreedInfo.cs prevent dynamic changes here
	*   
	*/
	public static int GetNumBreedsDiscoveredOfRarity(int rarity)
	{
		if (s_instance == null) return 0;
		return s_instance.breedInfo.GetNumBreedsDiscoveredOfRarity(rarity);
	}

	/// <summary>
	/// Looks up the body and fin pair for the given magic fish, then returns true if any fish in
	/// that tank has both. For a value the switches do not list, both ids are -1.
	/// </summary>
	public static bool IsMagicFishInTank(MagicFish magicFish, int tankIndex)
	{
		int bodyId = GetBodyForMagicFish(magicFish);
		int finId = GetFinForMagicFish(magicFish);
		
		// Check if any fish in the tank has a matching body and fin
		List<FishData> fishInTank = Fish.GetObjects();
		foreach (FishData fish in fishInTank)
		{
			if (fish.tankIndex != tankIndex) continue;
			
			if (fish.bodyType == bodyId && fish.finType == finId)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// GetBodyForMagicFish, GetFinForMagicFish and IsFishMagic hold the same seven body and fin
	/// pairs. A change to any pair must be made in all three.
	/// </summary>
	public static int GetBodyForMagicFish(MagicFish magicFish)
	{
		switch (magicFish)
		{
			case MagicFish.Fertility:
				return 9;
			case MagicFish.Sustenance:
				return 8;
			case MagicFish.Curing:
				return 18;
			case MagicFish.Growth:
				return 15;
			case MagicFish.Health:
				return 6;
			case MagicFish.Mutation:
				return 19;
			case MagicFish.GoldenGuppy:
				return 7;
		}
		
		return -1;
	}
	
	public static int GetFinForMagicFish(MagicFish magicFish)
	{
		switch (magicFish)
		{
			case MagicFish.Fertility:
				return 7;
			case MagicFish.Sustenance:
				return 12;
			case MagicFish.Curing:
				return 15;
			case MagicFish.Growth:
				return 8;
			case MagicFish.Health:
				return 2;
			case MagicFish.Mutation:
				return 3;
			case MagicFish.GoldenGuppy:
				return 13;
		}
		
		return -1;
	}

	/// <summary>
	/// Returns 1 to 7 in the same order as the MagicFish cases in the switches above: the Fertility
	/// pair gives 1 and the GoldenGuppy pair gives 7. Any other combination gives -1.
	/// </summary>
	public static int IsFishMagic(int bodyType, int finType)
	{
		// body, fin
		if (bodyType == 9 && finType == 7) return 1;
		if (bodyType == 8 && finType == 12) return 2;
		if (bodyType == 18 && finType == 15) return 3;
		if (bodyType == 15 && finType == 8) return 4;
		if (bodyType == 6 && finType == 2) return 5;
		if (bodyType == 19 && finType == 3) return 6;
		if (bodyType == 7 && finType == 13) return 7;
		
		return -1;
	}
	
	/// <summary>
	/// Display text per magic fish. Unlisted values give an empty string here and in
	/// GetMagicFishDescription.
	/// </summary>
	public static string GetMagicFishName(MagicFish magicFishType)
	{
		switch (magicFishType)
		{
			case MagicFish.Fertility:
				return "Magic Fish of Spawning";
			case MagicFish.Sustenance:
				return "Magic Fish of Nutrition";
			case MagicFish.Curing:
				return "Magic Fish of Vigor";
			case MagicFish.Growth:
				return "Magic Fish of Maturity";
			case MagicFish.Health:
				return "Magic Fish of Recuperation";
			case MagicFish.Mutation:
				return "Magic Fish of Transformation";
			case MagicFish.GoldenGuppy:
				return "Golden Guppy of Isola";
		}
		
		return string.Empty;
	}
	
	public static string GetMagicFishDescription(MagicFish magicFishType)
	{
		switch (magicFishType)
		{
			case MagicFish.Fertility:
				return "With this fish in your tank, pregnant fish will produce an extra baby.";
			case MagicFish.Sustenance:
				return "With this fish in your tank, loss of health will not occur due to starvation.";
			case MagicFish.Curing:
				return "With this fish in your tank, sick fish have a better chance of being cured.";
			case MagicFish.Growth:
				return "With this fish in your tank, young fish tend to grow more rapidly.";
			case MagicFish.Health:
				return "With this fish in your tank, your fish tend to be healthier.";
			case MagicFish.Mutation:
				return "With this fish in your tank, pregnant fish have a chance of producing a baby not related to either parent!";
			case MagicFish.GoldenGuppy:
				return "The Golden Guppy of Isola has been reborn! This legendary fish will certainly make you a rich breeder!";
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Matches on TankData.tankIndex, not on its id. Returns 0 when no tank has that index.
	/// </summary>
	public static int GetCapacityForTankIndex(int tankIndex)
	{
		TankData tank = Tanks.GetObjects().Find(x => {return x.tankIndex == tankIndex;});
		return tank != null ? tank.capacity : 0;
	}

	/// <summary>
	/// Returns None both when there is no instance and when no step data exists for the id.
	/// </summary>
	public static TutorialStepData.TutorialState GetTutorialState(TutorialStepId tutorialId)
	{
		if (s_instance != null)
		{
			TutorialStepData data = s_instance.tutorialSteps.GetTutorialStepData(tutorialId);
			if (data != null)
			{
				return data.State;
			}
		}
		return TutorialStepData.TutorialState.None;
	}

	/// <summary>
	/// Writes when the step has no data or a different state. The whole tutorial step set is
	/// serialized again, the change event is raised, and then the game is saved.
	/// </summary>
	public static void SetTutorialState(TutorialStepId tutorialId, TutorialStepData.TutorialState state)
	{
		TutorialStepData data = s_instance.tutorialSteps.GetTutorialStepData(tutorialId);
		if (data == null || data.State != state)
		{
			s_instance.tutorialSteps.SetTutorialStepState(tutorialId, state);
			SendStringToSave("tutorialSteps", JsonConvert.SerializeObject(s_instance.tutorialSteps));
			EventManager.Game.OnTutorialStepStateChanged(tutorialId, state);
			SaveController.SaveGame();
		}
	}

	/* HasFishBeenDiscovered
	*   
	*   Purpose:      Function to check if there is a valid price from discovered breed in breedInfo
	*   
	*   @params:       bodyId - int, body id of fish being checked
	*   @params:       finId - int, fin id of fish being checked
	*   
	*   @returns:      bool, if valid breed & not -1 for NotDiscovered
	*/
	public static bool HasFishBeenDiscovered(int bodyId, int finId)
	{
		int breedInfoPrice = s_instance.breedInfo.GetPrice(bodyId, finId);
		return (breedInfoPrice > -1);
	}

	/// <summary>
	/// HandleUpdateInventory replaces this list outright. A caller still holding the list it got
	/// from Inventory keeps the old contents after that.
	/// </summary>
	private List<InventoryItem> inventory = new List<InventoryItem>();
	public static List<InventoryItem> Inventory
	{
		get {
			if (s_instance == null) return new List<InventoryItem>();
			return s_instance.inventory;
		}
	}

	/// <summary>
	/// Matches on ItemId. False with no instance.
	/// </summary>
	public static bool IsInventoryItemAcquired(string itemId)
	{
		return (s_instance != null) && s_instance.inventory.Exists(x => {return x.ItemId == itemId;});
	}

	public static InventoryItem GetInventoryItem(string itemId)
	{
		if (s_instance != null)
		{
			return s_instance.inventory.Find(x => {return x.ItemId == itemId;});
		}

		return null;
	}

	/// <summary>
	/// Counts items that have uses left, plus any item with id food whatever its uses. It iterates
	/// a copy of Inventory.
	/// </summary>
	public static int GetNumConsumableInventoryItems()
	{
		int num = 0;

		List<InventoryItem> inventoryItems = new List<InventoryItem>(Inventory);
		foreach(InventoryItem item in inventoryItems)
		{
			if(item.RemainingUses > 0 || item.ItemId == "food")
			{
				num++;
			}
		}

		return num;
	}

	/// <summary>
	/// The level starts at 1 and rises by one for each research item owned in order, stopping at
	/// the first missing one, so the range is 1 to 4. Example: owning the first and third items but
	/// not the second gives 2.
	/// </summary>
	public static int GetAdvertisingLevel()
	{
		int result = 1;
		
		if (IsInventoryItemAcquired("research_icon_advertizing"))
		{
			result++;
		}
		else
		{
			return result;
		}
		
		if (IsInventoryItemAcquired("research_icon_advertizing2"))
		{
			result++;
		}
		else
		{
			return result;
		}
		
		if (IsInventoryItemAcquired("research_icon_advertizing3"))
		{
			result++;
		}
		else
		{
			return result;
		}
		
		return result;
	}

	/// <summary>
	/// Same stepped scheme. The first step accepts either research_icon_environment1 or
	/// research_icon_environment.
	/// </summary>
	public static int GetEnvironmentLevel()
	{
		int result = 1;
		
		if (IsInventoryItemAcquired("research_icon_environment1") ||
		    IsInventoryItemAcquired("research_icon_environment"))
		{
			result++;
		}
		else
		{
			return result;
		}
		
		if (IsInventoryItemAcquired("research_icon_environment2"))
		{
			result++;
		}
		else
		{
			return result;
		}
		
		if (IsInventoryItemAcquired("research_icon_environment3"))
		{
			result++;
		}
		else
		{
			return result;
		}
		
		return result;
	}

	/// <summary>
	/// Same stepped scheme for the food research line.
	/// </summary>
	public static int GetFoodLevel()
	{
		int result = 1;
		
		if (IsInventoryItemAcquired("research_icon_food"))
		{
			result++;
		}
		else
		{
			return result;
		}
		
		if (IsInventoryItemAcquired("research_icon_food2"))
		{
			result++;
		}
		else
		{
			return result;
		}
		
		if (IsInventoryItemAcquired("research_icon_food3"))
		{
			result++;
		}
		else
		{
			return result;
		}
		
		return result;
	}

	/// <summary>
	/// The state setters below overwrite fields, serialize the object again under its key, and
	/// save. They use s_instance directly, so an instance must exist. Mascot and tasks use
	/// SaveGame; daily, hourly, cross-promo and special offer use ForceSave.
	/// </summary>
	public static void SetMascotState(MascotState state, DateTime startStateTime)
	{
		s_instance.mascotData.State = state;
		s_instance.mascotData.StateStartTime = startStateTime;

		SendStringToSave("mascotData", JsonConvert.SerializeObject(s_instance.mascotData));
		
		SaveController.SaveGame();
	}

	public static void SetDailyRewardsState(int period, int day, DateTime timeLastCollected)
	{
		s_instance.dailyRewardsData.Period = period;
		s_instance.dailyRewardsData.Day = day;
		s_instance.dailyRewardsData.TimeLastCollected = timeLastCollected;
		
		SendStringToSave("dailyRewardsData", JsonConvert.SerializeObject(s_instance.dailyRewardsData));
		
		SaveController.ForceSave();
	}

	public static void SetHourlyRewardsState(DateTime timeLastCollected)
	{
		s_instance.hourlyRewardsData.TimeLastCollected = timeLastCollected;
		
		SendStringToSave("hourlyRewardsData", JsonConvert.SerializeObject(s_instance.hourlyRewardsData));

		SaveController.ForceSave();
	}

	public static void SetMELRAVEXCrossPromoState(MELRAVEXCrossPromoCrab.State state, DateTime stateStartTime)
	{
		s_instance.melravexCrossPromoData.State = state;
		s_instance.melravexCrossPromoData.StateStartTime = stateStartTime;

		SendStringToSave("melravexCrossPromoData", JsonConvert.SerializeObject(s_instance.melravexCrossPromoData));

		SaveController.ForceSave();
	}

	/// <summary>
	/// Starts a wave. It sets WaveNum, resets the last-complete marker to -1, and makes each task
	/// slot Active with progress 0. With a wave config, slot i takes the id of config task i, so
	/// Tasks needs at least as many slots as the config has tasks. Without a config, every existing
	/// slot gets an empty Type. The wave-updated event fires before the data is serialized and
	/// saved.
	/// </summary>
	public static void SetTaskSystemWave(int waveNum)
	{
		s_instance.taskSystemData.WaveNum = waveNum;
		s_instance.taskSystemData.LastCompleteTaskNum = -1;

		TaskWaveConfig waveConfig = DataStorage.TaskSystemDef.GetWaveConfig(waveNum);
		if (waveConfig != null)
		{
			for (int i = 0; i < waveConfig.Tasks.Count; i++)
			{
				s_instance.taskSystemData.Tasks[i].State = TaskData.TaskState.Active;
				s_instance.taskSystemData.Tasks[i].Progress = 0;
				s_instance.taskSystemData.Tasks[i].Type = waveConfig.Tasks[i].GetId();
			}
		}
		else
		{
			for (int i = 0; i < s_instance.taskSystemData.Tasks.Count; i++)
			{
				s_instance.taskSystemData.Tasks[i].State = TaskData.TaskState.Active;
				s_instance.taskSystemData.Tasks[i].Progress = 0;
				s_instance.taskSystemData.Tasks[i].Type = string.Empty;
			}
		}

		EventManager.Tasks.OnTaskWaveUpdated();
		
		SendStringToSave("taskSystemData", JsonConvert.SerializeObject(s_instance.taskSystemData));
		
		SaveController.SaveGame();
	}

	/// <summary>
	/// Returns null for any index at or beyond the end of Tasks.
	/// </summary>
	public static TaskData GetTaskData(int taskNum)
	{
		if (taskNum < s_instance.taskSystemData.Tasks.Count)
		{
			return s_instance.taskSystemData.Tasks[taskNum];
		}
		return null;
	}

	/// <summary>
	/// With bForceSave false, only memory changes. SetTaskProgress and SetTaskCollected pass false
	/// because they serialize and save straight afterwards.
	/// </summary>
	public static void SetLastTaskComplete(int taskNum, bool bForceSave)
	{
		s_instance.taskSystemData.LastCompleteTaskNum = taskNum;
		if (bForceSave)
		{
			SendStringToSave("taskSystemData", JsonConvert.SerializeObject(s_instance.taskSystemData));
		
			SaveController.SaveGame();
		}
	}

	/// <summary>
	/// Returns LastCompleteTaskNum while that task is still Collectable. Otherwise it returns the
	/// first Collectable task, or -1 if there is none. Example: states Collected, Collectable,
	/// Active with the marker at 0 return 1.
	/// </summary>
	public static int GetValidLastTaskCompleteTaskNum()
	{
		if (TaskSystem.LastCompleteTaskNum == -1)
		{
			return -1;
		}
		
		TaskData lastCompleteTask = GetTaskData(TaskSystem.LastCompleteTaskNum);
		if (lastCompleteTask.State == TaskData.TaskState.Collectable)
		{
			return TaskSystem.LastCompleteTaskNum;
		}
		
		for (int i = 0; i < TaskSystem.Tasks.Count; i++)
		{
			if (TaskSystem.Tasks[i].State == TaskData.TaskState.Collectable)
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Negative progress is logged and clamped to 0. When progress reaches the current wave's
	/// NumRequired for the slot, progress is capped at NumRequired, the task becomes Collectable
	/// and is marked last completed, and an analytics event is sent. Its taskID is wave then task:
	/// wave 3, task 1 gives 3.1. A wave config must exist for the current WaveNum. Progress below
	/// the target is saved with the state unchanged.
	/// </summary>
	public static void SetTaskProgress(int taskNum, int progress)
	{
		if (progress < 0)
		{
			DebugTool.LogWarning("Trying to set task progress to less than 0");
			progress = 0;
		}

		s_instance.taskSystemData.Tasks[taskNum].Progress = progress;
		
		TaskWaveConfig waveConfig = DataStorage.TaskSystemDef.GetWaveConfig(s_instance.taskSystemData.WaveNum);
		if (progress >= waveConfig.Tasks[taskNum].NumRequired)
		{
			SetLastTaskComplete(taskNum, false);

			s_instance.taskSystemData.Tasks[taskNum].Progress = waveConfig.Tasks[taskNum].NumRequired;
			s_instance.taskSystemData.Tasks[taskNum].State = TaskData.TaskState.Collectable;
			AnalyticSystem.ReportEvent("FT2.ACTION.TASK_COMPLETED", new Dictionary<string, object>{{"taskID", TaskSystem.WaveNum + "." + taskNum}});
			
			EventManager.Tasks.OnTaskUpdatedState(taskNum);
		}
		
		SendStringToSave("taskSystemData", JsonConvert.SerializeObject(s_instance.taskSystemData));
		
		SaveController.SaveGame();
	}

	/// <summary>
	/// The task is marked Collected before the recompute, so GetValidLastTaskCompleteTaskNum skips
	/// it. The marker then moves to another collectable task, or to -1.
	/// </summary>
	public static void SetTaskCollected(int taskNum)
	{
		s_instance.taskSystemData.Tasks[taskNum].State = TaskData.TaskState.Collected;

		if (taskNum == TaskSystem.LastCompleteTaskNum)
		{
			SetLastTaskComplete(GetValidLastTaskCompleteTaskNum(), false);
		}

		EventManager.Tasks.OnTaskUpdatedState(taskNum);
		
		SendStringToSave("taskSystemData", JsonConvert.SerializeObject(s_instance.taskSystemData));
		
		SaveController.SaveGame();
	}

	/// <summary>
	/// Saved at once with ForceSave. HandleCloudScript calls this for offers that arrive through
	/// deeplinks.
	/// </summary>
	public static void SetSpecialOfferState(string sku, DateTime timeStarted, int duration)
	{
		s_instance.specialOfferData.Sku = sku;
		s_instance.specialOfferData.TimeStarted = timeStarted;
		s_instance.specialOfferData.Duration = duration;
		
		SendStringToSave("specialOfferData", JsonConvert.SerializeObject(s_instance.specialOfferData));

		SaveController.ForceSave();
	}

	/// <summary>
	/// Only the sku is blanked; the start time and duration of the previous offer stay in the
	/// stored object.
	/// </summary>
	public static void ClearSpecialOfferState()
	{
		s_instance.specialOfferData.Sku = string.Empty;
		
		SendStringToSave("specialOfferData", JsonConvert.SerializeObject(s_instance.specialOfferData));

		SaveController.ForceSave();
	}

	/// <summary>
	/// The getter builds a new entry from the current player name and uuid on each call. The setter
	/// changes no local state: it only sends the entry to the SetLeaderboard cloud script, wrapped
	/// in SetLeaderboardRequest, whose field l carries it.
	/// </summary>
	public static LeaderboardEntry Leaderboard
	{
		get {
			if (s_instance == null) return null;

			return new LeaderboardEntry {
				player = s_instance.player,
				uuid = s_instance.uuid,
			};
		}
		set {
			if (s_instance == null) return;

			EventManager.Cloud.OnCloudScriptRequest("SetLeaderboard", new SetLeaderboardRequest { l = value });
		}
	}
	
	/// <summary>
	/// Set from the game server login id in HandleGameServerLoggedIn. Empty until that event
	/// arrives, and never written to storage here.
	/// </summary>
	private string uuid = string.Empty;
	public class SetLeaderboardRequest {
		public LeaderboardEntry l;
	}

	public static string UUID
	{
		get {
			if (s_instance == null) return null;
			return s_instance.uuid;
		}
	}
	
	/// <summary>
	/// Balances keyed by currency code, filled by HandleCurrenciesUpdated and SetCurrency. The
	/// prize handling below reads the CN and GM codes.
	/// </summary>
	private Dictionary<string, int> currencies = new Dictionary<string, int>();
	
	/// <summary>
	/// A missing instance or an unknown currency logs an error and returns 0, the same value as a
	/// real empty balance.
	/// </summary>
	public static int GetCurrency(string currency)
	{
		if (s_instance != null && s_instance.currencies.ContainsKey(currency))
		{
			return s_instance.currencies[currency];
		}

		DebugTool.LogError("Couldn't find currency " + currency);
		return 0;
	}

	/// <summary>
	/// Adds or overwrites the balance with no maximum applied. Then it pushes the balance to
	/// SaveController, broadcasts the update and saves.
	/// </summary>
	public static void SetCurrency(string currency, int value)
	{
		if (s_instance == null)
		{
			DebugTool.LogError("Couldn't find currency " + currency + "\namount: " + value);
			return;
		}

		if (s_instance.currencies.ContainsKey(currency))
		{
			s_instance.currencies[currency] = value;
		}
		else
		{
			s_instance.currencies.Add(currency, value);
		}
		
		SaveController.UpdateCurrency(currency, value);

		EventManager.System.OnCurrencyUpdated(currency, value);

		SaveController.SaveGame();
	}

	/// <summary>
	/// Spends only when the balance covers the amount. Otherwise it returns false with no change,
	/// animation or event. On success it deducts, shows the flying and floating feedback, pushes
	/// the balance, and raises the updated and pre-spent events. OnCurrencySpent is raised here
	/// only when there is no destination and CurrencyDisplay says it cannot raise the event for
	/// this currency.
	/// </summary>
	public static bool UseCurrency(string currency, int amount, string reason, GameObject destination = null, bool convertForHolder = false)
	{
		if (s_instance == null || !s_instance.currencies.ContainsKey(currency))
		{
			DebugTool.LogError("Couldn't find currency " + currency);
			return false;
		}
	
		if (s_instance.currencies[currency] >= amount)
		{
			s_instance.currencies[currency] -= amount;
			
			FlyingCurrency.Show(currency, amount, true, CurrencyTopBar.GetHolder(currency), destination, convertForHolder);
			FloatingCurrency.Show(currency, amount, true, destination);

			SaveController.UpdateCurrency(currency, s_instance.currencies[currency]);
			EventManager.System.OnCurrencyUpdated(currency, s_instance.currencies[currency]);
			EventManager.System.OnCurrencyPreSpent(currency, amount, reason);

			if (destination == null && !CurrencyDisplay.CanTriggerEventForCurrency(currency))
			{
				EventManager.System.OnCurrencySpent(currency);
			}

			SaveController.SaveGame();

			return true;
		}

		return false;
	}

	/// <summary>
	/// Adds the amount, then clamps to the configured maximum for that currency. Example: max 1000,
	/// balance 950, amount 100 gives 1050. The amount is recomputed as 1000 - (1050 - 100) = 50,
	/// the balance is set to 1000, and 50 is shown. If the balance was already 1000, the amount
	/// becomes 0: OnCurrencyEarned is raised and the method returns before the feedback, the
	/// SaveController update or any save. alreadySaved is passed to UpdateCurrency and also skips
	/// SaveGame.
	/// </summary>
	public static void GainCurrency(string currency, int amount, string reason, GameObject destination = null, bool alreadySaved = false, bool convertForHolder = false)
	{
		if (s_instance == null || !(s_instance.currencies.ContainsKey(currency)))
		{
			DebugTool.LogError("Couldn't find currency " + currency);
			return;
		}
		
		s_instance.currencies[currency] += amount;

		if (DataStorage.MainControl.CurrenciesMaximum.ContainsKey(currency) && s_instance.currencies[currency] > DataStorage.MainControl.CurrenciesMaximum[currency])
		{
			amount = DataStorage.MainControl.CurrenciesMaximum[currency] - (s_instance.currencies[currency] - amount);
			s_instance.currencies[currency] = DataStorage.MainControl.CurrenciesMaximum[currency];

			if(amount <= 0)
			{
				EventManager.System.OnCurrencyEarned(currency);
				return;
			}
		}
		
		FlyingCurrency.Show(currency, amount, false, CurrencyTopBar.GetHolder(currency), destination, convertForHolder);
		FloatingCurrency.Show(currency, amount, false, destination);
		
		SaveController.UpdateCurrency(currency, s_instance.currencies[currency], alreadySaved);
		EventManager.System.OnCurrencyUpdated(currency, s_instance.currencies[currency]);

		if (destination == null && !CurrencyDisplay.CanTriggerEventForCurrency(currency))
		{
			EventManager.System.OnCurrencyEarned(currency);
		}
		
		if (alreadySaved == false)
		{
			SaveController.SaveGame();
		}
	}

	/// <summary>
	/// Runs before each save and stamps the server time as the last save time. This happens only in
	/// gameplay scenes, not in MENU or NONE.
	/// </summary>
	private void HandlePreSaveRequest()
	{
		if (GameSystem.ActiveGameControl.GameScene != GameScenes.MENU && GameSystem.ActiveGameControl.GameScene != GameScenes.NONE)
		{
			LastServerSaveTime = GameSystem.GetCurrentServerDateTime();
		}
	}

	/// <summary>
	/// Only a success status records the purchase; every other status is ignored.
	/// </summary>
	private void HandleStoreResult(string id, string status, string message)
	{
		if (status == "success")
		{
			SetIAP(id);
		}
	}

	/// <summary>
	/// Merges the server balances. Incoming codes overwrite or add entries, codes missing from the
	/// message keep their old value, and each incoming code raises a currency-updated event.
	/// Nothing is saved here, and a null map is ignored.
	/// </summary>
	private void HandleCurrenciesUpdated(Dictionary<string, int> currencies)
	{
		if (currencies == null) return;

		List<string> keys = new List<string>(currencies.Keys);
		for (int i = 0; i < keys.Count; i++)
		{
			if (this.currencies.ContainsKey(keys[i]))
			{
				this.currencies[keys[i]] = currencies[keys[i]];
			}
			else
			{
				this.currencies.Add(keys[i], currencies[keys[i]]);
			}
			
			EventManager.System.OnCurrencyUpdated(keys[i], currencies[keys[i]]);
		}
	}
	
	/// <summary>
	/// Routes cloud script results by function name. Deeplinking, GiftItems and GivePrize are
	/// handled; any other name is ignored.
	/// </summary>
	private void HandleCloudScript(string function, object arguments)
	{
		if (function == "Deeplinking")
		{
			// The arguments are cast to JsonObject, and its JSON text is parsed again into the
			// typed response.
			string argIncludesEscapedText = ((JsonObject)arguments).ToString();
			DeepLinkingResponse response = JsonWrapper.DeserializeObject<DeepLinkingResponse>(argIncludesEscapedText);

			if (response != null)
			{
				// AddRange appends, so a second identical deeplink adds the same entries again.
				// CalculateDiscount still uses only the first match for a sku.
				bonuses.AddRange(response.bonus);
				discounts.AddRange(response.discount);

				// Sign-in is requested only when not already logged in. The one-shot handler is
				// subscribed before Login so that it receives the result.
				if (!FacebookController.LoggedIn && response.fbsignin)
				{
					fbBonus = response.fbbonus;
					EventManager.Facebook.FacebookAuthenticationResult += HandleFacebookAuthentication;
					FacebookController.Login();
				}

				if (response.rategame)
				{
					Prime31.EtceteraAndroid.askForReviewNow("Enjoying the game?", "If you like our game let us know!");
				}

				if (!string.IsNullOrEmpty(response.openstore))
				{
					// Opens the tab of the first store item whose id contains the requested text,
					// ignoring case, then stops searching.
					for (int i = 0; i < DataStorage.StoreItems.Count; i++)
					{
						StoreItemDefinition item = DataStorage.StoreItems[i];

						if (item.id.ToLower().Contains(response.openstore.ToLower()))
						{
							EventManager.SupplyStore.OnOpenSupplyStore(item.tab, "deeplink");
							break;
						}
					}
				}

				if (!string.IsNullOrEmpty(response.url))
				{
					// The URL is opened through the DelayLink coroutine, not straight away.
					StartCoroutine(DelayLink(response.url));
				}

				// User properties are gathered into one dictionary and sent in a single update,
				// and only when at least one is present.
				Dictionary<string, string> props = new Dictionary<string, string>();
				for (int i = 0; i < response.userprop.Length; i++)
				{
					props.Add(response.userprop[i].property, response.userprop[i].value);
				}
				if (props.Count > 0) AnalyticSystem.UpdateUserProperties(props);

				if (response.itemgranted)
				{
					EventManager.Cloud.OnCurrenciesAndInventoryRequest();
				}

				if (!string.IsNullOrEmpty(response.eventTrigger))
				{
					AnalyticSystem.ReportEvent(response.eventTrigger);
				}

				// The offer starts at the current server time and is force-saved by
				// SetSpecialOfferState before the open-offer event fires.
				if (!string.IsNullOrEmpty(response.specialOfferSku))
				{
					SetSpecialOfferState(response.specialOfferSku, GameSystem.GetCurrentServerDateTime(), response.specialOfferDuration);
					EventManager.SpecialOffer.OnOpenSpecialOffer();
				}
			}
		}
		else if (function == "GiftItems")
		{
			// Only asks for the inventory again; no local state changes here.
			EventManager.Cloud.OnInventoryRequest();
		}
		else if (function == "GivePrize")
		{
			string argIncludesEscapedText = ((JsonObject)arguments).ToString();
			GivePrizeResponse response = JsonWrapper.DeserializeObject<GivePrizeResponse>(argIncludesEscapedText);
			
			if (response != null)
			{
				// Balances are reported first. ReportCoinsGained and ReportGemsGained measure the
				// gain against the local balance, so they must see it before it is updated.
				if (response.CurrencyBalances.ContainsKey("CN"))
				{
					ReportCoinsGained(response.CurrencyBalances["CN"], response.Source);
				}
				if (response.CurrencyBalances.ContainsKey("GM"))
				{
					ReportGemsGained(response.CurrencyBalances["GM"], response.Source);
				}

				if (response.ItemsGiven.Count > 0)
				{
					bool bSave = false;
					// Decorations from every source except taskSystem and dailyRewards are placed
					// in the current tank here. One save follows the loop, and only if at least
					// one decoration was added.
					if (response.Source != "taskSystem" && response.Source != "dailyRewards")
					{
						foreach (string itemId in response.ItemsGiven)
						{
							StoreItemDefinition item = DataStorage.GetStoreItem(itemId);
							if (item != null && item.tab == "decorate")
							{
								TankItemSave tis = new TankItemSave();
								tis.tankIndex = GameControl.Instance.CurrentTankIndex;
								tis.objectType = item.id;
								tis.timePlacedInTank = GameSystem.GetCurrentServerDateTime();
								tis.position = new Vector3(0f, 0f, -9999);	// Want it off screen when we get it.
								
								TankItems.SetObject(tis);
								EventManager.Game.OnDecorationAddedToTank(tis, GameControl.Instance.CurrentTankIndex);
								bSave = true;
							}
						}
					}
					if (bSave)
					{
						SaveController.SaveGame();
					}
					
					// The inventory is requested again whenever items were given, including for
					// the two sources skipped above.
					EventManager.Cloud.OnInventoryRequest();
				}
			}
		}
	}

	/// <summary>
	/// Earned amount is the server balance minus the local balance: local 200 and server 350 give
	/// 150. Only a positive gain leads to anything: the analytics events, CoinsEarnings being
	/// raised (which saves and fires OnCoinsEarned), and the new balance being pushed and broadcast
	/// as a currencies response. A zero or negative difference leaves everything untouched,
	/// including the local balance.
	/// </summary>
	public void ReportCoinsGained(int coinBalance, string source)
	{
		int coinsEarned = coinBalance - GetCurrency("CN");
		if (coinsEarned > 0)
		{
			AnalyticSystem.ReportEvent("FT2.ECONOMY.COINS_EARNED", new Dictionary<string, object>{{"earned", coinsEarned}, {"source", source}});

			GameSave.CoinsEarnings += coinsEarned;
			AnalyticSystem.UpdateUserProperties(new Dictionary<string, string>{{"coinsEarnings", GameSave.CoinsEarnings.ToString()}});
			AnalyticSystem.VirtualCurrencyGiven("CN", coinsEarned);
			
			SaveController.UpdateCurrency("CN", coinBalance);
			EventManager.Cloud.OnCurrenciesResponse(new Dictionary<string, int> {{"CN", coinBalance}});
		}
	}
	
	/// <summary>
	/// Same steps as ReportCoinsGained for the GM currency, updating GemsEarnings instead.
	/// </summary>
	public void ReportGemsGained(int gemBalance, string source)
	{
		int gemsEarned = gemBalance - GetCurrency("GM");
		if (gemsEarned > 0)
		{
			AnalyticSystem.ReportEvent("FT2.ECONOMY.GEMS_EARNED", new Dictionary<string, object>{{"earned", gemsEarned}, {"source", source}});

			GameSave.GemsEarnings += gemsEarned;
			AnalyticSystem.UpdateUserProperties(new Dictionary<string, string>{{"gemsEarnings", GameSave.GemsEarnings.ToString()}});
			AnalyticSystem.VirtualCurrencyGiven("GM", gemsEarned);
			
			SaveController.UpdateCurrency("GM", gemBalance);
			EventManager.Cloud.OnCurrenciesResponse(new Dictionary<string, int> {{"GM", gemBalance}});
		}
	}
	
	/// <summary>
	/// Waits for the end of the current frame, then one second that follows Time.timeScale, before
	/// opening the URL.
	/// </summary>
	IEnumerator DelayLink(string url)
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(1f);
		Application.OpenURL(url);
	}

	/// <summary>
	/// One-shot listener that only unsubscribes itself. The result values are not used here.
	/// </summary>
	private void HandleFacebookAuthentication(bool success, bool triggerLink)
	{
		EventManager.Facebook.FacebookAuthenticationResult -= HandleFacebookAuthentication;
	}

	/// <summary>
	/// Drops the first and last characters of the input. For each backslash it keeps only the
	/// character after it. The output length is the input length minus the number of backslashes
	/// minus 2. Example: the six characters "a\"b" give the three characters a"b.
	/// </summary>
	string RemoveEscaped(string input)
	{
		int numEscaped = input.Length - input.Replace("\\", string.Empty).Length;
		char[] output = new char[input.Length - numEscaped - 2];
		int strIndex = 1;
		for (int i = 0; i < output.Length; i++)
		{
			if (strIndex >= input.Length)
			{
				// We reached the end
				break;
			}
			
			if (strIndex + 1 < input.Length)
			{
				if (input[strIndex] == '\\')
				{
					// Maybe escaped
					if (input[strIndex + 1] == '\\')
					{
						// Escaped backslash
						output[i] = '\\';
						strIndex += 2;
					}
					else
					{
						output[i] = input[strIndex + 1];
						strIndex += 2;
					}
				}
				else
				{
					output[i] = input[strIndex];
					strIndex++;
				}
			}
			else
			{
				// We have reached the end
				output[i] = input[strIndex];
				break;
			}
		}
		return new string(output);
	}

	/// <summary>
	/// Stores the server player id as the uuid that Leaderboard entries carry.
	/// </summary>
	private void HandleGameServerLoggedIn(string player_id)
	{
		uuid = player_id;
	}

	private void HandleGameFirstLoad(Dictionary<string, SaveValue> data)
	{
		// Settings are read first because the audio toggles and volumes below come from them.
		// Unreadable JSON falls back to default settings.
		if (data.ContainsKey("settings"))
		{
			try {
				settings = JsonConvert.DeserializeObject<SettingsDefinition>(data["settings"].GetString());
			} catch {
				settings = new SettingsDefinition();
			}
		}
		
		EventManager.Audio.OnMusicToggled(settings.music);
		EventManager.Audio.OnSoundToggled(settings.sfx);
		SoundController.SetSFXVolume(settings.sfx);
		SoundController.SetMusicVolume(settings.music);
		
		// Keys that are present are assigned straight to fields, so they are not queued again. A
		// missing key that needs a value goes through its property setter, which queues and saves
		// it, as with SaveVersion and LaunchDate.
		if (data.ContainsKey("saveVersion"))
		{
			saveVersion = data["saveVersion"].GetInt();
		}
		else
		{
			SaveVersion = DataStorage.SaveVersion;
		}

		if (data.ContainsKey("player"))
		{
			player = data["player"].GetString();
		}

		if (data.ContainsKey("launchDate"))
		{
			launchDate = data["launchDate"].GetDate();
		}
		else
		{
			LaunchDate = GameSystem.GetCurrentServerDateTime();
		}

		if (data.ContainsKey("daysActive"))
		{
			daysActive = data["daysActive"].GetInt();
		}

		if (data.ContainsKey("daysActiveLifetime"))
		{
			daysActiveLifetime = data["daysActiveLifetime"].GetInt();
		}
		else
		{
			// Lifetime fallback: when there is no lifetime key, the plain counter just loaded
			// becomes the starting lifetime value. The same pattern follows for launches, IAPs,
			// ads and spend.
			daysActiveLifetime = daysActive;
		}

		if (data.ContainsKey("lastDayPlayed"))
		{
			lastDayPlayed = data["lastDayPlayed"].GetDate();
		}
		// Runs after daysActive, daysActiveLifetime and lastDayPlayed are loaded, because it
		// increments them. Called earlier, it would count from defaults that the loads then
		// overwrite.
		CheckLastDayPlayed();
		
		if (data.ContainsKey("sessions"))
		{
			sessions = data["sessions"].GetInt();
		}
		
		if (data.ContainsKey("gameLaunch"))
		{
			gameLaunch = data["gameLaunch"].GetInt();
		}

		if (data.ContainsKey("gameLaunchesLifetime"))
		{
			gameLaunchesLifetime = data["gameLaunchesLifetime"].GetInt();
		}
		else
		{
			gameLaunchesLifetime = gameLaunch;
		}

		if (data.ContainsKey("numIAPs"))
		{
			numIAPs = data["numIAPs"].GetInt();
		}

		if (data.ContainsKey("numIAPsLifetime"))
		{
			numIAPsLifetime = data["numIAPsLifetime"].GetInt();
		}
		else
		{
			numIAPsLifetime = numIAPs;
		}

		if (data.ContainsKey("numAdsViewed"))
		{
			numAdsViewed = data["numAdsViewed"].GetInt();
		}

		if (data.ContainsKey("adsViewedLifetime"))
		{
			adsViewedLifetime = data["adsViewedLifetime"].GetInt();
		}
		else
		{
			adsViewedLifetime = numAdsViewed;
		}

		if (data.ContainsKey("coinsEarnings"))
		{
			coinsEarnings = data["coinsEarnings"].GetInt();
		}

		if (data.ContainsKey("gemsEarnings"))
		{
			gemsEarnings = data["gemsEarnings"].GetInt();
		}

		if (data.ContainsKey("fishCured"))
		{
			fishCured = data["fishCured"].GetInt();
		}

		if (data.ContainsKey("fishSold"))
		{
			fishSold = data["fishSold"].GetInt();
		}

		if (data.ContainsKey("fishDead"))
		{
			fishDead = data["fishDead"].GetInt();
		}
		
		if (data.ContainsKey("spend"))
		{
			spend = data["spend"].GetFloat();
		}

		if (data.ContainsKey("spendLifetime"))
		{
			spendLifetime = data["spendLifetime"].GetFloat();
		}
		else
		{
			spendLifetime = spend;
		}

		if (data.ContainsKey("pauseCount"))
		{
			pauseCount = data["pauseCount"].GetInt();
		}

		if (data.ContainsKey("resetsCountLifetime"))
		{
			resetsCountLifetime = data["resetsCountLifetime"].GetInt();
		}

		if (data.ContainsKey("triggerOnces"))
		{
			try {
				triggerOnces = JsonConvert.DeserializeObject<List<string>>(data["triggerOnces"].GetString());
			} catch {
				triggerOnces = new List<string>();
			}
		}

		if (data.ContainsKey("iaps"))
		{
			try {
				iaps = JsonConvert.DeserializeObject<List<string>>(data["iaps"].GetString());
			} catch {
				iaps = new List<string>();
			}
		}

		// The ad system reads its own keys from the same data map.
		VeltaliaAdSystem.LoadSave(data);

		// The save counts as new only when none of gameStartTime, lastServerSaveTime or pausedTime
		// is stored; any one of them marks an existing game.
		bool newGame = true;
		if (data.ContainsKey("gameStartTime"))
		{
			gameStartTime = data["gameStartTime"].GetDate();
			newGame = false;
		}

		if (data.ContainsKey("lastServerSaveTime"))
		{
			lastServerSave = data["lastServerSaveTime"].GetDate();
			newGame = false;
		}

		if (data.ContainsKey("pausedTime"))
		{
			pausedTime = data["pausedTime"].GetTimeSpan();
			newGame = false;
		}

		// For a new game, the time stamps are set through setters so they are queued, and fish and
		// tanks start as empty lists. tankItems keeps its initial empty dictionary.
		if (newGame)
		{
			LastServerSaveTime = GameSystem.GetCurrentServerDateTime();
			PausedTime = new TimeSpan(0);
			GameStartTime = GameSystem.GetCurrentServerDateTime();

			fish = new SaveObjectList<FishData, int>(maxFish, "fish", false, new List<FishData>(), true);
			tanks = new SaveObjectList<TankData, int>(maxTanks, "tank", false, new List<TankData>(), true);
		}
		else
		{
			// For an existing game, the collections are rebuilt from the data map, and tank items
			// are parsed with TankItemSave.CreateFromJson.
			fish = new SaveObjectList<FishData, int>(maxFish, "fish", false, data, 100);
			tanks = new SaveObjectList<TankData, int>(maxTanks, "tank", false, data, 100);
			tankItems = new SaveObjectDictionary<string, TankItemSave>(maxTankItems, "tankItems", false, data, 10, TankItemSave.CreateFromJson);
		}

		if (data.ContainsKey("breedInfo"))
		{
			try {
				breedInfo = JsonConvert.DeserializeObject<BreedInfo>(data["breedInfo"].GetString());
			} catch {
				breedInfo = new BreedInfo();
			}
		}

		if (data.ContainsKey("tutorialSteps"))
		{
			try {
				tutorialSteps = JsonConvert.DeserializeObject<TutorialStepsData>(data["tutorialSteps"].GetString());
			} catch {
				tutorialSteps = new TutorialStepsData();
			}
		}

		if (data.ContainsKey("mascotData"))
		{
			try {
				mascotData = JsonConvert.DeserializeObject<MascotData>(data["mascotData"].GetString());
			} catch {
				mascotData = new MascotData();
			}
		}

		if (data.ContainsKey("dailyRewardsData"))
		{
			try {
				dailyRewardsData = JsonConvert.DeserializeObject<DailyRewardsData>(data["dailyRewardsData"].GetString());
			} catch {
				dailyRewardsData = new DailyRewardsData();
			}
		}

		// Unlike the other blocks, a missing or unreadable value here starts the timer at the
		// current server time and queues it, so the hourly reward is measured from this load.
		if (data.ContainsKey("hourlyRewardsData"))
		{
			try {
				hourlyRewardsData = JsonConvert.DeserializeObject<HourlyRewardData>(data["hourlyRewardsData"].GetString());
			} catch {
				hourlyRewardsData = new HourlyRewardData();
				hourlyRewardsData.TimeLastCollected = GameSystem.GetCurrentServerDateTime();

				SendStringToSave("hourlyRewardsData", JsonConvert.SerializeObject(s_instance.hourlyRewardsData));
			}
		}
		else
		{
			hourlyRewardsData = new HourlyRewardData();
			hourlyRewardsData.TimeLastCollected = GameSystem.GetCurrentServerDateTime();
			
			SendStringToSave("hourlyRewardsData", JsonConvert.SerializeObject(s_instance.hourlyRewardsData));
		}

		if (data.ContainsKey("melravexCrossPromoData"))
		{
			try {
				melravexCrossPromoData = JsonConvert.DeserializeObject<CrossPromoTankItemData>(data["melravexCrossPromoData"].GetString());
			} catch {
				melravexCrossPromoData = new CrossPromoTankItemData();
			}
		}

		if (data.ContainsKey("taskSystemData"))
		{
			try {
				taskSystemData = JsonConvert.DeserializeObject<TaskSystemData>(data["taskSystemData"].GetString());
			} catch {
				taskSystemData = new TaskSystemData();
			}
		}
		else
		{
			// With no stored task data, one Active slot is built for each task in the config of
			// the default wave number. That config must exist.
			taskSystemData = new TaskSystemData();

			TaskWaveConfig waveConfig = DataStorage.TaskSystemDef.GetWaveConfig(TaskSystem.WaveNum);
			foreach (TaskConfig taskConfig in waveConfig.Tasks)
			{
				taskSystemData.Tasks.Add(new TaskData{State = TaskData.TaskState.Active, Progress = 0, Type = taskConfig.GetId()});
			}
		}

		if (data.ContainsKey("specialOfferData"))
		{
			try {
				specialOfferData = JsonConvert.DeserializeObject<SpecialOfferData>(data["specialOfferData"].GetString());
			} catch {
				specialOfferData = new SpecialOfferData();
			}
		}

		// Raised only after every field has been set, so listeners see fully loaded data.
		EventManager.Load.OnUserLoaded();
	}

	/// <summary>
	/// Empty or null names are ignored, so a stored name is never blanked.
	/// </summary>
	private void HandleFacebookName(string name)
	{
		if (!string.IsNullOrEmpty(name))
		{
			Player = name;
		}
	}

	/// <summary>
	/// Takes the received list as the inventory and announces the change. Nothing is saved locally
	/// here.
	/// </summary>
	private void HandleUpdateInventory(List<InventoryItem> items)
	{
		inventory = items;

		EventManager.Cloud.OnInventoryUpdated();
	}
	
	/// <summary>
	/// Removes the item only when RemainingUses is exactly 0. The inventory-updated event fires
	/// before the item-used event.
	/// </summary>
	private void HandleInventoryItemConsumed(ItemUseInstance item)
	{	
		if (item.Item.RemainingUses == 0)
		{
			// used up the item
			inventory.Remove(item.Item);
		}
		
		EventManager.Cloud.OnInventoryUpdated();
		EventManager.Game.OnInventoryItemUsed(item);
	}
	
	/// <summary>
	/// For each purchased item that has a store definition: decorations are placed off-screen in
	/// the current tank and saved one by one, then an analytics event is reported by tab. Items
	/// with no definition are skipped entirely. Every price reported has the discount applied.
	/// </summary>
	private void HandleItemsPurchased(List<InventoryItem> items)
	{
		int currentTankIndex = GameControl.Instance.CurrentTankIndex;
		
		foreach (InventoryItem item in items)
		{
			StoreItemDefinition def = DataStorage.GetStoreItem(item.ItemId);
			if (def == null)
			{
				continue;
			}
			
			if (def.tab == "decorate")
			{
				TankItemSave tis = new TankItemSave();
				tis.tankIndex = currentTankIndex;
				tis.objectType = item.ItemId;
				tis.timePlacedInTank = GameSystem.GetCurrentServerDateTime();
				tis.position = new Vector3(0f, 0f, -9999);	// Want it off screen when we get it.
				
				TankItems.SetObject(tis);
				EventManager.Game.OnDecorationAddedToTank(tis, currentTankIndex);
				
				SaveController.SaveGame();
			}

			switch (def.tab)
			{
				case "upgrades":
				{
					string eventName = "FT2.PURCHASE.BUY_TANK_UPGRADE";
					Dictionary<string, object> eventProperties = new Dictionary<string, object>();
					eventProperties.Add("itemId", item.ItemId);
					eventProperties.Add("price", CalculateDiscount(item.ItemId, def.cost));
					eventProperties.Add("currency", def.currency);
					AnalyticSystem.ReportEvent(eventName, eventProperties);

					// The tank count user property is 1 plus each tank upgrade found in the
					// current inventory.
					if (item.ItemId == "upgrade_tank upgrade1" || item.ItemId == "upgrade_tank upgrade2")
					{
						int tanks = 1;
						if (IsInventoryItemAcquired("upgrade_tank upgrade1")) tanks++;
						if (IsInventoryItemAcquired("upgrade_tank upgrade2")) tanks++;
						AnalyticSystem.UpdateUserProperties(new Dictionary<string, string>{{"tanks", tanks.ToString()}});
					}
					break;
				}
				case "research":
				{
					string eventName = "FT2.PURCHASE.BUY_RESEARCH";
					Dictionary<string, object> eventProperties = new Dictionary<string, object>();
					eventProperties.Add("itemId", item.ItemId);
					eventProperties.Add("price", CalculateDiscount(item.ItemId, def.cost));
					eventProperties.Add("currency", def.currency);
					AnalyticSystem.ReportEvent(eventName, eventProperties);

					// The max-level events carry 4, the highest value the level functions above
					// can return.
					if (item.ItemId == "research_icon_advertizing3")
					{
						string eventMaxName = "FT2.RESEARCH.MAX_AD_RESEARCH_LVL_REACHED";
						Dictionary<string, object> eventMaxProperties = new Dictionary<string, object>();
						eventMaxProperties.Add("adResearchMax", 4);
						eventMaxProperties.Add("resetsCount", GameSave.ResetsCountLifetime);
						AnalyticSystem.ReportEvent(eventMaxName, eventMaxProperties);
					}
					else if (item.ItemId == "research_icon_environment3")
					{
						string eventMaxName = "FT2.RESEARCH.MAX_ENV_RESEARCH_LVL_REACHED";
						Dictionary<string, object> eventMaxProperties = new Dictionary<string, object>();
						eventMaxProperties.Add("envResearchMax", 4);
						eventMaxProperties.Add("resetsCount", GameSave.ResetsCountLifetime);
						AnalyticSystem.ReportEvent(eventMaxName, eventMaxProperties);
					}
					else if (item.ItemId == "research_icon_food3")
					{
						string eventMaxName = "FT2.RESEARCH.MAX_FOOD_RESEARCH_LVL_REACHED";
						Dictionary<string, object> eventMaxProperties = new Dictionary<string, object>();
						eventMaxProperties.Add("foodResearchMax", 4);
						eventMaxProperties.Add("resetsCount", GameSave.ResetsCountLifetime);
						AnalyticSystem.ReportEvent(eventMaxName, eventMaxProperties);
					}
					
					// After any purchase in a research line, that line's level user property is
					// recomputed from the inventory.
					if (item.ItemId.StartsWith("research_icon_advertizing"))
					{
						AnalyticSystem.UpdateUserProperties(new Dictionary<string, string>{{"advertising", GetAdvertisingLevel().ToString()}});
					}
					else if (item.ItemId.StartsWith("research_icon_environment"))
					{
						AnalyticSystem.UpdateUserProperties(new Dictionary<string, string>{{"environment", GetEnvironmentLevel().ToString()}});
					}
					else if (item.ItemId.StartsWith("research_icon_food"))
					{
						AnalyticSystem.UpdateUserProperties(new Dictionary<string, string>{{"food", GetFoodLevel().ToString()}});
					}
					break;
				}
				case "decorate":
				{
					string eventName = "FT2.PURCHASE.BUY_DECORATION";
					Dictionary<string, object> eventProperties = new Dictionary<string, object>();
					eventProperties.Add("itemId", item.ItemId);
					eventProperties.Add("price", CalculateDiscount(item.ItemId, def.cost));
					eventProperties.Add("currency", def.currency);
					AnalyticSystem.ReportEvent(eventName, eventProperties);

					// Counts every decorate-tab store item present in the inventory, not just this
					// purchase.
					int acquiredDecorations = 0;
					List<StoreItemDefinition> defs = DataStorage.StoreItems;
					foreach (StoreItemDefinition storeItemDef in defs)
					{
						if (storeItemDef.tab != "decorate") continue;
						if (IsInventoryItemAcquired(storeItemDef.id)) acquiredDecorations++;
					}
					AnalyticSystem.UpdateUserProperties(new Dictionary<string, string>{{"decorations", acquiredDecorations.ToString()}});
					break;
				}
				case "supplies":
				{
					// Supplies are reported in three groups: the two treatment ids as medicine,
					// ids containing _eggs_ as eggs, and all others as other consumables.
					if (item.ItemId == "supplies_fungaltreatment" || item.ItemId == "supplies_icktreatment")
					{
						string eventName = "FT2.PURCHASE.BUY_MEDICINE";
						Dictionary<string, object> eventProperties = new Dictionary<string, object>();
						eventProperties.Add("itemId", item.ItemId);
						eventProperties.Add("price", CalculateDiscount(item.ItemId, def.cost));
						eventProperties.Add("currency", def.currency);
						AnalyticSystem.ReportEvent(eventName, eventProperties);
					}
					else if (item.ItemId.Contains("_eggs_"))
					{
						string eventName = "FT2.PURCHASE.BUY_EGGS";
						Dictionary<string, object> eventProperties = new Dictionary<string, object>();
						eventProperties.Add("itemId", item.ItemId);
						eventProperties.Add("price", CalculateDiscount(item.ItemId, def.cost));
						eventProperties.Add("currency", def.currency);
						AnalyticSystem.ReportEvent(eventName, eventProperties);
					}
					else
					{
						string eventName = "FT2.PURCHASE.BUY_OTHER_CONSUMABLES";
						Dictionary<string, object> eventProperties = new Dictionary<string, object>();
						eventProperties.Add("itemId", item.ItemId);
						eventProperties.Add("price", CalculateDiscount(item.ItemId, def.cost));
						eventProperties.Add("currency", def.currency);
						AnalyticSystem.ReportEvent(eventName, eventProperties);
					}
					break;
				}
			}
		}
	}



	/// <summary>
	/// Each helper wraps the value and its isPublic and isRank flags in a SaveValue and passes it
	/// to SaveController.UpdateKey. None of them saves; callers follow with SaveGame or ForceSave,
	/// or the value waits for the next save.
	/// </summary>
	public static void SendStringToSave(string key, string value, bool isPublic = false, bool isRank = false)
	{
		SaveController.UpdateKey(key, new SaveValue(value, isPublic, isRank));
	}
	
	public static void SendIntToSave(string key, int value, bool isPublic = false, bool isRank = false)
	{
		SaveController.UpdateKey(key, new SaveValue(value, isPublic, isRank));
	}
	
	public static void SendFloatToSave(string key, float value, bool isPublic = false, bool isRank = false)
	{
		SaveController.UpdateKey(key, new SaveValue(value, isPublic, isRank));
	}

	public static void SendColorToSave(string key, Color value, bool isPublic = false, bool isRank = false)
	{
		SaveController.UpdateKey(key, new SaveValue(value, isPublic, isRank));
	}

	public static void SendDateToSave(string key, DateTime value, bool isPublic = false, bool isRank = false)
	{
		SaveController.UpdateKey(key, new SaveValue(value, isPublic, isRank));
	}

	public static void SendTimeSpanToSave(string key, TimeSpan value, bool isPublic = false, bool isRank = false)
	{
		SaveController.UpdateKey(key, new SaveValue(value, isPublic, isRank));
	}

	public static void SendBoolToSave(string key, bool value, bool isPublic = false, bool isRank = false)
	{
		SaveController.UpdateKey(key, new SaveValue(value, isPublic, isRank));
	}

	/// <summary>
	/// Counts a new active day when at least 24 hours have passed since the last recorded day, not
	/// when the calendar date changes. Example: last at 10:00, next load at 09:00 the following day
	/// is 23 hours, so nothing is counted. When it does count, both counters rise by one and
	/// LastDayPlayed moves to now, each setter saving.
	/// </summary>
	public static void CheckLastDayPlayed()
	{
		if (s_instance == null) return;
		
		DateTime currentDateTime = GameSystem.GetCurrentServerDateTime();
		if (currentDateTime.Subtract(GameSave.LastDayPlayed).TotalDays >= 1)
		{
			DaysActive = s_instance.daysActive + 1;
			DaysActiveLifetime = s_instance.daysActiveLifetime + 1;
			LastDayPlayed = currentDateTime;
		}
	}

	/// <summary>
	/// Lets callers tell real state apart from the defaults returned when there is no instance.
	/// </summary>
	public static bool Exists()
	{
		return s_instance != null;
	}
	
	/* time of last server save */
	private DateTime lastServerSave = new DateTime(0);
	private DateTime gameStartTime = new DateTime(0);
	private string fbBonus = string.Empty;

	private List<Bonus> bonuses = new List<Bonus>();
	private List<Discount> discounts = new List<Discount>();

	/// <summary>
	/// The single shared instance that every static member reads. Set in Awake and cleared in
	/// OnDestroy.
	/// </summary>
	private static GameSave s_instance = null;
}
