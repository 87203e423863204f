using System;

/// <summary>
/// Saved daily reward progress: the period, the next day to collect in it (zero-based) and the
/// server time of the last collection; the next day opens 24 hours after that.
/// </summary>
public class DailyRewardsData
{
    public int Period;
    public int Day;
    public DateTime TimeLastCollected;
}
