// Stand-in for Unity's player loop: MonoBehaviour messages (found by reflection, cached per type), Destroy, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal class Hooks
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;
            public MethodInfo OnApplicationPause, OnApplicationFocus, OnApplicationQuit;
        }

        static readonly Dictionary<Type, Hooks> sHooks = new Dictionary<Type, Hooks>();
        internal static List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        internal static List<MonoBehaviour> sStartQueue = new List<MonoBehaviour>();
        internal static List<KeyValuePair<Object, float>> sDestroyQueue = new List<KeyValuePair<Object, float>>();

        internal static void reset()
        {
            sBehaviours = new List<MonoBehaviour>();
            sStartQueue = new List<MonoBehaviour>();
            sDestroyQueue = new List<KeyValuePair<Object, float>>();
        }

        internal static MethodInfo findMethod(Type pType, string pName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = pType; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(flags).FirstOrDefault(x => x.Name == pName && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
                if (m != null) return m;
            }
            return null;
        }
        static Hooks hooks(MonoBehaviour pB)
        {
            if (pB.mHooks != null) return pB.mHooks;
            Type type = pB.GetType();
            if (!sHooks.TryGetValue(type, out Hooks h))
            {
                h = new Hooks();
                foreach (FieldInfo f in typeof(Hooks).GetFields()) f.SetValue(h, findMethod(type, f.Name));
                sHooks[type] = h;
            }
            return pB.mHooks = h;
        }
        internal static object call(Object pTarget, MethodInfo pMethod, params object[] pArgs)
        {
            if (pMethod == null) return null;
            try
            {
                object[] args = pMethod.GetParameters().Length == 0 ? null : pArgs.Length > 0 ? pArgs : new object[] { null };
                return pMethod.Invoke(pTarget, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, pTarget);
            }
            return null;
        }

        internal static void register(MonoBehaviour pB)
        {
            if (pB.mRegistered) return;
            pB.mRegistered = true;
            sBehaviours.Add(pB);
        }

        static bool isLive(GameObject pGo) { return pGo != null && !pGo.mDestroyed && pGo.mScene != null && !pGo.mScene.mBuilding; }

        // Brings every MonoBehaviour under pGo in line with its object's activity: Awake, OnEnable, OnDisable.
        internal static void syncTree(GameObject pGo)
        {
            if (!isLive(pGo)) return;
            foreach (Component c in pGo.mComponents.ToArray())
            {
                if (c is MonoBehaviour b) sync(b);
                else if (c.mActiveNotified != pGo.activeInHierarchy && !c.mDestroyed)
                {
                    c.mActiveNotified = !c.mActiveNotified;
                    c.activeChanged(c.mActiveNotified);
                }
            }
            foreach (Transform child in pGo.transform.mChildren.ToArray()) syncTree(child.gameObject);
        }
        internal static void sync(MonoBehaviour pB)
        {
            GameObject go = pB.mGameObject;
            if (pB.mDestroyed || !isLive(go)) return;
            bool active = go.activeInHierarchy;
            if (active && !pB.mAwoken)
            {
                pB.mAwoken = true;
                register(pB);
                call(pB, hooks(pB).Awake);
                if (pB.mDestroyed) return;
                active = go.activeInHierarchy;
            }
            bool want = active && pB.enabled && pB.mAwoken;
            if (want && !pB.mEnableCalled)
            {
                pB.mEnableCalled = true;
                if (!pB.mStarted && !pB.mStartQueued)
                {
                    pB.mStartQueued = true;
                    sStartQueue.Add(pB);
                }
                call(pB, hooks(pB).OnEnable);
            }
            else if (!want && pB.mEnableCalled)
            {
                pB.mEnableCalled = false;
                call(pB, hooks(pB).OnDisable);
            }
            if (!go.activeInHierarchy) Coroutine.stopWhere(pB, c => true);
        }

        internal static void runStarts()
        {
            while (sStartQueue.Count > 0)
            {
                List<MonoBehaviour> list = sStartQueue;
                sStartQueue = new List<MonoBehaviour>();
                foreach (MonoBehaviour b in list)
                {
                    b.mStartQueued = false;
                    if (b.mDestroyed || b.mStarted || !b.mEnableCalled) continue;
                    b.mStarted = true;
                    if (call(b, hooks(b).Start) is IEnumerator routine && b.mGameObject.activeInHierarchy) Coroutine.start(b, routine, null);
                }
            }
        }
        // A pass calls the behaviours enabled when it begins: one enabled during it gets its call from the next frame.
        internal static void runUpdate(Func<Hooks, MethodInfo> pPick)
        {
            foreach (MonoBehaviour b in sBehaviours.Where(b => b.mEnableCalled).ToArray())
            {
                if (b.mDestroyed || !b.mStarted || !b.mEnableCalled) continue;
                MethodInfo m = pPick(hooks(b));
                if (m != null) call(b, m);
            }
        }
        internal static void runInvokes()
        {
            foreach (MonoBehaviour b in sBehaviours.ToArray())
            {
                if (b.mDestroyed || b.mInvokes == null || b.mInvokes.Count == 0) continue;
                foreach (InvokeTask task in b.mInvokes.ToArray())
                {
                    if (Time.time < task.mDue || !b.mInvokes.Contains(task)) continue;
                    b.mInvokes.Remove(task);
                    // When no method of that name is found, this stub skips the call without a
                    // word, whereas Unity logs an error that the method couldn't be called.
                    call(b, findMethod(b.GetType(), task.mMethod));
                    if (b.mDestroyed) break;
                }
            }
        }
        internal static void broadcast(string pMessage, object pArg)
        {
            foreach (MonoBehaviour b in sBehaviours.ToArray())
            {
                if (b.mDestroyed || !b.mAwoken || !b.mGameObject.activeInHierarchy) continue;
                Hooks h = hooks(b);
                MethodInfo m = pMessage == "OnApplicationPause" ? h.OnApplicationPause : pMessage == "OnApplicationFocus" ? h.OnApplicationFocus : h.OnApplicationQuit;
                if (m != null) call(b, m, pArg);
            }
        }

        internal static void queueDestroy(Object pObj, float pDelay)
        {
            if ((object)pObj == null || pObj.mDestroyed || pObj.mDestroyQueued) return;
            if (pDelay <= 0f) pObj.mDestroyQueued = true;
            sDestroyQueue.Add(new KeyValuePair<Object, float>(pObj, Time.time + pDelay));
        }
        internal static void flushDestroys()
        {
            var due = sDestroyQueue.Where(e => e.Value <= Time.time).ToList();
            if (due.Count == 0) return;
            sDestroyQueue = sDestroyQueue.Where(e => e.Value > Time.time).ToList();
            foreach (var e in due) destroyNow(e.Key);
            sBehaviours.RemoveAll(b => b.mDestroyed);
        }
        internal static void destroyNow(Object pObj)
        {
            if ((object)pObj == null || pObj.mDestroyed) return;
            if (pObj is GameObject go)
            {
                bool wasLive = isLive(go);
                if (wasLive) disableTree(go);
                markDestroyed(go, wasLive);
                go.transform.detach();
            }
            else if (pObj is Transform t)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (pObj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    if (b.mEnableCalled) { b.mEnableCalled = false; call(b, hooks(b).OnDisable); }
                    destroyBehaviour(b, isLive(b.mGameObject));
                }
                c.mDestroyed = true;
                if (c.mGameObject != null) c.mGameObject.mComponents.Remove(c);
            }
            else
            {
                pObj.mDestroyed = true;
            }
        }
        static void disableTree(GameObject pGo)
        {
            foreach (Component c in pGo.mComponents.ToArray())
            {
                if (c is MonoBehaviour b && b.mEnableCalled && !b.mDestroyed)
                {
                    b.mEnableCalled = false;
                    call(b, hooks(b).OnDisable);
                }
            }
            foreach (Transform child in pGo.transform.mChildren.ToArray()) disableTree(child.gameObject);
        }
        static void markDestroyed(GameObject pGo, bool pLive)
        {
            foreach (Component c in pGo.mComponents.ToArray())
            {
                if (c is MonoBehaviour b) destroyBehaviour(b, pLive);
                c.mDestroyed = true;
            }
            pGo.mDestroyed = true;
            foreach (Transform child in pGo.transform.mChildren.ToArray()) markDestroyed(child.gameObject, pLive);
        }
        static void destroyBehaviour(MonoBehaviour pB, bool pLive)
        {
            if (pB.mDestroyed) return;
            Coroutine.stopWhere(pB, c => true);
            if (pB.mInvokes != null) pB.mInvokes.Clear();
            if (pLive && pB.mAwoken) call(pB, hooks(pB).OnDestroy);
            pB.mDestroyed = true;
        }
    }
}
