/*
 * Builds a store item from a PlayFab CatalogItem, later grants its bundled currencies and formats
 * its price for display. The constructor reads extra fields from the item's CustomData JSON
 * through StoreItemCustomData, takes a real-money amount from the "RM" price, uses the first price
 * entry as currency and cost, and copies bundled virtual currencies into rewards. ApplyProduct
 * hands each reward to GameSave.GainCurrency, and GetCostString turns cost into display text.
 */
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.Json;

[Serializable]
public class StoreItemDefinition {
	[Serializable]
	public class StoreItemCustomData {
		public string sku;
		public string tab;
		public string sale;
		public string animated;
		public string bonus;
		public int sort;
		public string prereq;
		public string icon;
		public string constructScene;
		public int constructTime;
		public string specialOfferFullpriceSku;
		public string specialOfferFormulasText;
	}
	
	public StoreItemDefinition() { }
	public StoreItemDefinition(CatalogItem item) {
		id = item.ItemId;
		description = item.Description;

		// When deserialization yields null, every field that comes from custom data keeps its
		// default.
		StoreItemCustomData custom = PlayFab.Json.JsonWrapper.DeserializeObject<StoreItemCustomData>(item.CustomData);
		if(custom != null) {
			sku = custom.sku;
			tab = custom.tab;
			// The sale and animated flags become true only for the exact upper-case string "TRUE".
			saleActive = (custom.sale == "TRUE");
			animated = (custom.animated == "TRUE");
			bonusItem = custom.bonus;
			sort = custom.sort;
			prereqPurchase = custom.prereq;
			if(prereqPurchase == "research_icon_environment")
			{
				prereqPurchase = "research_icon_environment1";
			}
			icon = custom.icon;
			constructScene = custom.constructScene;
			constructTime = custom.constructTime;
			specialOfferFullpriceSku = custom.specialOfferFullpriceSku;
			specialOfferFormulasText = custom.specialOfferFormulasText;
		}

		name = item.DisplayName;

		realCurrency = "USD";
		if(item.VirtualCurrencyPrices != null && item.VirtualCurrencyPrices.ContainsKey("RM")) {
			// RM is treated as cents: a price of 499 gives realAmount 4.99 while usdAmount keeps
			// 499.
			realAmount = item.VirtualCurrencyPrices["RM"] * 0.01f;
			usdAmount = item.VirtualCurrencyPrices["RM"];
		}

		if(item.VirtualCurrencyPrices != null) {
			List<string> keys = new List<string>(item.VirtualCurrencyPrices.Keys);
			if(keys.Count > 0) {
				// Only the first key is used, so with several prices the chosen currency depends
				// on the dictionary's enumeration order.
				currency = keys[0];
				cost = (int)item.VirtualCurrencyPrices[keys[0]];
			}
		}

		// Created here even without a bundle, so an item built from a CatalogItem always has a
		// non-null rewards map for ApplyProduct to walk.
		this.rewards = new Dictionary<string, int>();
		if(item.Bundle != null && item.Bundle.BundledVirtualCurrencies != null) {
			if(item.Bundle.BundledVirtualCurrencies.Count > 0) {
				List<string> keys = new List<string>(item.Bundle.BundledVirtualCurrencies.Keys);
				for(int j = 0; j < keys.Count; j++) {
					// Add would throw on a repeated key, but these keys come from another
					// dictionary and are therefore distinct.
					rewards.Add(keys[j], (int)item.Bundle.BundledVirtualCurrencies[keys[j]]);
				}
			}
		}
	}

	public string tab;
	public string id;
	public string sku;
	public string currency;
	public int cost;
	public Dictionary<string, int> rewards;
	public string name;
	public string description;
	public bool saleActive;
	public bool animated;
	public string bonusItem;
	public int sort;
	public string prereqPurchase;
	public string realCurrency;
	public string realMoneyCost;
	public float realAmount;
	public uint usdAmount;
	public string icon;
	public string constructScene;
	public int constructTime;
	public string specialOfferFullpriceSku;
	public string specialOfferFormulasText;

	/// <summary>
	/// Each reward is granted under the reason "applied_" plus the sku; source and alreadySaved are
	/// passed through unchanged.
	/// </summary>
	public void ApplyProduct(UnityEngine.GameObject source, bool alreadySaved) {
		List<string> keys = new List<string>(rewards.Keys);
		for(int j = 0; j < rewards.Count; j++) {
			GameSave.GainCurrency(keys[j], rewards[keys[j]], "applied_" + sku, source, alreadySaved);
		}
	}

	public string GetCostString() {
		// Real-money items show realMoneyCost when set, otherwise cost divided by
		// StoreMenu.GetCurrencyOffset() with two decimals, e.g. 499 over 100 gives "4.99"; other
		// currencies use Utils.NumberFormat, and a cost of 0 or less shows FREE!.
		if(currency == "RM") {
			if (!string.IsNullOrEmpty(realMoneyCost))
				return realMoneyCost;
			else
				return ((float)cost / (float)StoreMenu.GetCurrencyOffset()).ToString("F2");
		} else {
			return (cost > 0) ? Utils.NumberFormat(cost) : "FREE!";
		}
	}
}
