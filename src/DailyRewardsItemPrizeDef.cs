using System;

/// <summary>
/// One item grant inside a prize: a store item id and how many of it.
/// </summary>
[Serializable]
public class DailyRewardsItemPrizeDef
{
    public string ItemId;
    public int Amount;
}
