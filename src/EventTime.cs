/*
 * Holds an event's id and time window, sorts events by start time, and reports seconds left until
 * the end using the server clock.
 */
namespace IdleDefense
{
    using System;

    public class EventTime : IComparable<EventTime>
    {
        public const int EASTER = 0;
        public const int CHRISTMAS = 1;

        public int id;
        public DateTime start;
        public DateTime end;

        public EventTime(int pId)
        {
            id = pId;
        }

        public int CompareTo(EventTime other)
        {
            return start.CompareTo(other.start);
        }

        public float GetRemainSeconds()
        {
            Nullable<DateTime> currentTime = RServer.getCurrentTime();
            if(!currentTime.HasValue)return 0.0f;

            float remainSec = (float)(end - currentTime.Value).TotalSeconds;
            // Clamps elapsed events to zero; for example, an end 90 s ahead gives 90, while an end
            // 5 s past gives 0.
            if (remainSec < 0.0f) return 0.0f;

            return remainSec;
        }
    }
}
