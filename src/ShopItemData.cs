/*
 * Models shop and in-app offers. IAPItem copies a parsed definition and keeps three persisted
 * children: an activation time string, a lifetime buy count and a per-session buy count. From
 * these it decides expiry, refresh, purchase limits and trigger conditions. A purchase first
 * grants rewards in the subclass override, then the base updates counts, tracks investment,
 * notifies the shop group, invokes the callback and raises PurchasedShopItemEvent. ShopItemData
 * adds same-type and extra bonus rewards while the offer is active and within limits.
 * ShopPackageData grants a list of benefits and fills benefit ids left at -1 with a random
 * character and that character's artifacts.
 */
using System;
using ralderix;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


namespace IdleDefense
{
  public class IAPItem : DataGroup
  {
    public UnityEngine.Events.UnityAction onPurchasedEvent;
    public bool hasBonus = false;
    public int idName;
    public int currencyType;
    public float price;
    public int rewardType;
    public float rewardAmount;
    public int rewardId;
    public bool visible;
    public string iconName;
    public string iapPackage;
    public int triggerCondition;
    public int valueToTrigger;
    public float duration;
    public float refreshCooldown;

    /// <summary>
    /// init overwrites this with the parsed value, whose own default is 0.
    /// </summary>
    public int eventId = -1;

    /// <summary>
    /// -1 turns off this check in outOfDeal and refresh.
    /// </summary>
    public int maxBuy = -1; // forever limit
    /// <summary>
    /// -1 turns off this check in outOfDeal. refresh resets the session count to zero.
    /// </summary>
    public int maxBuySession = -1; // per time limit

    /// <summary>
    /// Holds the activation time as text written with DateTime.ToString and read back with
    /// culture-dependent parsing, so writing and reading need the same culture. An empty string
    /// means the item has never been activated.
    /// </summary>
    private StringData mActiveTime;
    private IntegerData mBuyCount;
    private IntegerData mBuyCountSession;

    public IAPItem(int pId) : base(pId)
    {     
      mActiveTime = addData<StringData>(StringData.create(0, string.Empty));
      mBuyCount = addData<IntegerData>(IntegerData.create(1, 0));
      mBuyCountSession = addData<IntegerData>(IntegerData.create(2, 0));
    }

    public string activeTime
    {
      get { return mActiveTime.getValue();}
      set { mActiveTime.setValue(value);}
    }

    public int buyCount
    {
      get { return mBuyCount.getValue();}
      set { mBuyCount.setValue(value);}
    }
    
    public int buyCountSession
    {
      get {return mBuyCountSession.getValue();}
      set {mBuyCountSession.setValue(value);}
    }

    /// <summary>
    /// isOnSale and the two price strings are plain properties, not children of the group, so they
    /// are not among the persisted values.
    /// </summary>
    public bool isOnSale {get; set;}
    public string displayPrice {get; set;}

    public string storeNonDiscountPrice {get; set;}
    
    /// <summary>
    /// Called by the create factories right after construction. It copies definition fields only
    /// and leaves the persisted counts and activation time untouched.
    /// </summary>
    protected virtual void init(ShopItemDataParse pItem)
    {      
      this.idName = pItem.idName;
      this.currencyType = pItem.currencyType;
      this.price = pItem.price;
      this.rewardType = pItem.rewardType;
      this.rewardAmount = pItem.rewardAmount;
      this.rewardId = pItem.rewardId;
      this.visible = pItem.visible;
      this.iconName = pItem.iconName;
      this.iapPackage = pItem.iapPackage;
      this.triggerCondition = pItem.triggerCondition;
      this.valueToTrigger = pItem.valueToTrigger;
      this.duration = pItem.duration;
      this.refreshCooldown = pItem.refreshCooldown;
      this.maxBuy = pItem.maxBuy;
      this.maxBuySession = pItem.maxBuySession;
      // Price text followed by the dollar-sign constant. For example, a price of 4.99 gives "4.99"
      // and then the sign.
      this.displayPrice = string.Format("{0}{1}", this.price, IAPConstants.DOLLAR_SIGN);
      
      this.eventId = pItem.eventId;
    }

    /// <summary>
    /// Overrides grant their rewards before calling this method. Both counters rise before
    /// tracking, the shop group notice, the callback and the event, so all of these see the new
    /// counts.
    /// </summary>
    public virtual void onPurchased()
    {
      buyCount = buyCount + 1;
      buyCountSession = buyCountSession + 1;

      GameData.getInstance().playTrackingGroup.trackTotalInvestment(price);

      GameData.getInstance().shopItemsGroup.purchasedIAP(this);

      if (onPurchasedEvent != null)
      {
        onPurchasedEvent();
      }

      RGame.raiseEvent(new PurchasedShopItemEvent()
      {
        itemData = this
      });
    }

    public Sprite getIcon()
    {
      return SpritesCollection.instance.GetCommonIcon(iconName);
    }

    public void setStoreNonDiscountPrice(string pOriginPrice)
    {
      this.storeNonDiscountPrice = pOriginPrice;
    }

    /// <summary>
    /// A missing server time and a never-activated item both count as expired. Otherwise the item
    /// expires when no time is left in its window.
    /// </summary>
    public virtual bool isExpired(DateTime? pCurServerTime)
    {
      if (!pCurServerTime.HasValue)
      {
        return true;
      }

      if (!string.IsNullOrEmpty(activeTime))
      {
        double passedTime = getLeftTimeExpiration(pCurServerTime.Value);
        if (passedTime <= 0)
        {
          return true;
        }
        return false;
      }

      return true;
    }

    /// <summary>
    /// True only inside the active window and while neither buy limit is reached.
    /// </summary>
    public bool isGoodTime(DateTime? pCurServerTime)
    {    
      return !isExpired(pCurServerTime) && !outOfDeal();
    }

    /// <summary>
    /// A missing time blocks refresh and a never-activated item may refresh at once. Otherwise
    /// refresh waits refreshCooldown hours after activation. DateTime.Parse throws FormatException
    /// on unreadable text.
    /// </summary>
    public virtual bool canRefresh(DateTime? pCurServerTime)
    {
      if (!pCurServerTime.HasValue)
      {
        return false;
      }

      if (string.IsNullOrEmpty(activeTime))
      {
        return true;
      }

      DateTime _activeTime = DateTime.Parse(activeTime);
      if ((pCurServerTime.Value - _activeTime).TotalHours >= refreshCooldown)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Skipped once the lifetime limit is reached. Otherwise it restarts the window at the given
    /// time and clears only the session count.
    /// </summary>
    public virtual void refresh(DateTime? pCurServerTime)
    {
      if (!pCurServerTime.HasValue)
      {
        return;
      }

      if (buyCount >= maxBuy && maxBuy != -1)
      {
        return;
      }

      activeTime = pCurServerTime.ToString();
      buyCountSession = 0;
    }

    /// <summary>
    /// Remaining seconds are duration hours times 3600 minus the time elapsed, clamped at 0.
    /// Unreadable text also gives 0. For example, a 24-hour window activated 10 hours ago gives
    /// 86400 - 36000 = 50400.
    /// </summary>
    public virtual double getLeftTimeExpiration(DateTime pCurServerTime)
    {
      DateTime _activeTime = pCurServerTime;
      if (DateTime.TryParse(activeTime, out _activeTime))
      {
        double leftTime = 3600f * duration - (pCurServerTime - _activeTime).TotalSeconds;
        return leftTime < 0 ? 0 : leftTime;
      }

      return 0;
    }

    /// <summary>
    /// STAGE compares the current stage and INVESTMENT compares total money invested against
    /// valueToTrigger. FREE always passes, and any other trigger fails.
    /// </summary>
    public virtual bool checkTriggerCondition()
    {
      GameData gameData = GameData.getInstance();
      PlayTrackingGroup playTrackingGroup = gameData.playTrackingGroup;
      GamePlayGroup gamePlayGroup = gameData.getGamePlayGroup();

      switch (triggerCondition)
      {
        case ShopItemTrigger.STAGE:
          int currentStage = gamePlayGroup.getCurrentStage();

          if (currentStage >= valueToTrigger)
          {
            return true;
          }
          break;
        case ShopItemTrigger.INVESTMENT:
          float totalInvest = playTrackingGroup.totalMoneyInvest;

          if (totalInvest >= valueToTrigger)
          {
            return true;
          }
          break;
        case ShopItemTrigger.FREE:
          return true;
      }

      return false;
    }

    public void setIsOnSale(bool pValue)
    {
      isOnSale = pValue;
    }

    /// <summary>
    /// For example, with maxBuySession 1 and one buy this session, the item is out of deal until
    /// refresh clears the session count.
    /// </summary>
    public bool outOfDeal()
    {
      if (buyCount >= maxBuy && maxBuy != -1)
      {
        return true;
      }

      if (buyCountSession >= maxBuySession && maxBuySession != -1)
      {
        return true;
      }

      return false;
    }
  }

  /// <summary>
  /// Offer whose bonus rewards apply only while isGoodTime holds. The list starts empty and is
  /// filled outside this class.
  /// </summary>
  public class ShopItemData : IAPItem
  {
    public ShopItemData(int pId) : base(pId)
    {
      bonusRewards = new List<BonusReward>();
    }

    public List<BonusReward> bonusRewards {get; set;}

    public bool isSiloUpgrade()
    {
      return rewardType == RewardType.SILO_PURCHASE;
    }

    /// <summary>
    /// isGoodTime is checked before the base increments the counts, so the purchase that reaches a
    /// limit still gets the bonus. Same-type bonuses are skipped in the loop because getAmount
    /// already includes them. For example, 100 gold with bonuses of 20 gold and 5 gems grants 120
    /// gold and 5 gems, or just 100 gold outside the window.
    /// </summary>
    public override void onPurchased()
    {
      var curServertime = RServer.getCurrentTime();
      hasBonus = false;
      
      if (isGoodTime(curServertime))
      {
        LogicGeneral.collectRewardsFixedFX(rewardType, getAmount(curServertime), rewardId, false);

        foreach(BonusReward _bonus in bonusRewards)
        {
          if (_bonus.rewardType == rewardType)
          {
            continue;
          }

          LogicGeneral.collectRewardsFixedFX(_bonus.rewardType, _bonus.rewardAmount, _bonus.rewardId, false);
        }

        hasBonus = true;
      }
      else
      {
        LogicGeneral.collectRewardsFixedFX(rewardType, rewardAmount, rewardId, false);
      }

      base.onPurchased();    
    }

    /// <summary>
    /// With no time, or outside the good time, this is the base amount. Otherwise it adds the
    /// summed bonuses of the item's own reward type.
    /// </summary>
    public float getAmount(DateTime? pCurrentSeverTime)
    {
      if (!pCurrentSeverTime.HasValue)
      {
        return rewardAmount;
      }

      if (!isGoodTime(pCurrentSeverTime))
      {
        return rewardAmount;
      }

      return rewardAmount + getBonusAmount(rewardType);
    }

    /// <summary>
    /// Same as getBonusAmount(rewardType).
    /// </summary>
    public float getBonusAmount()
    {
      float bonus = 0;
      for(int i = 0;i<bonusRewards.Count;i++)
      {
        if (bonusRewards[i].rewardType == rewardType)
        {
          bonus += bonusRewards[i].rewardAmount;
        }
      }
      
      return bonus;
    }
    
    /// <summary>
    /// Sums every bonus entry of the given type, or returns 0 when there is none.
    /// </summary>
    public float getBonusAmount(int pRewardType)
    {
      float bonus = 0;
      for(int i = 0;i<bonusRewards.Count;i++)
      {
        if (bonusRewards[i].rewardType == pRewardType)
        {
          bonus += bonusRewards[i].rewardAmount;
        }
      }
      
      return bonus;
    }

    public static ShopItemData create(ShopItemDataParse pFromData)
    {
      ShopItemData _newChestItem = new ShopItemData(pFromData.id);
      _newChestItem.init(pFromData);

      return _newChestItem;
    }
  }
  
  public class ShopPackageData : IAPItem
  {
    /// <summary>
    /// Copied from the parsed definition by create.
    /// </summary>
    public int type; 
  
    public ShopPackageData(int pId) : base(pId)
    {
      this.rewards = new List<PackageBenefit>();
      this.rewardsWillShow = new List<RewardWillShow>();
    }

    internal List<PackageBenefit> rewards
    {
      get; set;
    }

    internal List<RewardWillShow> rewardsWillShow
    {
      get; set;
    }

    /// <summary>
    /// After loading, resolves any benefit ids still at -1.
    /// </summary>
    public override void postLoad()
    {
      base.postLoad();

      checkRewards();
    }

    /// <summary>
    /// Unlike the base, a never-activated package is not expired. Once activated, it also expires
    /// when more than refreshCooldown hours have passed. If the text fails to parse, TryParse sets
    /// _activeTime to DateTime.MinValue, so the elapsed hours are huge and the package counts as
    /// expired.
    /// </summary>
    public override bool isExpired(DateTime? pCurServerTime)
    {
      if (!pCurServerTime.HasValue)
      {
        return true;
      }

      if (!string.IsNullOrEmpty(activeTime))
      {
        DateTime _activeTime = pCurServerTime.Value;
        DateTime.TryParse(activeTime, out _activeTime);
        double totalHours = (pCurServerTime.Value - _activeTime).TotalHours;
        if (totalHours > refreshCooldown)
        {
          return true;
        }

        double passedTime = getLeftTimeExpiration(pCurServerTime.Value);
        if (passedTime <= 0)
        {
          return true;
        }
      }

      return false;
    }

    public override bool canRefresh(DateTime? pCurServerTime)
    {
      if (!pCurServerTime.HasValue)
      {
        return false;
      }

      if (string.IsNullOrEmpty(activeTime))
      {
        return true;
      }

      DateTime _activeTime = DateTime.Parse(activeTime);
      if ((pCurServerTime.Value - _activeTime).TotalHours >= refreshCooldown)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Builds a fresh display list each purchase from what collectRewards returns for every
    /// benefit, then runs the shared base bookkeeping.
    /// </summary>
    public override void onPurchased()
    {
      rewardsWillShow = new List<RewardWillShow>();
      
      for (int i = 0; i < rewards.Count; i++)
      {
        PackageBenefit _benefit = rewards[i];
        RewardWillShow r = LogicGeneral.collectRewards(_benefit.rewardType, _benefit.rewardAmount, _benefit.rewardId, true);
        rewardsWillShow.Add(r);
      }
      
      base.onPurchased();
    }
    
    /// <summary>
    /// If any coupon or mirage benefit is still unresolved, checkRewards is retried once for the
    /// whole list. An unresolved mirage benefit then blocks the trigger, while an unresolved coupon
    /// does not.
    /// </summary>
    public override bool checkTriggerCondition()
    {
      //rewards
      foreach(PackageBenefit reward in rewards)
      {
        if (reward.rewardType == RewardType.COUPON 
          || reward.rewardType == RewardType.MIRAGE_PURCHASE 
          || reward.rewardType == RewardType.MIRAGE_ASCEND)
        {
          if (reward.rewardId == -1)
          {
            Debug.Log("Check Rewards Again!");
            checkRewards();
            break;
          }
        }
      }
      
      for (int i = 0; i < rewards.Count; i++)
      {
        if (rewards[i].rewardType == RewardType.MIRAGE_PURCHASE && rewards[i].rewardId == -1)
        {
          return false;
        }

        if (rewards[i].rewardType == RewardType.MIRAGE_ASCEND && rewards[i].rewardId == -1)
        {
          return false;
        }
      }
      
      return base.checkTriggerCondition();
    }

    /// <summary>
    /// Character-type benefits with id -1 get a random character, trying rarity 3 and then 2. Every
    /// character-type benefit, resolved or not, overwrites selectedCharacter and the shop group's
    /// lastSelectedCharacter, so the last such benefit wins and an unresolved one writes -1.
    /// </summary>
    public void checkRewards()
    {
      int lastSelectedCharacter = GameData.getInstance().shopItemsGroup.lastSelectedCharacter;
      int selectedCharacter = -1;
      bool addArtifactS = false;

      for (int i = 0; i < rewards.Count; i++)
      {
        if (rewards[i].rewardId == -1)
        {
          CharacterData characterData = null;
          int rarity = 3;

          switch (rewards[i].rewardType)
          {
            case RewardType.HERO:
              // rarity drops after each failed attempt. The loop stops at the first character
              // found or after rarity 2, and the id stays -1 if both attempts fail.
              for (; characterData == null && rarity >= 2; rarity--)
              {
                characterData = LogicGeneral.getRandomCharacter(true, true, -1, rarity, lastSelectedCharacter);
              }
              
              if (characterData != null)
              {
                rewards[i].rewardId = characterData.getId();
              }
              break;
              
            case RewardType.COUPON:
              for (; characterData == null && rarity >= 2; rarity--)
              {
                characterData = LogicGeneral.getRandomCharacter(true, true, Coupon.RARITY, rarity, lastSelectedCharacter);
              }
              
              if (characterData != null)
              {
                rewards[i].rewardId = characterData.getId();
              }
              break;
            
            case RewardType.MIRAGE_PURCHASE:
              for (; characterData == null && rarity >= 2; rarity--)
              {
                characterData = LogicGeneral.getRandomCharacter(true, true, (int) MirageIconIndex.PURCHASE, rarity, lastSelectedCharacter);
              }
              
              if (characterData != null)
              {
                rewards[i].rewardId = characterData.getId();
              }
              break;
            
            case RewardType.MIRAGE_ASCEND:
              for (; characterData == null && rarity >= 2; rarity--)
              {
                characterData = LogicGeneral.getRandomCharacter(true, true, (int) MirageIconIndex.ASCEND, rarity, lastSelectedCharacter);
              }
              
              if (characterData != null)
              {
                rewards[i].rewardId = characterData.getId();
              }
              break;
          }
        }
        
        if (rewards[i].rewardType == RewardType.HERO || rewards[i].rewardType == RewardType.COUPON 
          || rewards[i].rewardType == RewardType.MIRAGE_PURCHASE || rewards[i].rewardType == RewardType.MIRAGE_ASCEND)
        {
          selectedCharacter = rewards[i].rewardId;
          GameData.getInstance().shopItemsGroup.lastSelectedCharacter = selectedCharacter;
        }
      }

      // Collects every ItemAtt across all groups whose heroID matches the chosen character.
      if (selectedCharacter != -1)
      {
        Dictionary<int, List<ItemAtt> > itemArtifact = GameData.getInstance().getItemAtts();
        List< ItemAtt > listTab = new List<ItemAtt>();

        foreach(KeyValuePair<int, List<ItemAtt> > entry in itemArtifact)
        {
          foreach(ItemAtt itemAtt in entry.Value)
          {
            if (itemAtt.heroID == selectedCharacter)
            {
              listTab.Add(itemAtt);
            }
          }
        }
        // Unresolved artifact benefits are filled in list order: first S, then A, then B, each
        // with the first matching entry. If no S entry exists, addArtifactS stays false, so each
        // artifact benefit tries S again and never reaches A. A fourth unresolved artifact benefit
        // stays -1.
        bool isA = false, isB = false;
        for (int i = 0; i < rewards.Count; i++)
        {
          if (rewards[i].rewardType == RewardType.ARTIFACT && rewards[i].rewardId == -1)
          {
            if (!addArtifactS)
            {
              foreach (var art in listTab)
              {
                if (art.itemType == IAPItemRarity.S)
                {
                  rewards[i].rewardId = art.id;
                  addArtifactS = true;
                  break;
                }
              }
            }
            else if (!isA)
            {
              foreach (var art in listTab)
              {
                if (art.itemType == IAPItemRarity.A)
                {
                  rewards[i].rewardId = art.id;
                  isA = true;
                  break;
                }
              }
            }
            else if (!isB)
            {
              foreach (var art in listTab)
              {
                if (art.itemType == IAPItemRarity.B)
                {
                  rewards[i].rewardId = art.id;
                  isB = true;
                  break;
                }
              }
            }

            
          }
        }
      }
    }

    /// <summary>
    /// init runs before type is set, and type is the only extra field copied.
    /// </summary>
    public static ShopPackageData create(ShopPackageDataParse pFromData)
    {
      ShopPackageData _newChestItem = new ShopPackageData(pFromData.id);
      _newChestItem.init(pFromData);
      _newChestItem.type = pFromData.type;

      return _newChestItem;
    }
  }
}
