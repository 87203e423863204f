/*
 * Connects the IronSource offerwall to the game's coin economy. A single persistent instance
 * subscribes to game-load, supply-store and IronSource offerwall events. It asks IronSource for
 * credits when the game loads, when the bank tab opens, and every five minutes after the wall
 * first closes. When credits above zero arrive, it locks input and sends a "RewardOfferwall" cloud
 * transaction. The matching cloud response writes the server balance, reports any coins gained to
 * analytics and unlocks input.
 */
using System;
using System.Collections.Generic;
using PlayFab.Json;
using UnityEngine;

/// <summary>
/// The Offerwall (or FreeCoins) is an offer wall that allows advertisers to reward
/// users who complete actions such as play to level 10, download and play an app, get a sales lead etc.
/// Ironsource requires implementing callback methods so we can keep the user up to date on the
/// status of the Offers that are completed.
/// </summary>
public class OfferwallController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance returns null whenever Exists is false.
	/// </summary>
	private static OfferwallController s_instance;
	public static bool Exists() { return s_instance != null; }
	public static OfferwallController Instance { get { return s_instance; } }
	public bool IsOfferwallReady { get; private set; }

	/// <summary>
	/// Stops OfferwallClosedEvent from starting a second polling coroutine; nothing sets it back to
	/// false, so polling starts at most once per instance.
	/// </summary>
	private bool m_bSafetyCoroutineRunning;
	
	/// <summary>
	/// Shape of the RewardOfferwall cloud reply; Balance is the new total of VirtualCurrency, not
	/// the amount added.
	/// </summary>
	public class RewardOfferwallResponse
	{
		public string VirtualCurrency;
		public int Balance;
	}
	
	public void Show()
	{
		IronSource.Agent.showOfferwall();
	}
	
	public void Show(string placementName)
	{
		IronSource.Agent.showOfferwall(placementName);
	}

	private void Awake()
	{
		// store singleton instance
		s_instance = this;
		
		// Keeps the controller and its event subscriptions alive across scene loads.
		DontDestroyOnLoad(gameObject); 
		return;
	}

	private void OnDestroy()
	{
		// clear singleton instance
		s_instance = null;
	}
	
	private void OnEnable()
	{
		EventManager.Load.GameLoaded += HandleGameLoaded;
		EventManager.SupplyStore.OpenSupplyStore += HandleOpenSupplyStore;
		IronSourceEvents.onOfferwallClosedEvent += OfferwallClosedEvent;
		IronSourceEvents.onOfferwallOpenedEvent += OfferwallOpenedEvent;
		IronSourceEvents.onOfferwallShowFailedEvent += OfferwallShowFailedEvent;
		IronSourceEvents.onOfferwallAdCreditedEvent += OfferwallAdCreditedEvent;
		IronSourceEvents.onGetOfferwallCreditsFailedEvent += GetOfferwallCreditsFailedEvent;
		IronSourceEvents.onOfferwallAvailableEvent += OfferwallAvailableEvent;
	}

	/// <summary>
	/// Unsubscribe from events
	/// </summary>
	private void OnDisable()
	{
		EventManager.Load.GameLoaded -= HandleGameLoaded;
		EventManager.SupplyStore.OpenSupplyStore -= HandleOpenSupplyStore;
		IronSourceEvents.onOfferwallClosedEvent -= OfferwallClosedEvent;
		IronSourceEvents.onOfferwallOpenedEvent -= OfferwallOpenedEvent;
		IronSourceEvents.onOfferwallShowFailedEvent -= OfferwallShowFailedEvent;
		IronSourceEvents.onOfferwallAdCreditedEvent -= OfferwallAdCreditedEvent;
		IronSourceEvents.onGetOfferwallCreditsFailedEvent -= GetOfferwallCreditsFailedEvent;
		IronSourceEvents.onOfferwallAvailableEvent -= OfferwallAvailableEvent;
	}

	private void HandleGameLoaded()
	{
		// let us know the availability of offerwall on startup
		IronSource.Agent.getOfferwallCredits();
	}

	private void HandleOpenSupplyStore(string tab, string source)
	{
		// Only the "bank" tab triggers a credit query; every other tab is ignored.
		if (tab == "bank")
		{
			// request offerwall credits
			IronSource.Agent.getOfferwallCredits();
		}
	}
	
	void OfferwallOpenedEvent()
	{
		Debug.Log("OfferwallController::OfferwallOpenedEvent");
	}
	
	void OfferwallShowFailedEvent(IronSourceError error)
	{
		Debug.Log("OfferwallController::OfferwallShowFailedEvent: Error: " + error);
	}
	
	void OfferwallAdCreditedEvent (Dictionary<string, object> dict)
	{
		// Credits are parsed from the value's string form, so a missing key or a non-numeric value
		// throws before input is locked.
		int credits = int.Parse(dict["credits"].ToString());
		if (credits <= 0)
		{
			// this is a client callback so there may have been no change in credits on server
			return;
		}
		Debug.Log("OfferwallController::OfferwallAdCreditedEvent: I got OfferwallAdCreditedEvent, current credits = " 
				+ credits + ", totalCredits = " + dict["totalCredits"]);
		// Input stays locked until HandleRewardOfferwall gets the "RewardOfferwall" response.
		GameSystem.InputLock();
		
		// Subscribing before the request is sent means the response cannot arrive before a handler
		// is attached.
		EventManager.Cloud.CloudScriptResponse += HandleRewardOfferwall;

		JsonObject c = new JsonObject ();
		// The credited amount is always sent as "CN", the same code later read back from GameSave.
		c.Add ("currency", "CN");
		c.Add ("amount", credits);
		EventManager.Cloud.OnCloudCurrencyTransactionRequest ("RewardOfferwall", c);	
	}

	void GetOfferwallCreditsFailedEvent(IronSourceError error)
	{
		Debug.Log("OfferwallController::GetOfferwallCreditsFailedEvent: Error: " + error);
	}
	
	void OfferwallClosedEvent()
	{
		Debug.Log("OfferwallController::OfferwallClosedEvent");		
		
		// start safety coroutine if not started already
		if (!m_bSafetyCoroutineRunning)
		{
			m_bSafetyCoroutineRunning = true;
			StartCoroutine (_SafetyCoroutine ());
		}
	}
	
	void OfferwallAvailableEvent(bool bAvailable)
	{
		Debug.Log("OfferwallController::OfferwallAvailableEvent: " + bAvailable);
		// Show does not check this flag; callers can read it before calling Show.
		IsOfferwallReady = bAvailable;
	}
	
	private System.Collections.IEnumerator _SafetyCoroutine()
	{
		while (true)
		{
			// Loops with no exit, re-querying credits every 300 seconds for as long as the
			// coroutine runs.
			yield return new WaitForSeconds (300f);
			IronSource.Agent.getOfferwallCredits();
		}
	}
	
	private void HandleRewardOfferwall(String function, System.Object args)
	{
		// CloudScriptResponse carries replies for other cloud functions too; returning early keeps
		// this handler subscribed until its own reply arrives.
		if (function != "RewardOfferwall")
		{
			return;
		}
		EventManager.Cloud.CloudScriptResponse -= HandleRewardOfferwall;
		string json = ((JsonObject)args).ToString ();
		RewardOfferwallResponse response = JsonWrapper.DeserializeObject<RewardOfferwallResponse>(json);
		
		if (response != null)
		{
			// Example: a saved balance of 100 and a server balance of 150 give coinsAdded = 50,
			// which is reported. If the save already holds 150, the result is 0 and analytics are
			// skipped.
			int coinsAdded = response.Balance - GameSave.GetCurrency("CN");
			if (coinsAdded > 0)
			{
				Dictionary <string, object> p = new Dictionary<string, object>();
				p.Add("earned", coinsAdded);
				p.Add("source", "offerwall");
				AnalyticSystem.ReportEvent("FT2.ECONOMY.COINS_EARNED", p);
			
				GameSave.CoinsEarnings += coinsAdded;
				Dictionary <string, string> props = new Dictionary<string, string>();
				props["coinsEarnings"] = GameSave.CoinsEarnings.ToString();
				AnalyticSystem.UpdateUserProperties(props);
				AnalyticSystem.VirtualCurrencyGiven("CN", coinsAdded);
			}
			// The server balance is written and broadcast even when no coins were added.
			SaveController.UpdateCurrency (response.VirtualCurrency, response.Balance, false);
			Dictionary <string, int> dict = new Dictionary<String, int>();
			dict[response.VirtualCurrency] = response.Balance;
			EventManager.Cloud.OnCurrenciesResponse (dict);
		}
		// Input is unlocked even when the response deserializes to null.
		GameSystem.InputUnlock();
	}
}
