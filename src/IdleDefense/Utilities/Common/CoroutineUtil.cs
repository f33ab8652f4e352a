/*
 * Gives code inside namespace IdleDefense short access to the global coroutine helper's start,
 * stop and wait calls. It keeps no state and adds no checks of its own, so every result, and any
 * behaviour on null input, is the global class's.
 */
using System;
using System.Collections;
using UnityEngine;

namespace IdleDefense.Utilities.Common
{
    /// <summary>
    /// The game's name for global::Utilities.Common.CoroutineUtil (inside namespace IdleDefense,
    /// "Utilities.Common" resolves here); every call is handed on to it.
    /// </summary>
    public static class CoroutineUtil
    {
        /// <summary>
        /// Any setup lives in the global class, so this and a direct call to
        /// global::Utilities.Common.CoroutineUtil.Init reach the same helper.
        /// </summary>
        public static void Init()
        {
            global::Utilities.Common.CoroutineUtil.Init();
        }

        public static Coroutine StartCoroutine(IEnumerator pRoutine)
        {
            return global::Utilities.Common.CoroutineUtil.StartCoroutine(pRoutine);
        }

        public static void StopCoroutine(Coroutine pCoroutine)
        {
            global::Utilities.Common.CoroutineUtil.StopCoroutine(pCoroutine);
        }

        public static IEnumerator WaitForRealSeconds(float pSeconds)
        {
            return global::Utilities.Common.CoroutineUtil.WaitForRealSeconds(pSeconds);
        }

        /// <summary>
        /// pId, pAction and pCondition pass through unchanged, so what pId means is decided
        /// entirely by the global WaitUntilCondition.
        /// </summary>
        public static void WaitUntilCondition(int pId, Action pAction, Func<bool> pCondition)
        {
            global::Utilities.Common.CoroutineUtil.WaitUntilCondition(pId, pAction, pCondition);
        }

        public static void WaitUntilSecond(int pId, Action pAction, float pSeconds)
        {
            global::Utilities.Common.CoroutineUtil.WaitUntilSecond(pId, pAction, pSeconds);
        }
    }
}
