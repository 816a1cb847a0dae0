// Stand-in for the Unity engine (not the engine itself): UnityEvent listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Runtime listeners in the order added; duplicates are kept and each one fires.
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        protected void Add(Delegate call)
        {
            listeners.Add(call);
        }

        // Removes every listener equal to the delegate (same target and method); unknown ones are ignored.
        protected void Remove(Delegate call)
        {
            listeners.RemoveAll(d => d.Equals(call));
        }

        // Calls a snapshot of the listeners; an exception is logged and the others still run.
        protected void InvokeEach(Action<Delegate> call)
        {
            foreach (Delegate d in listeners.ToArray())
            {
                try
                {
                    call(d);
                }
                catch (Exception e)
                {
                    string frame = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
                    Debug.LogError(e.GetType().Name + ": " + e.Message + " " + frame);
                }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Remove(call);
        }

        public void Invoke()
        {
            InvokeEach(d => ((UnityAction)d)());
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokeEach(d => ((UnityAction<T0>)d)(arg0));
        }
    }
}
