/*
 * Drives one construction job for one upgradable item: StartJob spawns a worker per construction
 * tile, then the manager calls Update every frame, stepping WaitingToStart, WalkingToSite,
 * Working, LeaveSite and Complete in order. The job waits until every worker stands ready at its
 * tile, runs the work timer, then marks the item built and raises the completion event, and
 * finally waits for all workers to reach Idle. Update returns false only in Complete, which tells
 * the manager to call FinishJob and drop the job.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishStoreConstructionJob {

    public enum State
    {
        WaitingToStart,
        WalkingToSite,
        Working,
        LeaveSite,

        Complete,
    }

    public FishStoreConstructionJob(FishStoreUpgradableItem upgradableItem, int constructionTime, string triggeredByItemId)
    {
        m_upgradableItem = upgradableItem;
        m_constructionTime = constructionTime;
        m_triggeredByItemId = triggeredByItemId;
    }

    public FishStoreUpgradableItem UpgradableItem
    {
        get
        {
            return m_upgradableItem;
        }
    }

    public string TriggeredByItemId
    {
        get
        {
            return m_triggeredByItemId;
        }
    }

    /// <summary>
    /// False once construction is done, even while the workers are still walking away.
    /// </summary>
    public bool IsActive
    {
        get
        {
            if (m_state == State.LeaveSite || m_state == State.Complete)
                return false;

            return true;
        }
    }

    public void StartJob(GameObject[] workerPrefabs, Transform workerRoot)
    {
        // m_state starts at WaitingToStart, the enum default, so a job can be started only once.
        if (m_state != State.WaitingToStart)
        {
            DebugTool.LogWarning("Job wasn't in correct state to start");
            return;
        }

        FishStoreConstructionTile[] tiles = m_upgradableItem.ConstructionTiles;

        // Worker i is tied to tile i; with no tiles there are no workers, and the walking and
        // leaving waits pass at once.
        m_numWorkers = tiles.Length;
        for (int i = 0; i < m_numWorkers; ++i)
        {
            GameObject obj = GameObject.Instantiate(workerPrefabs[Random.Range(0, workerPrefabs.Length)]);
            obj.transform.SetParent(workerRoot);
            obj.transform.localScale = Vector3.one;

            FishStoreConstructionWorker worker = obj.GetComponent<FishStoreConstructionWorker>();
            worker.Init(tiles[i]);

            m_workers.Add(worker);
        }

        SetState(State.WalkingToSite);
    }

    public void FinishJob()
    {
        for (int i = 0; i < m_numWorkers; ++i)
        {
            Object.Destroy(m_workers[i].gameObject);
        }
    }

    /// <summary>
    /// While Working, the deadline is read each frame from m_constructionTime, so added time pushes
    /// completion back.
    /// </summary>
    public void AddConstructionTime(int time)
    {
        m_constructionTime += time;
    }

    public bool Update()
    {
        switch(m_state)
        {
            case State.WaitingToStart:
                return UpdateWaitingToStart();
            case State.WalkingToSite:
                return UpdateWalkingToSite();
            case State.Working:
                return UpdateWorking();
            case State.LeaveSite:
                return UpdateLeaveSite();
            case State.Complete:
                return UpdateComplete();
        }

        return true;
    }

    void SetState(State newState)
    {
        m_state = newState;
        // The timestamp lets UpdateWorking measure elapsed time from when work began, not from
        // when the job was created.
        m_stateStartTime = Time.time;
    }

    bool UpdateWaitingToStart()
    {
        return true;
    }

    bool UpdateWalkingToSite()
    {
        bool allReady = true;
        for (int i = 0; i < m_numWorkers; ++i)
        {
            if (!m_workers[i].IsReadyToStartWorking)
            {
                allReady = false;
                break;
            }
        }

        if (allReady)
        {
            // Start job
            for (int i = 0; i < m_numWorkers; ++i)
            {
                m_workers[i].SetState(FishStoreConstructionWorker.State.Working);
            }

            SetState(State.Working);
            SoundController.Play("ConstructionFinish");
        }

        return true;
    }

    bool UpdateWorking()
    {
        // Example: work begins at Time.time 100 with a construction time of 30, so completion
        // fires on the first frame after 130.
        if (Time.time > (m_stateStartTime + m_constructionTime))
        {
            // Tell all workers to leave
            for (int i = 0; i < m_numWorkers; ++i)
            {
                m_workers[i].SetState(FishStoreConstructionWorker.State.LeaveJob);
            }

            SetState(State.LeaveSite);

            m_upgradableItem.ConstructionComplete();

            EventManager.FishStore.OnConstructionJobComplete(m_upgradableItem, m_triggeredByItemId);
        }

        return true;
    }

    bool UpdateLeaveSite()
    {
        bool isLeft = true;
        for (int i = 0; i < m_numWorkers; ++i)
        {
            // LeaveJob switches to Idle on arrival, so Idle here means the worker has reached its
            // exit tile.
            if (m_workers[i].GetState() != FishStoreConstructionWorker.State.Idle)
            {
                isLeft = false;
                break;
            }
        }

        if (isLeft)
        {
            SetState(State.Complete);
        }

        return true;
    }

    bool UpdateComplete()
    {
        return false;
    }

    FishStoreUpgradableItem m_upgradableItem;
    int m_constructionTime;
    string m_triggeredByItemId;

    int m_numWorkers;

    State m_state;
    float m_stateStartTime;

    List<FishStoreConstructionWorker> m_workers = new List<FishStoreConstructionWorker>();
}
