/*
 * Serializable purchase result: applied discount and cost, granted items, the PlayFab inventory, a
 * currency dictionary, the applied currency and an error string defaulting to empty.
 */
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace Rewards
{
	[Serializable]
	public class PurchaseItemResponse {
		public float discount = 0f;
		public int appliedcost = 0;
		public List<InventoryItem> items = new List<InventoryItem>();
		public List<ItemInstance> inventory = new List<ItemInstance>();
		public Dictionary<string, int> currencies = new Dictionary<string, int>();
		public string appliedcurrency = string.Empty;
		public string error = string.Empty;
	}
}
