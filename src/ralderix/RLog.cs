using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// The framework's log, printed only when enabled.
    /// </summary>
    public static class RLog
    {
        private static bool mEnable;

        public static void setEnable(bool pEnable)
        {
            mEnable = pEnable;
        }

        public static void log(object pMessage)
        {
            if (mEnable)
                Debug.Log(pMessage);
        }
    }
}
