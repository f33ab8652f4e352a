// Stand-in for Unity's coroutine scheduler and yield instructions (WaitForSeconds, WaitUntil, AsyncOperation, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Coroutine.start runs a routine's first step at once; each step turns the yielded value into
    /// a wait kind, stamping the frame and the scheduler phase. Every run call bumps sPhase and
    /// resumes ready coroutines, skipping any that yielded during that same pass; frame and seconds
    /// waits resume only in an ordinary pass after the yield frame, async waits in any ordinary
    /// pass once done, fixed and end-of-frame waits only in their own pass. Child waits never
    /// become ready in run: a finishing coroutine steps its waiters instead. A
    /// CustomYieldInstruction runs as a nested enumerator until keepWaiting turns false.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float pSeconds) { m_Seconds = pSeconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float mWaitTime;
        float mWaitUntil = -1f;
        public WaitForSecondsRealtime(float pTime) { mWaitTime = pTime; }
        public override bool keepWaiting
        {
            get
            {
                if (mWaitUntil < 0f) mWaitUntil = Time.realtimeSinceStartup + mWaitTime;
                bool wait = Time.realtimeSinceStartup < mWaitUntil;
                if (!wait) mWaitUntil = -1f;
                return wait;
            }
        }
        public override void Reset() { mWaitUntil = -1f; }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> mPredicate;
        public WaitUntil(Func<bool> pPredicate) { mPredicate = pPredicate; }
        public override bool keepWaiting { get { return !mPredicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> mPredicate;
        public WaitWhile(Func<bool> pPredicate) { mPredicate = pPredicate; }
        public override bool keepWaiting { get { return mPredicate(); } }
    }

    // Progress is driven by Engine.Step through mUpdate (scene loads and web requests).
    public class AsyncOperation : YieldInstruction
    {
        internal float mProgress;
        internal bool mDone;
        internal Action mUpdate;

        public bool isDone { get { return mDone; } }
        public float progress { get { return mProgress; } }
        public bool allowSceneActivation { get; set; } = true;
        internal void finish()
        {
            if (mDone) return;
            mProgress = 1f;
            mDone = true;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { Frame, Seconds, EndOfFrame, Fixed, Child, Async }

        internal static List<Coroutine> sRunning = new List<Coroutine>();
        static int sPhase;

        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal string mMethodName;
        internal bool mDone;
        Coroutine mNested;
        readonly List<Coroutine> mWaiters = new List<Coroutine>();
        Wait mWait;
        int mWaitFrame;
        int mWaitPhase;
        float mResumeTime;
        AsyncOperation mOperation;

        Coroutine() { }

        internal static Coroutine start(MonoBehaviour pOwner, IEnumerator pRoutine, string pMethodName)
        {
            var c = new Coroutine { mOwner = pOwner, mRoutine = pRoutine, mMethodName = pMethodName };
            sRunning.Add(c);
            c.step();
            return c;
        }

        void step()
        {
            bool more;
            try
            {
                more = mRoutine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e, mOwner);
                more = false;
            }
            if (mDone) return;
            if (!more)
            {
                finish();
                return;
            }
            object y = mRoutine.Current;
            mWaitFrame = Time.frameCount;
            mWaitPhase = sPhase;
            switch (y)
            {
                case WaitForSeconds s:
                    mWait = Wait.Seconds;
                    mResumeTime = Time.time + s.m_Seconds;
                    break;
                case WaitForEndOfFrame _:
                    mWait = Wait.EndOfFrame;
                    break;
                case WaitForFixedUpdate _:
                    mWait = Wait.Fixed;
                    break;
                case AsyncOperation op:
                    mWait = Wait.Async;
                    mOperation = op;
                    break;
                case Coroutine child:
                    if (child.mDone) { mWait = Wait.Frame; break; }
                    mWait = Wait.Child;
                    child.mWaiters.Add(this);
                    break;
                case IEnumerator e:
                    mWait = Wait.Child;
                    mNested = new Coroutine { mOwner = mOwner, mRoutine = e };
                    mNested.mWaiters.Add(this);
                    sRunning.Add(mNested);
                    mNested.step();
                    break;
                default:
                    mWait = Wait.Frame;
                    break;
            }
        }
        void finish()
        {
            mDone = true;
            sRunning.Remove(this);
            foreach (Coroutine w in mWaiters.ToArray())
            {
                if (!w.mDone && w.mWait == Wait.Child)
                {
                    w.mNested = null;
                    w.step();
                }
            }
            mWaiters.Clear();
        }
        internal void stop()
        {
            if (mDone) return;
            mDone = true;
            sRunning.Remove(this);
            if (mNested != null) mNested.stop();
        }
        internal static void stopWhere(MonoBehaviour pOwner, Func<Coroutine, bool> pMatch)
        {
            foreach (Coroutine c in sRunning.ToArray())
            {
                if (c.mOwner == (object)pOwner && !c.mDone && pMatch(c)) c.stop();
            }
        }

        internal static void reset() { sRunning = new List<Coroutine>(); }

        // One scheduler pass; "Frame" covers yield null, WaitForSeconds and AsyncOperation (after Update).
        internal static void run(bool pFixed, bool pEndOfFrame)
        {
            sPhase++;
            foreach (Coroutine c in sRunning.ToArray())
            {
                if (c.mDone || c.mWaitPhase == sPhase) continue;
                bool ready;
                switch (c.mWait)
                {
                    case Wait.Fixed: ready = pFixed; break;
                    case Wait.EndOfFrame: ready = pEndOfFrame; break;
                    case Wait.Frame: ready = !pFixed && !pEndOfFrame && Time.frameCount > c.mWaitFrame; break;
                    case Wait.Seconds: ready = !pFixed && !pEndOfFrame && Time.frameCount > c.mWaitFrame && Time.time >= c.mResumeTime; break;
                    case Wait.Async: ready = !pFixed && !pEndOfFrame && c.mOperation.isDone; break;
                    default: ready = false; break;
                }
                if (ready) c.step();
            }
        }
    }
}
