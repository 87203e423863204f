/*
 * Shows a single network-failure alert that locks saving, then resets the game or quits depending
 * on the button pressed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.Json;
using PlayFab.ClientModels;

public class PlayFabWatchdog {

	bool m_failed;

	List<DateTime> m_timers = new List<DateTime>();
	float m_timeout = 15.0f; // seconds

	public PlayFabWatchdog() {
	}

	public void SetTimeout(float seconds) {
		m_timeout = seconds;
	}

	public void StartTimer(float extraTime = 0.0f) {
	}

	public void StopTimer() {
	}

	public void Watch() {
	}

	public void TriggerTimeout() {
		// Runs at most once per instance; any later trigger is ignored.
		if(m_failed) { return; }
		SaveController.LockSave();
		m_failed = true;
		AlertPop.Show("timeout", "Network Failure", "There seems to be an issue establishing a connection with game server. Please try to restart the game!", new string[]{"", ""}, HandleAlertPop, true, AlertType.NoScroll, 400);
	}

	private void HandleAlertPop(string id, int button)
	{
		// Button 0 resets the game; any other index quits the application.
		if(button == 0)
		{
			GameControlAccess.ResetGame();
		}
		else
		{
			Application.Quit();
		}
	}

}
