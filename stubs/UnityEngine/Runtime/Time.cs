// Stand-in for UnityEngine.Time (driven by Engine.Step; simulated, deterministic) and UnityEngine.Input (one finger and keys, fed by Engine.Tap/PressKey and EventSystem.SimulatePress/Release).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        static float sDeltaTime, sUnscaledDeltaTime, sTimeScale = 1f;
        // The running clocks are kept in double, as the engine keeps them, so a frame still counts in full after a day.
        static double sTime, sUnscaledTime, sRealtime, sFixedTime;
        static bool sInFixed;
        static int sFrameCount, sFixedStepsThisFrame;

        internal static void reset()
        {
            sTime = sUnscaledTime = sRealtime = sFixedTime = 0;
            sDeltaTime = sUnscaledDeltaTime = 0f;
            sTimeScale = 1f;
            sFrameCount = 0;
            sInFixed = false;
            fixedDeltaTime = 0.02f;
        }
        internal static void advance(float pDeltaTime)
        {
            sFrameCount++;
            sUnscaledDeltaTime = pDeltaTime;
            sDeltaTime = pDeltaTime * sTimeScale;
            sTime += sDeltaTime;
            sUnscaledTime += pDeltaTime;
            sRealtime += pDeltaTime;
        }
        // Like Unity, fixed steps catch up at most a third of a second per frame; the rest is dropped.
        internal static bool beginFixedStep()
        {
            if (fixedDeltaTime <= 0f || sFixedTime + fixedDeltaTime > sTime) return false;
            if (sFixedStepsThisFrame * fixedDeltaTime >= MaximumDeltaTime)
            {
                sFixedTime = sTime;
                return false;
            }
            sFixedStepsThisFrame++;
            sFixedTime += fixedDeltaTime;
            sInFixed = true;
            return true;
        }
        internal static void endFixedSteps() { sInFixed = false; sFixedStepsThisFrame = 0; }

        public static float time { get { return (float)(sInFixed ? sFixedTime : sTime); } }
        public static float deltaTime { get { return sInFixed ? fixedDeltaTime : sDeltaTime; } }
        public static float unscaledTime { get { return (float)sUnscaledTime; } }
        public static float unscaledDeltaTime { get { return sUnscaledDeltaTime; } }
        public static float realtimeSinceStartup { get { return (float)sRealtime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        const float MaximumDeltaTime = 0.3333333f;
        public static int frameCount { get { return sFrameCount; } }
        public static float timeScale
        {
            get { return sTimeScale; }
            set
            {
                if (value < 0f) { Debug.LogError("Time.timeScale can't be negative"); return; }
                sTimeScale = value;
            }
        }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly List<Touch> sTouches = new List<Touch>();
        static readonly HashSet<KeyCode> sKeysDown = new HashSet<KeyCode>();
        // One finger: presses (on an object, whose screen point is taken in the frame the finger lands) and releases, one a frame.
        static readonly Queue<(bool down, GameObject target, Vector2 position)> sQueuedPointer = new Queue<(bool, GameObject, Vector2)>();
        static readonly List<KeyCode> sQueuedKeys = new List<KeyCode>();
        static bool sMouseDown, sMouseUp, sHeld;

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return sTouches.Count; } }
        /// <summary>The object the finger is on (the event system sends it the pointer events), null for a touch on the screen.</summary>
        internal static GameObject pressTarget { get; private set; }

        public static Touch GetTouch(int pIndex) { return sTouches[pIndex]; }
        public static bool GetKeyDown(KeyCode pKey) { return sKeysDown.Contains(pKey); }
        public static bool GetMouseButtonDown(int pButton) { return pButton == 0 && sMouseDown; }
        public static bool GetMouseButtonUp(int pButton) { return pButton == 0 && sMouseUp; }

        internal static void reset()
        {
            sTouches.Clear();
            sKeysDown.Clear();
            sQueuedPointer.Clear();
            sQueuedKeys.Clear();
            sMouseDown = sMouseUp = sHeld = false;
            pressTarget = null;
            mousePosition = Vector3.zero;
        }
        /// <summary>The finger lands in a coming frame on pTarget (where the camera shows it), or at pPosition when pTarget is null.</summary>
        internal static void queuePress(GameObject pTarget, Vector2 pPosition) { sQueuedPointer.Enqueue((true, pTarget, pPosition)); }
        internal static void queueRelease() { sQueuedPointer.Enqueue((false, null, Vector2.zero)); }
        internal static void queueKey(KeyCode pKey) { sQueuedKeys.Add(pKey); }
        internal static void beginFrame()
        {
            foreach (KeyCode k in sQueuedKeys) sKeysDown.Add(k);
            sQueuedKeys.Clear();
            TouchPhase phase = TouchPhase.Stationary;
            if (sQueuedPointer.Count > 0)
            {
                var change = sQueuedPointer.Dequeue();
                if (change.down)
                {
                    pressTarget = change.target;
                    mousePosition = pressTarget != null ? EventSystems.EventSystem.screenPoint(pressTarget) : change.position;
                    sMouseDown = sHeld = true;
                    phase = TouchPhase.Began;
                }
                else if (sHeld)
                {
                    sHeld = false;
                    sMouseUp = true;
                    phase = TouchPhase.Ended;
                }
            }
            if (sHeld || sMouseUp) sTouches.Add(new Touch { position = mousePosition, phase = phase });
        }
        internal static void endFrame()
        {
            sKeysDown.Clear();
            sTouches.Clear();
            sMouseDown = sMouseUp = false;
            if (!sHeld) pressTarget = null;
        }
    }

    public enum KeyCode { None = 0, Escape = 27 }
}
