/*
 * Base class for a screen that owns a set of GameView children and takes over when activated.
 * Activate enables the screen and starts a transition: an in-scene transition when m_sceneToLoad
 * is empty, otherwise a scene load. The transition's first callback deactivates the previous
 * screen, activates the views, starts music and raises the scene-changed event. Its second
 * callback raises the fully-changed event. Deactivate undoes this setup and removes the
 * back-button registration. Subclasses hook in through the protected virtual On* methods, and
 * Update keeps the object disabled whenever Active is false.
 */
using UnityEngine;

public abstract class GameScreen : MonoBehaviour
{
    /// <summary>
    /// Set true in Activate before OnActivate runs, and false in Deactivate; Hide, Show and the
    /// per-frame OnUpdate only act while it is true.
    /// </summary>
    public bool Active { get; private set; }

    public string m_sceneToLoad = string.Empty;
    public string m_musicToPlay = string.Empty;

    [SerializeField]
    private GameView[] m_views;

    public abstract GameScenes GameScene { get; }

    protected MultiProgressTracker progressTracker = new MultiProgressTracker();

    public void Activate(GameScreen controlToDeactivate)
    {
        gameObject.SetActive(true);

        EventManager.Audio.MusicToggled += HandleMusicToggled;

        Active = true;
        OnActivate();

        // The previous screen stays enabled until the transition callback runs, so both screens
        // are live while the transition plays.
        if (string.IsNullOrEmpty(m_sceneToLoad)) {

            TransitionScreen.DoTransition(() =>
            {
                //Deactivate the other control system
                if (controlToDeactivate != null)
                {
                    controlToDeactivate.Deactivate();
                }

                ActivateViews();

                if (!string.IsNullOrEmpty(m_musicToPlay))
                {
                    SoundController.PlayMusic(m_musicToPlay);
                }

                //announce it's done
                EventManager.System.OnSceneChanged(GameScene, controlToDeactivate == null ? (GameScenes)(-1) : controlToDeactivate.GameScene);

            }, () => {
                //announce it's truly 100% done
                EventManager.System.OnSceneFullyChanged(GameScene, controlToDeactivate == null ? (GameScenes)(-1) : controlToDeactivate.GameScene);
            });

        }
        else
        {
            SceneLoadControl.DoTransition(m_sceneToLoad, () => {
                //Deactivate the other control system
                if (controlToDeactivate != null) {
                    controlToDeactivate.Deactivate();
                }

                ActivateViews();

                if (!string.IsNullOrEmpty(m_musicToPlay)) {
                    SoundController.PlayMusic(m_musicToPlay);
                }

                //announce it's done
                EventManager.System.OnSceneChanged(GameScene, controlToDeactivate == null ? (GameScenes)(-1) : controlToDeactivate.GameScene);

            }, () => {
                //announce it's truly 100% done
                EventManager.System.OnSceneFullyChanged(GameScene, controlToDeactivate == null ? (GameScenes)(-1) : controlToDeactivate.GameScene);
            });
        }

        // Registered right after the transition starts; GameSystem sends Escape only to the most
        // recently registered listener, so this screen takes back presses away from screens
        // registered earlier.
        GameSystem.AddBackButtonListener(gameObject);
    }

    public void Deactivate()
    {
        EventManager.Audio.MusicToggled -= HandleMusicToggled;

        Active = false;

        OnDeactivate();
        DeactivateViews();

        gameObject.SetActive(false);

        GameSystem.RemoveBackButtonListener(gameObject);
    }

    /// <summary>
    /// Reacts only to positive values: it restarts this screen's track unless that track is already
    /// playing, and falls back to "MUS_Music" when the screen has no track. Zero or negative values
    /// do nothing here.
    /// </summary>
    void HandleMusicToggled(float val)
    {
        if (val > 0 && !string.IsNullOrEmpty(m_musicToPlay))
        {
            if (SoundController.GetCurrentMusicID() != m_musicToPlay)
            {
                SoundController.PlayMusic(m_musicToPlay);
            }
        }
        else if (val > 0)
        {
            SoundController.PlayMusic("MUS_Music");
        }
    }

    public void Hide()
    {
        if (Active)
        {
            int count = m_views.Length;
            for (int i = 0; i < count; i++)
            {
                m_views[i].Hide();
            }

            OnHide();
        }
    }

    public void Show()
    {
        if (Active)
        {
            int count = m_views.Length;
            for (int i = 0; i < count; i++)
            {
                m_views[i].Show();
            }

            OnShow();
        }
    }

    protected void ActivateViews()
    {
        int count = m_views.Length;
        for (int i = 0; i < count; i++)
        {
            m_views[i].Activate(this);
        }
        OnViewActivate();
    }

    protected void DeactivateViews()
    {
        int count = m_views.Length;
        for (int i = 0; i < count; i++)
        {
            // Show runs while the view is still Active, so a view hidden earlier is re-enabled and
            // gets OnShow before it is deactivated.
            m_views[i].Show();
            m_views[i].Deactivate();
        }
        OnViewDeactivate();
    }

    protected virtual void OnHide() { }
    protected virtual void OnShow() { }

    protected virtual void OnActivate() { }
    protected virtual void OnViewActivate() { }

    protected virtual void OnDeactivate() { }
    protected virtual void OnViewDeactivate() { }

    protected virtual void OnUpdate() { }

    private void Update()
    {
        if (Active)
        {
            OnUpdate();
        }
        else
        {
            // Keeps the screen's object disabled whenever Active is false, even if something else
            // enables it.
            gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        OnDestroyed();
    }

    /// <summary>
    /// Also reached from OnDestroy, so a destroyed screen drops its music subscription and its
    /// tracker registration even without a Deactivate call; if Deactivate already ran, OnDeactivate
    /// runs a second time.
    /// </summary>
    protected void OnDestroyed()
    {
        EventManager.Audio.MusicToggled -= HandleMusicToggled;
        progressTracker.OnDestroy();
        OnDeactivate();
    }
}
