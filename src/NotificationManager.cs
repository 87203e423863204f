/*
 * Holds pending messages keyed by notifier id, each stamped with an absolute server time. After
 * the game has loaded, pausing schedules an Android notification for each future message and drops
 * any whose time has passed. Start and each resume cancel every notification this class scheduled,
 * using request codes 0 up to a persisted count. They also cancel the records
 * LocalNotificationController stored under "notifications" and delete that controller's
 * PlayerPrefs keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class NotificationMessage
{
    public DateTime TimeStamp;
    public string Message;
    public string Action;
}

public class NotificationManager : MonoBehaviour
{
    const string kNotificationKey = "Notification Count";

    Dictionary<string, NotificationMessage> m_notifications = new Dictionary<string, NotificationMessage>();
    int m_notificationCount;
    private bool m_bGameLoaded = false;
    private List<LocalNotificationSave> m_oldNotifications = new List<LocalNotificationSave>();
        
    public static bool Exists()
    {
        return s_instance != null;
    }

    /// <summary>
    /// The stamp is server time plus the offset. A second message for the same notifier replaces
    /// the first.
    /// </summary>
    public static void AddNotificationMessage(string notifierId, TimeSpan timeFromNow, string message, string action)
    {
        NotificationMessage notif = new NotificationMessage();

        notif.TimeStamp = GameSystem.GetCurrentServerDateTime() + timeFromNow;
        notif.Message = message;
        notif.Action = action;


        if (s_instance.m_notifications.ContainsKey(notifierId))
        {
            s_instance.m_notifications[notifierId] = notif;
        }
        else
        {
            s_instance.m_notifications.Add(notifierId, notif);
        }
    }

    public static void ClearNotificationMessage(string notifierId)
    {
        if (s_instance.m_notifications.ContainsKey(notifierId))
        {
            s_instance.m_notifications.Remove(notifierId);
        }
    }
    
    /// <summary>
    /// SetNotification hands out request codes from 0 upward, so cancelling 0 to count-1 covers
    /// every notification scheduled since the last reset. For example, a stored count of 3 cancels
    /// codes 0, 1 and 2.
    /// </summary>
    void ResetNotifications()
    {
       if (PlayerPrefs.HasKey(kNotificationKey)) {
            m_notificationCount = PlayerPrefs.GetInt(kNotificationKey);
        } else {
            m_notificationCount = 0;
        }
        for (int i = 0; i < m_notificationCount; i++) {
            Prime31.EtceteraAndroid.cancelNotification(i);
        }
        m_notificationCount = 0;
        PlayerPrefs.SetInt(kNotificationKey, m_notificationCount);

		if (PlayerPrefs.HasKey ("notifications")) {
			string notifications = PlayerPrefs.GetString ("notifications", "[]");
			List<LocalNotificationSave> toRemove = Newtonsoft.Json.JsonConvert.DeserializeObject<List<LocalNotificationSave>>(notifications);
			if(toRemove != null) {
				foreach (LocalNotificationSave id in toRemove) {
					Prime31.EtceteraAndroid.cancelNotification(id.android_id);
				}
			}
			PlayerPrefs.DeleteKey ("notifications");
			PlayerPrefs.DeleteKey ("lastNotification");
			PlayerPrefs.DeleteKey("notificationId");
		}
        PlayerPrefs.Save();
    }

	/// <summary>
	/// Uses the current count as the request code and then saves the incremented count, so
	/// ResetNotifications can cancel it later.
	/// </summary>
	void SetNotification(int secondsFromNow, string text, string action, int badgeCount)
    {
		Prime31.EtceteraAndroid.scheduleNotification( new Prime31.AndroidNotificationConfiguration((long)secondsFromNow, text, string.Empty, string.Empty){
			soundUri = "snd_notif",
			largeIcon = string.Empty,
			smallIcon = "ic_notif",
			groupKey = "fish-tycoon-2",
			extraData = action,
			color = 1603549,
			requestCode = m_notificationCount,
		});
        m_notificationCount++;
        PlayerPrefs.SetInt(kNotificationKey, m_notificationCount);    
    }
    
    void Start()
    {
        // Runs at startup so notifications left from a previous session are cleared before new
        // ones are scheduled.
        ResetNotifications();

        EventManager.Load.GameLoaded += HandleGameLoaded;
    }

    void OnDestroy()
    {
        EventManager.Load.GameLoaded -= HandleGameLoaded;
    }   
    
    void HandleGameLoaded()
    {
        m_bGameLoaded = true;
    }

    void OnApplicationPause(bool bPaused)
    {
        // Pauses before GameLoaded are ignored, so no notifications are scheduled during loading.
        if (!m_bGameLoaded)
        {
            return;
        }
        if (!bPaused)
        {
            ResetNotifications();
        }
        else
        {
            int notificationCount = 1;

            List<string> toRemove = new List<string>();
            foreach (KeyValuePair<string, NotificationMessage> pair in s_instance.m_notifications) {
                if (GameSystem.GetCurrentServerDateTime() > pair.Value.TimeStamp) {
                    toRemove.Add(pair.Key);
                    continue;
                }
                // The remaining time is truncated to whole seconds; for example, a stamp 90.7
                // seconds ahead schedules at 90.
                SetNotification((int)(pair.Value.TimeStamp - GameSystem.GetCurrentServerDateTime()).TotalSeconds,
                                pair.Value.Message,
                                pair.Value.Action,
                                notificationCount);
                notificationCount++;
            }
            // Expired keys are removed after the loop because changing a Dictionary while
            // enumerating it throws.
            toRemove.ForEach(x => s_instance.m_notifications.Remove(x));
            PlayerPrefs.Save();
        }
    }
    
    void Awake()
    {
        s_instance = this;
    }
    
    static NotificationManager s_instance = null;
}
