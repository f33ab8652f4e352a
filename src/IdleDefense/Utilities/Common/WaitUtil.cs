using System;

namespace IdleDefense.Utilities.Common
{
    /// <summary>
    /// The game's name for global::Utilities.Common.WaitUtil (inside namespace IdleDefense,
    /// "Utilities.Common" resolves here); every call is handed on to it.
    /// </summary>
    public static class WaitUtil
    {
        public static void Start(float pWaitTime, Action<float> pAction)
        {
            global::Utilities.Common.WaitUtil.Start(pWaitTime, pAction);
        }

        public static void Start(Action pAction, Func<bool> pCondition)
        {
            global::Utilities.Common.WaitUtil.Start(pAction, pCondition);
        }
    }
}
