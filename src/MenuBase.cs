/*
 * Base class for animated menus whose Animator has an "Open" bool and states named "Opened" and
 * "Closed". Show and Hide forward to MenuController, which sets Open and polls IsOpened and
 * IsClosed to know when a transition has finished. Awake enables the animator and waits for it to
 * initialise before calling the OnAwake hook and, if configured, deactivating the object.
 */
using UnityEngine;
using System.Collections;

public class MenuBase : MonoBehaviour
{
    [SerializeField]
    private Animator m_myAnimator;
    [SerializeField]
    private bool m_destroyOnHidden = false;
    [SerializeField]
    private bool m_disableOnAwake = false;

    public bool DestroyOnHidden
    {
        get { return m_destroyOnHidden; }
    }

    public Animator MyAnimator
    {
        get { return m_myAnimator; }
    }

    public bool Open
    {
        get { return m_myAnimator.GetBool("Open"); }
        set { 
			m_myAnimator.SetBool("Open", value);
		}
    }

    public bool IsClosed
    {
        get
        {
            // An uninitialised animator, such as one on an inactive menu, counts as closed.
            // Otherwise Open must be false and the base layer must be in the "Closed" state.
            return !m_myAnimator.isInitialized ||
                (!m_myAnimator.GetBool("Open") &&
                 m_myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Closed"));
        }
    }

    public bool IsOpened
    {
        get
        {
            return m_myAnimator.isInitialized &&
                   m_myAnimator.GetBool("Open") &&
                   m_myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Opened");
        }
    }

    void Awake()
    {
        m_myAnimator.enabled = true;
        StartCoroutine(waitForInitialized());
    }

    IEnumerator waitForInitialized()
    {
        // OnAwake can therefore run one or more frames after Awake.
        while (!m_myAnimator.isInitialized)
        {
            yield return null;
        }

        OnAwake();
        if(m_disableOnAwake)
        {
            this.gameObject.SetActive(false);
        }
    }

    protected virtual void OnAwake()
    {
        
    }

	public virtual void Hiding()
    {
         
    }

	public virtual void Showing(object[] parameters)
    {
        DebugTool.Log("<color=green>Showing Menu: " + transform.name + "</color>\n" + Newtonsoft.Json.JsonConvert.SerializeObject(parameters), null);
    }

    #region Callable Functions
    public virtual void Show(object[] parameters)
    {
        SoundController.Play("SFX_TapButton1");
        MenuController.Show(this, parameters);
    }

    public virtual void Show()
    {
        SoundController.Play("SFX_TapButton1");
        MenuController.Show(this, new object[0]);
    }

    [ContextMenu("Hide")]
    public virtual void Hide()
    {
        // Only an open menu is hidden; the tap sound plays only in that case.
        if (Open == true)
        {
            SoundController.Play("SFX_TapButton2");
            MenuController.Hide(this);
        }
    }
    #endregion
}
