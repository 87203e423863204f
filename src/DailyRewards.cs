using UnityEngine;
using System;
using System.Collections.Generic;
using PlayFab.Json;

/// <summary>
/// The daily reward calendar: one cell per day of the current period, one day collectable every
/// 24 hours of server time. Collecting saves the new state, asks the server to grant the prize and
/// closes once the grant is confirmed. A finished period moves on to the next when the following
/// day opens.
/// </summary>
public class DailyRewards : MonoBehaviour
{
    const double DAY_SECONDS = 86400;

    [SerializeField] GameObject m_dayItemPrefab;
    [SerializeField] Transform m_dayItemsRoot;
    [SerializeField] GameObject m_chestPrefab;
    [SerializeField] GameObject m_silverChestPrefab;
    [SerializeField] GameObject m_goldChestPrefab;
    [SerializeField] GameObject m_visiblePrefab;

    private static bool s_openTasksOnClose;

    List<GameObject> m_dayItems = new List<GameObject>();
    DailyRewardsPrizeConfig m_prizeCollected;

    /// <summary>
    /// When set, closing the window opens the tasks; it is cleared on that close.
    /// </summary>
    public static bool OpenTasksOnClose { set { s_openTasksOnClose = value; } }

    /// <summary>
    /// Seconds until 24 hours have passed since the last collection, floored at zero.
    /// </summary>
    public static int GetSecondsRemainingUntilAvailable()
    {
        double elapsed = (GameSystem.GetCurrentServerDateTime() - GameSave.DailyRewards.TimeLastCollected).TotalSeconds;
        return Math.Max(0, (int)Math.Ceiling(DAY_SECONDS - elapsed));
    }

    /// <summary>
    /// The first prize none of whose items the player already owns for good (an inventory item
    /// with no remaining-uses count); the last one when all are owned.
    /// </summary>
    public static DailyRewardsPrizeConfig GetPrioritizedPrizeConfig(List<DailyRewardsPrizeConfig> prizeConfigs)
    {
        foreach (DailyRewardsPrizeConfig prizeConfig in prizeConfigs)
        {
            if (prizeConfig == null)
                continue;

            bool bOwned = false;
            foreach (DailyRewardsItemPrizeDef itemPrize in prizeConfig.ItemPrizes)
            {
                InventoryItem item = GameSave.GetInventoryItem(itemPrize.ItemId);
                if (item != null && item.RemainingUses == -1)
                {
                    bOwned = true;
                    break;
                }
            }
            if (!bOwned)
                return prizeConfig;
        }
        return prizeConfigs.Count > 0 ? prizeConfigs[prizeConfigs.Count - 1] : null;
    }

    void Awake()
    {
        // Hide ourself on launch
        gameObject.SetActive(false);

        EventManager.DailyRewards.OpenDailyRewards += HandleOpenDailyRewards;
        EventManager.DailyRewards.CloseDailyRewards += HandleCloseDailyRewards;
        EventManager.DailyRewards.DailyRewardCollected += HandleDailyRewardCollected;
    }

    void OnDestroy()
    {
        EventManager.DailyRewards.OpenDailyRewards -= HandleOpenDailyRewards;
        EventManager.DailyRewards.CloseDailyRewards -= HandleCloseDailyRewards;
        EventManager.DailyRewards.DailyRewardCollected -= HandleDailyRewardCollected;
        EventManager.Cloud.CloudScriptResponse -= HandleCloudScript;
    }

    public void SelectClose()
    {
        EventManager.DailyRewards.OnCloseDailyRewards();
    }

    void BackButtonPressed()
    {
        SelectClose();
    }

    void HandleOpenDailyRewards()
    {
        // A finished period gives way to the next one once the following day is due
        if (GameSave.DailyRewards.Day >= GetCurrentPeriodDays().Count && GetSecondsRemainingUntilAvailable() == 0)
        {
            GameSave.SetDailyRewardsState(GameSave.DailyRewards.Period + 1, 0, GameSave.DailyRewards.TimeLastCollected);
        }

        gameObject.SetActive(true);
        SetupItems();
        SoundController.Play("SFX_TapButton1");
        GameSystem.AddBackButtonListener(gameObject);
    }

    void HandleCloseDailyRewards()
    {
        if (!gameObject.activeSelf)
            return;

        SoundController.Play("SFX_TapButton1");
        gameObject.SetActive(false);
        GameSystem.RemoveBackButtonListener(gameObject);

        if (s_openTasksOnClose)
        {
            s_openTasksOnClose = false;
            EventManager.Tasks.OnOpenTasks();
        }
    }

    void HandleDailyRewardCollected(int dayNum, DailyRewardsPrizeConfig prizeConfig)
    {
        m_prizeCollected = prizeConfig;

        // The next day opens 24 hours from now
        GameSave.SetDailyRewardsState(GameSave.DailyRewards.Period, dayNum + 1, GameSystem.GetCurrentServerDateTime());

        // Tell the server that we collected the reward
        EventManager.Cloud.CloudScriptResponse += HandleCloudScript;
        JsonObject json = new JsonObject()
        {
            { "prizeConfig", prizeConfig },
            { "source", "dailyRewards" },
        };
        EventManager.Cloud.OnCloudCurrencyTransactionRequest("GivePrize", json);

        SoundController.Play("SFX_TapButton1");

        // Block user input until we get a response from the PlayFab server
        GameSystem.InputLock();
    }

    void HandleCloudScript(string function, object arguments)
    {
        if (function != "GivePrize")
            return;

        GivePrizeResponse result = JsonWrapper.DeserializeObject<GivePrizeResponse>(((JsonObject)arguments).ToString());
        if (result.Source != "dailyRewards")
            return;

        EventManager.Cloud.CloudScriptResponse -= HandleCloudScript;

        // Decorations won go into the current tank
        if (m_prizeCollected != null)
        {
            foreach (DailyRewardsItemPrizeDef itemPrize in m_prizeCollected.ItemPrizes)
            {
                StoreItemDefinition storeItem = DataStorage.GetStoreItem(itemPrize.ItemId);
                if (storeItem != null && storeItem.tab == "decorate")
                {
                    TankItemSave save = new TankItemSave();
                    save.tankIndex = GameControl.Instance.CurrentTankIndex;
                    save.objectType = storeItem.id;
                    save.timePlacedInTank = GameSystem.GetCurrentServerDateTime();
                    save.position = new Vector3(0, 0, -9999);
                    GameSave.TankItems.SetObject(save);
                    EventManager.Game.OnDecorationAddedToTank(save, GameControl.Instance.CurrentTankIndex);
                    SaveController.SaveGame();
                }
            }

            DailyRewardsPresentation.Display(m_prizeCollected);
        }

        GameSystem.InputUnlock();

        EventManager.DailyRewards.OnCloseDailyRewards();
    }

    List<DailyRewardsConfig.DayConfig> GetCurrentPeriodDays()
    {
        DailyRewardsConfig config = DataStorage.DailyRewardsDef;
        if (config == null || config.Periods.Count == 0)
            return new List<DailyRewardsConfig.DayConfig>();

        int period = Mathf.Min(GameSave.DailyRewards.Period, config.Periods.Count - 1);
        return config.Periods[period].Days;
    }

    void SetupItems()
    {
        foreach (GameObject dayItem in m_dayItems)
        {
            Destroy(dayItem);
        }
        m_dayItems.Clear();

        List<DailyRewardsConfig.DayConfig> days = GetCurrentPeriodDays();
        for (int day = 0; day < days.Count; day++)
        {
            DailyRewardsPrizeConfig prizeConfig = GetPrioritizedPrizeConfig(days[day].Prizes);

            GameObject item = GameObject.Instantiate(m_dayItemPrefab);
            item.transform.SetParent(m_dayItemsRoot);
            item.transform.localScale = Vector3.one;
            m_dayItems.Add(item);

            item.GetComponent<UIDailyRewardItem>().Setup(day, prizeConfig, GetPrizePrefab(prizeConfig.Prefab));
        }
    }

    GameObject GetPrizePrefab(string prefabName)
    {
        switch (prefabName)
        {
            case "Chest":
                return m_chestPrefab;
            case "SilverChest":
                return m_silverChestPrefab;
            case "GoldChest":
                return m_goldChestPrefab;
            default:
                return m_visiblePrefab;
        }
    }
}
