// Stand-in for UnityEngine.Events: UnityEvent(<T...>) with real listeners, UnityAction delegates.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// Listeners are serialized state here (Instantiate copies them, pointing a listener whose target is
    /// inside the cloned tree at the clone): a scene builder's AddListener plays the inspector's part.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> m_calls = new List<Delegate>();

        internal void Add(Delegate d)
        {
            m_calls.Add(d);
        }

        internal void Remove(Delegate d)
        {
            m_calls.Remove(d);
        }

        public void RemoveAllListeners()
        {
            m_calls.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (Delegate d in m_calls.ToArray())
                ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in m_calls.ToArray())
                ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in m_calls.ToArray())
                ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }
}
