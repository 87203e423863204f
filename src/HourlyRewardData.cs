/*
 * Saved server time when the hourly reward was last collected.
 */
using System;

public class HourlyRewardData
{
    public DateTime TimeLastCollected;
}
