using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Utilities.Common
{
    /// <summary>
    /// Runs coroutines for code that has no MonoBehaviour of its own, on a host object that
    /// survives scene loads. Waits started with an id replace the running wait of that id.
    /// </summary>
    public static class CoroutineUtil
    {
        private static CoroutineRunner sRunner;

        internal static CoroutineRunner runner
        {
            get
            {
                if (sRunner == null)
                {
                    Init();
                }
                return sRunner;
            }
        }

        /// <summary>
        /// Creates the host object unless it exists (a new world after a reset needs a new one).
        /// </summary>
        public static void Init()
        {
            if (sRunner == null)
            {
                var host = new GameObject("CoroutineUtil");
                UnityEngine.Object.DontDestroyOnLoad(host);
                sRunner = host.AddComponent<CoroutineRunner>();
            }
        }

        public static Coroutine StartCoroutine(IEnumerator pRoutine)
        {
            return runner.StartCoroutine(pRoutine);
        }

        public static void StopCoroutine(Coroutine pCoroutine)
        {
            runner.StopCoroutine(pCoroutine);
        }

        /// <summary>
        /// Waits pSeconds of unscaled time, so it keeps running while the game is paused.
        /// </summary>
        public static IEnumerator WaitForRealSeconds(float pSeconds)
        {
            float end = Time.unscaledTime + pSeconds;
            while (Time.unscaledTime < end)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Runs pAction once pCondition holds (checked now and then every frame).
        /// </summary>
        public static void WaitUntilCondition(this int pId, Action pAction, Func<bool> pCondition)
        {
            runner.startKeyed(pId, iEWaitUntil(pId, pAction, pCondition));
        }

        /// <summary>
        /// Runs pAction after pSeconds of unscaled time.
        /// </summary>
        public static void WaitUntilSecond(int pId, Action pAction, float pSeconds)
        {
            runner.startKeyed(pId, iEWaitSeconds(pId, pAction, pSeconds));
        }

        internal static IEnumerator iEWaitUntil(Action pAction, Func<bool> pCondition)
        {
            while (!pCondition())
            {
                yield return null;
            }
            pAction();
        }

        private static IEnumerator iEWaitUntil(int pId, Action pAction, Func<bool> pCondition)
        {
            while (!pCondition())
            {
                yield return null;
            }
            runner.endKeyed(pId);
            pAction();
        }

        private static IEnumerator iEWaitSeconds(int pId, Action pAction, float pSeconds)
        {
            float end = Time.unscaledTime + pSeconds;
            while (Time.unscaledTime < end)
            {
                yield return null;
            }
            runner.endKeyed(pId);
            pAction();
        }
    }

    /// <summary>
    /// Host component of CoroutineUtil and WaitUtil: it owns their coroutines and ticks the
    /// WaitUtil countdowns every frame.
    /// </summary>
    internal class CoroutineRunner : MonoBehaviour
    {
        private readonly Dictionary<int, Coroutine> mKeyed = new Dictionary<int, Coroutine>();
        internal readonly List<WaitUtil.CountdownEvent> countdowns = new List<WaitUtil.CountdownEvent>();

        internal void startKeyed(int pId, IEnumerator pRoutine)
        {
            Coroutine running;
            if (mKeyed.TryGetValue(pId, out running))
            {
                mKeyed.Remove(pId);
                if (running != null)
                {
                    StopCoroutine(running);
                }
            }
            mKeyed[pId] = null;
            Coroutine started = StartCoroutine(pRoutine);
            // A wait whose condition already held has finished and removed its id by now.
            if (mKeyed.ContainsKey(pId))
            {
                mKeyed[pId] = started;
            }
        }

        internal void endKeyed(int pId)
        {
            mKeyed.Remove(pId);
        }

        private void Update()
        {
            if (countdowns.Count == 0)
            {
                return;
            }
            float scaled = Time.deltaTime;
            float unscaled = Time.unscaledDeltaTime;
            // A snapshot, because callbacks may start or remove countdowns.
            var current = countdowns.ToArray();
            for (int i = 0; i < current.Length; i++)
            {
                WaitUtil.CountdownEvent countdown = current[i];
                if (!countdowns.Contains(countdown))
                {
                    continue;
                }
                if (countdown.breakCondition != null && countdown.breakCondition())
                {
                    countdowns.Remove(countdown);
                    continue;
                }
                countdown.elapsed += countdown.unscaledTime ? unscaled : scaled;
                if (countdown.elapsed >= countdown.waitTime)
                {
                    countdowns.Remove(countdown);
                    if (countdown.doSomething != null)
                    {
                        countdown.doSomething(countdown.elapsed - countdown.waitTime);
                    }
                }
            }
        }
    }
}
