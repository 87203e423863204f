// Stand-in for the engine's ParticleSystem: nothing is drawn; it keeps whether it is emitting and
// how long its particles live (a run lasts `duration`, each particle `m_StartLifetime` seconds of game
// time), so IsAlive turns false as the engine's would.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        // The engine's main module is a view onto the system; so is this one.
        public struct MainModule
        {
            readonly ParticleSystem m_ps;
            internal MainModule(ParticleSystem ps) { m_ps = ps; }
            public float duration { get { return m_ps.m_Duration; } set { m_ps.m_Duration = value; } }
            public bool loop { get { return m_ps.m_Looping; } set { m_ps.m_Looping = value; } }
        }

        [SerializeField] float m_Duration = 1f;
        [SerializeField] bool m_Looping;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] float m_StartLifetime = 1f;

        bool m_playing;
        float m_playStart;
        float m_aliveUntil = float.NegativeInfinity;

        public MainModule main { get { return new MainModule(this); } }

        public bool isPlaying
        {
            get { return m_playing && (m_Looping || Time.time < m_playStart + m_Duration); }
        }

        public void Play()
        {
            if (isPlaying) return;
            m_playing = true;
            m_playStart = Time.time;
            Extend(m_playStart + (m_Looping ? 0f : m_Duration) + m_StartLifetime);
        }

        // Stops emitting; particles already out live on.
        public void Stop()
        {
            if (m_playing && m_Looping) Extend(Time.time + m_StartLifetime);
            m_playing = false;
        }

        public void Clear() { m_aliveUntil = float.NegativeInfinity; }

        // Emits particles at once, without playing the system.
        public void Emit(int count)
        {
            if (count > 0) Extend(Time.time + m_StartLifetime);
        }

        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren) { return isPlaying || Time.time < m_aliveUntil; }

        void Extend(float until)
        {
            if (until > m_aliveUntil) m_aliveUntil = until;
        }

        void OnEnable()
        {
            if (m_PlayOnAwake) Play();
        }

        void OnDisable()
        {
            Stop();
            Clear();
        }
    }
}
