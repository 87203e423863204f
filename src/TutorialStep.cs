/*
 * Base for tutorial step objects that react to a step's saved state. OnEnable replays the saved
 * state with bInitialState true. TutorialStepStateChanged events for this Id call the same hooks
 * with false, which lets subclasses skip one-time work such as analytics when a state is only
 * restored. Subscribing in Awake keeps the handler live while the object is inactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialStep : MonoBehaviour
{
    [SerializeField]
    private TutorialStepId      m_id;
    [SerializeField]
    private Image               m_windowImage;
    private float               m_counter;

    public TutorialStepId       Id                  { get { return m_id; } }

    protected Image             WindowImage         { get { return m_windowImage; } }

    private void Awake()
    {
        EventManager.Game.TutorialStepStateChanged += new System.Action<TutorialStepId, TutorialStepData.TutorialState>( HandleTutorialStepStateChanged );
    }

    private void OnDestroy()
    {
        EventManager.Game.TutorialStepStateChanged -= new System.Action<TutorialStepId, TutorialStepData.TutorialState>( HandleTutorialStepStateChanged );
    }

    private void OnEnable()
    {
        switch( GameSave.GetTutorialState( Id ) )
        {
            case TutorialStepData.TutorialState.Inactive:
                OnInactive( true );
                break;
            case TutorialStepData.TutorialState.Active:
                OnActivated( true );
                break;
            case TutorialStepData.TutorialState.Complete:
                OnComplete( true );
                break;
        }
    }

    private void HandleTutorialStepStateChanged( TutorialStepId stepId, TutorialStepData.TutorialState newState )
    {
        if( stepId != Id )
            return;

        switch( newState )
        {
            case TutorialStepData.TutorialState.Inactive:
                OnInactive( false );
                break;
            case TutorialStepData.TutorialState.Active:
                OnActivated( false );
                break;
            case TutorialStepData.TutorialState.Complete:
                OnComplete( false );
                break;
        }
    }

    protected virtual void Update()
    {
        if (m_windowImage == null)
            return;

        // The phase advances 100 degrees per second and wraps at 360, so one pulse takes 3.6
        // seconds.
        m_counter += 100 * Time.deltaTime;
        if( m_counter > 360f )
            m_counter -= 360f;
        // X and Y move in opposite directions for a squash effect; at 90 degrees the scale is
        // 1.035 by 0.94.
        m_windowImage.transform.localScale = new Vector3( 1f + Mathf.Sin( m_counter * Mathf.Deg2Rad ) * 0.035f, 1f + Mathf.Sin( m_counter * Mathf.Deg2Rad ) * -0.06f, 1f );
    }

    protected virtual void OnInactive( bool bInitialState )
    {
    }

    protected virtual void OnActivated( bool bInitialState )
    {
    }

    protected virtual void OnComplete( bool bInitialState )
    {
    }

    /// <summary>
    /// Only writes the state for the given step through GameSave; subclasses pass ids other than
    /// their own to move the sequence on.
    /// </summary>
    protected void SetState( TutorialStepId stepId, TutorialStepData.TutorialState state )
    {
        GameSave.SetTutorialState( stepId, state );
    }
}
