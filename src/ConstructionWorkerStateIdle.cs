/*
 * Standing state used both for idling and for waiting at the job site: the worker stops, faces a
 * random way and may take out a phone every few seconds.
 */
using UnityEngine;

public class ConstructionWorkerStateIdle : ConstructionWorkerState {

    protected override void OnActivate()
    {
        base.OnActivate();
        // The int overload of Random.Range excludes its upper bound, so the first decision comes
        // after 2 to 5 whole seconds.
        m_nextDecisionTime = Time.time + Random.Range(2, 6);

        Worker.WorkerAnimator.SetFloat("Speed", 0f);
        Worker.WorkerAnimator.SetFloat("FacingNorthSouth", Random.Range(-1f, 1f));
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();

        Worker.WorkerAnimator.SetBool("Phone", false);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (Time.time < m_nextDecisionTime)
            return;

        // Randomly try to do something
        DoNothing();
    }

    void DoNothing()
    {
        // Wait a bit
        m_nextDecisionTime = Time.time + Random.Range(3, 6);

        // DO NOTHING!!!
        if (Random.Range(0, 100) < 20)
        {
            // Reached when the roll of 0–99 is below 20, a 20% chance per decision; the flag stays
            // set until OnDeactivate clears it.
            Worker.WorkerAnimator.SetBool("Phone", true);
        }
    }

    float m_nextDecisionTime;
}
