using System;

namespace Utilities.Common
{
    /// <summary>
    /// Delayed calls ticked by the CoroutineUtil host every frame.
    /// </summary>
    public static class WaitUtil
    {
        /// <summary>
        /// A countdown of waitTime seconds (scaled game time unless unscaledTime) that then calls
        /// doSomething with the time it overran by. breakCondition, checked every frame, cancels it
        /// without the call. A non-zero id names it: starting another countdown with the same id
        /// replaces it, and RemoveTimeAction cancels it.
        /// </summary>
        public class CountdownEvent
        {
            public int id;
            public float waitTime;
            public bool unscaledTime;
            public Action<float> doSomething;
            public Func<bool> breakCondition;
            internal float elapsed;

            public float remain
            {
                get { return elapsed < waitTime ? waitTime - elapsed : 0f; }
            }

            public void Restart()
            {
                elapsed = 0f;
            }
        }

        public static void Start(CountdownEvent pEvent)
        {
            var countdowns = CoroutineUtil.runner.countdowns;
            countdowns.Remove(pEvent);
            if (pEvent.id != 0)
            {
                countdowns.RemoveAll(e => e.id == pEvent.id);
            }
            countdowns.Add(pEvent);
        }

        public static void Start(float pWaitTime, Action<float> pAction)
        {
            Start(new CountdownEvent { waitTime = pWaitTime, doSomething = pAction });
        }

        /// <summary>
        /// Calls pAction once pCondition holds (checked now and then every frame).
        /// </summary>
        public static void Start(Action pAction, Func<bool> pCondition)
        {
            CoroutineUtil.StartCoroutine(CoroutineUtil.iEWaitUntil(pAction, pCondition));
        }

        public static void RemoveTimeAction(int pId)
        {
            CoroutineUtil.runner.countdowns.RemoveAll(e => e.id == pId);
        }
    }
}
