// Stand-in for UnityEngine.GameObject: name, activity, tag/layer, component list, scene membership, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> mComponents = new List<Component>();
        [NonSerialized] internal bool mActiveSelf = true;
        [NonSerialized] internal SceneData mScene;
        [NonSerialized] string mName;
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project.
        /// </summary>
        [NonSerialized] public string tag = "Untagged";
        /// <summary>
        /// Any number is accepted as a layer in this stub, while Unity only takes 0 to 31 and logs
        /// an error for anything else.
        /// </summary>
        [NonSerialized] public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string pName) : this(pName, SceneData.constructionScene()) { }
        public GameObject(string pName, params Type[] pComponents) : this(pName)
        {
            foreach (Type t in pComponents) AddComponent(t);
        }
        internal GameObject(string pName, SceneData pScene, bool pRectTransform = false)
        {
            mName = pName;
            mScene = pScene;
            Component tr = pRectTransform ? new RectTransform() : new Transform();
            tr.mGameObject = this;
            mComponents.Add(tr);
            if (pScene != null) pScene.mRoots.Add((Transform)tr);
        }

        internal override string getName() { return mName; }
        internal override void setName(string pValue) { mName = pValue; }

        public Transform transform { get { return (Transform)mComponents[0]; } }
        public GameObject gameObject { get { return this; } }
        public Scene scene { get { return new Scene(mScene); } }
        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.mParent)
                {
                    if (!t.gameObject.mActiveSelf) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value) return;
            mActiveSelf = value;
            Lifecycle.syncTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type pType)
        {
            Component c = addComponentRaw(pType);
            if (mScene != null) Lifecycle.syncTree(this);
            return c;
        }
        internal Component addComponentRaw(Type pType)
        {
            foreach (RequireComponent req in pType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null) addComponentRaw(t);
                }
            }
            if (typeof(Transform).IsAssignableFrom(pType))
            {
                if (pType == typeof(RectTransform) && !(transform is RectTransform)) ((Transform)mComponents[0]).becomeRect();
                return transform;
            }
            // This stub adds a [DisallowMultipleComponent] type again even when the object already
            // carries one, unlike Unity, which refuses the second one and returns null.
            var c = (Component)Activator.CreateInstance(pType, true);
            c.mGameObject = this;
            mComponents.Add(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type pType)
        {
            foreach (Component c in mComponents)
            {
                if (!c.mDestroyed && pType.IsInstanceOfType(c)) return c;
            }
            return null;
        }
        public Component GetComponent(string pType)
        {
            return mComponents.FirstOrDefault(c => !c.mDestroyed && (c.GetType().Name == pType || c.GetType().FullName == pType));
        }
        public T[] GetComponents<T>() { return componentsOf(typeof(T)).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type pType) { return componentsOf(pType).ToArray(); }
        public void GetComponents<T>(List<T> pResults) { pResults.Clear(); pResults.AddRange(GetComponents<T>()); }
        internal IEnumerable<Component> componentsOf(Type pType)
        {
            return mComponents.Where(c => !c.mDestroyed && pType.IsInstanceOfType(c)).ToList();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool pIncludeInactive) { return (T)(object)GetComponentInChildren(typeof(T), pIncludeInactive); }
        public Component GetComponentInChildren(Type pType) { return GetComponentInChildren(pType, false); }
        // As Unity documents it: the object it is called on is always searched, active or not; its children only while active
        // (or with pIncludeInactive).
        public Component GetComponentInChildren(Type pType, bool pIncludeInactive)
        {
            return componentsOf(pType).FirstOrDefault() ?? componentsInChildren(pType, pIncludeInactive).FirstOrDefault();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool pIncludeInactive) { return componentsInChildren(typeof(T), pIncludeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(bool pIncludeInactive, List<T> pResults) { pResults.Clear(); pResults.AddRange(GetComponentsInChildren<T>(pIncludeInactive)); }
        public Component[] GetComponentsInChildren(Type pType, bool pIncludeInactive = false) { return componentsInChildren(pType, pIncludeInactive).ToArray(); }
        internal List<Component> componentsInChildren(Type pType, bool pIncludeInactive)
        {
            var result = new List<Component>();
            collect(this, pType, pIncludeInactive, result);
            return result;
        }
        static void collect(GameObject pGo, Type pType, bool pIncludeInactive, List<Component> pResult)
        {
            if (!pIncludeInactive && !pGo.activeInHierarchy) return;
            pResult.AddRange(pGo.componentsOf(pType));
            foreach (Transform child in pGo.transform.mChildren.ToList()) collect(child.gameObject, pType, pIncludeInactive, pResult);
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool pIncludeInactive) { return (T)(object)GetComponentInParent(typeof(T), pIncludeInactive); }
        public Component GetComponentInParent(Type pType, bool pIncludeInactive = false) { return componentsInParent(pType, pIncludeInactive).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>(bool pIncludeInactive = false) { return componentsInParent(typeof(T), pIncludeInactive).Cast<T>().ToArray(); }
        internal List<Component> componentsInParent(Type pType, bool pIncludeInactive)
        {
            var result = new List<Component>();
            for (Transform t = transform; t != null; t = t.mParent)
            {
                if (pIncludeInactive || t.gameObject.activeInHierarchy) result.AddRange(t.gameObject.componentsOf(pType));
            }
            return result;
        }

        public static GameObject Find(string pName)
        {
            if (pName.Contains("/"))
            {
                string path = pName.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (Transform root in SceneData.allRoots())
                {
                    if (root.name != rootName) continue;
                    Transform found = slash < 0 ? root : root.Find(path.Substring(slash + 1));
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            return SceneData.allSceneObjects().FirstOrDefault(go => go.name == pName && go.activeInHierarchy);
        }
    }
}
