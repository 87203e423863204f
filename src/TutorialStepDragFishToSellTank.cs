/*
 * Tutorial step completed when a fish is added to tank index -2 or -3; that addition also
 * activates HitSellFishButton. It listens to AddFishToTank only between activation and completion.
 * Its analytics event is reported only on a live completion, not when the saved state is restored.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialStepDragFishToSellTank : TutorialStep
{
    private bool m_bRegisteredForEvent;

    protected override void OnInactive( bool bInitialState )
    {
        base.OnInactive( bInitialState );
        gameObject.SetActive( false );
    }

    protected override void OnActivated( bool bInitialState )
    {
        base.OnActivated( bInitialState );

        // Guarded because OnActivated can run both from OnEnable and from the state-change event.
        if( !m_bRegisteredForEvent )
        {
            EventManager.Game.AddFishToTank += HandleAddFishToTank;
            m_bRegisteredForEvent = true;
        }

        gameObject.SetActive( true );
    }

    protected override void OnComplete( bool bInitialState )
    {
        base.OnComplete( bInitialState );

        if( m_bRegisteredForEvent )
        {
            EventManager.Game.AddFishToTank -= HandleAddFishToTank;
            m_bRegisteredForEvent = false;
        }

        if( !bInitialState )
        {
            AnalyticSystem.ReportEvent( "FT2.TUTORIAL.TUTORIAL_ACTION03", new System.Collections.Generic.Dictionary<string, object>
            {
                { "action", "fishToSellTank" },
                { "resetsCount", GameSave.ResetsCountLifetime }
            } );
        }

        gameObject.SetActive( false );
    }

    private void HandleAddFishToTank( int fishId, int tankIndex, Vector3 position )
    {
        // Any other index, including -1, is ignored and the step stays active.
        if( tankIndex == -2 || tankIndex == -3 )
        {
            SetState( TutorialStepId.DragFishToSellTank, TutorialStepData.TutorialState.Complete );
            SetState( TutorialStepId.HitSellFishButton, TutorialStepData.TutorialState.Active );
        }
    }
}
