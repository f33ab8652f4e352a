/*
 * Keeps the player's reward state: stocks of three chest types, free spins, a saved rune amount,
 * daily check-in progress and roulette definitions. The constructor loads the static chest,
 * check-in and roulette definitions from text resources. Chest and spin stocks are counters, and
 * the methods that change them raise an event or invoke a callback. The free wooden chest waits on
 * a timer whose length an artifact bonus adjusts. Check-in progress comes from the claimed entry
 * with the highest id, which sets the current reward kind and the next entry to offer. End-of-day
 * and stage-change events subscribed here drive new-day handling, and Dispose removes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
  public class RewardGroup : DataGroup, IDisposable
  {
    private const string CHEST_REWARD_PATH = @"Data/ChestRewardsData";
    private const string DAILY_REWARD_PATH = @"Data/DailyCheckinData";

    private IntegerData mWoodenChestQuantity;
    private IntegerData mSilverChestQuantity;
    private IntegerData mGoldenChestQuantity;
    private IntegerData mWoodenChestBuyCount;
    private IntegerData mSilverChestBuyCount;
    private IntegerData mGoldenChestBuyCount;
    private IntegerData mFreeSpinQuatity;
    private DataGroup mChestRewards;
    private IntegerData mSavedRune;

    private DataGroup mDailyRewards;
    private IntegerData mCurrentCheckinRewardKind;

    private TimerTask mTimerFreeChest;
    private BoolData mClaimableCheckinReward;

    private BoolData mFirstTime;

    public Action<int> onFreeSpinQuantityChanged;
    public Action onHasNewCheckinReward;

    private List<CasinoRewardDefinition> mCasinorewards;

    public RewardGroup(int pId) : base(pId)
    {
      // The first argument to each create call is the child's id inside this group, so a new field
      // needs an id not already taken here.
      mWoodenChestQuantity = addData<IntegerData>(IntegerData.create(0, 0));
      mSilverChestQuantity = addData<IntegerData>(IntegerData.create(1, 0));
      mGoldenChestQuantity = addData<IntegerData>(IntegerData.create(2, 0));
      mChestRewards = addData<DataGroup>(DataGroup.create(3));
      mFreeSpinQuatity = addData<IntegerData>(IntegerData.create(5, 0));
      mSavedRune = addData<IntegerData>(IntegerData.create(6, 0));
      mDailyRewards = addData<DataGroup>(DataGroup.create(7));
      // The timer is bound to the game's timer task manager, so RGame must already have an
      // instance when this group is built.
      mTimerFreeChest = addData<TimerTask>(new TimerTask(9, RGame.getInstance().getTimerTaskManager()));
      mClaimableCheckinReward = addData<BoolData>(BoolData.create(10, true));
      // Stays true until the first postLoad, which uses it to start the first free-chest cooldown
      // once.
      mFirstTime = addData<BoolData>(BoolData.create(11, true));

      mCurrentCheckinRewardKind = addData<IntegerData>(IntegerData.create(12, 0));
      mWoodenChestBuyCount = addData<IntegerData>(IntegerData.create(13, 0));
      mSilverChestBuyCount = addData<IntegerData>(IntegerData.create(14, 0));
      mGoldenChestBuyCount = addData<IntegerData>(IntegerData.create(15, 0));

      // initDailyCheckinData subscribes to EndOfDayEvent, so every constructed group stays
      // subscribed until Dispose is called.
      initChestData();
      initDailyCheckinData();
      initCasino();
    }

    #region Public properties

    public int currentCheckinRewardKind
    {
      get { return mCurrentCheckinRewardKind.getValue(); }
      set { mCurrentCheckinRewardKind.setValue(value); }
    }

    public bool claimableCheckinReward
    {
      get { return mClaimableCheckinReward.getValue(); }
      set { mClaimableCheckinReward.setValue(value); }
    }

    #endregion

    #region Overrride

    /// <summary>
    /// Only on the first load is the flag cleared, the full free-chest cooldown started and the
    /// state saved, so a new player's first free chest is not ready at once. On every load,
    /// checkCheckinRewards then recomputes the current check-in kind from the claimed entries.
    /// </summary>
    public override void postLoad()
    {
      base.postLoad();

      if (mFirstTime.getValue())
      {
        mFirstTime.setValue(false);
        startFreeChestCooldown();
        save();
      }
      checkCheckinRewards();
    }

    #endregion
    #region System.IDisposable

    /// <summary>
    /// Both listeners are removed, although the stage-change listener is only added by
    /// checkClaimableDailyReward when the daily gift condition fails.
    /// </summary>
    public void Dispose()
    {
      if (RGame.getInstance() != null)
      {
        RGame.removeListener<EndOfDayEvent>(onEndOfDay);
        RGame.removeListener<StageChangeEvent>(onStageChanged);
      }
    }

    #endregion

    #region Method

    /// <summary>
    /// Each parsed entry becomes a child of mChestRewards, which getRewardOfChest later filters by
    /// chest id.
    /// </summary>
    private void initChestData()
    {
      var content = ParserUtils.getTextContent(CHEST_REWARD_PATH);
      var data = JsonHelper.getJsonArray<ChestRewardDataParse>(content);

      for (int i = 0; i < data.Length; i++)
      {
        var d = IdleDefense.ChestRewardData.create(data[i]);
        mChestRewards.addData(d);
      }
    }

    /// <summary>
    /// Linear scan in child order that returns a new list, empty when no entry matches. The foreach
    /// casts each child, so any child that is not ChestRewardData throws InvalidCastException.
    /// </summary>
    public List<ChestRewardData> getRewardOfChest(int pChestId)
    {
      var listResult = new List<ChestRewardData>();
      foreach (ChestRewardData i in mChestRewards.getChildDatas())
      {
        if (i.chestId == pChestId)
        {
          listResult.Add(i);
        }
      }
      return listResult;
    }

    /// <summary>
    /// With reset set, the timer starts with zero seconds instead of the artifact-adjusted
    /// cooldown.
    /// </summary>
    public void cooldownFreeChest(bool reset = false)
    {
      if (reset)
      {
        mTimerFreeChest.start(0);
      }
      else
      {
        startFreeChestCooldown();
      }
    }

    internal float getFreeChestCoutdownSeconds()
    {
      return mTimerFreeChest.getRemainSeconds();
    }

    /// <summary>
    /// An unknown chest type reads as 0.
    /// </summary>
    public int getChestQuantity(int pChestType)
    {
      switch (pChestType)
      {
        case ChestType.WOODEN:
          return mWoodenChestQuantity.getValue();
        case ChestType.SILVER:
          return mSilverChestQuantity.getValue();
        case ChestType.GOLDEN:
          return mGoldenChestQuantity.getValue();
      }
      return 0;
    }

    /// <summary>
    /// An unknown chest type changes no stock, but ChestQuantityChangedEvent is still raised, as it
    /// is for a zero quantity.
    /// </summary>
    public void addChestToStock(int pChestType, int pQuantity)
    {
      switch (pChestType)
      {
        case ChestType.WOODEN:
          mWoodenChestQuantity.addValue(pQuantity);
          break;
        case ChestType.SILVER:
          mSilverChestQuantity.addValue(pQuantity);
          break;
        case ChestType.GOLDEN:
          mGoldenChestQuantity.addValue(pQuantity);

          break;
      }
      RGame.raiseEvent(new ChestQuantityChangedEvent
      {
        chestType = pChestType
      });
    }

    public int getSpinQuantity()
    {
      return mFreeSpinQuatity.getValue();
    }

    /// <summary>
    /// The callback receives the new total and fires only for a non-zero change. For example, a
    /// stock of 3 plus 2 calls it with 5.
    /// </summary>
    public void addSpinToStock(int pQuantity)
    {
      mFreeSpinQuatity.addValue(pQuantity);

      if (pQuantity != 0 && onFreeSpinQuantityChanged != null)
      {
        onFreeSpinQuantityChanged(mFreeSpinQuatity.getValue());
      }
    }

    /// <summary>
    /// Adds to the stored amount until receivedRune clears it. For example, saveRune(10) twice
    /// leaves 20.
    /// </summary>
    public void saveRune(int pValue)
    {
      mSavedRune.addValue(pValue);
    }

    public void receivedRune()
    {
      mSavedRune.setValue(0);
    }

    public int getSavedRune()
    {
      return mSavedRune.getValue();
    }

    /// <summary>
    /// Clears the claimed flag on entries of every kind and returns to kind 0, unlike the private
    /// resetCheckinRewards, which clears only one kind. The claimable flag is left unchanged.
    /// </summary>
    public void resetCheckinReward()
    {
      foreach (DailyRewardData rewardData in mDailyRewards.getChildDatas())
      {
        rewardData.claimed = false;
      }

      currentCheckinRewardKind = 0;
      save();
    }

    public void setCurrentCheckinCircle(int pValue)
    {
      currentCheckinRewardKind = pValue;
      save();
    }

    /// <summary>
    /// A rewardKind of -1 means the current kind. Returns the first entry that matches both kind
    /// and day, or null.
    /// </summary>
    public DailyRewardData getCheckinRewardData(int day, int rewardKind = -1)
    {
      if (rewardKind == -1)
      {
        rewardKind = currentCheckinRewardKind;
      }
      foreach (DailyRewardData checkinRewardData in mDailyRewards.getChildDatas())
      {
        if (checkinRewardData.rewardKind == rewardKind && checkinRewardData.day == day)
        {
          return checkinRewardData;
        }
      }

      return null;
    }

    /// <summary>
    /// Entries of one kind, sorted by day with a stable OrderBy, so entries that share a day keep
    /// their child order.
    /// </summary>
    public List<DailyRewardData> getCheckinRewardsData(int rewardKind = -1)
    {
      if (rewardKind == -1)
      {
        rewardKind = currentCheckinRewardKind;
      }

      List<DailyRewardData> listResult = new List<DailyRewardData>();

      foreach (DailyRewardData checkinRewardData in mDailyRewards.getChildDatas())
      {
        if (checkinRewardData.rewardKind == rewardKind)
        {
          listResult.Add(checkinRewardData);
        }
      }

      return listResult.OrderBy(m => m.day).ToList();
    }

    /// <summary>
    /// Returns null once today's reward has been claimed. Otherwise it recomputes the current kind
    /// and returns the first unclaimed entry after the last claimed one, chosen by id across all
    /// kinds.
    /// </summary>
    public DailyRewardData getToDayCheckinRewardData()
    {
      if (this.claimableCheckinReward)
      {
        checkCheckinRewards();

        return getNextCheckinReward();
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// The flag stays false until setNewDay sets it again. A null argument throws
    /// NullReferenceException.
    /// </summary>
    public void claimCheckinReward(DailyRewardData pRewardData)
    {
      pRewardData.Claim();

      claimableCheckinReward = false;
      save();
    }

    /// <summary>
    /// Passing false marks the reward claimable without invoking onHasNewCheckinReward.
    /// </summary>
    public void setNewDay(bool pSendEvent = true)
    {
      claimableCheckinReward = true;
      save();

      if (pSendEvent && onHasNewCheckinReward != null)
      {
        onHasNewCheckinReward();
      }
    }

    /// <summary>
    /// When the gift condition fails, the method subscribes to stage changes so that onStageChanged
    /// can announce the reward once the condition holds.
    /// </summary>
    public void checkClaimableDailyReward()
    {
      if (!LogicGeneral.checkDailyGiftCondition())
      {
        RGame.addListener<StageChangeEvent>(onStageChanged);
        return;
      }

      if (this.claimableCheckinReward && onHasNewCheckinReward != null)
      {
        onHasNewCheckinReward();
      }
    }

    /// <summary>
    /// Only wooden chests count toward the daily BUY_CHEST quest, and only a free wooden chest
    /// restarts the cooldown. An unknown id changes no counter but still raises
    /// PurchasedChestEvent.
    /// </summary>
    public void addChestBuyCount(int pId, bool pFree)
    {
      switch(pId)
      {
        case ChestType.WOODEN:
          GameData.getInstance().objectiveGroup.addDailyQuestCount(IdleDefense.DailyObjectiveType.BUY_CHEST, 1);
          mWoodenChestBuyCount.addValue(1);
          if (pFree)
          {
            cooldownFreeChest();
          }

          break;
        case ChestType.SILVER:
          mSilverChestBuyCount.addValue(1);
          break;
        case ChestType.GOLDEN:
          mGoldenChestBuyCount.addValue(1);
          break;
      }

      RGame.raiseEvent(new PurchasedChestEvent
        {
          chestType = pId,
          isFree = pFree
        });
    }

    /// <summary>
    /// calcBonusValueDirectlty adjusts the base seconds by the allies' FREE_WHEEL artifact
    /// attribute. The cast truncates, and the clamp keeps the cooldown at one second or more, so a
    /// result of 0.6 becomes 0 and then 1.
    /// </summary>
    private void startFreeChestCooldown()
    {
      BuffData buff = GameData.getInstance().getArtifactGroup().getAlliesArtifactBonus();
      int time =  28800; // 8 hours

      time = (int) LogicGeneral.calcBonusValueDirectlty(time, buff.getAttribute(Artifact.FREE_WHEEL), false);
      if (time <= 0)
      {
        time = 1;
      }

      mTimerFreeChest.start(time);
    }

    /// <summary>
    /// This is the EndOfDayEvent subscription that Dispose removes.
    /// </summary>
    private void initDailyCheckinData()
    {
      var content = ParserUtils.getTextContent(DAILY_REWARD_PATH);
      var data = JsonHelper.getJsonArray<DailyRewardDataParse>(content);
      for (int i = 0; i < data.Length; i++)
      {
        var d = DailyRewardData.Create(data[i]);
        mDailyRewards.addData(d);
      }

      RGame.addListener<EndOfDayEvent>(onEndOfDay);
    }

    /// <summary>
    /// On a skipped day, claims of the current kind are wiped unless it is LOGIN, which restarts
    /// that streak. The wipe runs before checkCheckinRewards so the last claimed entry is found
    /// afterwards, and then setNewDay makes the reward claimable and notifies.
    /// </summary>
    private void onEndOfDay(EndOfDayEvent e)
    {
      if (e.skipDay && currentCheckinRewardKind != CheckinRewardKind.LOGIN)
      {
        resetCheckinRewards(currentCheckinRewardKind);
      }

      checkCheckinRewards();
      setNewDay();
    }

    /// <summary>
    /// Finds the highest id among claimed entries of any kind. The -1 start means nothing is found
    /// unless ids are non-negative, and null means nothing is claimed.
    /// </summary>
    private DailyRewardData getLastClaimedCheckinReward()
    {
      int lastClaimedId = -1;
      for (int i = 0; i < mDailyRewards.getChildDatas().Count; i++)
      {
        var d = mDailyRewards.getDataByIndex<DailyRewardData>(i);
        if (d.claimed && d.getId() > lastClaimedId)
        {
          lastClaimedId = d.getId();
        }
      }

      if (lastClaimedId > -1)
      {
        return mDailyRewards.getDataById<DailyRewardData>(lastClaimedId);
      }

      return null;
    }

    /// <summary>
    /// With nothing claimed, the first child is returned whatever its kind. Otherwise the first
    /// unclaimed child in index order whose id exceeds the last claimed id is returned, so claims
    /// on ids 0 to 2 give id 3. Null means no such entry, or no children.
    /// </summary>
    private DailyRewardData getNextCheckinReward()
    {
      DailyRewardData lastClaimedCheckinReward = getLastClaimedCheckinReward();
      for (int i = 0; i < mDailyRewards.getChildDatas().Count; i++)
      {
        var d = mDailyRewards.getDataByIndex<DailyRewardData>(i);

        if (lastClaimedCheckinReward == null)
        {
          return d;
        }

        if (!d.claimed && d.getId() > lastClaimedCheckinReward.getId())
        {
          return d;
        }
      }

      return null;
    }

    /// <summary>
    /// Re-checks the gift condition on each stage change and announces a claimable reward. The
    /// listener stays registered after that.
    /// </summary>
    private void onStageChanged(StageChangeEvent e)
    {
      if (!LogicGeneral.checkDailyGiftCondition())
      {
        return;
      }

      if (claimableCheckinReward && onHasNewCheckinReward != null)
      {
        onHasNewCheckinReward();
      }
    }

    /// <summary>
    /// Clears claims only for entries of the given kind, then saves.
    /// </summary>
    private void resetCheckinRewards(int pRewardKind)
    {
      foreach (DailyRewardData checkinRewardData in mDailyRewards.getChildDatas())
      {
        if (checkinRewardData.rewardKind == pRewardKind)
        {
          checkinRewardData.claimed = false;
        }
      }
      save();
    }

    /// <summary>
    /// The current kind follows the last claimed entry. When that entry is day 7 or later and of
    /// kind WEEK or LOGIN, the kind becomes WEEK and WEEK claims are cleared so a new week starts.
    /// For example, LOGIN day 7 claimed gives kind WEEK with every WEEK entry unclaimed. The state
    /// is saved even when nothing changed.
    /// </summary>
    private void checkCheckinRewards()
    {
      DailyRewardData lastClaimedCheckinReward = getLastClaimedCheckinReward();
      if (lastClaimedCheckinReward != null)
      {
        currentCheckinRewardKind = lastClaimedCheckinReward.rewardKind;

        if (lastClaimedCheckinReward.day >= 7)
        {
          if (lastClaimedCheckinReward.rewardKind == CheckinRewardKind.WEEK || lastClaimedCheckinReward.rewardKind == CheckinRewardKind.LOGIN)
          {
            currentCheckinRewardKind = CheckinRewardKind.WEEK;

            resetCheckinRewards(currentCheckinRewardKind);
          }
        }
      }

      save();
    }

    /// <summary>
    /// RouletteDataParser fills the list passed by ref from the roulette resource.
    /// </summary>
    private void initCasino()
    {
      mCasinorewards = new List<CasinoRewardDefinition>();
      RouletteDataParser.syncDatabase(@"Data/RouletteData", ref mCasinorewards);
    }

    /// <summary>
    /// Returns the stored list itself, so a caller's changes also affect getCasinoRewardById.
    /// </summary>
    public List<CasinoRewardDefinition> getCasinoData()
    {
      return mCasinorewards;
    }

    /// <summary>
    /// Linear search that returns the first definition with the id, or null.
    /// </summary>
    public CasinoRewardDefinition getCasinoRewardById(int id)
    {
      for (int i = 0, nb = mCasinorewards.Count; i < nb; i++)
      {
        var ent = mCasinorewards[i];
        if (ent.id == id)
        {
          return ent;
        }
      }

      return null;
    }
    #endregion
  }
}
