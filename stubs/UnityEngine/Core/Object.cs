// Stand-in for UnityEngine.Object: identity, Unity's == null for destroyed objects, Instantiate/Destroy/Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int sNextId;
        /// <summary>
        /// IDs in this stub count up from 1 for every object made, while Unity gives objects
        /// created at runtime negative IDs.
        /// </summary>
        [NonSerialized] internal int mInstanceId = ++sNextId;
        [NonSerialized] internal bool mDestroyed;
        [NonSerialized] internal bool mDestroyQueued;
        [NonSerialized] string mName = "";

        public string name { get { return getName(); } set { setName(value); } }
        internal virtual string getName() { return mName; }
        internal virtual void setName(string pValue) { mName = pValue; }

        public int GetInstanceID() { return mInstanceId; }
        public override int GetHashCode() { return mInstanceId; }
        public override bool Equals(object pOther)
        {
            if (pOther is Object o) return this == o;
            return pOther == null && mDestroyed;
        }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool isNull(Object pObj) { return (object)pObj == null || pObj.mDestroyed; }
        public static bool operator ==(Object pA, Object pB)
        {
            bool an = isNull(pA), bn = isNull(pB);
            if (an || bn) return an && bn;
            return ReferenceEquals(pA, pB);
        }
        public static bool operator !=(Object pA, Object pB) { return !(pA == pB); }
        public static implicit operator bool(Object pObj) { return !isNull(pObj); }

        public static void Destroy(Object pObj) { Destroy(pObj, 0f); }
        public static void Destroy(Object pObj, float pDelay) { Lifecycle.queueDestroy(pObj, pDelay); }
        public static void DestroyImmediate(Object pObj) { Lifecycle.destroyNow(pObj); }
        /// <summary>
        /// pAllowAssets is ignored in this stub, so any object is destroyed, whereas Unity refuses
        /// to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object pObj, bool pAllowAssets) { Lifecycle.destroyNow(pObj); }
        public static void DontDestroyOnLoad(Object pTarget) { SceneData.dontDestroyOnLoad(pTarget); }

        public static Object Instantiate(Object pOriginal) { return Cloner.instantiate(pOriginal, null, false, null, null); }
        public static Object Instantiate(Object pOriginal, Transform pParent) { return Cloner.instantiate(pOriginal, pParent, false, null, null); }
        public static Object Instantiate(Object pOriginal, Transform pParent, bool pWorldPositionStays) { return Cloner.instantiate(pOriginal, pParent, pWorldPositionStays, null, null); }
        public static Object Instantiate(Object pOriginal, Vector3 pPosition, Quaternion pRotation) { return Cloner.instantiate(pOriginal, null, false, pPosition, pRotation); }
        public static Object Instantiate(Object pOriginal, Vector3 pPosition, Quaternion pRotation, Transform pParent) { return Cloner.instantiate(pOriginal, pParent, false, pPosition, pRotation); }
        public static T Instantiate<T>(T pOriginal) where T : Object { return (T)Cloner.instantiate(pOriginal, null, false, null, null); }
        public static T Instantiate<T>(T pOriginal, Transform pParent) where T : Object { return (T)Cloner.instantiate(pOriginal, pParent, false, null, null); }
        public static T Instantiate<T>(T pOriginal, Transform pParent, bool pWorldPositionStays) where T : Object { return (T)Cloner.instantiate(pOriginal, pParent, pWorldPositionStays, null, null); }
        public static T Instantiate<T>(T pOriginal, Vector3 pPosition, Quaternion pRotation) where T : Object { return (T)Cloner.instantiate(pOriginal, null, false, pPosition, pRotation); }
        public static T Instantiate<T>(T pOriginal, Vector3 pPosition, Quaternion pRotation, Transform pParent) where T : Object { return (T)Cloner.instantiate(pOriginal, pParent, false, pPosition, pRotation); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T), false); }
        public static T FindObjectOfType<T>(bool pIncludeInactive) where T : Object { return (T)FindObjectOfType(typeof(T), pIncludeInactive); }
        public static Object FindObjectOfType(Type pType) { return FindObjectOfType(pType, false); }
        public static Object FindObjectOfType(Type pType, bool pIncludeInactive) { return FindObjectsOfType(pType, pIncludeInactive).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T), false).Cast<T>().ToArray(); }
        public static T[] FindObjectsOfType<T>(bool pIncludeInactive) where T : Object { return FindObjectsOfType(typeof(T), pIncludeInactive).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type pType) { return FindObjectsOfType(pType, false); }
        public static Object[] FindObjectsOfType(Type pType, bool pIncludeInactive)
        {
            var result = new List<Object>();
            foreach (GameObject go in SceneData.allSceneObjects())
            {
                if (!pIncludeInactive && !go.activeInHierarchy) continue;
                if (pType.IsInstanceOfType(go)) result.Add(go);
                foreach (Component c in go.mComponents)
                {
                    if (pType.IsInstanceOfType(c)) result.Add(c);
                }
            }
            return result.ToArray();
        }
    }
}
