/*
 * Tracks progress on tasks. Init stores the task's number, config and saved data, and each
 * subclass then subscribes to one game event in OnInit and unsubscribes in OnDestroy. When its
 * event fires, or Evaluate is called, a checker compares what it saw against Config.Param and
 * Config.NumRequired. It passes a new total, not an increment, to TaskSystem.ReportTaskProgress.
 * Current progress is always read back from Data.Progress. Every subclass stops reporting once
 * that value reaches NumRequired.
 */
using UnityEngine;
using System.Collections.Generic;

/*\
 *
 * The classes here are instantiated by the TaskSystem and are used
 * for determining and reporting progress on a particular task.
 *
 * A TaskChecker implements an Init function, which is used to pass
 * initialization parameters into the checker (such as the target
 * for the task). Once the OnInit function has been run as a result,
 * the checker can start listening to events in order to detect
 * progress on the task.
 *
\*/

public class TaskChecker
{
    /*\
     * Being instantiated by the setup code
    \*/
    int m_taskNum = 0;
    TaskSystem m_taskSystem = null;
    TaskConfig m_taskConfig = null;
    TaskData m_taskData = null;
    bool m_bDestroyed = false;

    /// <summary>
    /// Stores all four values before calling OnInit so overrides can already read Config there, as
    /// AgeFishTaskChecker does. Clearing m_bDestroyed lets the same checker be initialised and torn
    /// down again.
    /// </summary>
    public void Init(int taskNum, TaskSystem taskSystem, TaskConfig taskConfig, TaskData taskData)
    {
        m_taskNum = taskNum;
        m_taskSystem = taskSystem;
        m_taskConfig = taskConfig;
        m_taskData = taskData;
        m_bDestroyed = false;

        OnInit();
    }

    public void Destroy()
    {
        // A second Destroy call does nothing, so OnDestroy and its event removals run once per
        // Init.
        if (m_bDestroyed) {
            return;
        }

        m_bDestroyed = true;
        OnDestroy();
    }

    /// <summary>
    /// Re-checks without waiting for an event. Only the species, item and item-type checkers
    /// override OnEvaluate; the others do nothing here and rely on their events.
    /// </summary>
    public void Evaluate()
    {
        OnEvaluate();
    }

    /*\
     * Data access
    \*/

    public int TaskNum
    {
        get { return m_taskNum; }
    }

    public TaskConfig Config
    {
        get { return m_taskConfig; }
    }

    public TaskData Data
    {
        get { return m_taskData; }
    }

    /*\
     * API for implementations
    \*/

    virtual protected void OnInit() { }
    virtual protected void OnDestroy() { }
    virtual protected void OnEvaluate() { }

    // Report the total progress made on the task.
    protected void ReportProgress(int totalProgress)
    {
        // The value replaces the stored progress, so event-driven checkers add their increment to
        // Data.Progress first; with progress 40 and 15 coins earned, 55 is sent.
        m_taskSystem.ReportTaskProgress(this, totalProgress);
    }
}

/*\
 * DiscoverSpecies
\*/
public class DiscoverSpeciesTaskChecker : TaskChecker
{
    protected override void OnInit()
    {
        EventManager.Game.NewSpeciesDiscovered += HandleNewSpeciesDiscovered;
    }

    protected override void OnDestroy()
    {
        EventManager.Game.NewSpeciesDiscovered -= HandleNewSpeciesDiscovered;
    }

    protected override void OnEvaluate()
    {
        // Once the task is complete, nothing more is counted or reported.
        if (Data.Progress >= Config.NumRequired) {
            return;
        }

        int count = 0;

        // An empty Param counts as any. A Param matching no case leaves count at 0, so nothing is
        // reported.
        switch (Config.Param)
        {
            case "": case "any": {
                count = GameSave.GetNumBreedsDiscovered();
                break;
            }
            case "common": {
                count = GameSave.GetNumBreedsDiscoveredOfRarity((int)FishRarity.Common);
                break;
            }
            case "uncommon": {
                count = GameSave.GetNumBreedsDiscoveredOfRarity((int)FishRarity.Uncommon);
                break;
            }
            case "rare": {
                count = GameSave.GetNumBreedsDiscoveredOfRarity((int)FishRarity.Rare);
                break;
            }
        }

        // Counts come from the save, not the event, so only a larger value is sent and progress
        // never drops. With progress 3, a count of 3 sends nothing and a count of 5 sends 5.
        if (count > Data.Progress) {
            ReportProgress(count);
        }
    }

    /// <summary>
    /// The discovered list is ignored; everything is re-counted from the save.
    /// </summary>
    void HandleNewSpeciesDiscovered(List<FishData> fish)
    {
        OnEvaluate();
    }
}

/*\
 * EarnCoins
\*/
public class EarnCoinsTaskChecker : TaskChecker
{
    protected override void OnInit()
    {
        EventManager.Game.CoinsEarned += HandleCoinsEarned;
    }

    protected override void OnDestroy()
    {
        EventManager.Game.CoinsEarned -= HandleCoinsEarned;
    }

    void HandleCoinsEarned(int numCoinsEarned)
    {
        if (Data.Progress >= Config.NumRequired) {
            return;
        }

        // The whole batch is added at once, so the total can pass NumRequired: 90 of 100 plus 25
        // coins reports 115.
        ReportProgress(Data.Progress + numCoinsEarned);
    }
}

/*\
 * BuyItem
\*/
public class BuyItemTaskChecker : TaskChecker
{
    protected override void OnInit()
    {
        EventManager.Cloud.ItemsPurchased += HandleItemsPurchased;
    }

    protected override void OnDestroy()
    {
        EventManager.Cloud.ItemsPurchased -= HandleItemsPurchased;
    }

    protected override void OnEvaluate()
    {
        if (Data.Progress >= Config.NumRequired) {
            return;
        }

        // Reports a fixed total of 1 once the item whose id is in Param is owned.
        if (GameSave.IsInventoryItemAcquired(Config.Param)) {
            ReportProgress(1);
        }
    }

    void HandleItemsPurchased(List<InventoryItem> itemsPurchased)
    {
        OnEvaluate();
    }
}

/*\
 * BuyItemType
\*/
public class BuyItemTypeTaskChecker : TaskChecker
{
    protected override void OnInit()
    {
        EventManager.Cloud.ItemsPurchased += HandleItemsPurchased;
    }

    protected override void OnDestroy()
    {
        EventManager.Cloud.ItemsPurchased -= HandleItemsPurchased;
    }

    protected override void OnEvaluate()
    {
        if (Data.Progress >= Config.NumRequired) {
            return;
        }

        int count = 0;
        // Counts every owned inventory entry whose store tab equals Param, so three entries on the
        // matching tab give 3. Repeated entries each count.
        foreach (InventoryItem item in GameSave.Inventory)
        {
            var storeItem = DataStorage.GetStoreItem(item.ItemId);
            if (storeItem.tab == Config.Param)
            {
                count++;
            }
        }

        if (count > Data.Progress) {
            ReportProgress(count);
        }
    }

    void HandleItemsPurchased(List<InventoryItem> itemsPurchased)
    {
        OnEvaluate();
    }
}

/*\
 * HatchEggs
\*/
public class HatchEggsTaskChecker : TaskChecker
{
    protected override void OnInit()
    {
        EventManager.Game.EggsHatched += HandleEggsHatched;
    }

    protected override void OnDestroy()
    {
        EventManager.Game.EggsHatched -= HandleEggsHatched;
    }

    void HandleEggsHatched(string objectType, int tankIndex, Vector3 position, int secondsSinceHatching)
    {
        if (Data.Progress >= Config.NumRequired) {
            return;
        }

        int count = 0;

        // Only the egg's object type is compared. Empty or any counts every hatch as one, and an
        // unrecognised Param gives count 0 and no report.
        switch (Config.Param)
        {
            case "": case "any": {
                count = 1;
                break;
            }
            case "common": {
                if (objectType == "supplies_eggs_common") {
                    count = 1;
                }
                break;
            }
            case "uncommon": {
                if (objectType == "supplies_eggs_uncommon") {
                    count = 1;
                }
                break;
            }
            case "rare": {
                if (objectType == "supplies_eggs_rare") {
                    count = 1;
                }
                break;
            }
        }

        if (count > 0) {
            ReportProgress(Data.Progress + count);
        }
    }
}

/*\
 * BreedFish
\*/
public class BreedFishTaskChecker : TaskChecker
{
    protected override void OnInit()
    {
        EventManager.Game.FishImpregnated += HandleFishImpregnated;
    }

    protected override void OnDestroy()
    {
        EventManager.Game.FishImpregnated -= HandleFishImpregnated;
    }

    void HandleFishImpregnated()
    {
        // Each impregnation event adds exactly one, whichever fish it was.
        if (Data.Progress < Config.NumRequired) {
            ReportProgress(Data.Progress + 1);
        }
    }
}

/*\
 * CollectDailyReward
\*/
public class CollectDailyRewardTaskChecker : TaskChecker
{
    protected override void OnInit()
    {
        EventManager.DailyRewards.DailyRewardCollected += HandleDailyRewardCollected;
    }

    protected override void OnDestroy()
    {
        EventManager.DailyRewards.DailyRewardCollected -= HandleDailyRewardCollected;
    }

    void HandleDailyRewardCollected(int dayNum, DailyRewardsPrizeConfig prizeConfig)
    {
        // Day number and prize are ignored; each collection adds one.
        if (Data.Progress < Config.NumRequired) {
            ReportProgress(Data.Progress + 1);
        }
    }
}

/*\
 * SellFish
\*/
public class SellFishTaskChecker : TaskChecker
{
    protected override void OnInit()
    {
        EventManager.FishStore.FishSold += HandleFishSold;
    }

    protected override void OnDestroy()
    {
        EventManager.FishStore.FishSold -= HandleFishSold;
    }

    void HandleFishSold(FishStoreFish fish)
    {
        if (Data.Progress >= Config.NumRequired) {
            return;
        }

        int count = 0;

        // Rarity is looked up from the sold fish's body and fin type and compared with the
        // FishRarity named by Param. Empty or any counts every sale.
        switch (Config.Param)
        {
            case "": case "any": {
                count = 1;
                break;
            }
            case "common": {
                if (DataStorage.FishDefs.GetRarity(fish.Data.bodyType, fish.Data.finType) == (int)FishRarity.Common) {
                    count = 1;
                }
                break;
            }
            case "uncommon": {
                if (DataStorage.FishDefs.GetRarity(fish.Data.bodyType, fish.Data.finType) == (int)FishRarity.Uncommon) {
                    count = 1;
                }
                break;
            }
            case "rare": {
                if (DataStorage.FishDefs.GetRarity(fish.Data.bodyType, fish.Data.finType) == (int)FishRarity.Rare) {
                    count = 1;
                }
                break;
            }
        }

        if (count > 0) {
            ReportProgress(Data.Progress + count);
        }
    }
}

/*\
 * AgeFish
\*/
public class AgeFishTaskChecker : TaskChecker
{
    /// <summary>
    /// Age a fish must reach to count; set in OnInit.
    /// </summary>
    int m_targetAge = 0;

    protected override void OnInit()
    {
        // Starts as the adult age and is replaced when the trimmed Param parses as an integer.
        // Param " 5 " gives 5, while an empty or non-numeric Param keeps the default.
        m_targetAge = GameSettings.ageUntilAdult;
        int parsedAge;
        if (int.TryParse(Config.Param.Trim(), out parsedAge)) {
            m_targetAge = parsedAge;
        }

        EventManager.Game.FishAged += HandleFishAged;
    }

    protected override void OnDestroy()
    {
        EventManager.Game.FishAged -= HandleFishAged;
    }

    void HandleFishAged(int previousAge, int newAge)
    {
        if (Data.Progress >= Config.NumRequired) {
            return;
        }

        // Counts only the step that crosses the threshold. With a target of 3, aging from 2 to 3
        // counts, but 3 to 4 does not.
        if (previousAge < m_targetAge && newAge >= m_targetAge) {
            ReportProgress(Data.Progress + 1);
        }
    }
}

/*\
 * UseItem
\*/
public class UseItemTaskChecker : TaskChecker
{
    protected override void OnInit()
    {
        EventManager.Game.InventoryItemUsed += HandleInventoryItemUsed;
    }

    protected override void OnDestroy()
    {
        EventManager.Game.InventoryItemUsed -= HandleInventoryItemUsed;
    }

    void HandleInventoryItemUsed(ItemUseInstance item)
    {
        if (Data.Progress >= Config.NumRequired) {
            return;
        }

        // Counts one use each time the used item's id equals Param exactly.
        if (item.Item.ItemId == Config.Param) {
            ReportProgress(Data.Progress + 1);
        }
    }
}
