/*
 * Tutorial step shown until the scene changes to FISHSTORE. At that point it activates
 * WaitToSellFish without completing itself; TutorialStepExitFishStore completes it later. It
 * listens to SceneChanged only while active and reports analytics only on a live completion.
 */
using UnityEngine;

public class TutorialStepHitSellFishButton : TutorialStep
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
            AnalyticSystem.ReportEvent( "FT2.TUTORIAL.TUTORIAL_ACTION04", new System.Collections.Generic.Dictionary<string, object>
            {
                { "action", "openStore" },
                { "resetsCount", GameSave.ResetsCountLifetime }
            } );
        }

        gameObject.SetActive( false );
    }

    private void HandleSceneChanged( GameScenes newScene, GameScenes oldScene )
    {
        // Changes to any other scene, including GAME, are ignored.
        if( newScene != GameScenes.FISHSTORE )
            return;

        // The subscription stays in place after this, since only OnComplete removes it.
        SetState( TutorialStepId.WaitToSellFish, TutorialStepData.TutorialState.Active );
    }
}
