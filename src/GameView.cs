/*
 * A panel owned by a GameScreen that can spawn its content from a prefab on activation and destroy
 * that content on deactivation. Activate, Deactivate, Show and Hide toggle the object and call
 * matching virtual hooks for subclasses, and Show and Hide are ignored while the view is inactive.
 */
using UnityEngine;

public class GameView : MonoBehaviour
{
    [SerializeField]
    protected GameObject m_gameViewPrefab;
    [SerializeField]
    protected CanvasGroup m_canvasGroup;

    protected GameObject m_gameView;
    private bool destroyChildrens;

    protected GameScreen m_control;

    public bool Active { get; private set; }

    public void Activate(GameScreen gameControl)
    {
        // The prefab is spawned only when no canvas group is assigned; its anchors and size are
        // then copied from this view's RectTransform so it fills the same area.
        if (m_canvasGroup == null && m_gameViewPrefab != null)
        {
            m_gameView = Instantiate(m_gameViewPrefab);
            m_gameView.transform.name = m_gameViewPrefab.name;
            m_gameView.transform.SetParent(transform, true);
            m_gameView.transform.position = transform.position;
        }


        gameObject.SetActive(true);

        Active = true;
        m_control = gameControl;

        if (m_canvasGroup == null && m_gameViewPrefab != null)
        {
            RectTransform trans = m_gameView.GetComponent<RectTransform>();
            RectTransform source = GetComponent<RectTransform>();
            trans.anchorMax = source.anchorMax;
            trans.anchorMin = source.anchorMin;
            trans.sizeDelta = source.sizeDelta;
            trans.hasChanged = true;
            // Marks the spawned instance for destruction in Deactivate, so the next Activate
            // spawns a fresh copy.
            destroyChildrens = true;
        }

        OnActivate();
    }

    public void Deactivate()
    {
        if (destroyChildrens)
        {
            Destroy(m_gameView);
        }
        Active = false;
        
        OnDeactivate();

        gameObject.SetActive(false);
    }

    public void Hide()
    {
        if (Active)
        {
            gameObject.SetActive(false);
            OnHide();
        }
    }

    public void Show()
    {
        if (Active)
        {
            gameObject.SetActive(true);
            OnShow();
        }
    }

    protected virtual void OnHide() { }
    protected virtual void OnShow() { }
    protected virtual void OnInit() { }

    protected virtual void OnActivate() { }

    protected virtual void OnDeactivate() { }

    protected virtual void OnUpdate() { }

    void Awake()
    {
    }

    void Start()
    {
        //Do this so all other references have time to be assign at Awake.
        OnInit();
        // Views that their screen has not activated switch themselves off after init.
        if (!Active)
        {
            gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (Active)
        {
            OnUpdate();
        }
    }
}
