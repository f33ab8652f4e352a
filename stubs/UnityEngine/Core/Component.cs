// Stand-in for UnityEngine.Component/Behaviour/MonoBehaviour: component access, enabled state, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Component forwards each GetComponent-style lookup to its GameObject and takes its name from
    /// that object. Behaviour keeps enabled as a flag and, for a MonoBehaviour whose object is in a
    /// scene, hands every change to Lifecycle.sync. MonoBehaviour starts coroutines through
    /// Coroutine.start, logging an error and returning null while its object is inactive in the
    /// hierarchy. It queues Invoke calls in mInvokes, due at Time.time plus the delay, and
    /// registers itself with Lifecycle; CancelInvoke only removes queued entries.
    /// </summary>
    public class Component : Object
    {
        [NonSerialized] internal GameObject mGameObject;
        [NonSerialized] internal bool mActiveNotified;

        // Engine components (particles, audio) hear their object becoming active or inactive here.
        internal virtual void activeChanged(bool pActive) { }

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject == null ? null : mGameObject.transform; } }
        internal override string getName() { return mGameObject == null ? "" : mGameObject.name; }
        internal override void setName(string pValue) { mGameObject.name = pValue; }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public Component GetComponent(Type pType) { return mGameObject.GetComponent(pType); }
        public Component GetComponent(string pType) { return mGameObject.GetComponent(pType); }
        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type pType) { return mGameObject.GetComponents(pType); }
        public void GetComponents<T>(List<T> pResults) { mGameObject.GetComponents(pResults); }
        public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool pIncludeInactive) { return mGameObject.GetComponentInChildren<T>(pIncludeInactive); }
        public Component GetComponentInChildren(Type pType, bool pIncludeInactive = false) { return mGameObject.GetComponentInChildren(pType, pIncludeInactive); }
        public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool pIncludeInactive) { return mGameObject.GetComponentsInChildren<T>(pIncludeInactive); }
        public void GetComponentsInChildren<T>(bool pIncludeInactive, List<T> pResults) { mGameObject.GetComponentsInChildren(pIncludeInactive, pResults); }
        public Component[] GetComponentsInChildren(Type pType, bool pIncludeInactive = false) { return mGameObject.GetComponentsInChildren(pType, pIncludeInactive); }
        public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
        public T GetComponentInParent<T>(bool pIncludeInactive) { return mGameObject.GetComponentInParent<T>(pIncludeInactive); }
        public Component GetComponentInParent(Type pType) { return mGameObject.GetComponentInParent(pType); }
        public T[] GetComponentsInParent<T>(bool pIncludeInactive = false) { return mGameObject.GetComponentsInParent<T>(pIncludeInactive); }
    }

    public class Behaviour : Component
    {
        bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                if (this is MonoBehaviour mb && mGameObject != null && mGameObject.mScene != null) Lifecycle.sync(mb);
            }
        }
        public bool isActiveAndEnabled { get { return mEnabled && mGameObject != null && mGameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool mAwoken;
        [NonSerialized] internal bool mEnableCalled;
        [NonSerialized] internal bool mStarted;
        [NonSerialized] internal bool mStartQueued;
        [NonSerialized] internal bool mRegistered;
        [NonSerialized] internal List<InvokeTask> mInvokes;
        [NonSerialized] internal Lifecycle.Hooks mHooks;

        public Coroutine StartCoroutine(IEnumerator pRoutine)
        {
            if (pRoutine == null) throw new NullReferenceException("routine is null");
            if (mGameObject == null || !mGameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.start(this, pRoutine, null);
        }
        public Coroutine StartCoroutine(string pMethodName) { return StartCoroutine(pMethodName, null); }
        public Coroutine StartCoroutine(string pMethodName, object pValue)
        {
            var m = Lifecycle.findMethod(GetType(), pMethodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + pMethodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { pValue });
            if (mGameObject == null || !mGameObject.activeInHierarchy) return StartCoroutine(routine);
            return Coroutine.start(this, routine, pMethodName);
        }
        public void StopCoroutine(Coroutine pRoutine) { if (pRoutine != null && pRoutine.mOwner == this) pRoutine.stop(); }
        public void StopCoroutine(IEnumerator pRoutine) { Coroutine.stopWhere(this, c => c.mRoutine == pRoutine); }
        public void StopCoroutine(string pMethodName) { Coroutine.stopWhere(this, c => c.mMethodName == pMethodName); }
        public void StopAllCoroutines() { Coroutine.stopWhere(this, c => true); }

        public void Invoke(string pMethodName, float pTime)
        {
            if (mInvokes == null) mInvokes = new List<InvokeTask>();
            mInvokes.Add(new InvokeTask { mMethod = pMethodName, mDue = Time.time + pTime });
            Lifecycle.register(this);
        }
        public void CancelInvoke() { if (mInvokes != null) mInvokes.Clear(); }
        public void CancelInvoke(string pMethodName) { if (mInvokes != null) mInvokes.RemoveAll(t => t.mMethod == pMethodName); }
    }

    internal class InvokeTask
    {
        public string mMethod;
        public float mDue;
    }
}
