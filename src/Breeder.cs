/*
 * Runs a breeding countdown for the tank whose TankSystem sits on the same object. It keeps a
 * count of the tank's fish, updated from add and remove events. When exactly two fish are present
 * and they are not both pregnant, Update starts a timer whose length GetBreedingDuration derives
 * from the averaged body and fin types. While it runs, Update shows a countdown and fill meter and
 * fades steam in for the last seconds. When the elapsed time passes the duration, the non-pregnant
 * fish is impregnated and heart particles play.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[RequireComponent(typeof(TankSystem))]
public class Breeder : MonoBehaviour
{
    [SerializeField]
    private GameObject m_timer;

    [SerializeField]
    private Image m_timerMeterFill;

    [SerializeField]
    private Text m_timerText;
	
    [SerializeField]
	private Image m_steamImage;
	
    [SerializeField]
    private ParticleSystem m_steamParticles;
	
    [SerializeField]
    private ParticleSystem m_heartParticles;
    
    private TankSystem m_tankSystem;

    private int m_numFishInTank;
    private bool m_bBreeding;
    private float m_breedingStartTime;
    private int m_breedingDuration;

    private static Breeder s_instance;

    private Color m_steamColor;

    /// <summary>
    /// Reads the instance set in Awake, so it fails if no Breeder has awoken yet; with several
    /// Breeders it returns the tank of the last one to wake.
    /// </summary>
    public static TankSystem Tank { get { return s_instance.m_tankSystem; } }

    private void Awake()
    {
        s_instance = this;
        m_tankSystem = GetComponent<TankSystem>();
		
		// The cached colour holds the current steam fade level in its alpha, which later frames
		// read back to fade in or out.
		m_steamColor = m_steamImage.color;
		SetSteamAlpha(0.0f);
    }

    private void OnEnable()
    {
        EventManager.Game.FishWasAddedToTank += HandleFishWasAddedToTank;
        EventManager.Game.FishWasRemovedFromTank += HandleFishWasRemovedFromTank;

        EventManager.Game.AllurePotionUsed += HandleAllurePotionUsed;

        // The count is resynced here because add and remove events raised while this component was
        // disabled were never received.
        m_numFishInTank = m_tankSystem.NumFish;
		
		foreach(Fish fish in m_tankSystem.Fish)
		{
			fish.ChangeToBreedState_Request();
		}
    }

    private void OnDisable()
    {
		EventManager.Game.FishWasAddedToTank -= HandleFishWasAddedToTank;
        EventManager.Game.FishWasRemovedFromTank -= HandleFishWasRemovedFromTank;
		
        EventManager.Game.AllurePotionUsed -= HandleAllurePotionUsed;
    }

    private void HandleFishWasAddedToTank(Fish fish, TankSystem tankSystem)
    {
        // The events fire for every tank, so only those for this component's tank are handled.
        if(tankSystem.TankIndex != m_tankSystem.TankIndex)
            return;
		
		fish.ChangeToBreedState_Request();
		
        m_numFishInTank = m_tankSystem.NumFish;
    }
	
	private void HandleFishWasRemovedFromTank(int fishId, TankSystem tankSystem)
	{
        if(tankSystem.TankIndex != m_tankSystem.TankIndex)
            return;

        m_numFishInTank = m_tankSystem.NumFish;
    }

    private void HandleAllurePotionUsed(int tankIndex)
    {
		// Zero makes a running countdown finish on the next frame once any time has elapsed; a
		// countdown started later recomputes the duration.
		m_breedingDuration = 0;
    }

    private void Update()
    {
		// Only exactly two fish with no timer running can start a countdown; one pregnant fish is
		// allowed, and both pregnant is rejected.
		if (m_numFishInTank == 2 && !m_bBreeding)
        {
			FishData firstFish = GameSave.Fish.GetObject(m_tankSystem.Fish[0].Id);
			FishData secondFish = GameSave.Fish.GetObject(m_tankSystem.Fish[1].Id);
			
			if(firstFish.ageToBirth > 0 && secondFish.ageToBirth > 0)
			{
				AlertPop.ShowAlert("preggers", "REMEMBER", "THIS FISH IS ALREADY PREGNANT.", null, false, AlertType.NoScroll, 400);
				
				// The second fish is moved out to the tank currently being viewed.
				GameControl.Instance.MoveFishToTank(secondFish.id, m_tankSystem.TankIndex, GameControl.Instance.CurrentTankIndex);
				AnalyticSystem.ReportEvent("FT2.ACTION.BREED_TWO_PREGNANT_FISH");
			}
			else
			{
				m_breedingStartTime = Time.time;
				m_bBreeding = true;
				m_timer.SetActive(true);
				
				// Integer division truncates the average, e.g. body types 3 and 6 give 4.
				int babyBodyId = (m_tankSystem.Fish[0].BodyType + m_tankSystem.Fish[1].BodyType) / 2;
				int babyFinId = (m_tankSystem.Fish[0].FinType + m_tankSystem.Fish[1].FinType) / 2;
				m_breedingDuration = GetBreedingDuration(babyBodyId, babyFinId);
			}
        }

        // A fish added or removed mid-countdown cancels it.
        if(m_bBreeding && m_numFishInTank != 2)
        {
            m_bBreeding = false;
            m_timer.SetActive(false);
        }

        if (!m_bBreeding)
        {
            m_timer.SetActive(false);
			
			// Fades steam out at 0.1 alpha per second, clamped at zero, so a full alpha takes ten
			// seconds to vanish.
			float steamLouder = m_steamColor.a - 0.1f * Time.deltaTime;
	    	if(steamLouder < 0.0f)
				steamLouder = 0.0f;
			
			SetSteamAlpha(steamLouder);
            
			return;
        }
		
        float curBreedingTime = Time.time - m_breedingStartTime;

        // The cast truncates, and the value goes negative once the duration is passed.
        int timeLeft = (int)(m_breedingDuration - curBreedingTime);
        m_timerText.text = Utils.SecondsToMinutesString(timeLeft);
        m_timerMeterFill.fillAmount = curBreedingTime / m_breedingDuration;

		// Enable steam particles when breeding is almost done!
        if (timeLeft > 3)
            SetSteamAlpha(0.0f);
        else
        {
			// Particles are started only while the alpha is still near zero, which is the first
			// frame of the final stretch, so Play is not retriggered each frame; alpha then rises
			// by 0.33 per second, about three seconds to full.
			if(m_steamColor.a <= 0.00001f)
			{
				m_steamParticles.Play();
			}
			
	    	SetSteamAlpha(m_steamColor.a + 0.33f * Time.deltaTime);
        }

        if (curBreedingTime > m_breedingDuration)
        {
            if (m_tankSystem.Fish.Count >= 2)
            {
                FishData firstFish = GameSave.Fish.GetObject(m_tankSystem.Fish[0].Id);
                FishData secondFish = GameSave.Fish.GetObject(m_tankSystem.Fish[1].Id);

                // Swap so the mom is first.
                if (firstFish.ageToBirth > 0 && secondFish.ageToBirth == 0)
                {
                    FishData temp = firstFish;
                    firstFish = secondFish;
                    secondFish = temp;
                }

                // The first fish is passed as the mother and must not already be pregnant; if both
                // are pregnant nothing is impregnated, but the countdown still ends.
                if (firstFish != null && secondFish != null && firstFish.ageToBirth == 0)
                {
                    GameControl.Instance.ImpregnateFish(firstFish, secondFish);

                    m_heartParticles.Play();
                }
            }
            m_bBreeding = false;
            m_timer.SetActive(false);
        }
    }
	
	/// <summary>
	/// Returns an entry of GameSettings.breedingDuration, compared against Time.time seconds. For
	/// example, body 3 picks index 2, body 6 with fin 4 gives (6-2)%4 == 0 and picks index 1, and
	/// body 4 with fin 8 picks index 0.
	/// </summary>
	private static int GetBreedingDuration(int babyBodyId, int babyFinId)
	{
		// Use Allure Potion?
		if(GameSave.IsTankItemInTank("supplies_allurepotion", -1))
			return 0;
		
		// Until the breeding tutorial is complete, and for 48 hours after the saved launch date
		// measured in server time, index 0 is always used.
		if (GameSave.GetTutorialState(TutorialStepId.BreedFish) != TutorialStepData.TutorialState.Complete)
        {
            return GameSettings.breedingDuration[0];
        }

        TimeSpan timeSinceLaunch = GameSystem.GetCurrentServerDateTime() - GameSave.LaunchDate;
        if(timeSinceLaunch.TotalHours < 48.0)
		{
            return GameSettings.breedingDuration[0];
		}
		
		if (babyBodyId%2 == 1 || babyFinId%2 == 1)
            return GameSettings.breedingDuration[2];
        
		if ((babyBodyId - 2)%4 == 0 || (babyFinId - 2)%4 == 0)
			return GameSettings.breedingDuration[1];
		
		return GameSettings.breedingDuration[0];
	}
	
	/// <summary>
	/// Image.color returns a struct, so the alpha is set on the cached copy and the whole colour is
	/// reassigned.
	/// </summary>
	private void SetSteamAlpha(float alpha)
	{
		m_steamColor.a = alpha;
		m_steamImage.color = m_steamColor;
	}
}
