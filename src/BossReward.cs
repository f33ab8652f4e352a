/*
 * Reward tables for boss runs, each holding a first-win list and a next-win list that run in
 * parallel. BossRewardList finds a table by id. BossReward chooses, entry by entry, the next-win
 * version for stages already passed and the first-win version for the rest, and answers stage
 * lookups against that merged list. Entry stages are one-based, so stage index i matches entry
 * stage i+1.
 */
using System.Collections.Generic;
using System;

namespace IdleDefense
{
    [Serializable]
    public class BossRewardList
    {
        /// <summary>
        /// getRewardById returns the first entry with a matching id, or null if none matches.
        /// </summary>
        public List<BossReward> data;

        public BossReward getRewardById(int pId)
        {
            foreach (var item in data)
            {
                if(item.mId == pId)
                {
                    return item;
                }
            }
            return null;
        }
    }

    [Serializable]
    public class BossReward
    {
        public int mId;
        public List<RewardWillShow> mFirstWinReward;
        public List<RewardWillShow> mNextWinReward;

        public BossReward()
        {

        }

        /// <summary>
        /// A negative max stage returns the next-win list itself. Otherwise both lists are read by
        /// position, so mNextWinReward needs at least as many entries as mFirstWinReward. Example:
        /// max 5 with entries at stages 3 and 8 gives the next-win entry first and the first-win
        /// entry second.
        /// </summary>
        public List<RewardWillShow> getRewardList(int pMaxStageReached)
        {
            if(pMaxStageReached < 0)
            {
                return mNextWinReward;
            }

            var retVal = new List<RewardWillShow>();
            for (int i = 0, len = mFirstWinReward.Count; i < len; i++)
            {
                var item = mFirstWinReward[i];
                if (pMaxStageReached >= item.stage)
                {
                    retVal.Add(mNextWinReward[i]);
                }
                else
                {
                    retVal.Add(mFirstWinReward[i]);
                }
            }

            return retVal;
        }

        public RewardWillShow getRewardByStage(int pStageIndex, int pMaxStageReached)
        {
            var reward = getRewardList(pMaxStageReached);

            for (int i = reward.Count, j = 0; j < i; j++)
            {
                if(reward[j].stage == pStageIndex + 1)
                {
                    return reward[j];
                }
            }

            return null;
        }

        public bool hasReward(int pStageIndex, int pWinCount)
        {
            var reward = getRewardList(pWinCount);
            for (int i = reward.Count, j = 0; j < i; j++)
            {
                if (reward[j].stage == pStageIndex + 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds new lists holding new RewardWillShow objects made from each entry.
        /// </summary>
        public BossReward deepCopy()
        {
            var retVal = new BossReward();
            retVal.mId = mId;

            retVal.mFirstWinReward = new List<RewardWillShow>();
            for (int i = 0; i < mFirstWinReward.Count; i++)
            {
                retVal.mFirstWinReward.Add(new RewardWillShow(mFirstWinReward[i]));
            }

            retVal.mNextWinReward = new List<RewardWillShow>();
            for (int i = 0; i < mNextWinReward.Count; i++)
            {
                retVal.mNextWinReward.Add(new RewardWillShow(mNextWinReward[i]));
            }

            return retVal;
        }

        /// <summary>
        /// Scales next-win amounts by 0.9 plus the whole thousands in pStage, computed with integer
        /// division, and never goes below 1. Example: stage 2500 and amount 10 give 2.9*10 = 29,
        /// while amount 1 at stage 500 gives 0.9, which becomes 1.
        /// </summary>
        public void calcReward(int pStage)
        {
            for (int i = 0; i < mNextWinReward.Count; i++)
            {
                var val = mNextWinReward[i].rewardAmount;
                val = (int)((0.9f + (pStage / 1000)) * val);
                if(val < 1)
                {
                    val = 1;
                }
                mNextWinReward[i].rewardAmount = val;
            }
        }
    }
}
