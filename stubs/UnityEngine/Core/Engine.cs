// Host control surface of the engine stand-in (for the console player and tests): world reset, scenes, frames, quit/pause, prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<KeyValuePair<string, Action>> sScenes = new List<KeyValuePair<string, Action>>();
        internal static List<Action> sPendingLoads = new List<Action>();
        internal static List<AsyncOperation> sOperations = new List<AsyncOperation>();
        static bool sInStep;
        static int sMainThread = Environment.CurrentManagedThreadId;
        internal static bool isMainThread { get { return Environment.CurrentManagedThreadId == sMainThread; } }
        static string sResourcesPath;

        public static bool LogToConsole { get; set; } = true;
        public static bool LogStackTraces { get; set; }
        /// <summary>Which empty serialized lists FillBlankReferences gives one blank element (the template the code clones).</summary>
        public static Func<FieldInfo, bool> IsTemplateList { get; set; }
        /// <summary>How many blank entries FillBlankReferences gives an empty serialized list the prefab fills with a fixed number (0: none).</summary>
        public static Func<FieldInfo, int> ListLength { get; set; }
        /// <summary>Components the scene's object behind a field carries besides the field's own (FillBlankReferences adds them).</summary>
        public static Func<FieldInfo, Type[]> ExtraComponents { get; set; }
        /// <summary>Children (one per component type) that the scene's object behind a field holds; FillBlankReferences adds them.</summary>
        public static Func<FieldInfo, Type[]> ExtraChildren { get; set; }
        /// <summary>Which serialized references sit in a holder object of their own (the code shows and hides their parent).</summary>
        public static Func<FieldInfo, bool> IsHeld { get; set; }
        /// <summary>For a component field: the name of another field of the same owner whose object carries it too (null: none).</summary>
        public static Func<FieldInfo, string> SharesObjectWith { get; set; }
        /// <summary>Called for each blank FillBlankReferences makes: its owner (a component or [Serializable] value), the field and
        /// the blank, for the scene to set up as its file would.</summary>
        public static Action<object, FieldInfo, Object> SetUpBlank { get; set; }
        /// <summary>A persistent call on pEvent to pTarget's method pMethodName, as the editor sets one up (Instantiate copies it).</summary>
        /// <summary>A state of an animator's controller asset: a clip of length seconds whose events (times, method names) go to the
        /// animator's object; then next plays (none: it stays). With when set, the bool parameter of that name leads into it from any state.</summary>
        [Serializable]
        public sealed class AnimatorState
        {
            public string name = "";
            public float length;
            public string next = "";
            public string when = "";
            public float[] eventTimes = new float[0];
            public string[] eventMethods = new string[0];
        }
        /// <summary>Gives pAnimator its controller: pStates, the first being the default state.</summary>
        public static void SetAnimatorController(Animator pAnimator, params AnimatorState[] pStates) { pAnimator.setController(pStates); }
        public static void AddPersistentListener(Events.UnityEventBase pEvent, Object pTarget, string pMethodName) { pEvent.addPersistentCall(pTarget, pMethodName); }
        public static bool QuitRequested { get; internal set; }

        static int sOutsideWork;
        /// <summary>Whether a web request or an outside service's task is out: its reply comes in real time.</summary>
        public static bool OutsideWorkPending { get { return System.Threading.Volatile.Read(ref sOutsideWork) > 0; } }
        /// <summary>Counts pTask (a web request, an outside service's task) as outside work until it ends.</summary>
        public static T Outside<T>(T pTask) where T : System.Threading.Tasks.Task
        {
            System.Threading.Interlocked.Increment(ref sOutsideWork);
            pTask.ContinueWith(t => System.Threading.Interlocked.Decrement(ref sOutsideWork), System.Threading.Tasks.TaskContinuationOptions.ExecuteSynchronously);
            return pTask;
        }
        public static string ResourcesPath
        {
            get { return sResourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { sResourcesPath = value; }
        }

        // Fresh world: no objects, no registered scenes (an empty untitled scene is active), time at 0, PlayerPrefs from pDataPath.
        public static void Reset(string pDataPath) { resetWorld(pDataPath); }
        static void resetWorld(string pDataPath)
        {
            sMainThread = Environment.CurrentManagedThreadId;
            foreach (Transform root in SceneData.allRoots()) markGone(root);
            SceneData.reset();
            Lifecycle.reset();
            Animator.reset();
            Coroutine.reset();
            sScenes = new List<KeyValuePair<string, Action>>();
            sPendingLoads = new List<Action>();
            sOperations = new List<AsyncOperation>();
            sInStep = false;
            sQuitAfterStep = false;
            sQuitDone = false;
            QuitRequested = false;
            Time.reset();
            Input.reset();
            Resources.reset();
            Application.reset(pDataPath);
            PlayerPrefs.load();
        }
        static void markGone(Transform pT)
        {
            pT.gameObject.mDestroyed = true;
            foreach (Component c in pT.gameObject.mComponents) c.mDestroyed = true;
            foreach (Transform c in pT.mChildren) markGone(c);
        }

        public static void RegisterScene(string pName, Action pBuild)
        {
            int i = sScenes.FindIndex(e => e.Key == pName);
            if (i >= 0) sScenes[i] = new KeyValuePair<string, Action>(pName, pBuild);
            else sScenes.Add(new KeyValuePair<string, Action>(pName, pBuild));
        }

        // One frame: pending loads, async operations, Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, destroys, end of frame.
        public static void Step(float pDeltaTime)
        {
            sInStep = true;
            sMainThread = Environment.CurrentManagedThreadId;
            try
            {
                Time.advance(pDeltaTime);
                Input.beginFrame();
                List<Action> loads = sPendingLoads;
                sPendingLoads = new List<Action>();
                foreach (Action load in loads) load();
                foreach (AsyncOperation op in sOperations.ToArray())
                {
                    op.mUpdate?.Invoke();
                    if (op.isDone) sOperations.Remove(op);
                }
                Lifecycle.runStarts();
                while (Time.beginFixedStep())
                {
                    Lifecycle.runUpdate(h => h.FixedUpdate);
                    Coroutine.run(true, false);
                }
                Time.endFixedSteps();
                Lifecycle.runUpdate(h => h.Update);
                Animator.advanceAll();
                Lifecycle.runInvokes();
                Coroutine.run(false, false);
                Lifecycle.runUpdate(h => h.LateUpdate);
                Lifecycle.flushDestroys();
                Coroutine.run(false, true);
                Lifecycle.flushDestroys();
            }
            finally
            {
                sInStep = false;
                Input.endFrame();
            }
            if (sQuitAfterStep) { sQuitAfterStep = false; Quit(); }
        }

        static bool sQuitAfterStep, sQuitDone;
        internal static void requestQuit()
        {
            QuitRequested = true;
            if (sInStep) sQuitAfterStep = true;
            else Quit();
        }

        // As an Android app closes: focus lost and paused (Pause(true)), then OnApplicationQuit everywhere, Application.quitting,
        // PlayerPrefs saved, then every object destroyed (OnDisable/OnDestroy); once per world.
        public static void Quit()
        {
            if (sQuitDone) return;
            sQuitDone = true;
            QuitRequested = true;
            Pause(true);
            Lifecycle.broadcast("OnApplicationQuit", null);
            Application.raiseQuitting();
            foreach (Transform root in SceneData.allRoots()) Lifecycle.destroyNow(root.gameObject);
            Lifecycle.sBehaviours.RemoveAll(b => b.mDestroyed);
            // Written last, as the player does at shutdown, so what OnDestroy saves reaches the disk too.
            PlayerPrefs.Save();
        }

        // Like a phone going to background (true) and back (false).
        public static void Pause(bool pPaused)
        {
            if (pPaused)
            {
                Lifecycle.broadcast("OnApplicationFocus", false);
                Lifecycle.broadcast("OnApplicationPause", true);
            }
            else
            {
                Lifecycle.broadcast("OnApplicationPause", false);
                Lifecycle.broadcast("OnApplicationFocus", true);
            }
        }

        // A prefab outside any scene: no lifecycle calls, gameObject.scene.IsValid() is false.
        public static GameObject CreatePrefab(string pName, params Type[] pComponents)
        {
            SceneData.sPrefabScope++;
            try
            {
                var go = new GameObject(pName);
                foreach (Type t in pComponents) go.AddComponent(t);
                return go;
            }
            finally
            {
                SceneData.sPrefabScope--;
            }
        }

        public static void FillBlankReferences(GameObject pRoot) { BlankFiller.fill(pRoot, null); }
        // Fields for which pIsPrefabField is true get a blank prefab (outside any scene) instead of a blank child.
        public static void FillBlankReferences(GameObject pRoot, Func<FieldInfo, bool> pIsPrefabField) { BlankFiller.fill(pRoot, pIsPrefabField); }

        public static GameObject[] AllRootObjects() { return SceneData.allRoots().Select(t => t.gameObject).ToArray(); }

        // Input for the coming Steps: a tap at a screen position (down in the next Step, up in the one after), or a key press (next Step).
        public static void Tap(Vector2 pScreenPosition)
        {
            Input.queuePress(null, pScreenPosition);
            Input.queueRelease();
        }
        public static void PressKey(KeyCode pKey) { Input.queueKey(pKey); }
    }
}
