/*
 * One row of the task list, bound by its serialized m_taskNum to saved TaskData and to the current
 * wave's TaskConfig. Setup must run before the collect and tip buttons or State are used, since it
 * loads both and builds m_prizeConfig. Collect raises OnCollectTask once per Setup, guarded by
 * m_bCollecting. The tip button hands the config to the tip window through an event.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITaskItem : MonoBehaviour
{
    [SerializeField] private int m_taskNum;
    [SerializeField] private GameObject m_tipButton;
    [SerializeField] private GameObject m_checkmarkImage;
    [SerializeField] private Text m_taskText;
    [SerializeField] private Text m_progressText;
    [SerializeField] private GameObject m_collectButton;
    [SerializeField] private GameObject m_rewardRoot;
    [SerializeField] private Image m_rewardImage;
    [SerializeField] private Text m_rewardAmount;
    [SerializeField] private Sprite m_coinSprite;
    [SerializeField] private Sprite m_gemSprite;

    private TaskData m_taskData;
    private TaskConfig m_taskConfig;
    private DailyRewardsPrizeConfig m_prizeConfig;

    private bool m_bCollecting;

    public TaskData.TaskState State
    {
        get
        {
            return m_taskData.State;
        }
    }

    public void SelectCollect()
    {
        // A second tap before the next Setup is ignored, so the prize is requested only once.
        if( m_bCollecting )
            return;

        m_bCollecting = true;
        SoundController.Play( "SFX_TapButton1" );
        EventManager.Tasks.OnCollectTask( m_taskNum, m_prizeConfig );
    }

    public void SelectTip()
    {
        SoundController.Play( "SFX_TapButton1" );
        EventManager.Tasks.OnOpenTipWindow( m_taskConfig );
    }

    public void Setup()
    {
        // Clears the collect guard so a refreshed row can be collected again.
        m_bCollecting = false;

        m_taskData = GameSave.GetTaskData( m_taskNum );
        m_taskConfig = DataStorage.TaskSystemDef.GetTaskConfig( GameSave.TaskSystem.WaveNum, m_taskNum );

        // task state tip button
        m_tipButton.SetActive( m_taskData.State == TaskData.TaskState.Active );

        // task state check mark
        m_checkmarkImage.SetActive( m_taskData.State != TaskData.TaskState.Active );

        // text
        m_taskText.text = TaskSystem.ReplaceSpecialChars( m_taskConfig.TaskText, m_taskConfig );
        m_progressText.text = m_taskData.Progress + "/" + m_taskConfig.NumRequired;
        m_progressText.gameObject.SetActive( m_taskData.State == TaskData.TaskState.Active );

        // collect button
        m_collectButton.SetActive( m_taskData.State == TaskData.TaskState.Collectable );

        // task state reward
        m_rewardRoot.SetActive( m_taskData.State != TaskData.TaskState.Collected );

        // On a null prize here, or a missing store item below, the method returns early. That
        // leaves the reward image and amount from any earlier Setup.
        m_prizeConfig = TaskSystem.CreatePrizeConfig( m_taskConfig );
        if( m_prizeConfig == null )
        {
            Debug.LogError( "m_prizeConfig is null" );
            return;
        }

        // task state icon
        m_rewardImage.preserveAspect = true;
        if( m_prizeConfig.CurrencyPrizes.Count > 0 )
        {
            // Only the first currency prize decides the icon: "CN" gets the coin sprite and every
            // other currency the gem sprite.
            if( m_prizeConfig.CurrencyPrizes[0].Currency == "CN" )
                m_rewardImage.sprite = m_coinSprite;
            else
                m_rewardImage.sprite = m_gemSprite;
        }
        else
        {
            StoreItemDefinition storeItem = DataStorage.GetStoreItem( m_prizeConfig.Icon );
            if( storeItem == null )
            {
                Debug.LogError( "Could not find storeItem for: " + m_prizeConfig.Icon );
                return;
            }

            m_rewardImage.sprite = StoreMenu.GetSpriteForItemDefinition( storeItem );
        }

        // amount
        if( m_prizeConfig.CurrencyPrizes.Count > 0 )
        {
            m_rewardAmount.text = m_prizeConfig.CurrencyPrizes[0].Amount.ToString();
        }
        else if( m_prizeConfig.ItemPrizes.Count > 1 )
        {
            // Without a currency prize, an amount appears only when there is more than one item
            // prize, and it is the first item's amount. A single item prize leaves the text empty.
            m_rewardAmount.text = m_prizeConfig.ItemPrizes[0].Amount.ToString();
        }
        else
        {
            m_rewardAmount.text = string.Empty;
        }
    }

    public bool DoesItemBeingPurchasedChangeOurReward( InventoryItem item )
    {
        if( m_prizeConfig == null )
            return false;
        if( m_prizeConfig.ItemPrizes.Count == 0 )
            return false;
        // True only when the item matches the first item prize and has RemainingUses of -1; any
        // later item prizes are not checked.
        if( item.ItemId == m_prizeConfig.ItemPrizes[0].ItemId && item.RemainingUses == -1 )
            return true;
        return false;
    }
}
