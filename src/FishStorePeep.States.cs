/*
 * Drives each fish-store customer through a finite state machine: one PeepState subclass per state
 * is activated with its peep, updated by it, and deactivated when the peep's SetState moves it on.
 * Idle rolls dice to choose between buying, visiting an attraction, wandering, idling or leaving.
 * The buying path runs GoToSellTank, BuyFish, GoToCashRegister and then LeaveStore, while
 * attractions run GoToAttraction and then one of the Use states. Movement states derive from
 * PeepStateMoving, which asks a subclass for a destination tile, requests a path, and steps the
 * peep along it until OnArrivedAtDestination picks the next state. States that wait on store
 * events subscribe just before triggering them and unsubscribe on the reply or on deactivation.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base class for a finite state machine state for the FishStore's peeps
/// Basic behavior is to be created, activated, updated, then deactivated and blown away. One instance must be created for each state alias
/// </summary>
public class PeepState
{
    /// <summary>
    /// Identifies which state this instance represents; it is set once at construction and read
    /// through StateId.
    /// </summary>
    private FishStorePeep.State m_stateId;
    /// <summary>
    /// Stays null until the first Activate binds the peep; every subclass hook reads it.
    /// </summary>
    protected FishStorePeep m_peep;

    private FishStorePeep.PeepThought m_thought;

    // what time this state instance was activated
    private float m_startTime;

    public PeepState(FishStorePeep.State stateId)
    {
        m_stateId = stateId;
    }

    public FishStorePeep.State StateId
    {
        get { return m_stateId; }
    }

    /// <summary>
    /// Only subclasses can set this. States set a thought in OnActivate or during the buy decision;
    /// otherwise the instance keeps whatever it last held.
    /// </summary>
    public FishStorePeep.PeepThought Thought
    {
        get; protected set;
    }

    /// <summary>
    /// Activate must run before Update or Deactivate. It binds the peep and records Time.time for
    /// StartTime before calling OnActivate, so overrides can already use both.
    /// </summary>
    public void Activate(FishStorePeep peep)
    {
        m_peep = peep;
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
        get { return m_startTime; }
    }

	protected FishStorePeep Peep
	{
		get { return m_peep; } 
	}

	/// <summary>
	/// The hooks are empty here, so it does not matter where an override places its base call.
	/// </summary>
	protected virtual void OnActivate() {}

    protected virtual void OnDeactivate() {}

    protected virtual void OnUpdate() {}
}

/// <summary>
/// Idle state for a peeps - she/he does a bunch of stuff, but mostly waits for idle anims to play and stuff
/// </summary>
public class PeepStateIdle : PeepState
{
    /// <summary>
    /// Absolute Time.time before which OnUpdate makes no new decision. OnActivate sets it and
    /// DoNothing pushes it later.
    /// </summary>
    private float m_nextDecisionTime;

    public PeepStateIdle(FishStorePeep.State stateId)
        : base(stateId)
    {
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        // Integer Random.Range excludes its upper bound. Peeps spawned during a sale therefore
        // first decide after 1 to 3 seconds, and other peeps after 2 to 5 seconds.
        m_nextDecisionTime = Time.time + (m_peep.SpawnedDuringSale ? Random.Range(1, 4) : Random.Range(2, 6));
        m_peep.PeepAnimator.SetFloat("Speed", 0);
        // A random value in -1..1 gives each idle peep its own facing blend.
        m_peep.PeepAnimator.SetFloat("FacingNorthSouth", Random.Range(-1.0f, 1.0f));

        // Range(0, 6) yields 0 to 5, so one of the six cases always assigns a thought.
        switch(Random.Range(0, 6))
        {
            case 0: Thought = FishStorePeep.PeepThought.HeartFish; break;
            case 1: Thought = FishStorePeep.PeepThought.Heart; break;
            case 2: Thought = FishStorePeep.PeepThought.Football; break;
            case 3: Thought = FishStorePeep.PeepThought.Coffee; break;
            case 4: Thought = FishStorePeep.PeepThought.Happy; break;
            case 5: Thought = FishStorePeep.PeepThought.Puzzled; break;
        }
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        // Clears the phone pose that DoNothing may have switched on, so it does not carry into the
        // next state.
        m_peep.PeepAnimator.SetBool("Phone", false);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // This check comes before the decision timer, so a sale-spawned peep leaves as soon as the
        // sale ends instead of finishing its wait.
        if (m_peep.SpawnedDuringSale && !FishStoreMascot.IsSaleActive)
        {
            LeaveStore();
            return;
        }

        if(Time.time < m_nextDecisionTime)
        {
            return;
        }

        // Force them to buy the Cichlid Goby for the tutorial
        if (GameSave.GetTutorialState(TutorialStepId.WaitToSellFish) == TutorialStepData.TutorialState.Active)
        {
            // While that tutorial step is active, a purchase is attempted on every decision. If no
            // sell tank zone is free, control falls through to the normal rolls.
            if(TryToBuyFish())
            {
                return;
            }
        }

        // Each failed TryTo call falls through to the next roll, so a peep that wanted to buy but
        // found no free zone can still pick an attraction or wander. A 0..99 roll below 80 or 60
        // gives an 80% or 60% chance to try buying.
        int randNum = Random.Range(0, 100);
        int buyChance = m_peep.SpawnedDuringSale ? 80 : 60;
        if (randNum < buyChance)
        {
            if (TryToBuyFish())
            {
                return;
            }
        }
        
        randNum = Random.Range(0, 100);
        // The attraction chance from GameSettings is read as a percentage and compared with a
        // fresh 0..99 roll.
        if (randNum < GameSettings.fishStoreAttractionChance)
        {
            if(TryToGoToAttraction())
            {
                return;
            }
        }

        randNum = Random.Range(0, 100);
        // Fallback split for sale peeps: rolls 0-19 idle (20%), 20-29 wander (10%) and 30-99 leave
        // (70%).
        if(m_peep.SpawnedDuringSale)
        {
            if (randNum < 20 )
            {
                DoNothing();
            }
            else if (randNum < 30)
            {
                GoToANewTile();
            }
            else
            {
                LeaveStore();
            }
        }
        else
        {
            // Regular peeps idle on rolls 0-19 and wander on 20-79. In the remaining 20%, owning
            // the fountain upgrade gives a second roll where 0..30 out of 0..99 (31 in 100) keeps
            // them idling; otherwise they leave.
            if (randNum < 20)
            {
                DoNothing();
            }
            else if (randNum < 80)
            {
                GoToANewTile();
            }
            else if (GameSave.IsInventoryItemAcquired("upgrade_revealfountain") &&
                     Random.Range(0, 100) <= 30)
            {
                DoNothing();
            }
            else
            {
                LeaveStore();
            }
        }
    }

    /// <summary>
    /// Only claims a zone and switches to GoToSellTank; the choice of fish happens later in
    /// PeepStateBuyFish. When FindSellTankZone yields null, it returns false and changes nothing.
    /// </summary>
    private bool TryToBuyFish()
    {
        FishStoreSellTankZone zone = FishStoreControl.Instance.FindSellTankZone();

        if(zone != null)
        {
            m_peep.ClaimSellTankZone(zone);
            m_peep.SetState(FishStorePeep.State.GoToSellTank);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Claims the attraction zone before switching, because GoToAttraction and the Use states read
    /// m_peep.AttractionZone.
    /// </summary>
    private bool TryToGoToAttraction()
    {
        FishStoreAttractionZone zone = FishStoreControl.Instance.FindAttractionZone();

        if (zone != null)
        {
            m_peep.ClaimAttractionZone(zone);
            m_peep.SetState(FishStorePeep.State.GoToAttraction);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Stays in Idle and waits another 3 to 5 seconds (integer range). One time in five it also
    /// switches on the phone animation, which OnDeactivate clears.
    /// </summary>
    private void DoNothing()
    {
        m_nextDecisionTime = Time.time + Random.Range(3, 6);

        if(Random.Range(0, 100) < 20)
        {
            m_peep.PeepAnimator.SetBool("Phone", true);
        }
    }

    /// <summary>
    /// Wandering re-enters GoInside, which walks to a random indoor tile and returns to Idle on
    /// arrival.
    /// </summary>
    private void GoToANewTile()
    {
        m_peep.SetState(FishStorePeep.State.GoInside);
    }

    private void LeaveStore()
    {
        m_peep.SetState(FishStorePeep.State.LeaveStore);
    }
}

/// <summary>
/// This state is used just to transition the peep into selecting a fish they might buy
/// </summary>
public class PeepStateBuyFish: PeepState
{
    /// <summary>
    /// Holds the result of the TryToBuyFish call made at activation; it is acted on only after the
    /// decision time passes.
    /// </summary>
    bool m_bDecidedToBuyFish;
    private float m_decisionTime;

    public PeepStateBuyFish(FishStorePeep.State stateId)
    : base(stateId)
    {
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        if(m_peep.SpawnedDuringSale)
        {
            // Float Random.Range includes both ends, so sale peeps wait 1 to 2 seconds and others
            // 2 to 6 seconds before acting on the decision.
            m_decisionTime = Time.time + Random.Range(1f, 2f);
        }
        else
        {
            m_decisionTime = Time.time + Random.Range(2f, 6f);
        }
        m_peep.PeepAnimator.SetFloat("Speed", 0);
        m_peep.PeepAnimator.SetFloat("FacingNorthSouth", 1);

        // The horizontal flip depends on the tile column. Below column 10 the current x scale is
        // passed; otherwise its negation is passed.
        if (m_peep.PositionInTiles.X < 10)
        {
            m_peep.SetScale(new Vector3(m_peep.Scale.x, m_peep.Scale.y, m_peep.Scale.z));
        }
        else
        {
            m_peep.SetScale(new Vector3(-m_peep.Scale.x, m_peep.Scale.y, m_peep.Scale.z));
        }
        // Deciding here sets Thought at once, so it shows during the wait.
        m_bDecidedToBuyFish = TryToBuyFish();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (Time.time < m_decisionTime)
        {
            return;
        }

        // Exactly one next state is chosen. A buyer heads for the register. A non-buyer wanders
        // on, except sale peeps, who leave on a 0..99 roll below 60.
        if (m_bDecidedToBuyFish)
        {
            m_peep.SetState(FishStorePeep.State.GoToCashRegister);
        }
        else
        {
            if(m_peep.SpawnedDuringSale)
            {
                if(Random.Range(0, 100) < 60)
                {
                    m_peep.SetState(FishStorePeep.State.LeaveStore);
                }
                else
                {
                    m_peep.SetState(FishStorePeep.State.GoInside);
                }
            }
            else
            {
                m_peep.SetState(FishStorePeep.State.GoInside);
            }
        }

        // Runs after SetState in every branch once the timer passes. It frees the sell tank zone
        // claimed before entering GoToSellTank.
        m_peep.UnclaimSellTankZone();
    }

    /// <summary>
    /// A peep that has visited the TV gets 100 here, so its 0..99 roll compared with &lt;= always
    /// passes.
    /// </summary>
    int GetChanceToBuy(int normalChanceToBuy)
    {
        return m_peep.VisitedTv ? 100 : normalChanceToBuy;
    }

    /// <summary>
    /// Walks the purchasable fish in list order and buys the first one that passes the price band,
    /// the infestation roll and the percentage roll. On success it calls SetFishToBuy and returns
    /// true. Otherwise it sets a thought that explains the refusal and returns false.
    /// </summary>
    private bool TryToBuyFish()
    {
        List<FishStoreFish> fishToBuyList = FishStoreControl.Instance.GetPurchasableFishList();

        // With an empty store the peep thinks NoFish, and none of the store-wide counts below are
        // computed.
        if (fishToBuyList.Count == 0)
        {
            Thought = FishStorePeep.PeepThought.NoFish;
            return false;
        }

        // thoughts to choose from based on whether or not they decide to buy/not buy
        List<FishStorePeep.PeepThought> BuyThoughts = new List<FishStorePeep.PeepThought>();
        List<FishStorePeep.PeepThought> notBuyThoughts = new List<FishStorePeep.PeepThought>();

        // These store-wide numbers are gathered once, outside the loop, and added into every
        // fish's percent.
        int numDecorations = FishStoreControl.Instance.NumberOfDecorations;
        int numFishLowOnHealth = GetNumFishWithLessThanHalfHealth();
        int numCustomers = GetNumCustomersInStore();

        // Owning the golden seahorse upgrade adds a flat 10 points to every fish's percent.
        int goldenSeahorseChanceIncrease = GameSave.IsInventoryItemAcquired("upgrade_golden seahorse") ? 10 : 0;

        for (int i=0; i < fishToBuyList.Count; ++i)
        {
            FishStoreFish curFish = fishToBuyList[i];
            // Example ratio: price 12 over value 10 gives 1.2. Because && binds tighter than ||,
            // the test below reads as bands. Up to 1.1 always passes. Above 1.1 to 1.4 passes on a
            // 0..99 roll <= 30 (31 in 100), so 1.2 lands here. Above 1.4 to 1.9 passes on a roll
            // <= 10 (11 in 100). Above 1.9 always fails. GetChanceToBuy raises both limits to 100
            // after a TV visit.
            float priceRatio = (float) GameSave.GetBreedPrice(curFish.Data.bodyType, curFish.Data.finType) / (float) GameSave.GetBreedValue(curFish.Data.bodyType, curFish.Data.finType);

            // Set the "bought" or "didn't buy" thoughts, with chance to buy based on price
            if(priceRatio <= 1.1f || priceRatio > 1.1f && priceRatio <= 1.4f && Random.Range(0, 100) <= GetChanceToBuy(30) || priceRatio > 1.4f && priceRatio <= 1.9f && Random.Range(0, 100) <= GetChanceToBuy(10) )
            {
                BuyThoughts.Add(FishStorePeep.PeepThought.PriceGood);
            }
            else
            {
                // A price refusal skips the remaining checks for this fish and records PriceRage,
                // which later outranks any other thought.
                notBuyThoughts.Add(FishStorePeep.PeepThought.PriceRage);
                continue;
            }
            // Infested fish that hit the roll below are skipped and leave a SickFish entry in
            // BuyThoughts; the rest go on to the percent roll.
            if(curFish.Data.infested > 0)
            {
                // 20 percent of sick fish don't get bought
                if(Random.Range(0, 100) < 20)
                {
                    BuyThoughts.Add(FishStorePeep.PeepThought.SickFish);
                    continue;
                }
            }

            // randNum is 0, 1 or 2 and adds 7 points per step. Example: randNum 2, 5 decorations,
            // 1 low-health fish, 3 customers and the golden seahorse gives 20 + 10 + 4 + 4 + 3 +
            // 10 = 51, a 51% chance. A sale peep, or a save with no fish sold yet, adds 30 to
            // reach 81.
            int randNum = Random.Range(0, 3);
            int percent = 20 + randNum * 5 + (numDecorations - numFishLowOnHealth) + randNum * 2 + numCustomers + goldenSeahorseChanceIncrease;
            if(m_peep.SpawnedDuringSale || GameSave.FishSold == 0)
            {
                percent += 30;
            }

            if (m_peep.VisitedTv)
            {
                // Guarantee purchase if they visited the TV
                percent += 100;
            }

            // add chance to buy (the higher percent is, the more likely they buy)
            if (Random.Range(0, 100) < percent)
            {
                // Since the roll is 0..99, a percent of 100 or more always passes and one of 0 or
                // less never does. The chosen fish is stored on the peep for the cash register
                // state.
                m_peep.SetFishToBuy(curFish);
                Thought = FishStorePeep.PeepThought.HeartFish;
                return true;
            }
        }

        // Priority of the refusal thought: a PriceRage if any fish was too dear, otherwise a
        // random BuyThoughts entry (PriceGood or SickFish) from fish that passed the price check
        // but not a later roll.
        if (notBuyThoughts.Count > 0)
        {
            Thought = notBuyThoughts[Random.Range(0, notBuyThoughts.Count)];   
        }
        else if(BuyThoughts.Count > 0)
        {
            // add random thought that they almost bought fish
            Thought = BuyThoughts[Random.Range(0, BuyThoughts.Count)];
        }
        else
        {
            Thought = FishStorePeep.PeepThought.HeartFish;
        }

        return false;
    }

    /// <summary>
    /// Counts fish in the front and side showcase tanks whose health is below half of
    /// GameSettings.maxHealth. Each such fish lowers every purchase percent by one.
    /// </summary>
    int GetNumFishWithLessThanHalfHealth()
    {
        int retVal = 0;
        List<FishData> fishList = GameSave.GetFishDataListForTankIndex((int)FishStoreFish.TankType.FrontShowcase);
        fishList.AddRange(GameSave.GetFishDataListForTankIndex((int)FishStoreFish.TankType.SideShowcase));

        foreach(FishData fishData in fishList)
        {
            if(fishData.health < GameSettings.maxHealth / 2)
            {
                retVal += 1;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Every peep counted by the spawner adds one point to each fish's purchase percent.
    /// </summary>
    int GetNumCustomersInStore()
    {
        return FishStorePeepSpawner.NumPeeps;
    }
}

/// <summary>
/// Base state class for peeps using attractions. Sets basic necessary stuff as an easy base class
/// </summary>
public abstract class PeepStateUseAttraction : PeepState
{
    public PeepStateUseAttraction(FishStorePeep.State stateId)
        : base(stateId)
    {
    }

    /// <summary>
    /// Shared setup for all Use states: it stops the walk animation and faces the zone's
    /// orientation. m_peep.AttractionZone must already be claimed, as TryToGoToAttraction does.
    /// </summary>
    protected override void OnActivate()
    {
        base.OnActivate();
        m_peep.PeepAnimator.SetFloat("Speed", 0);

        SetOrientationFromAttractionZone(m_peep.AttractionZone);
    }

    /// <summary>
    /// Claims a free sell tank zone and heads there, or returns false so the caller can pick
    /// another state.
    /// </summary>
    protected bool TryToBuyFish()
    {
        FishStoreSellTankZone zone = FishStoreControl.Instance.FindSellTankZone();

        if (zone != null)
        {
            m_peep.ClaimSellTankZone(zone);
            m_peep.SetState(FishStorePeep.State.GoToSellTank);
            return true;
        }

        return false;
    }

    /// <summary>
    /// North orientations set the facing blend to 1 and south orientations to -1. East orientations
    /// pass a negated x scale and west ones the unchanged scale, matching FollowPath, which negates
    /// x when moving right.
    /// </summary>
    protected void SetOrientationFromAttractionZone(FishStoreAttractionZone zone)
    {
        switch(zone.Orientation)
        {
            case FishStoreAttractionZone.OrientationType.NorthEast:
                m_peep.PeepAnimator.SetFloat("FacingNorthSouth", 1.0f);
                m_peep.SetScale(new Vector3(-m_peep.Scale.x, m_peep.Scale.y, m_peep.Scale.z));
                break;
            case FishStoreAttractionZone.OrientationType.NorthWest:
                m_peep.PeepAnimator.SetFloat("FacingNorthSouth", 1.0f);
                m_peep.SetScale(new Vector3(m_peep.Scale.x, m_peep.Scale.y, m_peep.Scale.z));
                break;
            case FishStoreAttractionZone.OrientationType.SouthEast:
                m_peep.PeepAnimator.SetFloat("FacingNorthSouth", -1.0f);
                m_peep.SetScale(new Vector3(-m_peep.Scale.x, m_peep.Scale.y, m_peep.Scale.z));
                break;
            case FishStoreAttractionZone.OrientationType.SouthWest:
                m_peep.PeepAnimator.SetFloat("FacingNorthSouth", -1.0f);
                m_peep.SetScale(new Vector3(m_peep.Scale.x, m_peep.Scale.y, m_peep.Scale.z));
                break;
        }
    }
}

/// <summary>
/// State used when a peep is staring at the TV
/// </summary>
public class PeepStateUseTV : PeepStateUseAttraction
{
    /// <summary>
    /// Absolute time after which the peep stops watching, set 3 to 6 seconds after activation.
    /// </summary>
    float m_timeToLeave;
    public PeepStateUseTV(FishStorePeep.State stateId)
        : base(stateId)
    {
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        m_timeToLeave = Time.time + Random.Range(3f, 6f);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (Time.time > m_timeToLeave)
        {
            // VisitedTv makes every price and percent roll in PeepStateBuyFish pass; only the
            // sick-fish roll can still skip a fish. The zone is freed before trying to buy, so
            // another peep can claim it.
            m_peep.VisitedTv = true;
            m_peep.UnclaimAttractionZone();

            if (TryToBuyFish())
            {
                return;
            }

            // Falls back to wandering when no sell tank zone is free.
            m_peep.SetState(FishStorePeep.State.GoInside);
        }
    }
}

/// <summary>
/// State used when a peep is staring at the bookshelf
/// </summary>
public class PeepStateUseBookshelf : PeepStateUseAttraction
{
    float m_timeToLeave;
    public PeepStateUseBookshelf(FishStorePeep.State stateId)
        : base(stateId)
    {
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        m_timeToLeave = Time.time + Random.Range(3f, 6f);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (Time.time > m_timeToLeave)
        {
            // Unlike the TV, reading sets no flag. The zone is freed, and the peep tries to buy or
            // else wanders.
            m_peep.UnclaimAttractionZone();

            if (TryToBuyFish())
            {
                return;
            }

            m_peep.SetState(FishStorePeep.State.GoInside);
        }
    }
}

/// <summary>
/// Waits 3 to 6 seconds, asks the store once to award attraction currency, then waits for the
/// matching AwardedAttractionCurrency event. On that event it spawns a coin effect and sends the
/// peep back inside.
/// </summary>
public class PeepStateUseVendingMachine : PeepStateUseAttraction
{
    float m_timeToLeave;
    /// <summary>
    /// Guards against awarding more than once per activation, since OnUpdate keeps running while
    /// the reply is pending.
    /// </summary>
    bool m_bSentAwardCurrency;
    /// <summary>
    /// True while HandleAwardedAttractionCurrency is subscribed, so OnDeactivate and the handler
    /// unsubscribe exactly once between them.
    /// </summary>
    private bool m_bRegisteredForEvent;

    public PeepStateUseVendingMachine(FishStorePeep.State stateId)
        : base(stateId)
    {
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        m_timeToLeave = Time.time + Random.Range(3f, 6f);
        m_bSentAwardCurrency = false;
        // The sound plays at activation, before the wait.
        SoundController.Play("UseVendingMachine");
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        if (m_bRegisteredForEvent)
        {
            m_bRegisteredForEvent = false;
            // Unsubscribing here covers a peep whose state changes before the reply arrives, so no
            // stale handler stays on the shared event.
            EventManager.FishStore.AwardedAttractionCurrency -= HandleAwardedAttractionCurrency;
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (Time.time > m_timeToLeave && m_bSentAwardCurrency == false)
        {
            // Subscribing before the award call means the reply is caught even if the event is
            // raised during that call. Integer Random.Range(1, 4) awards 1 to 3. The zone's item
            // id is passed as the source and the peep's name routes the reply.
            m_bRegisteredForEvent = true;
            EventManager.FishStore.AwardedAttractionCurrency += HandleAwardedAttractionCurrency;
            FishStoreControl.Instance.AwardAttractionCurrency("CN", Random.Range(1, 4), m_peep.AttractionZone.RequiredItemId, m_peep.Name);
            m_bSentAwardCurrency = true;
        }
    }

    private void HandleAwardedAttractionCurrency(string currency, int amount, string source, string peepName)
    {
        // The event is shared by every peep, so replies are matched by name and other peeps'
        // replies are ignored.
        if (peepName != m_peep.Name)
        {
            return;
        }
        if (m_bRegisteredForEvent)
        {
            m_bRegisteredForEvent = false;
            EventManager.FishStore.AwardedAttractionCurrency -= HandleAwardedAttractionCurrency;
        }
        FishStorePeep.TilePos posInTiles = m_peep.PositionInTiles;
        // The coin spawns at the peep's tile, offset at random by up to 20 horizontally and 10
        // vertically.
        Vector2 worldPos = FishStoreControl.Pathfinding.GetTile(posInTiles.X, posInTiles.Y).GetWorldPosition();
        FishStoreCoinEffect coinEffect = EffectsController.Spawn("FishStoreCoin", new Vector3(worldPos.x + Random.Range(-20f, 20f), 
                                                                                  worldPos.y + Random.Range(-10f, 10f), 
                                                                                  -500)) as FishStoreCoinEffect;
        coinEffect.SetCamera(FishStoreControl.Instance.FishStoreCamera);
        // The zone is released and the peep moves on only after the reply, so the peep stays in
        // this state until the award is confirmed.
        m_peep.UnclaimAttractionZone();
        m_peep.SetState(FishStorePeep.State.GoInside);
    }
}

/// <summary>
/// Runs the same award cycle as the vending machine but without the activation sound. After 3 to 6
/// seconds it requests 1 to 3 currency once, then on the matching reply spawns a coin and returns
/// the peep to GoInside.
/// </summary>
public class PeepStateUseFountain : PeepStateUseAttraction
{
    float m_timeToLeave;
    bool m_bSentAwardCurrency;
    private bool m_bRegisteredForEvent;

    public PeepStateUseFountain(FishStorePeep.State stateId)
        : base(stateId)
    {
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        m_timeToLeave = Time.time + Random.Range(3f, 6f);
        m_bSentAwardCurrency = false;
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        if (m_bRegisteredForEvent)
        {
            m_bRegisteredForEvent = false;
            EventManager.FishStore.AwardedAttractionCurrency -= HandleAwardedAttractionCurrency;
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // Fires once per activation because m_bSentAwardCurrency stays true until the next
        // OnActivate resets it.
        if (Time.time > m_timeToLeave && m_bSentAwardCurrency == false)
        {
            m_bRegisteredForEvent = true;
            EventManager.FishStore.AwardedAttractionCurrency += HandleAwardedAttractionCurrency;
            FishStoreControl.Instance.AwardAttractionCurrency("CN", Random.Range(1, 4), m_peep.AttractionZone.RequiredItemId, m_peep.Name);
            m_bSentAwardCurrency = true;
        }
    }

    private void HandleAwardedAttractionCurrency(string currency, int amount, string source, string peepName)
    {
        if (peepName != m_peep.Name)
        {
            return;
        }
        if (m_bRegisteredForEvent)
        {
            m_bRegisteredForEvent = false;
            EventManager.FishStore.AwardedAttractionCurrency -= HandleAwardedAttractionCurrency;
        }
        FishStorePeep.TilePos posInTiles = m_peep.PositionInTiles;
        Vector2 worldPos = FishStoreControl.Pathfinding.GetTile(posInTiles.X, posInTiles.Y).GetWorldPosition();
        FishStoreCoinEffect coinEffect = EffectsController.Spawn("FishStoreCoin", new Vector3(worldPos.x + Random.Range(-20f, 20f),
                                                                                  worldPos.y + Random.Range(-10f, 10f), 
                                                                                  -500)) as FishStoreCoinEffect;
        coinEffect.SetCamera(FishStoreControl.Instance.FishStoreCamera);
        m_peep.UnclaimAttractionZone();
        m_peep.SetState(FishStorePeep.State.GoInside);
    }
}

/// <summary>
/// State used when a peep is moving around inside the store, going to a random tile inside it's specified sale zone
/// </summary>
public class PeepStateGoInside : PeepStateMoving
{
    public PeepStateGoInside(FishStorePeep.State stateId)
        : base(stateId)
    {
    }

    protected override void OnActivate()
    {
        // The movement setup in base.OnActivate runs first, then one of six thoughts is picked;
        // Range(0, 6) covers every case.
        base.OnActivate();

        switch (Random.Range(0, 6))
        {
            case 0: Thought = FishStorePeep.PeepThought.HeartFish; break;
            case 1: Thought = FishStorePeep.PeepThought.Heart; break;
            case 2: Thought = FishStorePeep.PeepThought.Football; break;
            case 3: Thought = FishStorePeep.PeepThought.Coffee; break;
            case 4: Thought = FishStorePeep.PeepThought.Happy; break;
            case 5: Thought = FishStorePeep.PeepThought.Puzzled; break;
        }
    }

    protected override TileNode GetDestinationTileNode()
    {
        // Each activation walks to a fresh random indoor tile chosen by the store.
        return FishStoreControl.Instance.GetRandomIndoorTileNode();
    }

    protected override void OnArrivedAtDestination()
    {
        base.OnArrivedAtDestination();
        // Arrival always returns to Idle, where the next decision is rolled.
        m_peep.SetState(FishStorePeep.State.Idle);
    }
}

/// <summary>
/// State used when a peep is moving to the appropriate sell tank zone after deciding to buy a fish
/// </summary>
public class PeepStateGoToSellTank : PeepStateMoving
{
    public PeepStateGoToSellTank(FishStorePeep.State stateId)
        : base(stateId)
    {
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        switch (Random.Range(0, 3))
        {
            case 0: Thought = FishStorePeep.PeepThought.HeartFish; break;
            case 1: Thought = FishStorePeep.PeepThought.Heart; break;
            case 2: Thought = FishStorePeep.PeepThought.Puzzled; break;
        }
    }

    protected override TileNode GetDestinationTileNode()
    {
        // Needs a sell tank zone claimed before this state is entered; the zone's X and Y give the
        // target tile.
        FishStoreSellTankZone zone = m_peep.SellTankZone;
        return FishStoreControl.Pathfinding.GetTile(zone.X, zone.Y);
    }

    protected override void OnArrivedAtDestination()
    {
        base.OnArrivedAtDestination();
        // The peep then picks a fish at the tank. The zone stays claimed until BuyFish finishes
        // its wait.
        m_peep.SetState(FishStorePeep.State.BuyFish);
    }
}

/// <summary>
/// State used when a peep is moving to their chosen attraction
/// </summary>
public class PeepStateGoToAttraction : PeepStateMoving
{
    public PeepStateGoToAttraction(FishStorePeep.State stateId)
        : base(stateId)
    {
    }

    protected override void OnActivate()
    {
        base.OnActivate();
    }

    protected override TileNode GetDestinationTileNode()
    {
        // Reads the zone claimed by TryToGoToAttraction.
        FishStoreAttractionZone zone = m_peep.AttractionZone;
        return FishStoreControl.Pathfinding.GetTile(zone.X, zone.Y);
    }

    protected override void OnArrivedAtDestination()
    {
        base.OnArrivedAtDestination();

        // The zone's required item id selects which Use state runs at the attraction.
        switch(m_peep.AttractionZone.RequiredItemId)
        {
            case "upgrade_tv":
                m_peep.SetState(FishStorePeep.State.UseTV);
                break;
            case "upgrade_bookshelf":
                m_peep.SetState(FishStorePeep.State.UseBookshelf);
                break;
            case "upgrade_vendingmachine":
                m_peep.SetState(FishStorePeep.State.UseVendingMachine);
                break;
            case "upgrade_revealfountain":
                m_peep.SetState(FishStorePeep.State.UseFountain);
                break;
        }
    }
}

/// <summary>
/// State used when the peep is moving to the cash register after deciding to buy a fish
/// </summary>
public class PeepStateGoToCashRegister : PeepStateMoving
{
    /// <summary>
    /// True while HandleFishSold is subscribed to FishSold.
    /// </summary>
    private bool m_bRegisteredForEvent;

    public PeepStateGoToCashRegister(FishStorePeep.State stateId)
        : base(stateId)
    {
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        switch (Random.Range(0, 3))
        {
            case 0: Thought = FishStorePeep.PeepThought.HeartFish; break;
            case 1: Thought = FishStorePeep.PeepThought.Happy; break;
            case 2: Thought = FishStorePeep.PeepThought.Heart; break;
        }

        // The carrying pose is switched on for the walk to the register.
        m_peep.PeepAnimator.SetBool("HasFish", true);
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        if (m_bRegisteredForEvent)
        {
            m_bRegisteredForEvent = false;
            EventManager.FishStore.FishSold -= HandleFishSold;
        }
    }

    protected override TileNode GetDestinationTileNode()
    {
        // Fixed register tile. PeepStateLeaveStore checks for the same coordinates to choose its
        // prebuilt exit path.
        return FishStoreControl.Pathfinding.GetTile(11, 19);
    }

    protected override void OnArrivedAtDestination()
    {
        base.OnArrivedAtDestination();
        // Subscribing before SellFish means the FishSold reply is caught even if it is raised
        // during the call. Speed 0 stops the walk animation while the peep waits.
        m_bRegisteredForEvent = true;
        EventManager.FishStore.FishSold += HandleFishSold;
        FishStoreControl.Instance.SellFish(m_peep.FishToBuy);
        m_peep.PeepAnimator.SetFloat("Speed", 0);
    }

    private void HandleFishSold(FishStoreFish fish)
    {
        // FishSold can report any sale, so only this peep's fish ends the wait and sends it out.
        if (fish == m_peep.FishToBuy)
        {
            if (m_bRegisteredForEvent)
            {
                m_bRegisteredForEvent = false;
                EventManager.FishStore.FishSold -= HandleFishSold;
            }
            m_peep.SetState(FishStorePeep.State.LeaveStore);
        }
    }
    
}

/// <summary>
/// State used when the peep is leaving the store
/// </summary>
public class PeepStateLeaveStore : PeepStateMoving
{
    public PeepStateLeaveStore(FishStorePeep.State stateId)
        : base(stateId)
    {
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        switch (Random.Range(0, 3))
        {
            case 0: Thought = FishStorePeep.PeepThought.Coffee; break;
            case 1: Thought = FishStorePeep.PeepThought.Cheeseburger; break;
            case 2: Thought = FishStorePeep.PeepThought.Football; break;
        }
    }

    protected override TileNode GetDestinationTileNode()
    {
        // Fixed exit tile, used when no prebuilt path applies.
        return FishStoreControl.Pathfinding.GetTile(59, 59);
    }

    protected override void OnArrivedAtDestination()
    {
        base.OnArrivedAtDestination();

        // Reaching the exit hands the peep to the OnKillPeep event, ending its run through the
        // states.
        EventManager.FishStore.OnKillPeep(m_peep);
    }

    protected override void RequestPath()
    {
        // Use a different destination if coming from the cash register
        if(m_startTileNode.x == 11 && m_startTileNode.y == 19)
        {
            // Copies the stored path into a new List because HandlePath removes its first node,
            // which would otherwise shrink the shared list for later peeps.
            HandlePath(true, new List<DalriLix.Node<TileNode>>(FishStoreControl.Instance.PathFromCashRegisterToExit));
        }
        else // Use default behavior
        {
            base.RequestPath();
        }
    }
}

/// <summary>
/// Base class for peep states that use movement. Requests a path to the destination tile and walks the peep along it
/// </summary>
public abstract class PeepStateMoving: PeepState
{
    // list of nodes that make up the current path the peep will follow
    private List< DalriLix.Node<TileNode> > m_currentPath;

    // the current destination the peep is walking towards (end point on the current path)
    private Vector2 m_currentTileDestination;

    // the current destination transform
    private Vector2 m_currentWorldDestination;

    // which step along our path we are currently on
    int m_currentPathStep = -1;

    /// <summary>
    /// Both tiles are set in OnActivate before RequestPath, so overrides of RequestPath can inspect
    /// them.
    /// </summary>
    protected TileNode m_startTileNode;
    protected TileNode m_destinationTileNode;

    /// <summary>
    /// Units per second, set on each activation from integer Random.Range(75, 230), which gives 75
    /// to 229.
    /// </summary>
    private float m_walkSpeed;

    /// <summary>
    /// Subclasses return the tile to walk to. It is called once per activation, so the target is
    /// fixed for the whole walk.
    /// </summary>
    protected abstract TileNode GetDestinationTileNode();

    public PeepStateMoving(FishStorePeep.State stateId)
        : base(stateId)
    {
    }

    // called when we arrive at our destination, doesn't have to be error-free (e.g. reached end of pathfinding can fail if we're already pretty close to the end point). Should be the same as a check for if we're at our destination in OnUpdate...just could end sooner than pathfinding would tell us
    protected virtual void OnArrivedAtDestination()
    {
    }

    /// <summary>
    /// By default it asks the pathfinder for a path with HandlePath as the callback; overrides may
    /// call HandlePath directly.
    /// </summary>
    protected virtual void RequestPath()
    {
        FishStoreControl.Pathfinding.FindPath(m_startTileNode, m_destinationTileNode, HandlePath);
    }
    
    protected override void OnActivate()
    {
        base.OnActivate();
        m_walkSpeed = Random.Range(75, 230);
        m_startTileNode = FishStoreControl.Pathfinding.GetTile(m_peep.PositionInTiles.X, m_peep.PositionInTiles.Y);
        m_destinationTileNode = GetDestinationTileNode();

        // Snaps the peep onto its tile's world position so movement starts from there.
        m_peep.SetPosition((Vector3) m_startTileNode.GetWorldPosition());

		// Must be set before RequestPath, because HandlePath reads it when one node remains, and
		// an override may call HandlePath right away.
		m_currentWorldDestination = m_destinationTileNode.GetWorldPosition();

        RequestPath();
    }

    protected override void OnUpdate()
    {
        // Nothing moves until a path has arrived. When FollowPath returns true the path is
        // cleared, so arrival is reported only once.
        if(m_currentPath != null && m_currentPath.Count > 0 && FollowPath())
        {
            m_currentPath.Clear();
            OnArrivedAtDestination();
        }
    }

    /// <summary>
    /// Drops the path's first node and aims at the next one. Example: [start, A, B] becomes [A, B]
    /// with A's position as the target. [start, A] becomes [A], which targets the final world
    /// destination directly because step 0 is already the last. A failed or one-node path sets
    /// m_currentPath to null, which OnUpdate treats as nothing to follow.
    /// </summary>
    protected void HandlePath(bool bSuccess, List<DalriLix.Node<TileNode>> path)
    {
        if(bSuccess && path.Count > 1)
        {
			m_currentPath = path;
			m_currentPath.RemoveAt(0);
            m_currentPathStep = 0;
            if (m_currentPath.Count > 1)
            {
                m_currentTileDestination = path[0].Data.GetWorldPosition();
            }
            else
            {
                m_currentTileDestination = m_currentWorldDestination;
            }
        }
		else
		{
			m_currentPath = null;
            m_currentPathStep = 0;
		}
    }

    //returns true if we reached one of the end points
    private bool FollowPath()
    {
        // Step length for this frame is speed times Time.deltaTime, e.g. 150 * 0.02 = 3 units;
        // normalizedDir becomes a move vector of that length.
        float distance = Time.deltaTime * m_walkSpeed;
		Vector3 curPeepPos = m_peep.transform.position;
		Vector2 normalizedDir = (m_currentTileDestination - (Vector2)curPeepPos).normalized;
		normalizedDir *= distance;
        m_peep.PeepAnimator.SetFloat("Speed", normalizedDir.magnitude * 1800.5f);
        // A peep within sqrt(50), about 7.07 units, of the current waypoint counts as having
        // reached it.
        if ((m_currentTileDestination - (Vector2)curPeepPos).sqrMagnitude < 50.0f)
        {
            // On the last step the move is clamped per axis so it never passes the final world
            // destination. Arrival is reported only when both axes match approximately; until then
            // the clamped position is applied further down.
            if (m_currentPath == null || m_currentPathStep == m_currentPath.Count - 1)
            {
                if (normalizedDir.x > 0.0f)
                {
                    curPeepPos.x = Mathf.Min(normalizedDir.x + curPeepPos.x, m_currentWorldDestination.x);
                }
                else if (normalizedDir.x < 0.0f)
                {
                    curPeepPos.x = Mathf.Max(normalizedDir.x + curPeepPos.x, m_currentWorldDestination.x);
                }
                if (normalizedDir.y > 0.0f)
                {
                    curPeepPos.y = Mathf.Min(normalizedDir.y + curPeepPos.y, m_currentWorldDestination.y);
                }
                else if (normalizedDir.y < 0.0f)
                {
                    curPeepPos.y = Mathf.Max(normalizedDir.y + curPeepPos.y, m_currentWorldDestination.y);
                }

				if(Mathf.Approximately(curPeepPos.x, m_currentWorldDestination.x) && Mathf.Approximately(curPeepPos.y, m_currentWorldDestination.y))
				{
					// Tile position and final placement are committed before returning true, so
					// the next state starts from the destination tile.
					m_peep.PositionInTiles = new FishStorePeep.TilePos(m_currentPath[m_currentPathStep].Data.x, m_currentPath[m_currentPathStep].Data.y);
					m_peep.SetPosition(curPeepPos);
					return true;
				}
            }
            else
            {
                // At an intermediate waypoint it advances, aims at the next node (or at the exact
                // world destination on the last step) and updates sorting order from the tile
                // type. It then recurses so the peep still moves this frame toward the new target.
                m_currentPathStep++;
                if (m_currentPathStep == m_currentPath.Count - 1)
                {
                    m_currentTileDestination = m_currentWorldDestination;
                }
                else
                {
                    m_currentTileDestination = m_currentPath[m_currentPathStep].Data.GetWorldPosition();
                }

                int tileType = m_currentPath[m_currentPathStep].Data.TileType;
                m_peep.SetSortingOrder(tileType);

                m_peep.PositionInTiles = new FishStorePeep.TilePos(m_currentPath[m_currentPathStep].Data.x, m_currentPath[m_currentPathStep].Data.y);
                return FollowPath();
            }
        }
        else
        {
            curPeepPos.x += normalizedDir.x;
            curPeepPos.y += normalizedDir.y;
        }

        // The facing blend follows vertical direction: down gives -1, up gives 1 and purely
        // horizontal gives 0. Moving right negates the x scale.
        if (normalizedDir.y < 0.0f)
        {
            m_peep.PeepAnimator.SetFloat("FacingNorthSouth", -1);
        }
        else if (normalizedDir.y > 0.0f)
        {
            m_peep.PeepAnimator.SetFloat("FacingNorthSouth", 1);
        }
        else
        {
            m_peep.PeepAnimator.SetFloat("FacingNorthSouth", 0);
        }
        m_peep.SetScale(normalizedDir.x > 0.0f ? new Vector3(-m_peep.Scale.x, m_peep.Scale.y, m_peep.Scale.z) : m_peep.Scale);
		m_peep.SetPosition(curPeepPos);
        return false;
    }
}
