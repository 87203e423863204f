/*
 * Schedules and cancels Android local notifications through EtceteraAndroid, built from registered
 * definitions. Definitions can be read from catalog items' custom JSON. Each scheduled
 * notification becomes a saved record whose UniqueID is both its extraData and the id sent to
 * cloud script. Records and an incrementing request code persist in PlayerPrefs. On resume the
 * controller cancels everything after a short delay. On pause it schedules every autoTrigger
 * definition and sends the newly collected ids as "AddNotificationList". An opened notification is
 * matched to its record and reported as "NotificationOpened"; the cloud response then raises the
 * opened event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using Prime31;

[System.Serializable]
public class LocalNotificationResponse {
	public bool success = false;
	public List<ItemInstance> inventory = new List<ItemInstance>();
	public Dictionary<string, int> currencies = new Dictionary<string, int>();
	public string id = string.Empty;
	public string error = string.Empty;
}

[System.Serializable]
public class LocalNotificationDefinition {
	public string id = string.Empty;
	public string title = string.Empty;
	public string message = string.Empty;
	public string ticker = string.Empty;
	public long inSeconds = 0;
	public bool autoTrigger = false;
	public string sound = string.Empty;
	public string icon = string.Empty;
	public string largeIcon = string.Empty;

	public LocalNotificationDefinition () {}
	/// <summary>
	/// Fields come from the item's CustomData JSON. An empty id, title or message falls back to
	/// ItemId, DisplayName or Description. Ticker and largeIcon are not copied and stay empty.
	/// </summary>
	public LocalNotificationDefinition (CatalogItem item) {
		LocalNotificationDefinition def = JsonConvert.DeserializeObject<LocalNotificationDefinition>(item.CustomData);
		
		if(string.IsNullOrEmpty(def.id))
			this.id = item.ItemId;
		else
			this.id = def.id;

		if(string.IsNullOrEmpty(def.title))
			this.title = item.DisplayName;
		else
			this.title = def.title;

		if(string.IsNullOrEmpty(def.message))
			this.message = item.Description;
		else
			this.message = def.message;

		this.sound = def.sound;
		this.icon = def.icon;
		this.inSeconds = def.inSeconds;
		this.autoTrigger = def.autoTrigger;
	}

	/// <summary>
	/// A seconds value of zero or less uses inSeconds; for example inSeconds 3600 with seconds 0
	/// gives 3600, while seconds 60 gives 60. An empty ticker falls back to message, and empty
	/// sound or icon falls back to the fixed resource names. Each call consumes a request code from
	/// the controller, or gets -1 when none exists.
	/// </summary>
	public AndroidNotificationConfiguration GetAndroidNotification (string extraData, long seconds = 0) {
		AndroidNotificationConfiguration not = null;
		if(seconds <= 0) {
			not = new AndroidNotificationConfiguration(inSeconds, title, message, string.IsNullOrEmpty(ticker) ? message : ticker);
		} else {
			not = new AndroidNotificationConfiguration(seconds, title, message, string.IsNullOrEmpty(ticker) ? message : ticker);
		}
		if(string.IsNullOrEmpty(sound)) {
			not.soundUri = "snd_notif";
		} else {
			not.soundUri = sound;
		}
		if(string.IsNullOrEmpty(this.icon)) {
			not.largeIcon = largeIcon;
			not.smallIcon = "ic_notif";
		} else {
			not.largeIcon = largeIcon;
			not.smallIcon = this.icon;
		}
		not.groupKey = "fish-tycoon-2";
		not.extraData = extraData;
		not.color = 1603549;
		not.requestCode = LocalNotificationController.GrabNotificationID();
		return not;
	}
}

[System.Serializable]
public class LocalNotificationSave {
	public string id = string.Empty;
	public System.DateTime triggerAt = new System.DateTime(0);
	public int android_id = 0;

	public LocalNotificationSave () {}
	public LocalNotificationSave (string id) {
		this.id = id;
	}

	[JsonIgnore]
	public string UniqueID {
		get {
			return (id + "^" + triggerAt.ToShortDateString () + "@" + triggerAt.ToLongTimeString ()).Replace(" ", string.Empty);
		}
	}

	public void SetTime(long seconds) {
		// The trigger time is based on server time, not the device clock.
		this.triggerAt = GameSystem.GetCurrentServerDateTime ().AddSeconds(seconds);
	}
}

public class LocalNotificationController : MonoBehaviour {
	static LocalNotificationController s_instance = null;
	/// <summary>
	/// Persisted under "notificationId" and set back to 0 by CancelAllNotifications.
	/// </summary>
	int m_notificationId = 0;
	bool m_ready = false;
	Coroutine m_waitToClear = null;
	Coroutine m_clearThenSend = null;
	List<LocalNotificationDefinition> m_definitions = new List<LocalNotificationDefinition>();
	List<LocalNotificationSave> m_notifications = new List<LocalNotificationSave>();
	string m_lastOpenedID = string.Empty;
	/// <summary>
	/// UniqueIDs scheduled since the last AddNotificationCloudScript. CancelAllNotifications
	/// discards them unsent.
	/// </summary>
	List<string> m_toSend = new List<string>();

	public static bool Exists() {
		return s_instance != null;
	}

	/// <summary>
	/// Returns the current value and saves the incremented one, so request codes continue across
	/// launches. For example, a stored 5 returns 5 and stores 6.
	/// </summary>
	public static int GrabNotificationID() {
		if(s_instance == null)
			return -1;
		int n = s_instance.m_notificationId;
		s_instance.m_notificationId ++;
		PlayerPrefs.SetInt("notificationId", s_instance.m_notificationId);
		return n;
	}

	void Awake () {
		s_instance = this;

		// Persisted so that reopening the same notification after a restart is ignored.
		this.m_lastOpenedID = PlayerPrefs.GetString("lastNotification", string.Empty);
		// The "[]" default deserializes to an empty list when nothing is stored.
		string notifications = PlayerPrefs.GetString("notifications", "[]");
		DebugTool.Log("Loaded notifications: " + notifications);
		this.m_notifications = JsonConvert.DeserializeObject<List<LocalNotificationSave>>(notifications);

		EventManager.Cloud.CloudScriptResponse += HandleCloudScriptResponse;
		DontDestroyOnLoad (gameObject);
		this.m_notificationId = PlayerPrefs.GetInt("notificationId", 0);

		EventManager.Load.GameLoaded += HandleGameStarted;
	}

	void OnEnable () {
		EtceteraAndroidManager.notificationReceivedEvent += HandleNotificationExtras;
	}

	void OnDisable () {
		EtceteraAndroidManager.notificationReceivedEvent -= HandleNotificationExtras;
	}

	void OnDestroy () {
		EventManager.Load.GameLoaded -= HandleGameStarted;
		EventManager.Cloud.CloudScriptResponse -= HandleCloudScriptResponse;

		s_instance = null;
	}

	/// <summary>
	/// Resume handling in OnApplicationPause waits for this flag. A notification that launched the
	/// app is checked here, then all notifications are cleared after a delay.
	/// </summary>
	void HandleGameStarted() {
		m_ready = true;
		EtceteraAndroid.checkForNotifications();
		m_waitToClear = StartCoroutine (waitToClear ());
	}

	/// <summary>
	/// Definitions are unique by id. A duplicate replaces the existing one only when replace is
	/// set, otherwise it is skipped. Definitions added before the controller exists are discarded.
	/// </summary>
	public static void AddNotificationDefinition(LocalNotificationDefinition def, bool replace = false) {
		if(def == null)
			return;

		if(s_instance == null) {
			DebugTool.LogError ("Trying to add notification definition before our local notification controller exists.\nDefinition " + def.id + ": " + def.title + " will be discarded." );
			return;
		}

		for (int i = 0; i < s_instance.m_definitions.Count; i++) {
			if(s_instance.m_definitions[i].id == def.id) {
				if(replace) {
					DebugTool.Log("<color=yellow>Local Notification</color> " + def.id + ": " + def.title + " already loaded, replacing");
					s_instance.m_definitions[i] = def;
					return;
				} else {
					DebugTool.Log("<color=red>Local Notification</color> " + def.id + ": " + def.title + " already loaded, skipping");
					return;
				}
			}
		}
		s_instance.m_definitions.Add(def);
		DebugTool.Log ("<color=green>Local Notification</color> " + def.id + ": " + def.title + " added.");
	}

	public static LocalNotificationDefinition GetDef(string id) {
		if(s_instance == null)
			return null;
		return s_instance.InternalGetDef(id);
	}

	public static void ScheduleNotification(string id, long seconds = 0) {
		if(s_instance == null)
			return;

		LocalNotificationDefinition def = s_instance.InternalGetDef(id);
		if(def == null) {
			DebugTool.Log("<color=red>Local Notification</color> " + id + " is an invalid id.");
			return;
		}
		ScheduleNotification(def, seconds);
	}

	/// <summary>
	/// The full record list is rewritten to PlayerPrefs on every schedule.
	/// </summary>
	public static void ScheduleNotification(LocalNotificationDefinition def, long seconds = 0) {
		if(s_instance == null || def == null)
			return;

		LocalNotificationSave saveDef = s_instance.InternalScheduleNotification(def, seconds);
		s_instance.m_notifications.Add(saveDef);
		PlayerPrefs.SetString("notifications", JsonConvert.SerializeObject(s_instance.m_notifications));
	}

	public static void CancelNotification(LocalNotificationDefinition def) {
		if(s_instance == null || def == null)
			return;
		CancelNotification(def.id);
	}

	/// <summary>
	/// Iterates backwards so RemoveAt does not skip entries. Every record with this id is cancelled
	/// on the device and raises a canceled event. All their UniqueIDs go to cloud script in one
	/// "ClearNotification" request, even when the list is empty.
	/// </summary>
	public static void CancelNotification(string id) {
		if(s_instance == null)
			return;

		List<string> toCancel = new List<string>();

		for (int i = s_instance.m_notifications.Count - 1; i >= 0; i--) {
			if(s_instance.m_notifications[i].id == id) {
				EtceteraAndroid.cancelNotification(s_instance.m_notifications[i].android_id);
				toCancel.Add (s_instance.m_notifications[i].UniqueID);
				EventManager.System.OnLocalNotificationCanceled( s_instance.InternalGetDef(id) );
				s_instance.m_notifications.RemoveAt(i);
			}
		}
		EventManager.Cloud.OnCloudScriptRequest ("ClearNotification", toCancel);
		PlayerPrefs.SetString("notifications", JsonConvert.SerializeObject(s_instance.m_notifications));
	}

	/// <summary>
	/// Clears m_toSend first, so ids scheduled but not yet sent are dropped. The request-code
	/// counter also restarts at 0.
	/// </summary>
	public static void CancelAllNotifications() {
		if(s_instance == null)
			return;

		s_instance.m_toSend = new List<string>();
		List<string> toCancel = new List<string>();
		for (int i = s_instance.m_notifications.Count - 1; i >= 0; i--) {
			EtceteraAndroid.cancelNotification(s_instance.m_notifications[i].android_id);
			toCancel.Add (s_instance.m_notifications[i].UniqueID);
			EventManager.System.OnLocalNotificationCanceled( s_instance.InternalGetDef(s_instance.m_notifications[i].id) );
		}

		EventManager.System.OnLocalNotificationAllCanceled();
		s_instance.m_notifications.Clear();
		EventManager.Cloud.OnCloudScriptRequest ("ClearNotification", toCancel);
		PlayerPrefs.SetString("notifications", JsonConvert.SerializeObject(s_instance.m_notifications));
		s_instance.m_notificationId = 0;
		PlayerPrefs.SetInt("notificationId", s_instance.m_notificationId);
	}

	LocalNotificationDefinition InternalGetDef(string id) {
		for (int i = 0; i < m_definitions.Count; i++) {
			if(m_definitions[i].id == id)
				return m_definitions[i];
		}

		return null;
	}

	/// <summary>
	/// SetTime runs before UniqueID is read, so the extraData carries the trigger time. The id
	/// EtceteraAndroid returns is stored as android_id for later cancellation.
	/// </summary>
	LocalNotificationSave InternalScheduleNotification(LocalNotificationDefinition def, long seconds = 0) {
		DebugTool.Log ("<color=cyan>Local Notification</color> " + def.id + ": " + def.title + " is being scheduled. At: " + System.DateTime.Now.ToShortDateString() + "@" + System.DateTime.Now.ToShortTimeString() + " (" + (seconds <= 0 ? def.inSeconds : seconds) + ")");
		LocalNotificationSave notification = new LocalNotificationSave(def.id);

		if(seconds <= 0)
			notification.SetTime(def.inSeconds);
		else
			notification.SetTime(seconds);

		int notificationId = EtceteraAndroid.scheduleNotification(def.GetAndroidNotification(notification.UniqueID, seconds));

		notification.android_id = notificationId;

		this.m_toSend.Add(notification.UniqueID);
		EventManager.System.OnLocalNotificationScheduled (def, seconds <= 0 ? def.inSeconds : seconds);
		return notification;
	}

	/// <summary>
	/// If a pause arrives while the delayed clear from the last resume is still pending, that clear
	/// is replaced by clearThenSend. clearThenSend cancels immediately, then reschedules. Otherwise
	/// the auto-trigger definitions are scheduled and sent right away.
	/// </summary>
	void OnApplicationPause (bool pause) {
		// Game resumed
		if(!pause) {
			if(m_ready) {
				EtceteraAndroid.checkForNotifications();
				if(m_clearThenSend != null) {
					StopCoroutine (m_clearThenSend);
					m_clearThenSend = null;
				}
				m_waitToClear = StartCoroutine(waitToClear());
			}
		// Game Paused
		} else {
			if(m_waitToClear != null) {
				StopCoroutine (m_waitToClear);
				m_waitToClear = null;
				m_clearThenSend = StartCoroutine (clearThenSend());
			} else {
				for (int i = 0; i < m_definitions.Count; i++) {
					if(m_definitions[i].autoTrigger) {
						ScheduleNotification (m_definitions[i]);
					}
				}
				AddNotificationCloudScript();
			}
		}
	}

	/// <summary>
	/// Waits for the end of the frame plus one second before cancelling. Setting m_waitToClear to
	/// null marks completion, which the pause branch checks.
	/// </summary>
	IEnumerator waitToClear () {
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(1);
		CancelAllNotifications ();
		m_waitToClear = null;
	}

	/// <summary>
	/// Cancelling first empties m_toSend, so the "AddNotificationList" request carries only the ids
	/// scheduled after the delay.
	/// </summary>
	IEnumerator clearThenSend () {
		CancelAllNotifications ();
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(1);

		for (int i = 0; i < m_definitions.Count; i++) {
			if(m_definitions[i].autoTrigger) {
				ScheduleNotification (m_definitions[i]);
			}
		}
		AddNotificationCloudScript();
		m_clearThenSend = null;
	}

	void HandleNotificationExtras (string extraData) {
		DebugTool.Log("Local Notification extra: " + extraData);
		// The last handled extra is persisted, so the same notification is acted on only once.
		if(extraData == m_lastOpenedID)
			return;

		m_lastOpenedID = extraData;
		PlayerPrefs.SetString("lastNotification", m_lastOpenedID);

		LocalNotificationSave not = null;
		for (int i = 0; i < m_notifications.Count; i++) {
			if(m_notifications[i].UniqueID == extraData) {
				not = m_notifications[i];
				break;
			}
		}
		// Without a saved record the definition id is taken from the text before "^", and the
		// opened event is raised locally with no cloud request.
		if(not == null) {
			DebugTool.Log ("<color=red>Local Notification</color>'s source does not appear to have been saved! Cannot reward. extraData: " + extraData + "\nattempting to grab def id...");
			string[] parts = extraData.Split(new char[] { '^' });
			if(parts != null && parts.Length > 0) {
				string id = parts[0];
				EventManager.System.OnLocalNotificationOpened(InternalGetDef(id));
			}
			return;
		}
		// The opened event for a matched record comes later, from HandleCloudScriptResponse.
		EventManager.Cloud.OnCloudScriptRequest ("NotificationOpened", not.UniqueID);
	}

	void HandleNotificationExtrasIOS (System.Collections.IDictionary notification) {
		UnityEngine.Debug.Log("****** HandleNotificationExtrasIOS");
		Prime31.Utils.logObject(notification);
	}

	/// <summary>
	/// Only a string argument is handled. Its definition id is the part before "^", and the
	/// looked-up definition may be null if that id was never registered.
	/// </summary>
	void HandleCloudScriptResponse (string function, object arguments) {
		if(function == "NotificationOpened") {
			string id = arguments as string;
			if( id != null) {
				string[] parts = (arguments as string).Split(new char[] {'^'});
				if(parts != null && parts.Length > 0) {
					EventManager.System.OnLocalNotificationOpened(InternalGetDef(parts[0]));
				}
			}
		}
	}

	public static void AddNotificationCloudScript() {
		if(s_instance == null)
			return;
		// The list is sent and replaced only when it has entries, so no empty request is made.
		if(s_instance.m_toSend.Count > 0) {
			EventManager.Cloud.OnCloudScriptRequest ("AddNotificationList", s_instance.m_toSend);
			s_instance.m_toSend = new List<string>();
		}
	}
}
