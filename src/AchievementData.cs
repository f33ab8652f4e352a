/*
 * Defines three kinds of claimable objectives that share one persisted finished flag: plain
 * objectives, tiered achievements and stage milestones. Plain parse classes are copied into them
 * by the static create methods. A claim collects the reward, advances or finishes the objective,
 * saves the changed values, asks the ObjectiveGroup held by GameData to recheck what is claimable,
 * and then fires onProgressChanged so listeners refresh. Achievements track an integer count, or
 * for id 12 a big gold amount kept as a string, against a target that grows per tier until max.
 * Milestones compare the reached stage with their own stage and link to the previous milestone
 * after load.
 */
using System;
using ralderix;

namespace IdleDefense
{
  /// <summary>
  /// Base objective with a single finished flag. Subclasses override the progress, target and
  /// reward hooks, and the defaults here describe a one-step objective with target 1 and no next
  /// tier.
  /// </summary>
  public class ObjectiveData : DataGroup
  {
    public const int ACH_BATTLE_WON = ID.ID_ACHI_KILL_ENEMIES;
    public const int ACH_WB_KILLED = ID.ID_ACHI_KILL_BOSSES;
    public const int OBJ_WB_KILLED = ID.ID_DAILY_Q_KILL_BOSSES;
    public delegate void OnProgressChangedDelegate();
    /// <summary>
    /// Invoked with no arguments after each claim, reset or progress change. Null means no
    /// listener, and every call site checks for it.
    /// </summary>
    public OnProgressChangedDelegate onProgressChanged;

    public string name;
    public string description;
    public int rewardType;
    public int rewardAmount;
    public int rewardId;

    /// <summary>
    /// Registered under key 0 of this group; AchievementData adds its own values under keys 1 to 4
    /// and 6.
    /// </summary>
    protected BoolData mFinished;

    public ObjectiveData(int pId)
        : base(pId)
    {
      mFinished = addData(BoolData.create(0, false));
    }

    /// <summary>
    /// Fetched from the GameData singleton on each access, so it is whatever group is current at
    /// call time.
    /// </summary>
    protected ObjectiveGroup mObjectiveGroup
    {
      get { return GameData.getInstance().objectiveGroup; }
    }

    public virtual string getName()
    {
      return name;
    }

    public virtual string getDescription()
    {
      return description;
    }

    public virtual float getCurrentProgress()
    {
      return 0;
    }

    public virtual string getCurrentProgressText()
    {
      return string.Empty;
    }

    public virtual bool isFinished()
    {
      return mFinished.getValue();
    }

    /// <summary>
    /// Returns early once finished, so a second claim grants nothing. The reward is collected
    /// before the flag is set and saved, and the group rechecks claimable objectives before
    /// listeners are told.
    /// </summary>
    public virtual void claim()
    {
      if (isFinished())
        return;
      LogicGeneral.collectRewardsFixedFX(rewardType, getRewardAmount(), rewardId, false);
      mFinished.setValue(true);
      mFinished.save();
      mObjectiveGroup.checkClaimableObjective();
      if (onProgressChanged != null)
        onProgressChanged();
    }

    /// <summary>
    /// Clears the finished flag and saves the whole group. pAllCount is not read here and only
    /// matters to overrides.
    /// </summary>
    public virtual void reset(bool pAllCount)
    {
      mFinished.setValue(false);
      save();
      if (onProgressChanged != null)
        onProgressChanged();
    }

    internal virtual bool hasNextTarget()
    {
      return false;
    }

    internal virtual int getRewardAmount()
    {
      return rewardAmount;
    }

    internal virtual int getCurrentTarget()
    {
      return 1;
    }

    internal virtual bool shouldDisplay()
    {
      return true;
    }

    /// <summary>
    /// Lets other objects, such as a milestone whose predecessor was just claimed, push a refresh
    /// to this objective's listeners.
    /// </summary>
    internal void raiseEvent()
    {
      if (onProgressChanged != null)
        onProgressChanged();
    }
  }

  /// <summary>
  /// Serializable shape of one achievement row. create copies it field by field and takes storeId
  /// from GoogleID; iOSID is not read there.
  /// </summary>
  [System.Serializable]
  public class AchievementDataParse
  {
    public int id;
    public string name;
    public string description;
    public int rewardType;
    public int rewardAmount;
    public int rewardId;
    public int rewardGrow;
    public string rewardGrowType;
    public bool shouldReset;
    public int count;
    public int grow;
    public string type;
    public int max;
    public int Rank;
    public string GoogleID;
    public string iOSID;
  }

  /// <summary>
  /// Tiered achievement: each claim pays the current tier's reward and moves mCurrentTarget up by
  /// one. It finishes only when the tier passes max. With shouldReset, the amount needed for the
  /// claimed tier is subtracted, so any surplus carries into the next tier.
  /// </summary>
  public class AchievementData : ObjectiveData
  {
    public bool shouldReset;
    public int count;
    public int grow;
    public string type;
    public int max;
    public int rank;
    public string storeId;
    public int rewardGrow;
    public string rewardGrowType;

    IntegerData mCurrentCount;
    IntegerData mCurrentTarget;
    StringData mCurrentGoldCountStr;
    /// <summary>
    /// Working copy of the gold total for id 12. It is not registered with addData, so every change
    /// is mirrored into mCurrentGoldCountStr, which postLoad parses back.
    /// </summary>
    BigNumberAlpha mCurrentGoldCount;
    BoolData mAchievementUnlockedPosted;
    BoolData mRecheckAchievement;

    public AchievementData(int pId)
      : base(pId)
    {
      mCurrentCount = addData(IntegerData.create(1, 0));
      // The tier starts at 1, which is why the growth formulas use currentTaget - 1 as multiplier
      // or exponent.
      mCurrentTarget = addData(IntegerData.create(2, 1));
      mCurrentGoldCountStr = addData(StringData.create(3, "0"));
      mAchievementUnlockedPosted = addData(BoolData.create(4, false));
      mRecheckAchievement = addData(BoolData.create(6, false));

      mCurrentGoldCount = new BigNumberAlpha();
    }

    public int currentCount
    {
      get { return mCurrentCount.getValue(); }
    }

    public int currentTaget
    {
      get { return mCurrentTarget.getValue(); }
    }

    public bool achievementPosted
    {
      get { return mAchievementUnlockedPosted.getValue(); }
      private set { mAchievementUnlockedPosted.setValue(value); }
    }

    public bool recheckAchievement
    {
      get { return mRecheckAchievement.getValue(); }
      private set { mRecheckAchievement.setValue(value); }
    }

    public bool shouldAdd
    {
      get { return type == "add"; }
    }

    public bool shouldMultiply
    {
      get { return type == "multiply"; }
    }

    public bool shouldAddReward
    {
      get { return rewardGrowType == "add"; }
    }

    public bool shouldMultiplyReward
    {
      get { return rewardGrowType == "multiply"; }
    }

    /// <summary>
    /// Count needed for the current tier. Example with count 10 and grow 5: add at tier 3 gives 10
    /// + 5 × 2 = 20. Multiply with grow 2 at tier 3 gives 10 × 2² = 40. When grow is 0 or below
    /// while tiers remain, count itself is returned. The float result is truncated to int.
    /// </summary>
    public int getNextTarget()
    {
      float result = count;
      if (grow > 0 && hasNextTarget())
      {
        if (shouldAdd)
        {
          result = currentTaget == 1 ? count : count + (grow * (currentTaget - 1));
        }
        else if (shouldMultiply)
        {
          result = count * UnityEngine.Mathf.Pow(grow, currentTaget - 1);
        }
      }
      else if (!hasNextTarget())
      {
        if (shouldAdd)
        {
          result = count + (max - 1) * grow;
        }
        else if (shouldMultiply)
        {
          result = count * UnityEngine.Mathf.Pow(grow, max - 1);
        }
      }

      return (int)result;
    }

    /// <summary>
    /// Big-number counterpart of getNextTarget, used for id 12. Unlike getNextTarget, any type
    /// other than add takes the power formula.
    /// </summary>
    public BigNumberAlpha getNextGoldTarget()
    {
      BigNumberAlpha result = LogicGeneral.CreateUnit_AA(1);
      if (grow > 0 && hasNextTarget())
      {
        if (shouldAdd)
        {
          result = currentTaget == 1 ? LogicGeneral.CreateUnit_AA(count) : LogicGeneral.CreateUnit_AA(count) + ((float)grow * LogicGeneral.CreateUnit_AA(currentTaget - 1));
        }
        else
        {
          result = LogicGeneral.CreateUnit_AA(count) * LogicGeneral.CreateUnit_AA(grow).Pow(currentTaget - 1);
        }
      }
      else if (!hasNextTarget())
      {
        if (shouldAdd)
        {
          result = LogicGeneral.CreateUnit_AA(count) + LogicGeneral.CreateUnit_AA(max - 1) * LogicGeneral.CreateUnit_AA(grow);
        }
        else
          result = LogicGeneral.CreateUnit_AA(count) * LogicGeneral.CreateUnit_AA(grow).Pow(max - 1);
      }

      return result;
    }

    /// <summary>
    /// Id 12 works on the gold total and every other id on the integer count. Both the subtraction
    /// and the reward use the tier before mCurrentTarget is incremented: with target 20 and count
    /// 27, shouldReset leaves 7. The objective finishes only after the tier moves beyond max, so
    /// max claims are possible in all.
    /// </summary>
    public override void claim()
    {
      if (isFinished())
        return;
      if (getId() != 12)
      {
        if (shouldReset)
        {
          mCurrentCount.addValue(-getNextTarget());
          mCurrentCount.save();
        }
      }
      else if (shouldReset)
      {
        mCurrentGoldCount.Subtract(getNextGoldTarget());
        mCurrentGoldCountStr.setValue(mCurrentGoldCount.GetString(true));
        mCurrentGoldCountStr.save();
      }
      LogicGeneral.collectRewardsFixedFX(rewardType, getRewardAmount(), rewardId, false);
      mCurrentTarget.addValue(1);
      mCurrentTarget.save();
      if (currentTaget > max)
      {
        mFinished.setValue(true);
        mFinished.save();
      }

      // Rechecks achievements with -1, then recounts claimables, then posts to the platform in
      // case the new tier passes rank.
      mObjectiveGroup.checkAchievements(-1);
      mObjectiveGroup.checkClaimableObjective();

      checkAndUnlockAchievement();

      if (onProgressChanged != null)
        onProgressChanged();
    }

    /// <summary>
    /// Ids 9, 10 and 11 use fixed goals of 5, 3 and 2 that ignore the tier formula. For id 12 the
    /// ratio is clamped at 1. The general case divides the count by getNextTarget without clamping,
    /// so a surplus count can give values above 1.
    /// </summary>
    public override float getCurrentProgress()
    {
      if (getId() == 9)
      {
        return currentCount / 5f;
      }
      else if (getId() == 10)
      {
        return currentCount / 3f;
      }
      else if (getId() == 11)
      {
        return currentCount / 2f;
      }
      else if (getId() == 12)
      {
        BigNumberAlpha target = getNextGoldTarget();
        BigNumberAlpha p = mCurrentGoldCount / target;
        // The division is done a second time for the readable value; p is only used for the
        // comparison.
        return p.CompareTo(1f) >= 0 ? 1 : (mCurrentGoldCount / target).readableValue;
      }
      return (float)currentCount / (float)(getNextTarget());
    }

    /// <summary>
    /// Uses the same special ids as getCurrentProgress, but the shown current value is capped at
    /// the goal, so 7 of 5 displays as 5/5.
    /// </summary>
    public override string getCurrentProgressText()
    {
      if (getId() == 9)
      {
        return string.Format("{0}/{1}", currentCount > 5 ? 5 : currentCount, 5);
      }
      else if (getId() == 10)
      {
        return string.Format("{0}/{1}", currentCount > 3 ? 3 : currentCount, 3);
      }
      else if (getId() == 11)
      {
        return string.Format("{0}/{1}", currentCount > 2 ? 2 : currentCount, 2);
      }
      else if (getId() == 12)
      {
        BigNumberAlpha max = getNextGoldTarget();
        BigNumberAlpha current = mCurrentGoldCount.CompareTo(max) > 0 ? max : mCurrentGoldCount;
        return string.Format("{0}/{1}", current.GetKKKString(), getNextGoldTarget().GetKKKString());
      }
      int target = getNextTarget();
      int current_Count = currentCount > target ? target : currentCount;
      return string.Format("{0}/{1}", LogicGeneral.formatUnit(current_Count.ToString(), 3), LogicGeneral.formatUnit(getNextTarget().ToString(), 3));
    }

    public override string getName()
    {
      return name;
    }

    /// <summary>
    /// The description is a format string whose {0} receives the formatted target. A null or empty
    /// description yields an empty string.
    /// </summary>
    public override string getDescription()
    {
      if (getId() == 12)
      {
        if (!string.IsNullOrEmpty(description))
          return string.Format(description, getNextGoldTarget().GetKKKString());
      }
      else if (!string.IsNullOrEmpty(description))
        return string.Format(description, LogicGeneral.formatUnit(getNextTarget().ToString(), 3));

      return string.Empty;
    }

    /// <summary>
    /// The value may be negative; the count is saved at once and not clamped.
    /// </summary>
    public void addCount(int value)
    {
      mCurrentCount.addValue(value);
      mCurrentCount.save();
      if (onProgressChanged != null)
        onProgressChanged();
    }

    public void addGoldCount(BigNumberAlpha gold)
    {
      mCurrentGoldCount.Add(gold);
      mCurrentGoldCountStr.setValue(mCurrentGoldCount.GetString(true));
      mCurrentGoldCountStr.save();
      if (onProgressChanged != null)
        onProgressChanged();
    }

    public void setCount(int value)
    {
      mCurrentCount.setValue(value);
      mCurrentCount.save();
      if (onProgressChanged != null)
        onProgressChanged();
    }

    /// <summary>
    /// The gold number is rebuilt from its saved string before anything reads it. Then the base
    /// load hook runs and a pending platform unlock is retried.
    /// </summary>
    public override void postLoad()
    {
      mCurrentGoldCount = new BigNumberAlpha(mCurrentGoldCountStr.getValue());
      base.postLoad();
      checkAndUnlockAchievement();
    }

    /// <summary>
    /// True while tiers remain: with max 4, tiers 1 to 3 have a next target and tier 4 does not.
    /// </summary>
    internal override bool hasNextTarget()
    {
      return currentTaget < max;
    }

    /// <summary>
    /// Mirrors getNextTarget for the reward. Example with rewardAmount 100 and rewardGrow 2:
    /// multiply at tier 3 gives 100 × 2² = 400, and add at tier 3 gives 100 + 2 × 2 = 104. In the
    /// final-tier multiply case the power is truncated to int before it multiplies.
    /// </summary>
    internal override int getRewardAmount()
    {
      float result = rewardAmount;
      if (rewardGrow > 0 && hasNextTarget())
      {
        if (shouldAddReward)
        {
          result = currentTaget == 1 ? rewardAmount : rewardAmount + ((currentTaget - 1) * rewardGrow);
        }
        else if (shouldMultiplyReward)
        {
          result = currentTaget == 1 ? rewardAmount : rewardAmount * UnityEngine.Mathf.Pow(rewardGrow, currentTaget - 1);
        }
      }
      else if (!hasNextTarget())
      {
        if (shouldAddReward)
        {
          result = rewardAmount + (max - 1) * rewardGrow;
        }
        else if (shouldMultiplyReward)
        {
          result = rewardAmount * (int)UnityEngine.Mathf.Pow(rewardGrow, max - 1);
        }
      }
      return (int)result;
    }

    /// <summary>
    /// The tier goes back to 1 on every reset, but the count is zeroed only when pAllCount is true.
    /// The gold total is left as it is either way.
    /// </summary>
    public override void reset(bool pAllCount)
    {
      base.reset(pAllCount);
      mCurrentTarget.setValue(1);
      mCurrentTarget.save();
      if (pAllCount)
      {
        mCurrentCount.setValue(0);
        save();
      }
    }

    /// <summary>
    /// Caps the tier at max, since after the last claim mCurrentTarget sits at max + 1.
    /// </summary>
    internal override int getCurrentTarget()
    {
      return currentTaget > max ? max : currentTaget;
    }

    public static AchievementData create(AchievementDataParse fromData)
    {
      AchievementData newData = new AchievementData(fromData.id);
      newData.name = fromData.name;
      newData.description = fromData.description;
      newData.count = fromData.count;
      newData.grow = fromData.grow;
      newData.type = fromData.type;
      newData.rewardType = fromData.rewardType;
      newData.rewardAmount = fromData.rewardAmount;
      newData.rewardId = fromData.rewardId;
      newData.shouldReset = fromData.shouldReset;
      newData.max = fromData.max;
      newData.rewardGrow = fromData.rewardGrow;
      newData.rewardGrowType = fromData.rewardGrowType;
      newData.rank = fromData.Rank;
      newData.storeId = fromData.GoogleID;
      return newData;
    }

    /// <summary>
    /// Unlocks the platform achievement once the tier passes rank. Both flags are set and saved only
    /// in the success callback, so a failed post is tried again on later claims or loads.
    /// </summary>
    public void checkAndUnlockAchievement()
    {
      // Skipped only when both flags are already true. The tier must be strictly above rank, so
      // rank 0 unlocks after the first claim.
      if (!achievementPosted || !recheckAchievement)
      {
        if (currentTaget > rank)
        {
          GPlayManager gplayMan = GPlayManager.getInstance();
          if (gplayMan != null)
          {
            gplayMan.unlockAchievement(storeId, (bool success) =>
            {
              if (success)
              {
                recheckAchievement = true;
                achievementPosted = true;
                save();
              }
            });
          }
        }
      }
    }
  }

  /// <summary>
  /// Ordered by stage, so parsed milestones can be sorted.
  /// </summary>
  [System.Serializable]
  public class MilestoneDataParse : IComparable<MilestoneDataParse>
  {
    public int id;
    public int stage;
    public int rewardType;
    public int rewardAmount;
    public int rewardId;

    public int CompareTo(MilestoneDataParse other)
    {
      return stage.CompareTo(other.stage);
    }
  }

  /// <summary>
  /// Milestone reached by stage. Progress compares the furthest stage seen with this milestone's
  /// stage, and visibility depends on the previous milestone in stage order.
  /// </summary>
  public class MilestoneData : ObjectiveData, IComparable<MilestoneData>
  {
    public int stage;
    public MilestoneData previous;

    public MilestoneData(int pId)
      : base(pId)
    {
      // Each instance subscribes to stage changes so that its listeners refresh whenever the stage
      // moves.
      RGame.addListener<StageChangeEvent>(onStageChanged);
    }

    private void onStageChanged(StageChangeEvent e)
    {
      if (onProgressChanged != null)
        onProgressChanged();
    }

    public static MilestoneData create(MilestoneDataParse fromData)
    {
      MilestoneData newData = new MilestoneData(fromData.id);
      newData.stage = fromData.stage;
      newData.rewardType = fromData.rewardType;
      newData.rewardAmount = fromData.rewardAmount;
      newData.rewardId = fromData.rewardId;
      return newData;
    }

    public override void postLoad()
    {
      base.postLoad();
      // Linked after load, when the group already holds the milestones to search.
      previous = mObjectiveGroup.getPreviousMilestone(stage);
    }

    public override string getName()
    {
      return string.Format("Reach stage {0}", stage);
    }

    public override string getDescription()
    {
      return string.Empty;
    }

    public override float getCurrentProgress()
    {
      if (isFinished())
        return 1f;

      // Example: milestone stage 50 with highest stage 30 gives 30 / 50 = 0.6. A finished
      // milestone always reports 1.
      int stage = GetLastestStage();
      return (stage * 1f) / this.stage;
    }

    public override string getCurrentProgressText()
    {
      if (!shouldDisplay()) return string.Empty;
      int stage = GetLastestStage();
      // Integer math truncates: 30 × 100 / 50 gives 60%, and 49 of 50 gives 98%.
      return (stage * 100 / this.stage).ToString() + "%";
    }

    /// <summary>
    /// Takes the larger of the current and highest stage and caps it at this milestone's stage, so
    /// progress never exceeds 100%.
    /// </summary>
    private int GetLastestStage()
    {
      int stage = getCurrentStage();
      int highestStage = GameData.getInstance().getGamePlayGroup().highestStage;
      if (stage < highestStage)
        stage = highestStage;

      if (stage > this.stage)
        return this.stage;
      return stage;
    }

    private int getCurrentStage()
    {
      int wave = GameData.getInstance().getGamePlayGroup().getCurrentWave();
      int stage = LogicGeneral.calcStage(wave);
      return stage;
    }

    /// <summary>
    /// After this milestone is marked finished, the next milestone by id + 1 is told to refresh,
    /// because its shouldDisplay reads this one's finished flag.
    /// </summary>
    public override void claim()
    {
      if (isFinished())
        return;
      LogicGeneral.collectRewardsFixedFX(rewardType, getRewardAmount(), rewardId, true);
      mFinished.setValue(true);
      mFinished.save();
      MilestoneData cur = mObjectiveGroup.getMileStoneById(getId() + 1);
      mObjectiveGroup.checkClaimableMilestones();
      if (cur != null)
      {
        cur.raiseEvent();
      }
      mObjectiveGroup.checkClaimableObjective();
      if (onProgressChanged != null)
        onProgressChanged();

      if (rewardType == 18)
      {
        if (GameData.getInstance().getGamePlayGroup().highestStage >= 100)
        {
          TutorialManager.getInstance().launch(10, 1f);
        }
      }
    }

    /// <summary>
    /// Same sequence as claim, but the reward is collected through LogicGeneral.collectRewards with
    /// its own options instead of collectRewardsFixedFX.
    /// </summary>
    public void claimFromPopup()
    {
      if (isFinished())
        return;
      LogicGeneral.collectRewards(rewardType, getRewardAmount(), rewardId, false, null, true, false);
      mFinished.setValue(true);
      mFinished.save();
      MilestoneData cur = mObjectiveGroup.getMileStoneById(getId() + 1);
      mObjectiveGroup.checkClaimableMilestones();
      if (cur != null)
      {
        cur.raiseEvent();
      }
      mObjectiveGroup.checkClaimableObjective();
      if (onProgressChanged != null)
        onProgressChanged();

      if (rewardType == 18)
      {
        if (GameData.getInstance().getGamePlayGroup().highestStage >= 100)
        {
          TutorialManager.getInstance().launch(10, 1f);
        }
      }
    }

    /// <summary>
    /// Shown when it has no predecessor, when its predecessor is finished, when the highest or
    /// current stage has reached it, or when it is already finished. The &gt; 0 checks keep a stage
    /// of 0 from counting as reached.
    /// </summary>
    internal override bool shouldDisplay()
    {
      int highestStage = GameData.getInstance().getGamePlayGroup().highestStage;
      return (previous == null || previous.isFinished())
            || (highestStage >= this.stage && highestStage > 0) || isFinished()
            || (getCurrentStage() >= stage && getCurrentStage() > 0);
    }

    public int CompareTo(MilestoneData other)
    {
      return stage.CompareTo(other.stage);
    }
  }

  /// <summary>
  /// Serializable shape of a daily quest row, holding the reward fields and a count.
  /// </summary>
  [System.Serializable]
  public class DailyQuestDataParse
  {
    public int id;
    public string name;
    public string description;
    public int rewardType;
    public int rewardAmount;
    public int rewardId;
    public int count;
  }
}
