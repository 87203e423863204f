/*
 * Serializable player settings: music and effect volumes, a pause flag and the time of pausing.
 */
using System;

[Serializable]
public class SettingsDefinition {
	public float music = 0.6f, sfx = 1.0f;
	public bool paused = false;
	public DateTime timePaused = new DateTime(0);
}
