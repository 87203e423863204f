/*
 * Moving state whose destination is the worker's assigned job tile; on arrival the worker takes
 * its job-facing scale and switches to waiting for the job to start.
 */
using UnityEngine;

public class ConstructionWorkerStateGoToJob : ConstructionWorkerStateMoving {
	protected override TileNode GetDestinationTileNode()
    {
        FishStoreConstructionWorker.TilePos position = Worker.JobTile;
        TileNode node = FishStoreControl.Pathfinding.GetTile(position.X, position.Y);
        return node;
    }

    protected override void OnArrivedAtDestination()
    {
        base.OnArrivedAtDestination();
        Worker.SetScale(Worker.JobScale);
        Worker.SetState(FishStoreConstructionWorker.State.WaitToStartJob);
    }
}
