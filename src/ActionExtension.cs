/*
 * Extension methods that call an Action with zero, one or two arguments, or a one-argument
 * UnityAction, only when it is non-null. The delegate arrives as a parameter, so the null check
 * and the call see the same reference even if the caller's field changes in between.
 */
using System;
using UnityEngine.Events;

namespace IdleDefense
{
    /// <summary>
    /// Raise invokes a callback when one is set and does nothing when it is null.
    /// </summary>
    public static class ActionExtension
    {
        public static void Raise(this Action pAction)
        {
            if (pAction != null)
            {
                pAction();
            }
        }

        public static void Raise<T>(this Action<T> pAction, T pArg)
        {
            if (pAction != null)
            {
                pAction(pArg);
            }
        }

        public static void Raise<T1, T2>(this Action<T1, T2> pAction, T1 pArg1, T2 pArg2)
        {
            if (pAction != null)
            {
                pAction(pArg1, pArg2);
            }
        }

        public static void Raise<T>(this UnityAction<T> pAction, T pArg)
        {
            if (pAction != null)
            {
                pAction(pArg);
            }
        }
    }
}
