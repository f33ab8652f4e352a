// Stand-in for the native device plug-in: no other apps are installed; market links are built from the package name.
using System;

namespace ralderix
{
    /// <summary>
    /// Stand-in for the device's native calls: no other app is installed here.
    /// </summary>
    public static class RNative
    {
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
            return Environment.TickCount64;
        }
    }
}
