// Stand-in for UnityEngine.Events (UnityEvent, UnityAction) and the UnityEngine.Assertions namespace (named in usings only).
// Listeners run in the order added; Invoke works on a snapshot, so a listener added during Invoke runs next time;
// an exception in a listener is logged and the rest still run. Inspector (persistent) listeners are AddListener calls by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate d) { if (d != null) listeners.Add(d); }
        protected void Remove(Delegate d) { int i = listeners.LastIndexOf(d); if (i >= 0) listeners.RemoveAt(i); }
        public void RemoveAllListeners() => listeners.Clear();

        protected void Raise(Action<Delegate> call)
        {
            foreach (var d in listeners.ToArray())
            {
                try { call(d); }
                catch (Exception e) { EngineHost.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => Raise(d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) => Raise(d => ((UnityAction<T0>)d)(arg0));
    }
}

namespace UnityEngine.Assertions
{
    internal static class Placeholder { }
}
