// Stand-in for the engine's UnityEngine.Events: persistent-free event objects with listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Events keep a plain listener list, and each Invoke runs a copy of that list in the order the
    /// listeners were added.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> m_listeners = new List<Delegate>();

        public void RemoveAllListeners() { m_listeners.Clear(); }

        protected void Add(Delegate d) { if (d != null) m_listeners.Add(d); }

        protected void Remove(Delegate d)
        {
            int i = m_listeners.LastIndexOf(d);
            if (i >= 0) m_listeners.RemoveAt(i);
        }

        // Listeners added or removed while invoking take effect next time, as in the engine.
        protected Delegate[] Snapshot() { return m_listeners.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (Delegate d in Snapshot()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
