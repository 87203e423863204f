using System;

/// <summary>
/// One currency grant inside a prize: Currency is "CN" (coins) or "GM" (gems).
/// </summary>
[Serializable]
public class DailyRewardsCurrencyPrizeDef
{
    public string Currency;
    public int Amount;
}
