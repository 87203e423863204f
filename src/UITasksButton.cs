/*
 * Task-list button that sets two Animator bools from the saved task wave and plays banner
 * animations when a task becomes collectable. Game-load, task-state, wave and refresh events all
 * call EvaluateButtonState, but only after GameLoaded has set m_bGameLoaded. Scene changes reset
 * both banners to their first frame. A task turning collectable restarts the banner for the
 * current scene: the fish in GAME, the plane in FISHSTORE. When no non-chest task is active the
 * button shows the wave's chest; when some are collectable it shows the last completed task's
 * reward.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITasksButton : MonoBehaviour
{
    [SerializeField] private Animator m_animator;
    [SerializeField] private Sprite m_normalChestSprite;
    [SerializeField] private Sprite m_silverChestSprite;
    [SerializeField] private Sprite m_goldChestSprite;
    [SerializeField] private Sprite m_coinSprite;
    [SerializeField] private Sprite m_gemSprite;
    [SerializeField] private Image m_rewardImage;
    [SerializeField] private Image m_chestImage;

    [SerializeField] private Animation m_bannerFishAnim;
    [SerializeField] private Animation m_bannerPlaneAnim;

    /// <summary>
    /// Set once by HandleGameLoaded and never cleared; until then every refresh request is ignored.
    /// </summary>
    private bool m_bGameLoaded;

    public void SelectButton()
    {
        EventManager.Tasks.OnOpenTasks();
    }

    private void Awake()
    {
        EventManager.Load.GameLoaded += new EventManager.VoidDelegate( HandleGameLoaded );
        EventManager.System.SceneFullyChanged += new EventManager.GameScenesGameScenesDelegate( HandleSceneFullyChanged );
        EventManager.Tasks.TaskUpdatedState += new System.Action<int>( HandleTaskUpdateState );
        EventManager.Tasks.TaskWaveUpdated += new System.Action( HandleTaskWaveUpdated );
        EventManager.Tasks.RefreshTaskButton += new System.Action( HandleRefreshTaskButton );
    }

    private void OnDestroy()
    {
        EventManager.Load.GameLoaded -= new EventManager.VoidDelegate( HandleGameLoaded );
        EventManager.System.SceneFullyChanged -= new EventManager.GameScenesGameScenesDelegate( HandleSceneFullyChanged );
        EventManager.Tasks.TaskUpdatedState -= new System.Action<int>( HandleTaskUpdateState );
        EventManager.Tasks.TaskWaveUpdated -= new System.Action( HandleTaskWaveUpdated );
        EventManager.Tasks.RefreshTaskButton -= new System.Action( HandleRefreshTaskButton );
    }

    private void OnEnable()
    {
        if( m_bGameLoaded )
            EvaluateButtonState();
    }

    private void HandleGameLoaded()
    {
        m_bGameLoaded = true;
        EvaluateButtonState();
    }

    private void HandleSceneFullyChanged( GameScenes new_scene, GameScenes old_scene )
    {
        // Rewinding and sampling time 0 put each banner on its first frame, and the clip's frame
        // rate is set to 0. HandleTaskUpdateState restores 60 before replaying.
        m_bannerFishAnim.Rewind();
        m_bannerFishAnim.clip.SampleAnimation( m_bannerFishAnim.gameObject, 0f );
        m_bannerFishAnim.clip.frameRate = 0;

        m_bannerPlaneAnim.Rewind();
        m_bannerPlaneAnim.clip.SampleAnimation( m_bannerPlaneAnim.gameObject, 0f );
        m_bannerPlaneAnim.clip.frameRate = 0;
    }

    private void HandleTaskUpdateState( int taskNum )
    {
        // The banner logic below runs even before the game has loaded, reading the task straight
        // from GameSave.
        if( m_bGameLoaded )
            EvaluateButtonState();

        TaskData taskData = GameSave.GetTaskData( taskNum );
        if( taskData.State == TaskData.TaskState.Collectable )
        {
            if( GameSystem.ActiveGameControl.GameScene == GameScenes.GAME )
            {
                // A banner that is still playing is left alone, so several tasks turning
                // collectable together give one animation and one sound.
                if( !m_bannerFishAnim.isPlaying )
                {
                    m_bannerFishAnim.Play( "BannerFish" );
                    m_bannerFishAnim.Rewind();
                    m_bannerFishAnim.clip.frameRate = 60;
                    m_bannerFishAnim.Play( "BannerFish" );

                    SoundController.Play( "TaskFish" );
                }
            }
            else if( GameSystem.ActiveGameControl.GameScene == GameScenes.FISHSTORE )
            {
                if( !m_bannerPlaneAnim.isPlaying )
                {
                    m_bannerPlaneAnim.Play( "BannerPlane" );
                    m_bannerPlaneAnim.Rewind();
                    m_bannerPlaneAnim.clip.frameRate = 60;
                    m_bannerPlaneAnim.Play( "BannerPlane" );

                    SoundController.Play( "TaskAirplane" );
                }
            }
        }
    }

    private void HandleTaskWaveUpdated()
    {
        if( m_bGameLoaded )
            EvaluateButtonState();
    }

    private void HandleRefreshTaskButton()
    {
        if( m_bGameLoaded )
            EvaluateButtonState();
    }

    private void EvaluateButtonState()
    {
        // Past the last wave (WaveNum at or beyond GetNumWaves), both bools are cleared and no
        // image is set.
        if( GameSave.TaskSystem.WaveNum >= DataStorage.TaskSystemDef.GetNumWaves() )
        {
            m_animator.SetBool( "TaskComplete", false );
            m_animator.SetBool( "AllTasksComplete", false );

            return;
        }

        bool bCollectableTasksExist = false;
        bool bActiveTasksExist = false;

        for( int iTaskIndex = 0; iTaskIndex < GameSave.TaskSystem.Tasks.Count; iTaskIndex++ )
        {
            // Tasks whose type starts with "chest" are left out of the count, so a wave's chest
            // entry never keeps the button in the active state.
            if( GameSave.TaskSystem.Tasks[iTaskIndex].Type.StartsWith( "chest" ) )
                continue;

            switch( GameSave.TaskSystem.Tasks[iTaskIndex].State )
            {
                case TaskData.TaskState.Active:
                    bActiveTasksExist = true;
                    break;
                case TaskData.TaskState.Collectable:
                    bCollectableTasksExist = true;
                    break;
                case TaskData.TaskState.Collected:
                    break;
            }
        }

        // This case wins over collectable: with states Collectable and Collected, both bools are
        // true and the chest shows. It also applies when no task was counted. Example: Active,
        // Collectable, Collected gives TaskComplete true and AllTasksComplete false, with a reward
        // image.
        if( !bActiveTasksExist )
        {
            m_animator.SetBool( "TaskComplete", true );
            m_animator.SetBool( "AllTasksComplete", true );

            SetupChestImage( GetChestTypeForCurrentTaskWave() );
        }
        else if( bCollectableTasksExist )
        {
            m_animator.SetBool( "TaskComplete", true );
            m_animator.SetBool( "AllTasksComplete", false );

            SetupRewardImage();
        }
        else
        {
            m_animator.SetBool( "TaskComplete", false );
            m_animator.SetBool( "AllTasksComplete", false );
        }
    }

    private void SetupChestImage( string chestType )
    {
        m_chestImage.preserveAspect = true;
        m_chestImage.color = Color.white;

        // chestType arrives lowercased from GetChestTypeForCurrentTaskWave. An unknown or empty
        // type clears the sprite and makes the image fully transparent.
        switch( chestType )
        {
            case "normal":
                m_chestImage.sprite = m_normalChestSprite;
                break;
            case "silver":
                m_chestImage.sprite = m_silverChestSprite;
                break;
            case "gold":
                m_chestImage.sprite = m_goldChestSprite;
                break;

            default:
                m_chestImage.sprite = null;
                m_chestImage.color = new Color( 1f, 1f, 1f, 0f );
                break;
        }
    }

    private string GetChestTypeForCurrentTaskWave()
    {
        TaskWaveConfig waveConfig = DataStorage.TaskSystemDef.GetWaveConfig( GameSave.TaskSystem.WaveNum );

        foreach( var task in waveConfig.Tasks )
        {
            // The first task whose type is "chest", in any casing, supplies the chest type from
            // its Param; a wave without one returns an empty string.
            if( task.Type.ToLower() == "chest" )
                return task.Param.ToLower();
        }

        return string.Empty;
    }

    private void SetupRewardImage()
    {
        // With LastCompleteTaskNum at -1 the method returns and the current sprite is kept.
        if( GameSave.TaskSystem.LastCompleteTaskNum == -1 )
            return;

        TaskWaveConfig waveConfig = DataStorage.TaskSystemDef.GetWaveConfig( GameSave.TaskSystem.WaveNum );
        DailyRewardsPrizeConfig prizeConfig = TaskSystem.CreatePrizeConfig( waveConfig.Tasks[GameSave.TaskSystem.LastCompleteTaskNum] );
        if( prizeConfig == null )
        {
            Debug.LogError( "prizeConfig is null" );
            return;
        }

        m_rewardImage.preserveAspect = true;

        if( prizeConfig.CurrencyPrizes.Count > 0 )
        {
            // Same icon choice as the task rows: a "CN" currency gets the coin sprite, any other
            // currency the gem sprite, and an item prize its store item's sprite.
            if( prizeConfig.CurrencyPrizes[0].Currency == "CN" )
                m_rewardImage.sprite = m_coinSprite;
            else
                m_rewardImage.sprite = m_gemSprite;
        }
        else
        {
            StoreItemDefinition storeItem = DataStorage.GetStoreItem( prizeConfig.Icon );
            if( storeItem == null )
            {
                Debug.LogError( "Could not find storeItem for: " + prizeConfig.Icon );
                return;
            }

            m_rewardImage.sprite = StoreMenu.GetSpriteForItemDefinition( storeItem );
        }
    }
}
