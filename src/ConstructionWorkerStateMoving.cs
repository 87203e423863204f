/*
 * Moves a construction worker along a path from its current tile to a tile chosen by a subclass.
 * Activation snaps the worker onto its start tile and asks the shared pathfinder for a route. The
 * result arrives in HandlePath, which stores it. Each frame OnUpdate then advances the worker
 * through FollowPath until it reaches the final world position, and then calls
 * OnArrivedAtDestination. The path, the step index and the current target point are shared between
 * these methods, so no movement happens until a usable path has been handled.
 */
using System.Collections.Generic;
using UnityEngine;
using DalriLix;

public abstract class ConstructionWorkerStateMoving : ConstructionWorkerState {

    /// <summary>
    /// Route nodes still ahead of the worker. The start node is removed when the path arrives, and
    /// the list is cleared on arrival so OnUpdate stops moving the worker.
    /// </summary>
    private List<Node<TileNode>> m_currentPath;
    /// <summary>
    /// Index of the node being walked to. At the last index the worker heads for
    /// m_currentWorldDestination instead of the node's own position.
    /// </summary>
    private int m_currentPathStep = -1;
    private Vector2 m_currentTileDestination;
    private Vector2 m_currentWorldDestination;
    protected TileNode m_startTileNode;
    protected TileNode m_destinationTileNode;
    private float m_walkSpeed;

    protected abstract TileNode GetDestinationTileNode();

    protected virtual void OnArrivedAtDestination() {}

    protected virtual void RequestPath() {
        FishStoreControl.Pathfinding.FindPath(m_startTileNode, m_destinationTileNode, HandlePath);
    }

    protected override void OnActivate() {
        base.OnActivate();

        // The int overload of Random.Range excludes its maximum, so each worker gets a speed from
        // 160 to 179 units per second.
        m_walkSpeed = Random.Range(160, 180);
        m_startTileNode = FishStoreControl.Pathfinding.GetTile(Worker.PositionInTiles.X, Worker.PositionInTiles.Y);
        m_destinationTileNode = GetDestinationTileNode();
        // Snapping to the start tile's world position means the path is followed from an exact
        // tile point.
        Worker.SetPosition(m_startTileNode.GetWorldPosition());
        m_currentWorldDestination = m_destinationTileNode.GetWorldPosition();
        RequestPath();
    }

    protected override void OnUpdate() {
        if(m_currentPath != null && m_currentPath.Count > 0) {
            if(FollowPath() == true) {
                m_currentPath.Clear();
                OnArrivedAtDestination();
            }
        }
    }

    protected void HandlePath(bool bSuccess, List<Node<TileNode>> path) {
        // A one-node path holds only the start tile, so it is treated like a failure: the path
        // stays null and OnUpdate moves nothing.
        if(bSuccess == true && path.Count > 1) {
            m_currentPath = path;
            // The first node is the tile the worker stands on. Because the same list object is
            // stored, the caller's list loses it too.
            m_currentPath.RemoveAt(0);
            m_currentPathStep = 0;
            if(m_currentPath.Count > 1) {
                m_currentTileDestination = path[0].Data.GetWorldPosition();
            }
            else {
                m_currentTileDestination = m_currentWorldDestination;
            }
        }
        else {
            m_currentPath = null;
            m_currentPathStep = 0;
        }
    }

    /// <summary>
    /// Moves the worker one frame and returns true only once it stands on the final world
    /// destination. Within about 7.07 units (squared distance under 50) of the current target, it
    /// either clamps onto the final point or switches to the next node and recurses, so several
    /// close nodes can be passed in one frame.
    /// </summary>
    private bool FollowPath() {
        // For example, at speed 170 and a 0.02 s frame, the worker moves 3.4 units.
        float stepLength = Time.deltaTime * m_walkSpeed;
        Vector3 currentPosition = Worker.transform.position;
        Vector3 stepVector = (m_currentTileDestination - (Vector2) currentPosition).normalized * stepLength;

        if((m_currentTileDestination - (Vector2) currentPosition).sqrMagnitude < 50) {
            if(m_currentPath == null || m_currentPathStep == m_currentPath.Count - 1) {
                // On the last step each axis is clamped so the move cannot pass the destination,
                // which lets the equality check below succeed.
                if(stepVector.x > 0) {
                    currentPosition.x = Mathf.Min(stepVector.x + currentPosition.x, m_currentWorldDestination.x);
                }
                else if(stepVector.x < 0) {
                    currentPosition.x = Mathf.Max(stepVector.x + currentPosition.x, m_currentWorldDestination.x);
                }

                if(stepVector.y > 0) {
                    currentPosition.y = Mathf.Min(stepVector.y + currentPosition.y, m_currentWorldDestination.y);
                }
                else if(stepVector.y < 0) {
                    currentPosition.y = Mathf.Max(stepVector.y + currentPosition.y, m_currentWorldDestination.y);
                }

                if(Mathf.Approximately(currentPosition.x, m_currentWorldDestination.x) && Mathf.Approximately(currentPosition.y, m_currentWorldDestination.y)) {
                    Worker.PositionInTiles = new FishStoreConstructionWorker.TilePos(m_currentPath[m_currentPathStep].Data.x, m_currentPath[m_currentPathStep].Data.y);
                    Worker.SetPosition(currentPosition);
                    return true;
                }
            }
            else {
                m_currentPathStep++;
                if(m_currentPathStep == m_currentPath.Count - 1) {
                    m_currentTileDestination = m_currentWorldDestination;
                }
                else {
                    m_currentTileDestination = m_currentPath[m_currentPathStep].Data.GetWorldPosition();
                }

                // The node's TileType becomes the worker's sorting order while it is on that tile.
                int newSortingOrder = m_currentPath[m_currentPathStep].Data.TileType;
                Worker.SetSortingOrder(newSortingOrder);
                
                Worker.PositionInTiles = new FishStoreConstructionWorker.TilePos(m_currentPath[m_currentPathStep].Data.x, m_currentPath[m_currentPathStep].Data.y);
                // Recursing moves the worker toward the new target in the same frame. Each call
                // advances the step, so recursion stops at the last node or at a target 50 squared
                // units or more away.
                return FollowPath();
            }
        }
        else {
            // Away from the target the full step is taken without clamping, which is why reaching
            // a node is judged by a distance threshold.
            currentPosition.x += stepVector.x;
            currentPosition.y += stepVector.y;
        }


        Worker.WorkerAnimator.SetFloat("Speed", stepVector.magnitude);

        if(stepVector.y < 0) {
            Worker.WorkerAnimator.SetFloat("FacingNorthSouth", -1);
        }
        else if(stepVector.y > 0) {
            Worker.WorkerAnimator.SetFloat("FacingNorthSouth", 1);
        }
        else {
            Worker.WorkerAnimator.SetFloat("FacingNorthSouth", 0);
        }

        // Moving right uses Worker.Scale with x negated; any other direction uses Worker.Scale
        // unchanged.
        if(stepVector.x > 0) {
            Worker.SetScale(new Vector3(-Worker.Scale.x, Worker.Scale.y, Worker.Scale.z));
        }
        else {
            Worker.SetScale(Worker.Scale);
        }

        Worker.SetPosition(currentPosition);
        return false;
    }
}
