/*
 * Base for prize views: Setup once per prize, SetState on each appearance change.
 */
using UnityEngine;

public abstract class UIDailyRewardPrefab : MonoBehaviour
{
    public abstract void Setup(DailyRewardsPrizeConfig prizeConfig);
    public abstract void SetState(UIDailyRewardItem.State state);
}
