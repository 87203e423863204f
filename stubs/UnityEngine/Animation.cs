// Stand-in for the engine's animation (Animator, AnimatorStateInfo, RuntimeAnimatorController, legacy
// Animation, AnimationClip, AnimationCurve, Keyframe). The controller is art and is not here: an
// Animator keeps its parameters, and its current state changes only through the transitions a
// builder gives it (AddTransition) or Play(state).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Motion : Object { }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        readonly string m_name;
        internal AnimatorStateInfo(string name) { m_name = name ?? ""; }

        // "Closed" and "Base Layer.Closed" both name the state, as in the engine.
        public bool IsName(string name)
        {
            return name == m_name || name == "Base Layer." + m_name;
        }

    }

    public class Animator : Behaviour
    {
        [Serializable]
        public class Transition
        {
            public string parameter;
            public bool value;
            public string toState;
        }

        [SerializeField] List<Transition> m_transitions = new List<Transition>();
        [SerializeField] string m_state = "";
        [SerializeField] float m_speed = 1f;
        [SerializeField] RuntimeAnimatorController m_controller;

        Dictionary<string, bool> m_bools;
        Dictionary<string, float> m_floats;
        Dictionary<string, int> m_ints;

        Dictionary<string, bool> Bools { get { return m_bools ?? (m_bools = new Dictionary<string, bool>()); } }
        Dictionary<string, float> Floats { get { return m_floats ?? (m_floats = new Dictionary<string, float>()); } }
        Dictionary<string, int> Ints { get { return m_ints ?? (m_ints = new Dictionary<string, int>()); } }

        /// <summary>
        /// This is always true here, even with no controller assigned, while in Unity an Animator
        /// without a controller is not initialised.
        /// </summary>
        public bool isInitialized { get { return true; } }
        public float speed { get { return m_speed; } set { m_speed = value; } }
        public RuntimeAnimatorController runtimeAnimatorController { get { return m_controller; } set { m_controller = value; } }

        // Builder extra: when the bool (or trigger) parameter takes that value, the current state
        // becomes toState. A transition whose condition already holds applies at once.
        public void AddTransition(string boolParameter, bool value, string toState)
        {
            if (m_transitions == null) m_transitions = new List<Transition>();
            m_transitions.Add(new Transition { parameter = boolParameter, value = value, toState = toState });
            if (GetBool(boolParameter) == value) m_state = toState;
        }

        bool ApplyTransitions(string parameter, bool value)
        {
            bool fired = false;
            if (m_transitions == null) return false;
            foreach (Transition t in m_transitions)
            {
                if (t.parameter == parameter && t.value == value)
                {
                    // The state switches at once, with no blend and no wait for the next Animator
                    // update as in Unity.
                    m_state = t.toState;
                    fired = true;
                }
            }
            return fired;
        }

        public void Play(string stateName) { m_state = stateName ?? ""; }
        public void Play(string stateName, int layer) { Play(stateName); }

        /// <summary>
        /// layerIndex is ignored, so every layer reports the single state held here.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_state);
        }

        public bool GetBool(string name) { bool v; return Bools.TryGetValue(name, out v) && v; }

        public void SetBool(string name, bool value)
        {
            Bools[name] = value;
            ApplyTransitions(name, value);
        }

        public float GetFloat(string name) { float v; return Floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetFloat(string name, float value) { Floats[name] = value; }

        public void SetInteger(string name, int value) { Ints[name] = value; }

        // A trigger stays set until a transition uses it.
        public void SetTrigger(string name)
        {
            Bools[name] = !ApplyTransitions(name, true);
        }

    }

    public sealed class AnimationClip : Motion
    {
        [SerializeField] float m_length = 1f;
        [SerializeField] float m_frameRate = 60f;

        public float length { get { return m_length; } set { m_length = value; } }
        public float frameRate { get { return m_frameRate; } set { m_frameRate = value; } }

        // Posing an object from a clip is art; nothing to do.
        public void SampleAnimation(GameObject go, float time) { }
    }

    // Legacy animation component: plays a named clip for its length in game time.
    public sealed class Animation : Behaviour
    {
        [SerializeField] AnimationClip m_clip;
        [SerializeField] bool m_playAutomatically = true;
        string m_playing;
        float m_startTime;

        public AnimationClip clip
        {
            get { return m_clip ?? (m_clip = new AnimationClip()); }
            set { m_clip = value; }
        }

        public bool isPlaying
        {
            get { return m_playing != null && Time.time - m_startTime < clip.length; }
        }

        public bool Play() { return Play(clip.name); }

        /// <summary>
        /// This returns true for any name, even one with no clip, while Unity's Animation.Play
        /// returns false when the animation cannot be played; isPlaying then times it by the
        /// default clip's length.
        /// </summary>
        public bool Play(string animation)
        {
            m_playing = animation ?? "";
            m_startTime = Time.time;
            return true;
        }

        public void Rewind() { m_startTime = Time.time; }
        public void Stop() { m_playing = null; }

        void OnEnable()
        {
            if (m_playAutomatically && m_clip != null) Play();
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        /// <summary>
        /// The tangents are dropped, so Evaluate draws straight lines where Unity's curve would
        /// bend by them.
        /// </summary>
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
            Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
        }

        public int length { get { return keys.Length; } }

        // Linear between keys, held flat outside them.
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    float span = b.time - a.time;
                    return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
