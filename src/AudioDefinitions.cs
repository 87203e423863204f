/*
 * Serializable audio settings: a list of sound definitions plus four integer counts with defaults
 * 4, 2, 25 and 5.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AudioDefinitions {
	public List<SoundDefinition> def = new List<SoundDefinition>();
	public int UI_Count = 4;
	public int Alert_Count = 2;
	public int Normal_Count = 25;
	public int Ambient_Count = 5;
}
