/*
 * Clears the running game and restarts it from the loading scene. Start destroys every root object
 * except itself and any named "Main Camera", removes an alert popup if one exists, and unloads
 * unused assets. A coroutine then waits one second and loads the "Loading" scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResetGame : MonoBehaviour
{
	private bool startReset;

	// use this for initialization
	void Start()
	{
		DebugTool.Log("<color=red>GAME RESET</color>");
		GameObject[] rootObjects = FindObjectsOfType<GameObject>();

		List<GameObject> objectsToDestroy = new List<GameObject>();
		
		//look for whats not in the offline scene
		for (int i = 0; i < rootObjects.Length; i++){
			// Only root objects are collected, since destroying a root also destroys its children;
			// objects kept across scene loads are roots too, so they are removed as well.
			if (rootObjects[i] != null && rootObjects[i].transform.parent == null && rootObjects[i] != gameObject && rootObjects[i].name != "Main Camera"){
				objectsToDestroy.Add(rootObjects[i]);
			}
		}
		
		//Destroy what wasnt in the Offline scene
		for (int i = 0; i < objectsToDestroy.Count; i++){
			if (objectsToDestroy[i] != null){
				Destroy(objectsToDestroy[i]);
			}
		}
        
        if (AlertPop.Exists())
        {
            AlertPop.Destroy();
        }
        rootObjects = null;
		objectsToDestroy.Clear();
        objectsToDestroy = null;
        Resources.UnloadUnusedAssets();

		startReset = true;
		StartCoroutine(_WaitToReset());
    }

	IEnumerator _WaitToReset()
	{
        startReset = false;
		// Destroy takes effect at the end of the frame, so the one-second wait puts the scene load
		// after all removals.
		yield return new WaitForSeconds(1f);

		UnityEngine.SceneManagement.SceneManager.LoadScene("Loading");
	}
}
