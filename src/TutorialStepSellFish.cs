/*
 * Tutorial step that stays hidden while waiting for a fish sale. On FishStore.FishSold it shows
 * itself and moves the tutorial from WaitToSellFish to ExitFishStore.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStepSellFish : TutorialStep
{
	private bool m_bRegisteredForEvent;
	
	#region TutorialStep implementation
	
	protected override void OnInactive( bool bInitialState )
	{
		base.OnInactive( bInitialState );

		gameObject.SetActive( false );
	}
	
	protected override void OnActivated( bool bInitialState )
	{
		base.OnActivated( bInitialState );
		
		if( m_bRegisteredForEvent == false )
		{
			EventManager.FishStore.FishSold += HandleFishSold;

			m_bRegisteredForEvent = true;
		}

		gameObject.SetActive( false );
	}
	
	protected override void OnComplete( bool bInitialState )
	{
		base.OnComplete( bInitialState );
		
		if( m_bRegisteredForEvent == true )
		{	
			EventManager.FishStore.FishSold -= HandleFishSold;

			m_bRegisteredForEvent = false;
		}
		
		gameObject.SetActive( false );
	}
	
	#endregion
	
	private void HandleFishSold( FishStoreFish fish )
	{
		// Shown only for the moment before SetState completes the step, since OnComplete hides it
		// again.
		gameObject.SetActive( true );
		
		SetState( TutorialStepId.WaitToSellFish, TutorialStepData.TutorialState.Complete );
		SetState( TutorialStepId.ExitFishStore, TutorialStepData.TutorialState.Active );
	}
}
