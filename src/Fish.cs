/*
    This class is the attach script for the fish game objects
    It encapsulates all the interactions involving the fish
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Turns one FishData record into a moving, clickable fish. Init stores the data and the tank,
/// subscribes to game events and builds the eight body frames. Update plays the turn animation,
/// refreshes the status label and applies delayed growth. FixedUpdate runs the handler for the
/// current FishState and wraps it in a bobbing adjustment and a clamp to the tank. The pointer
/// handlers let the player drag the fish between the main tank and the breeding tank.
/// </summary>
public class Fish : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
    /// <summary>
    /// The values are cast to int by GetFishState and compared across fish. DRAGGED has no case in
    /// the FixedUpdate switch, so while dragged the fish only moves with OnDrag.
    /// </summary>
    public enum FishState {
        SWIM_NORMAL = 0,    //When swiming normally
        TANK_TAP = 1,       //When moving to a tapped location in the tank
        FOLLOW_FISH = 2,    //When following the lead fish
        LEAD_FISH = 3,      //When leading other fish
        DRAGGED = 4,        //When being dragged
        BREEDING = 5,       //Swimming back and forth in the breeding tank
        RESTING = 6,        //Resting in a location on the floor of the tank
        DEAD = 7            //Rotting on the bottom of the tank
    }

    /// <summary>
    /// A fish cycles West, TurningEast, East, TurningWest. TurnAround starts a turn, and
    /// UpdateAppearanceBasedOnMovementState finishes it once the frame animation reaches its end
    /// position. East makes the x scale negative.
    /// </summary>
    public enum MovementState {
        West = 0,        //going west
        TurningEast = 1, //from west to east
        East = 2,        //going east
        TurningWest = 3, //from east to west
    }

    [SerializeField] private ParticleSystem m_bubbleEmitter;
    /// <summary>
    /// Shown in place of the living body only when the prefab type is Sprite and the fish is dead.
    /// </summary>
    [SerializeField] private GameObject     m_deadFishSprite;
    /// <summary>
    /// The Image-prefab counterpart of m_deadFishSprite, shown only for a dead fish.
    /// </summary>
    [SerializeField] private GameObject     m_deadFishImage;
    [SerializeField] private GameObject     m_ickEmitter;
    [SerializeField] private GameObject     m_fungalEmitter;
    [SerializeField] private GameObject     m_magicEmitter;
    [SerializeField] private ParticleSystem m_growthEmitter;
    [SerializeField] private ParticleSystem m_sparkleEmitter;
    /// <summary>
    /// Holds the status label. InitAppearance places it above the body and UpdateStatus shows or
    /// hides it.
    /// </summary>
    [SerializeField] private GameObject     m_canvasRoot;
    [SerializeField] private Text           m_statusText;

    // State
    private FishData         m_data;
    /// <summary>
    /// Supplies the Left, Right, Top and Bottom bounds that movement, waypoints and clamps use, and
    /// the fish count used to spread out dead fish.
    /// </summary>
    private TankSystem       m_tank;
    /// <summary>
    /// Target scale written by SetScale, always within 0.5 to 0.8. UpdateScale moves the root's
    /// actual scale toward it.
    /// </summary>
    private float            m_scale;
    /// <summary>
    /// A value of 0 means no growth is pending. A value above 0.01 is the Time.time at which a
    /// growth-hormone effect applies.
    /// </summary>
    private float            m_delayScaleUpdateUntilTime;
    /// <summary>
    /// Chooses sprite or UI-image parts, and with them the layer, the collider and the starting
    /// depth.
    /// </summary>
    private FishPrefabs.PrefabType m_prefabType;

    public int Id {
        get { return m_data.id; }
    }
    public int BodyType {
        get { return m_data.bodyType; }
    }
    public int FinType {
        get { return m_data.finType; }
    }
    public int TankIndex {
        get { return m_data.tankIndex; }
    }
    public int  Age                    { get { return m_data.age; } }
    public int  Health                 { get { return m_data.health; } }
    public int  Food                   { get { return m_data.food; } }
    public int  Infested               { get { return m_data.infested; } }
    /// <summary>
    /// Needs a positive ageToBirth that is also above the current age. For example, ageToBirth 12
    /// at age 10 is pregnant, and ageToBirth 0 never is.
    /// </summary>
    public bool IsPregnant             { get { return m_data.ageToBirth > 0 && m_data.ageToBirth > Age; } }
    public int  AgeToBirth             { get { return m_data.ageToBirth; } }
    public int  SecondsAccumulated     { get { return m_data.secondsAccumulated; } }
    public bool Dragging               { get { return m_bDragging; } }

    public bool IsMagic {
        get {
            return m_bIsMagic;
        }
    }

    public MagicFish MagicFishType {
        get {
            return m_magicFish;
        }
    }

    //Internal code
    private FishBody[] m_bodies = new FishBody [8];
    /// <summary>
    /// Child object created in InitImp that parents the eight body frames. Its x-scale sign encodes
    /// which way the fish faces.
    /// </summary>
    private GameObject   m_fishRoot;
    /// <summary>
    /// While turning, the animation advances at most one position per 0.07 seconds. A turn to east
    /// takes six steps (positions 0 to 6), and a turn to west takes three (6, 7, 8, then wrap to
    /// 0).
    /// </summary>
    private const float SECONDS_PER_FRAME = 0.07f;
    /// <summary>
    /// Maps an animation position to a body frame index. Positions 0 to 5 show bodies 0 to 5 and
    /// position 6 shows body 0 again. Positions 7 and 8 show bodies 6 and 7 before wrapping to 0.
    /// Position 0 is the resting west pose and position 6 the resting east pose.
    /// </summary>
    private readonly int[] m_animation = new int[] { 0, 1, 2, 3, 4, 5, 0, 6, 7 };
    private int   m_frameNum;
    private float m_lastFrameUpdateTime;

    //Movement code
    private Rigidbody m_rigidbody;
    private MovementState m_movementState;
    private FishState m_fishState;
    /// <summary>
    /// Smoothed swim velocity that SwimToWorldPoint lerps and writes to the rigidbody. It is never
    /// read back from the rigidbody, so collision and bobbing changes do not build up in it.
    /// </summary>
    private Vector3 m_currentSpeed = Vector3.zero;
    /// <summary>
    /// Null until the first destination is picked. After that, SetMoreRealisticRandomPointToMoveTo
    /// derives each new destination from the previous one.
    /// </summary>
    private Vector3? m_positionToMoveTo = null;
    private Vector3 m_lastVelocity = Vector3.zero;
    private Vector3 m_tapLocation = Vector3.zero;
    /// <summary>
    /// Both timers grow every Update and are zeroed when a rest or a lead starts. They are compared
    /// against m_restTimeCutoff and m_leadTimeCutoff.
    /// </summary>
    private float m_timeSinceLastRest = 0.0f;
    private float m_timeSinceLastLead = 0.0f;
    private float m_restingSinTime = 0.0f;
    /// <summary>
    /// FixedUpdate subtracts the sine at m_lastBobbingTime and adds the sine at m_bobbingTime.
    /// Whatever the handler did not overwrite therefore moves by the change in the bob offset, not
    /// by a growing sum.
    /// </summary>
    private float m_bobbingTime = 0.0f;
    private float m_lastBobbingTime = 0.0f;
    /// <summary>
    /// Random phase in 0 to 1 that keeps fish from bobbing in step. It also varies how high a dead
    /// fish floats.
    /// </summary>
    private float m_randomOffset;

    private Vector3 m_followPoint = Vector3.zero;
    private float m_timeLeading = 0.0f;
    /// <summary>
    /// Picked between 20 and 25 seconds each time a lead starts.
    /// </summary>
    private float m_leadingTimeCutoff;
    /// <summary>
    /// Set on the first resting step so the leave-rest timer starts only once per rest.
    /// </summary>
    private bool  m_bBeganResting;
    private Coroutine m_restCoroutine;
    private bool m_bConsiderChangingSpeed;
    private bool m_bConsiderChangingDirection;
    private bool m_beganBreedingState;

    //Dragging code
    public bool showDebug = false;
    private bool m_bDragging = false;
    private Vector3 m_velocityBeforeDragging = Vector3.zero;
    private Vector3 m_positionBeforeDrag = Vector3.zero;

    /// <summary>
    /// These four lists are parallel by index: entry i in each belongs to follower i. They are
    /// filled together in StartLeadState and cleared together in LeaveLeaderState.
    /// </summary>
    private List<Vector3> m_followPoints = new List<Vector3>();
    private List<Vector3> m_followPointSinOffset = new List<Vector3>();
    /// <summary>
    /// Queue of points consumed from index 0 as each one is reached.
    /// </summary>
    private List<Vector3> m_wayPoints = new List<Vector3>();
    private List<Fish> m_followers = new List<Fish>();
    private List<float> m_followPointsRandomSinOffsets = new List<float>();

    /// <summary>
    /// Random.Range with int arguments excludes the maximum, so SetWayPoints builds 3 or 4 points.
    /// </summary>
    private int m_minNumWayPoints = 3;
    private int m_maxNumWayPoints = 5;
    /// <summary>
    /// Each waypoint's y moves a random amount between -100 and 99 from the previous one.
    /// </summary>
    private int m_wayPointYVariationAmount = 100;
    /// <summary>
    /// Scales the lerp target in LerpSpeed. It is reset to between 0.3 and 1.0 with each new
    /// destination.
    /// </summary>
    private float m_variedSpeedScalar = 1.0f;
    private float m_restChance = 0.1f;
    /// <summary>
    /// A chance of 1.0 always passes the roll, so leading starts whenever the waypoints run out
    /// after 20 seconds without a lead.
    /// </summary>
    private float m_leadChance = 1.0f;
    private float m_restTimeCutoff = 10;
    private float m_leadTimeCutoff = 20;

    [Range(0, 1)]
    public float SphereSize = 1;

    /// <summary>
    /// Age at which the body frames were last built. Zero forces a rebuild in InitAppearance.
    /// </summary>
    private int m_lastAgeAppearanceWasUpdatedFor;

    private bool m_bIsMagic;
    private MagicFish m_magicFish;

    // Used to init a newly generated fish
    public void Init(FishData data, TankSystem tank, float scale, FishPrefabs.PrefabType prefabType, Vector3 position) {
        m_data = data;
        m_data.view = this;
        m_tank = tank;
        m_scale = scale;
        m_prefabType = prefabType;

        EventManager.Game.FoodDropped          += HandleFoodDropped;
        EventManager.Game.DailyCheckComplete   += HandleDailyCheckComplete;
        EventManager.Game.FishAppearanceChanged+= HandleFishAppearanceChanged;
        EventManager.Game.InfoButtonPressed    += HandleInfoButtonPressed;
        EventManager.Game.GrowthHormoneUsed    += HandleGrowthHormoneUsed;
        EventManager.Autopsy.FishRevived       += HandleFishRevived;

        InitImp(position);
    }
    /// <summary>
    /// Clears the data's back-reference so the record no longer points at a destroyed view, then
    /// removes the same six handlers that Init added.
    /// </summary>
    void OnDestroy() {
        m_data.view = null;

        EventManager.Game.FoodDropped          -= HandleFoodDropped;
        EventManager.Game.DailyCheckComplete   -= HandleDailyCheckComplete;
        EventManager.Game.FishAppearanceChanged-= HandleFishAppearanceChanged;
        EventManager.Game.InfoButtonPressed    -= HandleInfoButtonPressed;
        EventManager.Game.GrowthHormoneUsed    -= HandleGrowthHormoneUsed;
        EventManager.Autopsy.FishRevived       -= HandleFishRevived;
    }

    // Saves the fish's data.
    public void Save() {
        GameSave.Fish.SetObject(m_data);
    }

    // Returns the bounds of the living body, or of the dead fish graphic.
    public Bounds GetBounds() {
        if (Health > 0) {
            return m_bodies[0].GetBounds();
        }

        if (m_prefabType == FishPrefabs.PrefabType.Sprite) {
            var spriteRenderer = m_deadFishSprite.GetComponent<SpriteRenderer>();
            return spriteRenderer.bounds;
        }

        var image = m_deadFishImage.GetComponent<Image>();
        return new Bounds(Vector3.zero, new Vector3(image.rectTransform.rect.width, image.rectTransform.rect.height, 1));
    }

    //Initativing the fish
    private void InitImp(Vector3 position) {

        m_fishRoot = new GameObject();
        m_fishRoot.transform.SetParent(transform);
        m_fishRoot.transform.localPosition = Vector3.zero;

        m_rigidbody = GetComponent<Rigidbody>();
        m_fishState = FishState.SWIM_NORMAL;

        InitAppearance();

        Vector3 randomPosition = GetRandomPositionInTank();

        // A z of -999 or lower makes the whole position random. Otherwise the given x and y are
        // kept with a random z.
        if (position.z > -999f) {
            transform.localPosition = new Vector3 (position.x, position.y, randomPosition.z);
        } else {
            transform.localPosition = randomPosition;
        }

        // moving right or left?
        if (RandomController.GetInt(100, 0) <= 50) {
            m_movementState = MovementState.West;
            m_frameNum = 0;
        } else {
            m_movementState = MovementState.East;
            m_frameNum = m_animation.Length - 3;
        }

        // The target is computed and then applied at once (false), so a new fish does not visibly
        // grow into its size.
        UpdateScaleForAge();
        UpdateScale(false);

        //Set the initial speed
        if (Health > 0) {
            // A living fish starts with a speed of 1 in its facing direction. A dead fish starts
            // still.
            m_rigidbody.velocity = new Vector3((m_movementState == MovementState.East) ? 1 : -1, 0, 0);

        }
        SyncFishAppearanceToFrame();
    }

    /// <summary>
    /// Called from init, the daily check, appearance changes, delayed growth and revival. A dead
    /// fish shows the dead graphic for its prefab type and hides the body root. A living fish
    /// rebuilds its frames only when needed, then resizes its collider and moves its label.
    /// </summary>
    void InitAppearance() {
        UpdateSicknessIndicators();
        if (Health <= 0) {
            if (m_prefabType == FishPrefabs.PrefabType.Sprite) {
                m_deadFishSprite.SetActive(true);
                m_deadFishImage.SetActive(false);
            }
            else {
                m_deadFishSprite.SetActive(false);
                m_deadFishImage.SetActive(true);
            }
            m_fishRoot.SetActive(false);
        }
        else {
            m_deadFishSprite.SetActive(false);
            m_deadFishImage.SetActive(false);

            // True when frames were already built and age has not crossed a threshold since. With
            // thresholds of 10 and 20: last 12 and age 15 gives true, so no rebuild. Last 12 and
            // age 20 fails the adult term, so the frames are rebuilt.
            bool bRangesDontImpactAppearance =
                     m_lastAgeAppearanceWasUpdatedFor != 0 &&
                    (m_lastAgeAppearanceWasUpdatedFor >= GameSettings.ageUntilTeen || m_data.age < GameSettings.ageUntilTeen) &&
                    (m_lastAgeAppearanceWasUpdatedFor >= GameSettings.ageUntilAdult || m_data.age < GameSettings.ageUntilAdult);

            // The new age is still recorded. The early return also skips the collider, canvas and
            // frame refresh below.
            if (bRangesDontImpactAppearance) {
                m_lastAgeAppearanceWasUpdatedFor = m_data.age;
                return;
            }

            // Cleanup old body
            for (int childIdx = 0; childIdx < m_fishRoot.transform.childCount; childIdx++) {
                Destroy(m_fishRoot.transform.GetChild(childIdx).gameObject);
            }

            // Calculate body (this can be changed from egg to child)
            int bodyType = m_data.bodyType;
            int finType  = m_data.finType;
            // ModifyPartsIfMagic runs only from teen age on, so an egg-age fish cannot be marked
            // magic on this path.
            if (m_data.age < GameSettings.ageUntilTeen) {
                bodyType = 999;
                finType  = 999; // NOTE: These should match FishCreator! They are the magic egg values.
            } else {
                ModifyPartsIfMagic(ref bodyType, ref finType);
            }

            if ( m_magicEmitter != null )
                m_magicEmitter.SetActive(IsMagic);

            // Builds one body per frame, matching the eight slots of m_bodies. Top and bottom fins
            // are added only from adult age; side fin and tail are always added.
            for (int curFrame = 0; curFrame < 8; ++curFrame) {

                GameObject body = Instantiate(FishPrefabs.Instance.GetBody(bodyType, curFrame, m_prefabType));
                body.transform.SetParent(m_fishRoot.transform, false);
                body.transform.localPosition = Vector3.zero;
                body.transform.localScale = Vector3.one;

                GameObject topFin    = (m_data.age >= GameSettings.ageUntilAdult) ? FishPrefabs.Instance.GetTopFin   (finType, curFrame, m_prefabType) : null;
                GameObject bottomFin = (m_data.age >= GameSettings.ageUntilAdult) ? FishPrefabs.Instance.GetBottomFin(finType, curFrame, m_prefabType) : null;
                GameObject sideFin   = FishPrefabs.Instance.GetSideFin(finType, curFrame, m_prefabType);
                GameObject tail      = FishPrefabs.Instance.GetTail   (bodyType, curFrame, m_prefabType);

                // The name prefix before the first underscore keys the fin-frame lookup. Without a
                // top fin (below adult age), the body prefix is used for both keys.
                string bodyName     = body.name.Split('_')[0];
                string finName
                    = topFin ? topFin.name.Split('_')[0]
                    : bodyName;

                FishEditorFinFrame finFrame = FishPrefabs.Instance.GetFinFrame(bodyName, finName, curFrame);

                m_bodies[curFrame] = body.GetComponent<FishBody>();
                m_bodies[curFrame].SetFins(topFin, bottomFin, sideFin, tail, finFrame, m_prefabType);
            }
        }

        // Setup the layer and collider
        var bounds = GetBounds();
        // Image fish move onto the UI layer and get no collider here. Sprite fish get a trigger
        // box 1.3 times the body size, e.g. bounds 100 by 40 give a box of 130 by 52 by 20.
        if (m_prefabType == FishPrefabs.PrefabType.Image) {
            Utils.SetLayerRecursively(gameObject, "UI");
        }
        else {
            var bc = this.GetComponent <BoxCollider>();
            if (this.GetComponent <BoxCollider>() == null) {
                bc = gameObject.AddComponent <BoxCollider>();
            }
            bc.size = new Vector3(
                bounds.size.x * 1.3f, // padding to make it easier to select fish
                bounds.size.y * 1.3f, // padding to make it easier to select fish
                20 // needs depth to be clickable in 3D
            );
            bc.isTrigger = true;
        }

        // Cache animation
        if (m_lastAgeAppearanceWasUpdatedFor < GameSettings.ageUntilTeen &&
                m_data.age >= GameSettings.ageUntilTeen) {
            m_fishRoot.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
        }
        m_lastAgeAppearanceWasUpdatedFor = m_data.age;
        SyncFishAppearanceToFrame();

        // Adjust canvas postion based on new bounds size
        m_canvasRoot.transform.localPosition = new Vector3(0, 50.0f + bounds.size.y/2, 0);

    }

    /// <summary>
    /// Each listed body and fin pair marks the fish magic and sets its kind. Only the golden guppy
    /// pair also swaps both parts to 900 for the prefab lookup. A pair that matches nothing leaves
    /// the flag and kind unchanged.
    /// </summary>
    void ModifyPartsIfMagic(ref int bodyType, ref int finType) {
        if (bodyType == 9 && finType == 7) {
            m_bIsMagic = true;
            m_magicFish = MagicFish.Fertility;
        } else if (bodyType == 8 && finType == 12) {
            m_bIsMagic = true;
            m_magicFish = MagicFish.Sustenance;
        } else if (bodyType == 18 && finType == 15) {
            m_bIsMagic = true;
            m_magicFish = MagicFish.Curing;
        } else if (bodyType == 15 && finType == 8) {
            m_bIsMagic = true;
            m_magicFish = MagicFish.Growth;
        } else if (bodyType == 6 && finType == 2) {
            m_bIsMagic = true;
            m_magicFish = MagicFish.Health;
        } else if (bodyType == 19 && finType == 3) {
            m_bIsMagic = true;
            m_magicFish = MagicFish.Mutation;
        } else if (bodyType == 7 && finType == 13) {
            bodyType = 900;
            finType  = 900;
            m_bIsMagic = true;
            m_magicFish = MagicFish.GoldenGuppy;
        }
    }

    /// <summary>
    /// Unity calls OnEnable on instantiation, before Init. The emitters start hidden, and
    /// UpdateSicknessIndicators and InitAppearance turn on the ones that apply.
    /// </summary>
    void OnEnable () {
        m_ickEmitter.SetActive(false);
        m_fungalEmitter.SetActive(false);
        m_magicEmitter.SetActive(false);
    }

    /// <summary>
    /// The bubble coroutine runs for as long as this component stays enabled.
    /// </summary>
    void Start() {
        m_randomOffset = UnityEngine.Random.Range(0.0f, 1.0f);
        StartCoroutine(_BubbleEmitter());
    }
    void Update() {
        if (Health > 0) {
            UpdateAppearanceBasedOnMovementState();
        }

        UpdateStatus();

        // There are three cases. No timer set: scale eases toward the target each frame. Timer set
        // but not reached: scale is frozen. Timer reached: the fish rebuilds, jumps to its new
        // size and plays the growth effects. Example: hormone at time 100 and distance 500 fires
        // at 103.
        bool scaleTimerExpired = (Time.time > m_delayScaleUpdateUntilTime);
        bool scaleTimerSet = (m_delayScaleUpdateUntilTime > 0.01f);
        if (!scaleTimerSet) {
            UpdateScale(true);
        }
        else if (scaleTimerExpired) {
            // Ensure the scale IMMEDIATELY updates here because
            // the fish has now grown.
            InitAppearance();
            UpdateScaleForAge();
            UpdateScale(true);
            m_delayScaleUpdateUntilTime = 0;
            SoundController.PlayEffect("pickSplash");

            m_growthEmitter.Emit(1);
            m_sparkleEmitter.Play();
        }

        //Add to the times so some randomness is applied
        m_timeSinceLastRest += Time.deltaTime;

        if (m_fishState == FishState.RESTING) {
            m_restingSinTime += Time.deltaTime;
        }
        else {
            m_restingSinTime = 0.0f;
        }
        m_timeSinceLastLead += Time.deltaTime;
        m_lastBobbingTime = m_bobbingTime;
        m_bobbingTime += Time.deltaTime;
    }

    void FixedUpdate() {
        //Bobbing effect
        if (m_fishState != FishState.BREEDING && m_fishState != FishState.DRAGGED) {
            // If the handler below leaves vertical velocity alone, this term and the later one
            // cancel down to the change in bob offset. If the handler overwrites velocity, only
            // the later term remains, so the fish rides up to ±20 on top of its swim speed.
            m_rigidbody.velocity = new Vector3(m_rigidbody.velocity.x, m_rigidbody.velocity.y - Mathf.Sin(m_lastBobbingTime + m_randomOffset) * 20.0f, m_rigidbody.velocity.z);
        }
        // This is checked every step. ChangeState runs any leave logic for the old state, such as
        // ending a lead or a rest.
        if (Health <= 0) {
            ChangeState(FishState.DEAD);
        }

        //Change behaviours depending on state
        switch (m_fishState) {
            case FishState.SWIM_NORMAL:
                HandleSwimNormal();
                break;
            case FishState.TANK_TAP:
                HandleTankTap();
                break;
            case FishState.LEAD_FISH:
                HandleLeadFish();
                break;
            case FishState.FOLLOW_FISH:
                HandleFollowFish();
                break;
            case FishState.BREEDING:
                HandleBreeding();
                break;
            case FishState.RESTING:
                HandleResting();
                break;
            case FishState.DEAD:
                HandleDead();
                break;
        }

        //Bobbing effect
        if (m_fishState != FishState.BREEDING && m_fishState != FishState.DRAGGED) {
            m_rigidbody.velocity = new Vector3(m_rigidbody.velocity.x, m_rigidbody.velocity.y + Mathf.Sin(m_bobbingTime + m_randomOffset) * 20.0f, m_rigidbody.velocity.z);
        }

        //Don't let any state let the fish out of the tank
        if (m_fishState != FishState.BREEDING && m_fishState != FishState.DRAGGED) {
            ClampFishInTank();
        }
    }

    /// <summary>
    /// Within 20 units of a side wall and moving outward, the whole velocity is reversed and a turn
    /// animation starts. Breeding velocity has no y, so only x flips in effect.
    /// </summary>
    void HandleBreeding() {
        //Bounce off the walls in the breeding tank
        if ((transform.localPosition.x < (m_tank.Left + 20) && m_rigidbody.velocity.x < 0) || (transform.localPosition.x > (m_tank.Right - 20) && m_rigidbody.velocity.x > 0)) {
            m_rigidbody.velocity *= -1;
            TurnAround();

        }
    }

    /// <summary>
    /// A dead fish rises at 10 per second until it is 100 units plus up to 50 more below the top.
    /// For example, top 500 with offset 0.4 stops at 380. Horizontally it drifts at 10 per second
    /// toward Left plus (index / count) times the tank width.
    /// </summary>
    void HandleDead() {
        //when dead float up to just below the top of the tank
        if (transform.position.y < (m_tank.Top - 100 - (m_randomOffset * 50.0f))) {
            m_rigidbody.velocity = new Vector3(0, 10, 0);
        }
        else {
            m_rigidbody.velocity = Vector3.zero;
        }

        //since there is no animation for dead fish
        //spread them out horizontally based on their index in the tank
        int numFish = m_tank.NumFish;
        int fishIndex = m_tank.GetFishIndex(Id);
        // For example, Left -500, Right 500, index 2 of 4: -500 + 0.5 * 1000 gives a target x of
        // 0.
        int positionIndex = (int)(m_tank.Left + ((float)fishIndex / (float)numFish) * (Vector2.Distance(new Vector2(m_tank.Left, 0), new Vector2(m_tank.Right, 0))));

        if (transform.position.x < positionIndex) {
            m_rigidbody.velocity = new Vector3(10, m_rigidbody.velocity.y, m_rigidbody.velocity.z);
        }
        else {
            m_rigidbody.velocity = new Vector3(-10, m_rigidbody.velocity.y, m_rigidbody.velocity.z);
        }
    }

    void HandleResting() {
        if ( !m_bBeganResting ) {
            m_bBeganResting = true;
            // The resting coroutine is started once per rest and returns the fish to normal
            // swimming after 8..10 seconds. LeaveRestState clears the flag and stops the pending timer
            // so the next rest starts a new one.
            m_restCoroutine = StartCoroutine( WaitAndLeaveTapLocation( UnityEngine.Random.Range(8.0f, 10.0f) ) );
        }
        // Horizontal speed decays 2% per step toward zero. Vertical speed is replaced by a ±10
        // sine driven by the time spent resting.
        Vector3 rigidBodyVel = m_rigidbody.velocity;
        rigidBodyVel.x = Mathf.Lerp(rigidBodyVel.x, 0, 0.02f);
        rigidBodyVel.y = Mathf.Sin(m_restingSinTime + m_randomOffset) * 10.0f;
        m_rigidbody.velocity = rigidBodyVel;
        SetBodySpeed(m_rigidbody.velocity);
    }

    /// <summary>
    /// Reaching the front waypoint (within 60 units in x and y) removes it and may start a rest: a
    /// 10% roll, and only after 10 seconds since the last rest. When the queue empties, the fish
    /// either leads or plans new waypoints. It then steers to the front point and turns to face it.
    /// </summary>
    void HandleSwimNormal() {
        //First, see if the fish is possibly going to chose to rest
        if (m_wayPoints.Count > 0) {
            if (Vector2.Distance(new Vector2(m_wayPoints[0].x, m_wayPoints[0].y), new Vector2(transform.position.x, transform.position.y)) < 60) {
                m_wayPoints.RemoveAt(0);
                if (UnityEngine.Random.Range(0.0f, 1.0f) <= m_restChance && m_timeSinceLastRest > m_restTimeCutoff) {
                    m_timeSinceLastRest = 0;
                    // The state is set directly, so the next HandleResting call starts the rest
                    // timer.
                    m_fishState = FishState.RESTING;
                    return;
                }
            }
        }
        if (m_wayPoints.Count == 0) {
            //Check to see if it will lead or continue to another point in the tank
            if (UnityEngine.Random.Range(0.0f, 1.0f) <= m_leadChance && m_timeSinceLastLead > m_leadTimeCutoff) {
                m_timeSinceLastLead = 0;
                StartLeadState();
                return;
            }
            SetWayPoints();
        }
        SwimToWorldPoint(m_wayPoints[0]);

        if (m_wayPoints[0].x < transform.position.x && m_movementState == MovementState.East) {//east is right
            TurnAround();
        }
        else if (m_wayPoints[0].x > transform.position.x && m_movementState == MovementState.West) {//west is left
            TurnAround();
        }
    }

    /// <summary>
    /// Waypoints are handled as in normal swimming but with no chance to rest. After 20 to 25
    /// seconds, ChangeState ends the lead, which releases the followers.
    /// </summary>
    void HandleLeadFish() {
        if (m_wayPoints.Count > 0) {
            if (Vector2.Distance(new Vector2(m_wayPoints[0].x, m_wayPoints[0].y), new Vector2(transform.position.x, transform.position.y)) < 60) {
                m_wayPoints.RemoveAt(0);
            }
        }

        if (m_wayPoints.Count == 0) {
            SetWayPoints();
        }

        SwimToWorldPoint(m_wayPoints[0]);

        //This fish is the lead fish so update all the follow positions
        UpdateFollowPositions();

        //Once the leading time current is reset
        m_timeLeading += Time.deltaTime;
        if (m_timeLeading > m_leadingTimeCutoff) {
            ChangeState(FishState.SWIM_NORMAL);
        }
    }

    /// <summary>
    /// m_followPoint is rewritten every step by the leader through SetFollowerPoint. The fish
    /// follows until the leader's ResetFollowers sends it back to normal swimming.
    /// </summary>
    void HandleFollowFish() {
        SwimToWorldPoint(m_followPoint);

        if (m_followPoint.x < transform.position.x && m_movementState == MovementState.East) {//east is right
            TurnAround();
        }
        else if (m_followPoint.x > transform.position.x && m_movementState == MovementState.West) {//west is left
            TurnAround();
        }
    }

    /// <summary>
    /// Arriving within 200 units of the tap switches to resting, which returns the fish to swimming
    /// after 8 to 10 seconds.
    /// </summary>
    void HandleTankTap() {
        if (Vector2.Distance(new Vector2(m_tapLocation.x, m_tapLocation.y), new Vector2(transform.position.x, transform.position.y)) < 200) {
            ChangeState(FishState.RESTING);
        }
        else {
            SwimToWorldPoint(m_tapLocation);
        }
    }

    /// <summary>
    /// Only a settled West or East starts a turn; a fish already turning keeps its movement state.
    /// A leader also mirrors every follower offset in x so the formation flips with its heading.
    /// </summary>
    void TurnAround() {
        switch (m_movementState) {
            case MovementState.East:
                m_movementState = MovementState.TurningWest;
                break;
            case MovementState.West:
                m_movementState = MovementState.TurningEast;
                break;
            default:
                break;
        }

        if (m_fishState == FishState.LEAD_FISH) {
            for (int followPointsIndex = 0; followPointsIndex < m_followPoints.Count; followPointsIndex++) {
                m_followPoints[followPointsIndex] = new Vector3(m_followPoints[followPointsIndex].x * -1.0f, m_followPoints[followPointsIndex].y, m_followPoints[followPointsIndex].z);
            }
        }
    }

    /// <summary>
    /// On the last animation position the turn settles. UpdateScaleForAge then reflips the dead
    /// graphics, and the root flips on the next UpdateScale.
    /// </summary>
    void UpdateAppearanceBasedOnMovementState() {
        switch (m_movementState) {
            case MovementState.TurningEast:
                if (Time.time - m_lastFrameUpdateTime > SECONDS_PER_FRAME) {
                    NextFrame();
                    if (m_frameNum == 6) {
                        m_movementState = MovementState.East;
                        UpdateScaleForAge();
                    }
                }
                break;
            case MovementState.TurningWest:
                if (Time.time - m_lastFrameUpdateTime > SECONDS_PER_FRAME) {
                    NextFrame();
                    if (m_frameNum == 0) {
                        m_movementState = MovementState.West;
                        UpdateScaleForAge();
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Wraps from position 8 back to 0 and records the time for the 0.07-second spacing.
    /// </summary>
    void NextFrame() {
        m_frameNum++;
        if (m_frameNum >= m_animation.Length) {
            m_frameNum = 0;
        }
        SyncFishAppearanceToFrame();
        m_lastFrameUpdateTime = Time.time;
    }

    /// <summary>
    /// Activates only the frame whose index equals m_animation at the current position. A dead fish
    /// is skipped because its root is hidden.
    /// </summary>
    void SyncFishAppearanceToFrame() {
        if (Health <= 0) {
            return;
        }
        for (int curFrame = 0; curFrame < m_bodies.Length; curFrame++) {
            GameObject body = m_bodies[curFrame].gameObject;
            if (body != null) {
                body.SetActive(curFrame == m_animation[m_frameNum]);
            }
        }
    }

    /// <summary>
    /// Sprite fish get a random depth between -250 and -10 to layer them. Image fish stay at z 0.
    /// </summary>
    Vector3 GetRandomPositionInTank() {
        return new Vector3(
            UnityEngine.Random.Range(m_tank.Left, m_tank.Right),
            UnityEngine.Random.Range(m_tank.Bottom, m_tank.Top),
            (m_prefabType == FishPrefabs.PrefabType.Sprite) ? UnityEngine.Random.Range(-250f, -10f) : 0
        );
    }

    /// <summary>
    /// While touching another collider, the fish is pushed with a force of 500 directly away from
    /// it in x and y. Its facing is then resynced to the new horizontal direction.
    /// </summary>
    void OnCollisionStay(Collision collision) {
        Vector3 colision = collision.gameObject.transform.localPosition;
        Vector3 value = Vector3.Normalize(transform.localPosition - colision) * 500;
        value.z = 0.0f;
        m_rigidbody.AddForce(value);

        SyncMovementStateToVelocity();
    }

    /// <summary>
    /// A velocity against the current facing starts or redirects a turn. A fish mid-turn can switch
    /// to the opposite turn while its frame counter keeps advancing.
    /// </summary>
    void SyncMovementStateToVelocity() {
        switch (m_movementState) {
            //West is left
            case MovementState.West:
            case MovementState.TurningWest:
                if (m_rigidbody.velocity.x > 0)
                    m_movementState = MovementState.TurningEast;
                break;

            //East is right
            case MovementState.TurningEast:
            case MovementState.East:
                if (m_rigidbody.velocity.x < 0)
                    m_movementState = MovementState.TurningWest;
                break;
        }
    }



    /// <summary>
    /// Every 3 to 6 seconds a living fish emits 2 to 4 bubbles (the int maximum is excluded).
    /// </summary>
    IEnumerator _BubbleEmitter() {
        while (true) {
            float secondsToWait = UnityEngine.Random.Range(3f, 6f);
            yield return new WaitForSeconds(secondsToWait);
            if (Health > 0) {
                m_bubbleEmitter.Emit(UnityEngine.Random.Range(2, 5));
            }
        }
    }

    /// <summary>
    /// Only living fish in the dropping tank react. The impulse toward the food is a random 800 to
    /// 1600 divided by max(1, distance / 4). At distance 400 it is 8 to 16; within 4 units it is
    /// the full 800 to 1600. z is matched to the fish so there is no depth pull.
    /// </summary>
    void HandleFoodDropped(int tankIndex, Vector3 position) {
        if (Health <= 0 || tankIndex != TankIndex) {
            return;
        }

        float distance;
        Vector3 direction;
        Vector3 force;

        position.z = transform.position.z;
        distance = Mathf.Max(1, Vector3.Distance(transform.position, position) / 4);
        direction = position - transform.position;
        force = direction.normalized * ( 1/distance * UnityEngine.Random.Range(800f, 1600f) );

        m_rigidbody.AddForce(force, ForceMode.Impulse);

        SyncMovementStateToVelocity();
    }

    /// <summary>
    /// InitAppearance rebuilds only on a threshold crossing. UpdateScaleForAge sets a new target
    /// that Update approaches at 1.8 scale units per second.
    /// </summary>
    void HandleDailyCheckComplete() {
        // Update the fish's scale if that tween isn't current doing anything.
        if (m_delayScaleUpdateUntilTime <= 0.01f) {
            InitAppearance();
            UpdateScaleForAge();
        }
    }

    void HandleFishAppearanceChanged(int fishId) {
        if (fishId != Id) {
            return;
        }
        InitAppearance();
    }

    void HandleInfoButtonPressed() {
        UpdateStatus();
    }

    /// <summary>
    /// The delay is 2 seconds plus 1 second per 500 units from the drop point, e.g. 2.5 seconds at
    /// 250 units. The adult check uses the age the frames were last built for, not the current age.
    /// </summary>
    void HandleGrowthHormoneUsed(int tankIndex, Vector3 position) {
        // Ignore if it's a different tank
        if (TankIndex != tankIndex) {
            return;
        }
        // Ignore if adult or dead
        if (m_lastAgeAppearanceWasUpdatedFor >= GameSettings.ageUntilAdult ||
            Health == 0) {
            return;
        }

        position.z = transform.position.z;
        float distance = Mathf.Max(1, Vector3.Distance(transform.position, position));
        m_delayScaleUpdateUntilTime = Time.time + 2 + (distance/500.0f);
    }

    private static Color m_statusColorPregnant  = new Color(1, 0.8235294f, 0.99215686f, 1);
    private static Color m_statusColorIck       = new Color(0.73333335f, 1, 0.73333335f, 1);
    private static Color m_statusColorFungal    = new Color(0.8156863f, 0.73333335f, 1, 1);

    /// <summary>
    /// The label shows only while info mode is on and the fish is alive and not dragged. Fungal (1)
    /// takes precedence over ick (2), and both take precedence over pregnancy.
    /// </summary>
    private void UpdateStatus() {
        if (GameControl.Instance.IsInfoActive && Health > 0 && !Dragging) {
            m_canvasRoot.SetActive(true);

            if (m_data.infested == 1) {
                m_statusText.text = "SICK (FUNGAL)";
                m_statusText.color = m_statusColorFungal;
            }
            else if (m_data.infested == 2) {
                m_statusText.text = "SICK (ICK)";
                m_statusText.color = m_statusColorIck;
            }
            else if (IsPregnant) {
                m_statusText.text = "PREGNANT";
                m_statusText.color = m_statusColorPregnant;
            }
            else {
                m_statusText.text = string.Empty;
            }
        }
        else {
            m_canvasRoot.SetActive(false);
        }
    }

    private void HandleFishRevived(int fishId) {
        if (fishId == Id) {
            // Zero defeats the skip test in InitAppearance, so the living frames are always
            // rebuilt and the dead graphic hidden. ChangeState then moves the fish out of DEAD.
            m_lastAgeAppearanceWasUpdatedFor = 0;
            InitAppearance();
            UpdateScaleForAge();
            m_fishRoot.SetActive(true);
            ChangeState(FishState.SWIM_NORMAL);
        }
    }

    /// <summary>
    /// Infection effects show only on living fish: value 1 drives the fungal emitter and 2 the ick
    /// emitter.
    /// </summary>
    void UpdateSicknessIndicators() {
        m_fungalEmitter.SetActive(m_data.health > 0 && m_data.infested == 1);
        m_ickEmitter.SetActive(m_data.health > 0 && m_data.infested == 2);
    }

    /// <summary>
    /// With thresholds of 10 and 20: age 5 gives 0.6 + 0.2 * 0.5 = 0.7, age 15 gives 0.5 + 0.3 *
    /// 0.5 = 0.65, and age 25 caps at 0.8. The dead scale at age 10 is 0.4 + 0.4 * 0.5 = 0.6.
    /// </summary>
    void UpdateScaleForAge() {
        float scale; float deadScale;

        if (Age < GameSettings.ageUntilTeen) {
            scale = 0.6f + (0.2f * (Age  / (float)GameSettings.ageUntilTeen));
        }
        else {
            scale = 0.5f + (0.3f * Mathf.Min(1, (Age - GameSettings.ageUntilTeen) /
                 (float)(GameSettings.ageUntilAdult - GameSettings.ageUntilTeen)));
        }

        deadScale = 0.4f + (0.4f * Mathf.Min(1, Age / (float)GameSettings.ageUntilAdult));

        SetScale(scale, deadScale);
    }

    /// <summary>
    /// For TankIndex -1 nothing changes, so the last target is kept. Otherwise the living target is
    /// clamped to 0.5 to 0.8 and the dead scale to 0.4 to 0.8. Dead graphics are flipped for the
    /// facing at the time of the call.
    /// </summary>
    void SetScale(float regularScale, float deadScale) {
        if (TankIndex == -1) {
            return;
        }

        if (regularScale < 0.5f) {
            regularScale = 0.5f;
        } else if (regularScale > 0.8f) {
            regularScale = 0.8f;
        }

        if (deadScale < 0.4f) {
            deadScale = 0.4f;
        } else if (deadScale > 0.8f) {
            deadScale = 0.8f;
        }

        m_scale = regularScale;

        if (m_movementState == MovementState.East) {
            m_deadFishSprite.transform.localScale = new Vector3(-deadScale, deadScale, 1.0f);
            m_deadFishImage.transform.localScale  = new Vector3(-deadScale, deadScale, 1.0f);
        }
        else {
            m_deadFishSprite.transform.localScale = new Vector3(deadScale, deadScale, 1.0f);
            m_deadFishImage.transform.localScale  = new Vector3(deadScale, deadScale, 1.0f);
        }
    }

    /// <summary>
    /// True eases from the current size at 1.8 units per second; at 60 frames per second that is
    /// 0.03 per frame, so 0.5 to 0.8 takes about 10 frames. False jumps straight to the target. The
    /// sign follows the facing.
    /// </summary>
    void UpdateScale(bool bMoveTowards) {
        float currentScale = Mathf.Abs( m_fishRoot.transform.localScale.x );
        float desiredScale = m_scale;

        if (bMoveTowards) {
            desiredScale = Mathf.MoveTowards(currentScale, desiredScale, 1.8f * Time.deltaTime);
        }

        if (m_movementState == MovementState.East) {
            m_fishRoot.transform.localScale = new Vector3(-desiredScale, desiredScale, 1.0f);
        }
        else {
            m_fishRoot.transform.localScale = new Vector3( desiredScale, desiredScale, 1.0f);
        }
    }

    /// <summary>
    /// Every press on a fish raises these three game events, in this order.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
        EventManager.Game.OnFishSelected(this);
        EventManager.Game.OnTankItemDecorationInfoPanelHid();
        EventManager.Game.OnMouseDownOnObjectInTank();
    }

    public void OnPointerUp(PointerEventData eventData) {
        // A release deselects only fish whose TankIndex is -1.
        if (TankIndex == -1) {
            EventManager.Game.OnFishDeselected(this);
        }

        EventManager.Game.OnMouseUpOnObjectInTank();
    }

    /// <summary>
    /// ChangeState ends any rest or lead before dragging. A kinematic body stops physics from
    /// moving the fish. Its images stop taking raycasts, and it is registered as the dragged
    /// transform.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) {
        m_positionBeforeDrag = transform.position;
        ChangeState(FishState.DRAGGED);
        m_bDragging = true;
        m_velocityBeforeDragging = m_rigidbody.velocity;
        m_rigidbody.isKinematic = true;
        Utils.SetLayerRecursively(gameObject, "NotMain");

        Image[] images = gameObject.GetComponentsInChildren<Image>(true);
        foreach (Image image in images) {
            image.raycastTarget = false;
        }

        if (Health > 0) {
            for (int bodyCounter = 0; bodyCounter < m_bodies.Length; bodyCounter++) {
                m_bodies[bodyCounter].GetComponent<FishBody>().SpeedUp();
            }
        }
        SoundController.PlayEffect("pickSplash");
        TankDragManager.CurrentlyDragged = transform;
    }

    /// <summary>
    /// The pointer is converted through the press camera at the fish's own depth, and the fish is
    /// held 45 units above it.
    /// </summary>
    public void OnDrag(PointerEventData eventData) {
        Vector3 oldPosition = transform.position;
        Vector3 worldPosition = eventData.pressEventCamera.ScreenToWorldPoint(eventData.position);
        worldPosition.z = oldPosition.z;
        transform.position = worldPosition + (Vector3.up * 45);
    }

    /// <summary>
    /// Restores the layer, raycasting and body speed, then decides by local position against the
    /// current tank. From TankIndex -1, dropping outside moves the fish to the current tank unless
    /// that tank is full, in which case it returns to breeding. From another tank, it swims unless
    /// the breeding tank is full. Dropping inside resumes breeding or swimming.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData) {
        m_bDragging = false;
        m_rigidbody.isKinematic = false;
        Utils.SetLayerRecursively(gameObject, (m_prefabType == FishPrefabs.PrefabType.Image) ? "UI" : "Default");

        Image[] images = gameObject.GetComponentsInChildren<Image>(true);
        foreach (Image image in images) {
            image.raycastTarget = true;
        }

        if (Health > 0) {
            for (int bodyCounter = 0; bodyCounter < m_bodies.Length; bodyCounter++) {
                m_bodies[bodyCounter].GetComponent<FishBody>().SlowDown();
            }
        }

        EventManager.Game.OnMouseUpOnObjectInTank();
        TankDragManager.CurrentlyDragged = null;

        GameObject targetTankObject = GameObject.FindGameObjectWithTag("MainTankSystem");

        bool bDroppedOutsideTank = transform.localPosition.x < m_tank.Left || transform.localPosition.x > m_tank.Right || transform.localPosition.y > m_tank.Top || transform.localPosition.y < m_tank.Bottom;
        if (bDroppedOutsideTank) {
            if (TankIndex == -1) {
                //I'm dropping the fish outside of the breeding tank
                GameObject mainTank = targetTankObject;
                if (mainTank.GetComponent<TankSystem>().NumFish >= mainTank.GetComponent<TankSystem>().Capacity) {
                    //tank is already full
                    transform.position = m_positionBeforeDrag;
                    ChangeToBreedState_Request();
                } else {
                    GameControl.Instance.MoveFishToTank(Id, TankIndex, GameControl.Instance.CurrentTankIndex);
                    if (Health > 0) {
                        ChangeState(FishState.SWIM_NORMAL);
                    }
                    else {
                        ChangeState(FishState.DEAD);
                    }
                }
            } else {
                //I'm dropping the fish outside of the main tank
                TankSystem newTank = GameObject.FindGameObjectWithTag("BreedingTank").GetComponent<TankSystem>();
                // This compares the pointer's screen position with the breeding tank's bounds.
                bool bNotInNewTank = eventData.position.x < newTank.Left || eventData.position.x > newTank.Right || eventData.position.y < newTank.Bottom || eventData.position.y > newTank.Top;
                if (bNotInNewTank) {
                    Debug.Log("I am outside the bounds of the aquarium and also outside the bounds of the breeding tank");
                    ChangeState(FishState.SWIM_NORMAL);
                }
                else {
                    if (newTank.NumFish >= newTank.Capacity) {
                        transform.position = m_positionBeforeDrag;
                        ChangeState(FishState.SWIM_NORMAL);
                    }
                }
            }

        }
        else {
            if (TankIndex == -1) {
                ChangeToBreedState_Request();
            }
            else {
                ChangeState(FishState.SWIM_NORMAL);
            }

        }
    }

    /// <summary>
    /// The push toward the point is capped at 300 horizontally and 75 vertically, a quarter of that
    /// when dead. Body speed uses the speed from before this step's lerp. Example: point 1000 right
    /// and 10 up, scalar 0.5, from rest: push (300, 10), target (150, 5), new speed (45, 1.5).
    /// </summary>
    void SwimToWorldPoint(Vector3 point) {
        float maxHorizMomentum = 300.0f * ((Health > 0) ? 1.0f : 0.25f);
        float maxVertMomentum = 25.0f * ((Health > 0) ? 1.0f : 0.25f) * 3.0f;
        Vector3 pushForce = Vector3.zero;
        pushForce.x = Mathf.Clamp(point.x - transform.position.x, -maxHorizMomentum, maxHorizMomentum);
        pushForce.y = Mathf.Clamp(point.y - transform.position.y, -maxVertMomentum, maxVertMomentum);
        pushForce = ClampMinVelocityVector(pushForce);

        //Send the forces to the fish body
        SetBodySpeed(m_currentSpeed);

        LerpSpeed(pushForce, 0.3f);

        m_rigidbody.velocity = m_currentSpeed;
    }

    /// <summary>
    /// Nonzero components smaller than 5 are raised to 5 with the same sign, e.g. -2 becomes -5.
    /// Zero stays zero.
    /// </summary>
    Vector3 ClampMinVelocityVector(Vector3 velocity) {
        if (Mathf.Abs(velocity.x) < 5 && velocity.x != 0) {
            velocity.x = (velocity.x / Mathf.Abs(velocity.x)) * 5;
        }
        if (Mathf.Abs(velocity.y) < 5 && velocity.y != 0) {
            velocity.y = (velocity.y / Mathf.Abs(velocity.y)) * 5;
        }
        return velocity;
    }


    /// <summary>
    /// Clamps a point's x and y to the tank bounds and leaves z untouched.
    /// </summary>
    Vector3 KeepVectorInTank(Vector3 point) {
        if (point.x < m_tank.Left) {
            point.x = m_tank.Left;
        }
        if (point.x > m_tank.Right) {
            point.x = m_tank.Right;
        }
        if (point.y < m_tank.Bottom) {
            point.y = m_tank.Bottom;
        }
        if (point.y > m_tank.Top) {
            point.y = m_tank.Top;
        }
        return point;
    }

    /// <summary>
    /// Each axis is mapped into 0 to 1 (horizontal 5 to 300, vertical 5 to 25) and the two are
    /// averaged. For example, (152.5, 15) gives (0.5 + 0.5) / 2 = 0.5.
    /// </summary>
    void SetBodySpeed(Vector3 velocity) {
        if (Health > 0) {
            float clampedHoriz = Mathf.Clamp(Mathf.Abs(velocity.x), 5, 300);
            float clampedVert = Mathf.Clamp(Mathf.Abs(velocity.y), 5, 25);
            float ratio = ((clampedHoriz - 5) / 295 + (clampedVert - 5) / 20) / 2;
            for (int bodyCounter = 0; bodyCounter < m_bodies.Length; bodyCounter++) {
                m_bodies[bodyCounter].GetComponent<FishBody>().SetSpeed(ratio);
            }
        }

    }

    void LerpSpeed(Vector3 desiredSpeed, float t) {
        Vector3 currentSpeed = m_currentSpeed;

        // Each physics step closes 30% of the gap to the scaled target.
        currentSpeed = Vector3.Lerp(m_currentSpeed, desiredSpeed * m_variedSpeedScalar, t);

        m_currentSpeed = currentSpeed;
    }


    //Tank tap methods
    public void SetTapLocation(Vector3 location) {
        location = KeepVectorInTank(location);
        m_tapLocation = location;
    }

    IEnumerator WaitAndLeaveTapLocation(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        // The handle is cleared first so that LeaveRestState, run by ChangeState, does not stop
        // this same running coroutine.
        m_restCoroutine = null;
        ChangeState(FishState.SWIM_NORMAL);
    }

    //Wandering methods
    void SetWayPoints() {
        int numWayPoints = UnityEngine.Random.Range(m_minNumWayPoints, m_maxNumWayPoints);

        SetMoreRealisticRandomPointToMoveTo();
        Vector3 point = (Vector3)m_positionToMoveTo;
        point.y = transform.position.y;

        // The distance is truncated to int before the division.
        int xDiff = (int)Vector3.Distance(transform.position, point) / numWayPoints;

        float wayPointXVariationAmount = xDiff * 0.4f;

        for (int wayPointCounter = 0; wayPointCounter < numWayPoints - 1; wayPointCounter++) {
            Vector3 wayPoint = new Vector3();
            wayPoint.y = transform.position.y;
            wayPoint.z = transform.position.z;
            if (m_wayPoints.Count == 0) {
                wayPoint.x = (transform.position.x < point.x) ? transform.position.x + xDiff : transform.position.x - xDiff;
                wayPoint.y = transform.position.y + UnityEngine.Random.Range(-m_wayPointYVariationAmount, m_wayPointYVariationAmount);
            }
            else {
                wayPoint.x = (m_wayPoints[m_wayPoints.Count - 1].x < point.x) ? m_wayPoints[m_wayPoints.Count - 1].x + xDiff : m_wayPoints[m_wayPoints.Count - 1].x - xDiff;
                wayPoint.y = m_wayPoints[m_wayPoints.Count - 1].y + UnityEngine.Random.Range(-m_wayPointYVariationAmount, m_wayPointYVariationAmount);
            }
            wayPoint.y = Mathf.Clamp(wayPoint.y, m_tank.Bottom, m_tank.Top);
            m_wayPoints.Add(wayPoint);
        }

        point.y = m_wayPoints[m_wayPoints.Count - 1].y + UnityEngine.Random.Range(-m_wayPointYVariationAmount, m_wayPointYVariationAmount);
        point.y = Mathf.Clamp(point.y, m_tank.Bottom, m_tank.Top);
        m_wayPoints.Add(point);

        for (int wayPointCounter = 1; wayPointCounter < m_wayPoints.Count; wayPointCounter++) {
            float adjustedX = m_wayPoints[wayPointCounter].x;
            adjustedX += UnityEngine.Random.Range(-wayPointXVariationAmount, wayPointXVariationAmount);
            adjustedX = Mathf.Clamp(adjustedX, m_tank.Left, m_tank.Right);
            m_wayPoints[wayPointCounter] = new Vector3(adjustedX, m_wayPoints[wayPointCounter].y, m_wayPoints[wayPointCounter].z);
        }

        if (m_wayPoints[0].x < transform.position.x && m_movementState == MovementState.East) {//east is right
            TurnAround();
        }
        else if (m_wayPoints[0].x > transform.position.x && m_movementState == MovementState.West) {//west is left
            TurnAround();
        }
    }

    /// <summary>
    /// Used only for the first destination, anywhere in the tank.
    /// </summary>
    void SetRandomPointToMoveTo() {
        Vector3 point = Vector3.zero;
        point.z = transform.position.z;
        point.x = UnityEngine.Random.Range(m_tank.Left, m_tank.Right);
        point.y = UnityEngine.Random.Range(m_tank.Top, m_tank.Bottom);

        //To set the correct movement state. If the point doesn't require a turn nothing is done.
        if (point.x < transform.position.x && m_movementState == MovementState.East) {//east is right
            TurnAround();
        }
        else if (point.x > transform.position.x && m_movementState == MovementState.West) {//west is left
            TurnAround();
        }
        m_variedSpeedScalar = UnityEngine.Random.Range(0.3f, 1.0f);
        m_positionToMoveTo = point;
    }

    /// <summary>
    /// After the first destination, a fish left of x = 0 heads somewhere from 300 to Right;
    /// otherwise from Left to -300. The new y is the old one ±200, clamped into the tank.
    /// </summary>
    void SetMoreRealisticRandomPointToMoveTo() {
        if (m_positionToMoveTo != null) {
            float midX = 0;
            float yMovementMaxValue = 200;

            Vector3 point = (Vector3)m_positionToMoveTo;

            point.y = point.y + UnityEngine.Random.Range(-yMovementMaxValue, yMovementMaxValue);

            if (transform.position.x < midX) {
                point.x = UnityEngine.Random.Range(midX + 300, m_tank.Right);
            }
            else {
                point.x = UnityEngine.Random.Range(m_tank.Left, midX - 300);
            }

            point.x = Mathf.Clamp(point.x, m_tank.Left, m_tank.Right);
            point.y = Mathf.Clamp(point.y, m_tank.Bottom, m_tank.Top);

            //To set the correct movement state. If the point doesn't require a turn nothing is done.
            if (point.x < transform.position.x && m_movementState == MovementState.East) {//east is right
                TurnAround();
            }
            else if (point.x > transform.position.x && m_movementState == MovementState.West) {//west is left
                TurnAround();
            }
            m_variedSpeedScalar = UnityEngine.Random.Range(0.3f, 1.0f);
            m_positionToMoveTo = point;
        }
        else {
            SetRandomPointToMoveTo();
        }
    }

    //Lead method
    void StartLeadState() {
        m_fishState = FishState.LEAD_FISH;
        List<Fish> followers = GetFollowerList();
        if (followers.Count == 0) {
            m_fishState = FishState.SWIM_NORMAL;
            LeaveLeaderState();
        }
        else {
            for (int fishIndex = 0; fishIndex < followers.Count; fishIndex++) {
                if (followers[fishIndex].GetComponent<Fish>().GetFishState() == (int)FishState.LEAD_FISH) {
                    //Ensure that there isn't a leader already, there could be issues where two fish decide to lead at the same time.
                    m_fishState = FishState.SWIM_NORMAL;
                    LeaveLeaderState();
                    return;
                }
                else {
                    m_followPoints.Add(GetFollowPosition());
                    m_followPointsRandomSinOffsets.Add(UnityEngine.Random.Range(0.0f, 1.0f));
                    m_followPointSinOffset.Add(Vector3.zero);
                }
            }
            m_followers = followers;
            for (int fishIndex = 0; fishIndex < m_followers.Count; fishIndex++) {
                m_followers[fishIndex].ChangeToFollowState_Request(transform.position + m_followPoints[fishIndex]);
            }
            m_leadingTimeCutoff = UnityEngine.Random.Range(20.0f, 25.0f);
        }

    }

    public void SetFollowerPoint(Vector3 point) {
        m_followPoint = point;
    }

    /// <summary>
    /// Scans every active Fish in the scene. Candidates share this fish's body type and tank and
    /// have a different id.
    /// </summary>
    List<Fish> GetFollowerList() {
        Fish[] allFish = FindObjectsOfType(typeof(Fish)) as Fish[];
        List<Fish> localFollowers = new List<Fish>();
        for (int fishCounter = 0; fishCounter < allFish.Length; fishCounter++) {
            if (allFish[fishCounter].GetComponent<Fish>().Id != Id && allFish[fishCounter].GetComponent<Fish>().BodyType == this.BodyType && allFish[fishCounter].GetComponent<Fish>().TankIndex == this.TankIndex) {
                localFollowers.Add(allFish[fishCounter]);
            }
        }
        return localFollowers;
    }

    /// <summary>
    /// The offset is within ±100 in x and ±150 in y. x is negated when facing east.
    /// </summary>
    Vector3 GetFollowPosition() {
        Vector3 followPoint = new Vector3();

        followPoint.x = UnityEngine.Random.Range(-100.0f, 100.0f);
        followPoint.y = UnityEngine.Random.Range(-150.0f, 150.0f);

        //If the fish is going right flip the x
        if (m_movementState == MovementState.East) {
            followPoint.x *= -1.0f;
        }
        return followPoint;
    }

    /// <summary>
    /// Each follower's phase advances by the step time. One sine drives both axes (±30 in x, ±70 in
    /// y), so the sway is diagonal. Targets are clamped into the tank.
    /// </summary>
    void UpdateFollowPositions() {
        //The leader updates the follow points for all the followers
        for (int followPointOffsetCounter = 0; followPointOffsetCounter < m_followPointSinOffset.Count; followPointOffsetCounter++) {
            m_followPointsRandomSinOffsets[followPointOffsetCounter] += Time.deltaTime;
            Vector3 sinOffset = new Vector3(Mathf.Sin(m_followPointsRandomSinOffsets[followPointOffsetCounter]) * 30.0f, Mathf.Sin(m_followPointsRandomSinOffsets[followPointOffsetCounter]) * 70.0f, 0);
            m_followPointSinOffset[followPointOffsetCounter] = sinOffset;
        }

        for (int followerCounter = 0; followerCounter < m_followers.Count; followerCounter++) {
            Vector3 followerPoint = transform.position + m_followPoints[followerCounter] + m_followPointSinOffset[followerCounter];
            followerPoint = KeepVectorInTank(followerPoint);
            m_followers[followerCounter].SetFollowerPoint(followerPoint);
        }
    }

    /// <summary>
    /// Only fish still following are released, so fish that switched to a tap or a drag are left
    /// alone. The release zeroes their lead timers.
    /// </summary>
    void ResetFollowers() {
        for (int followerIndex = 0; followerIndex < m_followers.Count; followerIndex++) {
            if (m_followers[followerIndex].GetFishState() == (int)FishState.FOLLOW_FISH) {
                m_followers[followerIndex].ChangeToSwimState_Request();
            }
        }
    }

    /// <summary>
    /// Breeding speed is 10 in the facing direction with no vertical speed.
    /// </summary>
    public void ChangeToBreedState_Request() {
        ChangeState(FishState.BREEDING);
        m_rigidbody.velocity = new Vector3(m_movementState == MovementState.East ? 10 : -10, 0, m_rigidbody.velocity.z);
    }

    public void ChangeToSwimState_Request() { //currently called when froze button or in wander state
        if (m_fishState == FishState.FOLLOW_FISH) {
            // A released follower waits 20 seconds before it may lead. The state is set directly,
            // with no leave logic.
            m_timeSinceLastLead = 0;
        }
        m_fishState = FishState.SWIM_NORMAL;
    }

    public void ChangeToTapState_Request(Vector3 tapPoint) {
        switch (m_fishState) {
            case FishState.SWIM_NORMAL:
                // Clearing the waypoints makes normal swimming plan a fresh path after the tap.
                m_wayPoints.Clear();
                break;
            case FishState.RESTING:
                // The rest is left by hand here because these requests set the state directly
                // and do not go through ChangeState's leave logic.
                LeaveRestState();
                break;
            default:
                break;
        }

        SetTapLocation(tapPoint);

        if (m_tapLocation.x < transform.position.x && m_movementState == MovementState.East) {//east is right
            TurnAround();
        }
        else if (m_tapLocation.x > transform.position.x && m_movementState == MovementState.West) {//west is left
            TurnAround();
        }
        m_fishState = FishState.TANK_TAP;
    }

    public void ChangeToFollowState_Request(Vector3 Point) {
        switch (m_fishState) {
            // A dragged fish ignores follow requests.
            case FishState.DRAGGED:
                return;
            case FishState.SWIM_NORMAL:
                m_wayPoints.Clear();
                break;
            case FishState.RESTING:
                LeaveRestState();
                break;
            default:
                break;
        }

        m_fishState = FishState.FOLLOW_FISH;
        m_followPoint = Point;
    }

    // LEAVE STATE //
    void LeaveLeaderState() {
        // Followers are released before the lists that index them are cleared.
        ResetFollowers();
        m_followers.Clear();
        m_followPoints.Clear();
        m_followPointsRandomSinOffsets.Clear();
        m_followPointSinOffset.Clear();
        m_timeLeading = 0;
    }

    /// <summary>
    /// Checks the handle, so it also works when no rest timer is pending.
    /// </summary>
    void LeaveRestState() {
        m_bBeganResting = false;
        if (m_restCoroutine != null) {
            StopCoroutine(m_restCoroutine);
            m_restCoroutine = null;
        }
    }

    /// <summary>
    /// Only BREEDING, LEAD_FISH and RESTING have leave work. A dead fish calls this with DEAD on
    /// every step, which has no leave case, so nothing repeats.
    /// </summary>
    void ChangeState(FishState newState) {
        //Do the state leave functions
        switch (m_fishState) {
            case FishState.BREEDING:
                m_beganBreedingState = false;
                break;
            case FishState.DRAGGED:
                break;
            case FishState.FOLLOW_FISH:
                break;
            case FishState.LEAD_FISH:
                LeaveLeaderState();
                break;
            case FishState.RESTING:
                LeaveRestState();
                break;
            case FishState.SWIM_NORMAL:
                break;
            case FishState.TANK_TAP:
                break;
        }

        m_fishState = newState;
    }

    /// <summary>
    /// Returns the state as an int, which callers compare with (int)FishState values.
    /// </summary>
    public int GetFishState() {
        return (int)m_fishState;
    }

    /// <summary>
    /// Clamps the world position, unlike the local-position tests used for breeding bounces and
    /// drag drops.
    /// </summary>
    public void ClampFishInTank() {
        Vector3 position = transform.position;
        if (position.x < m_tank.Left) {
            position.x = m_tank.Left;
        }
        if (position.x > m_tank.Right) {
            position.x = m_tank.Right;
        }
        if (position.y < m_tank.Bottom) {
            position.y = m_tank.Bottom;
        }
        if (position.y > m_tank.Top) {
            position.y = m_tank.Top;
        }

        transform.position = position;
    }

}
