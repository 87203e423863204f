using System;
using System.Collections.Generic;

/// <summary>
/// A prize as sent to the "GivePrize" cloud script: the currencies and items it grants, plus how
/// it is shown (Prefab "Visible", "Chest", "SilverChest" or "GoldChest"; Icon is the store item
/// whose sprite shows it; ItemPriceRef names a store item whose price shows as its value).
/// </summary>
[Serializable]
public class DailyRewardsPrizeConfig
{
    public List<DailyRewardsCurrencyPrizeDef> CurrencyPrizes = new List<DailyRewardsCurrencyPrizeDef>();
    public List<DailyRewardsItemPrizeDef> ItemPrizes = new List<DailyRewardsItemPrizeDef>();
    public string Prefab = "Visible";
    public string Icon = string.Empty;
    public string ItemPriceRef = string.Empty;

    /// <summary>
    /// Parses "gift^id^amount" (more id^amount pairs may follow). "CN" and "GM" are currencies,
    /// any other id is a store item, and the first item also becomes the Icon. Returns null when
    /// the string is not of that form.
    /// </summary>
    public static DailyRewardsPrizeConfig CreatePrizeConfigFromString(string prizeString)
    {
        if (string.IsNullOrEmpty(prizeString))
            return null;

        string[] parts = prizeString.Split('^');
        if (parts.Length < 3 || parts[0] != "gift")
            return null;

        DailyRewardsPrizeConfig prizeConfig = new DailyRewardsPrizeConfig();
        for (int i = 1; i + 1 < parts.Length; i += 2)
        {
            string id = parts[i].Trim();
            int amount;
            if (id.Length == 0 || !int.TryParse(parts[i + 1].Trim(), out amount))
                return null;

            if (id == "CN" || id == "GM")
            {
                DailyRewardsCurrencyPrizeDef currencyPrize = new DailyRewardsCurrencyPrizeDef();
                currencyPrize.Currency = id;
                currencyPrize.Amount = amount;
                prizeConfig.CurrencyPrizes.Add(currencyPrize);
            }
            else
            {
                DailyRewardsItemPrizeDef itemPrize = new DailyRewardsItemPrizeDef();
                itemPrize.ItemId = id;
                itemPrize.Amount = amount;
                prizeConfig.ItemPrizes.Add(itemPrize);

                if (string.IsNullOrEmpty(prizeConfig.Icon))
                    prizeConfig.Icon = id;
            }
        }
        return prizeConfig;
    }
}
