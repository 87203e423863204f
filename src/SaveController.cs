using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gathers the save keys and currency balances that changed and sends them to the back-end
/// through the EventManager.Save events: PreSaveRequest, then SaveGameRequest with the changed
/// keys and SaveCurrencyRequest with the currencies whose balance moved. A save is in progress
/// until GameSaved / CurrenciesSaved (or the failure events) come back.
/// SaveGame is batched: the save goes out on a later frame, at most once every
/// k_minSecondsBetweenSaves of game time. ForceSave sends at once. Nothing is sent before the game
/// client is initiated (logged in), while a save is in progress (it goes out when that one is
/// answered), or at all once LockSave was called.
/// </summary>
public class SaveController : MonoBehaviour
{
	private const float k_minSecondsBetweenSaves = 3f;
	private const string k_blockerId = "saving";

	private static SaveController s_instance = null;

	private Dictionary<string, SaveValue> m_changedKeys = new Dictionary<string, SaveValue>();
	private Dictionary<string, SaveValue> m_sentKeys = null;
	private Dictionary<string, CurrencyValue> m_currencies = new Dictionary<string, CurrencyValue>();

	private bool m_clientInitiated = false;
	private bool m_locked = false;
	private bool m_saveRequested = false;
	private bool m_forceRequested = false;
	private bool m_waitingForGame = false;
	private bool m_waitingForCurrencies = false;
	private bool m_showingBlocker = false;
	private float m_lastSaveTime = -k_minSecondsBetweenSaves;

	public static bool Exists()
	{
		return s_instance != null;
	}

	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad(gameObject);

		EventManager.Game.GameClientInitiated += HandleGameClientInitiated;
		EventManager.Cloud.CurrenciesResponse += HandleCurrenciesResponse;
		EventManager.Save.GameSaved += HandleGameSaved;
		EventManager.Save.GameSaveFailed += HandleGameSaveFailed;
		EventManager.Save.CurrenciesSaved += HandleCurrenciesSaved;
		EventManager.Save.CurrenciesSaveFailed += HandleCurrenciesSaveFailed;
	}

	void OnDestroy()
	{
		s_instance = null;

		EventManager.Game.GameClientInitiated -= HandleGameClientInitiated;
		EventManager.Cloud.CurrenciesResponse -= HandleCurrenciesResponse;
		EventManager.Save.GameSaved -= HandleGameSaved;
		EventManager.Save.GameSaveFailed -= HandleGameSaveFailed;
		EventManager.Save.CurrenciesSaved -= HandleCurrenciesSaved;
		EventManager.Save.CurrenciesSaveFailed -= HandleCurrenciesSaveFailed;
	}

	void Update()
	{
		if (m_forceRequested || (m_saveRequested && Time.time - m_lastSaveTime >= k_minSecondsBetweenSaves))
		{
			Send();
		}
	}

	/// <summary>
	/// True from the moment a save is sent until the back-end has answered it.
	/// </summary>
	public static bool IsSaving
	{
		get { return s_instance != null && (s_instance.m_waitingForGame || s_instance.m_waitingForCurrencies); }
	}

	/// <summary>
	/// True when there are changes that a save would send.
	/// </summary>
	public static bool ShouldSave()
	{
		return s_instance != null && !s_instance.m_locked && s_instance.HasChanges();
	}

	/// <summary>
	/// Asks for a save; it goes out on a later frame, together with the other changes made until
	/// then.
	/// </summary>
	public static void SaveGame()
	{
		if (s_instance == null) return;
		s_instance.m_saveRequested = true;
	}

	/// <summary>
	/// Sends the changes now (or as soon as the save in progress is answered). With
	/// waitForReply a blocking "saving" alert stays up until the back-end answers; without it the
	/// save is silent.
	/// </summary>
	public static void ForceSave(bool waitForReply = false)
	{
		if (s_instance == null || s_instance.m_locked) return;

		if (waitForReply && s_instance.HasChanges())
		{
			s_instance.m_showingBlocker = true;
			AlertPop.ShowBlocker(k_blockerId, "Please Wait", "Saving your game, please wait...");
		}

		s_instance.m_forceRequested = true;
		s_instance.Send();
	}

	/// <summary>
	/// No save is sent any more (until the game restarts).
	/// </summary>
	public static void LockSave()
	{
		if (s_instance == null) return;
		DebugTool.Log("Saving locked");
		s_instance.m_locked = true;
	}

	public static void UpdateKey(string key, SaveValue value)
	{
		if (s_instance == null) return;
		s_instance.m_changedKeys[key] = value;
	}

	/// <summary>
	/// The local balance of a currency. With alreadySaved the server has made this change itself,
	/// so it is not sent again.
	/// </summary>
	public static void UpdateCurrency(string currency, int value, bool alreadySaved = false)
	{
		if (s_instance == null) return;

		CurrencyValue cv;
		if (!s_instance.m_currencies.TryGetValue(currency, out cv))
		{
			cv = new CurrencyValue(0, 0);
			s_instance.m_currencies.Add(currency, cv);
		}
		cv.SetValue(value, alreadySaved);
	}

	private bool HasChanges()
	{
		if (m_changedKeys.Count > 0) return true;

		foreach (CurrencyValue cv in m_currencies.Values)
		{
			if (cv.Difference != 0) return true;
		}
		return false;
	}

	private void Send()
	{
		if (m_locked || !m_clientInitiated || IsSaving) return;

		m_saveRequested = false;
		m_forceRequested = false;

		if (!HasChanges())
		{
			HideBlocker();
			return;
		}

		m_lastSaveTime = Time.time;

		// Listeners may still add keys here (GameSave stamps the save time).
		EventManager.Save.OnPreSaveRequest();

		Dictionary<string, SaveValue> keys = m_changedKeys;
		m_changedKeys = new Dictionary<string, SaveValue>();

		Dictionary<string, CurrencyValue> currencies = new Dictionary<string, CurrencyValue>();
		foreach (KeyValuePair<string, CurrencyValue> pair in m_currencies)
		{
			if (pair.Value.Difference != 0)
			{
				currencies.Add(pair.Key, pair.Value);
			}
		}

		// The flags are set before raising, as a back-end may answer inside the raise.
		m_sentKeys = keys;
		m_waitingForGame = keys.Count > 0;
		m_waitingForCurrencies = currencies.Count > 0;

		if (keys.Count > 0)
		{
			EventManager.Save.OnSaveGameRequest(keys);
		}
		if (currencies.Count > 0)
		{
			EventManager.Save.OnSaveCurrencyRequest(currencies);
		}
	}

	private void HideBlocker()
	{
		if (m_showingBlocker && !IsSaving && !m_forceRequested)
		{
			m_showingBlocker = false;
			AlertPop.Hide(k_blockerId);
		}
	}

	private void HandleGameClientInitiated()
	{
		m_clientInitiated = true;
	}

	/// <summary>
	/// A balance from the server is what the server holds: nothing of it is left to send.
	/// </summary>
	private void HandleCurrenciesResponse(Dictionary<string, int> currencies)
	{
		if (currencies == null) return;

		foreach (KeyValuePair<string, int> pair in currencies)
		{
			CurrencyValue cv;
			if (m_currencies.TryGetValue(pair.Key, out cv))
			{
				cv.SetServerValue(pair.Value);
			}
			else
			{
				m_currencies.Add(pair.Key, new CurrencyValue(pair.Value, pair.Value));
			}
		}
	}

	private void HandleGameSaved()
	{
		m_waitingForGame = false;
		m_sentKeys = null;
		HideBlocker();
	}

	/// <summary>
	/// The keys that were sent count as changed again, unless they changed since.
	/// </summary>
	private void HandleGameSaveFailed()
	{
		DebugTool.LogError("Game save failed");
		m_waitingForGame = false;
		if (m_sentKeys != null)
		{
			foreach (KeyValuePair<string, SaveValue> pair in m_sentKeys)
			{
				if (!m_changedKeys.ContainsKey(pair.Key))
				{
					m_changedKeys.Add(pair.Key, pair.Value);
				}
			}
			m_sentKeys = null;
		}
		HideBlocker();
	}

	private void HandleCurrenciesSaved()
	{
		m_waitingForCurrencies = false;
		HideBlocker();
	}

	private void HandleCurrenciesSaveFailed()
	{
		DebugTool.LogError("Currencies save failed");
		m_waitingForCurrencies = false;
		HideBlocker();
	}
}
