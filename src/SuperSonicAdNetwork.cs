/*
 * Connects the IronSource SDK to the shared ad-network base class. Initialize starts the SDK with
 * an app id chosen for the store. ConnectEvents and DisconnectEvents attach and detach the
 * rewarded video and interstitial handlers. Each handler turns an SDK callback into base Event_
 * calls, passing a dictionary tagged with this network's name and an ad type. DoCache and DoPlay
 * work the other way, asking the SDK whether an ad is ready and showing it, while SetAdNotCaching
 * and SetAdPlaying move the matching ad record between the base class's lists. The type strings
 * "interstitial", "rewarded video" and "offer wall" tie the handlers to the switch cases in
 * DoCache and DoPlay.
 */
using UnityEngine;
using System.Collections.Generic;


public class SuperSonicAdNetwork : VeltaliaBaseAdNetwork {



	/// <summary>
	/// Filled by Initialize from the secrets entry for the current store.
	/// </summary>
	private string appId = string.Empty;

	/// <summary>
	/// Returns true in every case. Setup runs in this order: persistence, event object, app id,
	/// client-side callbacks, user id, then init.
	/// </summary>
	protected override bool Initialize( List<string> campaigns )
	{
		Debug.Log("SuperSonicAdNetwork Start()");
		
		//keep the script alive through scenes
		if(transform.parent == null)
		{
			// Unity keeps only root objects across scene loads, hence the parent check.
			DontDestroyOnLoad(this.gameObject); 
		}

		// This empty game object responds with event system for ads
		var eventsObject = new GameObject("SupersonicEvents");
		eventsObject.AddComponent<IronSourceEvents>();


		// grab app id from secrets
		if( VeltaliaAdSystem.isAmazon == false)
		{
			// The app_id_gp key is read when isAmazon is false, the app_id_amazon key otherwise. A
			// value that is not a string becomes null.
			appId = secrets["app_id_gp"] as string;
		}else
		{
			appId = secrets["app_id_amazon"] as string;
		}

		IronSourceConfig.Instance.setClientSideCallbacks(true);

        // The user id is applied before init, so the session starts with it.
        IronSource.Agent.setUserId(VeltaliaAdSystem.UserID);
		IronSource.Agent.init(appId);




        IronSource.Agent.validateIntegration();


        return true;
	
	}
	
	/// <summary>
	/// Each += here has a matching -= in DisconnectEvents. Calls must come in pairs, or a handler
	/// fires more than once per SDK event.
	/// </summary>
	protected override void ConnectEvents()
	{
		Debug.Log("SuperSonicAdNetwork OnEnable()");

		IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += onVideoAvailabilityChange;
		IronSourceEvents.onRewardedVideoAdRewardedEvent += onRVAdCreditedEvent;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent += onRVShowFailEvent;
		IronSourceEvents.onRewardedVideoAdOpenedEvent += onRVWillOpenEvent;
		IronSourceEvents.onRewardedVideoAdClosedEvent += onRVDidCloseEvent;

		IronSourceEvents.onInterstitialAdLoadFailedEvent += onISFailEvent;
		IronSourceEvents.onInterstitialAdReadyEvent += onISAvailabilityEvent;
		IronSourceEvents.onInterstitialAdShowSucceededEvent += onISShowSuccessEvent;
		IronSourceEvents.onInterstitialAdClosedEvent += onISDidCloseEvent;
		IronSourceEvents.onInterstitialAdShowFailedEvent += onISShowFailEvent;
		IronSourceEvents.onInterstitialAdClickedEvent += onISAdClickedEvent;
	}

	protected override void DisconnectEvents()
	{
		Debug.Log("SuperSonicAdNetwork OnDisable()");
	
		IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= onVideoAvailabilityChange;

		IronSourceEvents.onRewardedVideoAdRewardedEvent -= onRVAdCreditedEvent;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent -= onRVShowFailEvent;
		IronSourceEvents.onRewardedVideoAdOpenedEvent -= onRVWillOpenEvent;
		IronSourceEvents.onRewardedVideoAdClosedEvent -= onRVDidCloseEvent;

		// Interstitial Section 
		IronSourceEvents.onInterstitialAdLoadFailedEvent -= onISFailEvent;
		IronSourceEvents.onInterstitialAdReadyEvent -= onISAvailabilityEvent;
		IronSourceEvents.onInterstitialAdShowSucceededEvent -= onISShowSuccessEvent;
		IronSourceEvents.onInterstitialAdClosedEvent -= onISDidCloseEvent;
		IronSourceEvents.onInterstitialAdShowFailedEvent -= onISShowFailEvent;
		IronSourceEvents.onInterstitialAdClickedEvent -= onISAdClickedEvent;
	}


	/************* OfferWall LISTENERS *************/

	private void onOWAvailabilityChange(bool available) {
		// Offer wall availability becomes the cached or not-cached event. The not-cached case
		// carries a "No more offers" error text.
		Debug.Log("onOWAvailabilityChange: " + available.ToString());

		Dictionary<string,object> extra = new Dictionary<string,object>();
		extra.Add("network", myName);
		extra.Add("type", "offer wall");

		if( available == false )
		{
			extra.Add("error", "No more offers" );
			Event_AdNotCached( extra );
		}else
		{
			Event_AdCached( extra );
		}

	}

	private void onOWShowSuccessEvent() {
		Debug.Log("onOWShowSuccessEvent");

	}

	private void onOWDidCloseEvent() {
		Debug.Log("onOWDidCloseEvent");

		Dictionary<string,object> extra = new Dictionary<string,object>();
		extra.Add("network", myName);
		extra.Add("type", "offer wall");


		Event_AdDismissed( extra );
	}

	/// <summary>
	/// Passes the SDK error object itself under the error key.
	/// </summary>
	private void onOWShowFailEvent(IronSourceError val) {
		Debug.Log("onOWShowFailEvent : " +  val.getErrorCode() + "(" + val.getCode() + ")" + ": " + val.getDescription() );

		Dictionary<string,object> extra = new Dictionary<string,object>();
		extra.Add("network", myName);
		extra.Add("type", "offer wall");
		extra.Add("error", val );


		Event_AdFailed( extra );
		Event_AdFailed( extra );


		int errorcode = val.getErrorCode();

		// The listed codes also mark the ad as not cached; any other code only reports the
		// failure.
		switch( errorcode )
		{
		case 509:// no offers
		case 524:// No ad to show
		case 508:
		case 501:
		case 506:
		case 520:
			Event_AdNotCached( extra );
			break;
		}

	}

	/// <summary>
	/// Reports a credits failure the same way onOWShowFailEvent reports a show failure.
	/// </summary>
	private void onGetOWCreditsFailedEvent(IronSourceError val) {
		Debug.Log("onGetOWCreditsFailedEvent: " +  val.getErrorCode() + "(" + val.getCode() + ")" + ": " + val.getDescription() );

		Dictionary<string,object> extra = new Dictionary<string,object>();
		extra.Add("network", myName);
		extra.Add("type", "offer wall");
		extra.Add("error", val );


		Event_AdFailed( extra );
		Event_AdFailed( extra );

		int errorcode = val.getErrorCode();
		
		switch( errorcode )
		{
		case 509:// no offers
		case 524:// No ad to show
		case 508:
		case 501:
		case 506:
		case 520:
			Event_AdNotCached( extra );
			break;
		}
	}

	/// <summary>
	/// The "credits" entry must exist and its text must parse as an int, or ToString or int.Parse
	/// throws. The count is passed on as text in reward_amount.
	/// </summary>
	private void onOWAdCreditedEvent(Dictionary<string, object> dict) {
		
		object credits = null;
		dict.TryGetValue("credits", out credits);
		int currentCredits = int.Parse(credits.ToString());

		Debug.Log("onOWAdCreditedEvent");

		Dictionary<string,object> extra = new Dictionary<string,object>();
		extra.Add("network", myName);
		extra.Add("type", "offer wall");
		extra.Add("reward_amount", currentCredits.ToString() );

		Event_AdSuccess( extra );

	}

	/************* Rewarded Video LISTENERS *************/

	private void onVideoAvailabilityChange(bool available) {
		// Rewarded video availability drives the cached and not-cached events, the same way as the
		// offer wall handler.
		Debug.Log("onVideoAvailabilityChange: " + available.ToString());

		Dictionary<string,object> extra = new Dictionary<string,object>();
		extra.Add("network", myName);
		extra.Add("type", "rewarded video");

		if( available == false )
		{
			extra.Add("error", "No more offers" );
			Event_AdNotCached( extra );
		}else
		{
			Event_AdCached( extra );
		}


	
	}

	private void onRVWillOpenEvent() {
		Debug.Log("onRVWillOpenEvent");
		
	}
	
	/// <summary>
	/// Closing the video only reports a dismissal; the reward arrives separately through
	/// onRVAdCreditedEvent.
	/// </summary>
	private void onRVDidCloseEvent() {
		Debug.Log("onRVDidCloseEvent");

		Dictionary<string,object> extra = new Dictionary<string,object>();
		extra.Add("network", myName);
		extra.Add("type", "rewarded video");

		Event_AdDismissed( extra );
	}

	/// <summary>
	/// Unlike the other failure handlers, this one stores the error's description text, not the
	/// error object, under error.
	/// </summary>
	private void onRVShowFailEvent(IronSourceError val) {
		Debug.Log("onRVShowFailEvent" +  val.getDescription() );

		Dictionary<string,object> extra = new Dictionary<string,object>();
		extra.Add("network", myName);
		extra.Add("type", "rewarded video");
		extra.Add("error", val.getDescription() );

		Event_AdFailed( extra );

		int errorcode = val.getErrorCode();

		switch( errorcode )
		{
		case 509:// no offers
		case 524:// No ad to show
		case 508:
		case 501:
		case 506:
		case 520:
			Event_AdNotCached( extra );
			break;
		}
	}
	
	/// <summary>
	/// Passes the placement's reward name and amount on as text in reward_currency and
	/// reward_amount.
	/// </summary>
	private void onRVAdCreditedEvent(IronSourcePlacement credits) {

        Debug.Log("onRVAdCreditedEvent: " + credits.getRewardName() + " " + credits.getRewardAmount());
		
		Dictionary<string,object> extra = new Dictionary<string,object>();
		extra.Add("network", myName);
		extra.Add("type", "rewarded video");
		extra.Add("reward_currency", credits.getRewardName()  );
		extra.Add("reward_amount", credits.getRewardAmount().ToString() );

		Event_AdSuccess( extra );
	}


	/************* ISNETWORK LISTENERS *************/
	private void onRVInitSuccessEvent() 
	{
		// Treats rewarded video initialisation as the ad being cached.
		Debug.Log("onRVInitSuccessEvent");

		Dictionary<string,object> extra = new Dictionary<string,object>();
		extra.Add("network", myName);
		extra.Add("type", "rewarded video");

		Event_AdCached( extra );
	}
	private void onISInitSuccessEvent() {
		Debug.Log("onISInitSuccessEvent");
		
	}


	/************* Interstitial LISTENERS *************/
	private void onISFailEvent(IronSourceError val) {
		// A failed interstitial load reports failure; the listed codes also report not cached.
		Debug.Log("onISFailEvent: " +  val.getErrorCode() + "(" + val.getCode() + ")" + ": " + val.getDescription() );
		
		Dictionary<string,object> extra = new Dictionary<string,object>();
		extra.Add("network", myName);
		extra.Add("type", "interstitial");
		extra.Add("error", val );
		
		
		Event_AdFailed( extra );
		
		int errorcode = val.getErrorCode();
		
		switch( errorcode )
		{
		case 509:// no offers
		case 524:// No ad to show
		case 508:
		case 501:
		case 506:
		case 520:
			Event_AdNotCached( extra );
			break;
		}
	}


	private void onISAvailabilityEvent() {
		Debug.Log("onISAvailabilityEvent");

		Dictionary<string,object> extra = new Dictionary<string,object>();
		extra.Add("network", myName);
		extra.Add("type", "interstitial");

		Event_AdCached( extra );
	}

	/// <summary>
	/// A successful interstitial show is reported as success with no reward fields.
	/// </summary>
	private void onISShowSuccessEvent() {
		Debug.Log("onISShowSuccessEvent");

		Dictionary<string,object> extra = new Dictionary<string,object>();
		extra.Add("network", myName);
		extra.Add("type", "interstitial");

		Event_AdSuccess( extra );

	}
	
	private void onISShowFailEvent(IronSourceError val) {
		Debug.Log("onISShowFailEvent: " +  val.getErrorCode() + "(" + val.getCode() + ")" + ": " + val.getDescription() );

		Dictionary<string,object> extra = new Dictionary<string,object>();
		extra.Add("network", myName);
		extra.Add("type", "interstitial");
		extra.Add("error", val );
		
		
		Event_AdFailed( extra );
		
		int errorcode = val.getErrorCode();
		
		switch( errorcode )
		{
		case 509:// no offers
		case 524:// No ad to show
		case 508:
		case 501:
		case 506:
		case 520:
			Event_AdNotCached( extra );
			break;
		}

	}
	
	private void onISDidCloseEvent() {
		Debug.Log("onISDidCloseEvent");

		Dictionary<string,object> extra = new Dictionary<string,object>();
		extra.Add("network", myName);
		extra.Add("type", "interstitial");

		Event_AdDismissed( extra );
	}

	private void onISAdClickedEvent() {
		Debug.Log("onISAdClickedEvent");

	}


	/************* UNITY *************/
	protected override Dictionary<string,object> SetAdNotCaching(  Dictionary<string,object> extra ) 
	{	
		// Looks first through ads still caching, then through cached ones, newest first. It takes
		// the first ad whose passive-match keys agree with extra as strings. That ad gets status
		// "caching failed" and is added to cached_failed. With no match, extra is returned and no
		// list changes.
		for( int ii = caching_ads.Count - 1; ii >= 0; ii-- ) 
		{
			if( CheckExtrasMatchAsStrings( extra, caching_ads[ii], match_passive.ToArray() ) )
			{
				
				Dictionary<string,object> dict = caching_ads[ii];
				if(dict.ContainsKey("status"))
				{
					dict["status"] = "caching failed";
				}else
				{
					dict.Add("status", "caching failed");
				}
				
				cached_failed.Add( dict );
				
				// Only the exact string "true" keeps the entry in caching_ads. A missing key, any
				// other value, or a non-string value (null after the cast) removes it.
				if( !extra.ContainsKey("failed_by_timeout") || string.Compare( extra["failed_by_timeout"] as string, "true") != 0 )
					caching_ads.RemoveAt(ii);

				return dict;
			}

		}	
		
		for( int ii = cached_ads.Count - 1; ii >= 0; ii-- ) 
		{
			if( CheckExtrasMatchAsStrings( extra, cached_ads[ii], match_passive.ToArray() ) )
			{
				
				Dictionary<string,object> dict = cached_ads[ii];
				if(dict.ContainsKey("status"))
				{
					dict["status"] = "caching failed";
				}else
				{
					dict.Add("status", "caching failed");
				}
				
				cached_failed.Add( dict );
				// Matches from cached_ads are always removed, whatever failed_by_timeout says.
				cached_ads.RemoveAt(ii);
				
				return dict;
			}
			
		}
		
		return extra;
	}


	protected override void DoCache( string type, Dictionary<string,object> extra ) 
	{
		// The caching event always fires. Cached follows only if the SDK already has an ad of that
		// type ready; an unknown type gets just the caching event.
		Event_AdCaching( extra );
		
		switch(type)
		{
			case "interstitial":
				if( IronSource.Agent.isInterstitialReady() == true )
				{
					Event_AdCached( extra );
				}
				break;
			
			case "rewarded video":
				if( IronSource.Agent.isRewardedVideoAvailable() == true )
				{
					Event_AdCached( extra );
				}
				break;
			
			case "offer wall":
				if( IronSource.Agent.isOfferwallAvailable() == true )
				{
					Event_AdCached( extra );
				}
				break;
		}
	}
	
	/// <summary>
	/// Reports playing before showing. Only interstitials are checked for readiness here: a missing
	/// one sets the error text and reports failure. Rewarded video and offer wall are shown
	/// directly.
	/// </summary>
	protected override void DoPlay( string type, Dictionary<string,object> extra ) 
	{
		Event_AdPlaying( extra );
		
		switch(type)
		{
			case "interstitial":
			
				if( IronSource.Agent.isInterstitialReady() == true )
				{
					IronSource.Agent.showInterstitial();
				}else
				{
					if(extra.ContainsKey("error"))
					{
						extra["error"] = "Ad is not currently available!";
					}else
					{
						extra.Add("error", "Ad is not currently available!");
					}
					Event_AdFailed( extra );
				}		
			
			
				break;
			
			case "rewarded video":
				
				// A non-empty superid string is passed as the placement name. A missing, empty or
				// non-string value shows the default placement.
				if( extra.ContainsKey("superid")  )
				{	
					string superid = extra["superid"] as string;

					if( string.IsNullOrEmpty( superid ) )
					{
						IronSource.Agent.showRewardedVideo();
					}else
					{
						IronSource.Agent.showRewardedVideo( superid );
					}
				}else
				{
					IronSource.Agent.showRewardedVideo();
				}
				
				break;
			
			case "offer wall":
				IronSource.Agent.showOfferwall();
				break;
		}
	}
	
	protected override Dictionary<string,object> SetAdPlaying(  Dictionary<string,object> extra ) 
	{	
		// Takes the newest cached ad matching extra, copies over extra's campaign_id, marks it
		// playing and adds it to playing_ads; the record also stays in cached_ads.
		for( int ii = cached_ads.Count - 1; ii >= 0; ii-- ) 
		{
			if( CheckExtrasMatchAsStrings( extra, cached_ads[ii], match_passive.ToArray() ) )
			{
				
				if( extra.ContainsKey("campaign_id") ) // We ALWAYS want the real campaign id !
				{
					if( cached_ads[ii].ContainsKey("campaign_id") )
						cached_ads[ii]["campaign_id"] = extra["campaign_id"];
					else
						cached_ads[ii].Add( "campaign_id", extra["campaign_id"] );
				}
				
				
				Dictionary<string,object> dict = cached_ads[ii];			
				if(dict.ContainsKey("status"))
				{
					dict["status"] = "playing";
				}else
				{
					dict.Add("status", "playing");
				}
				
				playing_ads.Add( dict );
				
				return dict;
			}
			
		}
		
		
		
		// With no match, a copy of extra marked playing goes into playing_ads. The caller's
		// dictionary itself gets no status.
		Dictionary<string,object> new_dict = new Dictionary<string, object>(extra);
		if(new_dict.ContainsKey("status"))
		{
			new_dict["status"] = "playing";
		}else
		{
			new_dict.Add("status", "playing");
		}

		playing_ads.Add( new_dict );
		
		return extra;
	}


	/// <summary>
	/// Unity sends this on pause and resume; the flag is passed to the SDK unchanged.
	/// </summary>
	private void OnApplicationPause(bool isPaused) {
		IronSource.Agent.onApplicationPause(isPaused);
	}

}
