/*
 * Moving state that sends a finished worker to the tile at (59, 59), spawns a completion effect
 * near where it stood, and drops it to Idle on arrival, which the job waits for before it
 * completes.
 */
using UnityEngine;

public class ConstructionWorkerStateLeaveJob : ConstructionWorkerStateMoving {

    protected override TileNode GetDestinationTileNode()
    {
        return FishStoreControl.Pathfinding.GetTile(59, 59);
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        FishStoreConstructionWorker.TilePos position = Worker.PositionInTiles;
        Vector2 tilePos = FishStoreControl.Pathfinding.GetTile(position.X, position.Y).GetWorldPosition();
        EffectsController.Spawn("ConstructionComplete", new Vector3(tilePos.x + Random.Range(-20f, 20f), tilePos.y + Random.Range(10f, 60f), -500f));
    }

    protected override void OnArrivedAtDestination()
    {
        base.OnArrivedAtDestination();
        Worker.SetState(FishStoreConstructionWorker.State.Idle);
    }
}
