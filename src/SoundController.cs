/*
 * Manages all game audio through one scene-surviving controller that serves its instance to static
 * calls. Sound data arrive as SoundDefinition records from DataStorage, or from music files found
 * on the device. These are copied into SoundInfo objects that load their AudioClip from Resources,
 * an asset bundle or a file URL. Awake registers the instance, and Initialize must follow; it
 * builds one pool of SoundSource voices per collection once definitions are loaded, and only then
 * sets the ready flag. Every play call first looks up a SoundInfo by ID, or picks a random ID from
 * an effect group, then takes an idle or replaceable voice from that sound's pool. Music and SFX
 * volume toggles are saved to GameSave and pushed to existing voices, and Update periodically
 * unloads idle normal clips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SoundController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the static methods read it and mostly return null, 0,
    /// false or empty when it is null.
    /// </summary>
    private static SoundController s_instance = null;
    public AudioMixer m_MainMixer;
    public AudioMixerGroup m_SFXGroup;
    public AudioMixerGroup m_MusicGroup;

    /// <summary>
    /// The outer index is the int value of a SoundCollections member. The outer list stays empty
    /// until HandleDefsLoaded adds one inner list per collection, so code that indexes it first
    /// checks m_isReady or Count.
    /// </summary>
    private List<List<SoundSource>> m_audioSources = new List<List<SoundSource>>();
    private List<SoundDefinition> m_soundDefinitions = new List<SoundDefinition>();
    /// <summary>
    /// One SoundInfo per entry of m_soundDefinitions, rebuilt by UpdateSoundInfos and searched by
    /// ID in PlayInternal.
    /// </summary>
    private List<SoundInfo> m_audioInfoList = new List<SoundInfo>();

    /// <summary>
    /// Maps an effect-group name to the IDs of every SoundInfo that names that group; PlayEffect
    /// plays one of these IDs at random.
    /// </summary>
    private Dictionary<string, List<string>> m_effectCollection = new Dictionary<string, List<string>>();
    private GameObject MusicObject;

    /// <summary>
    /// Realtime of the last cleanup pass in Update, so passes run at most once per 30 seconds.
    /// </summary>
    private float m_lastCleanUp = 0f;

    /// <summary>
    /// Working SFX and music volumes; a value of 0 or less makes PlayEffect and PlayMusic return
    /// null without playing.
    /// </summary>
    private float m_sfx = 1f;
    private float m_music = 1f;
    /// <summary>
    /// Listener volume saved by Mute so UnMute can restore it.
    /// </summary>
    private float m_defaultVolume = 1f;
    /// <summary>
    /// Mute calls not yet matched by UnMute; UnMute never lowers it below 0.
    /// </summary>
    private int m_mute_request = 0;

    /// <summary>
    /// ID passed to the last PlayMusic call that found a source; StopMusic leaves it set.
    /// </summary>
    private string m_musicPlaying = string.Empty;
    /// <summary>
    /// Stays false until HandleDefsLoaded has built the pools, and guards every path that indexes
    /// m_audioSources.
    /// </summary>
    private bool m_isReady = false;


    public static bool Exists ()
    {
        return (s_instance != null);
    }

    /// <summary>
    /// Detaching the handler keeps a later DefinitionLoaded event from calling into this destroyed
    /// object.
    /// </summary>
    void OnDestroy ()
    {
        s_instance = null;

        EventManager.Load.DefinitionLoaded -= HandleDefsLoaded;
    }

    /// <summary>
    /// Linear search in which the first definition with a matching id wins; returns null when none
    /// matches or when there is no instance.
    /// </summary>
    public static SoundDefinition GetDef(string id)
    {
        if (s_instance != null)
        {
            for (int i = 0; i < s_instance.m_soundDefinitions.Count; ++i)
            {
                if (s_instance.m_soundDefinitions [i].id == id)
                {
                    return s_instance.m_soundDefinitions [i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Filters the definitions down to music entries, then uses RandomController.GetInt with the
    /// filtered count to pick one index.
    /// </summary>
    public static SoundDefinition GetRandomMusicDef ()
    {
        if (s_instance == null)
        {
            return null;
        }

        List<SoundDefinition> tempDefs = new List<SoundDefinition>();
        for (int i = 0; i < s_instance.m_soundDefinitions.Count; ++i)
        {
            if (s_instance.m_soundDefinitions [i].Music)
            {
                tempDefs.Add(s_instance.m_soundDefinitions [i]);
            }
        }

        return tempDefs[RandomController.GetInt(tempDefs.Count)];
    }

    /// <summary>
    /// Builds a new list on each call, so callers may add to or remove from it without touching the
    /// controller's definitions; the definition objects themselves are shared.
    /// </summary>
    public static List<SoundDefinition> GetMusicDefs ()
    {
        if (s_instance == null)
        {
            return null;
        }

        List<SoundDefinition> tempDefs = new List<SoundDefinition>();
        for (int i = 0; i < s_instance.m_soundDefinitions.Count; ++i)
        {
            if (s_instance.m_soundDefinitions [i].Music)
            {
                tempDefs.Add(s_instance.m_soundDefinitions [i]);
            }
        }

        return tempDefs;
    }

    /// <summary>
    /// Reports an empty string while the music volume is 0, even though m_musicPlaying still holds
    /// the last ID.
    /// </summary>
    public static string GetCurrentMusicID()
    {
        if (s_instance == null)
        {
            return string.Empty;
        }

        return (s_instance.m_music > 0f) ? s_instance.m_musicPlaying : string.Empty;
    }

    public static bool IsReady
    {
        get
        { return (s_instance != null && s_instance.m_isReady); }
    }

    /// <summary>
    /// The last controller to wake becomes the instance and survives scene loads; it is not usable
    /// until Initialize leads to HandleDefsLoaded.
    /// </summary>
    void Awake()
    {
        s_instance = this;
        DontDestroyOnLoad(this.gameObject);

        m_lastCleanUp = Utils.realtimeSinceStartup;
        m_isReady = false;
    }

    /// <summary>
    /// Call this after Awake. If DataStorage is already loaded, the pools are built at once;
    /// otherwise building waits for the DefinitionLoaded event, which OnDestroy unsubscribes from.
    /// </summary>
    public static void Initialize ()
    {
        if (s_instance == null)
        {
            DebugTool.LogError("SoundController instance not found!");
            return;
        }

        if (DataStorage.Loaded)
        {
            s_instance.HandleDefsLoaded();
        }
        else
        {
            EventManager.Load.DefinitionLoaded += s_instance.HandleDefsLoaded;
        }
    }

    /// <summary>
    /// Creates a child GameObject with a SoundSource for every voice, and takes the counts from
    /// DataStorage.Audios. For example, UI_Count 3 gives three Sound_UI children at indexes 0 to 2
    /// of the SC_UI pool, each started on the SFX mixer group; the music pool gets exactly one
    /// voice.
    /// </summary>
    void HandleDefsLoaded ()
    {
        // Adds one inner list for every SoundCollections value from 0 through SC_AMBIENT, so every
        // collection cast to int has a slot.
        for (int i = 0; i <= (int)SoundCollections.SC_AMBIENT; i++)
        {
            m_audioSources.Add(new List<SoundSource>());
        }

        GameObject sourceObject = new GameObject("Sound_Music");
        sourceObject.transform.parent = this.transform;
        // The single music voice goes to the music mixer group; MusicObject keeps its GameObject
        // for SetMusicObject.
        m_audioSources[(int)SoundCollections.SC_MUSIC].Add(sourceObject.AddComponent<SoundSource>());
        m_audioSources[(int)SoundCollections.SC_MUSIC][0].ForceStart(m_MusicGroup);
        MusicObject = sourceObject;
        for (int i = 0; i < DataStorage.Audios.UI_Count; ++i)
        {
            sourceObject = new GameObject("Sound_UI");
            sourceObject.transform.parent = this.transform;
            m_audioSources[(int)SoundCollections.SC_UI].Add(sourceObject.AddComponent<SoundSource>());
            // Indexing with i relies on the pool having been empty before this loop, so the source
            // just added sits at position i.
            m_audioSources[(int)SoundCollections.SC_UI][i].ForceStart(m_SFXGroup);
        }
        for (int i = 0; i < DataStorage.Audios.Alert_Count; ++i)
        {
            sourceObject = new GameObject("Sound_Alert");
            sourceObject.transform.parent = this.transform;
            m_audioSources[(int)SoundCollections.SC_ALERT].Add(sourceObject.AddComponent<SoundSource>());
            m_audioSources[(int)SoundCollections.SC_ALERT][i].ForceStart(m_SFXGroup);
        }
        for (int i = 0; i < DataStorage.Audios.Normal_Count; ++i)
        {
            sourceObject = new GameObject("Sound_Normal");
            sourceObject.transform.parent = this.transform;
            m_audioSources[(int)SoundCollections.SC_NORMAL].Add(sourceObject.AddComponent<SoundSource>());
            m_audioSources[(int)SoundCollections.SC_NORMAL][i].ForceStart(m_SFXGroup);
        }
        for (int i = 0; i < DataStorage.Audios.Ambient_Count; ++i)
        {
            sourceObject = new GameObject("Sound_Ambient");
            sourceObject.transform.parent = this.transform;
            m_audioSources[(int)SoundCollections.SC_AMBIENT].Add(sourceObject.AddComponent<SoundSource>());
            m_audioSources[(int)SoundCollections.SC_AMBIENT][i].ForceStart(m_SFXGroup);
        }

        // Holds DataStorage's own list rather than a copy, so the removals and additions in
        // AddDeviceMusic change that shared list too.
        m_soundDefinitions = DataStorage.Audios.def;
        UpdateSoundInfos();

        // Ready is raised only after pools and infos exist, and listeners are notified after that.
        m_isReady = true;

        EventManager.Audio.OnSoundControllerReady();
    }

    /// <summary>
    /// Rebuilds both lookups from scratch; it runs at load and again after AddDeviceMusic. For
    /// example, definitions A and B that both name the group "step" give m_effectCollection["step"]
    /// = [A, B]. Definitions with an empty group can be played only by ID.
    /// </summary>
    void UpdateSoundInfos ()
    {
        m_audioInfoList.Clear();
        m_effectCollection.Clear();

        for (int i = 0; i < m_soundDefinitions.Count; ++i)
        {
            SoundInfo tempInfo = new SoundInfo();
            // Passing this controller lets LoadFromDef start loading coroutines on it when a
            // definition forces preloading.
            tempInfo.LoadFromDef(m_soundDefinitions[i], this);
            m_audioInfoList.Add(tempInfo);

            //save properties for quick access
            if (string.IsNullOrEmpty(tempInfo.EffectCollection) == false)
            {//add it to the effect collection for easy access by the controller
                if (m_effectCollection.ContainsKey(tempInfo.EffectCollection) == false)
                {
                    m_effectCollection.Add(tempInfo.EffectCollection, new List<string>());
                }
                m_effectCollection[tempInfo.EffectCollection].Add(tempInfo.ID);
            }
        }
    }

    /// <summary>
    /// Toggle handlers are attached only while the component is enabled, and OnDisable removes the
    /// same pair.
    /// </summary>
    void OnEnable ()
    {
        EventManager.Audio.MusicToggled += HandleMusicToggled;
        EventManager.Audio.SoundToggled += HandleSoundToggled;
    }

    void OnDisable ()
    {
        EventManager.Audio.MusicToggled -= HandleMusicToggled;
        EventManager.Audio.SoundToggled -= HandleSoundToggled;
    }

    public static float GetSFXVolume ()
    {
        return (s_instance == null) ? 0f : s_instance.m_sfx;
    }

    public static float GetMusicVolume ()
    {
        return (s_instance == null) ? 0f : s_instance.m_music;
    }

    /// <summary>
    /// An unchanged value returns early without saving. A value of 0 or less stops all music first.
    /// The value is then saved to GameSave and pushed to the music voices. For example, an input of
    /// -1 stops music and leaves m_music at -1, which PlayMusic's &lt;= 0 check still treats as
    /// off.
    /// </summary>
    void HandleMusicToggled (float value)
    {
        if (value == m_music)
        {
            return;
        }

        if (value <= 0f)
        {
            m_music = 0f;
            StopMusic();
        }
        else
        {
            m_music = value;
        }

        GameSave.Settings.music = value;
        GameSave.SaveSettings();

        m_music = value;
        // The Count check skips the refresh before the pools exist; only voices that are currently
        // playing get their volume updated.
        if (this.m_audioSources.Count > 0)
        {
            foreach(SoundSource src in m_audioSources[(int)SoundCollections.SC_MUSIC])
            {
                if (src.Playing)
                {
                    src.UpdateVolume();
                }
            }
        }
    }

    /// <summary>
    /// Sets the music volume directly, with no GameSave write and no event. Turning it on always
    /// uses full volume 1, and turning it off stops current music.
    /// </summary>
    public static void PrematurelySetMusic(bool active)
    {
        if (!active)
        {
            s_instance.m_music = 0f;
            s_instance.StopMusic();
        }
        else
        {
            s_instance.m_music = 1f;
        }
    }

    /// <summary>
    /// Follows the same save pattern as HandleMusicToggled, but a value of 0 does not stop sounds.
    /// It refreshes every voice in the alert, ambient, normal and UI pools, whether or not it is
    /// playing.
    /// </summary>
    void HandleSoundToggled (float value)
    {
        if (value == m_sfx)
        {
            return;
        }

        if (value <= 0f)
        {
            m_sfx = 0f;
        }
        else
        {
            m_sfx = value;
        }

        GameSave.Settings.sfx = value;
        GameSave.SaveSettings();

        m_sfx = value;
        // These Count checks keep the loops from indexing pools that HandleDefsLoaded has not
        // created yet.
        if (this.m_audioSources.Count > 2)
        {
            foreach(SoundSource src in m_audioSources[(int)SoundCollections.SC_ALERT])
            {
                // Alert voices get the raw SFX volume written straight onto their AudioSource
                // instead of going through UpdateVolume.
                src.audioSource.volume = GetSFXVolume();
            }
        }
        if (this.m_audioSources.Count > (int)SoundCollections.SC_AMBIENT)
        {
            //update the already playing ambient noises
            foreach(SoundSource src in m_audioSources[(int)SoundCollections.SC_AMBIENT])
            {
                src.UpdateVolume();
            }
        }

        if (this.m_audioSources.Count > (int)SoundCollections.SC_NORMAL)
        {
            //update the already playing normal sounds
            foreach(SoundSource src in m_audioSources[(int)SoundCollections.SC_NORMAL])
            {
                src.UpdateVolume();
            }
        }

        //update the UI sounds
        if (this.m_audioSources.Count > (int)SoundCollections.SC_UI)
        {
            foreach(SoundSource src in m_audioSources[(int)SoundCollections.SC_UI])
            {
                src.UpdateVolume();
            }
        }
    }

    public static void StopAllMusic ()
    {
        if (s_instance == null)
        {
            return;
        }

        s_instance.StopMusic();
    }

    /// <summary>
    /// Stops every music voice but keeps m_musicPlaying, and does nothing before the pools exist.
    /// </summary>
    void StopMusic ()
    {
        if (!m_isReady)
        {
            return;
        }
        foreach(SoundSource src in m_audioSources[(int)SoundCollections.SC_MUSIC])
        {
            src.Stop();
        }
    }

    /// <summary>
    /// Reactivates the music GameObject and plays its AudioSource directly at volume 1, without
    /// SoundSource.Play and without reading m_music.
    /// </summary>
    public static void SetMusicObject()
    {
        if (s_instance == null)
        {
            return;
        }
        if (s_instance.MusicObject == null)
        {
            return;
        }
        s_instance.MusicObject.SetActive(true);
        s_instance.MusicObject.GetComponent<AudioSource>().volume = 1.0f;
        s_instance.MusicObject.GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// Writes the mixer's "SFX_Vol" parameter, which is separate from m_sfx: it neither blocks
    /// playback nor gets saved.
    /// </summary>
    public static void SetSFXVolume (float value)
    {
        if (s_instance == null)
        {
            return;
        }
        s_instance.m_MainMixer.SetFloat("SFX_Vol", value);
    }

    public static void SetMusicVolume (float value)
    {
        if (s_instance == null)
        {
            return;
        }
        s_instance.m_MainMixer.SetFloat("Music_Vol", value);
    }

    public static bool IsPlayingMusic ()
    {
        if (s_instance == null)
        {
            return false;
        }
        return s_instance.CheckMusicPlaying();
    }

    /// <summary>
    /// Returns true as soon as any music voice reports Playing.
    /// </summary>
    bool CheckMusicPlaying ()
    {
        if (!m_isReady)
        {
            return false;
        }

        foreach(SoundSource src in m_audioSources[(int)SoundCollections.SC_MUSIC])
        {
            if (src.Playing)
            {
                return true;
            }
        }
        return false;
    }

    public static void StopAllSFX ()
    {
        if (s_instance == null)
        {
            return;
        }

        s_instance.StopSfx();
    }

    /// <summary>
    /// Stops the playing voices of any one pool, including SC_MUSIC, because the collection value
    /// is used directly as the pool index.
    /// </summary>
    public static void StopSfxCollection (SoundCollections collection)
    {
        if (s_instance == null)
        {
            return;
        }

        if (!s_instance.m_isReady)
        {
            return;
        }

        foreach(SoundSource src in s_instance.m_audioSources[(int)collection])
        {
            if (src.Playing)
            {
                src.Stop();
            }
        }
    }

    /// <summary>
    /// Stops playing voices in the alert, ambient, normal and UI pools and leaves music running.
    /// </summary>
    void StopSfx ()
    {
        if (!m_isReady)
        {
            return;
        }

        foreach(SoundSource src in m_audioSources[(int)SoundCollections.SC_ALERT])
        {
            if (src.Playing)
            {
                src.Stop();
            }
        }
        foreach(SoundSource src in m_audioSources[(int)SoundCollections.SC_AMBIENT])
        {
            if (src.Playing)
            {
                src.Stop();
            }
        }
        foreach(SoundSource src in m_audioSources[(int)SoundCollections.SC_NORMAL])
        {
            if (src.Playing)
            {
                src.Stop();
            }
        }

        foreach(SoundSource src in m_audioSources[(int)SoundCollections.SC_UI])
        {            
            if (src.Playing)
            {
                src.Stop();
            }
        }
    }

    /// <summary>
    /// The volume is saved only when the listener is audible, so a second Mute while already at 0
    /// keeps the first saved value.
    /// </summary>
    public void Mute()
    {
        ++m_mute_request;

        if(AudioListener.volume > 0f)
        {
            m_defaultVolume = AudioListener.volume;
            AudioListener.volume = 0f;
        }
    }

    /// <summary>
    /// Restores the saved volume on any UnMute that finds the listener at 0. For example, Mute,
    /// Mute, UnMute leaves the count at 1 but sound back on. The counter only stops UnMute from
    /// running more times than Mute.
    /// </summary>
    public void UnMute()
    {
        if(m_mute_request == 0)
        {
            return;
        }

        --m_mute_request;

        if(AudioListener.volume == 0f)
        {
            AudioListener.volume = m_defaultVolume;
        }
    }

    /// <summary>
    /// The short overloads below chain to the full version with volume 1, panning 0 and pitch 1.
    /// </summary>
    public static SoundSource PlayEffect (string effect)
    {
        return PlayEffect(effect, 1f, 0f, 1f);
    }

    public static SoundSource PlayEffect (string effect, out SoundInfo info)
    {
        return PlayEffect(effect, 1f, 0f, 1f, out info);
    }

    public static SoundSource PlayEffect (string effect, float volume, float panning, float pitch)
    {
        SoundInfo info = null;
        return PlayEffect(effect, volume, panning, pitch, out info);
    }

    /// <summary>
    /// Rejects the call, returning null with a null info, when the controller is not ready, SFX
    /// volume is 0 or less, the group is unknown or the group is empty. Otherwise it picks one ID
    /// at random and hands it to Play. For example, a group of three IDs gives GetInt(3) and one of
    /// indexes 0 to 2.
    /// </summary>
    public static SoundSource PlayEffect (string effect, float volume, float panning, float pitch, out SoundInfo info)
    {
        if (s_instance == null || !s_instance.m_isReady)
        {
            DebugTool.LogError("SoundController isn't ready.");
            info = null;
            return null;
        }

        if (s_instance.m_sfx <= 0f)
        {
            info = null;
            return null;
        }

        if (!s_instance.m_effectCollection.ContainsKey(effect))
        {
            info = null;
            return null;
        }
        // Copies the group's IDs into an array and takes its length as the bound for the random
        // pick.
        string[] collection = s_instance.m_effectCollection[effect].ToArray();

        if (collection.Length <= 0)
        {
            info = null;
            return null;
        }
        else
        {
            return Play(collection[RandomController.GetInt(collection.Length)], volume, panning, pitch, out info);
        }
    }

    public static SoundSource PlayEffect (string effect, Vector3 position, GameObject listener, bool keep_updated = false)
    {
        return PlayEffect(effect, position, listener, keep_updated, 1f, 0f, 1f);
    }

    public static SoundSource PlayEffect (string effect, Vector3 position, GameObject listener, bool keep_updated, out SoundInfo info)
    {
        return PlayEffect(effect, position, listener, keep_updated, 1f, 0f, 1f, out info);
    }

    public static SoundSource PlayEffect (string effect, Vector3 position, GameObject listener, bool keep_updated, float volume, float panning, float pitch)
    {
        SoundInfo info = null;
        return PlayEffect(effect, position, listener, keep_updated, volume, panning, pitch, out info);
    }

    /// <summary>
    /// Same checks as the non-positional PlayEffect, but passes the position, listener and
    /// keep_updated arguments through to the positional Play.
    /// </summary>
    public static SoundSource PlayEffect (string effect, Vector3 position, GameObject listener, bool keep_updated, float volume, float panning, float pitch, out SoundInfo info)
    {
        if (s_instance == null || !s_instance.m_isReady)
        {
            DebugTool.LogError("SoundController isn't ready.");
            info = null;
            return null;
        }

        if (s_instance.m_sfx <= 0f)
        {
            info = null;
            return null;
        }

        if (!s_instance.m_effectCollection.ContainsKey(effect))
        {
            info = null;
            return null;
        }
        string[] collection = s_instance.m_effectCollection[effect].ToArray();

        if (collection.Length <= 0)
        {
            info = null;
            return null;
        }
        else
        {
            return Play(collection[RandomController.GetInt(collection.Length)], position, listener, keep_updated, volume, panning, pitch, out info);
        }
    }

    public static SoundSource PlayMusic (string id)
    {
        SoundInfo info = null;
        return PlayMusic(id, out info);
    }

    /// <summary>
    /// Plays only when music volume is above 0, and always at that volume with panning 0 and pitch
    /// 1, so callers cannot set the level here. The voice comes from PlayInternal, which takes it
    /// from the info's collection pool.
    /// </summary>
    public static SoundSource PlayMusic (string id, out SoundInfo info)
    {
        if (s_instance == null || !s_instance.m_isReady)
        {
            DebugTool.Log("SoundController isn't ready.");
            info = null;
            return null;
        }

        if (s_instance.m_music <= 0f)
        {
            info = null;
            return null;
        }

        SoundSource source = null;
        s_instance.PlayInternal(id, out info, out source);

        if (info == null || source == null)
        {
            return null;
        }

        // The ID is recorded only after a voice was found, so m_musicPlaying never names music
        // that could not start.
        s_instance.m_musicPlaying = id;
        source.Play(info, s_instance.m_music, 0f, 1f);
        return source;
    }

    /// <summary>
    /// These overloads fill in null info, keep_updated false, or volume 1, panning 0 and pitch 1,
    /// and forward to the two full Play methods.
    /// </summary>
    public static SoundSource Play (string id)
    {
        SoundInfo info = null;
        return Play(id, out info);
    }

    public static SoundSource Play (string id, Vector3 position, GameObject listener, bool keep_updated = false)
    {
        SoundInfo info = null;
        return Play(id, position, listener, keep_updated, out info);
    }

    public static SoundSource Play (string id, out SoundInfo info)
    {
        return Play(id, 1f, 0f, 1f, out info);
    }

    public static SoundSource Play (string id, Vector3 position, GameObject listener, bool keep_updated, out SoundInfo info)
    {
        return Play(id, position, listener, keep_updated, 1f, 0f, 1f, out info);
    }

    public static SoundSource Play (string id, float volume, float panning, float pitch)
    {
        SoundInfo info = null;
        return Play(id, volume, panning, pitch, out info);
    }

    public static SoundSource Play (string id, Vector3 position, GameObject listener, bool keep_updated, float volume, float panning, float pitch)
    {
        SoundInfo info = null;
        return Play(id, position, listener, keep_updated, volume, panning, pitch, out info);
    }

    /// <summary>
    /// Unlike PlayEffect, this does not check m_sfx, so a direct ID is still sent to a voice while
    /// SFX volume is 0.
    /// </summary>
    public static SoundSource Play (string id, float volume, float panning, float pitch, out SoundInfo info)
    {
        if (s_instance == null || !s_instance.m_isReady)
        {
            DebugTool.LogError("SoundController isn't ready.");
            info = null;
            return null;
        }

        SoundSource src = null;
        s_instance.PlayInternal(id, out info, out src);

        if (info == null || src == null)
        {
            return null;
        }

        src.Play(info, volume, panning, pitch);
        return src;
    }

    public static SoundSource Play (string id, Vector3 position, GameObject listener, bool keep_updated, float volume, float panning, float pitch, out SoundInfo info)
    {
        if (s_instance == null || !s_instance.m_isReady)
        {
            DebugTool.LogError("SoundController isn't ready.");
            info = null;
            return null;
        }

        SoundSource src = null;
        s_instance.PlayInternal(id, out info, out src);

        if (info == null || src == null)
        {
            return null;
        }

        src.Play(info, position, listener, keep_updated, volume, panning, pitch);
        return src;
    }

    /// <summary>
    /// First finds the SoundInfo with a matching ID, then takes the first idle voice in that info's
    /// pool. If all are busy, it considers only voices whose current sound has priority at or below
    /// the new one, skips looping non-music sounds, and takes the one with the fewest SecondsLeft.
    /// For example, with busy voices of priority 1 and 3 and a new sound of priority 2, only the
    /// priority-1 voice qualifies and is replaced.
    /// </summary>
    void PlayInternal (string id, out SoundInfo info, out SoundSource source)
    {
        info = null;
        for (int i = 0; i < m_audioInfoList.Count; ++i)
        {
            // The loop does not break, so if several infos share an ID the last one wins.
            if (m_audioInfoList[i].ID == id)
            {
                info = m_audioInfoList[i];
            }
        }

        if (info == null)
        {
            DebugTool.LogError(id + " is not a valid SoundInfo.");
            source = null;
            return;
        }

        source = null;
        // An idle voice is always preferred and ends the search at once.
        foreach(SoundSource src in m_audioSources[(int)info.Collection])
        {
            if (!src.Playing)
            {
                source = src;
                return;
            }
        }

        List<SoundSource> relevantSources = new List<SoundSource>();

        int priority = int.MaxValue;
        if (source == null)
        {
            // Scanning backwards adds candidates in reverse pool order; because the later
            // comparison is strict, ties on SecondsLeft go to the voice with the higher pool
            // index.
            for (int i = m_audioSources[(int)info.Collection].Count - 1; i >= 0; --i)
            {
                int sourcePriority = m_audioSources[(int)info.Collection][i].soundInfo.Priority;
                if (sourcePriority <= info.Priority)
                {
                    if (priority > sourcePriority)
                    {
                        priority = sourcePriority;
                    }
                    relevantSources.Add(m_audioSources[(int)info.Collection][i]);
                }
            }

            int soonest = -1;
            float soonestTime = float.MaxValue;
            for (int i = 0; i < relevantSources.Count; ++i)
            {
                if (soonestTime > relevantSources[i].SecondsLeft)
                {
                    // Looping sounds that are not music are never taken over, while looping music
                    // can be.
                    if (!relevantSources[i].soundInfo.Loop || relevantSources[i].soundInfo.Music)
                    {
                        soonestTime = relevantSources[i].SecondsLeft;
                        soonest = i;
                    }
                }
            }

            // When every busy voice outranks the new sound or is a looping effect, the source
            // stays null and the calling Play returns null.
            if (soonest == -1)
            {
                DebugTool.LogError("Couldn't find any lower priority SoundSource!");
                return;
            }

            source = relevantSources[soonest];
        }
    }

    /// <summary>
    /// Every 30 seconds of realtime, unloads the clips of non-music infos in the normal pool whose
    /// lastUsedAt is at least 30 seconds old.
    /// </summary>
    void Update()
    {
        if (Utils.realtimeSinceStartup - m_lastCleanUp >= 30f)
        {
            m_lastCleanUp = Utils.realtimeSinceStartup;
            for (int i = 0; i < m_audioInfoList.Count; ++i)
            {
                SoundInfo info = m_audioInfoList[i];
                if (!info.Music && info.Collection == SoundCollections.SC_NORMAL && (Utils.realtimeSinceStartup - info.lastUsedAt) >= 30f)
                {
                    info.Unload();
                }
            }
        }
    }

    /// <summary>
    /// Unloads the clip of every info in the collection, with no check on whether a voice is
    /// playing it.
    /// </summary>
    public void Unload (SoundCollections collection)
    {
        foreach (SoundInfo info in m_audioInfoList)
        {
            if (info.Collection == collection)
            {
                info.Unload();
            }
        }
    }

    /// <summary>
    /// Rebuilds the device-music definitions: it drops earlier "CMS" entries, scans the device
    /// folder tree for audio files, adds a music definition for each file and rebuilds the infos so
    /// the files become playable. For example, file index 7 gets ID "CMS00007".
    /// </summary>
    public static void AddDeviceMusic()
    {
        if (s_instance == null)
        {
            return;
        }

        // Removing from the end keeps the indexes of entries not yet visited valid.
        for (int i = s_instance.m_soundDefinitions.Count - 1; i >= 0; --i)
        {
            if (s_instance.m_soundDefinitions[i].id.StartsWith("CMS"))
            {
                s_instance.m_soundDefinitions.RemoveAt(i);
            }
        }

        string path = System.IO.Directory.GetCurrentDirectory() + "mnt/";
        // GetMusicFiles returns an empty list when the folder cannot be read, so the loop then
        // adds nothing.
        List<string> files = GetMusicFiles(path);// musics
        SoundDefinition tempSoundDef = null;
        for (int i = 0; i < files.Count; ++i)
        {
            string[] directories = System.IO.Path.GetDirectoryName(files[i]).Replace("\\", "/").Split(new char[] { '/' });
            tempSoundDef = new SoundDefinition();
            tempSoundDef.Collection = (int)SoundCollections.SC_MUSIC;
            tempSoundDef.id = "CMS" + i.ToString("D5");
            tempSoundDef.name = System.IO.Path.GetFileNameWithoutExtension(files[i]);
            // Stores the name of the folder holding the file; for ".../Album/track.mp3", info is
            // "Album" and name is "track".
            tempSoundDef.info = directories[directories.Length - 1]; 
            tempSoundDef.Music = true;
            tempSoundDef.useWWW = true;
            tempSoundDef.WaitForLoad = true;
            tempSoundDef.FilePath = files[i];
            s_instance.m_soundDefinitions.Add(tempSoundDef);
        }

        s_instance.UpdateSoundInfos();
    }

    /// <summary>
    /// Walks folders recursively and returns files from subfolders before the files of the current
    /// folder. A failed read yields an empty array, so one unreadable folder does not stop the
    /// scan. Folders whose lowercased path ends in notifications, ringtones or alarms are skipped.
    /// </summary>
    static List<string> GetMusicFiles(string path)
    {
        List<string> collection = new List<string>();
        string[] files;
        try
        {
            files = System.IO.Directory.GetFiles(path);
        }
        catch (Exception)
        {
            files = new string[] { };
        }

        string[] dirs;
        try
        {
            dirs = System.IO.Directory.GetDirectories(path);
        }
        catch (Exception)
        {
            dirs = new string[] { };
        }

        for (int i = 0; i < dirs.Length; ++i)
        {
            try
            {
                string temp = dirs[i].ToLower();
                if (temp.EndsWith("notifications") || temp.EndsWith("ringtones") || temp.EndsWith("alarms"))
                {
                    continue;
                }
                collection.AddRange(GetMusicFiles(dirs[i]));
            }
            catch (Exception)
            {
            }
        }

        for (int i = 0; i < files.Length; ++i)
        {
            // Matches the raw ending of the whole path, with no dot and case-sensitive, so
            // "song.mp3" matches while "song.MP3" does not.
            if (files[i].EndsWith("mp3") || files[i].EndsWith("ogg") || files[i].EndsWith("wav") || files[i].EndsWith("aiff") || files[i].EndsWith("aif") ||
                files[i].EndsWith("mod") || files[i].EndsWith("it") || files[i].EndsWith("s3m") || files[i].EndsWith("xm"))
            {
                collection.Add(files[i]);
            }
        }

        return collection;
    }
}

/// <summary>
/// Serializable data record that SoundInfo.LoadFromDef copies. Minimum and maximum values may be
/// given in either order, and Collection holds the int value of a SoundCollections member.
/// </summary>
[System.Serializable]
public class SoundDefinition
{
    public string name;
    public string id;
    public string info = string.Empty;
    public string FilePath;
    public bool Music;
    public bool WaitForLoad = true;
    public bool ForcePreLoad;
    public int Collection = (int)SoundCollections.SC_NORMAL;
    public bool useWWW;
    public string EffectCollection = string.Empty;

    public float MinimumVolume = 1f;
    public float MaximumVolume = 1f;
    public float MinimumPitch = 1f;
    public float MaximumPitch = 1f;
    public float MinimumPan;
    public float MaximumPan;
    public int Priority;
    public bool Loop;
    public float DropoffVolume = 1f;
    public float DropatVolume = 1f;
    public float DropatPitch;
    public float DropoffPitch = 1f;
    public float DropoffCutoff;
    public float DropatCutoff;
    public float DropoffPanning = 1f;
    public float DropatPanning = 640;
}

/// <summary>
/// Runtime form of one definition. It holds sorted ranges and the loaded AudioClip, which can be
/// loaded on demand and unloaded again to free memory.
/// </summary>
public class SoundInfo
{
    protected string m_name = string.Empty;
    protected string m_id = string.Empty;
    protected string m_pathToFile = string.Empty;

    protected bool m_music;
    protected bool m_waitForLoad = true;
    protected SoundCollections m_collection = SoundCollections.SC_NORMAL;
    protected bool m_useWWW;
    protected bool m_useAsset;
    protected AudioClip m_audioFile = null;
    public int References = 0;

    /// <summary>
    /// After LoadFromDef, x holds the minimum and y the maximum of each range.
    /// </summary>
    protected Vector2 m_volume = new Vector2(1f, 1f);
    protected Vector2 m_pitch = new Vector2(1f, 1f);
    protected Vector2 m_pan = new Vector2(0f, 0f);
    protected bool m_loop = false;
    protected int m_priority = 0;
    protected string m_effectCollection = string.Empty;

    protected float m_dropoffVolume = 1f;
    protected float m_dropoffPitch = 1f;
    protected float m_dropoffCutoff = 1f;

    protected float m_dropatVolume = 0f;
    protected float m_dropatPitch = 0f;
    protected float m_dropatCutoff = 0f;
    protected float m_dropoffPanning = 1f;
    protected float m_dropatPanning = 640f;

    /// <summary>
    /// Realtime compared against in Update; normal-pool clips are unloaded once the current time is
    /// 30 seconds or more past this value.
    /// </summary>
    public float lastUsedAt;



    public string Name
    {
        get
        { return m_name; }
    }

    public string ID
    {
        get
        { return m_id; }
    }

    public string PathToFile
    {
        get
        { return m_pathToFile; }
    }

    public bool Music
    {
        get
        { return m_music; }
    }

    public bool UseWWW
    {
        get
        { return m_useWWW; }
    }

    public bool UseAsset
    {
        get
        { return m_useAsset; }
    }

    /// <summary>
    /// Is true only when a clip exists and Unity reports its data as Loaded. Setting false unloads
    /// the clip; setting true does nothing.
    /// </summary>
    public bool LoadedInMemory
    {
        get
        { return (m_audioFile != null && m_audioFile.loadState == AudioDataLoadState.Loaded); }

        set
        {
            if (!value)
            {
                Resources.UnloadAsset(m_audioFile);
                m_audioFile = null;
            }
        }
    }

    public AudioClip AudioFile
    {
        get
        { return m_audioFile; }
    }

    public SoundCollections Collection
    {
        get
        { return m_collection; }
    }

    public bool WaitForLoad
    {
        get
        { return m_waitForLoad; }
    }

    public Vector2 Volume
    {
        get
        { return m_volume; }
    }

    public Vector2 Pitch
    {
        get
        { return m_pitch; }
    }

    public Vector2 Pan
    {
        get
        { return m_pan; }
    }

    public bool Loop
    {
        get
        { return m_loop; }
    }

    public int Priority
    {
        get
        { return m_priority; }
    }

    public string EffectCollection
    {
        get
        { return m_effectCollection; }
    }

    public float DropoffVolume
    {
        get
        { return m_dropoffVolume; }
    }

    public float DropoffPitch
    {
        get
        { return m_dropoffPitch; }
    }

    public float DropoffCutoff
    {
        get
        { return m_dropoffCutoff; }
    }

    public float DropatVolume
    {
        get
        { return m_dropatVolume; }
    }

    public float DropatPitch
    {
        get
        { return m_dropatPitch; }
    }

    public float DropatCutoff
    {
        get
        { return m_dropatCutoff; }
    }
    public float DropoffPanning
    {
        get
        { return m_dropoffPanning; }
    }
    public float DropatPanning
    {
        get
        { return m_dropatPanning; }
    }

    public SoundInfo()
    {
    }

    /// <summary>
    /// Returns LoadIntoMemory's code when ForcePreLoad is set, otherwise -1; a null def also gives
    /// -1 and leaves every field as it was. m_useAsset is not set here.
    /// </summary>
    public int LoadFromDef(SoundDefinition def, MonoBehaviour source)
    {
        if (def != null)
        {
            m_pathToFile = def.FilePath;
            m_id = def.id;
            m_name = def.name;
            m_useWWW = def.useWWW;
            m_waitForLoad = def.WaitForLoad;
            m_music = def.Music;
            m_collection = (SoundCollections)def.Collection;
            References = 0;
            // Pushes lastUsedAt 2,073,600 seconds past now, so Update's 30-second check does not
            // unload this info until lastUsedAt is set again.
            lastUsedAt = Utils.realtimeSinceStartup + 3600 * 24 * 24;

            //limit the values:
            m_pitch.x = Mathf.Min(def.MinimumPitch, def.MaximumPitch);
            m_pitch.y = Mathf.Max(def.MinimumPitch, def.MaximumPitch);

            m_volume.x = Mathf.Min(def.MinimumVolume, def.MaximumVolume);
            m_volume.y = Mathf.Max(def.MinimumVolume, def.MaximumVolume);

            m_pan.x = Mathf.Min(def.MinimumPan, def.MaximumPan);
            m_pan.y = Mathf.Max(def.MinimumPan, def.MaximumPan);

            m_loop = def.Loop;
            m_priority = def.Priority;

            //Sound sphere
            m_dropoffPitch = def.DropoffPitch;
            m_dropoffVolume = def.DropoffVolume;
            m_dropoffCutoff = def.DropoffCutoff;

            m_dropatPitch = def.DropatPitch;
            m_dropatCutoff = def.DropatCutoff;
            m_dropatVolume = def.DropatVolume;
            m_dropoffPanning = def.DropoffPanning;
            m_dropatPanning = def.DropatPanning;

            m_effectCollection = def.EffectCollection;

            if (def.ForcePreLoad)
            {
                return LoadIntoMemory(true, source);
            }
        }
        return -1;
    }

    private IEnumerator LoadFromWWW(string path)
    {
        m_audioFile = null;

        WWW loader = new WWW("file://" + path);
        if (!string.IsNullOrEmpty(loader.error))
        {
            AlertPop.ShowAlert("sound", "Couldn't load audio file!", loader.error, null, false, AlertType.NoScroll, 400);
            yield break;//error loading the file!
        }

        // Under Unity's API the arguments ask for a clip that is not 3D and is streamed.
        m_audioFile = loader.GetAudioClip(false, true);

        while (!loader.isDone)
        {
            yield return null;
        }

        if (!string.IsNullOrEmpty(loader.error))
        {
            AlertPop.ShowAlert("sound", "Couldn't load audio file!", loader.error, null, false, AlertType.NoScroll, 400);
        }
    }

    /// <summary>
    /// Uses the last path segment, lowercased, as the asset name; for example, "Audio/Music/Theme"
    /// looks up "theme". It waits for the async request, then keeps the result only if it is an
    /// AudioClip.
    /// </summary>
    private IEnumerator LoadFromAsset(string asset)
    {
        m_audioFile = null;

        string[] files = asset.Split(new char[] { '/' });
        AssetBundleRequest req = AssetBundleManager.GetAssetAsync(files[files.Length - 1].ToLower(), typeof(AudioClip));
        if (req == null)
        {
            AlertPop.ShowAlert("sound", "Couldn't load audio file!", "Can't find audio file: " + asset, null, false, AlertType.NoScroll, 400);
            yield break;
        }

        while (!req.isDone)
        {
            yield return null;
        }

        m_audioFile = req.asset as AudioClip;
    }

    /// <summary>
    /// Returns -2 when there is no path, 1 when a clip exists and override is off, -1 when the
    /// Resources load fails and 0 otherwise. For the WWW and asset paths, 0 only means the
    /// coroutine started, so the clip arrives on later frames.
    /// </summary>
    public int LoadIntoMemory(bool _overrideOld, MonoBehaviour source)
    {
        if (string.IsNullOrEmpty(m_pathToFile))
        {
            DebugTool.LogError("Nothing to load.");
            return -2;
        }

        if (m_audioFile != null && !_overrideOld)
        {
            return 1;//the audio file is already loaded and we don't have to override it.
        }

        if (m_useWWW)
        {
            source.StartCoroutine(LoadFromWWW(m_pathToFile));
        }
        else if(m_useAsset)
        {
            source.StartCoroutine(LoadFromAsset(m_pathToFile));
        }
        else
        {
            //OLD MODE!
            m_audioFile = (AudioClip)Resources.Load(m_pathToFile, typeof(AudioClip));
        }

        // Only the synchronous Resources path can be checked here, because the coroutine paths
        // fill the clip later.
        if (AudioFile == null && !m_useWWW && !m_useAsset)
        {
            DebugTool.LogError("Couldn't load file at: " + m_pathToFile);
            return -1;
        }
        return 0;//success!
    }

    /// <summary>
    /// Returns 1 when no clip is held and 0 after unloading it; Resources.UnloadAsset is used
    /// whichever way the clip was loaded.
    /// </summary>
    public int Unload()
    {
        if (m_audioFile == null)
        {
            return 1;
        }
        Resources.UnloadAsset(m_audioFile);
        m_audioFile = null;
        return 0;
    }
}
