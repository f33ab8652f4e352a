using System;

namespace Utilities.Common
{
    public static class TimeExtension
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        const int SERVER_UTC_OFFSET_HOURS = 7;

        /// <summary>
        /// Whole seconds since 1970 UTC; any fraction is truncated toward zero.
        /// </summary>
        public static long ConvertToTimestamp(this DateTime value)
        {
            return (long) (value - Epoch).TotalSeconds;
        }

        /// <summary>
        /// Server times are written at UTC+7 (see RFirebaseManager.CreateLocalSumaryData); this
        /// turns such a time into the device's local time.
        /// </summary>
        public static DateTime ConvertToLocalTime(this DateTime value)
        {
            return DateTime.SpecifyKind(value.AddHours(-SERVER_UTC_OFFSET_HOURS), DateTimeKind.Utc).ToLocalTime();
        }
    }
}
