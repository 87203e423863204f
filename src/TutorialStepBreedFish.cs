/*
 * Tutorial step that waits until tank index -1 holds at least two fish, then completes itself and
 * activates the Summarize step. While active it listens to AddFishToTank. In the GAME scene it
 * also shows its tutorial window with an empty close callback.
 */
using UnityEngine;

public class TutorialStepBreedFish : TutorialStep
{
    [SerializeField]
    private TutorialWindow      m_tutorialWindow;
    private bool                m_bRegisteredForEvent;

    protected override void OnInactive( bool bInitialState )
    {
        base.OnInactive( bInitialState );
        gameObject.SetActive( false );
    }

    protected override void OnActivated( bool bInitialState )
    {
        base.OnActivated( bInitialState );

        // The flag stops a second subscription when OnActivated runs more than once, as from both
        // OnEnable and the state-change event. It also lets OnComplete remove only what was added.
        if( !m_bRegisteredForEvent )
        {
            EventManager.Game.AddFishToTank += HandleAddFishToTank;
            m_bRegisteredForEvent = true;
        }

        gameObject.SetActive( true );

        if( GameSystem.ActiveGameControl.GameScene == GameScenes.GAME )
        {
            m_tutorialWindow.Show( () =>
            {
            } );
        }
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
            AnalyticSystem.ReportEvent( "FT2.TUTORIAL.TUTORIAL_ACTION06", new System.Collections.Generic.Dictionary<string, object>
            {
                { "action", "fishPregnant" },
                { "resetsCount", GameSave.ResetsCountLifetime }
            } );
        }

        gameObject.SetActive( false );
    }

    private void HandleAddFishToTank( int fishId, int tankIndex, Vector3 position )
    {
        if( tankIndex != -1 )
            return;

        var fishes = GameSave.GetFishDataListForTankIndex( -1 );
        // One fish is not enough; an addition to index -1 that leaves two or more fish there
        // completes the step.
        if( fishes.Count < 2 )
            return;

        SetState( TutorialStepId.BreedFish, TutorialStepData.TutorialState.Complete );
        SetState( TutorialStepId.Summarize, TutorialStepData.TutorialState.Active );
    }
}
