/*
 * Static helpers that send analytics calls to the Swrve REST API, using the API key, user ID and
 * app ID from SwrveComponent.Instance.SDK. Each method builds a request with api_key and user plus
 * call-specific fields and starts a WWW request to a host built from the app ID. The methods
 * return without waiting for the request or reading its response. IAP posts a JSON body built from
 * IAPData instead of a form. SetSessionStart returns its request so the caller can wait on it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SwrveUnityMiniJSON;

public class TestRest : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public static void NamedEvent(string eventName, Dictionary<string, string> payload)
	{
		// The whole payload dictionary is serialized with MiniJSON and sent as the single form
		// field swrve_payload.
		string jSwrevePayload = Json.Serialize(payload);
		
		WWW loader;
		WWWForm frm = new WWWForm();
		frm.AddField("api_key",SwrveComponent.Instance.SDK.ApiKey);
		frm.AddField("user",SwrveComponent.Instance.SDK.UserId);
		frm.AddField("name",eventName);
		frm.AddField("swrve_payload",jSwrevePayload);
		loader = new WWW("https://" + SwrveComponent.Instance.SDK.AppId + ".api.swrve.com/1/event",frm);
		
		Debug.Log(jSwrevePayload);
		
		Debug.Log("Event Sent: " + eventName);
	}
	
	public static void CurrencyGiven(string _currency,int _ammount)
	{
		WWW loader;
		WWWForm frm = new WWWForm();
		frm.AddField("api_key",SwrveComponent.Instance.SDK.ApiKey);
		frm.AddField("user",SwrveComponent.Instance.SDK.UserId);
		frm.AddField("given_currency",_currency);
		// The amount goes through WWWForm's integer overload, which sends it as text.
		frm.AddField("given_amount",_ammount);
		loader = new WWW("https://" + SwrveComponent.Instance.SDK.AppId + ".api.swrve.com/1/currency_given",frm);
	}
	
	public static void VirtualCurrencyPurchase(string _item, string _currency, int _cost, int _quantity = 1)
	{
		WWW loader;
		WWWForm frm = new WWWForm();
		frm.AddField("api_key",SwrveComponent.Instance.SDK.ApiKey);
		frm.AddField("user",SwrveComponent.Instance.SDK.UserId);
		frm.AddField("currency",_currency);
		frm.AddField("item",_item);
		frm.AddField("quantity",_quantity);
		frm.AddField("cost",_cost);
		loader = new WWW("https://" + SwrveComponent.Instance.SDK.AppId + ".api.swrve.com/1/purchase",frm);
	}
	
	public static void IAP(string _productID, float _cost, string _localCurrency, int _quantity = 1)
	{		
		WWW loader;
		string jSwrevePayload = string.Empty;
		// Values are sent as strings; cost uses ToString with the invariant culture, so decimal
		// separators do not vary by locale.
		jSwrevePayload = JsonUtility.ToJson(new IAPData{api_key = SwrveComponent.Instance.SDK.ApiKey, user = SwrveComponent.Instance.SDK.UserId, product_id = _productID, 
			cost = _cost.ToString(System.Globalization.CultureInfo.InvariantCulture), local_currency = _localCurrency, quantity = _quantity.ToString(), app_store = "unknown_store" });
		
		// The JSON is encoded as ASCII bytes and posted with a JSON content type, so this call
		// sends a JSON body rather than form data.
		Dictionary<string,string> customHeader = new Dictionary<string, string>(); 
		customHeader.Add("Content-Type","application/json"); 
		byte[] rawData = System.Text.Encoding.ASCII.GetBytes(jSwrevePayload.ToCharArray()); 
		
		loader = new WWW("https://" + SwrveComponent.Instance.SDK.AppId + ".api.swrve.com/1/iap",rawData,customHeader);
	}
	
	WWW SetSessionStart()
	{
		WWW loader;
		WWWForm frm = new WWWForm();
		Hashtable table = new Hashtable();
		frm.AddField("api_key",SwrveComponent.Instance.SDK.ApiKey);
		frm.AddField("user",SwrveComponent.Instance.SDK.UserId);
		loader = new WWW("https://" + SwrveComponent.Instance.SDK.AppId + ".api.swrve.com/1/session_start",frm);
		
		return loader;
	}
}

/// <summary>
/// JsonUtility uses these field names as the JSON keys in the IAP request, so renaming a field
/// changes the key that is sent.
/// </summary>
public class IAPData
{
	public string api_key;
	public string user;
	public string product_id;
	public string cost;
	public string local_currency;
	public string quantity;
	public string app_store;
}
