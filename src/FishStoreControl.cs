/*
 * Runs the fish store scene. On activation it builds the fish list from the two showcase tank
 * indexes (-2 and -3), and scene objects register sell tanks and attractions so that peeps can be
 * given random free zones. Sales and attraction payouts are queued by SellFish and
 * AwardAttractionCurrency, then drained one at a time from OnUpdate. Each drain step subscribes a
 * response handler, sends a cloud currency request, and clears its busy flag when the reply
 * arrives. Awake publishes the static instance, and Start prepares pathfinding, the indoor tiles
 * and the register-to-exit path.
 */
using UnityEngine;

using System.Collections.Generic;

using PlayFab.Json;

public class FishStoreControl : GameScreen
{	
	private static FishStoreControl s_instance;
	
	/// <summary>
	/// Tile type ids passed to GetTilesOfType in Start to build m_indoorTiles, which
	/// GetRandomIndoorTileNode picks from.
	/// </summary>
	private static int[] m_indoorTileTypes = new int[] { 1, 3, 5, 7, 9, 11 };
	
	private List<FishStoreFish> m_fishList = new List<FishStoreFish>();
	
	private Pathfinding m_pathfinding = new Pathfinding();
	
	private List<FishStoreSellTank> m_sellTanks = new List<FishStoreSellTank>();
	
	private List<FishStoreAttraction> m_attractions = new List<FishStoreAttraction>();
	
	/// <summary>
	/// FIFO queue of fish waiting for a cloud sale; the head at index 0 stays in place until its
	/// response is handled.
	/// </summary>
	private List<FishStoreFish> m_fishToSell = new List<FishStoreFish>();
	
	private List<TileNode> m_indoorTiles;
	
	/// <summary>
	/// True while a SellFish request is pending; it blocks both new sales and attraction awards in
	/// OnUpdate.
	/// </summary>
	private bool m_bFishBeingSold;
	
	private class AttractionAward
	{
		public string Currency;
		public int Amount;
		public string Source;
		public string PeepName;		
	}
	/// <summary>
	/// FIFO queue of payouts; the head is removed only when its cloud response arrives.
	/// </summary>
	private List<AttractionAward> m_attractionsToAward = new List<AttractionAward>();
	private bool m_bAttractionBeingAwarded;
	
	private Dictionary<string, int> m_constructableItems = new Dictionary<string, int>();
	
	/// <summary>
	/// Filled by FindPathInstant in Start and null before that.
	/// </summary>
	private List<DalriLix.Node<TileNode>> m_pathFromCashRegisterToExit;
	
	public override GameScenes GameScene { get { return GameScenes.FISHSTORE; } }
	
	public static FishStoreControl Instance { get { return s_instance; } }
	public static Pathfinding Pathfinding { get { return Instance.m_pathfinding; } }	
	
	public int NumFish { get { return m_fishList.Count; } }
	
	public Dictionary<string, int> ConstructableItems { get { return m_constructableItems; } }

    public int NumberOfDecorations
    {
        get
        {
            // Counted once per activation by GetNumberOfDecorations; it does not track changes
            // made later in the visit.
            return numDecorationsInSalesTanks;
        }
    }
	
	public List<DalriLix.Node<TileNode>> PathFromCashRegisterToExit { get { return m_pathFromCashRegisterToExit; } }
	
	private bool m_bSceneFullyLoaded;
	
	private int m_numMascotUses;
	private int m_numFishSold;
	
	private int numDecorationsInSalesTanks;
	
	public void ExitStoreButtonPressed()
	{
		// Ignored until HandleSceneFullyChanged has marked the scene loaded (OnDeactivate resets
		// this), or while another scene is active.
		if( m_bSceneFullyLoaded == false || GameSystem.ActiveGameControl.GameScene != GameScenes.FISHSTORE )
		{
			return;
		}

		AnalyticSystem.ReportEvent("FT2.ACTION.CLOSE_SALES_FLOOR", new Dictionary<string, object>{
			{ "numMascotUsed", m_numMascotUses }, { "fishSold", m_numFishSold }
		});

		SoundController.Play( "SFX_TapButton2" );
        SoundController.Play("SFX_BubbleLoop");

		GameControlAccess.GotoGame();
	}
	
	/// <summary>
	/// OnDeactivate clears this list, so each visit starts with no tanks until they register again.
	/// </summary>
	public void RegisterFishStoreSellTank( FishStoreSellTank tank )
	{
		m_sellTanks.Add( tank );
	}
	
	public void RegisterFishStoreAttraction( FishStoreAttraction attraction )
	{
		m_attractions.Add( attraction );
	}
	
	public FishStoreSellTankZone FindSellTankZone()
	{
		// The level is 0, or 1 once "upgrade_sellingtank" is acquired. For example, without the
		// upgrade a tank with RequiredFishStoreLevel 1 is never offered.
		int fishStoreLevel = 0;
		if( GameSave.IsInventoryItemAcquired( "upgrade_sellingtank" ) == true )
		{
			fishStoreLevel++;
		}
		
		var availableTanks = new List<FishStoreSellTank>();
		foreach( var tank in m_sellTanks )
		{
			if( tank.RequiredFishStoreLevel <= fishStoreLevel )
			{
				availableTanks.Add( tank );
			}
		}
		
		// Shuffling before the scan spreads peeps over the eligible tanks instead of filling the
		// first registered one. The first unclaimed zone wins, and null means every eligible tank
		// is full or none qualify.
		Shuffle( availableTanks );
		
		foreach( var tank in availableTanks )
		{
			var zone = tank.GetUnclaimedZone();
			
			if( zone != null )
			{
				return zone;
			}
		}
		
		return null;
	}
	
	public FishStoreAttractionZone FindAttractionZone()
	{
		// Same pick as FindSellTankZone, but eligibility comes from IsAvailable rather than store
		// level.
		var availableAttractions = new List<FishStoreAttraction>();
		foreach( var attraction in m_attractions )
		{
			if( attraction.IsAvailable() == true )
			{
				availableAttractions.Add( attraction );
			}
		}
		
		Shuffle( availableAttractions );
		
		foreach( var attraction in availableAttractions )
		{
			var zone = attraction.GetUnclaimedZone();
			
			if( zone != null )
			{
				return zone;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Fisher-Yates shuffle in place. With n counting down from Count, it swaps slot n-1 with a
	/// random index below n. Lists of 0 or 1 items are left unchanged. For 3 items, slot 2 takes a
	/// random one of indexes 0..2, then slot 1 takes one of 0..1.
	/// </summary>
	public static void Shuffle<T>( IList< T > array )
	{
		for (int n = array.Count; n > 1;) 
		{
			// The integer Random.Range excludes its maximum, so k lies in 0..n-1 and an element
			// may stay where it is.
			int k = Random.Range( 0, n );
			--n;
			T temp = array[n];
			array[n] = array[k];
			array[k] = temp;
			
		}
	}
	
	public FishStoreFish GetFishAtIndex( int index )
	{
		// An out-of-range index returns null instead of throwing.
		if( index < 0 || index >= NumFish )
		{
			return null;
		}
		
		return m_fishList[ index ];
	}
	
	public List< FishStoreFish > GetPurchasableFishList()
	{
		var fishListForSale = new List< FishStoreFish >();
		
		foreach( var fish in m_fishList )
		{
			if( IsFishPurchasable( fish ) == false )
			{
				continue;
			}
			
			fishListForSale.Add( fish );
		}
		
		return fishListForSale;
	}
	
	/// <summary>
	/// Purchasable means unsold, at least adult age, health above zero and not claimed by a peep.
	/// Sold flips only after the server confirms a sale, so a fish waiting in m_fishToSell still
	/// has Sold false.
	/// </summary>
	private bool IsFishPurchasable( FishStoreFish fish )
	{
		if( fish.Sold == true || fish.Data.age < GameSettings.ageUntilAdult
		    || fish.Data.health <= 0 || fish.PurchasedByPeep != null )
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Applies the same filter as GetPurchasableFishList but only counts, without building a list.
	/// </summary>
	public int GetNumFishForSale()
	{
		int num = 0;
		
		foreach( var fish in m_fishList )
		{
			if( IsFishPurchasable( fish ) == false )
			{
				continue;
			}
			
			num++;
		}
		
		return num;
	}
	
	public TileNode GetRandomIndoorTileNode()
	{
		// m_indoorTiles is assigned in Start, so this relies on Start having run.
		return m_indoorTiles.GetRandom();
	}
	
	public void AddConstructableItem( string itemId, int constructionTime )
	{
		// Dictionary.Add throws if itemId is already present; removing an absent id does nothing.
		m_constructableItems.Add( itemId, constructionTime );	
	}
	
	public void RemoveConstructableItem( string itemId )
	{
		m_constructableItems.Remove( itemId );	
	}
	
	private Camera m_fishStoreCamera;
	public Camera FishStoreCamera { get { return m_fishStoreCamera; } }
	
	protected override void OnActivate()
	{
		// Rebuilt on every activation from saved fish in both showcase tanks; the indexes match
		// FishStoreFish.TankType.
		m_fishList.Clear();
		
		var saveData = GameSave.GetFishDataListForTankIndex( -2 );
		saveData.AddRange( GameSave.GetFishDataListForTankIndex( -3 ) );
		foreach( var fishData in saveData )
		{
			var fish = new FishStoreFish();
			fish.Data = fishData;
			fish.Sold = false;
				
			m_fishList.Add( fish );
		}
		
		// Per-visit counters reported by ExitStoreButtonPressed.
		m_numMascotUses = 0;
		m_numFishSold = 0;
		
		numDecorationsInSalesTanks = 0;
		GetNumberOfDecorations();

		AnalyticSystem.ReportEvent("FT2.ECONOMY.OPEN_SALES_FLOOR");

		// Subscribed here and removed in OnDeactivate, giving one subscription per visit.
		EventManager.System.SceneFullyChanged += HandleSceneFullyChanged;
		EventManager.FishStore.MascotActivated += HandleMascotActivated;
	}
	
	protected override void OnDeactivate()
	{
		// Forces the exit button to wait for the next SceneFullyChanged into this scene.
		m_bSceneFullyLoaded = false;
		
		m_sellTanks.Clear();
		m_attractions.Clear();
		
		EventManager.System.SceneFullyChanged -= HandleSceneFullyChanged;
		EventManager.FishStore.MascotActivated -= HandleMascotActivated;
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		m_pathfinding.Update();
		
		// Each Imp call sets its busy flag before the other check runs. Within a frame at most one
		// of the two starts, and neither starts while the other is pending.
		if( m_bAttractionBeingAwarded == false )
		{
			SellFishImp();
		}
		
		if( m_bFishBeingSold == false )
		{
			AwardAttractionCurrencyImp();
		}
	}
	
	private void Awake()
	{
		// Instance and the static Pathfinding property read this.
		s_instance = this;
	}

	private void Start()
	{
		// Init must come before the tile query and path search that follow.
		m_pathfinding.Init();
		m_indoorTiles = m_pathfinding.GetTilesOfType( m_indoorTileTypes );
		
		// Tile (11, 19) is also where the sale coin effects are spawned.
		var startTile = Pathfinding.GetTile( 11, 19 );
		var endTile = Pathfinding.GetTile( 59, 59 );
		Pathfinding.FindPathInstant( startTile, endTile, ref m_pathFromCashRegisterToExit );
	}
	
	#region Sell Fish
	
	public class AwardCurrencyResponse
	{
		public int Error;
		public string VirtualCurrency;
		public int Balance;
		public string Source;			
		public string PeepName;		
	}

	public void AwardAttractionCurrency( string currency, int amount, string source, string peepName )
	{
		// Only queues the award; OnUpdate sends it later.
		var award = new AttractionAward();
		award.Currency = currency;
		award.Amount = amount;
		award.Source = source;
		award.PeepName = peepName;
		
		m_attractionsToAward.Add( award );
	}
	
	private void AwardAttractionCurrencyImp()
	{
		if( m_attractionsToAward.Count == 0 || m_bAttractionBeingAwarded == true )
		{
			return;
		}
		
		m_bAttractionBeingAwarded = true;
		
		// The head is read but not removed, so it stays first until its response arrives.
		var award = m_attractionsToAward[ 0 ];
		
		// Subscribed before the request is sent, so a reply raised during the call is not missed.
		EventManager.Cloud.CloudScriptResponse += HandleAwardAttractionCurrencyResponse;
		var args = new PlayFab.Json.JsonObject();
		args.Add( "currency", award.Currency );
		args.Add( "amount", award.Amount );
		args.Add( "source", award.Source );
		args.Add( "peepName", award.PeepName );	
		EventManager.Cloud.OnCloudCurrencyTransactionRequest( "AwardAttractionCurrency", args );
	}
	
	private void HandleAwardAttractionCurrencyResponse( string function, object args )
	{
		// CloudScriptResponse carries replies for any function. This handler acts only on its own
		// and unsubscribes only then.
		if( function == "AwardAttractionCurrency" )
		{
			EventManager.Cloud.CloudScriptResponse -= HandleAwardAttractionCurrencyResponse;
			
			string jsonString = ((JsonObject)args).ToString();

			var response = PlayFab.Json.JsonWrapper.DeserializeObject< AwardCurrencyResponse >( jsonString );

	        // On a null response or a nonzero Error nothing is applied, but the award is still
	        // dequeued below, so it is dropped rather than retried.
	        if( response != null )
	        {
				if( response.Error != 0 )
				{
					Debug.LogError( "Couldn't award currency" );
				}
				else
				{
					// Earned is the server balance minus the local CN balance before it is
					// updated; for example, local 100 and Balance 130 give 30. Only positive
					// amounts are reported.
					var currencyEarned = response.Balance - GameSave.GetCurrency( "CN" );
					if( currencyEarned > 0 )
					{
						AnalyticSystem.ReportEvent("FT2.ECONOMY.COINS_EARNED", new Dictionary<string, object>{
							{ "earned", currencyEarned }, { "source", response.Source }
						});

						GameSave.CoinsEarnings += currencyEarned;
						AnalyticSystem.UpdateUserProperties(new Dictionary<string, string>{ 
							{ "coinsEarnings", GameSave.CoinsEarnings.ToString() } });
						AnalyticSystem.VirtualCurrencyGiven( "CN", currencyEarned );
					}
					// The local save is updated after the difference is taken; doing it first
					// would make the difference zero.
					SaveController.UpdateCurrency( response.VirtualCurrency, response.Balance, false );
	                EventManager.Cloud.OnCurrenciesResponse( new Dictionary< string, int >()
                    {
		                { response.VirtualCurrency, response.Balance }
	                });

	                SoundController.Play( "SFX_CashRegister" );
	                
	                // Listeners get the computed difference, which may be zero or negative.
	                EventManager.FishStore.OnAwardedAttractionCurrency( response.VirtualCurrency, currencyEarned, response.Source, response.PeepName );
				}
	        }
	        
	        m_attractionsToAward.RemoveAt( 0 );
	        
	        m_bAttractionBeingAwarded = false;			
		}
	}
	
	public void SellFish( FishStoreFish fish )
	{
		// Duplicates are detected by reference.
		if( m_fishToSell.Contains( fish ) == true )
		{
			Debug.Log( "Tried to sell the same fish twice" );
			return;
		}
		
		m_fishToSell.Add( fish );
	}
	
	private void SellFishImp()
	{
		if( m_fishToSell.Count == 0 || m_bFishBeingSold == true )
		{
			return;
		}
		
		m_bFishBeingSold = true;
		
		// Input stays locked until HandleSellFishResponse unlocks it, whatever the outcome.
		GameSystem.InputLock();
		EventManager.Cloud.CloudScriptResponse += HandleSellFishResponse;
		var args = new PlayFab.Json.JsonObject();
		args.Add( "bodyType", m_fishToSell[ 0 ].Data.bodyType );
		args.Add( "finType", m_fishToSell[ 0 ].Data.finType );
		// The price is the locally stored breed price for the fish's body and fin type.
		args.Add( "price", GameSave.GetBreedPrice( m_fishToSell[ 0 ].Data.bodyType, m_fishToSell[ 0 ].Data.finType ) );
		EventManager.Cloud.OnCloudCurrencyTransactionRequest( "SellFish", args );
	}
	
	public class SellFishResponse
    {
		public int Error;
		public string VirtualCurrency;
		public int Balance;		
	}
	
	private void HandleSellFishResponse( string function, object args )
	{
		if( function == "SellFish" )
		{
			EventManager.Cloud.CloudScriptResponse -= HandleSellFishResponse;
			
			string jsonString = ((JsonObject)args).ToString();
			var response = PlayFab.Json.JsonWrapper.DeserializeObject< SellFishResponse >( jsonString );
			if( response != null )
			{
				// A nonzero Error skips every change below; the fish is still dequeued and input
				// is unlocked.
				if( response.Error != 0 )
				{
					Debug.LogError( "PRICE DOESN'T MATCH WHAT WE THOUGHT IT WAS!" );
				}
				else
				{
					// Same before-update difference as in the attraction handler; it also sets the
					// number of coin effects.
					var currencyEarned = response.Balance - GameSave.GetCurrency( "CN" );
					if( currencyEarned > 0 )
					{
						AnalyticSystem.ReportEvent("FT2.ECONOMY.COINS_EARNED", new Dictionary<string, object>{
							{ "earned", currencyEarned }, { "source", "fishSale" }
						});

						GameSave.CoinsEarnings += currencyEarned;
						AnalyticSystem.UpdateUserProperties(new Dictionary<string, string>{ 
							{ "coinsEarnings", GameSave.CoinsEarnings.ToString() } });
						AnalyticSystem.VirtualCurrencyGiven( "CN", currencyEarned );
					}
					SaveController.UpdateCurrency(response.VirtualCurrency,	response.Balance, false);
					EventManager.Cloud.OnCurrenciesResponse(
						new Dictionary<string, int>(){
							{response.VirtualCurrency,response.Balance}
						}
					);

					// Removes the fish from its tank, marks it Sold so IsFishPurchasable excludes
					// it, and removes its data from GameSave.Fish.
					EventManager.Game.OnRemoveFishFromTank( m_fishToSell[ 0 ].Data.id, m_fishToSell[ 0 ].Data.tankIndex );
					
					m_fishToSell[ 0 ].Sold = true;
					EventManager.FishStore.OnFishSold( m_fishToSell[ 0 ] );
					AnalyticSystem.ReportEvent("FT2.ACTION.FISH_SOLD", new Dictionary<string, object>{
						{ "fishSpecies", DataStorage.FishDefs.GetName( 
							m_fishToSell[ 0 ].Data.bodyType, m_fishToSell[ 0 ].Data.finType, false ) },
						{ "isMagicFish", GameSave.IsFishMagic( m_fishToSell[ 0 ].Data.bodyType,
							m_fishToSell[ 0 ].Data.finType ) > -1 },
						{ "price", GameSave.GetBreedPrice( m_fishToSell[ 0 ].Data.bodyType, m_fishToSell[ 0 ].Data.finType ) },
						{ "recommendedPrice", GameSave.GetBreedDefaultPrice( m_fishToSell[ 0 ].Data.bodyType, m_fishToSell[ 0 ].Data.finType ) }
					});
					m_numFishSold++;

					GameSave.FishSold++;
					AnalyticSystem.UpdateUserProperties(new Dictionary<string, string>{ 
						{ "fish_sold", GameSave.FishSold.ToString() } });

					GameSave.Fish.RemoveObject( m_fishToSell[ 0 ].Data );

					SoundController.Play( "SFX_CashRegister" );

					// One coin effect per coin earned, capped at 75 and staggered 0.1 s apart. For
					// example, 30 coins give 30 effects over 2.9 s, 200 coins give 75 over 7.4 s,
					// and zero or less gives none.
					int numberOfCoinEffects = Mathf.Min(currencyEarned, 75);
					for( int i = 0; i < numberOfCoinEffects; i++ )
					{						
						Invoke( "SpawnFishStoreCoinEffect", (float)(i * 0.1f) );
					}

					// The yellow coin amount that appears when you sell a fish
					Vector2 cashRegisterWorldPosition = m_pathfinding.GetTile( 11, 19 ).GetWorldPosition();
					// Jittered by up to 20 units on x and 5 on y around the register tile.
					var coinAmount = EffectsController.Spawn( "CoinAmount", new Vector3( cashRegisterWorldPosition.x + Random.Range( -20f, 20f ),
					                                                 cashRegisterWorldPosition.y + Random.Range( -5f, 5f ),
					                                                 -500f ) ) as CoinAmountEffect;

					if( coinAmount != null )
					{
						coinAmount.SetAmount( currencyEarned );
					}
				}
			}
			
			// Dequeuing, clearing the flag and unlocking input happen for success, error and null
			// responses alike.
			m_fishToSell.RemoveAt( 0 );
			
			m_bFishBeingSold = false;
			
			GameSystem.InputUnlock();
		}
	}
	
	private void SpawnFishStoreCoinEffect()
	{
		Vector2 cashRegisterWorldPosition = m_pathfinding.GetTile( 11, 19 ).GetWorldPosition();
		// Spawned 60 to 100 units above the register tile. It uses the camera found in
		// HandleSceneFullyChanged, so it depends on that event having run.
		var coinAmount = EffectsController.Spawn( "FishStoreCoin", new Vector3( cashRegisterWorldPosition.x + Random.Range( -20f, 20f ),
		                                                                cashRegisterWorldPosition.y + Random.Range( 60f, 100f ),
		                                                                -500f ) ) as FishStoreCoinEffect;
		
		coinAmount.SetCamera( m_fishStoreCamera );
	}
	
	#endregion
	
	private void HandleSceneFullyChanged( GameScenes new_scene, GameScenes old_scene )
	{
		if( new_scene == GameScenes.FISHSTORE )
		{
			m_bSceneFullyLoaded = true;
			// Looks the camera up by name; if none matches, the previous value is kept.
			foreach( var cam in Camera.allCameras )
			{
				if( cam.name == "FishStoreCamera" )
				{
					m_fishStoreCamera = cam;
					break;
				}
			}
		}
	}
	
	private void HandleMascotActivated()
	{
		m_numMascotUses++;
	}
	
	private void BackButtonPressed()
	{
		// Goes through the same loaded-scene guard as the exit button.
		ExitStoreButtonPressed();
	}

    /// <summary>
    /// Counts saved items in both showcase tanks whose prefab has a TankItemDecoration component.
    /// </summary>
    void GetNumberOfDecorations()
    {
        numDecorationsInSalesTanks = 0;

        var itemSaveData = GameSave.GetTankItemsDataForTankIndex(-2);
        itemSaveData.AddRange(GameSave.GetTankItemsDataForTankIndex(-3));
        foreach (var tankSave in itemSaveData)
        {                                 
            var tankItem = InventoryItems.Instance.GetTankPrefabForId(tankSave.objectType);

            if (tankItem.GetComponent<TankItemDecoration>() != null)
            {
                numDecorationsInSalesTanks++;
            }
        }
    }
}
