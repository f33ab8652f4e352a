// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners (not copied by Instantiate, as in Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> mCalls;

        protected void addCall(Delegate pCall)
        {
            if (pCall == null) return;
            if (mCalls == null) mCalls = new List<Delegate>();
            mCalls.Add(pCall);
        }

        // Like Unity, removes every registration of the same target and method.
        protected void removeCall(Delegate pCall)
        {
            if (pCall == null || mCalls == null) return;
            mCalls.RemoveAll(d => d.Target == pCall.Target && d.Method == pCall.Method);
        }

        // Listeners added or removed during an invoke take effect from the next invoke.
        protected Delegate[] calls()
        {
            return mCalls == null ? Array.Empty<Delegate>() : mCalls.ToArray();
        }

        public void RemoveAllListeners()
        {
            if (mCalls != null) mCalls.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction pCall) { addCall(pCall); }
        public void RemoveListener(UnityAction pCall) { removeCall(pCall); }

        public void Invoke()
        {
            foreach (Delegate d in calls()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> pCall) { addCall(pCall); }
        public void RemoveListener(UnityAction<T0> pCall) { removeCall(pCall); }

        public void Invoke(T0 pArg0)
        {
            foreach (Delegate d in calls()) ((UnityAction<T0>)d)(pArg0);
        }
    }
}
