/*
 * A daily quest objective that tracks a persisted current count against a target count loaded from
 * parsed data. The progress methods read that count. addCount and setCount change it, save it and
 * fire onProgressChanged, and setNewDay clears it and the finished flag for a new day. Claiming
 * any quest other than id 6 sets quest 6's count to the number of other finished daily quests in
 * the same group.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class DailyQuestData : ObjectiveData
    {
        /// <summary>
        /// Target count; it is also substituted into the description as {0}.
        /// </summary>
        public int count;
        private IntegerData mCurrentCount;

        public DailyQuestData(int pId) : base(pId)
        {
            // The current count is stored as child data id 1, so it is saved together with this
            // objective.
            mCurrentCount = addData(IntegerData.create(1));
        }

        public int currentCount => mCurrentCount.getValue();

        public override string getDescription()
        {
            return string.IsNullOrEmpty(description) ? string.Empty : string.Format(description, count);
        }

        public override float getCurrentProgress()
        {
            // A zero target counts as already complete, which also avoids a division by zero.
            if (count == 0)
            {
                return 1;
            }
            // The ratio is not capped, so 7 of 5 gives 1.4; callers test for progress >= 1.
            return (float)currentCount / count;
        }

        public override string getCurrentProgressText()
        {
            // Clamps the shown value so that 7 of 5 reads "5/5".
            int cur = currentCount > count ? count : currentCount;
            return $"{cur}/{count}";
        }

        public void addCount(int pValue)
        {
            mCurrentCount.addValue(pValue);
            mCurrentCount.save();
            onProgressChanged?.Invoke();
        }

        public void setCount(int pValue)
        {
            mCurrentCount.setValue(pValue);
            mCurrentCount.save();
            onProgressChanged?.Invoke();
        }

        public void setNewDay(bool pIsNewDay)
        {
            // Passing false does nothing.
            if (pIsNewDay)
            {
                mCurrentCount.setValue(0);
                // Clearing the finished flag lets the quest be claimed again on the new day.
                mFinished.setValue(false);
                save();
                onProgressChanged?.Invoke();
            }
        }


        public override void claim()
        {
            // An already claimed quest returns before the base claim, so a second claim has no
            // effect.
            if (isFinished())
                return;
            base.claim();
            
            var ultimateId = 6;
            if (getId() != ultimateId)
            {
                // Counts finished quests other than id 6, so three finished others set quest 6's
                // count to 3; the cast in the loop expects every child of the group to be a
                // DailyQuestData.
                var counter = 0;
                var dailyQuests = mObjectiveGroup.dailyQuestsData;
                
                foreach (DailyQuestData data in dailyQuests.getChildDatas())
                {
                    if (data.isFinished() && data.getId() != ultimateId)
                    {
                        counter++;
                    }
                }

                var ultimateQuest = dailyQuests.getDataById<DailyQuestData>(ultimateId);
                if (ultimateQuest != null)
                {
                    ultimateQuest.setCount(counter);
                }
                else
                {
                    Debug.LogError("Daily Quest " + ultimateId + " is null");        
                }
                
                
            }
        }

        public override void reset(bool pAllCount)
        {
            base.reset(pAllCount);
            // A partial reset leaves the current count untouched.
            if (pAllCount)
            {
                mCurrentCount.setValue(0);
                save();
            }
        }

        public static DailyQuestData create(DailyQuestDataParse fromData)
        {
            return new DailyQuestData(fromData.id)
            {
                name = fromData.name,
                description = fromData.description,
                count = fromData.count,
                rewardType = fromData.rewardType,
                rewardAmount = fromData.rewardAmount,
                rewardId = fromData.rewardId,
            };
        }

        public void cheatFinish()
        {
            // Unlike setCount, this does not raise onProgressChanged.
            mCurrentCount.setValue(count);
            mCurrentCount.save();
        }
    }
}
