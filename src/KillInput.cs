/*
 * Deactivates the listed input objects while this component is enabled and reactivates them when
 * it is disabled or destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class KillInput : MonoBehaviour
{
	public GameObject[] InputGameObjects;
	// Use this for initialization
	void Start () 
	{
		for (int i=0; i<InputGameObjects.Length; i++)
		{
			InputGameObjects[i].SetActive(false);
		}
	}

	void OnEnable()
	{
		for (int i=0; i<InputGameObjects.Length; i++)
		{
			InputGameObjects[i].SetActive(false);
		}
	}

	void OnDisable()
	{
		for (int i=0; i<InputGameObjects.Length; i++)
		{
			InputGameObjects[i].SetActive(true);
		}
	}

	void OnDestroy()
	{
		for (int i=0; i<InputGameObjects.Length; i++)
		{
			// Entries may already be destroyed during teardown, so they are checked first.
			if (InputGameObjects[i] != null)
			{
				InputGameObjects[i].SetActive(true);
			}
		}
	}
}
