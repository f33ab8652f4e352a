using Firebase.Analytics;

namespace IdleDefense
{
    /// <summary>
    /// Sends the game's events to Firebase Analytics. Nothing is sent before initialize, which
    /// runs once the Firebase dependencies are available.
    /// </summary>
    public class RFirebaseAnalytics
    {
        private bool mInitialized;

        public void initialize()
        {
            mInitialized = true;
        }

        public void LogEvent(string pEventName)
        {
            if (mInitialized)
                FirebaseAnalytics.LogEvent(pEventName);
        }

        public void LogEvent(string pEventName, string pParamName, string pParamValue)
        {
            if (mInitialized)
                FirebaseAnalytics.LogEvent(pEventName, pParamName, pParamValue);
        }

        public void LogEvent(string pEventName, string pParamName, long pParamValue)
        {
            if (mInitialized)
                FirebaseAnalytics.LogEvent(pEventName, pParamName, pParamValue);
        }

        public void LogEvent(string pEventName, string pParamName, double pParamValue)
        {
            if (mInitialized)
                FirebaseAnalytics.LogEvent(pEventName, pParamName, pParamValue);
        }

        public void LogEvent(string pEventName, params Parameter[] pParams)
        {
            if (mInitialized)
                FirebaseAnalytics.LogEvent(pEventName, pParams);
        }

        public void SetUserProperty(string pName, string pValue)
        {
            if (mInitialized)
                FirebaseAnalytics.SetUserProperty(pName, pValue);
        }

        /// <summary>
        /// A courier reward that needs a video was offered.
        /// </summary>
        public void LogCourierRewardShow(int pRewardType, int pRewardId)
        {
            LogEvent("courier_reward_show", new Parameter("reward_type", pRewardType), new Parameter("reward_id", pRewardId));
        }

        /// <summary>
        /// A courier reward was collected after its video.
        /// </summary>
        public void LogCourierRewardGet(int pRewardType, int pRewardId)
        {
            LogEvent("courier_reward_get", new Parameter("reward_type", pRewardType), new Parameter("reward_id", pRewardId));
        }
    }
}
