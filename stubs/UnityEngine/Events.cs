// Stand-in for UnityEngine.Events (UnityEvent, UnityAction) and UnityEngine.Assertions (Assert).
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
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => Raise(d => ((UnityAction<T0>)d)(arg0));
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => Raise(d => ((UnityAction<T0, T1>)d)(arg0, arg1));
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>Unity's default: a failed assertion is logged as an error and the code goes on.</summary>
    public static class Assert
    {
        static void Fail(string what, string message) => Debug.LogError("Assertion failed. " + what + (message != null ? "\n" + message : ""));
        public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
        public static void IsNotNull(object value, string message = null)
        {
            if (value == null || (value is Object o && o == null)) Fail("Value was Null", message);
        }
        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail($"Values are not equal. Expected: {expected} == {actual}", message);
        }
    }
}
