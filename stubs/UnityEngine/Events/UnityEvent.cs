// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners (not copied by Instantiate, as in Unity)
// and the persistent calls a scene or prefab sets up (target and method name, copied and remapped by Instantiate).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> mCalls;
        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void addPersistentCall(Object pTarget, string pMethodName)
        {
            m_PersistentCalls.Add(new PersistentCall { target = pTarget, methodName = pMethodName });
        }

        // The persistent calls run first, on live targets: a method without parameters, or one taking the event's argument.
        protected void invokePersistent(object[] pArgs)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null) continue;
                MethodInfo method = call.target.GetType().GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (method != null) method.Invoke(call.target, null);
                else call.target.GetType().GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(call.target, pArgs);
            }
        }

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
            invokePersistent(Array.Empty<object>());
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
            invokePersistent(new object[] { pArg0 });
            foreach (Delegate d in calls()) ((UnityAction<T0>)d)(pArg0);
        }
    }
}
