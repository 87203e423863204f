/*
 * Tutorial step completed when the player owns or buys environment research; its live completion
 * also reports the tutorial-complete event. On activation it subscribes to ItemsPurchased. If any
 * of three research items is already acquired, it completes at once without being shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialStepBuyEnvironmentResearch : TutorialStep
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
            EventManager.Cloud.ItemsPurchased += new System.Action<List<InventoryItem>>( HandleItemsPurchased );
            // The ownership check sits inside this branch, so it runs only on the activation that
            // subscribes. Its return skips SetActive(true) below, leaving the step hidden.
            m_bRegisteredForEvent = true;

            // if player already has environmental research, just complete step without showing it
            if( GameSave.IsInventoryItemAcquired( "research_icon_environment0" ) ||
                GameSave.IsInventoryItemAcquired( "research_icon_environment1" ) ||
                GameSave.IsInventoryItemAcquired( "research_icon_environment" ) )
            {
                SetState( TutorialStepId.BuyEnvironmentResearch, TutorialStepData.TutorialState.Complete );
                return;
            }
        }

        // show this step
        gameObject.SetActive( true );
    }

    protected override void OnComplete( bool bInitialState )
    {
        base.OnComplete( bInitialState );

        if( m_bRegisteredForEvent )
        {
            EventManager.Cloud.ItemsPurchased -= new System.Action<List<InventoryItem>>( HandleItemsPurchased );
            m_bRegisteredForEvent = false;
        }

        // When the saved state is only being restored, nothing is reported, so reloading a
        // completed step does not send these events again.
        if( !bInitialState )
        {
            AnalyticSystem.ReportEvent( "FT2.TUTORIAL.TUTORIAL_ACTION07", new System.Collections.Generic.Dictionary<string, object>
            {
                { "action", "buyResearch" },
                { "resetsCount", GameSave.ResetsCountLifetime }
            } );
            AnalyticSystem.ReportEvent( "FT2.TUTORIAL.TUTORIAL_COMPLETE", new System.Collections.Generic.Dictionary<string, object>
            {
                { "resetsCount", GameSave.ResetsCountLifetime }
            } );
        }

        gameObject.SetActive( false );
    }

    private void HandleItemsPurchased( List<InventoryItem> items )
    {
        // Only the environment0 item counts here, although the ownership check above also accepts
        // two other ids; other purchases leave the step active.
        if( items.Find( x => x.ItemId == "research_icon_environment0" ) != null )
        {
            SetState( TutorialStepId.BuyEnvironmentResearch, TutorialStepData.TutorialState.Complete );
        }
    }
}
