using System;

namespace Utilities.Common
{
    public static class TimeExtension
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Whole seconds since 1970 UTC; any fraction is truncated toward zero.
        /// </summary>
        public static long ConvertToTimestamp(this DateTime value)
        {
            return (long) (value - Epoch).TotalSeconds;
        }
    }
}
