/*
 * Holds the achievement, milestone and daily quest objectives as three child groups. The
 * constructor fills each group from a JSON text resource and also keeps the milestones in a sorted
 * list. Game code reports progress through the add and set methods, which update one objective and
 * then scan for claimable ones, raising a FinishedObjectiveEvent or FinishedMilestonesEvent. The
 * end-of-day event clears all daily quests, and a stage change re-checks milestones. The reset,
 * lookup and reward queries walk the child groups directly.
 */
using System;
using System.Collections.Generic;
using ralderix;

namespace IdleDefense
{
    public class ObjectiveGroup : DataGroup
    {
        /// <summary>
        /// These resource paths are read through ParserUtils.getTextContent, and each must hold a
        /// JSON array of the matching parse type.
        /// </summary>
        private const string ACHIEVEMENT_FILE_PATH = "Data/AchievementData";
        private const string MILESTONE_FILE_PATH = "Data/MilestoneData";
        private const string DAILQUEST_FILE_FPATH = "Data/DailyQuestData";

        public DataGroup achievementsData;
        public DataGroup milestonesData;
        public DataGroup dailyQuestsData;

        private GameData mGameData => GameData.getInstance();
        /// <summary>
        /// Holds the same milestone objects as milestonesData, sorted once at construction;
        /// getListData and both milestone checks walk this order.
        /// </summary>
        public List<MilestoneData> orderMilestontes { private set; get; }

        public ObjectiveGroup(int pId) : base(pId)
        {
            // Child ids 0, 1 and 2 identify the three groups inside this group's saved data.
            achievementsData = addData(create(0));
            milestonesData = addData(create(1));
            dailyQuestsData = addData(create(2));

            var json = ParserUtils.getTextContent(ACHIEVEMENT_FILE_PATH);
            var list = JsonHelper.getJsonArray<AchievementDataParse>(json);

            for (var i = 0; i < list.Length; i++)
            {
                // Each parsed entry becomes an achievement, and entries are added in file order.
                var data = AchievementData.create(list[i]);
                achievementsData.addData(data);
            }

            orderMilestontes = new List<MilestoneData>();
            var jsonMiles = ParserUtils.getTextContent(MILESTONE_FILE_PATH);
            var milesList = JsonHelper.getJsonArray<MilestoneDataParse>(jsonMiles);

            for (var i = 0; i < milesList.Length; i++)
            {
                var data = MilestoneData.create(milesList[i]);
                milestonesData.addData(data);
                orderMilestontes.Add(data);
            }
            // The sort uses MilestoneData's own comparison, which fixes the order in which
            // milestones are reported and listed.
            orderMilestontes.Sort();

            // Load daily quest data
            var jsonDailyQuests = ParserUtils.getTextContent(DAILQUEST_FILE_FPATH);
            var dailyQuestsDataList = JsonHelper.getJsonArray<DailyQuestDataParse>(jsonDailyQuests);

            for (var i = 0; i < dailyQuestsDataList.Length; i++)
            {
                var data = DailyQuestData.create(dailyQuestsDataList[i]);
                dailyQuestsData.addData(data);
            }

            // At the end of a day every daily quest is cleared; a stage change runs the
            // no-argument milestone check.
            RGame.addListener<EndOfDayEvent>(onEndOfDay);
            RGame.addListener<StageChangeEvent>(onStageChanged);
        }

        private void onEndOfDay(EndOfDayEvent e)
        {
            setNewDailyQuest();
        }

        private void onStageChanged(StageChangeEvent e)
        {
            checkClaimableMilestones();
        }


        /// <summary>
        /// A missing id is logged and skipped, but the claimable check still runs, so the
        /// notification state is refreshed either way.
        /// </summary>
        public void addAchievementCount(int achievementId, int addValue)
        {
            AchievementData data = achievementsData.getDataById<AchievementData>(achievementId);

            if (data != null)
            {
                data.addCount(addValue);
            }
            else
            {
                UnityEngine.Debug.LogError("Achievement " + achievementId + " is null");
            }

            checkClaimableObjective();
        }

        /// <summary>
        /// Overwrites the count rather than adding to it. This suits values read as absolute
        /// totals, such as counts taken from the allies group.
        /// </summary>
        public void setAchievementCount(int achievementId, int count)
        {
            AchievementData data = achievementsData.getDataById<AchievementData>(achievementId);
            if (data != null)
            {
                data.setCount(count);
            }
            else
            {
                UnityEngine.Debug.LogError("Achievement " + achievementId + " is null");
            }

            checkClaimableObjective();
        }

        /// <summary>
        /// Adds to one daily quest's count and then scans for anything claimable.
        /// </summary>
        public void addDailyQuestCount(int dailyQuestId, int addValue)
        {
            var data = dailyQuestsData.getDataById<DailyQuestData>(dailyQuestId);
            data.addCount(addValue);
            
            checkClaimableObjective();
        }

        /// <summary>
        /// Achievement 12 accumulates gold as a BigNumberAlpha; this path does not run
        /// checkClaimableObjective.
        /// </summary>
        public void addAchievementGoldCount(BigNumberAlpha gold)
        {
            AchievementData data = achievementsData.getDataById<AchievementData>(12);
            if (data != null)
                data.addGoldCount(gold);
        }

        /// <summary>
        /// Achievements are scanned before daily quests, and the scan stops at the first claimable
        /// objective. So at most one FinishedObjectiveEvent is raised per call, and it names the
        /// achievement type whenever any achievement is claimable.
        /// </summary>
        public void checkClaimableObjective()
        {
            var isNotify = false;
            var index = -1;

            var achievementDatas = achievementsData.getChildDatas();
            foreach (AchievementData data in achievementDatas)
            {
                // An objective is claimable when its progress has reached 1 and it is not yet
                // finished.
                if (data.getCurrentProgress() >= 1 && !data.isFinished())
                {
                    isNotify = true;
                    index = ObjectivePanel.TYPE_ACHIEVE;
                    break;
                }
            }

            // Daily quests are scanned only when no achievement was claimable.
            if (!isNotify)
            {
                var dailyQuestDatas = dailyQuestsData.getChildDatas();
                foreach (DailyQuestData data in dailyQuestDatas)
                {
                    if (data.getCurrentProgress() >= 1 && !data.isFinished())
                    {
                        isNotify = true;
                        index = ObjectivePanel.TYPE_DAILY;
                        break;
                    }
                }
            }

            if (isNotify)
            {
                RGame.raiseEvent(new FinishedObjectiveEvent {objectiveType = index});
            }
        }

        /// <summary>
        /// A milestone is reported only when pStage has reached its stage and its progress is
        /// complete. For example, pStage 12 reports an unfinished stage-10 milestone only if its
        /// progress is at least 1.
        /// </summary>
        public void checkClaimableMilestones(int pStage)
        {
            var milestoneList = new List<MilestoneData>();
            var highestStage = mGameData.getGamePlayGroup().highestStage;
            foreach (var mil in orderMilestontes)
            {
                if (pStage >= mil.stage && mil.getCurrentProgress() >= 1 && !mil.isFinished())
                {
                    milestoneList.Add(mil);
                }
            }

            if (milestoneList.Count > 0)
            {
                RGame.raiseEvent(new FinishedMilestonesEvent {milestonesData = milestoneList});
            }
        }

        /// <summary>
        /// A looser test than the overload: a milestone qualifies if its stage is below the highest
        /// stage reached or its progress is complete. With highest stage 10, an unfinished stage-8
        /// milestone at progress 0.5 is still reported. Results keep the sorted order.
        /// </summary>
        public void checkClaimableMilestones()
        {
            var milestoneList = new List<MilestoneData>();
            var highestStage = mGameData.getGamePlayGroup().highestStage;
            foreach (var mil in orderMilestontes)
            {
                if (mil.stage < highestStage || mil.getCurrentProgress() >= 1)
                {
                    if (!mil.isFinished())
                    {
                        milestoneList.Add(mil);
                    }
                }
            }

            if (milestoneList.Count > 0)
            {
                RGame.raiseEvent(new FinishedMilestonesEvent {milestonesData = milestoneList});
            }
        }

        public void postAllAchievements()
        {
            var achievementDatas = achievementsData.getChildDatas();
            foreach (AchievementData data in achievementDatas)
            {
                data.checkAndUnlockAchievement();
            }
        }

        /// <summary>
        /// An id of -1 refreshes every tracked achievement, and any other id refreshes only that
        /// one. An id not handled below just runs the claimable check.
        /// </summary>
        public void checkAchievements(int pObjectiveId = -1)
        {
            var alliesGroup = mGameData.getAlliesGroup();
            var currentWave = mGameData.getGamePlayGroup().getCurrentWave();
            // The stage is derived from the current wave, so achievement 4 follows the present
            // stage.
            var _currentStage = LogicGeneral.calcStage(currentWave);
            //update achievements
            if (pObjectiveId == -1 || pObjectiveId == 3)
            {
                var unlockedHeroLimit = achievementsData.getDataById<AchievementData>(3);
                if (unlockedHeroLimit != null)
                {
                    unlockedHeroLimit.setCount(alliesGroup.countUnlocked());
                }
                else
                {
                    UnityEngine.Debug.LogError("Achievement " + 3 + " is null");
                }
            }

            if (pObjectiveId == -1 || pObjectiveId == 4)
            {
                var highestStage = achievementsData.getDataById<AchievementData>(4);
                if (highestStage != null)
                {
                    highestStage.setCount(_currentStage);
                }
                else
                {
                    UnityEngine.Debug.LogError("Achievement " + 4 + " is null");
                }
            }

            if (pObjectiveId == -1 || pObjectiveId == 2)
            {
                var highestRank = achievementsData.getDataById<AchievementData>(2);

                if (highestRank != null)
                {
                    highestRank.setCount(alliesGroup.getHighestRank());
                }
                else
                {
                    UnityEngine.Debug.LogError("Achievement " + 2 + " is null");
                }
            }

            if (pObjectiveId == -1 || pObjectiveId == 1)
            {
                var highestLevel = achievementsData.getDataById<AchievementData>(1);
                if (highestLevel != null)
                {
                    highestLevel.setCount(alliesGroup.getHighestLevel());
                }
                else
                {
                    UnityEngine.Debug.LogError("Achievement " + 1 + " is null");
                }
            }

            if (pObjectiveId == -1 || pObjectiveId == 11)
            {
                var characterIsRank6 = achievementsData.getDataById<AchievementData>(11);
                if (characterIsRank6 != null)
                {
                    // Ids 11, 10 and 9 pass EPIC, RARE and COMMON respectively, each with that
                    // achievement's own next target, into the allies group count.
                    characterIsRank6.setCount(alliesGroup.countCharactersHigherRank((int) Rarity.EPIC,
                        characterIsRank6.getNextTarget()));
                }
                else
                {
                    UnityEngine.Debug.LogError("Achievement " + 11 + " is null");
                }
            }

            if (pObjectiveId == -1 || pObjectiveId == 10)
            {
                var characterIsRank5 = achievementsData.getDataById<AchievementData>(10);
                if (characterIsRank5 != null)
                {
                    characterIsRank5.setCount(alliesGroup.countCharactersHigherRank((int) Rarity.RARE,
                        characterIsRank5.getNextTarget()));
                }
                else
                {
                    UnityEngine.Debug.LogError("Achievement " + 10 + " is null");
                }
            }

            if (pObjectiveId == -1 || pObjectiveId == 9)
            {
                var characterIsRank4 = achievementsData.getDataById<AchievementData>(9);
                if (characterIsRank4 != null)
                {
                    characterIsRank4.setCount(alliesGroup.countCharactersHigherRank((int) Rarity.COMMON,
                        characterIsRank4.getNextTarget()));
                }
                else
                {
                    UnityEngine.Debug.LogError("Achievement " + 9 + " is null");
                }
            }

            // Runs once after all updates, so a single notification reflects every refreshed
            // count.
            checkClaimableObjective();
        }

        public MilestoneData getMileStoneById(int id)
        {
            return milestonesData.getDataById<MilestoneData>(id);
        }

        /// <summary>
        /// Picks the milestone with the greatest stage strictly below pStage. With stages 5, 10 and
        /// 15, pStage 12 gives 10 and pStage 10 gives 5.
        /// </summary>
        public MilestoneData getPreviousMilestone(int pStage)
        {
            var stage = -1;
            var id = -1;
            var milestoneList = milestonesData.getChildDatas();
            foreach (MilestoneData miles in milestoneList)
            {
                if (miles.stage < pStage && miles.stage > stage)
                {
                    stage = miles.stage;
                    id = miles.getId();
                }
            }

            // When nothing qualifies, id stays -1 and that id is the one looked up.
            return milestonesData.getDataById<MilestoneData>(id);
        }

        /// <summary>
        /// Passes true, so each quest clears its count and finished flag and saves.
        /// </summary>
        public void setNewDailyQuest()
        {
            var dailyQuestList = dailyQuestsData.getChildDatas();
            foreach (DailyQuestData dailyQuest in dailyQuestList)
            {
                dailyQuest.setNewDay(true);
            }
        }

        /// <summary>
        /// Returns a new list on each call. Achievements and quests come in child order and
        /// milestones in sorted order; an unknown type yields an empty list.
        /// </summary>
        public List<ObjectiveData> getListData(int pType)
        {
            var list = new List<ObjectiveData>();
            switch (pType)
            {
                case ObjectivePanel.TYPE_ACHIEVE:
                {
                    //Achievment
                    var listAchievement = achievementsData.getChildDatas();
                    foreach (ObjectiveData data in listAchievement)
                    {
                        list.Add(data);
                    }

                    break;
                }

                case ObjectivePanel.TYPE_DAILY:
                {
                    //DailyQuest
                    var listDailyQuest = dailyQuestsData.getChildDatas();
                    foreach (ObjectiveData data in listDailyQuest)
                    {
                        list.Add(data);
                    }

                    break;
                }

                case ObjectivePanel.TYPE_MILESTONE:
                {
                    //Milestone
                    foreach (var data in orderMilestontes)
                    {
                        list.Add(data);
                    }

                    break;
                }
            }

            return list;
        }

        /// <summary>
        /// Resets milestones, achievements and daily quests in turn, then saves the whole group
        /// once.
        /// </summary>
        public void reset(bool pAllCount)
        {
            resetMilestone(pAllCount);
            resetAchievement(pAllCount);
            resetDailyQuests(pAllCount);
            save();
        }

        public void resetMilestone(bool pAllCount)
        {
            var milestoneList = milestonesData.getChildDatas();
            foreach (MilestoneData miles in milestoneList)
            {
                miles.reset(pAllCount);
            }
        }

        public void resetAchievement(bool pAllCount)
        {
            var achievementList = achievementsData.getChildDatas();
            foreach (AchievementData ach in achievementList)
            {
                ach.reset(pAllCount);
            }
        }

        public void resetDailyQuests(bool pAllCount)
        {
            var dailyQuestList = dailyQuestsData.getChildDatas();
            foreach (DailyQuestData dailyQuest in dailyQuestList)
            {
                dailyQuest.reset(pAllCount);
            }
        }

        /// <summary>
        /// Fills every daily quest's count up to its target. cheatFinish saves but raises no
        /// progress callback, and no claimable check runs here.
        /// </summary>
        public void finishAllDailyQuest()
        {
            var dailyQuestList = dailyQuestsData.getChildDatas();
            foreach (DailyQuestData dailyQuest in dailyQuestList)
            {
                dailyQuest.cheatFinish();
            }
        }

        /// <summary>
        /// Returns the stage of the first milestone whose reward is a boss ticket for this boss id,
        /// or 0 when none matches.
        /// </summary>
        public int getUnlockedBossStage(int pBossId)
        {
            var childDatas = milestonesData.getChildDatas();
            foreach (MilestoneData childData in childDatas)
            {
                if (childData.rewardType == (int)IReward.Type.BossTicket && childData.rewardId == pBossId)
                {
                    return childData.stage;
                }
            }

            return 0;
        }

        /// <summary>
        /// Counts the milestones with an artifact reward that are not yet finished.
        /// </summary>
        public int getRemainArtifactFromMilestone()
        {
            var childDatas = milestonesData.getChildDatas();
            var remaining = 0;
            foreach (MilestoneData childData in childDatas)
            {
                if (childData.rewardType == (int)IReward.Type.Artifact && !childData.isFinished())
                {
                    remaining ++;
                }
            }

            return remaining;
        }

        /// <summary>
        /// Calls reset(false) on each milestone with this reward type; other milestones are
        /// untouched.
        /// </summary>
        public void resetMileStoneHasReward(int rewardType)
        {
            var childDatas = milestonesData.getChildDatas();
            foreach (MilestoneData childData in childDatas)
            {
                if (childData.rewardType == rewardType)
                {
                    childData.reset(false);
                }
            }
        }
    }
}
