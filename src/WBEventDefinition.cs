/*
 * Describes one world boss event as it comes from JSON. JsonUtility fills the public fields, and
 * convertTime parses the date strings into the non-serialized DateTime fields that the time checks
 * use. Each window test compares a given time against those parsed dates.
 */
using System;

namespace IdleDefense
{
    [Serializable]
    public class WBEventDefinition
    {
        public int id_event;
        public double date_start_stamp;
        public double date_end_stamp;
        public int id_event_group;
        public string date_start;
        public string date_end;
        public int total_player;

        /// <summary>
        /// Not part of the JSON; convertTime rebuilds these in set and in the two remaining-time
        /// methods.
        /// </summary>
        [NonSerialized]
        public DateTime dateStart;
        [NonSerialized]
        public DateTime dateEnd;

        public void set(WBEventDefinition pOther)
        {
            // A null source only zeroes id_event; the other fields and dates keep their previous
            // values.
            id_event = 0;
            if (pOther != null)
            {
                id_event = pOther.id_event;
                date_start_stamp = pOther.date_start_stamp;
                date_end_stamp = pOther.date_end_stamp;
                id_event_group = pOther.id_event_group;
                date_start = pOther.date_start;
                date_end = pOther.date_end;
                total_player = pOther.total_player;
                convertTime();
            }
        }

        private void convertTime()
        {
            DateTime tempTime;
            // A date string that fails to parse leaves the previous DateTime in place.
            if (DateTime.TryParse(date_start, out tempTime))
            {
                dateStart = tempTime;
            }
            
            if (DateTime.TryParse(date_end, out tempTime))
            {
                dateEnd = tempTime;
            }
        }

        public float getDuration()
        {
            return (float)(dateEnd - dateStart).TotalSeconds;
        }

        public bool isAvaiable(DateTime pNow)
        {
            // Both ends are exclusive, so the event counts as closed at exactly its start or end
            // time.
            return dateStart < pNow && pNow < dateEnd;
        }

        public bool isFuture(DateTime pNow)
        {
            return dateStart > pNow;
        }

        public bool isExpired(DateTime pNow)
        {
            return dateEnd < pNow;
        }

        /// <summary>
        /// Returns the elapsed fraction of the window: 0 before the start and 1 after the end. For
        /// example, a 100-second event viewed 25 seconds in gives 0.25.
        /// </summary>
        public float getLeftTimeProgress(DateTime pNow)
        {
            if (isFuture(pNow))
            {
                return 0;
            }
            
            if (isExpired(pNow))
            {
                return 1;
            }
            
            var duration = (dateEnd - dateStart).TotalSeconds;
            var remaining = (pNow - dateStart).TotalSeconds;
            
            return (float)(remaining / duration);
        }

        public double getRemainSecondToStart(DateTime pNow)
        {
            // Parses the strings again before measuring; the result turns negative once the start
            // has passed.
            convertTime();
            return (dateStart - pNow).TotalSeconds;
        }
        
        public double getRemainSecondToEnd(DateTime pNow)
        {
            convertTime();
            return (dateEnd - pNow).TotalSeconds;
        }

    }
}
