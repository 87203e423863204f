using System.Collections.Generic;

/// <summary>
/// Title data "dailyRewards": the periods in order, each a list of days. A day holds its prize
/// and optional fallbacks; the first whose items the player does not own yet is given.
/// After the last period the last one repeats.
/// </summary>
public class DailyRewardsConfig
{
    public class DayConfig
    {
        public List<DailyRewardsPrizeConfig> Prizes = new List<DailyRewardsPrizeConfig>();
    }

    public class PeriodConfig
    {
        public List<DayConfig> Days = new List<DayConfig>();
    }

    public List<PeriodConfig> Periods = new List<PeriodConfig>();
}
