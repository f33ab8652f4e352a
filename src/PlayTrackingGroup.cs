/*
 * Stores per-player tracking values as numbered children of one DataGroup: counters, flags, and
 * timestamps kept as strings. It also drives the daily cycle with a stored timer. When that timer
 * finishes, its listener restarts it for whatever remains of the current day, counting days that
 * passed while the timer went unchecked, then raises the check-in count and raises EndOfDayEvent.
 * checkNewDay starts a fresh day only when the timer is idle. Timestamps are written with
 * DateTime.ToString and read back with DateTime.Parse, and played intros are kept in one
 * '|'-joined string.
 */
using System;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class PlayTrackingGroup : DataGroup
    {
        private const int SECONDS_DAY = 60 * 60 * 24; 
        private IntegerData mBossKillCount;
        private StringData mLastTimeCheckOffilneGold;
        private TimerTask mDailyTimerTask;
        private IntegerData mDailyCheckinCount;
        private BoolData mPressedLike;
        private FloatData mTotalMoneyInvest;
        private StringData mLastTimeShowStarterPack;
        private StringData mIntroHasPlayed;
        private IntegerData mLostCount;
        private IntegerData mTotalOpenedChest;
        private BoolData mReviewed;
        private BoolData mReviewedLater;
        private StringData mLastTimeShowReview;
        private BoolData mGotBonusGemFromSilo;
        private BoolData mSyncedDatabaseToStorage;
        private BoolData mDeletedFirebaseDatabase;
        private StringData mLastTimeShowAdNotification;
        private BoolData mSent3DayRetention;
        private BoolData mSent7DayRetention;
        private BoolData mSentStartTutorial;
        private BoolData mHightlightSkinBtn;
        private BoolData mDontShowSpecialEventPopupAgain;
        /// <summary>
        /// Static copy of SECONDS_DAY (86,400); the timer listener and checkNewDay use this value.
        /// </summary>
        private static int secondsOfDay = SECONDS_DAY;
		
		
		public PlayTrackingGroup(int pId) : base(pId)
        {
            // Each value is added under its own fixed numeric id, and the ids used here are not
            // contiguous, so a new field needs an id not already taken.
            mBossKillCount = addData(IntegerData.create(2, 0));
            mLastTimeCheckOffilneGold = addData(StringData.create(3, string.Empty));
            mDailyCheckinCount = addData(IntegerData.create(6, 0));
            mDailyTimerTask = addData(new TimerTask(7, RGame.getInstance().getTimerTaskManager(), false));
            mPressedLike = addData(BoolData.create(8, false));
            mTotalMoneyInvest = addData(FloatData.create(9, 0));
            mLastTimeShowStarterPack = addData(StringData.create(10, string.Empty));
            mIntroHasPlayed = addData(StringData.create(11, string.Empty));
            mLostCount = addData(IntegerData.create(12, 0));
            mTotalOpenedChest = addData(IntegerData.create(14, 0));
            mReviewed = addData(BoolData.create(15, false));
            mReviewedLater = addData(BoolData.create(16, false));
            mLastTimeShowReview = addData(StringData.create(17, string.Empty));
            mGotBonusGemFromSilo = addData(BoolData.create(18, false));
            mSyncedDatabaseToStorage = addData(BoolData.create(19, false));
            mLastTimeShowAdNotification = addData(StringData.create(20, string.Empty));
            mDeletedFirebaseDatabase = addData(BoolData.create(21, false)); 
            mSent3DayRetention = addData(BoolData.create(24, false));
            mSent7DayRetention = addData(BoolData.create(25, false));
            mSentStartTutorial = addData(BoolData.create(26, false));
            // The skin-button highlight is the only flag here that starts true.
            mHightlightSkinBtn = addData(BoolData.create(27, true));
            mDontShowSpecialEventPopupAgain = addData(BoolData.create(28, false));
            // remainSeconds is treated as zero or negative: how far past its deadline the timer
            // was when it finished.
            mDailyTimerTask.setTaskFinishListener((task,remainSeconds) => {
                gotBonusGemFromSilo = false;
                long seconds = secondsOfDay + remainSeconds;
                // Math.Abs of an integral value divided by an int is integer division, so
                // skippedDay is the number of whole days overrun (3,600 late gives 0, and 90,000
                // late gives 1).
                int skippedDay = Mathf.CeilToInt(Math.Abs(remainSeconds) / secondsOfDay);
                if (seconds < 0) {
		          seconds = secondsOfDay - (Math.Abs(remainSeconds) - secondsOfDay * skippedDay);
                }
                mDontShowSpecialEventPopupAgain.setValue(false);
                mDailyTimerTask.start(seconds);
                // The count rises by one per finish even when whole days were skipped; the event's
                // skipDay flag reports that case.
                dailyCheckinCount++;
                RGame.raiseEvent(new EndOfDayEvent{totalDay = dailyCheckinCount, skipDay =  skippedDay > 0});
            });
        }

        #region PROPERTIES

        public int bossKillCount
        {
            get { return mBossKillCount.getValue(); }
            set { mBossKillCount.setValue(value); }
        }

        public int dailyCheckinCount
        {
            get { return mDailyCheckinCount.getValue(); }
            // The private setter means only checkNewDay and the timer listener change this count.
            private set { mDailyCheckinCount.setValue(value); }
        }

        public bool pressedLike
        {
            get { return mPressedLike.getValue(); }
            set { mPressedLike.setValue(value); }
        }

        public float totalMoneyInvest
        {
            get { return mTotalMoneyInvest.getValue(); }
            private set { mTotalMoneyInvest.setValue(value); }
        }

        public string lastTimeShowStaterPack
        {
            get { return mLastTimeShowStarterPack.getValue(); }
            set { mLastTimeShowStarterPack.setValue(value); }
        }

        public string introHasPlayed
        {
            get { return mIntroHasPlayed.getValue(); }
            set { mIntroHasPlayed.setValue(value); }
        }

        public int lostCount
        {
            get { return mLostCount.getValue(); }
            set { mLostCount.setValue(value); }
        }

        public int totalOpenedChest
        {
            get { return mTotalOpenedChest.getValue(); }
            private set { mTotalOpenedChest.setValue(value); }
        }

        public bool reviewed
        {
            get { return mReviewed.getValue(); }
            set { mReviewed.setValue(value); }
        }

        public bool laterReview
        {
            get { return mReviewedLater.getValue(); }
            private set { mReviewedLater.setValue(value); }
        }

        public DateTime lastTimeShowReview
        {
            get
            {
                string str = mLastTimeShowReview.getValue();
                if (string.IsNullOrEmpty(str)) return DateTime.MinValue;
                // An empty string means never set and maps to DateTime.MinValue; otherwise the
                // string written by the setter's ToString is parsed back.
                return DateTime.Parse(str);
            }
            private set { mLastTimeShowReview.setValue(value.ToString()); }
        }

        public bool gotBonusGemFromSilo
        {
            get { return mGotBonusGemFromSilo.getValue(); }
            set { mGotBonusGemFromSilo.setValue(value); }
        }

        public bool syncedDatabaseToStorage
        {
            get { return mSyncedDatabaseToStorage.getValue(); }
            set { mSyncedDatabaseToStorage.setValue(value); }
        }

        public bool deletedFirebaseDatabase
        {
            get { return mDeletedFirebaseDatabase.getValue(); }
            set { mDeletedFirebaseDatabase.setValue(value); }
        }

        public DateTime lastTimeShowAdNotification
        {
            get
            {
                string str = mLastTimeShowAdNotification.getValue();
                if (string.IsNullOrEmpty(str)) return DateTime.MinValue;
                return DateTime.Parse(str);
            }
            set { mLastTimeShowAdNotification.setValue(value.ToString()); }
        }

        public bool sent3DayRetention
        {
            get { return mSent3DayRetention.getValue(); }
            set { mSent3DayRetention.setValue(value); }
        }

        public bool sent7DayRetention
        {
            get { return mSent7DayRetention.getValue(); }
            set { mSent7DayRetention.setValue(value); }
        }

        public bool sentStartTutorial
        {
            get { return mSentStartTutorial.getValue(); }
            set { mSentStartTutorial.setValue(value); }
        }
        
        public bool highlightSkinBtn
        {
            get { return mHightlightSkinBtn.getValue();}
            set { mHightlightSkinBtn.setValue(value); }
        }
        
        public bool dontShowSpecialEventPopupEvent
        {
            get { return mDontShowSpecialEventPopupAgain.getValue();}
            set { mDontShowSpecialEventPopupAgain.setValue(value); }
        }

        #endregion


        /// <summary>
        /// Does nothing while the daily timer runs. When it is idle, the count is incremented and a
        /// full 86,400-second day is started, and the event always reports skipDay as false.
        /// </summary>
        public void checkNewDay()
        {
            if (!mDailyTimerTask.isRunning())
            {
                gotBonusGemFromSilo = false;
                dailyCheckinCount++;
                mDailyTimerTask.start(secondsOfDay);
                mDontShowSpecialEventPopupAgain.setValue(false);
                RGame.raiseEvent(new EndOfDayEvent{totalDay = dailyCheckinCount, skipDay = false});
            }
        }

        public TimerTask getDailyTimerTask()
        {
            return mDailyTimerTask;
        }

        /// <summary>
        /// The timer is saved right after restarting so the new deadline is stored at once.
        /// </summary>
        public void setDailyTimerDuration(long value)
        {
            mDailyTimerTask.start(value);
            mDailyTimerTask.save();
        }

        /// <summary>
        /// Returns true when there is no parsable timestamp or more than 300 seconds have passed,
        /// and in that case stamps the current UTC time. Example: a check 240 seconds after the
        /// last one returns false and leaves the stamp unchanged.
        /// </summary>
        public bool checkLastTimeCheckingOfflineGold()
        {
            string str = mLastTimeCheckOffilneGold.getValue();
            DateTime date = DateTime.MinValue;
            bool isEarnGold = true;
            if (!string.IsNullOrEmpty(str) && DateTime.TryParse(str,out date))
            {
                var totalSeconds = (DateTime.UtcNow - date).TotalSeconds;
                // The comparison is strict: exactly 300 seconds still returns false.
                if (totalSeconds > 60*5) // 5 minutes
                {
                    isEarnGold = true;
                }
                else
                {
                    isEarnGold = false;
                }
            }
            if (isEarnGold)
            {
                mLastTimeCheckOffilneGold.setValue(DateTime.UtcNow.ToString());
            }
            return isEarnGold;
        }

        public void saveLastTimeCheckingOfflineGold()
        {
            // Stamps the time unconditionally, without the five-minute test.
            mLastTimeCheckOffilneGold.setValue(DateTime.UtcNow.ToString());
        }

        public long getRemainSecondsOfDay()
        {
            return mDailyTimerTask.getRemainSeconds();
        }

        public void addIntroToPlayedList(int pIntro, int pGameMode)
        {
            // An entry has the form mode.intro; game mode 2 and intro 5 give "2.5".
            var s = string.Format("{0}.{1}", pGameMode, pIntro);
            var introPlayedList = mIntroHasPlayed.getValue();
            if (!introPlayedList.Contains(s))
            {
                // The stored list starts empty, so the first add turns "" into "|2.5".
                introPlayedList += "|" + s;
                mIntroHasPlayed.setValue(introPlayedList);
            }
        }

        public bool IsIntroHasPlayed(int pIntro, int pGameMode)
        {
            var s = string.Format("{0}.{1}", pGameMode, pIntro);
            var introPlayedList = mIntroHasPlayed.getValue();
            return introPlayedList.Contains(s);
        }

        public bool ShouldShowReivew()
        {
            // Without a server connection the prompt is never offered.
            if (!RServer.connected) return false;
            if (reviewed) return false;
            if (laterReview)
            {
                // After ReviewLater, the prompt returns once the UTC day-of-month differs from the
                // stored one. laterReview is cleared at that point, so later calls go straight to
                // true.
                var lastDay = lastTimeShowReview.Day;
                var now = DateTime.UtcNow;
                var currentDay = now.Day;
                if (lastDay != currentDay)
                {
                    laterReview = false;
                    return true;
                }
                return false;
            }
            return true;
        }

        public void ReviewLater()
        {
            laterReview = true;
            // Both setters are private, so this is the only path that sets the later flag and its
            // timestamp.
            lastTimeShowReview = DateTime.UtcNow;
        }

        public void trackOpenChest(int pAmount)
        {
            // There is no range check; a negative amount lowers the total.
            totalOpenedChest += pAmount;
        }

        public void trackTotalInvestment(float pAmount)
        {
            totalMoneyInvest += pAmount;
        }
    }
}
