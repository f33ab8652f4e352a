// Stand-in for the native device plug-in: no other apps are installed; market links are built from the package name.
// The device's clocks (boot clock and date) run with the engine's real time; at quit they are kept in DeviceClock.txt in
// the data folder, and the next start runs them on from there by the real time the file has lain (its last write time).
using System;
using System.IO;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Stand-in for the device's native calls: no other app is installed here; the device's clocks
    /// outlast the app.
    /// </summary>
    public static class RNative
    {
        public const string CLOCK_FILE = "DeviceClock.txt";

        private static string mClockPath;
        private static float mLastRealtime;
        private static long mBootMillisAtStartup;
        private static DateTime mDateAtStartup;

        public static bool isAppInstalled(string pPackage)
        {
            return false;
        }

        public static string getMarketLink(string pPackage)
        {
            return "market://details?id=" + pPackage;
        }

        /// <summary>
        /// Milliseconds since the device started.
        /// </summary>
        public static long getMillisSinceBoot()
        {
            loadClock();
            return mBootMillisAtStartup + (long)(Time.realtimeSinceStartup * 1000);
        }

        /// <summary>
        /// The device's date (UTC).
        /// </summary>
        public static DateTime getUtcNow()
        {
            loadClock();
            return mDateAtStartup.AddSeconds(Time.realtimeSinceStartup);
        }

        /// <summary>
        /// Reads the clocks once per start on a data folder (a new start begins its real time at 0
        /// again); without a kept clock they are this machine's uptime and date.
        /// </summary>
        private static void loadClock()
        {
            string path = Path.Combine(Application.persistentDataPath, CLOCK_FILE);
            float realtime = Time.realtimeSinceStartup;
            bool sameStart = path == mClockPath && realtime >= mLastRealtime;
            mLastRealtime = realtime;
            if (sameStart) return;

            long bootMillis = Environment.TickCount64;
            DateTime date = DateTime.UtcNow;
            if (File.Exists(path))
            {
                string[] kept = File.ReadAllText(path).Split(' ');
                TimeSpan away = DateTime.UtcNow - File.GetLastWriteTimeUtc(path);
                bootMillis = long.Parse(kept[0]) + (long)away.TotalMilliseconds;
                date = new DateTime(long.Parse(kept[1]), DateTimeKind.Utc) + away;
            }
            mClockPath = path;
            mBootMillisAtStartup = bootMillis - (long)(realtime * 1000);
            mDateAtStartup = date.AddSeconds(-realtime);
            Application.quitting -= saveClock;
            Application.quitting += saveClock;
        }

        private static void saveClock()
        {
            File.WriteAllText(mClockPath, getMillisSinceBoot() + " " + getUtcNow().Ticks);
            mClockPath = null;
        }
    }
}
