// Stand-in for the engine's audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio mixer):
// no sound device; a source "plays" for its clip's length in game time.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    /// <summary>
    /// No sound is produced: AudioSource compares game time with its start time to report isPlaying
    /// and time, and the mixer's SetFloat accepts any name and returns true, where Unity returns
    /// false for a parameter that is not exposed.
    /// </summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_params = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { m_params[name] = value; return true; }

        public bool GetFloat(string name, out float value) { return m_params.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public sealed class AudioClip : Object
    {
        public AudioClip() : this("AudioClip", 1f) { }

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; set; }
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_clip;
        [SerializeField] float m_volume = 1f;
        [SerializeField] float m_pitch = 1f;
        [SerializeField] float m_panStereo;
        [SerializeField] bool m_loop;
        [SerializeField] bool m_playOnAwake = true;
        Audio.AudioMixerGroup m_group;

        bool m_playing;
        bool m_paused;
        float m_startTime;   // game time at which the clip position was 0
        float m_pausedAt;    // clip position while paused

        public AudioClip clip { get { return m_clip; } set { m_clip = value; } }
        public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_pitch; } set { m_pitch = value; } }
        public float panStereo { get { return m_panStereo; } set { m_panStereo = Mathf.Clamp(value, -1f, 1f); } }
        public bool loop { get { return m_loop; } set { m_loop = value; } }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get { return m_group; } set { m_group = value; } }

        float ClipLength { get { return m_clip != null ? m_clip.length : 0f; } }

        public bool isPlaying
        {
            get
            {
                if (!m_playing || m_paused || m_clip == null) return false;
                if (m_loop) return true;
                // Pitch is ignored: the clip ends after its length in game time, whereas Unity at
                // pitch 2 would finish it in half that time.
                if (Time.time - m_startTime < ClipLength) return true;
                m_playing = false;
                return false;
            }
        }

        // Playback position in seconds.
        public float time
        {
            get
            {
                if (m_paused) return m_pausedAt;
                if (!isPlaying) return 0f;
                float t = Time.time - m_startTime;
                return m_loop && ClipLength > 0f ? t % ClipLength : t;
            }
            set
            {
                if (m_paused) m_pausedAt = value;
                else m_startTime = Time.time - value;
            }
        }

        public void Play()
        {
            // On a paused source Play resumes, as in the engine.
            if (m_paused) { UnPause(); return; }
            m_playing = m_clip != null;
            m_paused = false;
            m_startTime = Time.time;
        }

        public void Stop()
        {
            m_playing = false;
            m_paused = false;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            m_pausedAt = time;
            m_paused = true;
        }

        public void UnPause()
        {
            if (!m_paused) return;
            m_paused = false;
            m_startTime = Time.time - m_pausedAt;
        }

        void OnEnable()
        {
            if (m_playOnAwake && m_clip != null) Play();
        }

        void OnDisable()
        {
            Stop();
        }
    }
}
