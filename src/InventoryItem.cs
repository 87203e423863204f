/*
 * Serializable copy of a PlayFab ItemInstance that takes its id, instance id, class, remaining
 * uses, display name, unit currency, unit price and custom data.
 */
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

[Serializable]
public class InventoryItem
{
	public InventoryItem() { }
	public InventoryItem(ItemInstance item) {
		ItemId = item.ItemId;
		ItemInstanceId = item.ItemInstanceId;
		ItemClass = item.ItemClass;
		remainingUses = item.RemainingUses;
		DisplayName = item.DisplayName;
		UnitCurrency = item.UnitCurrency;
		UnitPrice = item.UnitPrice;
		CustomData = item.CustomData;
	}

	public string ItemId;
	public string ItemInstanceId;
	public string ItemClass;
	/// <summary>
	/// The backing field is a nullable int, so this reads -1 when the source item carried no
	/// remaining-uses value.
	/// </summary>
	public int RemainingUses
	{
		get
		{
			int uses = this.remainingUses ?? -1;
			return uses;
		}
		set
		{
			this.remainingUses = value;
		}
	}
	public string DisplayName;
	public string UnitCurrency;
	public uint UnitPrice;
	public Dictionary<string, string> CustomData;
	private int? remainingUses;
}
