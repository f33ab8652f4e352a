// Stand-in for UnityEngine.Time (driven by Engine.Step; simulated, deterministic) and UnityEngine.Input (fed by Engine.Tap/PressKey).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        static float sTime, sDeltaTime, sUnscaledTime, sUnscaledDeltaTime, sRealtime, sFixedTime, sTimeScale = 1f;
        static bool sInFixed;
        static int sFrameCount, sFixedStepsThisFrame;

        internal static void reset()
        {
            sTime = sDeltaTime = sUnscaledTime = sUnscaledDeltaTime = sRealtime = sFixedTime = 0f;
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

        public static float time { get { return sInFixed ? sFixedTime : sTime; } }
        public static float deltaTime { get { return sInFixed ? fixedDeltaTime : sDeltaTime; } }
        public static float unscaledTime { get { return sUnscaledTime; } }
        public static float unscaledDeltaTime { get { return sUnscaledDeltaTime; } }
        public static float realtimeSinceStartup { get { return sRealtime; } }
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
        static readonly List<Vector2> sQueuedTaps = new List<Vector2>();
        static readonly List<KeyCode> sQueuedKeys = new List<KeyCode>();
        static bool sMouseDown, sMouseUp;

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return sTouches.Count; } }

        public static Touch GetTouch(int pIndex) { return sTouches[pIndex]; }
        public static bool GetKeyDown(KeyCode pKey) { return sKeysDown.Contains(pKey); }
        // A tap is down and up within the same frame.
        public static bool GetMouseButtonDown(int pButton) { return pButton == 0 && sMouseDown; }
        public static bool GetMouseButtonUp(int pButton) { return pButton == 0 && sMouseUp; }

        internal static void reset()
        {
            sTouches.Clear();
            sKeysDown.Clear();
            sQueuedTaps.Clear();
            sQueuedKeys.Clear();
            sMouseDown = sMouseUp = false;
            mousePosition = Vector3.zero;
        }
        internal static void queueTap(Vector2 pPosition) { sQueuedTaps.Add(pPosition); }
        internal static void queueKey(KeyCode pKey) { sQueuedKeys.Add(pKey); }
        internal static void beginFrame()
        {
            foreach (KeyCode k in sQueuedKeys) sKeysDown.Add(k);
            sQueuedKeys.Clear();
            if (sQueuedTaps.Count == 0) return;
            Vector2 p = sQueuedTaps[0];
            sQueuedTaps.RemoveAt(0);
            mousePosition = p;
            sMouseDown = sMouseUp = true;
            sTouches.Add(new Touch { position = p, phase = TouchPhase.Began });
        }
        internal static void endFrame()
        {
            sKeysDown.Clear();
            sTouches.Clear();
            sMouseDown = sMouseUp = false;
        }
    }

    public enum KeyCode { None = 0, Escape = 27 }
}
