using System.Collections.Generic;

/// <summary>
/// Reply of the "GivePrize" cloud script: the new balance of each currency granted, the item ids
/// granted, and the source tag the request was sent with ("taskSystem", "dailyRewards", ...).
/// </summary>
public class GivePrizeResponse
{
    public Dictionary<string, int> CurrencyBalances = new Dictionary<string, int>();
    public List<string> ItemsGiven = new List<string>();
    public string Source;
}
