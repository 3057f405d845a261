// Stand-in for the game engine's UnityEvent family: listener lists invoked in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only listeners added through AddListener are stored here. Unlike Unity, there are no
        /// persistent calls assigned in the inspector.
        /// </summary>
        protected readonly List<Delegate> m_listeners = new List<Delegate>();

        protected void Add(Delegate call) { if (call != null) m_listeners.Add(call); }
        protected void Remove(Delegate call) { int i = m_listeners.LastIndexOf(call); if (i >= 0) m_listeners.RemoveAt(i); }
        public virtual void RemoveAllListeners() { m_listeners.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction a in m_listeners.ToArray()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in m_listeners.ToArray()) a(arg0); }
    }
}
