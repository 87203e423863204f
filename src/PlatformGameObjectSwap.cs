using UnityEngine;

public class PlatformGameObjectSwap : MonoBehaviour 
{
	[SerializeField] private TinyDictionary.PlatformGameObject m_platformPrefabs;

	/// <summary>
	/// Swaps this placeholder for the current platform's prefab each time it is enabled. With no
	/// prefab for the platform, the placeholder stays.
	/// </summary>
	private void OnEnable()
	{
		// Find the prefab to instantiate
		GameObject prefab = m_platformPrefabs.GetForPlatform( TinyDictionary.PlatformGameObject.GetCurrentPlatform(), null );

		// Sanity check
		if (prefab == null)
		{
			return;
		}

		// Create a duplicate gameobject that inherits from the prefab
		GameObject newObj = Object.Instantiate( prefab );

		// Update the name, transform, and parent of the instantiated object so
		// that the game can find it where it expects to find it
		newObj.name = gameObject.name;

		// The parent is set first so that the local position, scale and rotation copied below are
		// relative to the same parent as the placeholder.
		newObj.transform.SetParent(transform.parent, true);
		newObj.transform.localPosition = transform.localPosition;
		newObj.transform.localScale = transform.localScale;
		newObj.transform.localRotation = transform.localRotation;

		// Remove this object (effectively replacing it with this new prefab object)
		Object.Destroy(gameObject);
	}
}
