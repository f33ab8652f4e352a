/*
 * Holds the definition of a myth artifact: its name, cost and level settings, and two buff
 * attributes with base and growth values. MythArtifactDataSerial is the flat record shape.
 * MythArtifactData fills an artifact's base buffs and base power for a given level, and it formats
 * the description from the artifact's buff values.
 */
using System;
using ralderix;

namespace IdleDefense {
  [Serializable]
  internal class MythArtifactDataSerial : IdData {
    public int NameID;
    public float Base1;
    public float Growth1;
    public float Base2;
    public float Growth2;
    public string BaseCost;
    public string CostPerLevel;
    public int MaxLevel;
    public int DescriptionID;
    public int Buff1ID;
    public int Buff2ID;
    public int ImageID;
  }

  public class MythArtifactData {
    public int id, baseCost, costPerLevel, maxLevel;
    public string description;
    public float base1, base2, growth1, growth2;
    public int buffId1, buffId2;
    public string name;
    public int imageID;

    public MythArtifactData(int pId, string pName, int pBaseCost, int pCostPerLevel, int pMaxLevel, float pBase1, float pGrowth1, float pBase2, float pGrowth2, string pDescription, int pBuffId1, int pBuffId2, int pImageID) {
      id = pId;
      name = pName;
      baseCost = pBaseCost;
      costPerLevel = pCostPerLevel;
      maxLevel = pMaxLevel;
      description = pDescription;
      base1 = pBase1;
      base2 = pBase2;
      growth1 = pGrowth1;
      growth2 = pGrowth2;
      buffId1 = pBuffId1;
      buffId2 = pBuffId2;
      imageID = pImageID;
    }

    public string getDescription(BuffData pBuffData) {
      return ralderix.Utils.formatString(description, pBuffData.getAttribute(buffId1), pBuffData.getAttribute(buffId2));
    }

    /// <summary>
    /// Writes each buff whose id is 0 or more. For a level above 0 it also sets base power: rat =
    /// maxLevel / 15 in integer division, starRank = (pLevel - 1) / rat + 1, power =
    /// 100·2^starRank. With maxLevel 30 and level 5: rat 2, starRank 3, power 800.
    /// </summary>
    public void calcArtifactBonus(ArtifactData pArtifact, int pLevel) {
      BuffData lBaseBuff = pArtifact.getBaseBuffData();
      if (buffId1 >= 0) {
        float lBonus = calcBonus(base1, growth1, pLevel);
        lBaseBuff.setAttribute(buffId1, lBonus);
      }
      if (buffId2 >= 0) {
        float lBonus = calcBonus(base2, growth2, pLevel);
        lBaseBuff.setAttribute(buffId2, lBonus);
      }

      if (pLevel > 0) {
        int rat = ralderix.MathUtils.floorToInt(maxLevel / 15);
        int starRank = ralderix.MathUtils.floorToInt((pLevel - 1) / rat) + 1;
        pArtifact.setBasePower(100f * ralderix.MathUtils.pow(2, starRank));
      }
    }

    /// <summary>
    /// Level 0 or below gives 0. Base 10 with growth 2 at level 4 gives 10 + 2·3 = 16.
    /// </summary>
    private float calcBonus(float pBase, float pGainPerLevel, int pLevel) {
      if (pLevel <= 0) {
        return 0;
      }
      return pBase + pGainPerLevel * (pLevel - 1);
    }
  }
}
