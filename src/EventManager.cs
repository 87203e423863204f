/*
 * Provides a static publish-subscribe hub so that unrelated parts of the game can signal each
 * other through named hooks instead of holding references to each other. EventManager itself holds
 * only shared delegate types and a debug switch. Each nested static class groups the hooks for one
 * area: loading, audio, saving, cloud services, store and purchases, gameplay, and several
 * windows. Every hook pairs a static delegate member with a raise method. Subscribers add handlers
 * to the member, and publishers call the raise method, which can log and then runs every attached
 * handler at once on the caller's thread, in the order they were added. All of this state is
 * static and shared across the whole program, so a handler stays attached until it is removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

// Our own Event code.  
// I don't like useing C#'s alternative because it becomes an agregate of MonoBehaviours.  I perfer to seperate code, so it's a bit more like hooking than event handling.
// At some point, we want to do a broadcast hook, so we can hook to a class on the oposite side of the scene.

public class EventManager
{
	#pragma warning disable 0067
	#region State

	/// <summary>
	/// Read by almost every raise method before it logs. The getter always returns false, so none
	/// of the log branches run, and the JSON serialization and member access inside them cost
	/// nothing. If it returned true, each raise method would first write a coloured line through
	/// DebugTool. Those lines dereference their arguments (for example fish.Id or
	/// item.Item.ItemId), so a null argument would then throw before any handler runs.
	/// </summary>
	private static bool enableEventDebugging { get { return false; } }
	
	#endregion

	#region Delegates

	/// <summary>
	/// These are the signatures shared by the hooks below, and each name lists its parameter types
	/// in order, so BoolBoolDelegate takes two bools. One delegate type often serves several
	/// unrelated hooks. Changing a signature here changes every event declared with it and breaks
	/// every handler attached to those events.
	/// </summary>
	public delegate void VoidDelegate();
	public delegate void BoolDelegate(bool value);
	public delegate void BoolBoolDelegate(bool v1, bool v2);
	/// <summary>
	/// Used by Cloud.GetTimeResponse. DateTime is a value type, so each handler receives its own
	/// copy of the time passed in.
	/// </summary>
	public delegate void DateTimeDelegate(DateTime time);
	public delegate void FloatDelegate(float value);
	public delegate void StringDelegate(string value);
	public delegate void StringBoolStringDelegate(string id, bool success, string message);
	public delegate void StringStringDelegate(string value1, string value2);
	public delegate void StringStringStringDelegate(string value1, string value2, string value3);
	public delegate void StringIntDelegate(string value1, int value2);
	public delegate void StringIntStringDelegate(string val1, int val2, string val3);
	public delegate void ColorBoolDelegate(Color col, bool cancel);
	public delegate void StringFloatDelegate(string val, float val1);
	public delegate void IntDelegate(int val);
	/// <summary>
	/// The cloud script hooks use this type. The second argument is typed object, so handlers must
	/// cast it to whatever the publisher passed and must accept null, because OnCloudScriptRequest
	/// defaults it to null.
	/// </summary>
	public delegate void StringObjectDelegate(string v1, object v2);
	public delegate void IntIntIntDelegate(int val1, int val2, int val3);
	public delegate void IntIntIntIntStringDelegate(int val1, int val2, int val3, int val4, string val5);
	public delegate void IntIntIntStringDelegate(int val1, int val2, int val3, string val4);
	/// <summary>
	/// Carries the four values of Store.OnStoreCurrenciesResponse in the same order: an int offset,
	/// two floats and the user's currency string. Nothing here checks that the second float is the
	/// inverse of the first.
	/// </summary>
	public delegate void IntFloatFloatStringDelegate(int currencyOffset, float usdExchange, float usdExchangeInverse, string userCurrency);
	public delegate void ThreeStringsDelegate(String v1, String v2, String v3);
	/// <summary>
	/// Takes the new scene first and the old scene second. Both System scene hooks keep that order.
	/// Both parameters are GameScenes, so a handler that swaps them still compiles but reads the
	/// transition backwards.
	/// </summary>
	public delegate void GameScenesGameScenesDelegate(GameScenes new_scene, GameScenes old_scene);
	public delegate void LocalNotificationDelegate(LocalNotificationDefinition definition);
	/// <summary>
	/// The delay is a long count of seconds, passed through unchanged by
	/// System.OnLocalNotificationScheduled.
	/// </summary>
	public delegate void LocalNotificationSecondsDelegate(LocalNotificationDefinition definition, long inSeconds);
	#endregion 
	
	#region Delegates Saving
	/// <summary>
	/// Carries the version number of the loaded save together with its key/value data. Every
	/// handler of Save.UpgradeGameSaveRequest receives the same dictionary instance, so an entry
	/// rewritten in place by one handler is what the next handler sees.
	/// </summary>
	public delegate void IntDictionaryStringSaveValue(int version_loaded, Dictionary<string, SaveValue> data);
	public delegate void StringSaveValueDictionaryDelegate(Dictionary<string, SaveValue> dict);
	public delegate void StringCurrencyValueDictionaryDelegate(Dictionary<string, CurrencyValue> dict);
	/// <summary>
	/// The price appears twice, as a uint count named pennies and as a display string.
	/// Save.OnValidateGooglePurchase fills it by position from differently named arguments; the
	/// mapping is traced at that method.
	/// </summary>
	public delegate void GoogleStoreValidateDelegate(string productid, string purchasedata, string signature, uint pennies, string price, string cc);
	/// <summary>
	/// Unlike the Google signature, the price here is a single int with no display string, and the
	/// user id is passed last.
	/// </summary>
	public delegate void AmazonValidateDelegate(string productId, string receiptData, int price, string currencyCode, string amazonUserId);
	
	#endregion
	
	#region Delegates Leaderboard
	/// <summary>
	/// Leaderboard queries take a rank name plus an int position and count. This file puts no
	/// limits on either number.
	/// </summary>
	public delegate void LeaderboardRequestDelegate(string rank, int position, int count);
	public delegate void LeaderboardResponseDelegate(List<LeaderboardEntry> entries);
	public delegate void LeaderboardResponseCurrentDelegate(LeaderboardEntry entry);
	
	#endregion

	#region Delegates Store Hooks
	/// <summary>
	/// Cloud.CurrenciesResponse and PreCurrenciesResponse both use this type, passing currency
	/// names mapped to int amounts.
	/// </summary>
	public delegate void StringIntDictionaryDelegate(Dictionary<string, int> dict);
	/// <summary>
	/// A delegate type even though the name has no Delegate suffix. Cloud.CustomTitleData uses it
	/// to pass string-to-string title data.
	/// </summary>
	public delegate void StringStringDictionary(Dictionary<string, string> dict);

	#endregion                     

	#region Delegates UI

	public delegate void DetailLevelChangedDelegate(int new_level, int old_level);
	/// <summary>
	/// Its (Scene, LoadSceneMode) parameter list is the same shape as Unity's
	/// SceneManager.sceneLoaded callback. System.OnUnitySceneChanged uses it.
	/// </summary>
	public delegate void SceneLoadSceneMoadDelegate(Scene scene, LoadSceneMode mode);
	public delegate void StringStringStringDictionaryDelegate(string key, Dictionary<string,string> dict);
	/// <summary>
	/// The screen position here is a Vector2, even though Game.OnMapTapped accepts a Vector3 for
	/// it.
	/// </summary>
	public delegate void MapTouchedDelegate(Vector3 worldPos, Vector2 screenPos);
		
	#endregion

	#region Delegates Fish

	/// <summary>
	/// Game.FishSelected and Game.FishDeselected use this type, passing the Fish object itself
	/// rather than its id.
	/// </summary>
	public delegate void FishDelegate(Fish fish);
	public delegate void TankItemDecorationDelegate(TankItemDecoration tankItemDecoration);

	#endregion

	/// <summary>
	/// Holds the start-up hooks that announce when definitions, settings, saves, bundles, the user
	/// and menus have loaded. The class sets no order among them; each fires only when some caller
	/// invokes its On method. A handler added after a hook has already fired does not receive that
	/// earlier raise.
	/// </summary>
	public static class Load
	{
		#region Store Hooks

		/// <summary>
		/// Declared with the event keyword, so outside code can only add or remove handlers. Only
		/// code inside Load can invoke it, which is why publishers must call OnDefinitionLoaded
		/// rather than DefinitionLoaded().
		/// </summary>
		public static event VoidDelegate DefinitionLoaded;
		public static void             OnDefinitionLoaded()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: DefinitionLoaded</color>");}

			// The null check covers the case with no subscribers: an event with no handlers is
			// null, and invoking it would throw NullReferenceException. Handlers run one after
			// another. If one throws, the rest are skipped and the exception reaches whoever
			// called the raise method. The same holds for every raise method in this file.
			if(DefinitionLoaded != null) DefinitionLoaded();
		}

		public static event VoidDelegate SettingsLoaded;
		public static void OnSettingsLoaded()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: SettingsLoaded</color>");}

			if(SettingsLoaded != null) SettingsLoaded();
		}

		public static event VoidDelegate SaveLoaded;
		public static void OnSaveLoaded()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: SaveLoaded</color>");}
			
			if(SaveLoaded != null) SaveLoaded();
		}

		public static event VoidDelegate GameLoaded;
		public static void OnGameLoaded()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: GameLoaded</color>");}
			if(GameLoaded != null) GameLoaded();

		}

		public static event VoidDelegate MenuLoaded;
		public static void OnMenuLoaded()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: MenuLoaded</color>");}

			if(MenuLoaded != null) MenuLoaded();
		}

		public static event VoidDelegate BundlesLoaded;
		public static void OnBundlesLoaded()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: BundlesLoaded</color>");}

			if(BundlesLoaded != null) BundlesLoaded();
		}

		/// <summary>
		/// Every handler receives the same save dictionary instance that the caller passed, so
		/// changes a handler makes to it are visible to the handlers after it and to the caller.
		/// </summary>
		public static event StringSaveValueDictionaryDelegate GameFirstLoad;
		public static void OnGameFirstLoad(Dictionary<string, SaveValue> data)
		{
			// Serializes the whole save dictionary with Json.NET. This runs only when debugging is
			// on, and a large save would make this line slow.
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: GameFirstLoad</color>\ndata:\n" + JsonConvert.SerializeObject(data));}

			if(GameFirstLoad != null) GameFirstLoad(data);
		}
		

		/// <summary>
		/// A plain no-argument signal, like most Load hooks. Handlers learn only that the raise
		/// happened and must fetch any state they need from elsewhere.
		/// </summary>
		public static event VoidDelegate GlobalCreatorInitialized;
		public static void OnGlobalCreatorInitialized()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: GlobalCreatorInitialized</color>");}

			if(GlobalCreatorInitialized != null) GlobalCreatorInitialized();
		}
		
		public static event VoidDelegate UserLoaded;
		public static void OnUserLoaded()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: UserLoaded</color>");}

			if(UserLoaded != null) UserLoaded();
		}
		
		#endregion

	}
	
	/// <summary>
	/// Holds the hooks for sound and music state. The music and sound toggles carry a float rather
	/// than a bool, so handlers get whatever number the caller passes. Nothing here clamps or
	/// checks it.
	/// </summary>
	public static class Audio
	{
		#region Misc
		
		public static event VoidDelegate            SoundControllerReady;
		public static void                          OnSoundControllerReady()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: SoundControllerReady</color>");}
			
			if(SoundControllerReady != null) SoundControllerReady();
		}
		
		public static event FloatDelegate           MusicToggled;
		public static void                          OnMusicToggled(float value)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: MusicToggled</color>\nvalue: " + value);}

			if(MusicToggled != null) MusicToggled(value);
		}
		
		/// <summary>
		/// Repeat and random are separate bool hooks. Raising one does not raise the other, so a
		/// listener that cares about both must subscribe to each.
		/// </summary>
		public static event BoolDelegate            MusicRepeatToggled;
		public static void                          OnMusicRepeatToggled(bool value)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: MusicRepeatToggled</color>\nvalue: " + value);}
			
			if(MusicRepeatToggled != null) MusicRepeatToggled(value);
		}
		
		public static event BoolDelegate            MusicRandomToggled;
		public static void                          OnMusicRandomToggled(bool value)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: MusicRandomToggled</color>\nvalue: " + value);}
			
			if(MusicRandomToggled != null) MusicRandomToggled(value);
		}
		
		
		/// <summary>
		/// MusicFinished and MusicChanged pass only a track id string. This class keeps no current
		/// track, so a listener that needs one must remember the last id it received.
		/// </summary>
		public static event StringDelegate          MusicFinished;
		public static void                          OnMusicFinished(string id)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: MusicFinished</color>\nvalue: " + id);}
			
			if(MusicFinished != null) MusicFinished(id);
		}
		
		public static event StringDelegate          MusicChanged;
		public static void                          OnMusicChanged(string id)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: MusicChanged</color>\nvalue: " + id);}
			
			if(MusicChanged != null) MusicChanged(id);
		}
		
		public static event FloatDelegate			SoundToggled;
		public static void							OnSoundToggled(float value)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: SoundToggled</color>\nvalue: " + value);}
			
			if(SoundToggled != null) SoundToggled(value);
		}
		
		#endregion
	}

	/// <summary>
	/// Holds the hooks around saving and loading saves. Nothing here orders them: each raise method
	/// fires its own event at once and on its own, so a pre-save request before a save request, or
	/// a done signal after a saved signal, happens only if callers raise them in that order.
	/// </summary>
	public static class Save
	{
		#region Save Hooks

		/// <summary>
		/// Both arguments go to every handler unchanged. A handler that upgrades step by step can
		/// compare version_loaded with its own version and edit the shared dictionary in place.
		/// </summary>
		public static event IntDictionaryStringSaveValue UpgradeGameSaveRequest;
		public static void                      OnUpgradeGameSaveRequest(int version_loaded, Dictionary<string, SaveValue> data)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: UpgradeGameSaveRequest</color>\nversion_loaded: " + version_loaded + " data:\n" + JsonConvert.SerializeObject(data));}
			
			if(UpgradeGameSaveRequest != null) UpgradeGameSaveRequest(version_loaded, data);
		}


		/// <summary>
		/// Carries no data, so handlers that must prepare state before a save can only act on their
		/// own fields.
		/// </summary>
		public static event VoidDelegate PreSaveRequest;
		public static void OnPreSaveRequest()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: PreSaveRequeste</color>");}
			
			if(PreSaveRequest != null) PreSaveRequest();
		}
		
		/// <summary>
		/// Each handler receives the same dictionary, so handlers can write their own keys into it,
		/// and the caller sees those writes after the method returns. If two handlers write the
		/// same key, the value from the one added later stays.
		/// </summary>
		public static event StringSaveValueDictionaryDelegate SaveGameRequest;
		public static void                      OnSaveGameRequest(Dictionary<string, SaveValue> data)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: SaveGameRequest</color>\ndata:\n" + JsonConvert.SerializeObject(data));}

			if(SaveGameRequest != null) SaveGameRequest(data);
		}
		
		public static event VoidDelegate        GameSaved;
		public static void                      OnGameSaved()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: GameSaved</color>");}

			if(GameSaved != null) GameSaved();
		}
		
		public static event VoidDelegate        GameSaveDone;
		public static void                      OnGameSaveDone()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: GameSaveDone</color>");}
			
			if(GameSaveDone != null) GameSaveDone();
		}
		
		/// <summary>
		/// Works like SaveGameRequest but with CurrencyValue entries. The currency dictionary is
		/// shared in the same way across all handlers.
		/// </summary>
		public static event StringCurrencyValueDictionaryDelegate SaveCurrencyRequest;
		public static void                      OnSaveCurrencyRequest(Dictionary<string, CurrencyValue> data)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: SaveCurrencyRequest</color>\ndata:\n" + JsonConvert.SerializeObject(data));}

			if(SaveCurrencyRequest != null) SaveCurrencyRequest(data);
		}
		
		public static event VoidDelegate        CurrenciesSaved;
		public static void                      OnCurrenciesSaved()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CurrenciesSaved</color>");}

			if(CurrenciesSaved != null) CurrenciesSaved();
		}
		
		/// <summary>
		/// Failures pass no reason, so listeners cannot tell why a save failed from this hook
		/// alone.
		/// </summary>
		public static event VoidDelegate GameSaveFailed;
		public static void               OnGameSaveFailed()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: GameSaveFailed</color>");}
			
			if(GameSaveFailed != null) GameSaveFailed();
		}
		
		public static event VoidDelegate        CurrenciesSaveFailed;
		public static void                      OnCurrenciesSaveFailed()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CurrenciesSaveFailed</color>");}

			if(CurrenciesSaveFailed != null) CurrenciesSaveFailed();
		}
		
		#endregion
	}
	
	/// <summary>
	/// Holds the hooks for remote-service traffic: leaderboards, cloud script calls, currencies,
	/// title data, login, server time and inventory. Requests and responses are separate hooks with
	/// no id that links them. A handler that answers a request must raise the matching response
	/// itself, and a response listener cannot tell which request produced it.
	/// </summary>
	public static class Cloud
	{
		#region Leaderboard
		/// <summary>
		/// Raised by the asking side with a rank name and the window to fetch. A service handler is
		/// expected to reply by calling OnLeaderboardResponse.
		/// </summary>
		public static event LeaderboardRequestDelegate       LeaderboardRequest;
		public static void                                   OnLeaderboardRequest(string rank, int position, int count)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: LeaderboardRequest</color>\nrank: \"" + rank + "\", position: " + position + ", count: " + count);}
			
			if(LeaderboardRequest != null) LeaderboardRequest(rank, position, count);
		}
		
		public static event StringDelegate                   LeaderboardRequestCurrent;
		public static void                                   OnLeaderboardRequestCurrent(string rank)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: LeaderboardRequestCurrent</color>\nrank: \"" + rank + "\"");}

			if(LeaderboardRequestCurrent != null) LeaderboardRequestCurrent(rank);
		}
		
		/// <summary>
		/// Every handler gets the same list instance, so sorting or trimming it in one handler
		/// changes what later handlers see.
		/// </summary>
		public static event LeaderboardResponseDelegate      LeaderboardResponse;
		public static void                                   OnLeaderboardResponse(List<LeaderboardEntry> entries)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: LeaderboardResponse</color>\nentries:\n" + JsonConvert.SerializeObject(entries));}
			
			if(LeaderboardResponse != null) LeaderboardResponse(entries);
		}

		public static event LeaderboardResponseCurrentDelegate LeaderboardResponseCurrent;
		public static void                                     OnLeaderboardResponseCurrent(LeaderboardEntry entry)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: LeaderboardResponseCurrent</color>\nentry:\n" + JsonConvert.SerializeObject(entry));}

			if(LeaderboardResponseCurrent != null) LeaderboardResponseCurrent(entry);
		}

		#endregion

	    #region Cloud Script
	    public static event StringObjectDelegate CloudScriptRequest;
	    /// <summary>
	    /// args defaults to null, so OnCloudScriptRequest("name") is valid, and handlers must
	    /// accept a null second argument.
	    /// </summary>
	    public static void OnCloudScriptRequest(string function, object args = null)
	    {
	        // The null test is there because args.ToString() would throw on null. For an object
	        // that does not override ToString, the line prints the type name rather than the
	        // contents.
	        if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CloudScriptRequest</color>\nfunction: " + function + ", args: " + (args == null ? "null" : args.ToString() + ""));}
	        
	        if(CloudScriptRequest != null) CloudScriptRequest(function, args);
	    }
		
	    public static event StringObjectDelegate CloudScriptResponse;
	    public static void OnCloudScriptResponse(string function, object args)
	    {
	        if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CloudScriptResponse</color>\nfunction: " + function + ", args: " + (args == null ? "null" : args.ToString() + ""));}
	        
	        if(CloudScriptResponse != null) CloudScriptResponse(function, args);
	    }

		/// <summary>
		/// Has the same shape as the cloud script hooks but with no default for args, so callers
		/// must always pass a second argument, even if it is null.
		/// </summary>
		public static event StringObjectDelegate CloudCurrencyTransactionRequest;
		public static void OnCloudCurrencyTransactionRequest(string function, object args)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CloudCurrencyTransactionRequest</color>\nfunction: " + function + ", args: " + (args == null ? "null" : args.ToString() + ""));}
			
			if(CloudCurrencyTransactionRequest != null) CloudCurrencyTransactionRequest(function, args);
		}

		#endregion
		
		#region Currency
		/// <summary>
		/// This combined request and CurrenciesRequest are separate hooks. Raising one does not
		/// raise the other.
		/// </summary>
		public static event VoidDelegate                                 CurrenciesAndInventoryRequest;
		public static void                                               OnCurrenciesAndInventoryRequest()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CurrenciesAndInventoryRequest</color>");}
			
			if(CurrenciesAndInventoryRequest != null) CurrenciesAndInventoryRequest();
		}
		
		
		public static event VoidDelegate                                 CurrenciesRequest;
		public static void                                               OnCurrenciesRequest()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CurrenciesRequest</color>");}
			
			if(CurrenciesRequest != null) CurrenciesRequest();
		}
		
		public static event StringIntDictionaryDelegate                  PreCurrenciesResponse; // Work-around for house-keeping code hitting this event first, before SaveManager Currencies (CurrencyManager) do.
		
		public static event StringIntDictionaryDelegate                  CurrenciesResponse;
		public static void                                               OnCurrenciesResponse(Dictionary<string, int> values)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CurrenciesResponse</color>\nvalues:\n" + JsonConvert.SerializeObject(values));}
			
			// All PreCurrenciesResponse handlers run before any CurrenciesResponse handler,
			// whatever order they subscribed in. Both lists receive the same dictionary instance,
			// so a pre handler's changes are what the main handlers read. If a pre handler throws,
			// no CurrenciesResponse handler runs.
			if(PreCurrenciesResponse != null) PreCurrenciesResponse(values);
			
			if(CurrenciesResponse != null) CurrenciesResponse(values);
		}
		#endregion
		
		#region Playfab
		/// <summary>
		/// Title data is passed as a string-to-string dictionary. Handlers must parse any numbers
		/// or JSON held in the values themselves.
		/// </summary>
		public static event StringStringDictionary                       CustomTitleData;
		public static void                                               OnCustomTitleData(Dictionary<string, string> values)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CustomTitleData</color>\nvalues:\n" + JsonConvert.SerializeObject(values));}

			if(CustomTitleData != null) CustomTitleData(values);
		}
		
		/// <summary>
		/// The player id string is handed over as received. Nothing here checks that it is
		/// non-empty.
		/// </summary>
		public static event StringDelegate          GameServerLoggedIn;
		public static void                          OnGameServerLoggedIn(string player_id)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: GameServerLoggedIn</color>\nplayer_id: \"" + player_id + "\"");}
			
			if(GameServerLoggedIn != null) GameServerLoggedIn(player_id);
		}
		
		/// <summary>
		/// Reports three strings in order: an error code, a message and an object dump. Because all
		/// three are strings, passing them in the wrong order still compiles.
		/// </summary>
		public static event StringStringStringDelegate          GameServerError;
		public static void                                      OnGameServerError(string error, string message, string object_string)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: GameServerError</color>\nerror: \"" + error + "\", message: \"" + message + "\", object_string: \"" + object_string + "\"");}
			
			if(GameServerError != null) GameServerError(error, message, object_string);
		}
		
		/// <summary>
		/// GameServiceAuthenticationResult and PlayfabFacebookLinkedResult carry only a success
		/// flag with no error detail. Any detail would have to come through GameServerError.
		/// </summary>
		public static event BoolDelegate GameServiceAuthenticationResult;
		public static void               OnGameServiceAuthenticationResult(bool success)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: GameServiceAuthenticationResult</color>\nsuccess: \"" + success + "\"");}
			
			if(GameServiceAuthenticationResult != null) GameServiceAuthenticationResult(success);
		}
		
		public static event BoolDelegate PlayfabFacebookLinkedResult;
		public static void               OnPlayfabFacebookLinkedResult(bool success)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: PlayfabFacebookLinkedResult</color>\nsuccess: \"" + success + "\"");}
			
			if(PlayfabFacebookLinkedResult != null) PlayfabFacebookLinkedResult(success);
		}
		
		/// <summary>
		/// Pairs with OnGetTimeResponse only by convention. The request carries nothing, and the
		/// response gets no link back to who asked.
		/// </summary>
		public static event VoidDelegate GetTimeRequest;
		public static void OnGetTimeRequest()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: GetTimeRequest</color>");}
			
			if(GetTimeRequest != null) GetTimeRequest();
		}
		
		public static event DateTimeDelegate GetTimeResponse;
		public static void OnGetTimeResponse(DateTime time)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: GetTimeResponse</color>\ntime: " + time);}
			
			if(GetTimeResponse != null) GetTimeResponse(time);
		}
		#endregion

		#region Inventory
		/// <summary>
		/// Unlike the events above, the inventory hooks are public Action fields. Outside code can
		/// invoke them directly or assign them with =, which drops every handler already attached,
		/// so subscribers should use += and -=. The global:: prefix is needed because the nested
		/// class EventManager.System hides the System namespace inside EventManager, so a plain
		/// System.Action would not resolve here.
		/// </summary>
		public static global::System.Action InventoryRequest;
		public static void OnInventoryRequest()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: InventoryRequest</color>");}
				
			if(InventoryRequest!=null)InventoryRequest();
		}

		/// <summary>
		/// UpdateInventory hands listeners a list of items, while InventoryUpdated below is a
		/// no-argument signal. They are separate hooks, and raising one does not raise the other.
		/// </summary>
		public static global::System.Action<List<InventoryItem>> UpdateInventory;
		public static void OnUpdateInventory(List<InventoryItem> items)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: UpdateInventory</color>\nitems:\n" + JsonConvert.SerializeObject(items));}
				
			if(UpdateInventory!=null)UpdateInventory(items);
		}

		public static global::System.Action InventoryUpdated;
		public static void OnInventoryUpdated()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: InventoryUpdated</color>");}

			if(InventoryUpdated!=null)InventoryUpdated();
		}

		/// <summary>
		/// Cloud.ConsumeInventoryItem and InventoryItemConsumed both carry an ItemUseInstance. A
		/// handler that finishes a consume must raise InventoryItemConsumed itself.
		/// </summary>
		public static global::System.Action<ItemUseInstance> ConsumeInventoryItem;
		public static void OnConsumeInventoryItem(ItemUseInstance item)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: Cloud.ConsumeInventoryItem</color>\n+itemId: " + item.Item.ItemId);}

			if(ConsumeInventoryItem!=null)ConsumeInventoryItem(item);
		}

		public static global::System.Action<ItemUseInstance> InventoryItemConsumed;
		public static void OnInventoryItemConsumed(ItemUseInstance item)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: Cloud.InventoryItemConsumed</color>\n+itemId: " + item.Item.ItemId);}

			if(InventoryItemConsumed!=null)InventoryItemConsumed(item);
		}

		/// <summary>
		/// Receives the store definition to buy. Cloud.ItemsPurchased later reports the resulting
		/// inventory items as a separate raise.
		/// </summary>
		public static global::System.Action<StoreItemDefinition> PurchaseItem;
		public static void OnPurchaseItem(StoreItemDefinition itemDef)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: Cloud.PurchaseItem</color>\n+itemId: " + itemDef.id);}

			if(PurchaseItem!=null)PurchaseItem(itemDef);
		}

		public static global::System.Action<List<InventoryItem>> ItemsPurchased;
		public static void OnItemsPurchased(List<InventoryItem> items)
		{
			// Joining a List to a string prints its type name, not its items. This line therefore
			// does not show the contents that OnUpdateInventory's JSON dump shows.
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: Cloud.ItemsPurchased</color>\n+items: " + items);}
				
			if(ItemsPurchased!=null)ItemsPurchased(items);
		}
		#endregion
	}

	/// <summary>
	/// Holds the hooks for the Facebook integration: initialization, the user's name, sign-in
	/// result and sharing. The shared and not-shared hooks both carry a source string, so a handler
	/// can tell which caller asked for the share.
	/// </summary>
	public static class Facebook
	{
		public static event StringDelegate          FacebookNameResult;
		public static void                          OnFacebookNameResult(string name)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: FacebookNameResult</color>\nname: \"" + name + "\"");}
			
			if(FacebookNameResult != null) FacebookNameResult(name);
		}
		
		public static event VoidDelegate FacebookInitialized;
		public static void               OnFacebookInitialized()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: FacebookInitialized</color>");}
				
			if(FacebookInitialized != null) FacebookInitialized();
		}

		/// <summary>
		/// Passes two flags in order, success then triggerlink. Both are bools, so swapping them
		/// compiles but changes their meaning.
		/// </summary>
		public static event BoolBoolDelegate        FacebookAuthenticationResult;
	    public static void                          OnFacebookAuthenticationResult(bool success, bool triggerlink)
	    {
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: FacebookAuthenticationResult</color>\nsuccess: \"" + success + "\", trigger link: \"" + triggerlink + "\"");}

			if(FacebookAuthenticationResult != null) FacebookAuthenticationResult(success, triggerlink);
	    }

		public static event StringDelegate          FacebookUserShared;
		public static void                          OnFacebookUserShared(string source)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: FacebookUserShared</color>\nSource: \"" + source + "\"");}
		    
			if(FacebookUserShared != null) FacebookUserShared(source);
		}

		public static event StringDelegate          FacebookUserNotShared;
		public static void                          OnFacebookUserNotShared(string source)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: FacebookUserNotShared</color>\nSource: \"" + source + "\"");}

			if(FacebookUserNotShared != null) FacebookUserNotShared(source);            
		}
	}

	/// <summary>
	/// Because this class is named System, it hides the System namespace for all code inside
	/// EventManager, which is why other members write global::System.Action. It holds app-level
	/// hooks: named events, Unity scene and pause callbacks, game pause, scene changes, alert
	/// popups, currency signals and local notifications.
	/// </summary>
	public static class System
	{
		#region Factory Hooks
		
		/// <summary>
		/// A generic hook: name picks the event and keys carries its parameters as strings. Every
		/// subscriber receives every name, so handlers must filter by name themselves.
		/// </summary>
		public static event StringStringStringDictionaryDelegate EventTriggered;
		public static void OnEventTriggered(string name, Dictionary<string, string> keys)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: EventTriggered</color> name: \"" + name + "\" keys:\n" + JsonConvert.SerializeObject(keys));}
			
			if(EventTriggered != null) EventTriggered(name, keys);
		}
			
		/// <summary>
		/// The naming is reversed here: the event has the On prefix and the raise method does not.
		/// Neither this hook nor UnityPaused writes a debug line. The raise method's parameter list
		/// matches SceneManager.sceneLoaded.
		/// </summary>
		public static event SceneLoadSceneMoadDelegate OnUnitySceneChanged;
		public static void UnitySceneChanged(Scene scene, LoadSceneMode mode)
		{
			if(OnUnitySceneChanged != null) OnUnitySceneChanged(scene, mode); 
		}

		/// <summary>
		/// Takes one bool, the same shape as Unity's application pause callback. It is separate
		/// from GamePaused and GameUnpaused, and nothing links the two.
		/// </summary>
		public static event BoolDelegate OnUnityPaused;
		public static void UnityPaused(bool pause)
		{
			if(OnUnityPaused != null) OnUnityPaused(pause);
		}

		/// <summary>
		/// Pause and unpause are two no-argument events here, while Game.PauseToggled carries a
		/// bool. None of these three raises another.
		/// </summary>
		public static event VoidDelegate GamePaused;
		public static void OnGamePause()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: GamePaused</color>");}

			if(GamePaused != null) GamePaused();
		}

		public static event VoidDelegate GameUnpaused;
		public static void OnGameUnpause()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: GameUnpaused</color>");}

			if(GameUnpaused != null) GameUnpaused();
		}

		#endregion

		#region Game States
		/// <summary>
		/// SceneFullyChanged and SceneChanged share one signature but are raised on their own. A
		/// handler on one does not run when the other is raised.
		/// </summary>
		public static event GameScenesGameScenesDelegate SceneFullyChanged;
		public static void OnSceneFullyChanged(GameScenes new_scene, GameScenes old_scene)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: SceneFullyChanged</color>\nnew_scene: " + new_scene.ToStringName() + ", old_scene: " + old_scene.ToStringName());}
			
			if(SceneFullyChanged != null) SceneFullyChanged(new_scene, old_scene);
		}
		
		public static event GameScenesGameScenesDelegate SceneChanged;
		public static void OnSceneChanged(GameScenes new_scene, GameScenes old_scene)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: SceneChanged</color>\nnew_scene: " + new_scene.ToStringName() + ", old_scene: " + old_scene.ToStringName());}
			
			if(SceneChanged != null) SceneChanged(new_scene, old_scene);
		}
		#endregion
		
		#region Alert Window Actions

		public static event StringDelegate AlertPopShowing;
		public static void 				   OnAlertPopShowing(string id)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: AlertPopShowing</color>\nid: \"" + id + "\"");}

			if(AlertPopShowing != null) AlertPopShowing(id);
		}

		/// <summary>
		/// button is an int index. Which value means which button depends on the popup that raises
		/// it, not on this class.
		/// </summary>
		public static event StringIntDelegate AlertPopDismissed;
		public static void                    OnAlertPopDismissed(string id, int button)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: AlertPopDismissed</color>\nid: \"" + id + "\", button: " + button);}

			if(AlertPopDismissed != null) AlertPopDismissed(id, button);
		}
		
		#endregion

		#region Currency Signals

		/// <summary>
		/// Passes a currency name and an int amount. Nothing here says whether amount is the new
		/// total or the change, so both sides must agree on it.
		/// </summary>
		public static event StringIntDelegate CurrencyUpdated;
		public static void                    OnCurrencyUpdated(string currency, int amount)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CurrencyUpdated</color>\ncurrency: \"" + currency + "\", amount: " + amount);}

			if(CurrencyUpdated != null) CurrencyUpdated(currency, amount);
		}
		
		/// <summary>
		/// CurrencyPreSpent carries the amount and a reason. CurrencySpent and CurrencyEarned carry
		/// only the currency name, so listeners that need the amount must take it from this hook or
		/// from CurrencyUpdated.
		/// </summary>
		public static event StringIntStringDelegate CurrencyPreSpent;
		public static void                    OnCurrencyPreSpent(string currency, int amount, string reason)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CurrencyPreSpent</color>\ncurrency: \"" + currency + "\" amount: " + amount + " reason: \"" + reason + "\"");}
	        
			if(CurrencyPreSpent != null) CurrencyPreSpent(currency, amount, reason);
		}

		public static event StringDelegate CurrencySpent;
		public static void                    OnCurrencySpent(string currency)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CurrencySpent</color>\ncurrency: \"" + currency + "\"");}
	        
			if(CurrencySpent != null) CurrencySpent(currency);
		}

		public static event StringDelegate CurrencyEarned;
		public static void                    OnCurrencyEarned(string currency)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CurrencyEarned</color>\ncurrency: \"" + currency + "\"");}

			if(CurrencyEarned != null) CurrencyEarned(currency);
		}

		#endregion
		
		#region Notifications
		
		/// <summary>
		/// The definition and the delay in seconds are passed unchanged. Nothing here rejects a
		/// zero or negative delay.
		/// </summary>
		public static event LocalNotificationSecondsDelegate LocalNotificationScheduled;
		public static void                                   OnLocalNotificationScheduled(LocalNotificationDefinition definition, long inSeconds)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: LocalNotificationScheduled</color>\ndefinition: \"" + JsonConvert.SerializeObject(definition) + "\", inSeconds: " + inSeconds);}

			if(LocalNotificationScheduled != null) LocalNotificationScheduled(definition, inSeconds);
		}

		public static event LocalNotificationDelegate        LocalNotificationCanceled;
		public static void                                   OnLocalNotificationCanceled(LocalNotificationDefinition definition)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: LocalNotificationCanceled</color>\ndefinition: \"" + JsonConvert.SerializeObject(definition) + "\"");}

			if(LocalNotificationCanceled != null) LocalNotificationCanceled(definition);
		}
		
		/// <summary>
		/// Carries no definition, so listeners must clear all of their own notification state when
		/// it fires.
		/// </summary>
		public static event VoidDelegate                     LocalNotificationAllCanceled;
		public static void                                   OnLocalNotificationAllCanceled()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: LocalNotificationCanceled</color>");}

			if(LocalNotificationAllCanceled != null) LocalNotificationAllCanceled();
		}
			
		public static event LocalNotificationDelegate        LocalNotificationOpened;
		public static void									OnLocalNotificationOpened(LocalNotificationDefinition definition)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: LocalNotificationOpened</color>\ndefinition: \"" + JsonConvert.SerializeObject(definition) + "\"");}
			
			if(LocalNotificationOpened != null) LocalNotificationOpened(definition);
		}
		
		#endregion
	}

	/// <summary>
	/// Holds the hooks for the storefront. The purchase result comes as three strings, id, status
	/// and message, so handlers compare status as text.
	/// </summary>
	public static class Store
	{
		public static event VoidDelegate            StoreInitialized;
		public static void                          OnStoreInitialized()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: StoreInitialized</color>");}

			if(StoreInitialized != null) StoreInitialized();
		}

		public static event StringStringStringDelegate StorePurchaseResult;
		public static void	OnStorePurchaseResult(string id, string status, string message)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: StorePurchaseResult</color>\nid: \"" + id + "\", status: " + status + ", message: \"" + message + "\"");}
			
			if(StorePurchaseResult != null) StorePurchaseResult(id, status, message);
		}
		
		/// <summary>
		/// Only the product id travels with the request. The result comes back through
		/// OnStorePurchaseResult as a separate raise.
		/// </summary>
		public static event StringDelegate                StorePurchaseRequest;
		public static void OnStorePurchaseRequest(string id)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: StorePurchaseRequest</color>\nid: \"" + id + "\"");}
			
			if(StorePurchaseRequest != null) StorePurchaseRequest(id);            
		}

	    public static event VoidDelegate                  StoreCurrenciesRequest;
	    public static void                                OnStoreCurrenciesRequest()
	    {
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: StoreCurrenciesRequest</color>\n");}

			if(StoreCurrenciesRequest != null) StoreCurrenciesRequest();
	    }

		/// <summary>
		/// Hands over all four values positionally, matching IntFloatFloatStringDelegate: offset,
		/// the two float rates, then the user's currency.
		/// </summary>
		public static event IntFloatFloatStringDelegate StoreCurrenciesResponse;
	    public static void                              OnStoreCurrenciesResponse(int currencyOffset, float usdExchange, float usdExchangeInverse, string userCurrency)
	    {
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: StoreCurrenciesResponse</color>\ncurrencyOffset: " + currencyOffset + " usdExchange: " + usdExchange + " usdExchangeInverse: " + usdExchangeInverse + " userCurrency: \"" + userCurrency + "\"");}

			if(StoreCurrenciesResponse != null) StoreCurrenciesResponse(currencyOffset, usdExchange, usdExchangeInverse, userCurrency);
	    }
	}
	
	/// <summary>
	/// Holds the hooks for platform in-app purchases and receipt checks. None of these raise
	/// methods writes a debug line. The three outcome events are declared together here and raised
	/// by OnPurchaseSuccessful, OnPurchaseCancelled and OnPurchaseFailed further down.
	/// ValidationFailed and PurchaseFulfilled are plain Action fields, so outside code can reassign
	/// them, unlike the events.
	/// </summary>
	public static class InAppPurchase
	{
		public static event ThreeStringsDelegate PurchaseSuccessful;
		public static event StringDelegate PurchaseCancelled;
		public static event StringStringDelegate PurchaseFailed;

		public static event StringDelegate Purchase;
		/// <summary>
		/// Takes the product id only. The outcome is reported later through PurchaseSuccessful,
		/// PurchaseCancelled or PurchaseFailed.
		/// </summary>
		public static void OnPurchase(string productid){ if(Purchase!=null)Purchase(productid); }

		public static event GoogleStoreValidateDelegate ValidateGooglePurchase;
		/// <summary>
		/// Arguments are passed by position, so the names shift: price (uint) becomes the
		/// delegate's pennies, strPrice becomes its price, and currencycode becomes cc. A call with
		/// price 199 and strPrice "$1.99" reaches handlers as pennies 199 and price "$1.99".
		/// </summary>
		public static void OnValidateGooglePurchase(string productid, string purchaseData, string signature, uint price, string strPrice, string currencycode)
		{
			if(ValidateGooglePurchase!=null)ValidateGooglePurchase(productid, purchaseData, signature, price, strPrice, currencycode);
		}
		
		public static event AmazonValidateDelegate ValidateAmazonPurchase;
		/// <summary>
		/// The int price and the other values are passed straight through, in the same order as
		/// AmazonValidateDelegate.
		/// </summary>
		public static void OnValidateAmazonPurchase(string productId, string receiptData, int price, string currencyCode, string amazonUserId)
		{
			if(ValidateAmazonPurchase!=null)ValidateAmazonPurchase(productId, receiptData, price, currencyCode, amazonUserId);
		}
		
		/// <summary>
		/// A public Action field rather than an event, so any code can both raise it and replace
		/// its handlers.
		/// </summary>
		public static Action<string> ValidationFailed;
		public static void OnValidationFailed(string productId)
		{
			if(ValidationFailed!=null)
				ValidationFailed(productId);
		}

		public static void OnPurchaseSuccessful(string id, string data, string signature)
		{
			if(PurchaseSuccessful!=null)PurchaseSuccessful(id, data, signature);
		}
		
		public static void OnPurchaseCancelled(string prodid)
		{
			if(PurchaseCancelled!=null)PurchaseCancelled(prodid);
		}

		public static void OnPurchaseFailed(string prodid, string error)
		{
			if(PurchaseFailed!=null)PurchaseFailed(prodid, error);
		}
		
		/// <summary>
		/// Has the same three strings as PurchaseSuccessful but is a separate hook. Raising either
		/// one does not raise the other.
		/// </summary>
		public static Action<string, string, string> PurchaseFulfilled;
		public static void OnPurchaseFulfilled(string prodid, string data, string signature)
		{
			if(PurchaseFulfilled!=null)
				PurchaseFulfilled(prodid, data, signature);
		}
	}

	/// <summary>
	/// Holds the gameplay and UI hooks for the tank: touches, loading, fish and decoration changes,
	/// tank treatments, tutorial, reminders and rewards. Most members are public Action fields
	/// rather than events, so any code can raise them or overwrite their handler list with =.
	/// Command-style hooks such as AddFishToTank pass ids and a tank index, while the matching
	/// notifications such as FishWasAddedToTank pass the Fish or TankSystem objects.
	/// </summary>
	public static class Game
	{
		/// <summary>
		/// The mouse-down and mouse-up hooks carry no argument and write no debug line, so handlers
		/// cannot tell from them which object was touched.
		/// </summary>
		public static Action MouseDownOnObjectInTank;
		public static void OnMouseDownOnObjectInTank()
		{
			if (MouseDownOnObjectInTank != null)
				MouseDownOnObjectInTank();
		}

		public static Action MouseUpOnObjectInTank;
		public static void OnMouseUpOnObjectInTank()
		{
			if (MouseUpOnObjectInTank != null)
				MouseUpOnObjectInTank();
		}

		#region Events

		public static event VoidDelegate         LoadingControlStarted;
	    public static void                       OnLoadingControlStarted()
	    {
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: LoadingControlStarted</color>");}

			if(LoadingControlStarted != null) LoadingControlStarted();
	    }
	    
	    public static event VoidDelegate         GameClientInitiated;
		public static void                       OnGameClientInitiated()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: GameClientInitiated</color>");}

			if(GameClientInitiated != null) GameClientInitiated();
		}

		#endregion
		
		#region UI Hooks

		public static event MapTouchedDelegate          MapTapped;
		/// <summary>
		/// screenPosition is a Vector3, but MapTouchedDelegate expects a Vector2. Unity's implicit
		/// conversion keeps x and y and drops z, so (120, 340, 5) reaches handlers as (120, 340).
		/// </summary>
		public static void                              OnMapTapped(Vector3 worldPosition, Vector3 screenPosition)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: MapTapped</color>\n+world: " + JsonConvert.SerializeObject(worldPosition) + " screen: " + JsonConvert.SerializeObject(screenPosition));}
			
			if(MapTapped != null) MapTapped(worldPosition, screenPosition);
		}


		public static Action DailyCheckComplete;
		public static void OnDailyCheckComplete()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: DailyCheckComplete</color>");}
			if(DailyCheckComplete!=null)DailyCheckComplete();
		}

		#endregion
		
		#region Gameplay
		/// <summary>
		/// FishSelected and FishDeselected pass the Fish itself. When debugging is on, their log
		/// lines read fish.Id first.
		/// </summary>
		public static event FishDelegate FishSelected;
		public static void OnFishSelected(Fish fish)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: FishSelected</color>\n+fishId: " + fish.Id);}
			
			if(FishSelected!=null)FishSelected(fish);
		}

		#endregion

		#region Fish
		
		/// <summary>
		/// Unlike the fish hooks, this one writes no debug line before running its handlers.
		/// </summary>
		public static event TankItemDecorationDelegate TankItemDecorationSelected;
		public static void OnTankItemDecorationSelected(TankItemDecoration tankItemDecoration)
		{
			if(TankItemDecorationSelected!=null)TankItemDecorationSelected(tankItemDecoration);
		}

		public static event FishDelegate FishDeselected;
		public static void OnFishDeselected(Fish fish)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: FishDeselected</color>\n+fishId: " + fish.Id);}

			if(FishDeselected!=null)FishDeselected(fish);
		}

		/// <summary>
		/// Both arguments are ints, fish id first and tank index second. Swapped arguments still
		/// compile, so callers must keep that order.
		/// </summary>
		public static Action<int, int> RemoveFishFromTank;
		public static void OnRemoveFishFromTank(int fishId, int tankIndex)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: RemoveFishFromTank</color>\n+fishId: " + fishId + " tankIndex: " + tankIndex);}
				
			if(RemoveFishFromTank!=null)RemoveFishFromTank(fishId, tankIndex);
		}
		
		/// <summary>
		/// Has the same shape as SpawnNewFishInTank below, but the two are separate hooks. Raising
		/// one never raises the other.
		/// </summary>
		public static Action<int, int, Vector3> AddFishToTank;
		public static void OnAddFishToTank(int fishId, int tankIndex, Vector3 position)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: AddFishToTank</color>\n+fishId: " + fishId + " tankIndex: " + tankIndex + " position: " + position);}
				
			if(AddFishToTank!=null)AddFishToTank(fishId, tankIndex, position);
		}
		
		/// <summary>
		/// Passes the removed fish's id and the TankSystem it left. The debug line reads
		/// tankSystem.TankIndex, so it needs a non-null tank.
		/// </summary>
		public static Action<int, TankSystem> FishWasRemovedFromTank;
		public static void OnFishWasRemovedFromTank(int fishId, TankSystem tankSystem)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: FishWasRemovedFromTank</color>\n+fishId: " + fishId + " tankIndex: " + tankSystem.TankIndex);}
				
			if(FishWasRemovedFromTank!=null)FishWasRemovedFromTank(fishId, tankSystem);
		}
		
		/// <summary>
		/// Passes the Fish object, not its id, together with the TankSystem it joined.
		/// </summary>
		public static Action<Fish, TankSystem> FishWasAddedToTank;
		public static void OnFishWasAddedToTank(Fish fish, TankSystem tankSystem)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: FishWasAddedToTank</color>\n+fishId: " + fish.Id + " tankIndex: " + tankSystem.TankIndex);}
				
			if(FishWasAddedToTank!=null)FishWasAddedToTank(fish, tankSystem);
		}
		
		public static Action<int, int, Vector3> SpawnNewFishInTank;
		public static void OnSpawnNewFishInTank(int fishId, int tankIndex, Vector3 position)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: SpawnNewFishInTank</color>\n+fishId: " + fishId + " tankIndex: " + tankIndex + " position: " + position);}
				
			if(SpawnNewFishInTank!=null)SpawnNewFishInTank(fishId, tankIndex, position);
		}
		
		public static Action<int> FishAppearanceChanged;
		public static void OnFishAppearanceChanged(int fishId)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: FishAppearanceChanged</color>\n+fishId: " + fishId);}
				
			if(FishAppearanceChanged!=null)FishAppearanceChanged(fishId);
		}
		
		/// <summary>
		/// Carries only the previous and new age, with no fish attached. A fish going from age 2 to
		/// 3 raises (2, 3), and listeners cannot tell which fish it was.
		/// </summary>
		public static Action<int, int> FishAged;
		public static void OnFishAged(int previousAge, int newAge)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: FishAged</color>\n+previousAge: " + previousAge + "\tnewAge: " + newAge);}
				
			if(FishAged!=null)FishAged(previousAge, newAge);
		}

		/// <summary>
		/// Passes the tap point in world space only. Screen coordinates are not part of this hook.
		/// </summary>
		public static Action<Vector3> TankTapped;
		public static void OnTankTapped(Vector3 tapPosWorld)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: TankTapped</color>\n+tapPosWorld: " + tapPosWorld);}
				
			if(TankTapped != null) TankTapped(tapPosWorld);
		}
		#endregion

		#region Inventory
		/// <summary>
		/// InventoryButtonPressed, OpenInventory and CloseInventory are independent no-argument
		/// hooks. Raising the button hook does not open anything unless some handler then calls
		/// OnOpenInventory.
		/// </summary>
		public static Action InventoryButtonPressed;
		public static void OnInventoryButtonPressed()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: InventoryButtonPressed</color>");}

			if(InventoryButtonPressed!=null)InventoryButtonPressed();
		}

		public static Action OpenInventory;
		public static void OnOpenInventory()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: OpenInventory</color>");}

			if(OpenInventory!=null)OpenInventory();
		}

		public static Action CloseInventory;
		public static void OnCloseInventory()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CloseInventory</color>");}

			if(CloseInventory!=null)CloseInventory();
		}

		/// <summary>
		/// Passes the UI entry whose use button was hit. InventoryItemUsed below instead carries
		/// the ItemUseInstance.
		/// </summary>
		public static Action<UIInventoryItem> InventoryHitUseButton;
		public static void OnInventoryHitUseButton(UIInventoryItem item)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: InventoryHitUseButton</color>");}
				
			if(InventoryHitUseButton!=null)InventoryHitUseButton(item);
		}

		public static Action<ItemUseInstance> InventoryItemUsed;
		public static void OnInventoryItemUsed(ItemUseInstance item)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: InventoryItemUsed</color>\n+itemId: " + item.Item.ItemId);}
				
			if(InventoryItemUsed!=null)InventoryItemUsed(item);
		}
		#endregion
		

		#region Tank Decorations
		/// <summary>
		/// Decoration ids are strings, while fish ids in the hooks above are ints.
		/// </summary>
		public static Action<string, int> RemoveDecorationFromTank;
		public static void OnRemoveDecorationFromTank(string decorationId, int tankIndex)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: RemoveDecorationFromTank</color>\n+decorationId: " + decorationId + " tankIndex: " + tankIndex);}
				
			if(RemoveDecorationFromTank!=null)RemoveDecorationFromTank(decorationId, tankIndex);
		}
		
		public static Action<string, int, Vector3> AddDecorationToTank;
		public static void OnAddDecorationToTank(string decorationId, int tankIndex, Vector3 position)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: AddDecorationToTank</color>\n+decorationId: " + decorationId + " tankIndex: " + tankIndex + " position: " + position);}
				
			if(AddDecorationToTank!=null)AddDecorationToTank(decorationId, tankIndex, position);
		}
		
		/// <summary>
		/// Reports the saved item data together with the tank index. The debug line reads
		/// itemSave.id.
		/// </summary>
		public static Action<TankItemSave, int> DecorationAddedToTank;
		public static void OnDecorationAddedToTank(TankItemSave itemSave, int tankIndex)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: DecorationAddedToTank</color>\n+itemId: " + itemSave.id + " tankIndex: " + tankIndex);}
				
			if(DecorationAddedToTank!=null)DecorationAddedToTank(itemSave, tankIndex);
		}
		
		/// <summary>
		/// The removed TankItem is passed whole. The debug line reads its Id and ObjectType.
		/// </summary>
		public static Action<TankItem> TankItemRemoved;
		public static void OnTankItemRemoved(TankItem item)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: TankItemRemoved</color>\n+itemId: " + item.Id + " objectType: " + item.ObjectType);}
				
			if(TankItemRemoved!=null)TankItemRemoved(item);
		}
		
		#endregion

		#region Aquarium
		
		/// <summary>
		/// Passes only the target tank index. Nothing here checks that the index is in range.
		/// </summary>
		public static Action<int> SwitchToTank;
		public static void OnSwitchToTank(int tankIndex)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: SwitchToTank</color>\n+tankIndex: " + tankIndex);}
				
			if(SwitchToTank!=null)SwitchToTank(tankIndex);
		}
		#endregion

		#region Eggs

		/// <summary>
		/// The arguments are, in order, the object type string, tank index, position and an int
		/// count of seconds since hatching.
		/// </summary>
		public static Action<string, int, Vector3, int> EggsHatched;
		public static void OnEggsHatched(string objectType, int tankIndex, Vector3 position, int secondsSinceHatching)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: EggsHatched</color>\n+objectType: " + objectType + " tankIndex: " + tankIndex + " position: " + position + " secondsSinceHatching: " + secondsSinceHatching);}
				
			if(EggsHatched!=null)EggsHatched(objectType, tankIndex, position, secondsSinceHatching);
		}
		#endregion

		#region Tank Treatments

		public static Action<int, Vector3> FoodDropped;
		public static void OnFoodDropped(int tankIndex, Vector3 position)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: FoodDropped</color>\n+tankIndex: " + tankIndex);}
			
			// Invoke is the same call as FoodDropped(...), written out in full. The null check is
			// still needed for the case with no handlers.
			if(FoodDropped!=null)FoodDropped.Invoke(tankIndex, position);
		}
		
		/// <summary>
		/// Each treatment hook from here on takes just the tank index, except GrowthHormoneUsed,
		/// which also passes a position.
		/// </summary>
		public static Action<int> FungalTreatmentUsed;
		public static void OnFungalTreatmentUsed(int tankIndex)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: FungalTreatmentUsed</color>\n+tankIndex: " + tankIndex);}
				
			if(FungalTreatmentUsed!=null)FungalTreatmentUsed(tankIndex);
		}
		
		public static Action<int> GestationPotionUsed;
		public static void OnGestationPotionUsed(int tankIndex)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: GestationPotionUsed</color>\n+tankIndex: " + tankIndex);}
				
			if(GestationPotionUsed!=null)GestationPotionUsed(tankIndex);
		}
		
		public static Action<int, Vector3> GrowthHormoneUsed;
		public static void OnGrowthHormoneUsed(int tankIndex, Vector3 position)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: GrowthHormoneUsed</color>\n+tankIndex: " + tankIndex);}
				
			if(GrowthHormoneUsed!=null)GrowthHormoneUsed(tankIndex, position);
		}
		
		public static Action<int> HatchingFormulaUsed;
		public static void OnHatchingFormulaUsed(int tankIndex)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: HatchingFormulaUsed</color>\n+tankIndex: " + tankIndex);}
				
			if(HatchingFormulaUsed!=null)HatchingFormulaUsed(tankIndex);
		}
		
		public static Action<int> IckTreatmentUsed;
		public static void OnIckTreatmentUsed(int tankIndex)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: IckTreatmentUsed</color>\n+tankIndex: " + tankIndex);}
				
			if(IckTreatmentUsed!=null)IckTreatmentUsed(tankIndex);
		}
		
		public static Action<int> MedicineUsed;
		public static void OnMedicineUsed(int tankIndex)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: MedicineUsed</color>\n+tankIndex: " + tankIndex);}
				
			if(MedicineUsed!=null)MedicineUsed(tankIndex);
		}
		
		public static Action<int> AllurePotionUsed;
		public static void OnAllurePotionUsed(int tankIndex)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: AllurePotionUsed</color>\n+tankIndex: " + tankIndex);}
				
			if(AllurePotionUsed!=null)AllurePotionUsed(tankIndex);
		}
		#endregion

		#region Tank Selection
		/// <summary>
		/// Both panel-hidden hooks take no argument. The decoration variant also writes no debug
		/// line.
		/// </summary>
		public static Action FishInfoPanelHid;
		public static void OnFishInfoPanelHid()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: FishInfoPanelHid</color>");}
				
			if(FishInfoPanelHid!=null)FishInfoPanelHid();
		}
		public static Action TankItemDecorationInfoPanelHid;
		public static void OnTankItemDecorationInfoPanelHid()
		{
			if(TankItemDecorationInfoPanelHid!=null)TankItemDecorationInfoPanelHid();
		}
		/// <summary>
		/// SelectNextFish and SelectPreviousFish carry no fish, so the handler that moves the
		/// selection must know the current one itself.
		/// </summary>
		public static Action SelectNextFish;
		public static void OnSelectNextFish()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: SelectNextFish</color>");}
				
			if(SelectNextFish!=null)SelectNextFish();
		}
		public static Action SelectPreviousFish;
		public static void OnSelectPreviousFish()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: SelectPreviousFish</color>");}
				
			if(SelectPreviousFish!=null)SelectPreviousFish();
		}
		#endregion

		#region Fish Store
		public static Action ShowFishStore;
		public static void OnShowFishStore()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: ShowFishStore</color>");}
				
			if(ShowFishStore!=null)ShowFishStore();
		}
		#endregion

		#region Tutorial
		/// <summary>
		/// Passes the step id and the step's new state. The debug line logs only the event name,
		/// not these values.
		/// </summary>
		public static Action<TutorialStepId, TutorialStepData.TutorialState> TutorialStepStateChanged;
		public static void OnTutorialStepStateChanged(TutorialStepId stepId, TutorialStepData.TutorialState newState)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: TutorialStepStateChanged</color>");}
				
			if(TutorialStepStateChanged!=null)TutorialStepStateChanged(stepId, newState);
		}
		#endregion

		#region Reminders

		/// <summary>
		/// Passes a reminder id to raise it. ReminderWindowDismissed later passes the window object
		/// instead of the id.
		/// </summary>
		public static Action<ReminderId> TriggerReminder;
		public static void OnTriggerReminder(ReminderId reminderId)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: TriggerReminder</color>");}
			if(TriggerReminder != null)TriggerReminder(reminderId);
		}

		public static Action<ReminderWindow> ReminderWindowDismissed;
		public static void OnReminderWindowDismissed(ReminderWindow reminderWindow)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: ReminderWindowDismissed</color>");}
			if(ReminderWindowDismissed!=null)ReminderWindowDismissed(reminderWindow);
		}
		#endregion

		#region Legendary Fish / New Species
		/// <summary>
		/// When debugging is on, the log line reads magicFishData.id, so it needs a non-null
		/// FishData.
		/// </summary>
		public static Action<FishData> MagicFishDiscovered;
		public static void OnMagicFishDiscovered(FishData magicFishData)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: MagicFishDiscovered</color>\nfishId: " + magicFishData.id);}
			if(MagicFishDiscovered!=null)MagicFishDiscovered(magicFishData);
		}

		/// <summary>
		/// Handlers share one list instance of the species discovered in this raise.
		/// </summary>
		public static Action<List<FishData>> NewSpeciesDiscovered;
		public static void OnNewSpeciesDiscovered(List<FishData> fish)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: NewSpeciesDiscovered</color>");}
			if(NewSpeciesDiscovered!=null)NewSpeciesDiscovered(fish);
		}
		#endregion


		public static Action InfoButtonPressed;
		public static void OnInfoButtonPressed()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: InfoButtonPressed</color>");}

			if(InfoButtonPressed!=null)InfoButtonPressed();
		}

		/// <summary>
		/// One bool carries both states, true for paused and false for running. This is separate
		/// from the System pause events.
		/// </summary>
		public static Action<bool> PauseToggled;
		public static void OnPauseToggled(bool bPaused)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: PauseToggled</color>\npaused: " + bPaused);}
			if(PauseToggled!=null)PauseToggled(bPaused);
		}
		
		/// <summary>
		/// Passes the number of coins earned in this raise, not a running total.
		/// </summary>
		public static Action<int> CoinsEarned;
		public static void OnCoinsEarned(int numCoinsEarned)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CoinsEarned</color>\nnumCoinsEarned: " + numCoinsEarned);}
			if(CoinsEarned!=null)CoinsEarned(numCoinsEarned);
		}

		public static Action FishImpregnated;
		public static void OnFishImpregnated()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: FishImpregnated</color>");}
			if(FishImpregnated!=null)FishImpregnated();
		}
	}
	
	/// <summary>
	/// Holds the hooks for the fish store: sales, attraction currency, customers called peeps, the
	/// mascot and construction jobs. Like most of Game, they are public Action fields that any code
	/// can raise or reassign.
	/// </summary>
	public static class FishStore
		{
		/// <summary>
		/// The sold FishStoreFish is passed whole. The debug line reads fish.Data.id.
		/// </summary>
		public static Action<FishStoreFish> FishSold;
		public static void OnFishSold(FishStoreFish fish)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: FishSold</color>\nfishId: " + fish.Data.id);}

			if(FishSold!=null)FishSold(fish);
		}

		/// <summary>
		/// Paramaters: currency, amount, source (fishId) and the name of the peep.
		/// </summary>
		public static Action<string, int, string, string> AwardedAttractionCurrency;
		public static void OnAwardedAttractionCurrency(string currency, int amount, string source, string peepName)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: AwardedAttractionCurrency</color>\ncurrency: " + currency + "\namount: " + amount + "\nsource: " + source + "\npeepName: " + peepName);}

			if(AwardedAttractionCurrency != null)AwardedAttractionCurrency(currency, amount, source, peepName);
		}
		
		/// <summary>
		/// KillPeep and PeepSelected pass the peep object. Their debug lines read its name.
		/// </summary>
		public static Action<FishStorePeep> KillPeep;
		public static void OnKillPeep(FishStorePeep peep)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: KillPeep</color>\npeep: " + peep.name);}
			if(KillPeep!=null)KillPeep(peep);
		}

		public static Action<FishStorePeep> PeepSelected;
		public static void OnPeepSelected(FishStorePeep peep)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: PeepSelected</color>\npeep: " + peep.name);}
			if(PeepSelected!=null)PeepSelected(peep);
		}

		/// <summary>
		/// Passes the peep after its change, so handlers read the new state from the peep itself,
		/// for example through StateId as the debug line does.
		/// </summary>
		public static Action<FishStorePeep> PeepChangedState;
		public static void OnPeepChangedState(FishStorePeep peep)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: PeepChangedState</color>\npeep: " + peep.Name + "\nstateId: " + peep.StateId);}
			if(PeepChangedState!=null)PeepChangedState(peep);
		}

		public static Action MascotActivated;
		public static void OnMascotActivated()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: MascotActivated</color>\n");}
			if(MascotActivated!=null)MascotActivated();
		}

		/// <summary>
		/// Passes the finished upgradable item and the id of the item that triggered it. The debug
		/// line logs only the id.
		/// </summary>
		public static Action<FishStoreUpgradableItem, string> ConstructionJobComplete;
		public static void OnConstructionJobComplete(FishStoreUpgradableItem item, string triggeredByItemId)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: ConstructionJobComplete</color>\ntriggeredByItemId: " + triggeredByItemId);}
			if(ConstructionJobComplete!=null)ConstructionJobComplete(item, triggeredByItemId);
		}
	}

	/// <summary>
	/// Holds the window hooks for the supply store and the item chosen inside it.
	/// </summary>
	public static class SupplyStore
		{
		/// <summary>
		/// Two strings in order: the tab to show, then the source that asked for it.
		/// </summary>
		public static Action<string, string> OpenSupplyStore;
		public static void OnOpenSupplyStore(string tab, string source)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: OpenSupplyStore</color>\ntab: " + tab + " source: " + source);}
			if(OpenSupplyStore!=null)OpenSupplyStore(tab, source);
		}

		public static Action CloseSupplyStore;
		public static void OnCloseSupplyStore()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CloseSupplyStore</color>");}
				
			if(CloseSupplyStore!=null)CloseSupplyStore();
		}
				
		public static Action<StoreItemDefinition> ItemSelected;
		public static void OnItemSelected(StoreItemDefinition itemDef)
		{
			// The null test lets the debug line run when no item is selected. Handlers may also
			// receive null.
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: ItemSelected</color>\nitemId: " + (itemDef == null ? "null" : itemDef.id));}
				
			if(ItemSelected!=null) ItemSelected(itemDef);
		}
	}

	/// <summary>
	/// Holds the open and close hooks for the species section. Both are no-argument Action fields.
	/// </summary>
	public static class SpeciesSection
		{
		public static Action OpenSpeciesSection;
		public static void OnOpenSpeciesSection()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: OpenSpeciesSection</color>");}
				
			if(OpenSpeciesSection!=null)OpenSpeciesSection();
		}

		public static Action CloseSpeciesSection;
		public static void OnCloseSpeciesSection()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CloseSpeciesSection</color>");}
				
			if(CloseSpeciesSection!=null)CloseSpeciesSection();
		}
	}

	/// <summary>
	/// Holds the hooks for the daily rewards window and for collecting a day's prize.
	/// </summary>
	public static class DailyRewards
		{
		// UI Hooks
		public static Action OpenDailyRewards;
		public static void OnOpenDailyRewards()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: OpenDailyRewards</color>");}
				
			if(OpenDailyRewards!=null)OpenDailyRewards();
		}

		public static Action CloseDailyRewards;
		public static void OnCloseDailyRewards()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CloseDailyRewards</color>");}
				
			if(CloseDailyRewards!=null)CloseDailyRewards();
		}

		/// <summary>
		/// Passes the day number and its prize config. The debug line logs only the day.
		/// </summary>
		public static Action<int, DailyRewardsPrizeConfig> DailyRewardCollected;
		public static void OnDailyRewardCollected(int dayNum, DailyRewardsPrizeConfig prizeConfig)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: DailyRewardCollected</color>\nday: " + dayNum);}
				
			if(DailyRewardCollected!=null)DailyRewardCollected(dayNum, prizeConfig);
		}
	}

	/// <summary>
	/// Holds the open and close hooks for the special offer window.
	/// </summary>
	public static class SpecialOffer
		{
		// UI Hooks
		public static Action OpenSpecialOffer;
		public static void OnOpenSpecialOffer()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: OpenSpecialOffer</color>");}
				
			if(OpenSpecialOffer!=null)OpenSpecialOffer();
		}

		public static Action CloseSpecialOffer;
		public static void OnCloseSpecialOffer()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CloseSpecialOffer</color>");}
				
			if(CloseSpecialOffer!=null)CloseSpecialOffer();
		}
	}

	/// <summary>
	/// Holds the hooks for the hourly reward shell: one for tapping it and one for showing it.
	/// </summary>
	public static class HourlyRewards
		{
		// UI Hooks
		public static Action ShellTapped;
		public static void OnShellTapped()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: ShellTapped</color>");}
				
			if(ShellTapped!=null)ShellTapped();
		}

		public static Action ShowShell;
		public static void OnShowShell()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: ShowShell</color>");}

			if(ShowShell != null)ShowShell();
		}
	}

	/// <summary>
	/// Because this class is named Autopsy, it hides the top-level Autopsy type inside
	/// EventManager, so the damage type below has to be written as global::Autopsy.DamageType.
	/// </summary>
	public static class Autopsy
	{
		public static Action<Fish> OpenAutopsy;
		/// <summary>
		/// The debug line reads fishToView.Id, so it needs a non-null Fish.
		/// </summary>
		public static void OnOpenAutopsy(Fish fishToView)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: OpenAutopsy</color>\nid: " + fishToView.Id);}
			if(OpenAutopsy!=null)OpenAutopsy(fishToView);
		}

		public static Action CloseAutopsy;
		public static void OnCloseAutopsy()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CloseAutopsy</color>");}
			if(CloseAutopsy!=null)CloseAutopsy();
		}

		/// <summary>
		/// Passes the damage type chosen to open the solution center. The debug line does not log
		/// it.
		/// </summary>
		public static Action<global::Autopsy.DamageType> OpenSolutionCenter;
		public static void OnOpenSolutionCenter(global::Autopsy.DamageType damageType)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: OpenSolutionCenter</color>");}
			if (OpenSolutionCenter != null) OpenSolutionCenter(damageType);
		}

		public static Action CloseSolutionCenter;
		public static void OnCloseSolutionCenter()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CloseSolutionCenter</color>");}
			if (CloseSolutionCenter != null) CloseSolutionCenter();
		}

		/// <summary>
		/// Passes only the revived fish's id. The debug line does not log it.
		/// </summary>
		public static Action<int> FishRevived;
		public static void OnFishRevived(int fishId)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: FishRevived</color>");}
			if (FishRevived != null) FishRevived(fishId);
		}
	}

	public static class Achievements
	{
		/// <summary>
		/// Takes an achievement id and a float progress value. Nothing here clamps progress to any
		/// range.
		/// </summary>
		public static Action<string, float> ReportProgress;
		public static void OnReportProgress(string id, float progress)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: ReportProgress</color>\nid: " + id + "\tprogress: " + progress);}
			if(ReportProgress != null)ReportProgress(id, progress);
		}
	}

	/// <summary>
	/// Holds the hooks for the tasks window, task state, collection, waves and tips.
	/// </summary>
	public static class Tasks
	{
		public static Action OpenTasks;
		public static void OnOpenTasks()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: OpenTasks</color>");}
			if(OpenTasks != null)OpenTasks();
		}
		
		public static Action CloseTasks;
		public static void OnCloseTasks()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CloseTasks</color>");}
			if(CloseTasks != null)CloseTasks();
		}
		
		/// <summary>
		/// Passes a task number only. Handlers look up the task's new state themselves.
		/// </summary>
		public static Action<int> TaskUpdatedState;
		public static void OnTaskUpdatedState(int taskNum)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: TaskUpdatedState</color>\ntaskNum: " + taskNum);}			
			if(TaskUpdatedState!=null)TaskUpdatedState(taskNum);
		}

		/// <summary>
		/// Uses the same DailyRewardsPrizeConfig type as DailyRewards.DailyRewardCollected, passing
		/// the task number first.
		/// </summary>
		public static Action<int, DailyRewardsPrizeConfig> CollectTask;
		public static void OnCollectTask(int taskNum, DailyRewardsPrizeConfig prizeConfig)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CollectTask</color>\ntaskNum: " + taskNum);}			
			if(CollectTask!=null)CollectTask(taskNum, prizeConfig);
		}

		public static Action TaskWaveUpdated;
		public static void OnTaskWaveUpdated()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: TaskWaveUpdated</color>");}
			if(TaskWaveUpdated!=null)TaskWaveUpdated();
		}

		/// <summary>
		/// Passes the TaskConfig to show. The matching close hook carries nothing.
		/// </summary>
		public static Action<TaskConfig> OpenTipWindow;
		public static void OnOpenTipWindow(TaskConfig taskConfig)
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: OpenTipWindow</color>");}
			if(OpenTipWindow != null)OpenTipWindow(taskConfig);
		}

		public static Action CloseTipWindow;
		public static void OnCloseTipWindow()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CloseTipWindow</color>");}
			if(CloseTipWindow != null)CloseTipWindow();
		}
		
		public static Action RefreshTaskButton;
		public static void OnRefreshTaskButton()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: RefreshTaskButton</color>");}
			if(RefreshTaskButton != null)RefreshTaskButton();
		}
	}

	/// <summary>
	/// Holds the window hooks for MELRAVEXCrossPromo. Its debug labels carry no class prefix, so
	/// they read the same as any other OpenWindow or CloseWindow.
	/// </summary>
	public static class MELRAVEXCrossPromo
	{
		public static Action OpenWindow;
		public static void OnOpenWindow()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: OpenWindow</color>");}
			if(OpenWindow!=null)OpenWindow();
		}
		
		public static Action CloseWindow;
		public static void OnCloseWindow()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: CloseWindow</color>");}
			if(CloseWindow != null)CloseWindow();
		}
		
		/// <summary>
		/// Carries no address, so the destination has to come from the handler that reacts to it.
		/// </summary>
		public static Action GoToUrl;
		public static void OnGoToUrl()
		{
			if(enableEventDebugging){DebugTool.Log("<color=#007fffff>E: GoToUrl</color>");}
			if(GoToUrl != null)GoToUrl();
		}
	}
	#pragma warning restore 0067
}
