// Stand-in for Prime31 Etcetera for Android: device alert dialogs, local notifications, review prompt.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    /// <summary>An alert on screen: its title, message and button labels (button 1 first).</summary>
    public class AndroidAlert
    {
        public string Title;
        public string Message;
        public List<string> Buttons = new List<string>();
    }

    /// <summary>A notification as scheduled.</summary>
    public class ScheduledNotification
    {
        public int Id;
        public AndroidNotificationConfiguration Config;
        public long SecondsFromNow;
    }

    public static class EtceteraAndroid
    {
        /// <summary>What the game asked of the device, one line per call (tests read it).</summary>
        public static List<string> Recorded = new List<string>();
        /// <summary>The alert waiting for an answer, or null.</summary>
        public static AndroidAlert OpenAlert { get; private set; }
        public static List<ScheduledNotification> Notifications = new List<ScheduledNotification>();

        static int s_nextId = 1000;

        static void Record(string line)
        {
            Recorded.Add(line);
            Debug.Log("[Etcetera] " + line);
        }

        public static void Reset()
        {
            Recorded.Clear();
            Notifications.Clear();
            OpenAlert = null;
        }

        public static void showAlert(string title, string message, string positiveButton)
        {
            showAlert(title, message, positiveButton, null);
        }

        public static void showAlert(string title, string message, string positiveButton, string negativeButton)
        {
            AndroidAlert alert = new AndroidAlert { Title = title, Message = message };
            alert.Buttons.Add(positiveButton);
            if (!string.IsNullOrEmpty(negativeButton)) alert.Buttons.Add(negativeButton);
            OpenAlert = alert;
            Record("showAlert " + title + " | " + string.Join(" | ", alert.Buttons));
            Console.WriteLine("=== " + title + " ===");
            Console.WriteLine(message);
            for (int i = 0; i < alert.Buttons.Count; i++)
                Console.WriteLine("  " + (i + 1) + ") " + alert.Buttons[i]);
            Console.WriteLine("Answer with a button number.");
        }

        /// <summary>
        /// The player taps button number <paramref name="buttonNumber"/> (1-based) of the open alert:
        /// the alert closes and alertButtonClickedEvent carries that button's label. False when no
        /// alert is open or there is no such button.
        /// </summary>
        public static bool AnswerAlert(int buttonNumber)
        {
            AndroidAlert alert = OpenAlert;
            if (alert == null || buttonNumber < 1 || buttonNumber > alert.Buttons.Count) return false;
            OpenAlert = null;
            Record("alert answered " + buttonNumber + " " + alert.Buttons[buttonNumber - 1]);
            EtceteraAndroidManager.RaiseAlertButtonClicked(alert.Buttons[buttonNumber - 1]);
            return true;
        }

        /// <summary>The player dismisses the open alert (back button): alertCancelledEvent.</summary>
        public static bool CancelAlert()
        {
            if (OpenAlert == null) return false;
            OpenAlert = null;
            Record("alert cancelled");
            EtceteraAndroidManager.RaiseAlertCancelled();
            return true;
        }

        public static void askForReviewNow(string title, string message)
        {
            Record("askForReviewNow " + title + " | " + message);
        }

        /// <summary>Returns the request code; scheduling the same code again replaces the earlier one.</summary>
        public static int scheduleNotification(AndroidNotificationConfiguration config)
        {
            int id = config.requestCode >= 0 ? config.requestCode : s_nextId++;
            Notifications.RemoveAll(n => n.Id == id);
            Notifications.Add(new ScheduledNotification
            {
                Id = id,
                Config = config,
                SecondsFromNow = config.secondsFromNow,
            });
            Record("scheduleNotification " + id + " in " + config.secondsFromNow + "s " + config.title + " | " + config.subtitle + " | " + config.extraData);
            return id;
        }

        public static void cancelNotification(int notificationId)
        {
            if (Notifications.RemoveAll(n => n.Id == notificationId) > 0)
                Record("cancelNotification " + notificationId);
        }

        /// <summary>The app was not opened from a notification here, so there is none to report.</summary>
        public static void checkForNotifications()
        {
        }
    }

    public class EtceteraAndroidManager
    {
        public static event Action<string> alertButtonClickedEvent;
        public static event Action alertCancelledEvent;
        public static event Action<string> notificationReceivedEvent;

        internal static void RaiseAlertButtonClicked(string label) { if (alertButtonClickedEvent != null) alertButtonClickedEvent(label); }
        internal static void RaiseAlertCancelled() { if (alertCancelledEvent != null) alertCancelledEvent(); }
    }

    public class AndroidNotificationConfiguration
    {
        public long secondsFromNow;
        public string title;
        public string subtitle;
        public string extraData;
        public string soundUri;
        public string smallIcon;
        public string largeIcon;
        public string groupKey;
        public int color;
        public int requestCode = -1;

        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow;
            this.title = title;
            this.subtitle = subtitle;
        }
    }

    public static class Utils
    {
        public static void logObject(IDictionary dict)
        {
            if (dict == null) { Debug.Log("null"); return; }
            foreach (DictionaryEntry e in dict) Debug.Log(e.Key + ": " + e.Value);
        }
    }
}
