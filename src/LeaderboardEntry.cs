/*
 * Serializable leaderboard row; position and loading are NonSerialized and stay local, and rank
 * and position default to -1.
 */
using System;

[Serializable]
public class LeaderboardEntry {
	public int rank = -1;
	public int level = 0;
	public float time = 0;
	public int score = 0;
	public string player = "null";
	public string uuid = String.Empty;
	[NonSerialized]
	public int position = -1;
	[NonSerialized]
	public bool loading = false;
}
