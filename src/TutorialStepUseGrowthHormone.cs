/*
 * Growth hormone tutorial step, following the same pattern as the egg step. It keeps requesting
 * the inventory until seen open, and after 7 s gifts "supplies_growthhormone" if missing before
 * showing the window. Using the item completes the step and activates DragFishToSellTank.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStepUseGrowthHormone : TutorialStep
{
    [SerializeField]
    private Text m_tutorialStepText = null;

    [SerializeField]
    private UIInventoryWindow m_inventoryWindow = null;
    [SerializeField]
    private TutorialWindow m_tutorialWindow = null;


    [SerializeField]
    private GameObject m_tutorialHand = null;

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

		if( m_bRegisteredForEvent == false )
		{
			EventManager.Game.InventoryItemUsed += this.HandleInventoryItemUsed;

			m_bRegisteredForEvent = true;
		}

        gameObject.SetActive(true);

        StartCoroutine(_WaitToShowWindow());
	}

    void CheckForItem()
    {
        // If we don't have the item in our inventory, we send a CloudScript call
        var item = GameSave.GetInventoryItem("supplies_growthhormone");

        if (item == null)
        {
            // Set the items to be sent
            var args = new PlayFab.Json.JsonObject();
            args.Add("items", new string[] { "supplies_growthhormone" });

            // Send the CloudScript function
            EventManager.Cloud.OnCloudScriptRequest("GiftItems", args);
        }
    }
	
	private System.Collections.IEnumerator _WaitToShowWindow()
	{
		// Image, text and hand stay hidden until the window's OK callback runs.
		WindowImage.gameObject.SetActive( false );
		m_tutorialStepText.gameObject.SetActive( false );
        m_tutorialHand.SetActive(false);
		yield return new WaitForSeconds( 7f );

        CheckForItem();

        m_tutorialWindow.Show(() =>
        {
            WindowImage.gameObject.SetActive(true);
            m_tutorialStepText.gameObject.SetActive(true);
            m_tutorialHand.SetActive(true);
        });
	}
	
	protected override void OnComplete( bool bInitialState )
	{
		base.OnComplete( bInitialState );

		if( m_bRegisteredForEvent == true )
		{	
			EventManager.Game.InventoryItemUsed -= this.HandleInventoryItemUsed;

			m_bRegisteredForEvent = false;
		}

		// Analytics are sent only when bInitialState is false.
		if( bInitialState == false )
		{
			AnalyticSystem.ReportEvent("FT2.TUTORIAL.TUTORIAL_ACTION02", 
                                       new System.Collections.Generic.Dictionary<string, object>{
                { "action", "useGrowthHormone" }, 
                { "resetsCount", GameSave.ResetsCountLifetime } });
		}

		gameObject.SetActive( false );
	}
	
	#endregion

	private void HandleInventoryItemUsed( ItemUseInstance item )
	{
		if( item.Item.ItemId != "supplies_growthhormone" )
		{
			return;
		}
		
		SetState( TutorialStepId.UseGrowthHormone, TutorialStepData.TutorialState.Complete );
		SetState( TutorialStepId.DragFishToSellTank, TutorialStepData.TutorialState.Active );
	}

	
	/// <summary>
	/// Raises OnOpenInventory every frame until the window is seen open once; the flag is not reset
	/// afterwards.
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
