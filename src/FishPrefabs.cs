/*
 * Acts as a scene singleton that serves fish part prefabs and fin placement data. Each part getter
 * picks the sprite repo or the UI repo by PrefabType and forwards the type and frame indices.
 * GetFinFrame walks from the fish to the fin to the frame in the editor data. Instance is assigned
 * in Start, so it is null before then, and Exists lets callers check this.
 */
using UnityEngine;
using System;


public class FishPrefabs : MonoBehaviour 
{
	public enum PrefabType
	{
		Sprite,
		Image
	}

	[SerializeField]
	FishPrefabsRepo m_fishPrefabsRepo;
	
	[SerializeField]
	FishPrefabsRepo m_uiFishPrefabsRepo;


	[SerializeField]
	FishEditorData m_fishData;

	static FishPrefabs m_instance;
	public static FishPrefabs Instance { get { return m_instance; } }


	public static bool Exists()
	{
		return (m_instance != null); 
	}

	public GameObject GetBody( int typeIndex, int frameIndex, PrefabType prefabType )
	{
		FishPrefabsRepo fishPrefabsRepo = GetFishPrefabsRepo(prefabType);
		return fishPrefabsRepo.GetBody( typeIndex, frameIndex );
	}
	
	public GameObject GetTopFin( int typeIndex, int frameIndex, PrefabType prefabType )
	{
		FishPrefabsRepo fishPrefabsRepo = GetFishPrefabsRepo(prefabType);
		return fishPrefabsRepo.GetTopFin( typeIndex, frameIndex );
	}
	
	public GameObject GetBottomFin( int typeIndex, int frameIndex, PrefabType prefabType )
	{
		FishPrefabsRepo fishPrefabsRepo = GetFishPrefabsRepo(prefabType);
		return fishPrefabsRepo.GetBottomFin( typeIndex, frameIndex );
	}
	
	public GameObject GetSideFin( int typeIndex, int frameIndex, PrefabType prefabType )
	{
		FishPrefabsRepo fishPrefabsRepo = GetFishPrefabsRepo(prefabType);
		return fishPrefabsRepo.GetSideFin( typeIndex, frameIndex );
	}
	
	public GameObject GetTail( int typeIndex, int frameIndex, PrefabType prefabType )
	{
		FishPrefabsRepo fishPrefabsRepo = GetFishPrefabsRepo(prefabType);
		return fishPrefabsRepo.GetTail( typeIndex, frameIndex );
	}
	
	public FishEditorFinFrame GetFinFrame( string bodyName, string finName, int frameNum )
	{
		FishEditorFish fish = m_fishData.GetFish(bodyName);
		
		// Any missing fish, missing fin or out-of-range frame number gives null, so callers must
		// check the result.
		if( fish == null )
			return null;
			
		FishEditorFin fin = fish.GetFin(finName);
		
		if( fin == null )
			return null;
		
		if( frameNum < 0 || frameNum >= fin.Frames.Count )
			return null;
			
		return fin.Frames[frameNum];
	}

	void Start()
	{
		// The last instance to run Start replaces any earlier one. DontDestroyOnLoad keeps it
		// across scene loads while playing.
		m_instance = this;

		if( Application.isPlaying ) 
		{
			DontDestroyOnLoad(this.gameObject);
		}
	}

	FishPrefabsRepo GetFishPrefabsRepo( PrefabType prefabType )
	{
		switch( prefabType )
		{
		case PrefabType.Sprite:
			return m_fishPrefabsRepo;
		case PrefabType.Image:
			return m_uiFishPrefabsRepo;
		}

		// Default
		return m_fishPrefabsRepo;
	}
}
