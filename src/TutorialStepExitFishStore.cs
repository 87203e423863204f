/*
 * Tutorial step that completes when the scene changes to GAME. The handler also completes
 * HitSellFishButton and activates BreedFish, so returning to the game closes two steps at once.
 * Scene listening is limited to the active period, and analytics are reported only on a live
 * completion.
 */
using UnityEngine;

public class TutorialStepExitFishStore : TutorialStep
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

        if( !m_bRegisteredForEvent )
        {
            EventManager.System.SceneChanged += HandleSceneChanged;
            m_bRegisteredForEvent = true;
        }

        gameObject.SetActive( true );
    }

    protected override void OnComplete( bool bInitialState )
    {
        base.OnComplete( bInitialState );

        if( m_bRegisteredForEvent )
        {
            EventManager.System.SceneChanged -= HandleSceneChanged;
            m_bRegisteredForEvent = false;
        }

        if( !bInitialState )
        {
            AnalyticSystem.ReportEvent( "FT2.TUTORIAL.TUTORIAL_ACTION05", new System.Collections.Generic.Dictionary<string, object>
            {
                { "action", "backToTank1" },
                { "resetsCount", GameSave.ResetsCountLifetime }
            } );
        }

        gameObject.SetActive( false );
    }

    private void HandleSceneChanged( GameScenes newScene, GameScenes oldScene )
    {
        // Any other destination scene, such as FISHSTORE, leaves the step waiting.
        if( newScene != GameScenes.GAME )
            return;

        // HitSellFishButton's own handler never completes it, so it is closed here, before this
        // step and before BreedFish becomes active.
        SetState( TutorialStepId.HitSellFishButton, TutorialStepData.TutorialState.Complete );
        SetState( TutorialStepId.ExitFishStore, TutorialStepData.TutorialState.Complete );
        SetState( TutorialStepId.BreedFish, TutorialStepData.TutorialState.Active );
    }
}
