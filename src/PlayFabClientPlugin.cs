/*
 * Connects the game to PlayFab as a singleton that survives scene loads. It logs the player in
 * through Facebook or a device ID, then loads server time, title data, the catalog, user save
 * data, inventory, currencies and five store listings in a chain where each reply issues the next
 * request. After that it answers EventManager events for saves, currency changes, leaderboards,
 * cloud scripts, inventory, purchases and receipt validation, and reports results back through
 * EventManager. Most requests are bracketed by m_watchDog.StartTimer and StopTimer and counted on
 * progressTracker with SetupNewQueries, StartQuery and FinishQuery. Saves run as a sequential
 * chain in SendData, driven by shared flags and dictionaries, while purchase details and the
 * server-time reference live in fields shared between a request and its callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using PlayFab;
using PlayFab.ClientModels;

public class PlayFabClientPlugin : MonoBehaviour
{
	/// <summary>
	/// Raised from LoggedIn with the player's PlayFab ID. Awake subscribes an ad manager handler to
	/// it, so that handler receives the ID as soon as login completes.
	/// </summary>
	public static event void_str_delegate playerID_event;

	/// <summary>
	/// Counts outstanding server calls for the loading display. Each flow reserves a number of
	/// queries with SetupNewQueries and then starts and finishes them in units, so the counts
	/// passed to StartQuery and FinishQuery on every path, error paths included, are chosen to add
	/// up to what was reserved.
	/// </summary>
	private MultiProgressTracker progressTracker = new MultiProgressTracker();

	/// <summary>
	/// Set in Awake and cleared in OnDestroy. The static accessors below return defaults while it
	/// is null, but Initialize dereferences it directly.
	/// </summary>
	private static PlayFabClientPlugin s_instance = null;

	/// <summary>
	/// Server time from the latest GetTime reply. It is paired with m_localLastServerTime, the
	/// local real-time reading taken when that reply arrived, and GetServerUtcTime extrapolates
	/// from the pair.
	/// </summary>
	private DateTime m_lastServerTime;
	private float m_localLastServerTime;

	/// <summary>
	/// Set by the first GetTime reply. Until then GetServerUtcTime has no reference time, and that
	/// same first reply starts the one-time data load in HandleFirstGetTime.
	/// </summary>
	private bool m_firstTimeGot = false;

	/// <summary>
	/// Assigned to PlayFabSettings.TitleId in PreInit, before any request is made.
	/// </summary>
	private const string c_titleID = "FF0B";

	/// <summary>
	/// Empty until LoggedIn stores the ID, and also empty when no instance exists.
	/// </summary>
	public static string PFID { get { if(s_instance == null) { return string.Empty; } return s_instance.m_pfid;} }
	private string m_pfid = string.Empty;
	
	private bool m_loggedIn = false;
	/// <summary>
	/// Becomes true only in LoggedIn and is reset by every login error path.
	/// HandleFacebookAuthenticationResult refuses to link or unlink while it is false.
	/// </summary>
	public static bool IsLoggedIn { get { if(s_instance == null) { return false; } return s_instance.m_loggedIn; } }

	/// <summary>
	/// Adds the local real time elapsed since the last GetTime reply to that reply's server time.
	/// For example, a reply of 12:00:00 received when realtimeSinceStartup was 100, read now at
	/// 130, gives 12:00:30. With no instance or no reply yet, a zero-tick DateTime is returned,
	/// which callers can test for.
	/// </summary>
	public static DateTime GetServerUtcTime()
	{
		if(s_instance == null || !s_instance.m_firstTimeGot)
		{
			return new DateTime(0);
		}
		return s_instance.m_lastServerTime.AddSeconds(Utils.realtimeSinceStartup - s_instance.m_localLastServerTime);
	}

	private bool m_initialized = false;

	/// <summary>
	/// Details of the receipt being validated. The validation handlers set them, and both their
	/// success callbacks and the RealPurchasedItem branch of HandleCloudScriptResponse read them
	/// back. Only one purchase is held at a time, so a second validation overwrites the first.
	/// </summary>
	private string m_purchaseID = null;
	private string m_purchasePrice = null;
	private string m_purchaseCurrencyCode = null;
	private string m_purchaseSignature = null;
	private string m_purchaseData = null;

	/// <summary>
	/// Stops HandlePurchaseItem from queuing another store purchase until HandleCloudScriptResponse
	/// receives a PurchaseItem or RealPurchasedItem reply and clears it.
	/// </summary>
	private bool m_bPurchaseInProgress = false;

	public static bool Exists()
	{
		return s_instance != null;
	}

	/// <summary>
	/// Set when a Facebook login finds no PlayFab account and the device login takes over. LoggedIn
	/// then links Facebook once login succeeds and clears the flag; LogInError also clears it.
	/// </summary>
	private bool m_autoFacebookLink = false;

	private void Awake()
	{
		// The instance registers itself and PreInit sets the title ID before any handler is
		// subscribed, so no request can go out without a title. DontDestroyOnLoad keeps this
		// object and its subscriptions across scene loads.
		s_instance = this;

		DontDestroyOnLoad(this.gameObject);

		progressTracker.Start();
		
		PreInit();

		EventManager.Save.SaveGameRequest += HandleSaveRequest;
		EventManager.Save.SaveCurrencyRequest += HandleCurrenciesSaveRequest;

		EventManager.Cloud.LeaderboardRequest += HandleLeaderboardRequest;

		EventManager.Cloud.LeaderboardRequestCurrent += HandleLeaderboardRequestCurrent;

		EventManager.Cloud.CloudScriptRequest += HandleCloudScriptRequest;
		EventManager.Cloud.CloudScriptResponse += HandleCloudScriptResponse;

		EventManager.Cloud.CloudCurrencyTransactionRequest += HandleCloudCurrencyTransactionRequest;

		EventManager.Game.LoadingControlStarted += HandleInitializeRequest;

		EventManager.Cloud.GetTimeRequest += HandleGetTimeRequest;

		EventManager.Cloud.GameServerError += HandleServerError;

		EventManager.Cloud.InventoryRequest += HandleInventoryRequest;

		EventManager.Cloud.ConsumeInventoryItem += HandleConsumeInventoryItem;

		EventManager.Cloud.PurchaseItem += HandlePurchaseItem;

		EventManager.Cloud.CurrenciesRequest += HandleCurrenciesRequest;

		EventManager.Cloud.CurrenciesAndInventoryRequest += HandleCurrenciesAndInventoryRequest;

		playerID_event += SuperSonicAdManagerBehaviour.idDel;

		EventManager.InAppPurchase.ValidateGooglePurchase += HandleValidateGooglePurchase;

		EventManager.InAppPurchase.ValidateAmazonPurchase += HandleValidateAmazonPurchase;

		// The transaction manager hooks its own events here and unhooks them in OnDestroy. Its
		// Update is pumped from this component's Update.
		m_currencyTransactionManager.RegisterEvents();
	}

	/// <summary>
	/// Runs on LoadingControlStarted. This is one of two ways into _Initialize; the static
	/// Initialize is the other.
	/// </summary>
	private void HandleInitializeRequest()
	{
		_Initialize();
	}

	/// <summary>
	/// Calls through s_instance without a null check, so it needs Awake to have run first.
	/// </summary>
	public static void Initialize()
	{
		s_instance._Initialize();
	}

	void OnDestroy()
	{
		// Clearing the singleton makes PFID, IsLoggedIn, Exists and GetServerUtcTime fall back to
		// their defaults. The EventManager handlers added in Awake and DoLoginFlow are removed
		// below.
		s_instance = null;

		EventManager.Save.SaveGameRequest -= HandleSaveRequest;
		EventManager.Save.SaveCurrencyRequest -= HandleCurrenciesSaveRequest;
		
		EventManager.Cloud.LeaderboardRequest -= HandleLeaderboardRequest;

		EventManager.Cloud.LeaderboardRequestCurrent -= HandleLeaderboardRequestCurrent;
		
		EventManager.Facebook.FacebookAuthenticationResult -= HandleFacebookAuthenticationResult;

		EventManager.Cloud.CloudScriptRequest -= HandleCloudScriptRequest;
		EventManager.Cloud.CloudScriptResponse -= HandleCloudScriptResponse;

		EventManager.Cloud.CloudCurrencyTransactionRequest -= HandleCloudCurrencyTransactionRequest;

		EventManager.Game.LoadingControlStarted -= HandleInitializeRequest;

		EventManager.Cloud.GetTimeRequest -= HandleGetTimeRequest;

		EventManager.Cloud.GameServerError -= HandleServerError;

		EventManager.Cloud.InventoryRequest -= HandleInventoryRequest;

		EventManager.Cloud.ConsumeInventoryItem -= HandleConsumeInventoryItem;

		EventManager.Cloud.PurchaseItem -= HandlePurchaseItem;

		EventManager.Cloud.CurrenciesRequest -= HandleCurrenciesRequest;

		EventManager.Cloud.CurrenciesAndInventoryRequest -= HandleCurrenciesAndInventoryRequest;

		EventManager.InAppPurchase.ValidateGooglePurchase -= HandleValidateGooglePurchase;

		EventManager.InAppPurchase.ValidateAmazonPurchase -= HandleValidateAmazonPurchase;

		m_currencyTransactionManager.UnregisterEvents();
	}

	/// <summary>
	/// Counts down in seconds of scaled game time. Update resets it to 5 whenever it expires and
	/// calls m_watchDog.Watch, so Watch runs about every five seconds. With Time.timeScale at zero
	/// the countdown does not advance.
	/// </summary>
	private float m_watchDogTimer = 5f;
	
	private void Update()
	{
		m_watchDogTimer -= Time.deltaTime;
		
		if(m_watchDogTimer <= 0f)
		{
			m_watchDogTimer = 5f;
			
			m_watchDog.Watch();
		}
		
		// Called every frame so queued currency transactions keep moving.
		m_currencyTransactionManager.Update();
	}

	/// <summary>
	/// Sends the Google Play receipt JSON and signature to PlayFab with the numeric price and
	/// currency code. The display price strPrice is only stored. The purchase fields are filled
	/// after the request is issued and are read again by OnGPPurchaseValidResponse.
	/// </summary>
	private void HandleValidateGooglePurchase(string productid, string purchasedata, string signature, uint price, string strPrice, string cc)
	{
		PlayFab.ClientModels.ValidateGooglePlayPurchaseRequest request = new PlayFab.ClientModels.ValidateGooglePlayPurchaseRequest();

		request.CurrencyCode = cc;
		request.PurchasePrice = price;
		request.ReceiptJson = purchasedata;
		request.Signature = signature;

		DebugTool.Log("GPIAB playfab validation " + productid + " " + price + " " + strPrice + " " + cc);

		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.ValidateGooglePlayPurchase(request, OnGPPurchaseValidResponse, OnGPPurchaseError);

		m_purchaseID = productid;
		m_purchaseCurrencyCode = cc;
		m_purchasePrice = strPrice;
		m_purchaseData = purchasedata;
		m_purchaseSignature = signature;
	}

	void OnGPPurchaseValidResponse(PlayFab.ClientModels.ValidateGooglePlayPurchaseResult obj)
	{
		// Once PlayFab accepts the receipt, the store purchase is reported as successful. The item
		// is then granted through the currency transaction queue as a RealPurchasedItem call
		// carrying the current bonuses, and HandleCloudScriptResponse later completes it and
		// raises OnPurchaseFulfilled.
		m_watchDog.StopTimer();
		DebugTool.Log("GPIAB playfab validation success " + m_purchaseID);
		EventManager.InAppPurchase.OnPurchaseSuccessful(m_purchaseID, m_purchaseData, m_purchaseSignature);
		AdPop.Show("Transaction in progress");
		EventManager.Cloud.OnCloudCurrencyTransactionRequest("RealPurchasedItem", new Rewards.PurchaseItemRequest
		{
			item = DataStorage.GetStoreItem(m_purchaseID),
			bonuses = GameSave.Bonuses.ToArray()
		});
	}
	
	void OnGPPurchaseError(PlayFab.PlayFabError obj)
	{
		// Only stops the watchdog and logs; no failure event is raised from this callback.
		m_watchDog.StopTimer();
		DebugTool.Log("GPIAB playfab validation error" + obj.Error + " " + obj.ErrorDetails + " " + obj.ErrorMessage);
	}

	/// <summary>
	/// Validates an Amazon receipt ID for the given Amazon user. Amazon receipts carry no
	/// signature, so the stored signature is set to empty, and m_purchasePrice is left as it was.
	/// </summary>
	private void HandleValidateAmazonPurchase(string productId, string receiptData, int price, string currencyCode, string amazonUserId)
	{
		PlayFab.ClientModels.ValidateAmazonReceiptRequest request = new PlayFab.ClientModels.ValidateAmazonReceiptRequest();

		request.ReceiptId = receiptData;
		request.CurrencyCode = currencyCode;
		request.PurchasePrice = price;
		request.UserId = amazonUserId;

		DebugTool.Log("AmazonStore playfab validation " + productId + " " + receiptData + " " + price + " " + currencyCode + " " + amazonUserId);

		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.ValidateAmazonIAPReceipt(request, OnAmazonPurchaseValidResponse, OnAmazonPurchaseError);

		m_purchaseID = productId;
		m_purchaseCurrencyCode = currencyCode;
		m_purchaseData = receiptData;
		m_purchaseSignature = string.Empty;
	}

	void OnAmazonPurchaseValidResponse(PlayFab.ClientModels.ValidateAmazonReceiptResult result)
	{
		// Follows the same grant path as the Google success callback, using the stored Amazon
		// product and receipt data.
		m_watchDog.StopTimer();
		DebugTool.Log("AmazonStore playfab validation success: " + m_purchaseID);
		EventManager.InAppPurchase.OnPurchaseSuccessful(m_purchaseID, m_purchaseData, m_purchaseSignature);
		AdPop.Show("Transaction in progress");
		EventManager.Cloud.OnCloudCurrencyTransactionRequest("RealPurchasedItem", new Rewards.PurchaseItemRequest
		{
			item = DataStorage.GetStoreItem(m_purchaseID),
			bonuses = GameSave.Bonuses.ToArray()
		});
    }

    void OnAmazonPurchaseError(PlayFab.PlayFabError error)
    {
        // Raises OnValidationFailed for the stored product ID. ErrorDetails is serialized to JSON
        // because it is a collection rather than a single string.
        m_watchDog.StopTimer();
        EventManager.InAppPurchase.OnValidationFailed(m_purchaseID);
        DebugTool.Log("AmazonStore playfab validation error. Error: " 
        	+ error.Error
        	+ " Details: "
        	+ PlayFab.Json.JsonWrapper.SerializeObject(error.ErrorDetails) 
        	+ " Message: "
        	+ error.ErrorMessage);
    }

    private void PreInit()
	{
		// Must run before the first PlayFab call, which is why Awake calls it before subscribing
		// to any event.
		PlayFab.PlayFabSettings.TitleId = c_titleID;
	}

	private void _Initialize()
	{
		// The flag means the login flow runs once per instance, even though both
		// LoadingControlStarted and the static Initialize lead here.
		if(m_initialized)
		{
			return;
		}

		m_initialized = true;

		DoLoginFlow();
	}

	private void DoLoginFlow()
	{
		// Five progress queries are reserved for the login stages and the first server time fetch,
		// and step one is Facebook SDK initialization. When the SDK is already initialized the
		// handler runs directly. Otherwise FacebookController.Initialize is expected to raise
		// FacebookInitialized, which is subscribed just above.
		EventManager.Facebook.FacebookAuthenticationResult += HandleFacebookAuthenticationResult;

		EventManager.Facebook.FacebookInitialized += HandleFacebookInitialized;

		progressTracker.SetupNewQueries(5);
		
		progressTracker.StartQuery(1);
		if(Facebook.Unity.FB.IsInitialized)
		{
			HandleFacebookInitialized();
		}
		else
		{
			FacebookController.Initialize();
		}
	}

	private void HandleFacebookInitialized()
	{
		// An existing Facebook session chooses the Facebook login, with account creation allowed;
		// otherwise the device-based login runs.
		progressTracker.FinishQuery(1);

		if(Facebook.Unity.FB.IsLoggedIn)
		{
			FacebookLogin(true);
		}
		else
		{
			DeviceLogin();
		}
	}

	private void FacebookLogin(bool forceCreate)
	{
		// The access token comes from the Facebook SDK's current token. This method is reached
		// from HandleFacebookInitialized only when FB.IsLoggedIn is true.
		progressTracker.StartQuery(1);

		progressTracker.CurrentJob = "Loading Server Data";

		//Login with facebook
		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.LoginWithFacebook(new PlayFab.ClientModels.LoginWithFacebookRequest()
		                                           {
			AccessToken = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString,
			CreateAccount = forceCreate
		}, LoggedIn, FacebookLoginError);
	}

	void FacebookLoginError(PlayFab.PlayFabError error)
	{
		// Only AccountNotFound falls back to device login. Other errors leave the player logged
		// out, and no further request is made from here. The fallback resets the tracker to one
		// query and sets m_autoFacebookLink, so LoggedIn links Facebook to the device account
		// afterwards.
		progressTracker.FinishQuery(1);
		m_watchDog.StopTimer();
		m_loggedIn = false;
		if(error.Error == PlayFab.PlayFabErrorCode.AccountNotFound)
		{
			//Fall back to the device login and link facebook afterwards
			m_autoFacebookLink = true;
			progressTracker.SetupNewQueries(1);
			DeviceLogin();
		}
	}

	/// <summary>
	/// Tries a custom-ID login keyed by the device identifier, without creating an account. Success
	/// goes to LoggedInAndroid, which moves the account onto an Android device ID. AccountNotFound
	/// goes to LoginErrorAndroid, which creates or finds an account under that device ID.
	/// </summary>
	private void DeviceLogin()
	{
		Debug.Log("Device Login");
		progressTracker.StartQuery(1);
		
		progressTracker.CurrentJob = "Loading Server Data";
	
		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.LoginWithCustomID(new PlayFab.ClientModels.LoginWithCustomIDRequest()
		                                           {
			CustomId = SystemInfo.deviceUniqueIdentifier,
			CreateAccount = false
		}, LoggedInAndroid, LoginErrorAndroid);
	}

	void LoginErrorAndroid(PlayFab.PlayFabError error)
	{
		m_watchDog.StopTimer();
		m_loggedIn = false;
		// Only AccountNotFound is handled: it logs in by Android device ID with CreateAccount true
		// and continues to LoggedIn or LogInError. Any other error ends the flow here with the
		// player logged out.
		switch(error.Error)
		{
		case PlayFab.PlayFabErrorCode.AccountNotFound:
			{
				m_watchDog.StartTimer();
				PlayFab.PlayFabClientAPI.LoginWithAndroidDeviceID(new PlayFab.ClientModels.LoginWithAndroidDeviceIDRequest()
				                                           {
					AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
					OS = SystemInfo.operatingSystem,
					AndroidDevice = SystemInfo.deviceModel,
					CreateAccount = true
				}, LoggedIn, LogInError);
			}
			break;
		}
	}

	void LoggedInAndroid(PlayFab.ClientModels.LoginResult result)
	{
		// The custom-ID account is linked to the Android device ID with ForceLink false, so a
		// device ID already used by another account is not taken over. After a successful link the
		// custom ID is unlinked, and later launches reach this account through LoginErrorAndroid's
		// device-ID login. Each outcome calls LoggedIn with this custom-ID login result.
		m_watchDog.StopTimer();
		//Login worked, link the device id and unlink the custom id
		progressTracker.SetupNewQueries(2);

		progressTracker.Start();

		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.LinkAndroidDeviceID(new PlayFab.ClientModels.LinkAndroidDeviceIDRequest()
		{
			AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
			OS = SystemInfo.operatingSystem,
			AndroidDevice = SystemInfo.deviceModel,
			ForceLink = false
		},
		(LinkAndroidDeviceIDResult link_result) =>
		{
			progressTracker.FinishQuery(1);
					
			m_watchDog.StopTimer();
			m_watchDog.StartTimer();
			PlayFab.PlayFabClientAPI.UnlinkCustomID(new PlayFab.ClientModels.UnlinkCustomIDRequest()
			{
				CustomId = SystemInfo.deviceUniqueIdentifier
			}, (UnlinkCustomIDResult unlink_result) =>
			{
				progressTracker.FinishQuery(1);
				LoggedIn(result);
			},
			(PlayFab.PlayFabError unlink_error) =>{
        			progressTracker.FinishQuery(1);
								LoggedIn(result);
						}
			);

			LoggedIn(result);
		}, 
		(PlayFab.PlayFabError link_error) =>{
                // A failed link finishes both reserved queries at once and keeps the custom ID on
                // the account.
                progressTracker.FinishQuery(2);
								LoggedIn(result);
						}
		);


	}

	void LoggedIn(PlayFab.ClientModels.LoginResult result)
	{
		// Stores the session, then announces it through EventManager and playerID_event. The
		// GetTime request below matters because its first reply starts the title, catalog and user
		// data load in HandleFirstGetTime.
		m_watchDog.StopTimer();
		m_loggedIn = true;
		m_pfid = result.PlayFabId;

		EventManager.Game.OnGameClientInitiated();
		EventManager.Cloud.OnGameServerLoggedIn(m_pfid);
		if (playerID_event != null)
			playerID_event.Invoke(m_pfid);
		
		progressTracker.FinishQuery(1);

		//Get server time, this should happen before any other action
		EventManager.Cloud.OnGetTimeRequest();

		UnityEngine.Debug.Log("PF LoggedIn: " + m_pfid);

		// After a Facebook login fell back to the device account, the link is started through the
		// same handler used for Facebook authentication results, with success and triggerlink both
		// true.
		if(m_autoFacebookLink && Facebook.Unity.FB.IsLoggedIn)
		{
			m_autoFacebookLink = false;

			HandleFacebookAuthenticationResult(true, true);
		}
	}

	/// <summary>
	/// StartTimer runs before each request and StopTimer in its callbacks, while Update calls Watch
	/// every five seconds.
	/// </summary>
	private PlayFabWatchdog m_watchDog = new PlayFabWatchdog();

	/// <summary>
	/// Ends the login flow as failed. It clears the login state and any pending Facebook link,
	/// finishes the reserved progress, and reports through OnGameServerError, which
	/// HandleServerError turns into a restart alert unless the code starts with 500.
	/// </summary>
	void LogInError(PlayFab.PlayFabError error)
	{
		m_watchDog.StopTimer();
		m_loggedIn = false;
		m_autoFacebookLink = false;
		progressTracker.FinishQuery(5);
		
		EventManager.Cloud.OnGameServerError(error.HttpCode.ToString() + error.HttpStatus, error.ErrorMessage, error.ToString());
	}

	private void HandleFacebookAuthenticationResult(bool success, bool triggerlink)
	{
		if(!IsLoggedIn || !triggerlink) //If we failed to login on the server already then retrying here wont do anything!
		{
			return;
		}

		// Two queries are reserved: one for the link or unlink request, and one for the save that
		// follows a link. A successful authentication links the current Facebook token without
		// force; a failed one unlinks Facebook from the account.
		progressTracker.SetupNewQueries(2);

		if(success)
		{
			m_watchDog.StartTimer();
			PlayFab.PlayFabClientAPI.LinkFacebookAccount(new PlayFab.ClientModels.LinkFacebookAccountRequest()
			              {
				AccessToken = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString,
				ForceLink = false
			}, HandlePlayfabLinkSuccess, HandleFacebookLinkError);
		}
		else
		{
			m_watchDog.StartTimer();
			PlayFab.PlayFabClientAPI.UnlinkFacebookAccount(new PlayFab.ClientModels.UnlinkFacebookAccountRequest(), HandlePlayfabUnlinkSuccess, 
				(PlayFabError e) => {
					progressTracker.FinishQuery(2);
					EventManager.Cloud.OnPlayfabFacebookLinkedResult(false);
					HandleError(e);
				});
			
		}
	}

	/// <summary>
	/// After linking, ForceSave(true) runs between a start and a finish of the second reserved
	/// query.
	/// </summary>
	private void HandlePlayfabLinkSuccess(LinkFacebookAccountResult result)
	{
		m_watchDog.StopTimer();
		EventManager.Cloud.OnPlayfabFacebookLinkedResult(true);
		progressTracker.FinishQuery(1);

		progressTracker.StartQuery(1);
		SaveController.ForceSave(true);
		progressTracker.FinishQuery(1);
	}

	private void HandlePlayfabUnlinkSuccess(UnlinkFacebookAccountResult result)
	{
		// Saving is locked, both reserved queries are finished and the player is told to restart;
		// the alert's callback quits the application.
		SaveController.LockSave();
		m_watchDog.StopTimer();
		EventManager.Cloud.OnPlayfabFacebookLinkedResult(false);
		progressTracker.FinishQuery(2);
		AlertPop.ShowAlert("facebookReset", "Please Restart...", "The game needs to be relaunched to fetch the right save. Please restart!", (string s, int b) => {Application.Quit();});
	}

	private void HandleFacebookLinkError(PlayFab.PlayFabError error)
	{
		// LinkedAccountAlreadyClaimed means the Facebook account is already attached to another
		// PlayFab account, so the player chooses in FacebookLoginMenu. AccountAlreadyLinked is
		// treated as a completed link, but ForceSave gets false instead of true. All other errors
		// finish both queries and go to HandleError.
		switch(error.Error)
		{
		case PlayFab.PlayFabErrorCode.LinkedAccountAlreadyClaimed:
			{
				m_watchDog.StopTimer();
				FacebookLoginMenu.PromptForFacebookOverride(HandleFacebookAlert);
				break;
			}
		case PlayFab.PlayFabErrorCode.AccountAlreadyLinked:
			{
				m_watchDog.StopTimer();
				EventManager.Cloud.OnPlayfabFacebookLinkedResult(true);
				progressTracker.FinishQuery(1);

				progressTracker.StartQuery(1);
				SaveController.ForceSave(false);
				progressTracker.FinishQuery(1);
				break;
			}
		default:
			{
				progressTracker.FinishQuery(2);

				HandleError(error);
				break;
			}
		}
	}

	/// <summary>
	/// Choosing true resets the game after the alert. Choosing false repeats the link with
	/// ForceLink true, which moves the Facebook link onto the current account; success then
	/// continues through HandlePlayfabLinkSuccess.
	/// </summary>
	private void HandleFacebookAlert(bool doOverride)
	{
		if(doOverride)
		{
			AlertPop.ShowAlert("facebookReset", "Rebooting...", "The game needs to reload to update your save.", (string s, int b) => {GameControlAccess.ResetGame();});
		}
		else
		{
			m_watchDog.StartTimer();
			PlayFab.PlayFabClientAPI.LinkFacebookAccount(new PlayFab.ClientModels.LinkFacebookAccountRequest()
			              {
				AccessToken = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString,
				ForceLink = true
			}, HandlePlayfabLinkSuccess, 
				(PlayFabError e) => {
					progressTracker.FinishQuery(2);
					EventManager.Cloud.OnPlayfabFacebookLinkedResult(false);
				HandleError(e);
			});
		}
	}
	
	/// <summary>
	/// Starts the one-time chain: GetTitleData, then GetCatalogItems, then GetPlayerCombinedInfo
	/// together with the five store listings. Each handler issues the next request. A failure here
	/// finishes four queries at once to cover the steps that will not run.
	/// </summary>
	private void HandleFirstGetTime()
	{
		//This should only be called once during the player's entire session
		//This is the point at which: TitleData, CatalogItems, StoreItems? and UserData are fetched then pushed to the game
		//, followed by player objects and whatnot, which include: UserInventory, VirtualCurrency, and SpemData (old custom data save system)
		progressTracker.StartQuery(1);
		
		progressTracker.CurrentJob = "Loading Game Data";

		//TITLING DATA
		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.GetTitleData(new PlayFab.ClientModels.GetTitleDataRequest{}, HandleTitleData, (PlayFab.PlayFabError e) => {
			progressTracker.FinishQuery(4);
			HandleError(e);
								});

	}

	void HandleTitleData(PlayFab.ClientModels.GetTitleDataResult result)
	{
		m_watchDog.StopTimer();
		// Copies the title data into a plain dictionary. DataStorage loads it before
		// OnCustomTitleData fires, so listeners run after DataStorage already holds the values.
		List<string> keys = new List<string>(result.Data.Keys);

		Dictionary<string, string> entries = new Dictionary<string, string>();

		for(int q = 0; q < keys.Count; q++)
		{
			entries.Add(keys[q], result.Data[keys[q]]);
		}

		DataStorage.LoadFromTitleData(entries);

		EventManager.Cloud.OnCustomTitleData(entries);

		progressTracker.FinishQuery(1);

		//CATALOG ITEMS DATA
		progressTracker.StartQuery(1);
		progressTracker.CurrentJob = "Loading Items Data";
		m_watchDog.StartTimer();
		// The catalog version StoreItems is requested. A failure finishes three queries to cover
		// this step and the ones after it.
		PlayFab.PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest { CatalogVersion = "StoreItems" }, HandleCatalogItemsStoreItems, (PlayFab.PlayFabError e) => { progressTracker.FinishQuery(3); HandleError(e); });
	}
	
	void HandleCatalogItemsStoreItems(PlayFab.ClientModels.GetCatalogItemsResult result)
	{
		m_watchDog.StopTimer();
		//We populate the store item catalog here... This might be a bad spot, since we still need to populate from the store lists
		for(int q = 0; q < result.Catalog.Count; q++)
		{
			if(result.Catalog[q].ItemClass == "storeitem")
			{
				DataStorage.StoreItems.Add(new StoreItemDefinition(result.Catalog[q]));
			}
			else if(result.Catalog[q].ItemClass == "ad")
			{
				VeltaliaAdSystem.AdCampaignDefinitions.Add(new AdCampaignDefinition(result.Catalog[q]));
			}
			else if(result.Catalog[q].ItemClass == "lnd")
			{

			}
		}

		progressTracker.FinishQuery(1);
		
		//USER DATA
		progressTracker.StartQuery(1);
		progressTracker.CurrentJob = "Loading User Data";

		// One call fetches inventory, user data and virtual currency, skipping account info and
		// read-only data. HandleUserData consumes all three. FetchStoreListings is started right
		// after without waiting, so both requests are in flight together.
		var request = new GetPlayerCombinedInfoRequest
		{
			InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
		};

		request.InfoRequestParameters.GetUserAccountInfo = false;
		request.InfoRequestParameters.GetUserInventory = true;
		request.InfoRequestParameters.GetUserData = true;
		request.InfoRequestParameters.GetUserReadOnlyData = false;
		request.InfoRequestParameters.GetUserVirtualCurrency = true;

		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.GetPlayerCombinedInfo(request, HandleUserData, (PlayFab.PlayFabError e) => {progressTracker.FinishQuery(1); HandleError(e);} );

		//STOREFRONT ITEMS
		FetchStoreListings();
	}

	private void FetchStoreListings()
	{
		// All five stores are fetched in parallel under one StartQuery(5), and each success or
		// failure finishes one unit. The same request object is reused, with only StoreId changed
		// between calls.
		progressTracker.StartQuery(5);

		GetStoreItemsRequest req = new GetStoreItemsRequest();
		
		req.StoreId = "Bank";
		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.GetStoreItems(req, HandleStoreItemsResult, (PlayFab.PlayFabError e) => {progressTracker.FinishQuery(1); HandleError(e);} );

		req.StoreId = "Decorations";
		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.GetStoreItems(req, HandleStoreItemsResult, (PlayFab.PlayFabError e) => {progressTracker.FinishQuery(1); HandleError(e);} );
		
		req.StoreId = "Research";
		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.GetStoreItems(req, HandleStoreItemsResult, (PlayFab.PlayFabError e) => {progressTracker.FinishQuery(1); HandleError(e);} );

		req.StoreId = "Supplies";
		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.GetStoreItems(req, HandleStoreItemsResult, (PlayFab.PlayFabError e) => {progressTracker.FinishQuery(1); HandleError(e);} );

		req.StoreId = "Upgrades";
		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.GetStoreItems(req, HandleStoreItemsResult, (PlayFab.PlayFabError e) => {progressTracker.FinishQuery(1); HandleError(e);} );
	}

	private void HandleStoreItemsResult(PlayFab.ClientModels.GetStoreItemsResult obj)
	{
		m_watchDog.StopTimer();
		progressTracker.FinishQuery(1);

		// The store's marketing metadata is round-tripped through JSON so it can be read as
		// StoreItemCustomData. Its tab names the group that DataStorage.UpdateStoreItems fills
		// with this store's listings.
		string json = PlayFab.Json.JsonWrapper.SerializeObject(obj.MarketingData.Metadata);

		DebugTool.LogWarning("Fetched store list " + obj.StoreId + " " + json);

		StoreItemDefinition.StoreItemCustomData customData = PlayFab.Json.JsonWrapper.DeserializeObject<StoreItemDefinition.StoreItemCustomData>(json);

		string tab = customData.tab;

		DataStorage.UpdateStoreItems(tab, obj.Store);
	}
		
	void HandleUserData(PlayFab.ClientModels.GetPlayerCombinedInfoResult result)
	{
		m_watchDog.StopTimer();
		progressTracker.CurrentJob = "Loaded";

		Dictionary<string, SaveValue> savedata = new Dictionary<string, SaveValue>();
		
		List<string> keys = new List<string>(result.InfoResultPayload.UserData.Keys);
		
		for(int q = 0; q < keys.Count; q++)
		{
			// Every user data entry becomes a SaveValue, marked public when its permission is
			// Public. The third argument is false, so none are marked as rank.
			SaveValue value = new SaveValue(result.InfoResultPayload.UserData[keys[q]].Value, result.InfoResultPayload.UserData[keys[q]].Permission.Value == UserDataPermission.Public, false);

			savedata.Add(keys[q], value);
		}

		// Inventory is published first, then currencies, and the save upgrade request goes last
		// with the chosen version.
		ProcessInventoryList(result.InfoResultPayload.UserInventory);

		progressTracker.FinishQuery(1);
		
		// Version choice: with no user data, the current DataStorage.SaveVersion is used, treating
		// the account as up to date. A saveVersion key gives its stored value. Data without that
		// key gives 0; for example, an account holding other keys but no saveVersion is upgraded
		// from version 0.
		int savever = 0;
		
		if(savedata.Count == 0)
		{
			savever = DataStorage.SaveVersion;
		}
		
		if(savedata.ContainsKey("saveVersion"))
		{
			savever = savedata["saveVersion"].GetInt();
		}

		EventManager.Cloud.OnCurrenciesResponse(result.InfoResultPayload.UserVirtualCurrency);

		EventManager.Save.OnUpgradeGameSaveRequest(savever, savedata);
	}

	void HandleError(PlayFab.PlayFabError error)
	{
		// Shared failure path. The error string concatenates the HTTP code and status text, so
		// code 400 with status BadRequest becomes 400BadRequest. HandleServerError decides from
		// this string whether to show an alert.
		m_watchDog.StopTimer();
		EventManager.Cloud.OnGameServerError(error.HttpCode.ToString() + error.HttpStatus, error.ErrorMessage, error.ToString());
	}

	//Both save and currency systems require that the data be sent to Playfab as a dictionary
	void HandleSaveRequest(Dictionary<string, SaveValue> data)
	{
		// A save still in flight is only logged, not refused. The shared dictionaries below are
		// replaced either way.
		if (sending_save)
		{
			Debug.LogError("CURRENTLY SENDING A SAVE WHEN A NEW SAVE WAS REQUESTED.  THIS COULD BREAK!!"); 
		}
		
		save_public = new Dictionary<string, string>();
		save_private = new Dictionary<string, string>();
		save_rank = new List<PlayFab.ClientModels.StatisticUpdate>();
		
		List<string> keys = new List<string>(data.Keys);
		SaveValue sv = null;
		
		// Each entry lands in exactly one group. IsRank becomes a player statistic with version 1
		// and the value's integer, and it takes precedence over IsPublic. Everything else goes to
		// the public or private user data map, and a key already present keeps its first value.
		for(int q = 0; q < keys.Count; q++)
		{
			sv = data[keys[q]];
			
			if(sv.IsRank)
			{
				PlayFab.ClientModels.StatisticUpdate update = new PlayFab.ClientModels.StatisticUpdate();
				
				update.StatisticName = keys[q];
				update.Version = 1;
				update.Value = sv.GetInt();
				
				save_rank.Add(update);
			}
			else if(sv.IsPublic)
			{
				if(!save_public.ContainsKey(keys[q]))
				{
					save_public.Add(keys[q], sv.StringValue);
					
				}
			}
			else
			{
				if(!save_private.ContainsKey(keys[q]))
				{
					save_private.Add(keys[q], sv.StringValue);
				}
			}
		}
		
		// Only non-empty groups are flagged, so SendData sends no empty requests. SendData sends
		// the groups one at a time: private, then public, then rank.
		if(save_rank.Count > 0)
		{
			sending_rank = true;
		}
		
		if(save_private.Count > 0)
		{
			sending_private = true;
		}
		
		if(save_public.Count > 0)
		{
			sending_public = true;
		}

		SendData();
	}

	void HandleCurrenciesSaveRequest(Dictionary<string, CurrencyValue> data)
	{
		save_currency_add = new Dictionary<string, int>();
		save_currency_sub = new Dictionary<string, int>();
		
		List<string> keys = new List<string>(data.Keys);
		CurrencyValue v = null;
		
		// Currency changes arrive as differences. A positive difference goes to the add map, a
		// negative one to the subtract map as a positive amount, and zero is skipped. For example,
		// Difference -25 becomes a SubtractUserVirtualCurrency of 25. Each queued value is marked
		// with Saving.
		for(int q = 0; q < keys.Count; q++)
		{
			v = data[keys[q]];
			
			if(v.Difference > 0)
			{
				if(!save_currency_add.ContainsKey(keys[q]))
				{
					save_currency_add.Add(keys[q], v.Difference);
					v.Saving();
				}
				else
				{
					DebugTool.LogError("this should never happen!");
				}
			}
			else if(v.Difference < 0)
			{
				if(!save_currency_sub.ContainsKey(keys[q]))
				{
					save_currency_sub.Add(keys[q], -v.Difference);
					v.Saving();
				}
				else
				{
					DebugTool.LogError("this should never happen!");
				}
			}
		}
		
		if(save_currency_add.Count > 0)
		{
			sending_currency_add = true;
		}
		
		if(save_currency_sub.Count > 0)
		{
			sending_currency_sub = true;
		}
		
		SendData();
	}
	
	/// <summary>
	/// Pending-stage flags for SendData. sending_currencies and sending_save record that at least
	/// one currency or data stage ran in this round, so the final SendData call knows which
	/// completion events to raise.
	/// </summary>
	bool sending_public = false;
	bool sending_private = false;
	bool sending_rank = false;
	
	bool sending_currency_add = false;
	/// <summary>
	/// Counts of currency requests still awaiting a reply for the add and subtract stages.
	/// </summary>
	int sent_currency_add = 0;
	bool sending_currency_sub = false;
	int sent_currency_sub = 0;
	bool sending_currencies = false;
	
	bool sending_save = false;

	Dictionary<string, string> save_public = null;
	Dictionary<string, string> save_private = null;
	List<PlayFab.ClientModels.StatisticUpdate> save_rank = null;

	Dictionary<string, int> save_currency_add = null;
	Dictionary<string, int> save_currency_sub = null;

	/// <summary>
	/// Each call handles one pending stage in a fixed order: currency subtractions, currency
	/// additions, private data, public data, then statistics. The stage's flag is cleared before
	/// sending, and each success callback calls SendData again, so the stages chain. When nothing
	/// is pending, it raises OnCurrenciesSaved and/or OnGameSaved and then OnGameSaveDone. For
	/// example, a save with private and rank entries sends private data, then statistics, then
	/// raises OnGameSaved and OnGameSaveDone.
	/// </summary>
	void SendData()
	{
		if(sending_currency_sub)
		{
			List<string> keys = new List<string>(save_currency_sub.Keys);
			
			progressTracker.SetupNewQueries(keys.Count);
			
			DebugTool.Log("Pow!");

			progressTracker.CurrentJob = "Saving Currencies";

			sending_currencies = true;
			sending_currency_sub = false;
			// All subtractions go out at once. sent_currency_sub counts them, and
			// HandleCurrencySubstract moves on only when the count reaches zero.
			for(int q = 0; q < keys.Count; q++)
			{
				sent_currency_sub++;

				progressTracker.StartQuery(1);
				m_watchDog.StartTimer();
				PlayFab.PlayFabClientAPI.SubtractUserVirtualCurrency(new PlayFab.ClientModels.SubtractUserVirtualCurrencyRequest()
				                                                     { 
					VirtualCurrency = keys[q],
					Amount = save_currency_sub[keys[q]]
				}, HandleCurrencySubstract, 
					(PlayFab.PlayFabError e) => {
						progressTracker.FinishQuery(1);
						sent_currency_sub--;
						EventManager.Save.OnCurrenciesSaveFailed();
						HandleError(e);
					});
			}
		}
		else if(sending_currency_add)
		{
			List<string> keys = new List<string>(save_currency_add.Keys);
			
			progressTracker.SetupNewQueries(keys.Count);

			DebugTool.Log("Pew!");

			progressTracker.CurrentJob = "Saving Currencies";

			sending_currencies = true;
			sending_currency_add = false;
			// Additions are issued together in the same way, counted by sent_currency_add.
			for(int q = 0; q < keys.Count; q++)
			{
				sent_currency_add++;

				progressTracker.StartQuery(1);
				m_watchDog.StartTimer();
				PlayFab.PlayFabClientAPI.AddUserVirtualCurrency(new PlayFab.ClientModels.AddUserVirtualCurrencyRequest()
				                                                { 
					VirtualCurrency = keys[q],
					Amount = save_currency_add[keys[q]]
				}, HandleCurrencyAdd, 
					(PlayFab.PlayFabError e) => {
						progressTracker.FinishQuery(1);
						sent_currency_add--;
						EventManager.Save.OnCurrenciesSaveFailed();
						HandleError(e);
					});
			}
		}
		else if(sending_private)
		{
			progressTracker.SetupNewQueries(1);
			progressTracker.StartQuery(1);

			progressTracker.CurrentJob = "Saving Private Data";
			
			sending_save = true;
			sending_private = false;
			
			PlayFab.ClientModels.UpdateUserDataRequest request = new PlayFab.ClientModels.UpdateUserDataRequest()
			{
				Data = save_private,
				Permission = UserDataPermission.Private
			};
			
			m_watchDog.StartTimer();
			PlayFab.PlayFabClientAPI.UpdateUserData(request, UpdateUserDataPrivateSuccess, UpdateUserDataFailure);
		}
		else if(sending_public)
		{
			progressTracker.SetupNewQueries(1);
			progressTracker.StartQuery(1);

			progressTracker.CurrentJob = "Saving Public Data";
			
			sending_save = true;
			sending_public = false;
			
			PlayFab.ClientModels.UpdateUserDataRequest request = new PlayFab.ClientModels.UpdateUserDataRequest()
			{
				Data = save_public,
				Permission = UserDataPermission.Public
			};
			
			m_watchDog.StartTimer();
			PlayFab.PlayFabClientAPI.UpdateUserData(request, UpdateUserDataPublicSuccess, UpdateUserDataFailure);
		}
		else if(sending_rank)
		{
			progressTracker.SetupNewQueries(1);
			progressTracker.StartQuery(1);

			progressTracker.CurrentJob = "Saving Ranking";
			
			sending_save = true;
			sending_rank = false;
			
			PlayFab.ClientModels.UpdatePlayerStatisticsRequest request = new PlayFab.ClientModels.UpdatePlayerStatisticsRequest()
			{
				Statistics = save_rank
			};
			
			m_watchDog.StartTimer();
			PlayFab.PlayFabClientAPI.UpdatePlayerStatistics(request, UpdatePlayerStatisticsSuccess, UpdateUserDataFailure);
		}
		else
		{
			bool something_saved = false;
			if(sending_currencies)
			{
				something_saved = true;
				sending_currencies = false;
				EventManager.Save.OnCurrenciesSaved();
			}
			
			if(sending_save)
			{
				something_saved = true;
				sending_save = false;
				EventManager.Save.OnGameSaved();
			}
			
			if(something_saved)
			{
				EventManager.Save.OnGameSaveDone();
			}
		}
	}

	void UpdateUserDataFailure(PlayFab.PlayFabError e)
	{
		// A failed user data or statistics stage raises OnGameSaveFailed and makes no further
		// SendData call, so the remaining stages are not sent.
		progressTracker.FinishQuery(1);
		EventManager.Save.OnGameSaveFailed();
		HandleError(e);
	}

	void UpdatePlayerStatisticsSuccess(PlayFab.ClientModels.UpdatePlayerStatisticsResult r)
	{
		m_watchDog.StopTimer();
		progressTracker.FinishQuery(1);
		sending_rank = false;
		save_rank = null;
		SendData();
	}

	void UpdateUserDataPrivateSuccess(PlayFab.ClientModels.UpdateUserDataResult r)
	{
		m_watchDog.StopTimer();
		progressTracker.FinishQuery(1);
		save_private = null;
		SendData();
	}

	void UpdateUserDataPublicSuccess(PlayFab.ClientModels.UpdateUserDataResult r)
	{
		m_watchDog.StopTimer();
		progressTracker.FinishQuery(1);
		save_public = null;
		SendData();
	}

	void HandleCurrencySubstract(PlayFab.ClientModels.ModifyUserVirtualCurrencyResult result)
	{
		m_watchDog.StopTimer();
		progressTracker.FinishQuery(1);
		// For example, three subtracted currencies set the count to 3, and the third success
		// brings it to 0. That drops the map and moves SendData to the next stage. Error replies
		// decrement the same counter, but only success replies reach SendData.
		sent_currency_sub--;

		if(sent_currency_sub <= 0)
		{
			sent_currency_sub = 0;
			save_currency_sub = null;
			SendData();
		}
	}

	void HandleCurrencyAdd(PlayFab.ClientModels.ModifyUserVirtualCurrencyResult result)
	{
		m_watchDog.StopTimer();
		progressTracker.FinishQuery(1);
		sent_currency_add--;

		if(sent_currency_add <= 0)
		{
			sent_currency_add = 0;
			save_currency_add = null;
			SendData();
		}
	}

	private void HandleLeaderboardRequest(string rank, int position, int count)
	{
		// Reserves one query for the leaderboard page plus one per requested entry for each
		// player's data fetch, so count 10 reserves 11. On failure, the per-entry queries that
		// never started are started and everything is finished together.
		progressTracker.SetupNewQueries(1 + count);
		progressTracker.StartQuery(1);
		
		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.GetLeaderboard(new PlayFab.ClientModels.GetLeaderboardRequest()
		                                        {
			StatisticName = rank,
			StartPosition = position,
			MaxResultsCount = count
		}, HandleGetLeaderboardResult, (PlayFab.PlayFabError e) => {
			progressTracker.StartQuery(count);
			progressTracker.FinishQuery(1 + count);
			HandleError(e);
		}
		);
	}

	void HandleGetLeaderboardResult(PlayFab.ClientModels.GetLeaderboardResult result)
	{
		m_watchDog.StopTimer();
		progressTracker.FinishQuery(1);
		
		List<PlayFab.ClientModels.PlayerLeaderboardEntry> list = result.Leaderboard;
		
		List<LeaderboardEntry> entries = new List<LeaderboardEntry>();

		List<string> keys = new List<string>(){"player", "lbLevel", "lbPowerups", "lbTime", "lbObstacles"};

		// Each entry is added with loading set before its data fetch. Each reply or failure clears
		// that flag and calls CheckAllEntries, so the response fires when the last fetch returns.
		// lbe is declared inside the loop, so each callback works on its own entry.
		for(int q = 0; q < list.Count; q++)
		{
			progressTracker.StartQuery(1);

			LeaderboardEntry lbe = new LeaderboardEntry();
			lbe.uuid = list[q].PlayFabId;
			lbe.loading = true;
			lbe.position = list[q].Position;

			entries.Add(lbe);
			
			m_watchDog.StartTimer();
			PlayFab.PlayFabClientAPI.GetUserData(new PlayFab.ClientModels.GetUserDataRequest()
			{
				Keys = keys,
				PlayFabId = list[q].PlayFabId
			},
			(PlayFab.ClientModels.GetUserDataResult r) => {
				HandleGetLeaderboardUserResult(r, lbe, entries);
			},
			(PlayFab.PlayFabError e) => {
				progressTracker.FinishQuery (1);
				HandleError (e);
				lbe.loading = false;
				CheckAllEntries(entries);});
		}
	}

	void HandleGetLeaderboardUserResult(PlayFab.ClientModels.GetUserDataResult result, LeaderboardEntry lbe, List<LeaderboardEntry> entries)
	{
		m_watchDog.StopTimer();
		progressTracker.FinishQuery(1);
		EntryFromUserData(result, lbe);
		lbe.loading = false;
		CheckAllEntries(entries);
	}

	void CheckAllEntries(List<LeaderboardEntry> entries)
	{
		// Returns while any entry is still loading. Because the list was built before any fetch,
		// entries keep leaderboard order whatever order the replies come in.
		for(int q = 0; q < entries.Count; q++)
		{
			if(entries[q].loading)
			{
				return;
			}
		}

		EventManager.Cloud.OnLeaderboardResponse(entries);
	}
	
	private void HandleLeaderboardRequestCurrent(string rank)
	{
		// Fetches up to three entries around the logged-in player. Two queries are reserved, one
		// for the leaderboard and one for the player's own data; on failure the second is started
		// and both are finished.
		progressTracker.SetupNewQueries(2);
		progressTracker.StartQuery(1);
		
		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.GetLeaderboardAroundPlayer(new PlayFab.ClientModels.GetLeaderboardAroundPlayerRequest()
		                                        {
			MaxResultsCount = 3,
			StatisticName = rank
		}, HandleGetLeaderboardCurrentPlayerResult, (PlayFab.PlayFabError e) => {
			progressTracker.StartQuery(1); 
			progressTracker.FinishQuery(2);
			HandleError(e);
		});
	}

	void HandleGetLeaderboardCurrentPlayerResult(PlayFab.ClientModels.GetLeaderboardAroundPlayerResult result)
	{
		m_watchDog.StopTimer();
		progressTracker.FinishQuery(1);
		List<string> keys = new List<string>(){"player", "lbLevel", "lbPowerups", "lbTime", "lbObstacles"};

		PlayFab.ClientModels.PlayerLeaderboardEntry ple = null;

		LeaderboardEntry lbe = new LeaderboardEntry();

		// Picks the entry whose PlayFabId matches the logged-in player. If there is none, the
		// second query is started and finished at once, and an empty LeaderboardEntry is returned.
		for(int q = 0; q < result.Leaderboard.Count; q++)
		{
			if(result.Leaderboard[q].PlayFabId == m_pfid)
			{
				ple = result.Leaderboard[q];
				break;
			}
		}

		if(ple == null)
		{
			progressTracker.StartQuery(1);
			progressTracker.FinishQuery(1);
			EventManager.Cloud.OnLeaderboardResponseCurrent(lbe);
			return;
		}

		lbe.uuid = m_pfid;
		lbe.position = ple.Position;

		progressTracker.StartQuery(1);
		
		m_watchDog.StartTimer();
		// No PlayFabId is set, so this reads the logged-in player's own data.
		PlayFab.PlayFabClientAPI.GetUserData(new PlayFab.ClientModels.GetUserDataRequest()
		{
			Keys = keys
		},
		(PlayFab.ClientModels.GetUserDataResult r) => {
			HandleGetLeaderboardCurrentDataResult(r, lbe);},
		(PlayFab.PlayFabError e) => {
			progressTracker.FinishQuery(1); 
			HandleError(e);
		}
		);
	}
	
	void HandleGetLeaderboardCurrentDataResult(PlayFab.ClientModels.GetUserDataResult result, LeaderboardEntry lbe)
	{
		m_watchDog.StopTimer();
		progressTracker.FinishQuery(1);
		EntryFromUserData(result, lbe);

		EventManager.Cloud.OnLeaderboardResponseCurrent(lbe);
	}

	private LeaderboardEntry EntryFromUserData(PlayFab.ClientModels.GetUserDataResult result, LeaderboardEntry lbe)
	{
		return lbe;
	}

	private void HandleCloudScriptRequest(string function, object arguments)
	{
		progressTracker.SetupNewQueries(1);
		progressTracker.StartQuery(1);

		progressTracker.CurrentJob = "Executing " + function;

		m_watchDog.StartTimer();
		// Runs the named cloud script with the argument object and asks PlayFab to generate a
		// PlayStream event. The progress label shows the function name.
		PlayFab.PlayFabClientAPI.ExecuteCloudScript(
			new PlayFab.ClientModels.ExecuteCloudScriptRequest()
			{
				FunctionName = function,
				FunctionParameter = arguments,
				GeneratePlayStreamEvent = true
			},
			HandleExecuteCloudScriptResponse,
			(PlayFab.PlayFabError e) => {
				progressTracker.FinishQuery(1);
				HandleError(e);
			}
		);

	}
	
	private void HandleExecuteCloudScriptResponse(PlayFab.ClientModels.ExecuteCloudScriptResult result)
	{
		m_watchDog.StopTimer();
		progressTracker.FinishQuery(1);

		// A script error still arrives through ExecuteCloudScript's success callback, so
		// result.Error is checked. Results go to OnCloudScriptResponse; errors go to
		// OnGameServerError with the message followed by the serialized script logs.
		if(result.Error == null)
		{
			EventManager.Cloud.OnCloudScriptResponse(result.FunctionName, result.FunctionResult);
		}
		else
		{
			//There was an error, return it to the calling script to handle however necessary
			EventManager.Cloud.OnGameServerError(result.Error.Error, result.Error.Message + "\n\n" + PlayFab.Json.JsonWrapper.SerializeObject(result.Logs), result.Error.StackTrace);
		}
	}

	private void HandleCurrenciesRequest()
	{
		progressTracker.SetupNewQueries(1);
		progressTracker.StartQuery(1);
		progressTracker.CurrentJob = "Loading Currencies";
		
		var request = new GetPlayerCombinedInfoRequest
		{
			InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
		};
		
		// Only virtual currency is requested here; inventory, user data, account info and
		// read-only data are all skipped.
		request.InfoRequestParameters.GetUserAccountInfo = false;
		request.InfoRequestParameters.GetUserInventory = false;
		request.InfoRequestParameters.GetUserData = false;
		request.InfoRequestParameters.GetUserReadOnlyData = false;
		request.InfoRequestParameters.GetUserVirtualCurrency = true;
		
		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.GetPlayerCombinedInfo(request, HandleGetPlayerCombinedInfo, (PlayFab.PlayFabError e) => {progressTracker.FinishQuery(1); 
			HandleError(e);
		});
	}

	void HandleGetPlayerCombinedInfo(PlayFab.ClientModels.GetPlayerCombinedInfoResult result)
	{
		m_watchDog.StopTimer();
		progressTracker.FinishQuery(1);
		
		EventManager.Cloud.OnCurrenciesResponse(result.InfoResultPayload.UserVirtualCurrency);
	}
		                                      
	private void HandleGetTimeRequest()
	{
		// On the first request, the queries reserved by the login flow already cover this call, so
		// nothing new is set up. Later requests reserve their own single query.
		if(m_firstTimeGot)
		{
			progressTracker.SetupNewQueries(1);
		}
		
		progressTracker.StartQuery(1);
		progressTracker.CurrentJob = "Getting Time";
		
		var request = new PlayFab.ClientModels.GetTimeRequest();
		
		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.GetTime(request, HandleGetTimeResponse, (PlayFab.PlayFabError e) => {progressTracker.FinishQuery(1);
			HandleError(e);
		});
		                                     
	}
	
	private void HandleGetTimeResponse(PlayFab.ClientModels.GetTimeResult result)
	{
		m_watchDog.StopTimer();
		progressTracker.FinishQuery(1);
		// Stores the server time and the local clock reading together so GetServerUtcTime can
		// extrapolate. The first reply sets m_firstTimeGot before calling HandleFirstGetTime, so
		// later replies only refresh the reference.
		m_lastServerTime = result.Time;
		m_localLastServerTime = Utils.realtimeSinceStartup;
		
		EventManager.Cloud.OnGetTimeResponse(result.Time);
		
		if(!m_firstTimeGot)
		{
			m_firstTimeGot = true;
			
			HandleFirstGetTime();
		}
	}
	
	private void HandleServerError(string error, string message, string object_string)
	{
		Debug.Log("SERVER ERROR: " + error + " message: " + message + " object_string: " + object_string);
		// Error strings starting with 500 are only logged. Every other error shows an alert keyed
		// by the error text, and its button resets the game.
		if(!error.StartsWith("500")) {
			AlertPop.ShowAlert("pferror_" + error, "Error", 
				"There was a problem communicating with the server. Please check your settings, and hit the button to restart.", (string id, int button) => { 
					GameControlAccess.ResetGame(); 
				}, true);
		}
	}

	private void HandleInventoryRequest()
	{
		progressTracker.SetupNewQueries(1);
		progressTracker.StartQuery(1);
		progressTracker.CurrentJob = "Getting Inventory";
		
		var request = new GetUserInventoryRequest();
		
		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.GetUserInventory(request, 
		                                          HandleInventoryResponse, 
		                                          (PlayFab.PlayFabError e) => {progressTracker.FinishQuery(1); 
			HandleError(e);
		}
		);
	}

	private void HandleInventoryResponse(PlayFab.ClientModels.GetUserInventoryResult result)
	{
		m_watchDog.StopTimer();
		ProcessInventoryList(result.Inventory);
		progressTracker.FinishQuery(1);
	}

	private void ProcessInventoryList(List<PlayFab.ClientModels.ItemInstance> items)
	{
		// Wraps each PlayFab item instance in an InventoryItem and publishes the whole list. An
		// empty list publishes an empty inventory.
		List<InventoryItem> actualItems = new List<InventoryItem>();

		for(int q = 0; q < items.Count; q++)
		{
			InventoryItem inventoryItem = new InventoryItem(items[q]);
			actualItems.Add(inventoryItem);
		}

		EventManager.Cloud.OnUpdateInventory(actualItems);
	}

	private void HandleConsumeInventoryItem(ItemUseInstance item)
	{
		progressTracker.SetupNewQueries(1);
		progressTracker.StartQuery(1);
		progressTracker.CurrentJob = "Using Inventory Item";

		// Consumes one use of the given item instance.
		var request = new ConsumeItemRequest()
		{
			ItemInstanceId = item.Item.ItemInstanceId,
			ConsumeCount = 1
		};

		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.ConsumeItem(request,
		                                     (PlayFab.ClientModels.ConsumeItemResult result) => {
				m_watchDog.StopTimer();
			progressTracker.FinishQuery(1);
			// Remaining uses are copied from the reply only when the local value is above -1, so
			// items holding -1 keep that value.
			if(item.Item.RemainingUses > -1)
			{
				item.Item.RemainingUses = result.RemainingUses;
			}

			EventManager.Cloud.OnInventoryItemConsumed(item);
		},
		                                     (PlayFab.PlayFabError error) => {progressTracker.FinishQuery(1);
			HandleError(error);
		}
		);
	}

	private void HandlePurchaseItem(StoreItemDefinition itemDef)
	{
		if(m_bPurchaseInProgress)
		{
			return;
		}

		// Purchases with in-game currency go straight to the transaction queue as PurchaseItem,
		// with the current discounts. The guard flag and the progress popup stay up until
		// HandleCloudScriptResponse handles the reply.
		m_bPurchaseInProgress = true;
		AdPop.Show("Transaction in progress");
		//This type of purchase has no validation
		EventManager.Cloud.OnCloudCurrencyTransactionRequest("PurchaseItem", new Rewards.PurchaseItemRequest
		{
			item = itemDef,
			discounts = GameSave.Discounts.ToArray()
		});
	}

	private void HandleCloudScriptResponse(string function, object arguments)
	{
		// Handles replies for NotificationOpened, PurchaseItem and RealPurchasedItem, and ignores
		// other function names. The arguments are a PlayFab JsonObject, turned back into JSON text
		// and deserialized into a typed response.
		string json = "";

		if(function == "NotificationOpened")
		{
			json = ((PlayFab.Json.JsonObject)arguments).ToString();

			LocalNotificationResponse resp = PlayFab.Json.JsonWrapper.DeserializeObject<LocalNotificationResponse>(json);

			if(!string.IsNullOrEmpty(resp.error))
			{
				EventManager.Cloud.OnGameServerError("Notification Error", resp.error, json);
			}
			else
			{
				ProcessInventoryList(resp.inventory);

				if(resp.currencies.ContainsKey("CN"))
				{
					// The earned amount is the server balance minus the local balance, read before
					// OnCurrenciesResponse updates it. For example, server CN 1500 against local
					// 1200 reports 300, adds 300 to CoinsEarnings and shows an alert for 300
					// coins. A zero or negative difference reports nothing.
					int added = resp.currencies["CN"] - GameSave.GetCurrency("CN");
					if(added > 0)
					{
						AnalyticSystem.ReportEvent("FT2.ECONOMY.COINS_EARNED", new Dictionary<string, object>() { 
							{
								"earned", added 
							},
							{
								"source", "notification^" + resp.id
							}
						});

						GameSave.CoinsEarnings += added;
						Dictionary<string, string> p = new Dictionary<string, string>();
						p.Add("coinsEarnings", GameSave.CoinsEarnings.ToString());
						AnalyticSystem.UpdateUserProperties(p);
						AnalyticSystem.VirtualCurrencyGiven("CN", added);

						AlertPop.ShowAlert("notifGems", "Reward", "Collected <size=64>" + added + "</size> coins!");
					}
				}

				if(resp.currencies.ContainsKey("GM"))
				{
					// GM follows the same difference rule as CN, feeding GemsEarnings and the gems
					// alert.
					int added = resp.currencies["GM"] - GameSave.GetCurrency("GM");
					if(added > 0)
					{
						AnalyticSystem.ReportEvent("FT2.ECONOMY.GEMS_EARNED", new Dictionary<string, object>() { 
							{
								"earned", added 
							},
							{
								"source", "notification^" + resp.id
							}
						});

						GameSave.GemsEarnings += added;
						Dictionary<string, string> p = new Dictionary<string, string>();
						p.Add("gemsEarnings", GameSave.GemsEarnings.ToString());
						AnalyticSystem.UpdateUserProperties(p);
						AnalyticSystem.VirtualCurrencyGiven("GM", added);

						AlertPop.ShowAlert("notifGems", "Reward", "Collected <size=64>" + added + "</size> gems!");
					}
				}

				//just update everything
				EventManager.Cloud.OnCurrenciesResponse(resp.currencies);
			}
		}
		else if(function == "PurchaseItem" || function == "RealPurchasedItem")
		{
			// The guard is cleared and the popup hidden before parsing, so an error reply also
			// unblocks further purchases.
			m_bPurchaseInProgress = false;
			AdPop.Hide();
			json = ((PlayFab.Json.JsonObject)arguments).ToString();

			Rewards.PurchaseItemResponse resp = PlayFab.Json.JsonWrapper.DeserializeObject<Rewards.PurchaseItemResponse>(json);

			if(!string.IsNullOrEmpty(resp.error))
			{
				EventManager.Cloud.OnGameServerError("Purchase Item Error", resp.error, json);
			}
			else
			{
				if(resp.appliedcurrency == "CN")
				{
					SoundController.Play("SFX_UseCoins");
				}
				else if(resp.appliedcurrency == "GM")
				{
					SoundController.Play("SFX_UseGems");
				}

				ProcessInventoryList(resp.inventory);

				// Uses the same balance difference as the notification branch, reported with
				// source iap and with no alert.
				if(resp.currencies.ContainsKey("CN"))
				{
					int added = resp.currencies["CN"] - GameSave.GetCurrency("CN");
					if(added > 0)
					{
						AnalyticSystem.ReportEvent("FT2.ECONOMY.COINS_EARNED", new Dictionary<string, object>() { 
							{
								"earned", added 
							},
							{
								"source", "iap"
							}
						});

						GameSave.CoinsEarnings += added;
						Dictionary<string, string> p = new Dictionary<string, string>();
						p.Add("coinsEarnings", GameSave.CoinsEarnings.ToString());
						AnalyticSystem.UpdateUserProperties(p);
						AnalyticSystem.VirtualCurrencyGiven("CN", added);
					}
				}

				if(resp.currencies.ContainsKey("GM"))
				{
					int added = resp.currencies["GM"] - GameSave.GetCurrency("GM");
					if(added > 0)
					{
						AnalyticSystem.ReportEvent("FT2.ECONOMY.GEMS_EARNED", new Dictionary<string, object>() { 
							{
								"earned", added 
							},
							{
								"source", "iap"
							}
						});
						
						GameSave.GemsEarnings += added;
						Dictionary<string, string> p = new Dictionary<string, string>();
						p.Add("gemsEarnings", GameSave.GemsEarnings.ToString());
						AnalyticSystem.UpdateUserProperties(p);
						AnalyticSystem.VirtualCurrencyGiven("GM", added);
					}
				}

				// Each granted item reports spending at its discounted price, computed by
				// GameSave.CalculateDiscount from the catalog cost, under CN or GM. Items priced
				// in any other currency are not reported.
				foreach(InventoryItem item in resp.items)
				{
					StoreItemDefinition i = DataStorage.GetStoreItem(item.ItemId);
					
					if(i.currency == "CN")
					{
						AnalyticSystem.ReportEvent("FT2.ECONOMY.COINS_SPEND", new Dictionary<string, object>() {
							{
								"source", item.ItemId
							},
							{
								"price", GameSave.CalculateDiscount(item.ItemId, i.cost)
							}
						});

						AnalyticSystem.VirtualCurrencyPurchase(item.ItemId, "CN", GameSave.CalculateDiscount(item.ItemId, i.cost), 1);
					}
					else if(i.currency == "GM")
					{
						AnalyticSystem.ReportEvent("FT2.ECONOMY.GEM_SPEND", new Dictionary<string, object>() {
							{
								"source", item.ItemId
							},
							{
								"price", GameSave.CalculateDiscount(item.ItemId, i.cost)
							}
						});
						
						AnalyticSystem.VirtualCurrencyPurchase(item.ItemId, "GM", GameSave.CalculateDiscount(item.ItemId, i.cost), 1);
					}
				}

				if(function == "RealPurchasedItem")
				{
					// Real-money purchases only. This increments the purchase counters, reports an
					// IAP event named after the store item's icon, adds realAmount to the spend
					// totals, and queues a GivePrize transaction when the item's bonusItem exists
					// in the store data.
					GameSave.NumIAPs++;
					GameSave.NumIAPsLifetime++;

					Dictionary<string, string> p = new Dictionary<string, string>();
					p.Add("purchaseCount", GameSave.NumIAPs.ToString());
					p.Add("purchaseCountLifetime", GameSave.NumIAPsLifetime.ToString());
					AnalyticSystem.UpdateUserProperties(p);

					StoreItemDefinition i = DataStorage.GetStoreItem(m_purchaseID);
					
					if (i != null)
					{
						// The reported quantity is the item's CN reward if present, otherwise its
						// GM reward, otherwise 0.
						int v = 0;
						
						if (i.rewards.ContainsKey("CN"))
						{
							v = i.rewards["CN"];
						}
						else if (i.rewards.ContainsKey("GM"))
						{
							v = i.rewards["GM"];
						}
						
						AnalyticSystem.ReportEvent("FT2.IAP." + i.icon, new Dictionary<string, object>() { 
							{
								"variant", m_purchaseID }, 
							{
								"pricePoint", i.usdAmount 
							},
							{
								"quantity", v
							},
							{
								"numPurchase", GameSave.NumIAPs
							},
							{
								"numPurchaseLifetime", GameSave.NumIAPsLifetime
							}});
						
						GameSave.Spend += i.realAmount;
						GameSave.SpendLifetime += i.realAmount;
						
						p = new Dictionary<string, string>();
						p.Add("spend", GameSave.Spend.ToString());
						p.Add("spendLifetime", GameSave.SpendLifetime.ToString());
						AnalyticSystem.UpdateUserProperties(p);
						
						if (!string.IsNullOrEmpty(i.bonusItem))
						{
							StoreItemDefinition bonus = DataStorage.GetStoreItem(i.bonusItem);
							
							if (bonus != null)
							{
								DailyRewardsPrizeConfig prize = DailyRewardsPrizeConfig.CreatePrizeConfigFromString("gift^" + i.bonusItem + "^1");
								PlayFab.Json.JsonObject o = new PlayFab.Json.JsonObject()
								{
									{
										"prizeConfig", prize
									},
									{
										"source", "bonusItem"
									}
								};
								EventManager.Cloud.OnCloudCurrencyTransactionRequest("GivePrize", o);
							}
						}
					}
					else
					{
						DebugTool.LogError("Could not find StoreItemDefinition for: " + m_purchaseID);
					}

					//We delay this bit since we need to know if it's done validating via playfab receipts
					EventManager.InAppPurchase.OnPurchaseFulfilled(m_purchaseID, m_purchaseData, m_purchaseSignature);
				}

				// Items and currencies are published last, so the differences above are computed
				// against balances from before the purchase.
				EventManager.Cloud.OnItemsPurchased(resp.items);
				EventManager.Cloud.OnCurrenciesResponse(resp.currencies);
			}
		}
	}


	//Currency transactions are queued by an abstraction layer that iterates through them to get a proper response from playfab
	PlayFabCurrencyTransactionManager m_currencyTransactionManager = new PlayFabCurrencyTransactionManager();

    private void HandleCloudCurrencyTransactionRequest(string function, object args)
    {
		// Transactions are queued here instead of being sent directly; the manager is advanced
		// every frame from Update.
		m_currencyTransactionManager.AddCurrencyTransaction(function, args);
    }

	private void HandleCurrenciesAndInventoryRequest()
	{
		// Refreshes inventory and currencies together in one call, with no progress label,
		// publishing inventory first and then currencies.
		progressTracker.SetupNewQueries(1);
		progressTracker.StartQuery(1);

		var request = new GetPlayerCombinedInfoRequest
		{
			InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
		};
		
		request.InfoRequestParameters.GetUserAccountInfo = false;
		request.InfoRequestParameters.GetUserInventory = true;
		request.InfoRequestParameters.GetUserData = false;
		request.InfoRequestParameters.GetUserReadOnlyData = false;
		request.InfoRequestParameters.GetUserVirtualCurrency = true;
		
		m_watchDog.StartTimer();
		PlayFab.PlayFabClientAPI.GetPlayerCombinedInfo(request, 
		               (PlayFab.ClientModels.GetPlayerCombinedInfoResult infoResult) => { 
						m_watchDog.StopTimer();
						progressTracker.FinishQuery(1);
                        ProcessInventoryList(infoResult.InfoResultPayload.UserInventory);
						EventManager.Cloud.OnCurrenciesResponse(infoResult.InfoResultPayload.UserVirtualCurrency);
						}, 
		              (PlayFab.PlayFabError error) => {
			progressTracker.FinishQuery(1);
			HandleError(error);
		});
	}
}
