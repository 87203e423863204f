/*
 * Base for the worker's behaviour states: the worker calls Activate on entry, Update every frame
 * and Deactivate on exit, and each forwards to a virtual hook that subclasses override.
 */
using UnityEngine;

public class ConstructionWorkerState {

    public void Activate(FishStoreConstructionWorker worker)
    {
        m_worker = worker;
        // Recorded before OnActivate, so a subclass can already read StartTime while activating.
        m_startTime = Time.time;
        OnActivate();
    }

    public void Deactivate()
    {
        OnDeactivate();
    }

    public void Update()
    {
        OnUpdate();
    }

    public float StartTime
    {
        get
        {
            return m_startTime;
        }
    }

    protected FishStoreConstructionWorker Worker
    {
        get
        {
            return m_worker;
        }
    }

    protected virtual void OnActivate() { }
    protected virtual void OnDeactivate() { }
    protected virtual void OnUpdate() { }

    FishStoreConstructionWorker m_worker;
    float m_startTime;
}
