/*
 * Tracks how many power points one bonus has absorbed. Points convert into steps at mStep per
 * mValuePerStep points, and a negative maximum means no limit. init is protected, so subclasses
 * set these values; mAddToBase starts as true.
 */
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// Class dùng để chỉ việc sẽ add Power Point sẽ tăng lên cái gì, bao nhiêu.
    /// </summary>
    public class BonusData
    {
        private int mId;
        private long mStart;
        private float mStep;
        private long mValuePerStep;
        private float mMaximum;
        private float mCurrentAlloc; //current value.
        private bool mAddToBase;
        private int mTextID;


        public BonusData()
        {
            mAddToBase = true;
        }


        public int getId()
        {
            return mId;
        }

        public long getStart()
        {
            return mStart;
        }

        public float getStep()
        {
            return mStep;
        }

        public long getValuePerStep()
        {
            return mValuePerStep;
        }

        public float getMaximum()
        {
            return mMaximum;
        }

        public bool hasMaxValue()
        {
            return mMaximum >= 0;
        }

        public float getCurrentAlloc()
        {
            return mCurrentAlloc;
        }

        public void setCurrentAlloc(float pValue)
        {
            mCurrentAlloc = pValue;
        }

        public bool isAddToBase()
        {
            return mAddToBase;
        }

        public BonusData setAddToBase(bool pAddToBase)
        {
            mAddToBase = pAddToBase;
            return this;
        }

        public int getTextId()
        {
            return mTextID;
        }

        public bool isLimitReached()
        {
            float max = getMaximum();
            if (max >= 0)
            {
                return mCurrentAlloc >= max;
            }
            return false;
        }

        /// <summary>
        /// Parse point to step and distrubuted it to the bonus.
        /// => left over powerPoint.
        /// </summary>
        public float fillPowerPoint(float pPowerPoint)
        {
            if (isLimitReached()) return pPowerPoint;

            long totalStep = (long)((pPowerPoint / mValuePerStep) * mStep);

            if (totalStep > 0)
            {
                if (hasMaxValue())
                {
                    float excess = totalStep - (mMaximum - mCurrentAlloc);
                    if (excess > 0)
                    {
                        mCurrentAlloc = mMaximum;
                        return (long)((excess * mValuePerStep) / mStep);
                    }
                    else
                    {
                        mCurrentAlloc = mCurrentAlloc + totalStep;
                        return 0;
                    }
                }
                else
                {
                    mCurrentAlloc = mCurrentAlloc + totalStep;
                    return 0;
                }

            }
            return pPowerPoint;
        }

        protected void init(int pId, int pStart, float pStep, int pValuePerStep, int pMaximum, int pTextID)
        {
            mId = pId;
            mStart = pStart;
            mStep = pStep;
            mValuePerStep = pValuePerStep;
            mMaximum = pMaximum;
            mTextID = pTextID;
        }
    }
}
