/*
 * Holds prefab arrays for fish bodies, fins and tails, grouped per fish type. Entries are found by
 * their TypeIndex field, not by their position in the Fish array, and Array.Find returns the first
 * entry that matches. Each getter returns null for a negative type, an unknown type, or a frame
 * index at or past the end of the requested part array.
 */
using UnityEngine;
using System;

[CreateAssetMenu( fileName = "FishPrefabs", menuName = "FishTycoon/FishPrefabs", order = 1 )]
public class FishPrefabsRepo : ScriptableObject 
{
	public FishPrefabsRepoEntry[] Fish;
	
	public GameObject GetBody( int typeIndex, int frameIndex )
	{
		if( typeIndex < 0 )
			return null;

		FishPrefabsRepoEntry entry = GetEntryForIndex( typeIndex );

		// Each part array is checked separately, so a type can have frames for bodies but fewer,
		// or none, for a given fin.
		if( entry == null || frameIndex >= entry.Bodies.Length )
			return null;

		return entry.Bodies[ frameIndex ];
	} 
	
	public GameObject GetTopFin( int typeIndex, int frameIndex )
	{
		if( typeIndex < 0 )
			return null;

		FishPrefabsRepoEntry entry = GetEntryForIndex( typeIndex );

		if( entry == null || frameIndex >= entry.TopFins.Length )
			return null;

		return entry.TopFins[ frameIndex ];
	}
	
	public GameObject GetBottomFin( int typeIndex, int frameIndex )
	{
		if( typeIndex < 0 )
			return null;

		FishPrefabsRepoEntry entry = GetEntryForIndex( typeIndex );

		if( entry == null || frameIndex >= entry.BottomFins.Length )
			return null;

		return entry.BottomFins[ frameIndex ];
	}
	
	public GameObject GetSideFin( int typeIndex, int frameIndex )
	{
		if( typeIndex < 0 )
			return null;

		FishPrefabsRepoEntry entry = GetEntryForIndex( typeIndex );

		if( entry == null || frameIndex >= entry.SideFins.Length )
			return null;

		return entry.SideFins[ frameIndex ];
	}
	
	public GameObject GetTail( int typeIndex, int frameIndex )
	{
		if( typeIndex < 0 )
			return null;

		FishPrefabsRepoEntry entry = GetEntryForIndex( typeIndex );

		if( entry == null || frameIndex >= entry.Tails.Length )
			return null;
			
		return entry.Tails[ frameIndex ];
	}
	
	FishPrefabsRepoEntry GetEntryForIndex( int typeIndex )
	{
		// For example, TypeIndex 7 may sit at Fish[0]. If two entries share a TypeIndex, only the
		// first is ever used.
		return Array.Find( Fish, x => x.TypeIndex == typeIndex );
	}
}


[Serializable]
public class FishPrefabsRepoEntry
{
	public string FishName;
	public int TypeIndex;

	public GameObject[] Bodies;
	public GameObject[] TopFins;
	public GameObject[] BottomFins;
	public GameObject[] SideFins;
	public GameObject[] Tails;
}
