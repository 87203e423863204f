/*
 * Singleton that turns purchased items into construction jobs. Purchases whose store definition
 * builds in the fish store are queued on FishStoreControl, and the queue is drained into jobs
 * after start-up, after a purchase while the supply store is closed, or when the supply store
 * closes. Each queued id starts one job per upgradable item it affects, and Update advances the
 * jobs and removes finished ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FishStoreConstructionManager : MonoBehaviour {

    [SerializeField]
    private GameObject[] m_workerPrefabs;

    private List<FishStoreUpgradableItem> m_upgradableItems = new List<FishStoreUpgradableItem>();
    private List<FishStoreConstructionJob> m_jobs = new List<FishStoreConstructionJob>();

    private static FishStoreConstructionManager s_instance;

    /// <summary>
    /// Uses s_instance without a check, so items must register after this manager's Awake has run.
    /// </summary>
    public static void RegisterUpgradableItem(FishStoreUpgradableItem item)
    {
        s_instance.m_upgradableItems.Add(item);
    }

    /// <summary>
    /// Counts jobs not yet past construction, and gives 0 when no manager exists.
    /// </summary>
    public static int GetNumJobsActive()
    {
        if (s_instance == null)
            return 0;

        int jobsActive = 0;
        foreach (FishStoreConstructionJob job in s_instance.m_jobs)
        {
            if (job.IsActive)
                ++jobsActive;
        }

        return jobsActive;
    }

    private void Awake()
    {
        s_instance = this;
    }

    private IEnumerator Start()
    {
        EventManager.Cloud.ItemsPurchased += HandleItemsPurchased;
        EventManager.SupplyStore.CloseSupplyStore += HandleCloseSupplyStore;

        // Yielding a plain value resumes the coroutine on a later frame, so the first drain runs
        // after the handlers are subscribed.
        yield return 5;

        StartAllJobs();
    }

    void OnDestroy()
    {
        EventManager.Cloud.ItemsPurchased -= HandleItemsPurchased;
        EventManager.SupplyStore.CloseSupplyStore -= HandleCloseSupplyStore;
    }

    private void HandleItemsPurchased(List<InventoryItem> items)
    {
        int numItems = items.Count;
        StoreItemDefinition itemDef = null;
        for (int i = 0; i < numItems; ++i)
        {
            itemDef = DataStorage.GetStoreItem(items[i].ItemId);
            // Ids with no store definition are skipped.
            if (itemDef == null)
                continue;

            if (itemDef.constructScene == "FishStore")
            {
                // Add construction
                FishStoreControl.Instance.AddConstructableItem(items[i].ItemId, itemDef.constructTime);

            }
        }

        // While the supply store is open, the queue waits for its close event instead.
        if (!UISupplyStore.Instance.IsOpen)
            StartAllJobs();
    }

    private void HandleCloseSupplyStore()
    {
        StartAllJobs();
    }

    private List<FishStoreUpgradableItem> GetUpgradableItemsForId(string itemId)
    {
        List<FishStoreUpgradableItem> itemsToUpgrade = new List<FishStoreUpgradableItem>();
        for (int i = 0; i < m_upgradableItems.Count; ++i)
        {
            if (m_upgradableItems[i].IsAffectedByItem(itemId))
            {
                itemsToUpgrade.Add(m_upgradableItems[i]);
            }
        }
        return itemsToUpgrade;
    }

    private void StartAllJobs()
    {
        if (FishStoreControl.Instance.ConstructableItems.Count == 0)
            return;

        // Iterates a copy so RemoveConstructableItem can change the queue during the loop.
        Dictionary<string, int> constructableItemStatsCopy = new Dictionary<string, int>(FishStoreControl.Instance.ConstructableItems);
        foreach (KeyValuePair<string, int> constructableItemStat in constructableItemStatsCopy)
        {
            StartJob(constructableItemStat.Key, constructableItemStat.Value);
            // The id leaves the queue even when StartJob found nothing to build or skipped it.
            FishStoreControl.Instance.RemoveConstructableItem(constructableItemStat.Key);
        }
    }

    void StartJob(string itemId, int constructionTime)
    {
        DebugTool.LogWarning("STARTING JOB: " + itemId + " for " + constructionTime + " seconds");
        List<FishStoreUpgradableItem> itemsToUpgrade = GetUpgradableItemsForId(itemId);
        if (itemsToUpgrade.Count == 0)
        {
            DebugTool.LogError("Could not find upgradable item for itemId: " + itemId);
            return;
        }

        // Start a job for each one of those
        for (int i = 0; i < itemsToUpgrade.Count; ++i)
        {
            // An item that already has a job in the list, in any state, gets no second job, so
            // this purchase's construction time goes unused for it.
            FishStoreConstructionJob existingJob = m_jobs.Find((x) => x.UpgradableItem == itemsToUpgrade[i]);
            if (existingJob == null)
            {
                FishStoreConstructionJob job = new FishStoreConstructionJob(itemsToUpgrade[i], constructionTime, itemId);
                job.StartJob(m_workerPrefabs, transform);
                m_jobs.Add(job);
            }
        }
    }

    void Update()
    {
        int numJobs = m_jobs.Count;
        // Walks backwards so RemoveAt does not shift jobs that are still to be visited.
        for (int i = numJobs - 1; i >= 0; --i)
        {
            if (m_jobs[i].Update())
                continue;

            m_jobs[i].FinishJob();
            m_jobs.RemoveAt(i);
        }
    }
}
