/*
 * Holds the reward currency code and amount set in the inspector, along with a reward GUID and a
 * button reference.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RewardedVideoButtonWebGL : MonoBehaviour
{
    private System.Guid _rewardGuid;

    [SerializeField] private string _rewardCurrency = "CN";
    [SerializeField] private int _rewardAmount = 50;
    Button _button;
}
