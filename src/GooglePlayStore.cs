/*
 * Connects the game's purchase events to Google Play billing through the Prime31 plugin. Start
 * initialises the plugin once per process and opens a progress job that expects one query. When
 * billing is reported as supported, the SKUs in the skuNames text asset are requested. A
 * successful inventory query fills m_products, ends the progress query and consumes every purchase
 * still owned. A purchase request is looked up in m_products and its id kept in currProd, which
 * the later verification, failure and consume callbacks read to know which product they concern;
 * once the game has loaded, the cached products are handed to DataStorage.
 */
using Prime31;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GooglePlayStore : MonoBehaviour {
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; Exists only reports whether an instance is live.
	/// </summary>
	private static GooglePlayStore s_instance = null;

	/// <summary>
	/// Static, so it outlives this instance: a later instance's Start skips plugin initialisation
	/// and progress setup.
	/// </summary>
	private static bool initted;
	/// <summary>
	/// Id of the purchase in flight, shared by all callbacks, so only one purchase is tracked at a
	/// time; it is empty after a request whose id was not found.
	/// </summary>
	private string currProd = string.Empty;

	/// <summary>
	/// Assigned only in queryInventorySucceededEvent; until then HandleStartPurchase requests
	/// product data instead of buying.
	/// </summary>
	private List<GoogleSkuInfo> m_products = new List<GoogleSkuInfo>();

	[SerializeField]
	private TextAsset skuNames;
	
	private MultiProgressTracker progressTracker = new MultiProgressTracker();
	
	public static bool Exists()
	{
		return s_instance != null;
	}

	void Awake()
	{
		s_instance = this;
        // Keeps the store alive across scene loads so its event subscriptions persist.
        DontDestroyOnLoad(gameObject);
	}

	// Use this for initialization
	void Start () {
		if(initted) { return; }
		string key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		IAP.init(key);
		
		progressTracker.Start();
		// One query is expected, finished by whichever of billing-not-supported, inventory success
		// or inventory failure arrives first.
		progressTracker.SetupNewQueries(1);
		progressTracker.CurrentJob = "Fetching Skus";
		
		initted = true;
	}

	void OnDestroy()
	{
		s_instance = null;
	}
	
	void OnEnable()
	{
		// Every subscription here has a matching removal in OnDisable, so a disabled store
		// receives no callbacks.
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

		EventManager.InAppPurchase.Purchase += HandleStartPurchase;
		EventManager.Load.GameLoaded += HandleGameReady;
	}

	void OnDisable()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;

		EventManager.InAppPurchase.Purchase -= HandleStartPurchase;
		EventManager.Load.GameLoaded -= HandleGameReady;
	}


	private void RequestProductData()
	{
		string skuSplit = skuNames.text;
		// Splits on each newline character separately; RemoveEmptyEntries drops the empty piece
		// between '\r' and '\n' and any blank lines, e.g. "a\r\nb\r\n" gives ["a","b"].
		string[] skus = skuSplit.Split(Environment.NewLine.ToCharArray(),StringSplitOptions.RemoveEmptyEntries);

		for (int i = 0; i < skus.Length; i++)
		{
			// Trims stray whitespace around each id, such as a '\r' left behind when NewLine is
			// only '\n'.
			skus[i] = skus[i].Trim();
		}
		
		DebugTool.Log("GPIAB we got this many skus " + skus.Length);

		// The callback only logs the list it receives; m_products is assigned only in
		// queryInventorySucceededEvent.
		IAP.requestProductData(null, skus, productList =>
        {
            DebugTool.Log("GPIAB Product list received " + productList.Count);
			for (int i = 0; i < productList.Count; i++) {
				DebugTool.Log("GPIAB product " + productList[i].productId);
			}
		});
	}

	void HandleStartPurchase(string prod)
	{
		// With no products cached, no purchase starts: data is requested and the caller has to ask
		// again later.
		if(m_products != null && m_products.Count > 0) {
			// Reset first so an id that matches nothing leaves currProd empty and triggers the
			// not-found log.
			currProd = string.Empty;
			for (int i = 0; i < m_products.Count; i++) {
				if(m_products[i].productId == prod) {
					DebugTool.Log("GPIAB product found start purchase " + prod);
					currProd = m_products[i].productId;
					// The result callback only logs; the outcome reaches the game through the
					// GoogleIABManager events below.
					Prime31.IAP.purchaseConsumableProduct(m_products[i].productId, (didSucceed, error) =>
					{
						DebugTool.Log("GPIAB purchasing product " + currProd + " result: " + didSucceed);
						if(!didSucceed) {
							DebugTool.Log("GPIAB purchase error: " + error);
						}
					});
					break;
				}
			}
			if(string.IsNullOrEmpty(currProd)) {
				DebugTool.Log("GPIAB product not found " + prod);
			}
		}
		else {
			DebugTool.Log("GPIAB products not yet recieved");
			RequestProductData();
		}
	}
	
	void billingSupportedEvent()
	{
		DebugTool.Log( "GPIAB billingSupportedEvent" );
		RequestProductData();
	}


	void billingNotSupportedEvent( string error )
	{
		DebugTool.Log( "GPIAB billingNotSupportedEvent: " + error );
		
		progressTracker.FinishQuery(1);
	}

	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		DebugTool.Log("GPIAB got inventory of items " + skus.Count);
		// Copies the list so the cache does not share the plugin's list object.
		m_products = new List<GoogleSkuInfo>(skus);

		progressTracker.FinishQuery(1);

		// assumes all our products are consumable
		for (int i = 0; i < purchases.Count; i++) {
			DebugTool.Log("GPIAB consume outstanding purchase " + purchases[i].productId);
			// Consumes each purchase still owned at query time, before any new purchase is made.
			GoogleIAB.consumeProduct(purchases[i].productId);
		}
	}

	void HandleGameReady()
	{
		DebugTool.Log("GPIAB game ready ");
		// If the game loads before inventory arrives, an empty list is passed.
		DataStorage.UpdateStoreIAPs(m_products);
	}
	
	
	void queryInventoryFailedEvent( string error )
	{
		DebugTool.Log( "GPIAB queryInventoryFailedEvent: " + error );
		
		progressTracker.FinishQuery(1);
	}

	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		DebugTool.Log( "GPIAB purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );

		string price = "0.00";
		string currencyCode = string.Empty;
		DebugTool.Log("GPIAB purchaseCompleteAwaitingVerificationEvent: " + currProd);
		// Validation is raised only if currProd matches a cached product; otherwise nothing is
		// sent.
		for (int i = 0; i < m_products.Count; i++) {
			if(m_products[i].productId == currProd) {
				price = m_products[i].price;
				float priceInFloat = 0f;
				uint priceInCents = 0;
				if(float.TryParse(price, out priceInFloat)) {
					// Example: "0.99" parses to about 0.99 and rounds to 99 cents. A price that
					// fails to parse leaves 0 cents, but the raw price string is still passed on.
					priceInCents = (uint)Math.Round(priceInFloat * 100.0f);
				}
				currencyCode = m_products[i].priceCurrencyCode;
				DebugTool.Log("GPIAB found matching product " + priceInCents + " " + currencyCode);
				EventManager.InAppPurchase.OnValidateGooglePurchase(currProd, purchaseData, signature, priceInCents, price, currencyCode);
				break;
			}
		}
	}
	
	
	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		DebugTool.Log( "GPIAB purchaseSucceededEvent: " + purchase );
	}
	
	
	void purchaseFailedEvent( string error, int response )
	{
		DebugTool.Log( "GPIAB purchaseFailedEvent: " + error + ", response: " + response );
		// The failure is reported against the remembered currProd, not an id from the event.
		EventManager.InAppPurchase.OnPurchaseFailed(currProd, error);
	}
	
	
	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		DebugTool.Log( "GPIAB consumePurchaseSucceededEvent: " + purchase );
	}
	
	
	void consumePurchaseFailedEvent( string error )
	{
		DebugTool.Log( "GPIAB consumePurchaseFailedEvent: " + error );
		// A failed consume is reported to the game as a failed purchase of currProd.
		EventManager.InAppPurchase.OnPurchaseFailed(currProd, error);
	}
}
