/*
 * Working state for a worker at its job tile: it stands still facing a fixed direction, sets the
 * Working animation flag, spawns smoke once on entry and every 2 to 6 seconds re-picks hammer or
 * nailgun.
 */
using UnityEngine;

public class ConstructionWorkerStateWorking : ConstructionWorkerState {

    protected override void OnActivate()
    {
        base.OnActivate();

        // Float overload, so the interval is any real value from 2 to 6 seconds rather than whole
        // seconds.
        m_nextDecisionTime = Time.time + Random.Range(2f, 6f);
        Worker.WorkerAnimator.SetFloat("Speed", 0f);
        Worker.WorkerAnimator.SetFloat("FacingNorthSouth", 1f);
        Worker.WorkerAnimator.SetBool("Working", true);

        SetRandomAnimation();

        FishStoreConstructionWorker.TilePos position = Worker.PositionInTiles;
        Vector2 tilePos = FishStoreControl.Pathfinding.GetTile(position.X, position.Y).GetWorldPosition();
        EffectsController.Spawn("ConstructionSmoke", new Vector3(tilePos.x + Random.Range(-20f, 20f), tilePos.y + Random.Range(10f, 40f), -500f));
    }

    /// <summary>
    /// Clears all three flags so the next state does not keep playing a tool animation.
    /// </summary>
    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        Worker.WorkerAnimator.SetBool("Working", false);
        Worker.WorkerAnimator.SetBool("Hammer", false);
        Worker.WorkerAnimator.SetBool("Nailgun", false);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // See if it's time to switch actions
        if (Time.time < m_nextDecisionTime)
            return;

        SetRandomAnimation();

        m_nextDecisionTime = Time.time + Random.Range(2f, 6f);
    }

    /// <summary>
    /// Even odds between the two tools; a re-roll can pick the same tool again, so the animation
    /// does not always change at each decision.
    /// </summary>
    void SetRandomAnimation()
    {
        // Hammer or nailgun?
        if (Random.Range(0f, 100f) < 50f)
        {
            Worker.WorkerAnimator.SetBool("Hammer", true);
            Worker.WorkerAnimator.SetBool("Nailgun", false);
        }
        else
        {
            Worker.WorkerAnimator.SetBool("Hammer", false);
            Worker.WorkerAnimator.SetBool("Nailgun", true);
        }
    }

    float m_nextDecisionTime;
}
