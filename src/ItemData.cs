/*
 * Models equipment items as data groups holding a base buff, a power value and an info id that
 * selects item attributes from GameData. BaseItemData keeps an optional real buff, which
 * setRealData replaces and which is set back to null whenever base attributes change.
 * getRealBuffData falls back to the base buff while it is null. ItemData rebuilds the real buff in
 * updateRealAtt, scaling some attributes by the allies artifact bonus, and getStars reads power
 * after that update. ItemBonus adds a per-star gain to a bonus definition.
 */
using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
  public class ItemBonus : BonusData
  {
    float mGainPerStar;

    public ItemBonus() { }

    public float getGainPerStar()
    {
      return mGainPerStar;
    }

    public static ItemBonus create(int pId, int pStart, float pStep, int pValuePerStep, int pMaximum, string pType, int pTextID, float pGainPerStar)
    {
      ItemBonus bonus = new ItemBonus();
      bonus.init(pId, pStart, pStep, pValuePerStep, pMaximum, pTextID);
      // Types B and X are marked to add to base; any other type is not.
      bonus.setAddToBase(pType == "B" || pType == "X");
      bonus.mGainPerStar = pGainPerStar;
      return bonus;
    }
  }

  public abstract class BaseItemData : DataGroup
  {
    const int ID_BUFF = 0;
    const int ID_POWER_EX = 1;
    const int ID_INFO_ID = 2;
    const int ID_POWER_DISTRIBUTION = 3;
    const int ID_POWER = 4;

    protected BuffData mBuff;
    IntegerData mInfoId;
    FloatData mPower;

    /// <summary>
    /// Cached derived buff; null means mBuff is used.
    /// </summary>
    protected BuffData mRealBuffData;

    LongData mPowerEx;

    public BaseItemData(int pId) : base(pId)
    {
      mBuff = addData(new BuffData(ID_BUFF));
      mPowerEx = addData(LongData.create(ID_POWER_EX));
      mInfoId = addData(IntegerData.create(ID_INFO_ID));
      mPower = addData(FloatData.create(ID_POWER));
    }

    public abstract string getName();
    public abstract string getInfo();
    public abstract Sprite getIcon();
    public abstract int getStars();

    public float getBasePower()
    {
      return mPower.getValue();
    }

    public float getRealPower()
    {
      return getBasePower();
    }

    public virtual int getRarity()
    {
      return 0;
    }

    public BuffData getBaseBuffData()
    {
      return mBuff;
    }

    public BaseItemData setInfoId(int pInfoId)
    {
      mInfoId.setValue(pInfoId);
      return this;
    }

    public int getInfoId()
    {
      return mInfoId.getValue();
    }

    public abstract void updateRealAtt(bool pForce = false);

    public BaseItemData setBasePower(float pRune)
    {
      mPower.setValue(pRune);
      return this;
    }

    /// <summary>
    /// Copies attributes, power and info id from another item, saves, then drops the cached real
    /// buff so it is rebuilt from the new base.
    /// </summary>
    public void replace(BaseItemData pItemData)
    {
      mBuff.resetAllAtt();
      mBuff.copyAllAttributes(pItemData.getBaseBuffData(), 0f);
      mPower.setValue(pItemData.getBasePower());
      mInfoId.setValue(pItemData.getInfoId());
      save();
      setRealData(null);
    }

    public bool hasBuffEffect()
    {
      return getRealBuffData().hasBuffEffect();
    }

    public BaseItemData setAttribute(int pId, float pValue)
    {
      getBaseBuffData().setAttribute(pId, pValue);
      setRealData(null);
      return this;
    }

    protected BaseItemData setRealData(BuffData pBuffData)
    {
      mRealBuffData = pBuffData;
      return this;
    }

    protected BuffData getRealBuffData()
    {
      return mRealBuffData == null ? mBuff : mRealBuffData;
    }

    /// <summary>
    /// Moves the secondary power value into mPower when it is at least the current power. The
    /// secondary key is then zeroed so the move happens only once.
    /// </summary>
    public override void load()
    {
      base.load();
      long power_Ex = mPowerEx.getValue();
      if (power_Ex >= mPower.getValue())
      {
        mPowerEx.setValue(0);
        mPower.setValue(power_Ex);
      }
    }

    public BaseItemData resetAllAtt()
    {
      getBaseBuffData().resetAllAtt();
      setRealData(null);
      return this;
    }

    public BaseItemData fillTo(BuffData pBuffData)
    {
      pBuffData.addAllAttributes(getRealBuffData());
      return this;
    }

    /// <summary>
    /// Clears attributes and power and sets the info id to -1.
    /// </summary>
    public void prestige()
    {
      resetAllAtt();
      setBasePower(0f);
      setInfoId(-1);
    }
  }

  public class ItemData : BaseItemData
  {
    ItemAtt mInfo;

    ItemCraftInfo mCraft;

    public ItemData(int pId) : base(pId)
    {
    }

    public override Sprite getIcon()
    {
      ItemAtt att = getInfoData();
      return att != null ? att.getIcon() : null;
    }

    public override string getInfo()
    {
      return GameData.getInstance().getItemInfo(getBaseBuffData());
    }

    public override string getName()
    {
      return getInfoData().getName();
    }

    /// <summary>
    /// Refreshes the real buff first. Then returns the first level i from 1 to 25 whose threshold
    /// 50 × (4 + MathUtils.pow(2, i)) the power does not exceed. Power above every threshold also
    /// returns 1.
    /// </summary>
    public override int getStars()
    {
      updateRealAtt();
      float power = getRealPower();

      int maxLevel = 25;
      for (int i = 1; i <= maxLevel; i++)
      {
        if (power <= 50 * (4 + MathUtils.pow(2, i)))
          return i;
      }

      return 1;
    }

    public int getItemType()
    {
      ItemAtt att = getInfoData();
      return att != null ? getInfoData().itemType : -1;
    }

    /// <summary>
    /// Caches the looked-up attributes and looks them up again when the info id changes.
    /// </summary>
    public ItemAtt getInfoData()
    {
      if (mInfo == null || mInfo.id != getInfoId())
        mInfo = GameData.getInstance().getItemAtt(getInfoId());

      return mInfo;
    }

    /// <summary>
    /// Sets the real buff to the base first, so with no bonus or no buff effect the base is used.
    /// Otherwise attributes 0, 1 and 4 are copied with pPerentage / 100 as the factor, so 20
    /// becomes 0.2, and the rest with 0.
    /// </summary>
    void buffPower(float pPerentage)
    {
      BuffData baseBuff = getBaseBuffData();
      setRealData(baseBuff);

      if (pPerentage <= 0 || !baseBuff.hasBuffEffect())
        return;

      BuffData buff = new BuffData(0);

      List<int> atts = baseBuff.getAttIdList();
      foreach (int id in atts)
      {
        float powerPercentage = 0;
        if (id == 0 || id == 4 || id == 1)
          powerPercentage = pPerentage / 100;

        buff.copyAttribulte(id, baseBuff, powerPercentage);
      }

      setRealData(buff);
    }
    
    /// <summary>
    /// Rebuilds only when forced, when attribute 14 of the allies artifact bonus differs from the
    /// last applied value, or when nothing is cached yet.
    /// </summary>
    public override void updateRealAtt(bool pForce = false)
    {
      float alliesPercentage = GameData.getInstance().getArtifactGroup().getAlliesArtifactBonus().getAttribute(14);
      if (pForce || mLastArtifactBuff != alliesPercentage || mRealBuffData == null)
      {
        mLastArtifactBuff = alliesPercentage;
        buffPower(mLastArtifactBuff);
      }
    }

    float mLastArtifactBuff;

    public void setCraftInfo(ItemCraftInfo pCraft)
    {
      mCraft = pCraft;
    }
  }
}
