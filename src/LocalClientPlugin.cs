/*
 * Keeps the game save and the currency totals in two JSON files under
 * Application.persistentDataPath. Initialization happens once per instance, triggered by either
 * the static Initialize or the LoadingControlStarted event. It reads the save as string pairs and
 * wraps each value in a SaveValue. It then raises an upgrade request carrying the save version,
 * followed by the currency response. The save handlers merge incoming values into what is already
 * on disk, rewrite the file and raise saved and done events.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class LocalClientPlugin : MonoBehaviour
{
	static LocalClientPlugin s_instance = null;
	bool m_initialized = false;

	/// <summary>
	/// Each path is appended directly to persistentDataPath, so it keeps its leading slash.
	/// </summary>
	string m_savePath = "/data/data1.gm3s";
	string m_currencyPath = "/data/data2.gm3s";
	private MultiProgressTracker progressTracker = new MultiProgressTracker ();

	public static bool Exists ()
	{
		return s_instance != null;
	}
	
	public static void Initialize ()
	{
		if (s_instance != null)
		{
			s_instance._Initialize ();
		}
	}

	void HandleInitialize ()
	{
		_Initialize ();
	}

	void Awake ()
	{
		s_instance = this;
		DontDestroyOnLoad (gameObject);

		EventManager.Game.LoadingControlStarted += HandleInitialize;
	}

	void OnDestroy ()
	{
		EventManager.Game.LoadingControlStarted -= HandleInitialize;
		s_instance = null;
	}

	/// <summary>
	/// Whichever trigger arrives first wins. Because LoadGame raises the save and currency events
	/// before OnGameClientInitiated, listeners already have the data when the initiated signal
	/// fires.
	/// </summary>
	void _Initialize ()
	{
		if (m_initialized)
		{
			return;
		}
		m_initialized = true;

		LoadGame ();
		EventManager.Game.OnGameClientInitiated ();
	}

	/// <summary>
	/// A missing file yields an empty dictionary. JSON that fails to parse is logged and null is
	/// returned.
	/// </summary>
	Dictionary<string, string> GetSaveFromLocal ()
	{
		string absolutePath = Application.persistentDataPath + m_savePath;
		if (!System.IO.File.Exists (absolutePath))
		{
			return new Dictionary<string, string>();
		}

		string result = System.IO.File.ReadAllText (absolutePath, System.Text.Encoding.UTF8);

		Dictionary<string,string> save = null;
		try
		{
			save = JsonConvert.DeserializeObject<Dictionary<string,string>> (result);
		}
		catch (System.Exception e)
		{
			DebugTool.LogError(e.ToString());
		}
		return save;
	}

	Dictionary<string, int> GetCurrenciesFromLocal ()
	{
		string absolutePath = Application.persistentDataPath + m_currencyPath;
		if (!System.IO.File.Exists (absolutePath))
		{
			return new Dictionary<string, int>();
		}

		string result = System.IO.File.ReadAllText (absolutePath, System.Text.Encoding.UTF8);

		Dictionary<string,int> save = null;
		try
		{
			save = JsonConvert.DeserializeObject<Dictionary<string,int>> (result);
		}
		catch (System.Exception e)
		{
			DebugTool.LogError(e.ToString());
		}
		return save;
	}

	void LoadGame ()
	{
		Dictionary<string, string> save = GetSaveFromLocal ();
		Dictionary<string, int> currencies = GetCurrenciesFromLocal ();
		Dictionary<string, SaveValue> saveValues = new Dictionary<string, SaveValue> ();
		
		List<string> keys = new List<string> (save.Keys);
		SaveValue currentValue = null;
		
		for (int i = 0; i < keys.Count; i++)
		{
			currentValue = new SaveValue (save[keys[i]], false, false);
			saveValues.Add (keys[i], currentValue);
		}
		
		// The version comes from the file's "saveVersion" entry, read through GetInt. An empty or
		// keyless save falls back to DataStorage.SaveVersion.
		int saveVersion = DataStorage.SaveVersion;
		if (saveValues.ContainsKey ("saveVersion"))
		{
			saveVersion = saveValues ["saveVersion"].GetInt ();
		}
		
		EventManager.Save.OnUpgradeGameSaveRequest (saveVersion, saveValues);
		EventManager.Cloud.OnCurrenciesResponse (currencies);
	}

	/// <summary>
	/// Forwards one currency amount unchanged as an OnCurrencyUpdated event.
	/// </summary>
	void HandleCurrencyLoad (string key, int amount)
	{
		EventManager.System.OnCurrencyUpdated (key, amount);
	}

	/// <summary>
	/// Merges rather than replaces: keys absent from data keep their stored value. For example,
	/// file {a:"1", b:"2"} plus data {b:"3"} is written as {a:"1", b:"3"}.
	/// </summary>
	void HandleSaveRequest (Dictionary<string, SaveValue> data)
	{
		progressTracker.SetupNewQueries (1);
		progressTracker.StartQuery (1);
		Dictionary<string, string> save = GetSaveFromLocal ();

		List<string> keys = new List<string> (data.Keys);

		for (int i = 0; i < keys.Count; i++)
		{
			if (save.ContainsKey(keys[i])) {
				save[keys[i]] = data[keys[i]].StringValue;
			} else {
				save.Add(keys[i], data[keys[i]].StringValue);
			}
		}

		string absolutePath = Application.persistentDataPath + m_savePath;
		string result = JsonConvert.SerializeObject (save);

		if (System.IO.File.Exists (absolutePath))
		{
			System.IO.File.Delete (absolutePath);
		}
		System.IO.File.WriteAllText (absolutePath, result, System.Text.Encoding.UTF8);
		progressTracker.FinishQuery (1);

		// Each save path raises its own saved event and then OnGameSaveDone, so a listener gets
		// one done event per file written.
		EventManager.Save.OnGameSaved ();
		EventManager.Save.OnGameSaveDone ();
	}

	/// <summary>
	/// Same merge as HandleSaveRequest but for integer totals. Each written entry also has Saving()
	/// called on it after its value is copied.
	/// </summary>
	void HandleCurrenciesSaveRequest (Dictionary<string, CurrencyValue> data)
	{
		progressTracker.SetupNewQueries (1);
		progressTracker.StartQuery (1);
		Dictionary<string, int> currencies = GetCurrenciesFromLocal ();
		
		List<string> keys = new List<string> (data.Keys);
		CurrencyValue cur = null;
		for (int i = 0; i < keys.Count; i++)
		{
			cur = data[keys[i]];
			if (currencies.ContainsKey(keys[i])) {
				currencies[keys[i]] = cur.Value;
			} else {
				currencies[keys[i]] = cur.Value;
			}
			cur.Saving();
		}
		
		string absolutePath = Application.persistentDataPath + m_currencyPath;
		string result = JsonConvert.SerializeObject (currencies);
		
		if (System.IO.File.Exists (absolutePath))
		{
			System.IO.File.Delete (absolutePath);
		}
		System.IO.File.WriteAllText (absolutePath, result, System.Text.Encoding.UTF8);
		progressTracker.FinishQuery (1);
		
		EventManager.Save.OnCurrenciesSaved ();
		EventManager.Save.OnGameSaveDone ();
	}
}
