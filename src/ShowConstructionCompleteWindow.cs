/*
 * Shows a tutorial popup the first time a construction job completes with the
 * "research_icon_environment0" trigger. On the next switch to the game scene it hides the popup
 * and opens daily rewards once. Both flags live only on this instance, so each action happens at
 * most once per component lifetime.
 */
using UnityEngine;

public class ShowConstructionCompleteWindow : MonoBehaviour
{
    [SerializeField]
    private TutorialWindow            m_tutorialWindow = null;
    [SerializeField]
    private GameObject                m_popup = null;

    private bool                      m_bDisplayedWindow;
    private bool                      m_bOpenedDailyRewards;
    
    void Awake()
    {
        // Starts hidden; only HandleConstructionJobComplete turns it on.
        m_popup.SetActive( false );

        EventManager.FishStore.ConstructionJobComplete += this.HandleConstructionJobComplete;
        EventManager.System.SceneFullyChanged          += this.HandleSceneFullyChanged;
    }
    
    void OnDestroy()
    {
        EventManager.FishStore.ConstructionJobComplete -= this.HandleConstructionJobComplete;
        EventManager.System.SceneFullyChanged          -= this.HandleSceneFullyChanged;
    }
    
    private void HandleConstructionJobComplete( FishStoreUpgradableItem item, string triggeredByItemId )
    {
        if( triggeredByItemId == "research_icon_environment0" && !m_bDisplayedWindow )
        {
            m_popup.SetActive( true );
            m_tutorialWindow.Show(() =>
            {
            });
            m_bDisplayedWindow = true;
        }
    }

    private void HandleSceneFullyChanged( GameScenes new_scene, GameScenes old_scene )
    {
        if( new_scene == GameScenes.GAME )
        {
            m_popup.SetActive( false );
            
            if( m_bDisplayedWindow && !m_bOpenedDailyRewards )
            {
                m_bOpenedDailyRewards = true;

                // Set before the open event is raised, so it is already in place while that event
                // is handled.
                DailyRewards.OpenTasksOnClose = true;
                EventManager.DailyRewards.OnOpenDailyRewards();
            }
        }
    }
    	
}
