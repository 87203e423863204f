/*
 * Pulses this object's scale while its tutorial step is Active and restores the initial scale
 * otherwise, following state changes through TutorialStepStateChanged.
 */
using UnityEngine;

public class TutorialStepScaler : MonoBehaviour
{
	[SerializeField]
	private TutorialStepId m_tutorialStepId;

	[SerializeField]
	private float m_scaleAmount;

	[SerializeField]
	private float m_scaleSpeed;

	private Vector3 m_initialScale;
	private bool m_bScaling;
	private float m_scaleCounter;

	private void Awake()
	{
		m_initialScale = transform.localScale;
	}

	private void OnEnable()
	{
		var state = GameSave.GetTutorialState( m_tutorialStepId );
		if( CheckIfShouldScale( m_tutorialStepId, state ) == true )
		{
			StartScaling();
		}
		else
		{
			StopScaling();
		}

		EventManager.Game.TutorialStepStateChanged += HandleTutorialStepStateChanged;
	}

	void OnDisable()
	{
		transform.localScale = m_initialScale;

		EventManager.Game.TutorialStepStateChanged -= HandleTutorialStepStateChanged;
	}

	void HandleTutorialStepStateChanged ( TutorialStepId stepId, TutorialStepData.TutorialState newState)
	{
		if( stepId != m_tutorialStepId )
		{
			return;
		}

		if( CheckIfShouldScale( m_tutorialStepId, newState ) == true )
		{
			StartScaling();
		}
		else
		{
			StopScaling();
		}
	}

	/// <summary>
	/// Only the Active state scales; stepId is not used.
	/// </summary>
	bool CheckIfShouldScale( TutorialStepId stepId, TutorialStepData.TutorialState state )
	{
		if( state != TutorialStepData.TutorialState.Active )
		{
			return false;
		}

		return true;
	}

	void StartScaling()
	{
		// Calling it again while scaling does not restart the pulse phase.
		if( m_bScaling == true )
		{
			return;
		}

		m_bScaling = true;
		m_scaleCounter = 0f;
	}

	void StopScaling()
	{
		m_bScaling = false;
		m_scaleCounter = 0f;

		transform.localScale = m_initialScale;
	}

	private void Update()
	{
		if( m_bScaling == false )
		{
			return;
		}

		// The counter is an angle in degrees advancing m_scaleSpeed per second, wrapped to stay
		// within 0..360.
		m_scaleCounter += m_scaleSpeed * Time.deltaTime;

		if( m_scaleCounter > 360f )
		{
			m_scaleCounter -= 360f;
		}

		// With m_scaleAmount 0.1 and the counter at 90, x and y grow by 0.1; at 270 they shrink by
		// 0.1, and z is unchanged.
		var scaleValue = Mathf.Sin( m_scaleCounter * Mathf.Deg2Rad ) * m_scaleAmount;

		transform.localScale = m_initialScale + new Vector3( scaleValue, scaleValue, 0f );
	}
}
