using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fish-store customer, walked through the shop by the PeepState objects in
/// FishStorePeep.States.cs. Its name, profession and skin are picked from the prefab's lists on
/// Awake; it enters the shop on Start.
/// </summary>
public class FishStorePeep : MonoBehaviour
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
        BuyFish,
        GoInside,
        GoToAttraction,
        GoToCashRegister,
        GoToSellTank,
        LeaveStore,
        UseTV,
        UseBookshelf,
        UseVendingMachine,
        UseFountain
    };

    /// <summary>
    /// The order matches m_thoughtSprites.
    /// </summary>
    public enum PeepThought
    {
        Heart,
        HeartFish,
        Football,
        Coffee,
        Happy,
        Puzzled,
        NoFish,
        PriceGood,
        PriceRage,
        SickFish,
        Cheeseburger
    };

    public string Name { get; private set; }
    public string Profession { get; private set; }
    public string Skin { get; private set; }
    public SexType Gender { get { return m_gender; } }

    public bool Selected { get; set; }

    /// <summary>
    /// Set by the spawner right after Instantiate, before Start: the peep starts idle on a random
    /// indoor tile instead of walking in from the exit tile.
    /// </summary>
    public bool SpawnInside { get; set; }

    public bool SpawnedDuringSale { get; private set; }
    public bool VisitedTv { get; set; }

    public State StateId { get { return m_state.StateId; } }

    public TilePos PositionInTiles { get; set; }

    public Animator PeepAnimator { get { return m_animator; } }

    /// <summary>
    /// The Spine child's scale as it was on Awake; the states mirror it on x for facing.
    /// </summary>
    public Vector3 Scale { get { return m_scale; } }

    public FishStoreAttractionZone AttractionZone { get; private set; }
    public FishStoreSellTankZone SellTankZone { get; private set; }
    public FishStoreFish FishToBuy { get; private set; }

    [SerializeField]
    private Animator m_animator;

    [SerializeField]
    private Spine.Unity.SkeletonAnimator m_spineAnimator;

    [SerializeField]
    private SexType m_gender;

    [SerializeField]
    private string[] m_names;

    [SerializeField]
    private string[] m_professions;

    /// <summary>
    /// Spine skin names for this prefab's skeleton.
    /// </summary>
    [SerializeField]
    private string[] m_skins;

    /// <summary>
    /// One sprite per PeepThought, in enum order.
    /// </summary>
    [SerializeField]
    private Sprite[] m_thoughtSprites;

    public Sprite GetThoughtSprite()
    {
        return m_thoughtSprites[(int)m_state.Thought];
    }

    public void ClaimAttractionZone(FishStoreAttractionZone zone)
    {
        AttractionZone = zone;
        zone.ClaimForPeep(this);
    }

    public void UnclaimAttractionZone()
    {
        if (AttractionZone != null)
        {
            AttractionZone.Unclaim(this);
            AttractionZone = null;
        }
    }

    public void ClaimSellTankZone(FishStoreSellTankZone zone)
    {
        SellTankZone = zone;
        zone.ClaimForPeep(this);
    }

    public void UnclaimSellTankZone()
    {
        if (SellTankZone != null)
        {
            SellTankZone.Unclaim(this);
            SellTankZone = null;
        }
    }

    /// <summary>
    /// Marks the fish as taken, so GetPurchasableFishList no longer offers it to other peeps.
    /// </summary>
    public void SetFishToBuy(FishStoreFish fish)
    {
        FishToBuy = fish;
        fish.PurchasedByPeep = this;
    }

    public void SetScale(Vector3 scale)
    {
        m_spineAnimator.transform.localScale = scale;
    }

    /// <summary>
    /// The tile type of the tile being entered is used as the sorting order, as for the
    /// construction workers.
    /// </summary>
    public void SetSortingOrder(int tileType)
    {
        MeshRenderer renderer = m_spineAnimator.GetComponent<MeshRenderer>();
        if (renderer != null)
        {
            renderer.sortingOrder = tileType;
        }
    }

    /// <summary>
    /// Depth follows y as for the construction workers: y 150 gives z -1.
    /// </summary>
    public void SetPosition(Vector3 pos)
    {
        float zPos = -1f + (pos.y - 150);

        transform.position = new Vector3(pos.x, pos.y, zPos);
    }

    /// <summary>
    /// The old state is deactivated before the new one activates; the change is announced after,
    /// so listeners see the new state's thought.
    /// </summary>
    public void SetState(State newState)
    {
        if (m_state != null)
        {
            m_state.Deactivate();
        }

        m_state = m_states[newState];
        m_state.Activate(this);

        EventManager.FishStore.OnPeepChangedState(this);
    }

    void Awake()
    {
        Name = m_names[Random.Range(0, m_names.Length)];
        Profession = m_professions[Random.Range(0, m_professions.Length)];
        Skin = m_skins[Random.Range(0, m_skins.Length)];
        SpawnedDuringSale = FishStoreMascot.IsSaleActive;

        m_scale = m_spineAnimator.transform.localScale;

        m_animator.SetFloat("FacingNorthSouth", Random.Range(-1f, 1f));
        m_animator.SetFloat("Speed", 0f);
        m_animator.SetBool("Phone", false);
        m_animator.SetBool("HasFish", false);

        m_spineAnimator.skeleton.SetSkin(Skin);
        m_spineAnimator.skeleton.SetToSetupPose();

        m_states.Add(State.Idle, new PeepStateIdle(State.Idle));
        m_states.Add(State.BuyFish, new PeepStateBuyFish(State.BuyFish));
        m_states.Add(State.GoInside, new PeepStateGoInside(State.GoInside));
        m_states.Add(State.GoToAttraction, new PeepStateGoToAttraction(State.GoToAttraction));
        m_states.Add(State.GoToCashRegister, new PeepStateGoToCashRegister(State.GoToCashRegister));
        m_states.Add(State.GoToSellTank, new PeepStateGoToSellTank(State.GoToSellTank));
        m_states.Add(State.LeaveStore, new PeepStateLeaveStore(State.LeaveStore));
        m_states.Add(State.UseTV, new PeepStateUseTV(State.UseTV));
        m_states.Add(State.UseBookshelf, new PeepStateUseBookshelf(State.UseBookshelf));
        m_states.Add(State.UseVendingMachine, new PeepStateUseVendingMachine(State.UseVendingMachine));
        m_states.Add(State.UseFountain, new PeepStateUseFountain(State.UseFountain));
    }

    void Start()
    {
        // Walking-in peeps start on the exit tile (59,59), the one PeepStateLeaveStore walks to.
        TileNode tile = SpawnInside ? FishStoreControl.Instance.GetRandomIndoorTileNode() : FishStoreControl.Pathfinding.GetTile(59, 59);
        PositionInTiles = new TilePos(tile.x, tile.y);
        SetPosition(tile.GetWorldPosition());
        SetSortingOrder(tile.TileType);

        SetState(SpawnInside ? State.Idle : State.GoInside);
    }

    void Update()
    {
        if (m_state != null)
            m_state.Update();
    }

    Vector3 m_scale;

    PeepState m_state;

    Dictionary<State, PeepState> m_states = new Dictionary<State, PeepState>();
}
