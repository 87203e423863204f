/*
 * Tracks PlayFab purchase order ids from start to confirmation and keeps them in save data so
 * unfinished orders survive a restart. InitiateOrder and CompleteOrder add and remove ids, each
 * time writing the list under "orderIds" and saving, and the list is read back on first load.
 * StartPolling runs a coroutine that asks PlayFab to confirm every tracked order and repeats while
 * any remain. Items in a confirmation are applied and the order completed. The static methods do
 * nothing until Start has set the instance.
 */
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//handles the in app purchase contract with playfab

public class PlayfabPurchase : MonoBehaviour
{
    private static PlayfabPurchase s_instance = null;
	private bool pollingPurchases = false;
    /// <summary>
    /// Saved as JSON under "orderIds"; InitiateOrder checks Contains, so ids are not duplicated.
    /// </summary>
    private List<string> m_initiatedPurchases = new List<string>();

    /// <summary>
    /// Last order id the polling loop sent a confirm request for; the failure callback completes
    /// this id.
    /// </summary>
    private string currentOrderID = string.Empty;

	public static bool Exists()
	{
		return s_instance != null;
	}

	public static void InitiateOrder(string orderid)
	{
		// Ignores calls made before Start or with a null or empty id.
		if(s_instance == null || string.IsNullOrEmpty(orderid)) { return; }
		if(!s_instance.m_initiatedPurchases.Contains(orderid)) {
			s_instance.m_initiatedPurchases.Add(orderid);
			SaveController.UpdateKey("orderIds",new SaveValue(JsonWrapper.SerializeObject(s_instance.m_initiatedPurchases), false, false));
            SaveController.SaveGame();
		}
		else {
            DebugTool.LogError("Already tracking this purchase?");
		}
	}

	public static void CompleteOrder(string orderid)
	{
		if(s_instance == null || string.IsNullOrEmpty(orderid)) { return; }
		if(s_instance.m_initiatedPurchases.Contains(orderid)) {
			s_instance.m_initiatedPurchases.Remove(orderid);
			SaveController.UpdateKey("orderIds",new SaveValue(JsonWrapper.SerializeObject(s_instance.m_initiatedPurchases), false, false));
            SaveController.SaveGame();
		}
		else {
            DebugTool.LogError("Not tracking this purchase?");
		}
	}

    // developer use only, do not modify returned value!
	public static List<string> GetOrders()
	{
		// Before Start this returns a new empty list; afterwards the live list, which later adds
		// and removes change.
		if(s_instance == null) { return new List<string>(); }

        return s_instance.m_initiatedPurchases;
	}

	void Start()
	{
        // The instance is set in Start, not Awake, so static calls made earlier are dropped.
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        EventManager.Load.GameFirstLoad += HandleGameFirstLoad;
	}

	void OnDestroy()
	{
		EventManager.Load.GameFirstLoad -= HandleGameFirstLoad;
	}

	void HandleGameFirstLoad(Dictionary<string, SaveValue> data)
	{
		if(data.ContainsKey("orderIds")) {
			string currencyString = data["orderIds"].GetString();
			try {
                m_initiatedPurchases = JsonWrapper.DeserializeObject<List<string>>(currencyString);
			}
			catch {
				m_initiatedPurchases = new List<string>();
			}
		}
		else {
			m_initiatedPurchases = new List<string>();
		}
	}

    public static void StartPolling()
	{
		if(s_instance == null) { return; }
		DebugTool.Log("StartPolling");
		// Restarting stops every coroutine on this component before a new loop begins.
		if(s_instance.pollingPurchases) { 
			s_instance.pollingPurchases = false;
			s_instance.StopAllCoroutines();
		}
		
		s_instance.StartCoroutine(s_instance._PollPurchases());
	}

    private IEnumerator _PollPurchases()
	{

        pollingPurchases = true;

        while (pollingPurchases)
	    {
            // Snapshot, because confirmation callbacks remove ids from m_initiatedPurchases while
            // this loop runs.
            List<string> cache_purchases = new List<string>(m_initiatedPurchases);

            Debug.Log(m_initiatedPurchases.ToString());

            DebugTool.Log("Polling " + cache_purchases.Count + " purchases...");
            for (int i = cache_purchases.Count - 1; i >= 0; i--) {

                // Waits out any save in progress before each request, since completing an order
                // starts a save.
                while (SaveController.IsSaving) {
                    yield return null;
                }
                currentOrderID = cache_purchases[i];

                if (string.IsNullOrEmpty(currentOrderID))
                {
                    Debug.Log("OrderID is Null");

                }else
                {
                    Debug.Log("This is the Order ID: " + currentOrderID);
                }
                
                // Requests are sent without waiting for replies, so all of them may be in flight
                // at once.
                PlayFabClientAPI.ConfirmPurchase(new ConfirmPurchaseRequest() { OrderId = cache_purchases[i]},
                    HandleConfirmPurchase, HandleConfirmPurchaseFailure);
            }
            yield return new WaitForSeconds(5.0f); //gives a breather between potentially challenging task, only happens when app loads so acceptable hiccup for first load
            // Stops once every order is completed; otherwise waits 25 seconds of server time and
            // re-sends only the ids still tracked.
            if (GetOrders().Count == 0) {
                pollingPurchases = false;
            }

            else if (pollingPurchases) {

                DateTime startDate = GameSystem.GetCurrentServerDateTime();
                DebugTool.Log("Still more purchases to process");

                while (GameSystem.GetCurrentServerDateTime().Subtract(startDate).TotalSeconds <= 25.0) {
                    yield return null;
                }
            }
        }
    }

    // callback used to check IAP status
    private void HandleConfirmPurchase(ConfirmPurchaseResult result)
    {
        Debug.Log(result.PurchaseDate);
        Debug.Log("Confirm Purchase OrderID: " + result.OrderId);
        // Replies for ids that are no longer tracked, such as a repeat confirmation, are ignored.
        if (!m_initiatedPurchases.Contains(result.OrderId)) { 
            //this could just be an expired transaction, or logic error
             DebugTool.LogError("Couldn't confirm this purchase?");
            return;
        }
        // A result without Items completes the order without granting anything.
        if (result.Items == null) {
            Debug.Log("Test:");
            Debug.Log("Result did not include Items: " + result.OrderId);
            //assume we are an old transaction
            CompleteOrder(result.OrderId);
            return;
        }
        if (result.Items.Count > 0) {
            Debug.Log("Results: " + result.OrderId + ":" + result.Items[0].ItemId);
        }
        List<ItemInstance> items = result.Items;
		//execute rewards that we paid for!
		DebugTool.Log("Confirming " + items.Count + " items...");
		for (int i = 0; i < items.Count; i++) {
			Debug.Log(items[i].ItemId);
            StoreItemDefinition si = DataStorage.GetStoreItem(items[i].ItemId);
			if(si != null) {
				EventManager.Store.OnStorePurchaseResult(si.id, "success", "Thank you! Your purchase has been processed.");
				// "RM" items also raise the purchase-successful event, with empty receipt fields.
				if(si.currency == "RM") {
                    Debug.Log("Sending RM Confirmation");
					EventManager.InAppPurchase.OnPurchaseSuccessful(si.id, string.Empty, string.Empty);
				}
				si.ApplyProduct(null,true); //don't save after each purchase, yuck
			}
		}

		if(items.Count > 0) { //need to guard against newly failed transactions until we understand why this happens
			CompleteOrder(result.OrderId);
		}

        //taking the hit on two saves during the confirm purchase period
        SaveController.ForceSave(false); //silent don't wait for reply
    }

	void HandleConfirmPurchaseFailure(PlayFabError error)
	{
        DebugTool.LogError("PF PURCHASE ERROR: " + error.HttpCode + " " + error.HttpStatus + "\n" + error.ErrorMessage + "\n" + JsonWrapper.SerializeObject(error.ErrorDetails) + "\n---\n" + error.ToString());
        // Completes currentOrderID, the last id the loop sent, rather than an id taken from the
        // error.
        CompleteOrder(currentOrderID);
    }
}
