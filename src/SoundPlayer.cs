/*
 * Plays a sound-effect collection through SoundController when a chosen lifecycle or UI event
 * happens, and stops the last started sound on another chosen event. trigger and stopTrigger
 * select the events, and Play waits Delay seconds in a coroutine when Delay is positive. On enable
 * it looks up a Button or Toggle on the same object and listens to it. The m_justEnabled
 * countdown, decremented in Update, makes UI events right after enabling do nothing.
 * ExecuteInEditMode makes these callbacks run in the editor as well.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SoundPlayer : MonoBehaviour 
{
    /// <summary>
    /// None matches no handler, so choosing it disables that role; OnTap is acted on only by
    /// HandleMouseUp.
    /// </summary>
    public enum Trigger 
    {
        OnAwake,
        OnEnable,
        OnDisable,
        OnDestroy,
        OnTap,
        OnUITap,
        None
    }
    public string EffectCollection;
    /// <summary>
    /// Played only when a Toggle turns off while trigger is OnUITap.
    /// </summary>
    public string EffectSecondaryCollection;
    public Trigger trigger;
    /// <summary>
    /// By default the sound is stopped when this component is destroyed.
    /// </summary>
    public Trigger stopTrigger = Trigger.OnDestroy;
    public float Delay;
    /// <summary>
    /// When set, the sound is positioned at this transform and uses Listener and KeepUpdated;
    /// otherwise those two fields are ignored.
    /// </summary>
    public bool WorldSound;
    public bool KeepUpdated;
    public GameObject Listener;
    public float Panning;
    public float Volume = 1;
    public float Pitch = 1;

    private Button m_button;
    private Toggle m_toggle;
    /// <summary>
    /// UI taps are ignored until Update has run twice since the last enable.
    /// </summary>
    private int m_justEnabled = 2;
    /// <summary>
    /// One flag shared by the Button and the Toggle, so when both exist only the Button gets a
    /// listener.
    /// </summary>
    private bool m_added;
    /// <summary>
    /// Holds only the most recently started sound, so Stop can affect only that one.
    /// </summary>
    private SoundSource source;

    void Update()
    {
        if (m_justEnabled > 0)
        {
            m_justEnabled--;
        }
    }
	/// <summary>
	/// An empty collection means EffectCollection; the substitution happens in InternalPlay, so
	/// delayed plays get it too.
	/// </summary>
	public void Play(string collection="")
    {
        if (Delay > 0)
        {
            StartCoroutine(_play(collection));
        }
        else
        {
            InternalPlay(collection);
        }
    }

    IEnumerator _play(string collection)
    {
        yield return new WaitForSeconds(Delay);
        InternalPlay(collection);

    }
    void InternalPlay(string collection)
    {
        // When SoundController is not ready the request is dropped and source keeps the previous
        // sound.
        if (!SoundController.IsReady)
        {
            return;
        }

        if (string.IsNullOrEmpty(collection))
        {
            collection = EffectCollection;
        }
        if (!WorldSound)
        {
            source = SoundController.PlayEffect(collection, Volume, Panning, Pitch);
        }
        else
        {
            source = SoundController.PlayEffect(collection, transform.position, Listener, KeepUpdated, Volume, Panning, Pitch);
        }
    }
    public void Stop()
    {
        if (source != null && source.Playing)
        {
            source.Stop();
        }
    }
    void Awake()
    {
        // If trigger and stopTrigger name the same event with no Delay, the sound is started and
        // stopped immediately; with a Delay, Stop runs before the sound starts.
        if (trigger == Trigger.OnAwake)
        {
            Play();
        }

        if (stopTrigger == Trigger.OnAwake)
        {
            Stop();
        }
    }
    void OnEnable()
    {
        // Re-armed on every enable, so a tap landing in the same frames as the re-enable does
        // nothing.
        m_justEnabled = 2;
        if (m_button == null)
        {
            m_button = GetComponent<Button>();
            if (m_button != null && !m_added)
            {
                m_added = true;
                m_button.onClick.AddListener(HandleUITap);
            }
        }
        if (m_toggle == null)
        {
            m_toggle = GetComponent<Toggle>();
            if (m_toggle != null && !m_added)
            {
                m_added = true;
                m_toggle.onValueChanged.AddListener(HandleUIToggled);
            }
        }
        if (trigger == Trigger.OnEnable)
        {
            Play();
        }
        if (stopTrigger == Trigger.OnEnable)
        {
            Stop();
        }
    }
    /// <summary>
    /// Removing the listeners and clearing the references makes the next OnEnable find the
    /// components again without adding a second listener.
    /// </summary>
    void OnDisable()
    {
        if (m_button != null)
        {
            if (m_added)
            {
                m_button.onClick.RemoveListener(HandleUITap);
                m_added = false;
            }
            m_button = null;
        }
        if (m_toggle != null)
        {
            if (m_added)
            {
                m_toggle.onValueChanged.RemoveListener(HandleUIToggled);
                m_added = false;
            }
            m_toggle = null;
        }

        if (trigger == Trigger.OnDisable)
        {
            Play();
        }

        if (stopTrigger == Trigger.OnDisable)
        {
            Stop();
        }
    }
    void OnDestroy()
    {
        if (trigger == Trigger.OnDestroy)
        {
            Play();
        }
        if (stopTrigger == Trigger.OnDestroy)
        {
            Stop();
        }
    }
    void HandleMouseUp()
    {
        if (trigger == Trigger.OnTap)
        {
            Play();
        }
        if (stopTrigger == Trigger.OnTap)
        {
            Stop();
        }
    }

    void HandleUITap()
    {
        if (m_justEnabled > 0)
        {
            return;
        }
        if (trigger == Trigger.OnUITap)
        {
            Play();
        }
        if (stopTrigger == Trigger.OnUITap)
        {
            Stop();
        }
    }

    void HandleUIToggled(bool value)
    {
        if (m_justEnabled > 0)
        {
            return;
        }
        if (trigger == Trigger.OnUITap)
        {
            // A toggle turning on plays EffectCollection and turning off plays the secondary
            // collection, which falls back to EffectCollection if it is empty.
            if (value)
            {
                Play();
            }
            else
            {
                Play(EffectSecondaryCollection);
            }
        }
        if (stopTrigger == Trigger.OnUITap)
        {
            Stop();
        }
    }
}
