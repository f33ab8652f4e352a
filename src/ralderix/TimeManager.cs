using System;
using IdleDefense;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// The clocks the game reads. They are taken from the device when the game starts and then
    /// advance with the engine's real time, so they move with the frames the engine runs. Server
    /// time is known once RServer has received it.
    /// </summary>
    public class TimeManager
    {
        private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private DateTime mStartTime;
        private long mStartMillisSinceBoot;
        private float mStartRealtime;
        private DateTime? mServerTime;
        private float mServerRealtime;

        public TimeManager()
        {
            mStartTime = RNative.getUtcNow();
            mStartMillisSinceBoot = RNative.getMillisSinceBoot();
            mStartRealtime = Time.realtimeSinceStartup;
            RServer.onReceivedServerTime += onReceivedServerTime;
        }

        private void onReceivedServerTime(DateTime pServerTime)
        {
            mServerTime = pServerTime;
            mServerRealtime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// The current UTC time.
        /// </summary>
        public DateTime getNow()
        {
            return mStartTime.AddSeconds(Time.realtimeSinceStartup - mStartRealtime);
        }

        public long getMillisSinceBoot()
        {
            return mStartMillisSinceBoot + (long)((Time.realtimeSinceStartup - mStartRealtime) * 1000);
        }

        /// <summary>
        /// Server time in seconds since 1970, or 0 while it is unknown.
        /// </summary>
        public long getCurrentServerSeconds()
        {
            if (mServerTime == null)
                return 0;
            DateTime now = mServerTime.Value.AddSeconds(Time.realtimeSinceStartup - mServerRealtime);
            return (long)(now - EPOCH).TotalSeconds;
        }

        internal long getNowMillis()
        {
            return (long)(getNow() - EPOCH).TotalMilliseconds;
        }
    }
}
