using System;
using UnityEngine;
using PlayFab.Json;

/// <summary>
/// Drives the hourly shell reward: waits an hour after the last collection, shows the shell, grants
/// the prize on tap and schedules a local reminder.
/// </summary>
public class HourlyReward : MonoBehaviour
{
    [SerializeField] GameObject m_rewardRoot = null;
    [SerializeField] GameObject m_notificationPopup = null;

    public enum State
    {
        Acquired,
        Waiting,
        Available,
        Unavailable,
    }

    const float REWARD_DISPLAY_TIME = 3.5f;

    /// <summary>
    /// Moves from Waiting to Available, and back to Waiting after a tap; Acquired is never assigned
    /// here.
    /// </summary>
    State m_state = State.Unavailable;
    float m_lastUpdatedTime = 0f;
    float m_rewardPresentedTime = 0f;
    bool m_bInitted = false;

    public void CloseRewardDisplay()
    {
        // Don't close the prize display until a certain
        // amount of time has elapsed.
        if (Time.time - m_rewardPresentedTime < REWARD_DISPLAY_TIME) {
            return;
        }

        m_rewardRoot.SetActive(false);
    }

    public void CloseNotificationPopup()
    {
        m_notificationPopup.SetActive(false);
    }

	void Start()
	{
        m_rewardRoot.SetActive(false);
        m_notificationPopup.SetActive(false);

        EventManager.System.SceneFullyChanged += HandleSceneFullyChanged;
        EventManager.HourlyRewards.ShellTapped += HandleShellTapped;
	}

    void OnDestroy()
    {
        EventManager.System.SceneFullyChanged -= HandleSceneFullyChanged;
        EventManager.HourlyRewards.ShellTapped -= HandleShellTapped;
    }

    void OnApplicationPause(bool bPaused)
    {
        // Schedule notifications when going into the background
        if (bPaused && m_state == State.Waiting) {
            ScheduleNotifications();
        }
    }

	void Update()
	{
        if (GameSettings.hourlyRewardsEnabled != 1) {
            return;
        }

        // Wait until the game is ready before doing anything
        if (!m_bInitted) {
            return;
        }

        // Check if it's time to enable the reward shell
        if (m_state != State.Waiting) {
            return;
        }

        // Polls the server clock at most once per second instead of every frame.
        if (Time.time - m_lastUpdatedTime >= 1f) {
            m_lastUpdatedTime = Time.time;
            m_state = DetermineState();
        }
    }

    /// <summary>
    /// Has a side effect: when an hour or more has passed it shows the shell and may open the
    /// popup.
    /// </summary>
    State DetermineState()
    {
        // If not enough time has passed, simply stay in the waiting state
        // until there is enough time.
        TimeSpan elapsed_time = GameSystem.GetCurrentServerDateTime()
                                            - GameSave.HourlyRewards.TimeLastCollected;
        const double HOUR_SECONDS = 3600;
        if (elapsed_time.TotalSeconds < HOUR_SECONDS) {
            return State.Waiting;
        }
        // If enough time has passed, make the reward available
        MakeRewardAvailable();
        return State.Available;
    }

    void MakeRewardAvailable()
    {
        // The popup only opens on the transition into Available, so repeated checks do not reopen
        // it.
        if (m_state != State.Available) {
            m_notificationPopup.SetActive(true);
        }
        EventManager.HourlyRewards.OnShowShell();
    }

    void HandleSceneFullyChanged(GameScenes new_scene, GameScenes old_scene)
    {
        // Scene changes back to GAME set the flag again and recompute the state.
        if (GameSettings.hourlyRewardsEnabled == 1 && new_scene == GameScenes.GAME) {
            // Initialize when the game is first shown (not any time afterwards)
            m_bInitted = true;
            m_state = DetermineState();
            // Queued now as well: on pause, NotificationManager may be told before OnApplicationPause here.
            if (m_state == State.Waiting) {
                ScheduleNotifications();
            }
        }
    }

    void HandleShellTapped()
    {
        m_rewardRoot.SetActive(true);
        m_rewardPresentedTime = Time.time;

        // Recording the collection time first means the next DetermineState returns Waiting and
        // the reminder targets one hour from now.
        GameSave.SetHourlyRewardsState(GameSystem.GetCurrentServerDateTime());

        // Since a new time has been recorded, we've now entered the waiting state;
        // make sure to schedule new notifications for the next reward.
        ScheduleNotifications();

        m_state = DetermineState();

        // Tell the server that we collected the reward
        DailyRewardsPrizeConfig prize_config = DailyRewardsPrizeConfig.CreatePrizeConfigFromString("gift^GM^2");
        JsonObject data = new JsonObject {
            { "prizeConfig", prize_config },
            { "source", "taskSystem" },
        };
        EventManager.Cloud.OnCloudCurrencyTransactionRequest("GivePrize", data);

        SoundController.Play("SFX_TapButton1");
    }

    // Schedule a local notification for the next time a reward is available
    void ScheduleNotifications()
    {
        if (GameSettings.hourlyRewardsEnabled != 1 || !m_bInitted) {
            return;
        }

        // The delay is the last collection time plus one hour, minus the current server time, so
        // right after a tap it is about one hour.
        NotificationManager.AddNotificationMessage("hourlyreward_1h", GameSave.HourlyRewards.TimeLastCollected.AddHours(1) - GameSystem.GetCurrentServerDateTime(), "A Magical Seashell has appeared in your tank. Tap now to open it!", string.Empty);
    }
}
