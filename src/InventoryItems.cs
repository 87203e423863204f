/*
 * Acts as a singleton that loads the item repo from Resources in Awake and forwards sprite and
 * prefab lookups to it. Instance is null before Awake, and the getters depend on that load having
 * found an asset named "InventoryItemRepo".
 */
using UnityEngine;

public class InventoryItems : MonoBehaviour 
{
	static InventoryItems s_instance;
	InventoryItemRepo m_inventoryItemRepo;

	public static InventoryItems Instance { get { return s_instance; } }

	public static bool Exists()
	{
		return (s_instance != null); 
	}

	public Sprite GetSpriteForId( string id )
	{
		return m_inventoryItemRepo.GetSpriteForId(id);
	}
	
	public GameObject GetTankPrefabForId( string id )
	{
		return m_inventoryItemRepo.GetTankPrefabForId(id);
	}

	void Awake()
	{
		// The most recent Awake wins the singleton slot. Playing keeps it across scene loads.
		s_instance = this;

		if( Application.isPlaying ) 
		{
			DontDestroyOnLoad(this.gameObject);
		}

		m_inventoryItemRepo = Resources.Load<InventoryItemRepo>("InventoryItemRepo");
	}
}
