// Stand-in for UnityEngine.SceneManagement (single-mode loading): scenes are builders registered with Engine.RegisterScene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal class SceneData
    {
        internal string mName;
        internal int mBuildIndex;
        internal List<Transform> mRoots = new List<Transform>();
        internal bool mBuilding;

        // The one loaded scene (an empty untitled one until the first load) and the DontDestroyOnLoad scene.
        internal static SceneData sActive = new SceneData("Untitled", -1);
        internal static SceneData sDontDestroy = new SceneData("DontDestroyOnLoad", -1);
        internal static int sPrefabScope;

        internal SceneData(string pName, int pBuildIndex) { mName = pName; mBuildIndex = pBuildIndex; }

        internal static void reset()
        {
            sActive = new SceneData("Untitled", -1);
            sDontDestroy = new SceneData("DontDestroyOnLoad", -1);
            sPrefabScope = 0;
        }
        internal static SceneData constructionScene() { return sPrefabScope > 0 ? null : sActive; }

        internal static List<Transform> allRoots() { return sActive.mRoots.Concat(sDontDestroy.mRoots).ToList(); }
        internal static List<GameObject> allSceneObjects()
        {
            var result = new List<GameObject>();
            foreach (Transform root in allRoots()) addTree(root, result);
            return result;
        }
        static void addTree(Transform pT, List<GameObject> pResult)
        {
            pResult.Add(pT.gameObject);
            foreach (Transform c in pT.mChildren) addTree(c, pResult);
        }

        internal static void dontDestroyOnLoad(Object pTarget)
        {
            GameObject go = pTarget is Component c ? c.gameObject : pTarget as GameObject;
            if (go == null) return;
            if (go.transform.mParent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (go.mScene == null || go.mScene == sDontDestroy) return;
            go.mScene.mRoots.Remove(go.transform);
            sDontDestroy.mRoots.Add(go.transform);
            go.transform.setScene(sDontDestroy);
        }

        // Destroys the roots that DontDestroyOnLoad did not keep, then runs the registered builder with the new scene
        // active; its objects wake (Awake/OnEnable) once the builder is done.
        internal static void load(int pIndex)
        {
            var entry = Engine.sScenes[pIndex];
            var scene = new SceneData(entry.Key, pIndex);
            foreach (Transform root in sActive.mRoots.ToArray()) Lifecycle.destroyNow(root.gameObject);
            Lifecycle.sBehaviours.RemoveAll(b => b.mDestroyed);
            sActive = scene;
            scene.mBuilding = true;
            try
            {
                entry.Value();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                scene.mBuilding = false;
            }
            foreach (Transform root in allRoots()) Lifecycle.syncTree(root.gameObject);
        }
        internal static int indexOf(string pName) { return Engine.sScenes.FindIndex(e => e.Key == pName); }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only name, buildIndex, IsValid and equality exist on this Scene; Unity's Scene also offers
    /// path, isLoaded, rootCount and GetRootGameObjects.
    /// </summary>
    public struct Scene : IEquatable<Scene>
    {
        internal SceneData mData;

        internal Scene(SceneData pData) { mData = pData; }
        public string name { get { return mData == null ? null : mData.mName; } }
        public int buildIndex { get { return mData == null ? -1 : mData.mBuildIndex; } }
        public bool IsValid() { return mData != null; }
        public static bool operator ==(Scene pA, Scene pB) { return pA.mData == pB.mData; }
        public static bool operator !=(Scene pA, Scene pB) { return pA.mData != pB.mData; }
        public bool Equals(Scene pOther) { return mData == pOther.mData; }
        public override bool Equals(object pOther) { return pOther is Scene s && Equals(s); }
        public override int GetHashCode() { return mData == null ? 0 : mData.GetHashCode(); }
    }

    // Scenes are those registered with Engine.RegisterScene; the build index is the registration order.
    public static class SceneManager
    {
        /// <summary>
        /// This SceneManager has no sceneLoaded, sceneUnloaded or activeSceneChanged events, which
        /// Unity's raises around each load.
        /// </summary>
        public static Scene GetActiveScene() { return new Scene(SceneData.sActive); }

        /// <summary>
        /// A scene is found only by its exact registered name, while Unity's LoadScene also accepts
        /// the scene's path.
        /// </summary>
        public static void LoadScene(string pName) { LoadScene(checkIndex(pName)); }
        public static void LoadScene(int pIndex)
        {
            if (!valid(pIndex)) return;
            // Like Unity, the load happens at the start of the next frame.
            Engine.sPendingLoads.Add(() => SceneData.load(pIndex));
        }
        public static AsyncOperation LoadSceneAsync(string pName) { return LoadSceneAsync(checkIndex(pName)); }
        // Progress climbs to 0.9 over three frames; the scene is loaded on the next frame that allows activation.
        public static AsyncOperation LoadSceneAsync(int pIndex)
        {
            if (!valid(pIndex)) return null;
            var op = new AsyncOperation();
            op.mUpdate = () =>
            {
                if (op.mProgress < 0.9f)
                {
                    op.mProgress = Math.Min(0.9f, op.mProgress + 0.3f);
                }
                else if (op.allowSceneActivation)
                {
                    SceneData.load(pIndex);
                    op.finish();
                }
            };
            Engine.sOperations.Add(op);
            return op;
        }

        static int checkIndex(string pName)
        {
            int i = SceneData.indexOf(pName);
            if (i < 0) Debug.LogError("Scene '" + pName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return i;
        }
        static bool valid(int pIndex)
        {
            if (pIndex >= 0 && pIndex < Engine.sScenes.Count) return true;
            if (pIndex != -1) Debug.LogError("Cannot load scene: Invalid scene index " + pIndex);
            return false;
        }
    }
}
