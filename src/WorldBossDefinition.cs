/*
 * Serializable data for boss rewards and world boss event timing. Reward is a flat record with a
 * field-by-field copy. WorldBossEventDefinition copies another definition through set, parses its
 * date strings into DateTime fields, and answers timing questions against a supplied current time.
 */
using System;
using UnityEngine;

namespace IdleDefense
{
    [Serializable]
    public class Reward
    {
        public int stage;
        public int rewardType;
        public int rewardId;
        public int rewardAmount;

        public Reward()
        {

        }

        /// <summary>
        /// All fields are ints, so the field copy yields a fully independent Reward.
        /// </summary>
        public Reward deepCopy()
        {
            return new Reward()
            {
                stage = this.stage,
                rewardType = this.rewardType,
                rewardId = this.rewardId,
                rewardAmount = this.rewardAmount,
            };
        }
    }
    [Serializable]
    public class WorldBossEventDefinition
    {
        public int id_event;
        public double date_start_stamp;
        public double date_end_stamp;
        public int id_event_group;
        public string date_start;
        public string date_end;

        [NonSerialized]
        public DateTime dateStart;
        [NonSerialized]
        public DateTime dateEnd;

        public WorldBossEventDefinition()
        {
        }

        /// <summary>
        /// id_event is reset first, so a null argument leaves the id at 0 while every other field
        /// keeps its old value.
        /// </summary>
        public void set(WorldBossEventDefinition pOther)
        {
            id_event = 0;
            if (pOther != null)
            {
                id_event = pOther.id_event;
                date_start_stamp = pOther.date_start_stamp;
                date_end_stamp = pOther.date_end_stamp;
                id_event_group = pOther.id_event_group;
                date_start = pOther.date_start;
                date_end = pOther.date_end;
                convertTime();
            }
        }

        /// <summary>
        /// A string that fails to parse leaves the matching DateTime unchanged, which is
        /// DateTime.MinValue if it was never set.
        /// </summary>
        private void convertTime()
        {
            DateTime tempStart;
            if (DateTime.TryParse(date_start, out tempStart))
            {
                dateStart = tempStart;
            }

            DateTime tempEnd;
            if (DateTime.TryParse(date_end, out tempEnd))
            {
                dateEnd = tempEnd;
            }
        }

        public float getDuration()
        {
            return (float)(dateEnd - dateStart).TotalSeconds;
        }

        /// <summary>
        /// Both bounds are exclusive. At exactly dateStart or exactly dateEnd, none of isFuture,
        /// isAvaiable and isExpired returns true.
        /// </summary>
        public bool isAvaiable(DateTime pNow)
        {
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
        /// Returns the fraction of the event already elapsed, giving 0 before the start and 1 after
        /// the end. For example, a 100-second event checked 25 seconds in gives 0.25.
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
            double total = (dateEnd - dateStart).TotalSeconds;
            double current = (pNow - dateStart).TotalSeconds;

            return (float)(current / total);
        }

        /// <summary>
        /// Re-parses the date strings first, so this works on a freshly deserialized instance that
        /// never went through set. The result turns negative once that moment has passed.
        /// </summary>
        public double getRemainSecondToStart(DateTime pNow)
        {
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
