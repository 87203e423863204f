/*
 * Tutorial step for placing eggs. While active it keeps requesting the inventory until the
 * inventory is seen open. After one second it gifts common eggs through the cloud if none are
 * owned and shows the tutorial window. Using "supplies_eggs_common" completes this step and
 * activates UseGrowthHormone; the subscription is tracked by a flag and removed on completion.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStepPlaceEggs : TutorialStep
{
	[SerializeField]
	private Text m_tutorialStepText = null;

	[SerializeField]
	private TutorialWindow m_tutorialWindow = null;
	[SerializeField]
	private UIInventoryWindow m_inventoryWindow = null;

	private bool m_bRegisteredForEvent;
	private bool m_bVerifiedInventoryOpen;
	
	#region TutorialStep implementation
	
	protected override void OnInactive( bool bInitialState )
	{
		base.OnInactive( bInitialState );

		gameObject.SetActive( false );
	}
	
	protected override void OnActivated( bool bInitialState )
	{
		base.OnActivated( bInitialState );

		// The flag prevents a second subscription if the step is activated again before
		// completing.
		if( m_bRegisteredForEvent == false )
		{
			EventManager.Game.InventoryItemUsed += this.HandleInventoryItemUsed;

			m_bRegisteredForEvent = true;
		}

		// Analytics are sent only when bInitialState is false.
		if( bInitialState == false )
		{
			AnalyticSystem.ReportEvent("FT2.TUTORIAL.TUTORIAL_START", 
                                       new System.Collections.Generic.Dictionary<string, object>{
                { "resetsCount", GameSave.ResetsCountLifetime } });
		}

		gameObject.SetActive( true );

		StartCoroutine( _WaitToShowWindow() );
	}

    void CheckForItem()
    {
        // If we don't have the item in our inventory, we send a CloudScript call
        var item = GameSave.GetInventoryItem("supplies_eggs_common");

        if (item == null)
        {
            // Set the items to be sent
            var args = new PlayFab.Json.JsonObject();
            args.Add("items", new string[] { "supplies_eggs_common" });

            // Send the CloudScript function
            EventManager.Cloud.OnCloudScriptRequest("GiftItems", args);
        }
    }
	
	private System.Collections.IEnumerator _WaitToShowWindow()
	{
		// The image and text stay hidden until the player presses OK, because the callback passed
		// to Show runs from SelectedOkButton.
		WindowImage.gameObject.SetActive( false );
		m_tutorialStepText.gameObject.SetActive( false );
		
		yield return new WaitForSeconds( 1f );

        CheckForItem();
		
		m_tutorialWindow.Show( () => { 
	        WindowImage.gameObject.SetActive( true );
	        m_tutorialStepText.gameObject.SetActive( true ); } );
	}
	
	protected override void OnComplete( bool bInitialState )
	{
		base.OnComplete( bInitialState );

		if( m_bRegisteredForEvent == true )
		{	
			EventManager.Game.InventoryItemUsed -= this.HandleInventoryItemUsed;

			m_bRegisteredForEvent = false;
		}

		if( bInitialState == false )
		{
			AnalyticSystem.ReportEvent("FT2.TUTORIAL.TUTORIAL_ACTION01", 
                                       new System.Collections.Generic.Dictionary<string, object>{
                { "action", "dropEggs" }, 
                { "resetsCount", GameSave.ResetsCountLifetime } });
		}

		gameObject.SetActive( false );
	}
	
	#endregion

	private void HandleInventoryItemUsed( ItemUseInstance item )
	{
		if( item.Item.ItemId != "supplies_eggs_common" )
		{
			return;
		}
		
		SetState( TutorialStepId.PlaceEggs, TutorialStepData.TutorialState.Complete );
		SetState( TutorialStepId.UseGrowthHormone, TutorialStepData.TutorialState.Active );
	}

	
	/// <summary>
	/// Raises OnOpenInventory every frame until the window is seen open once. The flag is never
	/// reset, so later closings are not reopened.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		if( m_bVerifiedInventoryOpen == true )
		{
			return;
		}

		if( m_inventoryWindow.IsOpen == true )
		{
			m_bVerifiedInventoryOpen = true;
			return;
		}

		EventManager.Game.OnOpenInventory();
	}
}
