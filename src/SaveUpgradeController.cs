using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Answers the back-end's UpgradeGameSaveRequest: brings a save written by an older version up to
/// DataStorage.SaveVersion, then hands it to the game with Load.GameFirstLoad.
/// </summary>
public class SaveUpgradeController : MonoBehaviour
{
	private static SaveUpgradeController s_instance = null;

	public static bool Exists()
	{
		return s_instance != null;
	}

	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad(gameObject);

		EventManager.Save.UpgradeGameSaveRequest += HandleUpgradeGameSaveRequest;
	}

	void OnDestroy()
	{
		s_instance = null;

		EventManager.Save.UpgradeGameSaveRequest -= HandleUpgradeGameSaveRequest;
	}

	private void HandleUpgradeGameSaveRequest(int versionLoaded, Dictionary<string, SaveValue> data)
	{
		// Version 1 is the first save version, so there is no upgrade step yet; a save without a
		// version (0) is read as it is, and GameSave then stamps the current version.
		if (versionLoaded != DataStorage.SaveVersion)
		{
			DebugTool.Log("Save version " + versionLoaded + " loaded, current is " + DataStorage.SaveVersion);
		}

		EventManager.Load.OnGameFirstLoad(data);
	}
}
