/*
 * Replaces the coroutine row build with an ObjectiveScrollview that is given the tab and item
 * count, then told which index to scroll to. The show override runs in one call without using
 * mLoading, updates the tab visuals the same way, and picks the target index from the lists read
 * through the base class.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;
namespace IdleDefense
{
    /// <summary>
    /// * Optimize With Gridview
    /// </summary>
    public class ObjectivePanelV2 : ObjectivePanel
    {
        [Header(" *Optimize")]
        [SerializeField] private ObjectiveScrollview mObjectiveScrollView;
        protected override void OnEnable()
        {
            // The parent must be set before base.OnEnable, because that call ends by calling show,
            // which sets up the scroll view.
            mObjectiveScrollView.setParentPanel(this);
            base.OnEnable();
        }
        public override void show(int tabIndex)
        {
            mLastTabIndex = tabIndex;
            mScrollView.StopMovement();
            GameData gameData = GameData.getInstance();
            ObjectiveGroup objectiveGroup = gameData.objectiveGroup;
            progressObjs.Free();
            activeTab(mBtnDailyQuest, false);
            activeTab(mBtnMilesStone, false);
            activeTab(mBtnAchievement, false);

            // Only the tab id and item count are passed; the scroll view reads rows through
            // getObjectiveData and getSizeOfGrid.
            mObjectiveScrollView.setUp(tabIndex, getSizeOfGrid(tabIndex));
            switch (tabIndex)
            {
                case TYPE_DAILY:
                    activeTab(mBtnDailyQuest, true);
                    break;
                case TYPE_MILESTONE:
                    activeTab(mBtnMilesStone, true);
                    break;
                case TYPE_ACHIEVE:
                    objectiveGroup.checkAchievements();
                    activeTab(mBtnAchievement, true);
                    break;
            }
            var targetIndex = getGridTargetIndex();
            // Index 0 means the list is already at the top or nothing matched, so no target is
            // set.
            if (targetIndex > 0)
            {
                mObjectiveScrollView.setTarget(targetIndex);
            }
        }
        private int getGridTargetIndex()
        {
            // Same rule as the base panel: first claimable daily quest or achievement, otherwise
            // the last finished milestone in list order.
            if (mLastTabIndex == TYPE_ACHIEVE)
            {
                for (int i = 0; i < achievements.Count; i++)
                {
                    ObjectiveData item = achievements[i];
                    if (!item.isFinished() && item.getCurrentProgress() >= 1)
                    {
                        return i;
                    }
                }
            }
            else if (mLastTabIndex == TYPE_MILESTONE)
            {
                int lastMilestone = 0;
                for (int i = 0; i < milestones.Count; i++)
                {
                    if (milestones[i].isFinished())
                    {
                        lastMilestone = i;
                    }
                }
                return lastMilestone;
            }
            else if (mLastTabIndex == TYPE_DAILY)
            {
                for (int i = 0; i < dailyQuests.Count; i++)
                {
                    ObjectiveData item = dailyQuests[i];
                    if (!item.isFinished() && item.getCurrentProgress() >= 1)
                    {
                        return i;
                    }
                }
            }
            return 0;
        }
    }
}
