/*
 * Persists the player's run state in one data group: equipped ally slots, current wave, silo
 * level, prestige count, unlocked worlds, highest stage, platform sign-in state and two unlock
 * flags. Offline time is measured from two marks written by onGoldReceivedInBattle: a
 * boot-relative millisecond count and a server second count. getOfflineSeconds returns the larger
 * of the two elapsed values. onReachWave raises the unlocked world count as stages are reached and
 * maps the wave to a two-part index. Most setters only change the value, and save is called in
 * onGoldReceivedInBattle, in the sign-in methods and in onReachWave when a world is unlocked.
 */
using ralderix;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
  public class GamePlayGroup : DataGroup
  {
    /// <summary>
    /// Sign-in prompt states; only state 2 turns off automatic sign-in at start.
    /// </summary>
    public const int LOGIN_STATE_NA = 0;
    public const int LOGIN_STATE_SIGNED_IN = 1;
    public const int LOGIN_STATE_SIGNED_IN_BUT_SIGNED_OUT = 2;

    /// <summary>
    /// Keys of this group's values; keys 6 and 10 are not used here.
    /// </summary>
    const int ID_EQUIP_ALLIES = 0;
    const int ID_CURRENT_WAVE = 1;
    const int ID_MS_GOLD_IN_BATTLE = 2;
    const int ID_SILO_LEVEL = 3;
    const int ID_RESET_TIME = 4;
    const int ID_SERVER_SECOND_GOLD_IN_BATTLE = 5;
    const int ID_TOTAL_WORLD_UNLOCKED = 7;
    const int ID_WORLD_DEVIATION = 8;
    const int ID_HIGHEST_STAGE = 9;
    const int ID_HIGHEST_STAGE_POSTED = 11;
    const int ID_LOGIN_PROMPT_STATE = 12;
    const int ID_PRESTIGE_COST_OPTION = 13;
    const int ID_UNLOCK_SKIP_STAGE = 14;

    IntArrayString mEquippedAllies;
    IntegerData mCurrentWave;

    LongData mLastLocalMsGoldReceivedInBattle;

    IntegerData mSiloLevel;
    IntegerData mResetTime;
    LongData mLastServerSecondGoldReceivedInBattle;
    IntegerData mTotalWorldUnlocked;
    IntegerData mWorldDeviation;
    IntegerData mHighestStage;
    IntegerData mHighestStagePosted;

    IntegerData mPlayServicesLoginPromptStatus;

    BoolData mUnlockPrestigeCostOption;
    BoolData mUnlockSkipStages;
    public GamePlayGroup(int pId) : base(pId)
    {
      // Five slots are appended with -1. getIdsEquippedAllies skips -1 as an empty slot, and
      // safeCheckEquipInfo writes -1 over duplicates.
      mEquippedAllies = addData(IntArrayString.create(ID_EQUIP_ALLIES, -1));
      for (int i = 0; i < 5; i++)
      {
        mEquippedAllies.addValue(-1);
      }

      mCurrentWave = addData(IntegerData.create(ID_CURRENT_WAVE, 1));

      mLastLocalMsGoldReceivedInBattle = addData(LongData.create(ID_MS_GOLD_IN_BATTLE));

      mSiloLevel = addData(IntegerData.create(ID_SILO_LEVEL, 0));
      mResetTime = addData(IntegerData.create(ID_RESET_TIME, 0));
      mLastServerSecondGoldReceivedInBattle = addData(LongData.create(ID_SERVER_SECOND_GOLD_IN_BATTLE));

      // Three worlds are unlocked from the start, and onReachWave only raises this count.
      mTotalWorldUnlocked = addData(IntegerData.create(ID_TOTAL_WORLD_UNLOCKED, 3));
      mWorldDeviation = addData(IntegerData.create(ID_WORLD_DEVIATION));

      mHighestStage = addData(IntegerData.create(ID_HIGHEST_STAGE, 0));
      mHighestStagePosted = addData(IntegerData.create(ID_HIGHEST_STAGE_POSTED, 0));

      mPlayServicesLoginPromptStatus = addData(IntegerData.create(ID_LOGIN_PROMPT_STATE, 0));

      mUnlockPrestigeCostOption = addData(BoolData.create(ID_PRESTIGE_COST_OPTION, false));
      mUnlockSkipStages = addData(BoolData.create(ID_UNLOCK_SKIP_STAGE, false));
    }

    public int resetTime
    {
      get { return mResetTime.getValue(); }
      set { mResetTime.setValue(value); }
    }

    public int highestStage
    {
      get { return mHighestStage.getValue(); }
      set { mHighestStage.setValue(value); }
    }

    public IntArrayString getEquippedAllies()
    {
      return mEquippedAllies;
    }

    /// <summary>
    /// Returns the non-negative ally ids in ascending order, joined by ", ". Slots 3, -1, 1, 2 give
    /// "1, 2, 3", and no equipped ally gives an empty string.
    /// </summary>
    public string getIdsEquippedAllies()
    {
      List<int> equipped = new List<int>();
      for (int i = 0; i < getEquippedAllies().getTotalValues(); i++)
        if (getEquippedAllies().getValueAt(i) >= 0)
          equipped.Add(getEquippedAllies().getValueAt(i));

      // Swapping whenever equipped[i] < equipped[j] across every pair, including j before i, ends
      // with the list ascending.
      for (int i = 0; i < equipped.Count; i++)
      {
        for (int j = 0; j < equipped.Count; j++)
        {
          if (equipped[i] < equipped[j])
          {
            int tmp = equipped[i];
            equipped[i] = equipped[j];
            equipped[j] = tmp;
          }
        }
      }

      string result = string.Empty;
      for (int i = 0; i < equipped.Count; i++)
      {
        if (i < equipped.Count - 1)
          result += equipped[i] + ", ";
        else
          result += equipped[i];
      }

      return result;
    }

    internal int getCurrentStage()
    {
      return LogicGeneral.calcStage(getCurrentWave());
    }

    public int getCurrentWave()
    {
      return mCurrentWave.getValue();
    }

    public GamePlayGroup setCurrentWave(int pWave)
    {
      mCurrentWave.setValue(pWave);
      return this;
    }

    public void setHighestStagePosted(int pValue)
    {
      mHighestStagePosted.setValue(pValue);
    }

    public int getHighestStagePosted()
    {
      return mHighestStagePosted.getValue();
    }

    public int getSiloLevel()
    {
      return mSiloLevel.getValue();
    }

    /// <summary>
    /// Adds at least one level and caps the result at 2, so any call from level 1 reaches the cap.
    /// </summary>
    public void upgradeSilo(int pLvl)
    {
      if (pLvl < 1) pLvl = 1;

      mSiloLevel.addValue(pLvl);
      if (mSiloLevel.getValue() > 2)
        mSiloLevel.setValue(2);
    }

    public void resetSilo()
    {
      mSiloLevel.setValue(0);
    }

    /// <summary>
    /// Counts one prestige and clears the world deviation; the unlocked world count stays as it is.
    /// </summary>
    public void prestige()
    {
      resetTime += 1;
      mWorldDeviation.setValue(0);
    }

    /// <summary>
    /// Example: 120000 ms since the stored local mark gives 120 s, and 300 s by server time makes
    /// the result 300. If the current boot reading is not larger than the stored one, the whole
    /// reading is taken as elapsed. Reading server time also moves the stored server mark to now,
    /// so a second call measures from this call.
    /// </summary>
    public long getOfflineSeconds()
    {
      TimeManager tm = RGame.getInstance().getTimeManager();
      long offlineSeconds = 0;

      long lastMsInBattle = mLastLocalMsGoldReceivedInBattle.getValue();
      if (lastMsInBattle > 0)
      {
        long currentMs = tm.getMillisSinceBoot();
        long delta = currentMs > lastMsInBattle ? currentMs - lastMsInBattle : currentMs;
        offlineSeconds = delta / 1000L;
      }

      long offlineSecondsFromServerTime = 0;
      long lastServerSecondsInBattle = mLastServerSecondGoldReceivedInBattle.getValue();
      if (lastServerSecondsInBattle > 0)
      {
        long currentServerSeconds = tm.getCurrentServerSeconds();
        if (currentServerSeconds > 0)
        {
          offlineSecondsFromServerTime = currentServerSeconds - lastServerSecondsInBattle;
          mLastServerSecondGoldReceivedInBattle.setValue(currentServerSeconds);
          mLastServerSecondGoldReceivedInBattle.save();
        }
      }

      if (offlineSeconds < offlineSecondsFromServerTime)
        offlineSeconds = offlineSecondsFromServerTime;

      return offlineSeconds;
    }

    /// <summary>
    /// 28800 seconds is 8 hours.
    /// </summary>
    public long getMaxOfflineSeconds()
    {
      return 28800L;
    }

    int getTotalWorldUnlocked()
    {
      return mTotalWorldUnlocked.getValue();
    }

    public bool unlockedPresstigeOption()
    {
      return mUnlockPrestigeCostOption.getValue();
    }

    public void unlockPrestigeCostOption()
    {
      mUnlockPrestigeCostOption.setValue(true);
    }

    /// <summary>
    /// Duplicates in the equipped slots are cleared right after loading.
    /// </summary>
    public override void load()
    {
      base.load();
      safeCheckEquipInfo();
      printEquipInfo();
    }

    /// <summary>
    /// Records both clocks and saves. The server mark is left unchanged when the server time is 0
    /// or below.
    /// </summary>
    public void onGoldReceivedInBattle()
    {
      TimeManager tm = RGame.getInstance().getTimeManager();
      mLastLocalMsGoldReceivedInBattle.setValue(tm.getMillisSinceBoot());

      long serverSeconds = tm.getCurrentServerSeconds();
      if (serverSeconds > 0)
        mLastServerSecondGoldReceivedInBattle.setValue(serverSeconds);

      save();
    }

    /// <summary>
    /// Keeps the first slot holding each id and sets later copies to -1; repeated -1 entries are
    /// simply rewritten as -1.
    /// </summary>
    public void safeCheckEquipInfo()
    {
      int totalEquip = mEquippedAllies.getTotalValues();
      for (int i = 0; i < totalEquip; i++)
      {
        int tmpEquip = mEquippedAllies.getValueAt(i);
        for (int j = i + 1; j < totalEquip; j++)
        {
          if (mEquippedAllies.getValueAt(j) == tmpEquip)
          {
            mEquippedAllies.setValueAt(j, -1);
          }
        }
      }
    }

    public void printEquipInfo()
    {
    }
    /// <summary>
    /// Stage 281 and above unlocks 5 worlds with deviation 14, and stage 121 and above unlocks 4
    /// with deviation 6. Below that, world stays 0 and never exceeds the unlocked count.
    /// </summary>
    public Vector2 onReachWave(int pWave)
    {
      int stage = LogicGeneral.calcStage(pWave);

      int world = 0;
      int deviation = 0;
      if (stage >= 281)
      {
        world = 5;
        deviation = 14;
      }
      else if (stage >= 121)
      {
        world = 4;
        deviation = 6;
      }

      if (world > getTotalWorldUnlocked())
      {
        mWorldDeviation.setValue(deviation);
        mTotalWorldUnlocked.setValue(world);
        save();
      }

      // Example with 3 worlds and step 4: x = 4 % 3 = 1, and 4 % 6 = 4 is at least 3, so y = 1 + 5
      // = 6. y equals x on even passes through the worlds and x + 5 on odd ones.
      int totalWorlds = getTotalWorldUnlocked();
      int step = LogicGeneral.calcWorldStep(pWave) - mWorldDeviation.getValue();
      if (step < 0)
        step = 0;

      int x = step % totalWorlds;
      int y = (step % (totalWorlds * 2)) >= totalWorlds ? x + 5 : x;
      return new Vector2(x, y);
    }

    /// <summary>
    /// True for states 0 and 1.
    /// </summary>
    public bool isAutoSignedInWhenStartingGame()
    {
      return mPlayServicesLoginPromptStatus.getValue() != LOGIN_STATE_SIGNED_IN_BUT_SIGNED_OUT;
    }

    public void onSignedIn()
    {
      mPlayServicesLoginPromptStatus.setValue(LOGIN_STATE_SIGNED_IN);
      mPlayServicesLoginPromptStatus.save();
      mPlayServicesLoginPromptStatus.commit();
    }

    public void disableAutoSignIn()
    {
      mPlayServicesLoginPromptStatus.setValue(LOGIN_STATE_SIGNED_IN_BUT_SIGNED_OUT);
      mPlayServicesLoginPromptStatus.save();
      mPlayServicesLoginPromptStatus.commit();
    }

    /// <summary>
    /// Only the signed-in state moves to 2; signing out from state 0 leaves automatic sign-in on.
    /// </summary>
    public void onSignedOut()
    {
      if (mPlayServicesLoginPromptStatus.getValue() == LOGIN_STATE_SIGNED_IN)
      {
        disableAutoSignIn();
      }
    }

    /// <summary>
    /// True at silo level 2 until the play tracking group records the bonus as taken.
    /// </summary>
    internal bool hasBonusOfflineGem()
    {
      return !GameData.getInstance().playTrackingGroup.gotBonusGemFromSilo && getSiloLevel() >= 2;
    }

    internal void unlockSkipStages()
    {
      mUnlockSkipStages.setValue(true);
    }

    internal bool canSkipStages()
    {
      return mUnlockSkipStages.getValue();
    }
  }
}
