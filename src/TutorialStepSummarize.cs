/*
 * Summary tutorial step: it shows itself, waits 5.5 s, then opens the tutorial window. Pressing OK
 * completes Summarize and activates BuyEnvironmentResearch.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class TutorialStepSummarize : TutorialStep
{
	[SerializeField]
	private TutorialWindow m_tutorialWindow = null;

	#region TutorialStep implementation
	
	protected override void OnInactive( bool bInitialState )
	{
		base.OnInactive( bInitialState );
		
		gameObject.SetActive( false );
	}
	
	protected override void OnActivated( bool bInitialState )
	{
		base.OnActivated( bInitialState );

		gameObject.SetActive( true ); 
		
		StartCoroutine( _WaitToShowWindow() );
	}

	private IEnumerator _WaitToShowWindow()
	{
		yield return new WaitForSeconds( 5.5f );

		m_tutorialWindow.Show(()=>{
			// Runs only when the player presses OK or back on the window.
			SetState( TutorialStepId.Summarize, TutorialStepData.TutorialState.Complete );
			SetState( TutorialStepId.BuyEnvironmentResearch, TutorialStepData.TutorialState.Active );
		});
	}
	
	protected override void OnComplete( bool bInitialState )
	{
		base.OnComplete( bInitialState );
		
		gameObject.SetActive( false );
	}
	
	#endregion
}
