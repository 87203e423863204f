/*
 * Serializable record of a reward waiting to be collected: an id, a score and reward amounts keyed
 * by string.
 */
using PlayFab.Json;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PendingReward
{
    public string id = string.Empty;
    public int score;
    public Dictionary<string, int> rewards;

    public PendingReward() { }

    public PendingReward(string id, int score, Dictionary<string, int> rewards)
    {
        this.id = id;
        this.score = score;
        this.rewards = rewards;
    }
}
