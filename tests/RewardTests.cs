/*
 * Checks the reward features across simulated days and hours: the daily rewards, the task waves
 * and their chest, the hourly seashell, the cross-promo crab, and the prize strings they share.
 * Time moves only through RestartGameAfter, which closes the app, shifts the server clock and
 * boots again, so every day or hour boundary is crossed by a restart rather than by running
 * frames. The first RestartGameAfter serves as the boot, and it also serves any tasks data set in
 * TitleData beforehand. Balances and ownership are read from PlayFabServerStandIn.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RewardTests : GameTest
{
    /// <summary>
    /// The Days object's children are the day buttons in order, picked by index in TapDay.
    /// </summary>
    const string Days = "Canvas/Windows/DailyRewards/Days";
    const string Hourly = "Canvas/GameView/HourlyReward/", Shell = Hourly + "Shell";
    const string Crab = "CrossPromoCrab/Crab";

    /// <summary>
    /// Title data "tasks" whose first wave a new player can finish at once: buy a supply, buy the
    /// ick treatment, collect daily rewards (its tip opens the daily rewards); the later waves as served.
    /// </summary>
    static string TasksData(int dailyRewardsNeeded)
    {
        // Starts from the shipped tasks.json so the later waves stay as served, and replaces only
        // wave 0's tasks.
        JObject data = JObject.Parse(File.ReadAllText(Path.Combine(EngineLoop.AssetsPath, "Server", "TitleData", "tasks.json")));
        // The order fixes the indexes 0 to 3 used by GoThereFromTip, Task and the collect buttons;
        // the chest needs nothing and gives 5 gems.
        data["Waves"]["0"]["Tasks"] = JArray.Parse(@"[
            { Wave: 0, Type: 'buy_item_type', Param: 'supplies', NumRequired: 1, TaskText: 'Buy ## supply', Reward: 'gift^supplies_growthhormone^1', TipText: 'Visit the store.', TipCommand: 'openstoretab^supplies' },
            { Wave: 0, Type: 'buy_item', Param: 'supplies_icktreatment', NumRequired: 1, TaskText: 'Buy the _item_', Reward: 'gift^CN^50', TipText: 'Visit the store.', TipCommand: 'openstore^supplies_icktreatment' },
            { Wave: 0, Type: 'collect_daily_reward', Param: '', NumRequired: " + dailyRewardsNeeded + @", TaskText: 'Collect ## daily rewards', Reward: 'gift^GM^2', TipText: 'Come back daily.', TipCommand: 'opendailyrewards' },
            { Wave: 0, Type: 'chest', Param: 'normal', NumRequired: 0, TaskText: 'Wave chest', Reward: 'gift^GM^5', TipText: '', TipCommand: '' } ]");
        return data.ToString();
    }

    /// <summary>
    /// Read from the server inventory, so it proves the grant reached the server.
    /// </summary>
    static bool Owns(string itemId) { return PlayFabServerStandIn.GetInventory().Any(i => i.ItemId == itemId); }

    /// <summary>
    /// n indexes the current wave's tasks, for wave 0 in TasksData's order.
    /// </summary>
    static TaskData.TaskState Task(int n) { return GameSave.TaskSystem.Tasks[n].State; }

    /// <summary>The tasks button, the task's tip, its "go there".</summary>
    static void GoThereFromTip(int task)
    {
        if (!Shown("Canvas/Windows/TaskSystem")) Tap("Canvas/GameView/TasksButton");
        Tap("Canvas/Windows/TaskSystem/Task" + task + "/TipButton");
        Tap("Canvas/Windows/TaskTipWindow/GoThereButton");
        // Two frames let the tip's command open its target before the caller checks it.
        Frames(2);
    }

    static void TapDay(int day)
    {
        // Invokes the day button's onClick directly, picked by child index.
        GameObject.Find(Days).transform.GetChild(day).GetComponent<Button>().onClick.Invoke();
    }

    [Fact]
    public void DailyRewardGrantsTodaysPrizeAndTomorrowsOnlyADayLater()
    {
        TitleData["tasks"] = TasksData(2);
        RestartGameAfter(TimeSpan.Zero);
        int coins = PlayFabServerStandIn.GetBalance("CN");

        GoThereFromTip(2);
        Assert.True(Shown(Days), "the daily rewards window did not open");
        TapDay(0);
        // Day 1 pays 100 coins on the server.
        Until(() => PlayFabServerStandIn.GetBalance("CN") == coins + 100, "day 1's 100 coins");
        // The window closes by itself after collection; the presentation window then needs its own
        // close.
        Until(() => !Shown(Days), "the window closing");
        Tap("Canvas/Windows/DailyRewardsPresentation/CloseButton");
        Assert.False(Shown("Canvas/Windows/DailyRewardsPresentation"));

        GoThereFromTip(2);
        TapDay(1);
        // Sixty frames give an early claim time to go through; the item still must not be owned.
        Frames(60);
        Assert.False(Owns("supplies_growthhormone"), "day 2's prize was given before its day");

        // A restart 24 hours of server time later makes day 2 collectable.
        RestartGameAfter(TimeSpan.FromHours(24));
        GoThereFromTip(2);
        TapDay(1);
        Until(() => Owns("supplies_growthhormone"), "day 2's growth hormone a day later");
        // The collection must also be saved as Day 2 in the server's dailyRewardsData.
        Until(() => PlayFabServerStandIn.GetUserData("dailyRewardsData").Contains("\"Day\":2"), "the collection saved");
    }

    [Fact]
    public void DailyRewardPeriodMovesOnADayAfterItsLastDay()
    {
        // Nine exceeds the eight collections made here, so the task never completes during the
        // test.
        TitleData["tasks"] = TasksData(9);
        RestartGameAfter(TimeSpan.Zero);
        for (int day = 0; day < 7; day++)
        {
            // Each day after the first is reached by a 24-hour restart; seven collections finish
            // period 0.
            if (day > 0) RestartGameAfter(TimeSpan.FromHours(24));
            GoThereFromTip(2);
            TapDay(day);
            Until(() => !Shown(Days), "day " + (day + 1) + " collected");
        }
        int coins = PlayFabServerStandIn.GetBalance("CN");

        GoThereFromTip(2);
        // Right after the seventh day the period is still 0, and tapping day 0 pays nothing.
        Assert.Equal(0, GameSave.DailyRewards.Period);
        TapDay(0);
        Frames(60);
        Assert.Equal(coins, PlayFabServerStandIn.GetBalance("CN"));

        // A day later the period moves to 1, and day 0 then pays exactly 150 coins.
        RestartGameAfter(TimeSpan.FromHours(24));
        GoThereFromTip(2);
        Assert.Equal(1, GameSave.DailyRewards.Period);
        TapDay(0);
        Until(() => PlayFabServerStandIn.GetBalance("CN") == coins + 150, "the second period's first prize");
    }

    [Fact]
    public void PrizeStringsParseToCurrenciesAndItems()
    {
        // GM and CN parse to currency prizes, and the item id to an item prize whose Icon is the
        // id.
        DailyRewardsPrizeConfig gems = DailyRewardsPrizeConfig.CreatePrizeConfigFromString("gift^GM^2");
        DailyRewardsPrizeConfig coins = DailyRewardsPrizeConfig.CreatePrizeConfigFromString("gift^CN^100");
        DailyRewardsPrizeConfig item = DailyRewardsPrizeConfig.CreatePrizeConfigFromString("gift^supplies_growthhormone^1");

        Assert.Equal("GM:2", string.Join(",", gems.CurrencyPrizes.Select(c => c.Currency + ":" + c.Amount)));
        Assert.Equal("CN:100", string.Join(",", coins.CurrencyPrizes.Select(c => c.Currency + ":" + c.Amount)));
        Assert.Empty(gems.ItemPrizes.Concat(coins.ItemPrizes));
        Assert.Equal("supplies_growthhormone:1", string.Join(",", item.ItemPrizes.Select(i => i.ItemId + ":" + i.Amount)));
        Assert.Empty(item.CurrencyPrizes);
        Assert.Equal("supplies_growthhormone", item.Icon);
        // A first part other than gift, or an amount that is not a number, gives null.
        Assert.Null(DailyRewardsPrizeConfig.CreatePrizeConfigFromString("prize^CN^100"));
        Assert.Null(DailyRewardsPrizeConfig.CreatePrizeConfigFromString("gift^CN^lots"));
    }

    [Fact]
    public void TasksCountProgressPayTheirPrizesAndTheChestStartsTheNextWave()
    {
        // One daily reward is needed, so a single collection finishes task 2.
        TitleData["tasks"] = TasksData(1);
        RestartGameAfter(TimeSpan.Zero);
        Tap("Canvas/GameView/TasksButton");
        Assert.True(Shown("Canvas/Windows/TaskSystem"));
        // Each Type is the task's Type and Param joined, e.g. buy_item with supplies_icktreatment.
        Assert.Equal(new[] { "buy_item_typesupplies", "buy_itemsupplies_icktreatment", "collect_daily_reward", "chestnormal" },
            GameSave.TaskSystem.Tasks.Select(t => t.Type));

        GoThereFromTip(1);
        Assert.True(StoreMenu.CheckOpen(), "the tip's go there did not open the store");
        Buy("supplies_icktreatment");
        // The ick treatment is a supply, so one purchase completes both the buy-any-supply task
        // and the buy-this-item task.
        Until(() => Task(0) == TaskData.TaskState.Collectable && Task(1) == TaskData.TaskState.Collectable, "the purchase counted by both buy tasks");
        Tap("Canvas/SupplyStore/CloseButton");

        GoThereFromTip(2);
        TapDay(0);
        Until(() => Task(2) == TaskData.TaskState.Collectable && !Shown(Days), "the daily reward counted");

        int coins = PlayFabServerStandIn.GetBalance("CN"), gems = PlayFabServerStandIn.GetBalance("GM");
        Tap("Canvas/Windows/TaskSystem/CloseButton");
        Tap("Canvas/GameView/TasksButton");
        // The chest stays hidden while the tasks are only Collectable, not yet Collected.
        Assert.False(Shown("Canvas/Windows/TaskSystem/CollectableChest"), "the chest opened before the tasks were done");
        for (int task = 0; task < 3; task++)
        {
            Tap("Canvas/Windows/TaskSystem/Task" + task + "/CollectButton");
            // The lambda captures the shared loop variable, but Until finishes before the next
            // iteration, so each wait reads its own task.
            Until(() => Task(task) == TaskData.TaskState.Collected, "task " + (task + 1) + " collected");
        }
        Assert.True(Owns("supplies_growthhormone"));
        // Task 0 gave the growth hormone, task 1 the 50 coins and task 2 the 2 gems.
        Assert.Equal(coins + 50, PlayFabServerStandIn.GetBalance("CN"));
        Assert.Equal(gems + 2, PlayFabServerStandIn.GetBalance("GM"));

        Tap("Canvas/Windows/TaskSystem/CollectableChest/ChestButton");
        // The chest's 5 gems on top of task 2's 2 make gems + 7.
        Until(() => PlayFabServerStandIn.GetBalance("GM") == gems + 7, "the chest's gems");
        Until(() => GameSave.TaskSystem.WaveNum == 1, "the next wave");
        // Wave 1's first task comes from the served tasks.json.
        Assert.Equal("breed_fish", GameSave.TaskSystem.Tasks[0].Type);
        Until(() => PlayFabServerStandIn.GetUserData("taskSystemData").Contains("\"WaveNum\":1"), "the new wave saved");
    }

    [Fact]
    public void HourlySeashellGivesGemsAndComesBackAnHourLater()
    {
        RestartGameAfter(TimeSpan.Zero);
        // No time has passed yet, so no shell shows.
        Assert.False(Shown(Shell), "the shell showed before its hour");

        // An hour later the shell appears along with a notification popup, which is closed first.
        RestartGameAfter(TimeSpan.FromHours(1));
        Until(() => Shown(Shell), "the shell an hour later");
        Tap(Hourly + "NotificationPopup/CloseButton");
        Assert.False(Shown(Hourly + "NotificationPopup"));
        int gems = PlayFabServerStandIn.GetBalance("GM");
        Touch(Shell);
        Tap(Hourly + "RewardDisplay/CloseButton");
        // This first close is ignored while the prize display still has time left.
        Assert.True(Shown(Hourly + "RewardDisplay"), "the prize closed before its display time");
        Until(() => PlayFabServerStandIn.GetBalance("GM") == gems + 2, "the shell's 2 gems");
        // After 120 more frames the shell is gone, and the next close works.
        Frames(120);
        Assert.False(Shown(Shell));
        Tap(Hourly + "RewardDisplay/CloseButton");
        Assert.False(Shown(Hourly + "RewardDisplay"));

        RestartGameAfter(TimeSpan.FromHours(1));
        Until(() => Shown(Shell), "the shell back an hour later");
    }

    [Fact]
    public void CrossPromoCrabShowsForItsTimeAndYesPaysOpensThePromoAndHidesIt()
    {
        RestartGameAfter(TimeSpan.Zero);
        // The crab needs the tutorial done; RestartPastTutorial marks it so on the server and
        // restarts.
        Assert.False(Shown(Crab), "the crab showed before the tutorial was done");
        RestartPastTutorial();
        Assert.True(Shown(Crab), "the crab did not show once the tutorial was done");

        // 25 hours later the crab is hidden; another 25 brings it back.
        RestartGameAfter(TimeSpan.FromHours(25));
        Assert.False(Shown(Crab), "the crab stayed past its show time");
        RestartGameAfter(TimeSpan.FromHours(25));
        Assert.True(Shown(Crab), "the crab did not come back after its hide time");

        int coins = PlayFabServerStandIn.GetBalance("CN");
        // Touching the crab opens its window; Yes pays 100 coins, opens the promo address and
        // hides the crab.
        Touch(UnityEngine.Object.FindObjectOfType<MELRAVEXCrossPromoCrab>().gameObject);
        Tap("Canvas/Windows/CrossPromoWindow/YesButton");
        Until(() => EngineLoop.OpenedUrls.Contains("https://promo.example.com/fish"), "the promo address opened");
        Assert.Equal(coins + 100, PlayFabServerStandIn.GetBalance("CN"));
        Assert.False(Shown(Crab));
        Assert.False(Shown("Canvas/Windows/CrossPromoWindow"));
        // Once its prize was taken, the crab stays hidden even 49 hours later.
        RestartGameAfter(TimeSpan.FromHours(49));
        Assert.False(Shown(Crab), "the crab came back after its prize was taken");
    }
}
