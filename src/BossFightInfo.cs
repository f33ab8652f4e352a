/*
 * Keeps the saved progress of one boss fight: whether it is unlocked, the remaining HP as a
 * string, the stage index, the win count, the stages whose reward waits to be collected, a
 * countdown timer, the highest stage passed and the stage the run started at. Fighting code calls
 * startFighting, then addDamageReceived and onHpBarEmpty as stages fall, and refreshBossData
 * pushes the current stage's HP and attack into the CharacterData. For bosses that are not world
 * bosses, the timer fires every RESET_SECONDS and calls resetBoss, which wipes the run and folds
 * its progress into the highest stage passed. Rewards come from this instance's copy of the
 * manager's reward with id 0, rescaled in postLoad by the start stage, and collectReward pays them
 * out.
 */
using ralderix;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
	public class BossFightInfo : DataGroup
	{
		/// <summary>
		/// One day in seconds, used as the reset timer's period.
		/// </summary>
		private const int RESET_SECONDS = 3600 * 24;

		/// <summary>
		/// Keys given to addData for each saved child value of this group.
		/// </summary>
		private const int ID_UNLOCKED = 0;
		private const int ID_REMAIN_HP = 1;
		private const int ID_WIN_COUNT = 2;
		private const int ID_STAGE_INDEX = 3;
		private const int ID_REWARD = 4;
		private const int ID_COOL_DOWN = 5;
        private const int ID_MAX_STAGE_REACHED = 6;
        private const int ID_START_FIGHTING_STAGE = 7;
        private const int ID_TOTAL_DMG_RECIEVED = 8;

		private BoolData mUnlocked;
		private StringData mRemainBossHp;
		private IntegerData mWinCount;
        private IntegerData mStageIndex;
        private IntArrayString mReceivedReward;
        private TimerTask mCooldownTask;
        private IntegerData mMaxStagePassed;
        private IntegerData mStartFightingStage;

        private CharacterData mCharacterData;
        private BossFightManager mBossFightManager;
		/// <summary>
		/// Holds the HP value that resetBoss cleared, so calcTotalDamage can still total the
		/// finished run. It is a plain field rather than saved data, so it is null after a load,
		/// and getLastRemainBossHp then falls back to the saved value.
		/// </summary>
		private string mLastBossHpBeforeReset;
		/// <summary>
		/// Set by refreshBossData to 5% of the current stage's HP. cheatReceiveDamage compares
		/// against it, so refreshBossData has to run first.
		/// </summary>
		private BigNumberAlpha mMaxDamageCanReceived;
        private BossReward mWinReward;

        /// <summary>
        /// Starts at -1, so the first updateBossInfo recomputes boss stats unless the start stage
        /// is itself -1.
        /// </summary>
        private int mLastUpdateBossInfoStage = -1;

        /// <summary>
        /// Saved string form of totalDmgRecieved. save, startFighting and resetBoss write it, and
        /// postLoad reads it back.
        /// </summary>
        private StringData mTotalDmgRecieved;
		public BossFightInfo(int pId, BossFightManager pManager, CharacterData pCharacterData) : base(pId)
		{
			// The starting unlock value comes from the character.
			mUnlocked = addData(BoolData.create(ID_UNLOCKED, pCharacterData.isUnlocked()));
			mRemainBossHp = addData(StringData.create(ID_REMAIN_HP));
			mWinCount = addData(IntegerData.create(ID_WIN_COUNT));
            mStageIndex = addData(IntegerData.create(ID_STAGE_INDEX));
            mReceivedReward = addData(IntArrayString.create(ID_REWARD));
            mCooldownTask = addData(TimerTask.createTask(ID_COOL_DOWN));
            mMaxStagePassed = addData(IntegerData.create(ID_MAX_STAGE_REACHED));
            // -1 means no start stage is recorded yet, and updateBossInfo then fills it in.
            mStartFightingStage = addData(IntegerData.create(ID_START_FIGHTING_STAGE, -1));
            mTotalDmgRecieved = addData(StringData.create(ID_TOTAL_DMG_RECIEVED, string.Empty));

            // Only bosses that are not world bosses reset on the timer. When the timer finishes,
            // the listener gets the seconds still remaining and derives the next period from them.
            // If that value is zero or less, a full day is used instead.
            if (!pCharacterData.isWorldBoss())      // DailyBoss
			{
				mCooldownTask.setTaskFinishListener((task, secondsRemain) =>
				{
					var modSeconds = Utils.calcModSeconds(RESET_SECONDS, secondsRemain);
					resetBoss();
					mCooldownTask.start(modSeconds.Value <= 0 ? RESET_SECONDS : modSeconds.Value);
				});
			}

			mCharacterData = pCharacterData;
			mBossFightManager = pManager;
            // deepCopy builds new lists of new RewardWillShow objects, so calcReward's rewriting
            // of amounts changes only this copy.
            mWinReward = mBossFightManager.getRewardById(0).deepCopy();
		}

        /// <summary>
        /// Damage taken since the last startFighting. It stays null until that call, so
        /// addDamageReceived needs startFighting first.
        /// </summary>
        public BigNumberAlpha sessionDmgReceived
        {
            get;
            set;
        }

        /// <summary>
        /// Damage taken across the whole run, until resetBoss replaces it with a new zero value.
        /// </summary>
        public BigNumberAlpha totalDmgRecieved
        {
            get;
            set;
        }

        /// <summary>
        /// Copies the running total into its string child before the base save writes the children.
        /// </summary>
        public override void save()
        {
            mTotalDmgRecieved.setValue(totalDmgRecieved.ToString());

            base.save();
        }

		/// <summary>
		/// Clears the session damage and stores the run total. It then passes the world-boss flag
		/// as the force flag, so world bosses re-read the start stage from the player's current
		/// highest stage on every fight. Daily bosses keep their stored start stage until a reset.
		/// </summary>
		public void startFighting()
		{
            sessionDmgReceived = new BigNumberAlpha();

            mTotalDmgRecieved.setValue(totalDmgRecieved.ToString());

            updateBossInfo(getCharacterData().isWorldBoss());
        }

		/// <summary>
		/// Ends a run. If any win has been counted, mMaxStagePassed becomes -1, which makes
		/// BossReward.getRewardList return the next-win list. Otherwise it keeps the higher of
		/// itself and the reached stage. Example: no wins, max 3, stage 7 gives max 7.
		/// </summary>
		public void resetBoss()
		{
            mStartFightingStage.setValue(-1);
            if (mWinCount.getValue() > 0)
            {
                mMaxStagePassed.setValue(-1);
            }
            else if (mMaxStagePassed.getValue() < mStageIndex.getValue())
            {
                mMaxStagePassed.setValue(mStageIndex.getValue());
            }
			mStageIndex.setValue(0);
			// Kept so calcTotalDamage can still total the run being cleared.
			mLastBossHpBeforeReset = mRemainBossHp.getValue();
			// An empty HP value means no fight has started, and both percentage methods report 100
			// for it.
			mRemainBossHp.setValue(string.Empty);
            mReceivedReward.clearValue();

            mTotalDmgRecieved.setValue(string.Empty);
            totalDmgRecieved = new BigNumberAlpha();

            // Writes the cleared state at once.
            save();
		}

		public void addDamageReceived(BigNumberAlpha pDamage)
		{
			sessionDmgReceived.Add(pDamage);
			totalDmgRecieved.Add(pDamage);
		}

		public void setRemainBossHp(string pHp)
		{
			// Also updates the copy that getLastRemainBossHp returns, so that copy follows the
			// live value after each update.
			mLastBossHpBeforeReset = pHp;
			mRemainBossHp.setValue(pHp);
		}

		public string getRemainBossHp()
		{
			return mRemainBossHp.getValue();
		}

		public string getLastRemainBossHp()
		{
			return mLastBossHpBeforeReset != null ? mLastBossHpBeforeReset : getRemainBossHp();
		}

		public CharacterData getCharacterData()
		{
			return mCharacterData;
		}

		public bool isUnlocked()
		{
			return mUnlocked.getValue();
		}

		public int getStageIndex()
		{
            return mStageIndex.getValue();
		}

		/// <summary>
		/// The integer division already floors, so 12 remaining stages gives 2.
		/// </summary>
		public int getRemainStageDisplay()
		{
			return MathUtils.floorToInt(getRemainStage() / 5);
		}

		public string getCurrentStageInfo()
		{
			// Gives the position inside a group of five. Example: 24 remaining stages gives
			// (25-24-1)%5+1 = 1, shown as "1/5", and 20 remaining gives "5/5".
			var display = (25 - getRemainStage() - 1) % 5 + 1;
			return Utils.formatString("{0}/{1}", display, 5);
		}

		public int getRemainStage()
		{
			// Counts the stages left after the current one, which is zero on the last stage.
			return getCharacterData().getMaxBossStage() - getStageIndex();
		}

		public int getWinCount()
		{
			return mWinCount.getValue();
		}

        /// <summary>
        /// Only bosses that are not world bosses have stage rewards. The lookup passes
        /// mMaxStagePassed, so stages already passed are matched against next-win amounts.
        /// </summary>
        public bool hasReward(int pStageIndex)
        {
            if (!mCharacterData.isWorldBoss())
            {
                var reward = mWinReward;

                if (reward.hasReward(pStageIndex, mMaxStagePassed.getValue()))
                {
                    return true;
                }
            }
            return false;
        }

        public List<RewardWillShow> getAllRewards()
        {
            var reward = mWinReward;
            return reward.getRewardList(mMaxStagePassed.getValue());
        }

        /// <summary>
        /// Called when a stage's HP runs out. It queues that stage's reward if there is one, then
        /// moves to the next stage and returns true. On the last stage (index equal to
        /// getMaxBossStage) it counts a win instead, keeps the index and returns false. Both paths
        /// save.
        /// </summary>
        public bool onHpBarEmpty()
        {
            if (hasReward(getStageIndex()))
            {
                mReceivedReward.addValue(getStageIndex());
            }

			if (getStageIndex() < getCharacterData().getMaxBossStage())
			{
				mStageIndex.setValue(getStageIndex() + 1);
                save();
				return true;
			}
			else
			{
				mWinCount.addValue(1);
                save();
				return false;
			}
		}

		/// <summary>
		/// Sets the character to level 1 with the current stage's HP and first attack damage. It
		/// also sets the per-hit damage ceiling to 5% of that HP, so HP 2000 gives 100.
		/// </summary>
		public void refreshBossData()
		{
			var character = getCharacterData();
			character.setLevel(1);
			var newBossHp = character.getBossHP(getStageIndex());
			character.setHp(newBossHp);

			character.getAttackAbility()[0].setDamage(character.getBossAtk(getStageIndex()));

			mMaxDamageCanReceived = BigNumberAlpha.Create(5).Multiply(newBossHp).Divide(BigNumberAlpha.OneHundred);
		}

		/// <summary>
		/// Gives the remaining HP of the whole run as a percent, with each of getMaxBossStage()+1
		/// stages taking an equal share. Example: max stage 4, stage 1, half its HP left. The share
		/// is 20, the untouched later stages give 3*20 = 60, and 50*20/100 = 10 is added, for 70.
		/// </summary>
		public float calcGlobalRemainHpPercentage()
		{
			var remainHp = getRemainBossHp();

			// An empty value means nothing has been fought yet, and "0" means the last stage was
			// beaten.
			if (remainHp.Length <= 0)
			{
				return 100f;
			}
			else if (remainHp == "0")
			{
				return 0f;
			}
			else
			{
				var character = getCharacterData();
				var stageIndex = getStageIndex();

				var progressPerStage = 100f / (character.getMaxBossStage() + 1);
				var currentProgress = (character.getMaxBossStage() - stageIndex) * progressPerStage;

				var hp = getCharacterData().getBossHP(getStageIndex());
				// Gives the current stage's HP percent as an integer, never below 0.
				var currentHpPercentage = MathUtils.max(0, ((BigNumberAlpha.Create(remainHp) * 100f) / hp).ToInt());

				return currentProgress + currentHpPercentage * progressPerStage / 100f;
			}
		}

		public float calcCurrentHpPercentage()
		{
			var remainHp = getRemainBossHp();

			if (remainHp.Length <= 0)
			{
				return 100f;
			}
			else if (remainHp == "0")
			{
				return 0f;
			}
			else
			{
				var hp = getCharacterData().getBossHP(getStageIndex());
				return MathUtils.max(0, ((BigNumberAlpha.Create(remainHp) * 100f) / hp).ToInt());
			}
		}

		/// <summary>
		/// Once the remaining HP is "0", no further fight is allowed until resetBoss clears it.
		/// </summary>
		public bool isCanFight()
		{
			return isUnlocked() && getRemainBossHp() != "0";
		}

        /// <summary>
        /// Overload without a stage. It is true while any reached stage still has a reward queued.
        /// </summary>
        public bool hasReward()
        {
            return mReceivedReward.getTotalValues() > 0;
        }

        /// <summary>
        /// Pays out the queued stages. Each non-negative stage is looked up with mMaxStagePassed
        /// and collected through LogicGeneral, and the highest paid stage is logged as an event.
        /// Each result is then passed to the second collectRewards overload. The queue is cleared
        /// even when no lookup succeeds, and null is returned when nothing was paid.
        /// </summary>
        public List<RewardWillShow> collectReward()
        {
            var stage = -1;
            if (hasReward())
            {
                var reward = mWinReward;
                var listStages = mReceivedReward.listValues();
                var retVal = new List<RewardWillShow>();

                for (int i = 0; i < listStages.Count; i++)
                {
                    var stageValue = listStages[i];
                    if (stageValue >= 0)
                    {
                        var rewardOfStage = reward.getRewardByStage(stageValue, mMaxStagePassed.getValue());

                        if (rewardOfStage != null)
                        {
                            var collectedReward = LogicGeneral.collectRewards(rewardOfStage.rewardType, rewardOfStage.rewardAmount, rewardOfStage.rewardId, true, null, false, true);
                            if(collectedReward != null)
                            {
                                retVal.Add(collectedReward);
                                if(stage < stageValue)
                                {
                                    stage = stageValue;
                                }
                            }
                        }
                    }
                }
                mReceivedReward.clearValue();

                var len = retVal.Count;
                if (len > 0)
                {
                    if(stage > -1)
                    {
                        RFirebaseManager.LogEvent("reward_big_boss", "stage", stage.ToString(), false);
                    }
                    for (int i = 0; i < len; i++)
                    {
                        LogicGeneral.collectRewards(retVal[i], true);
                    }
                    return retVal;
                }
            }
            return null;
        }

        /// <summary>
        /// Derives the damage dealt in the last run from HP values. An empty value gives nothing,
        /// and "0" gives the sum of every stage's HP. Otherwise it adds up the cleared stages plus
        /// the damage done to the current one. Example: stage 2, HPs 100/200/300, 120 left gives
        /// 100+200+(300-120) = 480.
        /// </summary>
        public BigNumberAlpha calcTotalDamage()
        {
            var remainHp = getLastRemainBossHp();
            if (remainHp.Length <= 0)
            {
				return new BigNumberAlpha();
            }
            else if (remainHp == "0")
            {
                var character = getCharacterData();
                var maxStage = character.getMaxBossStage();
                var totalDmg = new BigNumberAlpha();
                for (int i = 0; i <= maxStage; i++)
                {
                    totalDmg.Add(character.getBossHP(i));
                }
                return totalDmg;
            }
            else
            {
                var character = getCharacterData();
                var currentStage = getStageIndex();

                var totalDmg = character.getBossHP(currentStage) - BigNumberAlpha.Create(remainHp);
                for (int i = 0; i < currentStage; i++)
                {
                    totalDmg.Add(character.getBossHP(i));
                }

                return totalDmg;
            }
        }

        /// <summary>
        /// Starts the reset timer only if it is not already running.
        /// </summary>
        public void unlock()
        {
            mUnlocked.setValue(true);

            if (!mCooldownTask.isRunning())
            {
                mCooldownTask.start(RESET_SECONDS);
            }
        }

		public long getSecondsTilReset()
		{
			return mCooldownTask.getRemainSeconds();
		}

		/// <summary>
		/// After a load, this recomputes boss stats if a run is in progress and lowers a saved HP
		/// above the current stage's full HP down to that full HP. It also makes sure an unlocked
		/// boss has a running timer, rebuilds the scaled reward copy and restores the run's damage
		/// total.
		/// </summary>
		public override void postLoad()
		{
			base.postLoad();
			var lastBossHp = mRemainBossHp.getValue();
			if (lastBossHp.Length > 0)
			{
				updateBossInfo();
			}

			if (lastBossHp.Length > 0 && lastBossHp != "0")
			{
				var hp = getCharacterData().getBossHP(getStageIndex());
				if (BigNumberAlpha.Create(lastBossHp).CompareTo(hp) > 0)
				{
					mRemainBossHp.setValue(hp.ToString());
				}
			}

            if (isUnlocked() && !mCooldownTask.isRunning())
            {
                mCooldownTask.start(RESET_SECONDS);
            }

            // The constructor always sets mWinReward. This replaces it with a fresh copy scaled by
            // the saved start stage, and a start stage of -1 gives a factor of 0.9.
            if(mWinReward != null)
            {
                mWinReward = mBossFightManager.getRewardById(0).deepCopy();
                mWinReward.calcReward(mStartFightingStage.getValue());
            }

            var dmg = mTotalDmgRecieved.getValue();
            totalDmgRecieved = new BigNumberAlpha(dmg);
        }

        public void reset()
        {
            mCooldownTask.markFinished();
        }

        /// <summary>
        /// The first time, or on every call when forced, this records the player's current highest
        /// stage as the start stage. Boss stats are recomputed only when that stage differs from
        /// the one last used by this instance.
        /// </summary>
        private void updateBossInfo(bool pAnyway = false)
        {
            var startFighting = mStartFightingStage.getValue();
            if (startFighting < 0 || pAnyway)
            {
                startFighting = GameData.getInstance().getGamePlayGroup().highestStage;
                mStartFightingStage.setValue(startFighting);
            }

			if (mLastUpdateBossInfoStage != startFighting)
			{
				mLastUpdateBossInfoStage = startFighting;
				mCharacterData.calcBossInfo(startFighting);
			}
        }

        /// <summary>
        /// A hit above mMaxDamageCanReceived is replaced by a random 2.5% to 7.5% of the current
        /// stage's HP, and smaller hits pass through unchanged. Example: stage HP 1000 gives a
        /// ceiling of 50, so a hit of 80 becomes something between 25 and 75.
        /// </summary>
        public BigNumberAlpha cheatReceiveDamage(BigNumberAlpha pDamage)
        {
			if (pDamage.CompareTo(mMaxDamageCanReceived) > 0)
			{
				var hp = getCharacterData().getBossHP(getStageIndex());
				var percentage = MathUtils.random(2.5f, 7.5f);
				return BigNumberAlpha.Create(percentage).Multiply(hp).Divide(BigNumberAlpha.OneHundred);
			}
			return pDamage;
        }
    }
}
