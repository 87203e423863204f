/*
 * Construction worker character driven by a small state machine. Init stores its job tile and
 * facing, resets the animator and Spine skin, places it on a start tile and enters GoToJob; after
 * that the job or the states call SetState, and Update forwards each frame to the current state.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishStoreConstructionWorker : MonoBehaviour
{
    public struct TilePos
    {
        public int X;
        public int Y;

        public TilePos(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

	public enum State
    {
        Idle,
        GoToJob,
        WaitToStartJob,
        Working,
        LeaveJob
    };

    public TilePos PositionInTiles
    {
        get;
        set;
    }

    public TilePos JobTile
    {
        get;
        private set;
    }

    public Vector3 JobScale
    {
        get;
        private set;
    }

    /// <summary>
    /// The scale read in Init, before any facing flip.
    /// </summary>
    public Vector3 Scale
    {
        get
        {
            return m_scale;
        }
    }

    public Animator WorkerAnimator
    {
        get
        {
            return m_animator;
        }
    }

    public bool IsReadyToStartWorking
    {
        get
        {
            return m_stateType == State.WaitToStartJob;
        }
    }

    [SerializeField]
    private Animator m_animator;

    [SerializeField]
    private Spine.Unity.SkeletonAnimator m_spineAnimator;

    [SerializeField]
    private SpriteRenderer m_shadow;

    public void Init(FishStoreConstructionTile constructionTile)
    {
        JobTile = new TilePos(constructionTile.X, constructionTile.Y);

        m_scale = m_spineAnimator.transform.localScale;
        JobScale = m_scale;

        // NorthEast tiles mirror the sprite by negating x; this scale is only applied once the
        // worker reaches the job.
        if (constructionTile.Orientation == FishStoreConstructionTile.OrientationType.NorthEast)
        {
            JobScale = new Vector3(-JobScale.x, JobScale.y, JobScale.z);
        }

        m_animator.SetFloat("FacingNorthSouth", Random.Range(-2f, 2f));
        m_animator.SetFloat("Speed", 0f);
        m_animator.SetBool("Hammer", false);
        m_animator.SetBool("Nailgun", false);
        m_animator.SetBool("Working", false);

        m_spineAnimator.skeleton.SetSkin("Construction_Worker");
        m_spineAnimator.skeleton.SetToSetupPose();

        // Start column is fixed at 59, and the row is 0 to 9 because the int Random.Range excludes
        // 10.
        PositionInTiles = new TilePos(59, Random.Range(0, 10));

        // Dictionary.Add throws on a repeated key, so Init may run only once per worker.
        // WaitToStartJob gets its own Idle instance, with its own timer and phone flag.
        m_states.Add(State.Idle, new ConstructionWorkerStateIdle());
        m_states.Add(State.GoToJob, new ConstructionWorkerStateGoToJob());
        m_states.Add(State.WaitToStartJob, new ConstructionWorkerStateIdle());
        m_states.Add(State.Working, new ConstructionWorkerStateWorking());
        m_states.Add(State.LeaveJob, new ConstructionWorkerStateLeaveJob());

        SetState(State.GoToJob);
    }

    public void SetScale(Vector3 scale)
    {
        m_spineAnimator.transform.localScale = scale;
    }

    public void SetSortingOrder(int sortingOrder)
    {
        MeshRenderer renderer = m_spineAnimator.GetComponent<MeshRenderer>();
        if (renderer != null)
        {
            renderer.sortingOrder = sortingOrder;
        }

        m_shadow.sortingOrder = sortingOrder;
    }

    public State GetState()
    {
        return m_stateType;
    }

    /// <summary>
    /// Requires Init to have filled m_states; the old state is deactivated before the new one
    /// activates.
    /// </summary>
    public void SetState(State newState)
    {
        if (m_state != null)
        {
            m_state.Deactivate();
        }

        m_stateType = newState;
        m_state = m_states[newState];
        m_state.Activate(this);
    }

    public void SetPosition(Vector3 pos)
    {
        // Base the z position of this character off its y position

        float zPos = -1f + (pos.y - 150);

        // z equals y minus 151, so z grows with y; for example y 200 gives z 49.
        transform.position = new Vector3(pos.x, pos.y, zPos);
    }

    void Update()
    {
        // Null until Init sets the first state.
        if (m_state != null)
            m_state.Update();
    }

    Vector3 m_scale;

    State m_stateType;
    ConstructionWorkerState m_state;

    Dictionary<State, ConstructionWorkerState> m_states = new Dictionary<State, ConstructionWorkerState>();
}
