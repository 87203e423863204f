/*
 * Runs a wave-based task panel in which each wave is a list of tasks plus a chest row, loaded from
 * CSV into TaskSystemConfig and tracked in saved TaskSystemData. On game load the component
 * corrects saved task data against the current wave's config, builds one checker per non-chest
 * task, and asks each to evaluate. Claiming a task or the chest sends a "GivePrize" cloud request
 * and locks input. The matching response either marks the task collected or advances
 * GameSave.TaskSystem.WaveNum, then refreshes the UI, reports analytics and unlocks input.
 * m_taskNumCollected and m_prizeLastCollected carry the claim from the request to its response.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using CSV;


/// <summary>
/// Deactivates itself in Awake and reappears when the OpenTasks event fires; it owns the checkers
/// for the current wave only.
/// </summary>
public class TaskSystem : MonoBehaviour
{

	//
	// Inspector
	//
	[SerializeField] GameObject m_tasksAvailableRoot;
	[SerializeField] GameObject m_allTasksCompleteRoot;
	/// <summary>
	/// The task rows; AreAllTasksCollected reads every row's State, so every entry here counts
	/// toward whether the chest is ready.
	/// </summary>
	[SerializeField] UITaskItem [] m_taskItems;
	/// <summary>
	/// SetupChestArea shows this root when every row is Collected, and shows
	/// m_notCollectableChestRoot otherwise.
	/// </summary>
	[SerializeField] GameObject m_collectableChestRoot;
	[SerializeField] GameObject m_notCollectableChestRoot;
	[SerializeField] UnityEngine.UI.Image m_currentChestImage;
	[SerializeField] UnityEngine.UI.Image m_previousChestImage;
	[SerializeField] UnityEngine.UI.Image m_nextChestImage;
	[SerializeField] UnityEngine.UI.Text m_currentChestText;
	/// <summary>
	/// Chosen by GetSpriteForChestType; any chest Param other than "silver" or "gold" shows this
	/// sprite.
	/// </summary>
	[SerializeField] Sprite m_normalChestSprite;
	[SerializeField] Sprite m_silverChestSprite;
	[SerializeField] Sprite m_goldChestSprite;


	//
	// Vars
	//
	int m_taskNumCollected;
	/// <summary>
	/// The prize in the pending GivePrize request, read back in HandleCloudScript to place
	/// decorations, pick the task or chest branch, and build analytics. Together with
	/// m_taskNumCollected, which SelectChest sets to -1 and HandleCollectTask sets to the task
	/// index.
	/// </summary>
	DailyRewardsPrizeConfig m_prizeLastCollected;
	/// <summary>
	/// Keyed by the task's index within the current wave, so chest rows have no entry. An old
	/// checker is destroyed before it is replaced or cleared.
	/// </summary>
	Dictionary<int, TaskChecker> m_taskCheckers = new Dictionary<int, TaskChecker>();


	/// <summary>
	/// Thin entry point; all parsing happens in TaskSystemConfig.CreateFromCSV.
	/// </summary>
	public static TaskSystemConfig ParseConfigCSV( string csv )
	{
		return TaskSystemConfig.CreateFromCSV( csv );
	}
	
	/// <summary>
	/// Parses the task's Reward string and, when FallbackReward is set, that string too. It gives
	/// each parsed config the same chest prefab rule. When both exist,
	/// DailyRewards.GetPrioritizedPrizeConfig picks which one is granted; this method doesn't rank
	/// them itself.
	/// </summary>
	public static DailyRewardsPrizeConfig CreatePrizeConfig( TaskConfig taskConfig )
	{
		//
		// If we don't have a fallback reward, create the prize config, update our prize config with the necessary info, and return it.
		//
		if ( string.IsNullOrEmpty( taskConfig.FallbackReward ) )
		{
			DailyRewardsPrizeConfig prizeConfig = DailyRewardsPrizeConfig.CreatePrizeConfigFromString( taskConfig.Reward );
			UpdatePrizeConfigForTask( prizeConfig, taskConfig );
			return prizeConfig;
		}
		
		//
		// If we have a fallback reward
		//
		else
		{
			//
			// Create the prize configs, update them with our info, then determine which one we're going to give.
			//
			List<DailyRewardsPrizeConfig> prizeConfigs = new List<DailyRewardsPrizeConfig>();
			prizeConfigs.Add( DailyRewardsPrizeConfig.CreatePrizeConfigFromString( taskConfig.Reward ) );
			prizeConfigs.Add( DailyRewardsPrizeConfig.CreatePrizeConfigFromString( taskConfig.FallbackReward ) );
			foreach ( DailyRewardsPrizeConfig prizeConfig in prizeConfigs )
			{
				UpdatePrizeConfigForTask( prizeConfig, taskConfig );
			}
			return DailyRewards.GetPrioritizedPrizeConfig( prizeConfigs );
		}		
	}

	/// <summary>
	/// Fills placeholders in this order: "##", then "_item_", then "_param_". For example, "Hatch
	/// ## _param_ eggs" with NumRequired 5 and Param "rare" becomes "Hatch 5 rare eggs".
	/// </summary>
	public static string ReplaceSpecialChars( string input, TaskConfig taskConfig )
	{
		if ( input.Contains( "##" ) )
		{
			input = input.Replace( "##", taskConfig.NumRequired.ToString() );
		}
		if ( input.Contains( "_item_" ) )
		{
			// A Param that names a store item is shown by the item's name, not by its id.
			StoreItemDefinition storeItem = DataStorage.GetStoreItem( taskConfig.Param );
			if ( storeItem != null )
			{
				input = input.Replace( "_item_", storeItem.name );
			}
			else
			{
				// A numeric Param is parsed and printed again, so "007" is shown as "7". Any other
				// Param is inserted as written.
				int numericParam = -1;
				if ( int.TryParse( taskConfig.Param, out numericParam ) )
				{
					input = input.Replace( "_item_", numericParam.ToString() );	
				}
				else
				{
					input = input.Replace( "_item_", taskConfig.Param );
				}
			}
		}
		if ( input.Contains( "_param_" ) )
		{
			input = input.Replace( "_param_", taskConfig.Param );
		}
		return input;
	}
	
	
	///////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	//
	// Select Chest
	//
	///////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	public void SelectChest()
	{
		// Set our task # to -1
		m_taskNumCollected = -1;
		
		// Figure out what the chest is
		TaskConfig taskConfig = GetChestTaskConfigForWave( GameSave.TaskSystem.WaveNum );
		
		// Update the prize config based on the task
		DailyRewardsPrizeConfig prizeConfig = TaskSystem.CreatePrizeConfig( taskConfig );
		
		// Remember the prize
		m_prizeLastCollected = prizeConfig;
		
		// Set up our cloud script response
		EventManager.Cloud.CloudScriptResponse += HandleCloudScript;
		// HandleCloudScript is subscribed before the request goes out and ignores any response
		// whose Source isn't "taskSystem", so the tag here must match. Chest prizes carry a chest
		// prefab name from UpdatePrizeConfigForTask, so their response takes the wave-advance
		// branch.
		JsonObject json = new JsonObject()
		{
			{ "prizeConfig", prizeConfig },
			{ "source", "taskSystem" },
		};
		
		// Send out our cloud request
		EventManager.Cloud.OnCloudCurrencyTransactionRequest( "GivePrize", json );
		
		// Play select sound
		SoundController.Play( "SFX_TapButton1" );	

		// Block user input until we get a response from the PlayFab server
		GameSystem.InputLock();
	}
	
	///////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	//
	// Close
	//
	///////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	public void SelectClose()
	{
		// Closing goes through the CloseTasks event, which this component handles with Hide;
		// BackButtonPressed takes the same route.
		EventManager.Tasks.OnCloseTasks();
	}
	
	///////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	//
	// Report Progress
	//
	///////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	
	public void ReportTaskProgress( TaskChecker taskChecker, int totalProgress )
	{
		// Stores the checker's value as given under its task index. There is no clamping against
		// NumRequired here; ValidateTaskData does that on the next game load.
		GameSave.SetTaskProgress( taskChecker.TaskNum, totalProgress );
	}

	/// <summary>
	/// Only rows of Type "chest" are changed, and only for the exact Params "normal", "silver" and
	/// "gold". Any other row leaves Prefab as parsed.
	/// </summary>
	static void UpdatePrizeConfigForTask( DailyRewardsPrizeConfig prizeConfig, TaskConfig taskConfig )
	{
		if ( taskConfig.Type == "chest" )
		{
			if ( taskConfig.Param == "normal" )
			{
				prizeConfig.Prefab = "Chest";
			}
			else if ( taskConfig.Param == "silver" )
			{
				prizeConfig.Prefab = "SilverChest";
			}
			else if ( taskConfig.Param == "gold" )
			{
				prizeConfig.Prefab = "GoldChest";
			}
		}
	}

	/// <summary>
	/// The panel is hidden at once, but the five subscriptions stay live, so load, purchase and
	/// open events still reach it while it is inactive. OnDestroy removes the same five.
	/// </summary>
	void Awake()
	{
		// Hide ourself on launch
		gameObject.SetActive( false );
		
		// Event registration
		EventManager.Load.GameLoaded += HandleGameLoaded;
		EventManager.Cloud.ItemsPurchased += HandleItemsPurchased;
		EventManager.Tasks.OpenTasks += HandleOpenTasks;
		EventManager.Tasks.CloseTasks += HandleCloseTasks;
		EventManager.Tasks.CollectTask += HandleCollectTask;
	}

	/// <summary>
	/// Also destroys every checker, since checkers aren't cleaned up anywhere else unless the last
	/// wave is finished.
	/// </summary>
	void OnDestroy()
	{
		// Event unregistration
		EventManager.Load.GameLoaded -= HandleGameLoaded;
		EventManager.Cloud.ItemsPurchased -= HandleItemsPurchased;
		EventManager.Tasks.OpenTasks -= HandleOpenTasks;
		EventManager.Tasks.CloseTasks -= HandleCloseTasks;
		EventManager.Tasks.CollectTask -= HandleCollectTask;

		foreach ( KeyValuePair<int, TaskChecker> entry in m_taskCheckers )
		{
			entry.Value.Destroy();
		}
	}
	
	/// <summary>
	/// Corrects saved progress with ValidateTaskData before CreateTaskCheckers, so each checker's
	/// Init receives the corrected TaskData, and only then evaluates them.
	/// </summary>
	void HandleGameLoaded()
	{		
		// If we've player through all of our tasks, no need to set up anything, we're done
		if ( GameSave.TaskSystem.WaveNum >= DataStorage.TaskSystemDef.GetNumWaves() )
			return;
		
		// Set up our items
		SetupItems();
		
		// Check task data
		ValidateTaskData();
		
		// Create task checkers
		CreateTaskCheckers();
		
		// Fire off a check for each of our tasks
		foreach ( KeyValuePair<int, TaskChecker> entry in m_taskCheckers )
		{
			entry.Value.Evaluate();
		}
	}

	/// <summary>
	/// Rebuilds rows and checkers only when some row reports that a purchased item changes its
	/// reward. Otherwise a purchase leaves everything as it is.
	/// </summary>
	void HandleItemsPurchased( List<InventoryItem> itemsPurchased )
	{
		// If we've player through all of our tasks, there's no reason to do an check
		if ( GameSave.TaskSystem.WaveNum >= DataStorage.TaskSystemDef.GetNumWaves() )
			return;
		
		// Set by the inner loop and tested by the outer one, so the first match ends both loops.
		bool taskItemChanged = false;
		
		// Check each item that was purchased
		foreach ( InventoryItem itemPurchased in itemsPurchased )
		{
			// Check each task item, see if it will be affected by the item that was just purchased
			foreach ( UITaskItem taskItem in m_taskItems )
			{
				if ( taskItem.DoesItemBeingPurchasedChangeOurReward( itemPurchased ) )
				{
					taskItemChanged = true;
					break;
				}
			}
			
			// Break, exit, if we've found a change
			if ( taskItemChanged )
				break;
		}
		
		// See if we need to reinit the tasks
		if ( taskItemChanged )
		{
			SetupItems();
			// CreateTaskCheckers destroys and replaces the checker at each index, so the rebuild
			// doesn't leave duplicates behind.
			CreateTaskCheckers();
			
			// Fire off a check for each of our tasks
			foreach ( KeyValuePair<int, TaskChecker> entry in m_taskCheckers )
			{
				entry.Value.Evaluate();
			}
			
			// Refresh the button so we show the right icon
			EventManager.Tasks.OnRefreshTaskButton();
		}
	}
	
	void HandleOpenTasks()
	{
		// Show the the next series of tasks, or all tasks complete if we're done
		if ( GameSave.TaskSystem.WaveNum < DataStorage.TaskSystemDef.GetNumWaves() )
		{
			ShowAvailableTasks();
		}
		else
		{
			ShowAllTasksComplete();	
		}
	}

	void HandleCloseTasks()
	{
		Hide();
	}

	/// <summary>
	/// Uses the same request path as SelectChest but records the real task index and plays no
	/// sound.
	/// </summary>
	void HandleCollectTask( int taskNum, DailyRewardsPrizeConfig prizeConfig )
	{
		// Remember what we're going to do
		m_taskNumCollected = taskNum;
		m_prizeLastCollected = prizeConfig;
		
		// Set up our cloud script response
		EventManager.Cloud.CloudScriptResponse += HandleCloudScript;
		JsonObject json = new JsonObject()
		{
			{ "prizeConfig", prizeConfig },
			{ "source", "taskSystem" },
		};
		
		// Send out our cloud request
		EventManager.Cloud.OnCloudCurrencyTransactionRequest( "GivePrize", json );

		// Block user input until we get a response from the PlayFab server
		GameSystem.InputLock();
	}

	/// <summary>
	/// The handler stays subscribed through responses for other functions or sources and
	/// unsubscribes only after both the function name and the source match. It then grants
	/// decorations, shows the prize and updates task or wave state.
	/// </summary>
	void HandleCloudScript( string function, object arguments )
	{
		// If this isn't our function, return
		if ( function != "GivePrize" )
			return;
	
		// Get the args
		string resultString = ((JsonObject)arguments).ToString();
		// The response is turned back into JSON text so it can be deserialized into the typed
		// GivePrizeResponse.
		GivePrizeResponse result = JsonWrapper.DeserializeObject<GivePrizeResponse>(resultString);
		
		// If this isn't our source, return
		if ( result.Source != "taskSystem" )
			return;
		
		// Now we know this is our callback, unregister our delegate
		EventManager.Cloud.CloudScriptResponse -= HandleCloudScript;
		
		// Deal with any decorations we've won
		if ( m_prizeLastCollected != null )
		{
			// Only item prizes whose store item is on the "decorate" tab get placed here. Each
			// becomes a new tank item in the current tank, announced by an event and followed by a
			// save; other item prizes get nothing from this loop.
			foreach ( DailyRewardsItemPrizeDef itemPrize in m_prizeLastCollected.ItemPrizes )
			{
				StoreItemDefinition storeItem = DataStorage.GetStoreItem( itemPrize.ItemId );
				if ( storeItem != null && storeItem.tab == "decorate" )
				{
					// This is a decoration, add to tank
					TankItemSave save = new TankItemSave();
					save.tankIndex = GameControl.Instance.CurrentTankIndex;
					save.objectType = storeItem.id;
					save.timePlacedInTank = GameSystem.GetCurrentServerDateTime();
					save.position = new Vector3( 0, 0, -9999 );
					GameSave.TankItems.SetObject( save );
					EventManager.Game.OnDecorationAddedToTank( save, GameControl.Instance.CurrentTankIndex );
					SaveController.SaveGame();
				}
			}
		}
		
		// Present what we just earned
		ShowDailyRewardsPresentation();
		
		// If we just collected a task, mark it collected
		Dictionary<string, object> eventParams;
		// Prefab "Visible" selects the task-collected branch; any other Prefab, such as the chest
		// names set by UpdatePrizeConfigForTask, advances the wave.
		if ( m_prizeLastCollected.Prefab == "Visible" )
		{
			// Register this task was collected
			GameSave.SetTaskCollected( m_taskNumCollected );
			
			// Set up our items
			SetupItems();
			
			// Setup our chest area
			SetupChestArea();
			
			// Report event
			string eventName = "FT2.ACTION.TASK_REWARD_CLAIMED";
			eventParams = new Dictionary<string,object>();
			// The taskID is "wave.task", so wave 2, task 1 gives "2.1".
			eventParams.Add( "taskID", "" + GameSave.TaskSystem.WaveNum + "." + m_taskNumCollected );
			eventParams.Add( "reward", GetRewardStringFromPrizeConfig( m_prizeLastCollected ) );
			AnalyticSystem.ReportEvent( eventName, eventParams );
			
			// If we just got the last task:
			if ( AreAllTasksCollected() )
			{	
				// Report event
				TaskConfig chestTaskConfig = GetChestTaskConfigForWave( GameSave.TaskSystem.WaveNum );
				// Fires on the claim after which every row reports Collected; the chest itself is
				// claimed later through SelectChest.
				string eventName2 = "FT2.ACTION.TASK_SERIES_COMPLETED";
				eventParams = new Dictionary<string,object>();
				eventParams.Add( "seriesID", GameSave.TaskSystem.WaveNum );
				AnalyticSystem.ReportEvent( eventName2, eventParams );
			}
		}
		
		// Otherwise we must've collected a chest, so add more tasks
		else
		{
			// Report event
			string eventName = "FT2.ACTION.TASK_SERIES_REWARD_CLAIMED";
			eventParams = new Dictionary<string,object>();
			// The seriesID is the wave being finished. Claiming wave 2's chest reports 2 here and
			// 3 in TASK_SERIES_UNLOCKED below.
			eventParams.Add( "seriesID", GameSave.TaskSystem.WaveNum );
			eventParams.Add( "reward", GetRewardStringFromPrizeConfig( m_prizeLastCollected ) );
			AnalyticSystem.ReportEvent( eventName, eventParams );
		
			// Update our wave count
			int newWaveNum = GameSave.TaskSystem.WaveNum + 1;
			// Saved before the checkers are rebuilt, because CreateTaskCheckers and SetupChestArea
			// read GameSave.TaskSystem.WaveNum.
			GameSave.SetTaskSystemWave( newWaveNum );
			
			// Past the last wave, the checkers are destroyed and cleared instead of rebuilt, since
			// GetWaveConfig would return null for that number.
			if ( newWaveNum >= DataStorage.TaskSystemDef.GetNumWaves() )
			{
				foreach ( KeyValuePair<int, TaskChecker> entry in m_taskCheckers )
				{
					entry.Value.Destroy();
				}
				m_taskCheckers.Clear();
				ShowAllTasksComplete();
			}
			else
			{
				// Create our task checkers
				CreateTaskCheckers();
				
				// Fire off task checks
				foreach ( KeyValuePair<int, TaskChecker> entry in m_taskCheckers )
				{
					entry.Value.Evaluate();
				}			
			
				// Set up our items
				SetupItems();
				
				// Setup our chest area
				SetupChestArea();
			}

			// Report task series unlocked event
			eventName = "FT2.ACTION.TASK_SERIES_UNLOCKED";
			eventParams = new Dictionary<string,object>();
			// Reported even when the new wave number equals the wave count and the all-complete
			// panel is shown.
			eventParams.Add( "seriesID", GameSave.TaskSystem.WaveNum );
			AnalyticSystem.ReportEvent( eventName, eventParams );
		}
		
		// Unlock input
		GameSystem.InputUnlock();
	}
	
	/// <summary>
	/// Concatenates the first item prize's id with its amount, or else the first currency prize's
	/// code with its amount; currency "CN" with 50 gives "CN50". The prize needs at least one item
	/// or currency entry. ValidatePrizeConfig flags any config with more than one prize.
	/// </summary>
	static string GetRewardStringFromPrizeConfig( DailyRewardsPrizeConfig prizeConfig )
	{
		if ( prizeConfig.ItemPrizes.Count > 0 )
		{
			return prizeConfig.ItemPrizes[0].ItemId + prizeConfig.ItemPrizes[0].Amount;
		}
		
		return prizeConfig.CurrencyPrizes[0].Currency + prizeConfig.CurrencyPrizes[0].Amount;
	}

	/// <summary>
	/// Skips the presentation when no prize was recorded.
	/// </summary>
	void ShowDailyRewardsPresentation()
	{
		if ( m_prizeLastCollected == null )
			return;
	
		DailyRewardsPresentation.Display( m_prizeLastCollected );
	}
	
	/// <summary>
	/// Rebuilds the rows and chest area on every open, so the panel reflects save data changed
	/// while it was hidden, and registers for the back button until Hide.
	/// </summary>
	void ShowAvailableTasks()
	{
		gameObject.SetActive( true );	
		m_tasksAvailableRoot.SetActive( true );
		m_allTasksCompleteRoot.SetActive( false );
		SetupItems();
		SetupChestArea();
		SoundController.Play( "SFX_TapButton1" );
		GameSystem.AddBackButtonListener( gameObject );
		
		AnalyticSystem.ReportEvent( "FT2.ACTION.TASK_SERIES_VIEWED", new Dictionary<string, object>() { { "seriesID", GameSave.TaskSystem.WaveNum } } );
	}

	void ShowAllTasksComplete()
	{
		gameObject.SetActive( true );	
		m_tasksAvailableRoot.SetActive( false );
		m_allTasksCompleteRoot.SetActive( true );
		SoundController.Play( "SFX_TapButton1" );
		GameSystem.AddBackButtonListener( gameObject );
	}
	
	/// <summary>
	/// Removes the back-button listener that ShowAvailableTasks or ShowAllTasksComplete added.
	/// </summary>
	void Hide()
	{
		SoundController.Play( "SFX_TapButton1" );
		gameObject.SetActive( false );
		GameSystem.RemoveBackButtonListener( gameObject );
	}
	
	/// <summary>
	/// Routes to SelectClose, so the back button closes the panel through the same CloseTasks event
	/// as the close button.
	/// </summary>
	void BackButtonPressed()
	{
		SelectClose();
	}
	
	void SetupItems()
	{
		foreach ( UITaskItem taskItem in m_taskItems )
		{
			taskItem.Setup();
		}
	}
	
	/// <summary>
	/// True only when every row's State is Collected. An empty m_taskItems gives true.
	/// </summary>
	bool AreAllTasksCollected()
	{
		bool dayComplete = true;
		foreach ( UITaskItem taskItem in m_taskItems )
		{
			if ( taskItem.State != TaskData.TaskState.Collected )
			{
				dayComplete = false;
				break;
			}
		}
		return dayComplete;
	}
	
	
	/// <summary>
	/// Switches the chest area between READY and CURRENT and shows the chests for this wave and its
	/// neighbours. At wave 0 GetChestTaskConfigForWave(-1) returns null, so the previous image is
	/// hidden; at the last wave the next image is hidden.
	/// </summary>
	void SetupChestArea()
	{	
		// Determine whether or not any chest is active
		bool dayComplete = AreAllTasksCollected();
		
		// Set whether or not we're showing the final chest
		if ( dayComplete )
		{
			m_collectableChestRoot.SetActive( true );
			m_notCollectableChestRoot.SetActive( false );
			m_currentChestText.text = "READY!";
		}
		else
		{
			m_collectableChestRoot.SetActive( false );
			m_notCollectableChestRoot.SetActive( true );
			m_currentChestText.text = "CURRENT";
		}
		
		// Get the current chest state
		TaskConfig taskConfig = GetChestTaskConfigForWave( GameSave.TaskSystem.WaveNum );
		m_currentChestImage.sprite = GetSpriteForChestType( taskConfig.Param );
		
		// Get the previous chest state
		TaskConfig previousChestTaskConfig = GetChestTaskConfigForWave( GameSave.TaskSystem.WaveNum - 1 );
		if ( previousChestTaskConfig != null )
		{
			m_previousChestImage.gameObject.SetActive( true );
			m_previousChestImage.sprite = GetSpriteForChestType( previousChestTaskConfig.Param );
		}
		else
		{
			m_previousChestImage.gameObject.SetActive( false );
		}
		
		// Get the next chest state
		TaskConfig nextChestTaskConfig = GetChestTaskConfigForWave( GameSave.TaskSystem.WaveNum + 1 );
		if ( nextChestTaskConfig != null )
		{
			m_nextChestImage.gameObject.SetActive( true );
			m_nextChestImage.sprite = GetSpriteForChestType( nextChestTaskConfig.Param );
		}
		else
		{
			m_nextChestImage.gameObject.SetActive( false );	
		}
	}
	
	/// <summary>
	/// Returns null for a wave outside the loaded range, and null when the wave has no row whose
	/// Type, compared in lower case, is "chest". Otherwise it returns the first such row.
	/// </summary>
	TaskConfig GetChestTaskConfigForWave( int waveNum )
	{
		TaskWaveConfig waveConfig = DataStorage.TaskSystemDef.GetWaveConfig( waveNum );
		if ( waveConfig == null )
		{
			return null;
		}
		else
		{
			TaskConfig taskConfig = waveConfig.Tasks.Find( (x) => { return x.Type.ToLower() == "chest"; } );		
			return taskConfig;
		}
	}
	
	/// <summary>
	/// Exact, case-sensitive match; unrecognised types fall through to the normal sprite.
	/// </summary>
	Sprite GetSpriteForChestType( string chestType )
	{
		switch( chestType )
		{
		case "normal":
			return m_normalChestSprite;
		case "silver":
			return m_silverChestSprite;
		case "gold":
			return m_goldChestSprite;
		}

		return m_normalChestSprite;
	}
	
	/// <summary>
	/// Brings saved task entries for the current wave in line with its config. An entry whose
	/// stored id differs from the config's GetId is switched to the config's id, set Active and
	/// given progress 0. Saved Type "earn_coins" against a config of "hatch_eggs" with Param "rare"
	/// resets the entry to "hatch_eggsrare".
	/// </summary>
	void ValidateTaskData()
	{
		for ( int i = 0; i < GameSave.TaskSystem.Tasks.Count; i++ )
		{
			// Get our save data and our defined task
			TaskData taskData = GameSave.GetTaskData( i );
			if ( taskData == null )
			{
				Debug.LogError( "Could not find task data" );
				continue;
			}
			TaskConfig taskConfig = DataStorage.TaskSystemDef.GetTaskConfig( GameSave.TaskSystem.WaveNum, i );
			if ( taskConfig == null )
			{
				Debug.LogError( "Could not find task config" );
				continue;
			}
			// Progress over the target is capped for tasks that aren't Collected and aren't
			// chests. Progress 12 with NumRequired 10 becomes 10.
			if ( taskData.Type != taskConfig.GetId() )
			{
				// If our saved task doesn't match our defined task, take the defined data and reset progress to 0
				taskData.Type = taskConfig.GetId();
				taskData.State = TaskData.TaskState.Active;
				GameSave.SetTaskProgress( i, 0 );
			}
			else if ( taskData.Progress > taskConfig.NumRequired && taskData.State != TaskData.TaskState.Collected && taskConfig.Type != "chest" )
			{
				// If we're somehow registered as more than the required amount, set us back to the required amount
				GameSave.SetTaskProgress( i, taskConfig.NumRequired );
			}
		}
		
		// Validate a little extra data
		int existingLastTaskGomplete = GameSave.TaskSystem.LastCompleteTaskNum;
		// The stored value is rewritten only when GetValidLastTaskCompleteTaskNum gives a
		// different number.
		int newLastTaskComplete = GameSave.GetValidLastTaskCompleteTaskNum();
		if ( existingLastTaskGomplete != newLastTaskComplete )
		{
			GameSave.SetLastTaskComplete( newLastTaskComplete, true );
		}
	}
	
	/// <summary>
	/// Builds a checker for each non-chest row of the current wave, choosing the class by an exact
	/// match on Type. Rows with an unknown Type or no saved TaskData are logged and skipped.
	/// </summary>
	void CreateTaskCheckers()
	{
		TaskWaveConfig waveConfig = DataStorage.TaskSystemDef.GetWaveConfig( GameSave.TaskSystem.WaveNum );
		for ( int i = 0; i < waveConfig.Tasks.Count; i++ )
		{
			// If our task config is a chest, ignore it, we don't need a task checker for it
			TaskConfig taskConfig = waveConfig.Tasks[i];
			if ( taskConfig.Type == "chest" )
			{
				continue;
			}
			
			// Get our task data
			TaskData taskData = GameSave.GetTaskData( i );
			if ( taskData == null )
			{
				Debug.LogError( "Could not get task data for task #: " + i );
				continue;
			}
			
			// Create the necessary checker
			TaskChecker taskChecker = null;
			switch ( taskConfig.Type )
			{
				case "discover_species":
					taskChecker = new DiscoverSpeciesTaskChecker();
					break;
				case "earn_coins":
					taskChecker = new EarnCoinsTaskChecker();
					break;
				case "buy_item":
					taskChecker = new BuyItemTaskChecker();
					break;
				case "buy_item_type":
					taskChecker = new BuyItemTypeTaskChecker();
					break;
				case "hatch_eggs":
					taskChecker = new HatchEggsTaskChecker();
					break;
				case "breed_fish":
					taskChecker = new BreedFishTaskChecker();
					break;
				case "collect_daily_reward":
					taskChecker = new CollectDailyRewardTaskChecker();
					break;
				case "sell_fish":
					taskChecker = new SellFishTaskChecker();
					break;
				case "age_fish":
					taskChecker = new AgeFishTaskChecker();
					break;
				case "use_item":
					taskChecker = new UseItemTaskChecker();
					break;
			}

			// Add it to our list
			if ( taskChecker == null )
			{
				Debug.LogError( "Could not find task checker for: " + taskConfig.Type );
				continue;
			}
			// Init gets the task's index, this component, its config and its saved data. Whatever
			// the checker reports later arrives through ReportTaskProgress.
			taskChecker.Init( i, this, taskConfig, taskData );
			if ( m_taskCheckers.ContainsKey( i ) )
			{
				m_taskCheckers[i].Destroy();
				m_taskCheckers[i] = taskChecker;
			}
			else
			{
				m_taskCheckers.Add( i, taskChecker );
			}
		}
	}
}


/// <summary>
/// Waves are keyed by the CSV's wave number, but GetNumWaves, GetWaveConfig and Validate treat the
/// keys as 0 to Count-1. Wave numbers in the CSV must therefore start at 0 and have no gaps; keys
/// {0, 1, 2} give 3 waves.
/// </summary>
public class TaskSystemConfig
{
	public Dictionary<int, TaskWaveConfig> Waves = new Dictionary<int, TaskWaveConfig>();

	public int GetNumWaves()
	{
		return Waves.Count;
	}

	public TaskWaveConfig GetWaveConfig( int waveNum )
	{
		if ( waveNum < 0 || waveNum >= Waves.Count )
		{
			return null;
		}
		return Waves[waveNum];
	}

	/// <summary>
	/// Returns null and logs when the wave number is at or above the wave count or the task index
	/// is past the wave's list.
	/// </summary>
	public TaskConfig GetTaskConfig( int waveNum, int taskNum )
	{
		if ( waveNum >= Waves.Count )
		{
			Debug.LogError( "Wave " + waveNum + " is higher than the max # waves: " + Waves.Count );
			return null;
		}
		if ( taskNum < Waves[waveNum].Tasks.Count )
		{
			return Waves[waveNum].Tasks[taskNum];
		}
		Debug.LogError( "Task index out of bounds: " + taskNum + " / " + Waves[waveNum].Tasks.Count );
		return null;
	}

	///////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	//
	// Static Methods
	//
	///////////////////////////////////////////////////////////////////////////////////////////////////////////////////	
	public static TaskSystemConfig CreateFromCSV( string csv )
	{
		Debug.Log( "csv = " + csv );
		// Row 0 is taken as a header and skipped, since the loop below starts at 1.
		string [][] lines = CsvParser.ParseString( csv, true, 15 );
		Debug.Log( "num rows = " + lines.Length );
		Debug.Log( "num columns = " + lines[0].Length );
		TaskSystemConfig taskSystemConfig = new TaskSystemConfig();
		for ( int i = 1; i < lines.Length; i++ )
		{
			Debug.Log( "Processing row: " + i );
			// Rows are grouped by their Wave column in file order. A task's index within its wave
			// is its order of appearance, and that index links it to saved TaskData.
			TaskConfig taskConfig = TaskConfig.CreateFromStringArray( lines[i] );
			
			// Add this wave if necessary
			if ( !taskSystemConfig.Waves.ContainsKey( taskConfig.Wave ) )
			{
				taskSystemConfig.Waves.Add( taskConfig.Wave, new TaskWaveConfig() );
			}
			
			// Add our task config to our wave
			taskSystemConfig.Waves[taskConfig.Wave].AddTaskConfig( taskConfig );
		}
		
		return taskSystemConfig;
	}

	/// <summary>
	/// Only logs problems; nothing is thrown or changed.
	/// </summary>
	public void Validate()
	{
		for ( int i = 0; i < Waves.Count; i++ )
		{
			Waves[i].Validate( i );
		}
	}
}

/// <summary>
/// List order is the task index used by saved data, checkers and analytics.
/// </summary>
public class TaskWaveConfig
{
	public List<TaskConfig> Tasks = new List<TaskConfig>();

	public void AddTaskConfig( TaskConfig taskConfig )
	{
		Tasks.Add( taskConfig );
	}

	public void Validate( int waveNum )
	{
		// Anything other than exactly 4 rows is logged, but each row is still validated.
		if ( Tasks.Count != 4 )
		{
			Debug.LogError( "Not enough or too many tasks in this wave: " + waveNum );
		}
		for ( int i = 0; i < Tasks.Count; i++ )
		{
			Tasks[i].Validate( waveNum, i );
		}	
	}
}

/// <summary>
/// Fields map to the CSV columns 0 to 8, in declaration order.
/// </summary>
public class TaskConfig
{
	public int Wave;
	public string Type;
	public string Param;
	public int NumRequired;
	public string TaskText;
	public string Reward;
	public string FallbackReward;
	public string TipText;
	public string TipCommand;

	///////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	//
	// Static Methods
	//
	///////////////////////////////////////////////////////////////////////////////////////////////////////////////////	
	public static TaskConfig CreateFromStringArray( string [] config )
	{
		TaskConfig taskConfig = new TaskConfig();
		// int.Parse throws on a blank or non-numeric wave column and stops the whole parse. A
		// non-numeric NumRequired below becomes 0 instead.
		taskConfig.Wave = int.Parse( config[0].Trim() );
		taskConfig.Type = config[1].Trim();
		taskConfig.Param = config[2].Trim();
		int numRequired = 0;
		int.TryParse( config[3].Trim(), out numRequired );
		taskConfig.NumRequired = numRequired;
		taskConfig.TaskText = config[4].Trim();
		taskConfig.Reward = config[5].Trim();
		taskConfig.FallbackReward = config[6].Trim();
		taskConfig.TipText = config[7].Trim();
		taskConfig.TipCommand = config[8].Trim();
		return taskConfig;
	}

	/// <summary>
	/// Concatenates Type and Param with no separator: "buy_item_type" with "decorate" gives
	/// "buy_item_typedecorate". ValidateTaskData stores this in TaskData.Type and compares against
	/// it.
	/// </summary>
	public string GetId()
	{
		return Type + Param;
	}

	/// <summary>
	/// An unknown Type is logged and stops further checks on the row. Otherwise Param is checked
	/// per type, then Reward and any FallbackReward, then TipCommand.
	/// </summary>
	public void Validate( int waveNum, int taskNum )
	{
		// Check for invalid type strings
		string [] taskTypes = { "discover_species", "earn_coins", "buy_item", "buy_item_type", "hatch_eggs", "breed_fish", "collect_daily_reward", "sell_fish", "age_fish", "use_item", "chest" };
		if ( Array.FindIndex( taskTypes, (x) => { return x == Type; } ) == -1 )
		{
			Debug.LogError( "(" + waveNum + "." +  taskNum + "): Invalid task type: " + Type );
			return;
		}
		
		// Check for invalid param strings
		switch ( Type )
		{
		case "discover_species":
			if ( Param != string.Empty && Param != "any" && Param != "common" && Param != "uncommon" && Param != "rare")
			{
				Debug.LogError( "(" + waveNum + "." +  taskNum + "." + Type + "): Invalid Param: " + Param );
			}
			break;
		case "earn_coins":
			// No param expected
			break;
		case "buy_item":
			StoreItemDefinition storeItem = DataStorage.GetStoreItem( Param );
			if ( storeItem == null )
			{
				Debug.LogError( "(" + waveNum + "." +  taskNum + "." + Type + "): Invalid Param: " + Param );
			}
			break;
		case "buy_item_type":
			string [] purchaseTaskTypes = { "supplies", "bank", "upgrades", "research", "decorate" };
			if ( Array.FindIndex( purchaseTaskTypes, (x) => { return x == Param; } ) == -1 )
			{
				Debug.LogError( "(" + waveNum + "." +  taskNum + "." + Type + "): Invalid Param: " + Param );
			}
			break;
		case "hatch_eggs":
			if ( Param != string.Empty && Param != "any" && Param != "common" && Param != "uncommon" && Param != "rare")
			{
				Debug.LogError( "(" + waveNum + "." +  taskNum + "." + Type + "): Invalid Param: " + Param );
			}
			break;
		case "breed_fish":
			// No param expected
			break;
		case "collect_daily_reward":
			// No param expected
			break;
		case "sell_fish":
			if ( Param != string.Empty && Param != "any" && Param != "common" && Param != "uncommon" && Param != "rare")
			{
				Debug.LogError( "(" + waveNum + "." +  taskNum + "." + Type + "): Invalid Param: " + Param );
			}
			break;
		case "age_fish":
			// No param expected
			break;
		case "use_item":
			storeItem = DataStorage.GetStoreItem( Param );
			if ( storeItem == null )
			{
				Debug.LogError( "(" + waveNum + "." +  taskNum + "." + Type + "): Invalid Param: " + Param );
			}
			break;
		case "chest":
			string [] chestParam = { "normal", "silver", "gold" };
			if ( Array.FindIndex( chestParam, (x) => { return x == Param; } ) == -1 )
			{
				Debug.LogError( "(" + waveNum + "." +  taskNum + "." + Type + "): Invalid Param: " + Param );
			}
			break;
		}
		
		// Check for invalid Reward strings
		ValidatePrizeConfig( waveNum, taskNum, "Reward", DailyRewardsPrizeConfig.CreatePrizeConfigFromString( Reward ) );
		if ( !string.IsNullOrEmpty( FallbackReward ) )
		{
			ValidatePrizeConfig( waveNum, taskNum, "Fallback Reward", DailyRewardsPrizeConfig.CreatePrizeConfigFromString( FallbackReward ) );
		}
		
		// Check for invalid tip commands
		if ( !string.IsNullOrEmpty( TipCommand ) )
		{
			// A tip command is a name optionally followed by '^' and one argument;
			// "openstoretab^bank" splits into "openstoretab" and "bank".
			string [] commands = TipCommand.Split( '^' );
			if ( commands.Length < 1 )
			{
				Debug.LogError( "(" + waveNum + "." +  taskNum + "." + Type + "): Invalid TipCommand: " + TipCommand );
				return;
			}
			else
			{
				string [] tipCommands = { "openstore", "openstoretab", "opendailyrewards" };
				if ( Array.FindIndex( tipCommands, (x) => { return x == commands[0]; } ) == -1 )
				{
					Debug.LogError( "(" + waveNum + "." +  taskNum + "." + Type + "): Invalid TipCommand: " + TipCommand );
				}
				// "opendailyrewards" is accepted with no argument check.
				switch ( commands[0] )
				{
				case "openstore":
					if ( commands.Length != 2 )
					{
						Debug.LogError( "(" + waveNum + "." +  taskNum + "." + Type + "): Invalid TipCommand: " + TipCommand );
						break;
					}
					else
					{
						StoreItemDefinition storeItem = DataStorage.GetStoreItem( commands[1] );
						if ( storeItem == null )
						{
							Debug.LogError( "(" + waveNum + "." +  taskNum + "." + Type + "): Invalid TipCommand item: " + commands[1] );
						}
					}
					break;
				case "openstoretab":
					if ( commands.Length != 2 )
					{
						Debug.LogError( "(" + waveNum + "." +  taskNum + "." + Type + "): Invalid TipCommand: " + TipCommand );
						break;
					}
					else
					{
						string [] category = { "supplies", "bank", "upgrades", "research", "decorate" };
						if ( Array.FindIndex( category, (x) => { return x == commands[1]; } ) == -1 )
						{
							Debug.LogError( "(" + waveNum + "." +  taskNum + "." + Type + "): Invalid TipCommand category: " + commands[1] );
						}
					}
					break;
				}
			}			
		}
	}
	
	/// <summary>
	/// Accepts a config holding one item prize or one currency prize whose code is "CN" or "GM",
	/// and logs otherwise. An item prize's id must resolve through DataStorage.GetStoreItem.
	/// </summary>
	void ValidatePrizeConfig( int waveNum, int taskNum, string type, DailyRewardsPrizeConfig prizeConfig )
	{
		if ( prizeConfig == null )
		{
			Debug.LogError( "(" + waveNum + "." +  taskNum + "): Invalid " + type + " string: " + Reward );
			return;
		}
		
		if ( prizeConfig.ItemPrizes.Count > 0 && prizeConfig.CurrencyPrizes.Count > 0 )
		{
			Debug.LogError( "(" + waveNum + "." +  taskNum + "): Invalid " + type + " string: " + Reward );
			return;
		}
		
		if ( prizeConfig.ItemPrizes.Count > 1 || prizeConfig.CurrencyPrizes.Count > 1 )
		{
			Debug.LogError( "(" + waveNum + "." +  taskNum + "): Invalid " + type + " string: " + Reward );
			return;
		}
		
		if ( prizeConfig.CurrencyPrizes.Count > 0 )
		{
			if ( prizeConfig.CurrencyPrizes[0].Currency != "CN" &&
				 prizeConfig.CurrencyPrizes[0].Currency != "GM" )
			{
				Debug.LogError( "(" + waveNum + "." +  taskNum + "): Invalid " + type + " string: Bad currency: " + Reward );
			}
		}
		else
		{
			StoreItemDefinition storeItem = DataStorage.GetStoreItem( prizeConfig.ItemPrizes[0].ItemId );
			if ( storeItem == null )
			{
				Debug.LogError( "(" + waveNum + "." +  taskNum + "): Invalid " + type + " string: Bad item id: " + Reward );
			}
		}
	}
}

/// <summary>
/// Saved task progress: WaveNum is the wave being played, and Tasks holds one entry per task index
/// within it.
/// </summary>
public class TaskSystemData
{
	public int WaveNum;
	public int LastCompleteTaskNum;
	public List<TaskData> Tasks = new List<TaskData>();
}

/// <summary>
/// Type holds TaskConfig.GetId of the row this entry was tracking, which is how ValidateTaskData
/// detects a changed config.
/// </summary>
public class TaskData
{
	/// <summary>
	/// ValidateTaskData resets the State to Active when the config changes. AreAllTasksCollected
	/// and the progress cap test for Collected.
	/// </summary>
	public enum TaskState
	{
		Active,
		Collectable,
		Collected
	}
	public TaskState State;
	public int Progress;
	public string Type;
}
