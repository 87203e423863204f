/*
 * Shows or hides a fish store exit button based on a tutorial step's state and on whether
 * construction jobs are running. OnEnable and the step-change event recompute m_bShouldBeActive.
 * Update polls the construction count once a second: any active job hides the button and shows a
 * message in its place, and otherwise the button follows m_bShouldBeActive.
 */
using UnityEngine;

public class UIExitFishStoreButtonAvailability : MonoBehaviour
{
	[SerializeField]
	private TutorialStepId		m_tutorialStepId			= TutorialStepId.NONE;
	[SerializeField]
	private GameObject 			m_buttonRoot				= null;
	[SerializeField]
	private GameObject 			m_constructionMessageRoot	= null;
		
	private Vector3				m_normalPosition;
	private bool				m_bShouldBeActive			= false;
	/// <summary>
	/// Starts at zero, so the first poll waits until Time.time passes one second.
	/// </summary>
	private float				m_lastConstructionCheckTime;


	void Awake()
	{
		m_normalPosition = m_buttonRoot.transform.localPosition;
	}

	void OnEnable()
	{
		TutorialStepData.TutorialState state = GameSave.GetTutorialState(m_tutorialStepId);
		m_bShouldBeActive = CheckIfShouldBeActive(m_tutorialStepId, state);
		m_buttonRoot.SetActive(m_bShouldBeActive);

		EventManager.Game.TutorialStepStateChanged += this.HandleTutorialStepStateChanged;
	}

	void OnDisable()
	{
		EventManager.Game.TutorialStepStateChanged -= this.HandleTutorialStepStateChanged;
	}

	void Update()
	{
		if(Time.time - m_lastConstructionCheckTime > 1.0F)
		{
			int numConstructionJobsActive = FishStoreConstructionManager.GetNumJobsActive();
			if(numConstructionJobsActive > 0)
			{
				m_buttonRoot.SetActive(false);
				m_constructionMessageRoot.SetActive(true);
			}
			else
			{
				m_buttonRoot.SetActive(m_bShouldBeActive);
				m_constructionMessageRoot.SetActive(false);
			}

			m_lastConstructionCheckTime = Time.time;
		}
	}

	private void HandleTutorialStepStateChanged(TutorialStepId stepId, TutorialStepData.TutorialState newState)
	{
		// Events for other steps are ignored, so only the configured step drives the button.
		if(stepId != m_tutorialStepId)
		{
			return;
		}

		m_bShouldBeActive = CheckIfShouldBeActive(m_tutorialStepId, newState);
		m_buttonRoot.SetActive(m_bShouldBeActive);
	}

	private bool CheckIfShouldBeActive(TutorialStepId stepId, TutorialStepData.TutorialState state)
	{
		// If we don't have any fish, the button should always be active.
		var fishList = GameSave.GetFishDataListForTankIndex(-2);
		fishList.AddRange(GameSave.GetFishDataListForTankIndex(-3));

		// Fish from tank indexes -2 and -3 are combined; with none in either, the step state is
		// not consulted.
		if(fishList.Count == 0)
		{
			return true;
		}

		// Once fish exist, only an Inactive state hides the button; every other state shows it.
		if(state == TutorialStepData.TutorialState.Inactive)
		{
			return false;
		}

		return true;
	}
}
