/*
 * An artifact item built on BaseItemData. Its extra saved state is an ArtifactMetaData: slot 0
 * holds the reroll count and slot 1 the myth id. An artifact is myth when its myth id is above 0.
 * Myth artifacts take their name, description, icon and bonuses from the MythArtifactData in the
 * owning ArtifactGroup, while normal ones match their info id against the group's ArtifactBonus
 * list. Stars come from real power in doubling bands, and rarity comes from the number of base
 * buff effects.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using ralderix;

namespace IdleDefense {

  public class ArtifactData : BaseItemData {
    private ArtifactGroup mArtifactGroup;
    private ArtifactMetaData mMetaData;
    private MythArtifactData mInfoData;

    public float getUpgradeCost() {
      return LogicGeneral.calcArtifactUpgradeCost(this);
    }

    public ArtifactData(int pId, ArtifactGroup pArtifactGroup) : base(pId) {
      // The meta record is registered through addData with id 5, so its values live alongside the
      // item's other data.
      mMetaData = addData(new ArtifactMetaData(5));
      mArtifactGroup = pArtifactGroup;
    }

    public ArtifactGroup getArtifactGroup() {
      return mArtifactGroup;
    }

    public bool isMyth() {
      return mMetaData.isMyth();
    }

    /// <summary>
    /// The myth id is stored even when the lookup returns null; in that case the bonuses are left
    /// as they were.
    /// </summary>
    public void setMythLevel(int pMythId, int pLevel) {
      mInfoData = mArtifactGroup.getMythDataById(pMythId);
      mMetaData.setMythId(pMythId);
      if (mInfoData != null) {
        mInfoData.calcArtifactBonus(this, pLevel);
      }
    }

    public void setRerollTimes(int pValue) {
      mMetaData.setRerollTimes(pValue);
    }

    public int getMythId() {
      return mMetaData.getMythId();
    }

    public int getRerollTimes() {
      return mMetaData.getRerollTimes();
    }

    public MythArtifactData getInfoData() {
      return mInfoData;
    }

    public string getNameWithRarity(bool pShowRarityLabel) {
      return getName();
    }

    /// <summary>
    /// Returns "noname" when no bonus type matches the info id.
    /// </summary>
    public override string getName() {
      if (isMyth()) {
        return getInfoData().name;
      } else {
        List<ArtifactBonus> lTypeList = mArtifactGroup.getBonusInfoList();
        for (int lIndex1 = lTypeList.Count, lIndex2 = 0; lIndex2 < lIndex1; lIndex2++) {
          ArtifactBonus lInfoData = lTypeList[lIndex2];
          if (lInfoData.getId() == getInfoId()) {
            return lInfoData.getName();
          }
        }
      }
      return "noname";
    }

    /// <summary>
    /// Normal artifacts get one line per attribute whose value is positive and that has a matching
    /// bonus type. Unmatched attributes are skipped.
    /// </summary>
    public override string getInfo() {
      if (isMyth()) {
        return mInfoData.getDescription(getRealBuffData());
      }
      //normal, primary
      StringBuilder lBuilder = new StringBuilder();
      List<ArtifactBonus> lTypeList = mArtifactGroup.getBonusInfoList();
      BuffData lRealBuff = getRealBuffData();
      List<int> lAttIdList = lRealBuff.getAttIdList();
      for (int lIndex1 = lAttIdList.Count, lIndex2 = 0; lIndex2 < lIndex1; lIndex2++) {
        int lId = lAttIdList[lIndex2];
        float lValue = lRealBuff.getAttribute(lId);
        if (lValue > 0) {
          for (int l1 = lTypeList.Count, l2 = 0; l2 < l1; l2++) {
            ArtifactBonus lInfo = lTypeList[l2];
            if (lInfo.getId() == lId) {
              lBuilder.Append(ralderix.Utils.formatString(Lang.get(lInfo.getTextId()), LogicGeneral.formatUnit(lValue.ToString("#"), 3)));
              lBuilder.Append(System.Environment.NewLine);
              break;
            }
          }
        }
      }
      return lBuilder.ToString();
    }

    /// <summary>
    /// mInfoData is filled lazily from the stored myth id when setMythLevel has not set it.
    /// </summary>
    public override Sprite getIcon() {
      if (isMyth()) {
        if (mInfoData == null) {
          mInfoData = mArtifactGroup.getMythDataById(getMythId());
        }
        if (mInfoData != null) {
          return Utils.getArtifactIcon(mInfoData.imageID, false);
        }
      } else {
        List<ArtifactBonus> lTypeList = mArtifactGroup.getBonusInfoList();
        for (int lIndex1 = lTypeList.Count, lIndex2 = 0; lIndex2 < lIndex1; lIndex2++) {
          ArtifactBonus lInfoData = lTypeList[lIndex2];
          if (lInfoData.getId() == getInfoId()) {
            return Utils.getArtifactIcon(lInfoData.getImageId(), false);
          }
        }
      }
      return null;
    }

    /// <summary>
    /// A myth artifact with no rerolls has 0 stars. Otherwise the result is the first n from 1 to
    /// 15 with power &lt;= 100·2^n: power 300 fails 200 and passes 400, giving 2. Anything above
    /// 100·2^15 caps at 15.
    /// </summary>
    public override int getStars() {
      if (isMyth() && getRerollTimes() == 0) {
        return 0;
      }
      float lPower = getRealPower();
      for (int lIndex = 1; lIndex <= 15; lIndex++) {
        if (lPower <= 100f * Mathf.Pow(2, (float)lIndex)) {
          return lIndex;
        }
      }
      return 15;
    }

    public override void updateRealAtt(bool pForce = false) {
    }

    /// <summary>
    /// Reads the global artifact group's bonus list, not mArtifactGroup.
    /// </summary>
    public bool isMax(int pId) {
      float lValue = mBuff.getAttribute(pId);
      if (lValue > 0) {
        List<ArtifactBonus> lInfoList = GameData.getInstance().getArtifactGroup().getBonusInfoList();
        for (int i = 0; i < lInfoList.Count; i++) {
          ArtifactBonus lInfo = lInfoList[i];
          if (lInfo.getId() == pId) {
            return lInfo.isLimitReached();
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Myth is 3; otherwise the base buff effect count minus 2, so 3 effects give rarity 1.
    /// </summary>
    public override int getRarity() {
      if (isMyth()) {
        return 3;
      }
      return getBaseBuffData().getTotalBuffEffect() - 2;
    }

    /// <summary>
    /// Uses the same mapping as getRarity; results outside 0..2 give an empty string.
    /// </summary>
    public string getRarityName() {
      if (isMyth()) {
        return Lang.get(493);
      }
      switch (getBaseBuffData().getTotalBuffEffect() - 2) {
        default: return string.Empty;
        case 0:
          return Lang.get(187);
        case 1:
          return Lang.get(188);
        case 2:
          return Lang.get(189);
      }
    }

    public void unlock(float pCost) {
      setBasePower(LogicGeneral.calcArtifactRunePower(getBasePower(), pCost));
    }

    public bool payReroll(IdleDefense.CurrencyGroup pCurrencyGroup) {
      float lCost = getUpgradeCost();
      if (pCurrencyGroup.payRune(lCost)) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Takes over pData's values, then bumps the reroll count, so getLevel rises by one per reroll.
    /// </summary>
    public void reRoll(ArtifactData pData) {
      replace(pData);
      mMetaData.onReroll();
    }

    /// <summary>
    /// Only myth artifacts can reach max level.
    /// </summary>
    public bool isMaxLevel() {
      return isMyth() && getRerollTimes() >= getInfoData().maxLevel;
    }

    public int getLevel() {
      return getRerollTimes();
    }
  }

  public class ArtifactMetaData : IntArrayString {
    public ArtifactMetaData(int pId) : base(pId, 0) {
    }

    public void setRerollTimes(int pValue) {
      setValueAt(0, pValue);
    }

    public int getRerollTimes() {
      return getValueAt(0);
    }

    public bool isMyth() {
      return getMythId() > 0;
    }

    public void setMythId(int pMythId) {
      setValueAt(1, pMythId);
    }

    public int getMythId() {
      return getValueAt(1);
    }

    public void onReroll() {
      setRerollTimes(getRerollTimes() + 1);
    }
  }
}
