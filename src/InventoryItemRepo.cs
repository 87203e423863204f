/*
 * Maps string item ids to an inventory sprite and a tank prefab. Lookups scan the array and use
 * the first entry whose Id matches, and they return null when no entry matches.
 */
using UnityEngine;
using System;

[CreateAssetMenu( fileName = "InventoryItemRepo", menuName = "FishTycoon/InventoryItemRepo", order = 2 )]
public class InventoryItemRepo : ScriptableObject 
{
	[SerializeField]
	InventoryItemRepoEntry[] m_items;
	
	public Sprite GetSpriteForId( string id )
	{
		var entry = Array.Find( m_items, x=>x.Id == id );
		return (entry == null) ? null : entry.ItemSprite;
	}
	
	public GameObject GetTankPrefabForId( string id )
	{
		var entry = Array.Find( m_items, x=>x.Id == id );
		return (entry == null) ? null : entry.PrefabForTank;
	}
}


[Serializable]
public class InventoryItemRepoEntry
{
	public string Id;
	public Sprite ItemSprite;
	public GameObject PrefabForTank;
}
